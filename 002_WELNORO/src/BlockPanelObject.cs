using UnityEngine;

/// <summary>
/// The popup that explains the gimmick on a tapped cell; the next tap closes it.
/// </summary>
public class BlockPanelObject : MonoBehaviour
{
	bool b_End;
	bool b_Open;

	/// <summary>
	/// 仕掛けの名前と説明を表示して開く.
	/// </summary>
	public void SetBlockInfo(TrapUtil.TRAP_TYPE type)
	{
		string key = "trap_" + type.ToString().ToLower();
		MenuUtil.LabelText(gameObject, "window/title", SingletonMonoBehaviour<MessageData>.Instance.Get("game", key));
		MenuUtil.LabelText(gameObject, "window/info", SingletonMonoBehaviour<MessageData>.Instance.Get("game", key + "_info"));
		MenuUtil.SetTrigger(gameObject, null, "start");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		b_Open = true;
		b_End = false;
	}

	public bool IsEnd()
	{
		return b_End;
	}

	void Update()
	{
		// 開いた後の次のタップで閉じる
		if (b_Open && Input.GetMouseButtonDown(0))
		{
			Close();
		}
	}

	void OnClick()
	{
		if (b_Open)
		{
			Close();
		}
	}

	void Close()
	{
		b_Open = false;
		b_End = true;
		MenuUtil.SetTrigger(gameObject, null, "end");
	}
}
