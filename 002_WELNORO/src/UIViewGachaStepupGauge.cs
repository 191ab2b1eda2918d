/*
 * Shows a ceiling gauge whose fill animates from empty to step/max when the bar comes fully inside
 * its panel's clip area. Setup hides the object when the ceiling is inactive or max is not
 * positive. Otherwise it stores the clamped ratio, picks icon state 0, 1 or 2 for empty, partial
 * or full, and resets the animation. While the value tween is idle, Update compares world corners:
 * fully inside starts the tweens, and fully outside resets them so the fill replays on the next
 * entry. The tween runs 0 to 1 and OnValueChanged scales it by targetValue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// 天井ゲージ：単独画面内の単独天井ゲージ
///
///  不具合：天井ゲージ(0～100)が表示中、親のEnableが[x]を経由して、[o]のように遷移すると、
///          天井ゲージが最終値から再レンダリングして、tweenが再生される(予定したアニメーションは途中で割り込み)。
///  原因：不明。想定：１つのキャンバスの処理が終わっていない状態で、Layoutが処理され、そのタイミングでアニメーションを受けている？
/// </summary>
public class UIViewGachaStepupGauge : MonoBehaviour
{
    #region UI

    [SerializeField] UIProgressBar barGauge;
    [SerializeField] TweenValue twValue;
    [SerializeField] float targetValue;
    [SerializeField] UICompositeToggle toggleIcon;
    [SerializeField] GameObject goGaugeFlash;
    [SerializeField] List<UITweener> listTween = new List<UITweener>();

    #endregion

    #region Privates

    bool isOnScreen;
    Vector3[] panelWorldCorners;

    #endregion

    #region MonoBehaviour Methods

    public void Start()
    {
        twValue = twValue ?? gameObject.AddComponent<TweenValue>();
        twValue.from = 0f;
        twValue.to = 1f;
        twValue.onUpdate.RemoveAllListeners();
        twValue.onUpdate.AddDynamicListener(OnValueChanged);
        twValue.ResetToBeginning();
        twValue.enabled = false;
        isOnScreen = false;
        listTween.ForEach(x => { if (x) { x.enabled = false; } });
    }

    void Update()
    {
        if (twValue.enabled)
        {
            return;
        }

        var w = barGauge.foregroundWidget.worldCorners;
        var p = barGauge.foregroundWidget.panel.worldCorners;
        // in1 needs the bar strictly inside the panel on both axes; in2 needs it wholly past one
        // edge. A partly visible bar matches neither and keeps the current state.
        bool in1 = (p[0].x < w[0].x && w[2].x < p[2].x && p[0].y < w[0].y && w[2].y < p[2].y);
        bool in2 = (w[2].x < p[0].x || p[2].x < w[0].x || w[2].y < p[0].y || p[2].y < w[0].y);

        // Now In
        if (!isOnScreen && in1)
        {
            isOnScreen = true;
            listTween.ForEach(x => { if (x) { x.ResetToBeginning(); x.enabled = true; } });
            twValue.ResetToBeginning();
            twValue.PlayForward();

        }
        else if (isOnScreen && in2)
        {
            // Now Out
            isOnScreen = false;
            listTween.ForEach(x => { if (x) { x.ResetToBeginning(); x.enabled = false; } });
            twValue.ResetToBeginning();
        }
    }


	/// <summary>
	/// 単体用
	/// </summary>
	/// <param name="isActive">天井設定があるか</param>
	/// <param name="step">天井ステップ数</param>
	/// <param name="max">天井ステップ最大数</param>
	public void Setup(bool isActive, int step, int max)
	{
		if (!isActive || max <= 0)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		step = Mathf.Clamp(step, 0, max);
		// For example, step 3 with max 4 gives 0.75, and step 7 with max 4 clamps to 4 and gives
		// 1, the full state.
		targetValue = (float)step / (float)max;
		
		// ゲージ表示アニメーション用
		isOnScreen = false;
		listTween.ForEach(x => { if (x) { x.enabled = false; } });
		twValue = twValue ?? gameObject.AddComponent<TweenValue>();
		twValue.ResetToBeginning();
		
		if (1f <= targetValue)
		{
			toggleIcon.indexValue = 2;
			goGaugeFlash.SetActive(true);
			
		}
		else if (0f < targetValue)
		{
			toggleIcon.indexValue = 1;
			goGaugeFlash.SetActive(false);
		}
		else
		{
			toggleIcon.indexValue = 0;
			goGaugeFlash.SetActive(false);
		}
		
	}

	#endregion

	#region Logics

	public void OnValueChanged(float value)
    {
        barGauge.value = value * targetValue;
    }

    #endregion

}
