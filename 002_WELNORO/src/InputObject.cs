using UnityEngine;

/// <summary>
/// 文字入力欄 (UILabel と同じオブジェクトに付ける). タップで端末のキーボードを開き,
/// 入力が終わると MaxText 文字までを InputString とラベルに入れて callBack を呼ぶ.
/// </summary>
public class InputObject : MonoBehaviour
{
	public delegate void callbackInput(string str, int param);

	/// <summary>
	/// 入力された文字列.
	/// </summary>
	public string InputString = string.Empty;

	/// <summary>
	/// 最大文字数 (0 以下なら制限なし).
	/// </summary>
	public int MaxText = 0;

	/// <summary>
	/// タップした時に入力済みの文字を消してから入力する.
	/// </summary>
	public bool TouchEraseString = false;

	public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default;

	public callbackInput callBack;
	public int callBackParam;

	private TouchScreenKeyboard keyboard;

	/// <summary>
	/// キーボードを開いている間 true.
	/// </summary>
	public bool IsShowKeyboard()
	{
		return keyboard != null;
	}

	private void OnClick()
	{
		if (keyboard != null)
		{
			return;
		}
		if (TouchEraseString)
		{
			InputString = string.Empty;
		}
		keyboard = TouchScreenKeyboard.Open(InputString, keyboardType);
	}

	private void Update()
	{
		if (keyboard == null || !keyboard.done)
		{
			return;
		}
		string str = keyboard.text ?? string.Empty;
		keyboard = null;
		if (MaxText > 0 && str.Length > MaxText)
		{
			str = str.Substring(0, MaxText);
		}
		InputString = str;
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = InputString;
		}
		if (callBack != null)
		{
			callBack(InputString, callBackParam);
		}
	}
}
