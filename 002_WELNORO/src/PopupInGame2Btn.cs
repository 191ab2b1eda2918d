using UnityEngine;

/// <summary>
/// An in-game popup with a title, a text and two buttons (OK, NG); either button closes the popup,
/// plays its sound and calls its callback.
/// </summary>
public class PopupInGame2Btn : MonoBehaviour
{
	/// <summary>
	/// 閉じる時の音.
	/// </summary>
	public enum CloseSe
	{
		Ok,
		Ng,
	}

	public void SetText(string title, string text)
	{
		MenuUtil.LabelText(gameObject, "pos/title_txt", title, false);
		MenuUtil.LabelText(gameObject, "pos/txt", text, false);
	}

	/// <summary>
	/// ok, ng は null でもよい（閉じるだけ）.
	/// </summary>
	public void SetCallback(System.Action ok, System.Action ng, CloseSe okSe, CloseSe ngSe)
	{
		SetButton("pos/btn_ok", ok, okSe);
		SetButton("pos/btn_ng", ng, ngSe);
	}

	void SetButton(string path, System.Action callback, CloseSe se)
	{
		UIButton button = transform.Find(path).GetComponent<UIButton>();
		EventDelegate.Set(button.onClick, delegate
		{
			if (se == CloseSe.Ok)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			Destroy(gameObject);
			if (callback != null)
			{
				callback();
			}
		});
	}
}
