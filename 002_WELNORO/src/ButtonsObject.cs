using UnityEngine;

/// <summary>
/// 複数のボタンをまとめて 1 つのコールバックで受ける. 押されたボタンの buttons での番号を
/// callBack(番号, callBackParam) で知らせる. 各ボタンの UIButton の onClick から onButton を呼ぶ.
/// </summary>
public class ButtonsObject : MonoBehaviour
{
	public delegate void callbackButton(int idx, int param);

	/// <summary>
	/// まとめるボタン (配列の番号がコールバックの idx).
	/// </summary>
	[SerializeField]
	private GameObject[] buttons;

	[HideInInspector]
	public int callBackParam;

	[HideInInspector]
	public callbackButton callBack;

	/// <summary>
	/// 戻るキーで押すボタンの番号 (負なら戻るキーは使わない).
	/// </summary>
	private int backIndex = -1;

	/// <summary>
	/// ボタンを押した後, 次を受け付けるまでのフレーム数.
	/// </summary>
	private const int CANCEL_COUNT_MAX = 30;
	private int cancelCounter = 0;

	private void Update()
	{
		if (cancelCounter > 0)
		{
			cancelCounter--;
		}
		if (backIndex >= 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			Press(backIndex);
		}
	}

	/// <summary>
	/// ボタンの onClick から呼ばれる. 押されたボタンを UIButton.current で知る.
	/// </summary>
	public void onButton()
	{
		if (UIButton.current == null || buttons == null)
		{
			return;
		}
		int idx = System.Array.IndexOf(buttons, UIButton.current.gameObject);
		if (idx >= 0)
		{
			Press(idx);
		}
	}

	private void Press(int idx)
	{
		if (cancelCounter > 0 || callBack == null)
		{
			return;
		}
		cancelCounter = CANCEL_COUNT_MAX;
		callBack(idx, callBackParam);
	}

	/// <summary>
	/// 戻るキーで idx のボタンを押すようにする.
	/// </summary>
	public void enableBack(int idx)
	{
		backIndex = idx;
	}

	public void disableBack()
	{
		backIndex = -1;
	}
}
