/*
 * Opens the puzzle score detail popup once, filling it with the score and bonus from
 * GlobalParamObject. When scoring is off, the new coefficient is off, or the popup was already
 * opened, a tap goes straight to OnClosePopup. OnClosePopup closes any popup and reports index 0
 * with callBackParam through callBack.
 */
using UnityEngine;

public class result_score_detail : MonoBehaviour
{
	MenuPopup MPopup;
	bool once;

	void Start()
	{
		MPopup = new MenuPopup ();
		once = false;
	}


	void Update()
	{
		MPopup.Update ();
	}

	public void OnClickDetail()
	{
		if (!GlobalParamObject.Instance.isScoreOn) {
			OnClosePopup ();
			return;
		}

		if (!GlobalParamObject.Instance.isStageNewCoefficient) {
			OnClosePopup ();
			return;
		}
		if (once) {
			OnClosePopup ();
			return;
		}

		once = true;
		MPopup.CreatePopup(gameObject, 17);	// パズルスコア詳細
		var popup = MPopup.Object.GetComponent<PuzzleScoreDetailPopup>();

		var score = GlobalParamObject.Instance.PuzzleScore;
		var bonus = GlobalParamObject.Instance.PuzzleScoreBonus;
		popup.SetScore(score, bonus);

		popup.RegisterButtonCallback(OnClosePopup);
	}

	public void OnClosePopup()
	{
		MPopup.ClosePopup ();
		callBack (0, callBackParam);
	}

	[System.NonSerialized]
	public callbackButton callBack;
	public delegate void  callbackButton(int idx,int param);
	[System.NonSerialized]
	public int callBackParam;
}
