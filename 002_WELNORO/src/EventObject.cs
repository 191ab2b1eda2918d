using UnityEngine;

/// <summary>
/// イベントから開いた画面 (名前入力など) に付け, 画面が終わった時にイベントへ返す呼び出し先.
/// </summary>
public class EventObject : MonoBehaviour
{
	public delegate void callbackEvent(int param);

	public callbackEvent callBack;

	public int callBackParam;
}
