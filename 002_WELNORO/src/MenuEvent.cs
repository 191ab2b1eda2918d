/*
 * At scene start, asks the shared EventManager to run the "op" event, then "op_gacha", then its
 * requested trigger event; only if none starts and no event is active does Update switch once to
 * the "MpMenu" scene.
 */
using UnityEngine;

/// <summary>
/// メニュー
/// 将来的にログイン画面とかブチ込むならここでしょうけど
/// </summary>
public class MenuEvent : MonoBehaviour
{
	/// <summary>
	/// Set only in Start and cleared right after the scene change, so the change fires once.
	/// </summary>
	bool bReturnMenu = false;
	
	private void Awake ()
	{
	}
	
	private void Start()
	{
		if( SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate("op") ) {
			// なぜか呼ばれないのでスルーさせる(原因不明)
		} else if( SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate("op_gacha") ) {
			
		} else {
			// イベント読み込み
			string request_event_id = SingletonMonoBehaviour<EventManager>.Instance.GetRequestEventTrigger();
			if( SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate(request_event_id) 
				|| SingletonMonoBehaviour<EventManager>.Instance.IsActive() ) {
				// イベントチェック中はスルー
			} else {
				// メニュートップに戻るチャン
				bReturnMenu = true;
			}
		}
	}
	
	private void Update()
	{
		// チュートリアル新規作成はここはもう通過しない
		if( bReturnMenu ) {
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
			bReturnMenu = false;
		}
	}
}
