/*
 * Runs the user-name entry screen as a three-state machine. INPUT accepts the OK button, WAIT
 * polls the server client each frame until it is idle, and POPUP blocks input while an error
 * dialog is open. On OK, a non-empty name that passes ServerClient.EnableUserName is copied into
 * SaveData and a USER_NAME request is sent. A result of 1 closes the screen and fires the
 * EventObject callback, -9112 or -9005 opens the error popup whose button returns to INPUT, and
 * any other result clears the name and returns to INPUT.
 */
using UnityEngine;

//---------------------------------------------		
//	ユーザネーム
//---------------------------------------------		
public class UserName : MonoBehaviour
{
	//メニュー状態
	private enum SEQ
	{
		INPUT,
		WAIT,
		POPUP,
	};
	private SEQ Seq;

	//入力用オブジェクト
	private InputObject iobj;

	//キャラ名表示用ラベル
	private UILabel label;

	//チェック完了ポップアップ
	private GameObject popup;

	//デフォルトキャラ名
	private static readonly string default_name = EvtaFen.ClientTranslate.UI_Text_TW.username_input_default_name;

	//---------------------------------------------		
	void Awake()
	{
	}

	//---------------------------------------------		
	void Start()
	{
		//Okボタン
		var obj = transform.Find("pos/btn_ok").GetComponent< ButtonObject >();
		obj.callBack = ButtonCallback;
		obj.callBackParam = 0;
		MenuUtil.SetBool( gameObject, null, "switch", true);

		//入力フィールド
		var iobj_txt = transform.Find("pos/input/input_txt");
		iobj = iobj_txt.GetComponent< InputObject >();
		iobj.TouchEraseString = true;
		iobj.MaxText = 8;
		iobj.InputString = string.Empty;

		//キャラ名表示用ラベル
		label = iobj_txt.GetComponent<UILabel>();
		if( label != null )
		{
			label.text = default_name;
		}

		//デフォルト(空)に設定
		SaveData.Data.UserName = string.Empty;
	}

	//---------------------------------------------		
	void Update()
	{
		switch( Seq ){
			case SEQ.INPUT:
				break;
			//サーバー通信中
			case SEQ.WAIT:
				// The result is read only once the client is no longer busy, so it belongs to the
				// request sent from ButtonCallback.
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false )
				{
					switch( SCAPI_UserName.Data.RESULT )
					{
					//完了
					case 1:
						{
							MenuUtil.SetBool( gameObject, null, "switch", false);
							var ev = GetComponent< EventObject >();
							if( ev.callBack != null )
							{
								ev.callBack( ev.callBackParam );
							}
						}
						break;
					//NG
					case -9112:
					case -9005:
						{
							//エラーメッセージ表示
							var obj = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
							var clone = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), obj);
							MenuUtil.SetLayer(clone, obj.layer);
							var button = clone.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
							if (button != null)
							{
								button.callBackParam = 0;
								button.callBack = ButtonCallbackError;
							}
							MenuUtil.LabelText(clone, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","uncr_error_title"), false);
							MenuUtil.LabelText(clone, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","uncr_error_taboo_txt"), false);
							Seq = SEQ.POPUP;
							popup = clone;
						}
						break;
					// Any other result, including codes not listed here, discards the saved name
					// and restores the default label so the player can enter a name again.
					default:
						//リトライする
						SaveData.Data.UserName = string.Empty;
						Seq = SEQ.INPUT;
						iobj.InputString = string.Empty;
						if( label != null )
						{
							label.text = default_name;
						}
						break;
					}
				}
				break;
			case SEQ.POPUP:
				break;
		}
	}

	//---------------------------------------------		
	//ポップアップ
	//---------------------------------------------		
	void ButtonCallbackError( int idx, int param)
	{
		if( Seq == SEQ.POPUP )
		{
			// Clearing popup and returning to INPUT here is what lets the OK button work again.
			if( popup != null )
			{
				MenuUtil.SetBool(popup, null, "switch", false);
				MenuUtil.DestroyObject( popup, 10 );
				popup = null;
				Seq = SEQ.INPUT;
			}
		}
	}

	//---------------------------------------------		
	//Okボタンタッチ
	//---------------------------------------------		
	void ButtonCallback( int idx, int param)
	{
		if( iobj == null )
		{
			return;
		}
		// The guards run in order: a missing input object, an open keyboard, a state other than
		// INPUT, or a name rejected by EnableUserName each make the press be ignored silently.
		if( iobj.IsShowKeyboard() )
		{
			return;
		}
		if( Seq != SEQ.INPUT )
		{
			return;
		}		
		if( ServerClient.EnableUserName( iobj.InputString ) == false )
		{
			return;
		}

		if( string.IsNullOrEmpty( iobj.InputString  ) )
		{
			iobj.InputString = string.Empty;
			//キャラ名表示用ラベル
			if( label != null )
			{
				label.text = default_name;
			}
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		SaveData.Data.UserName = string.Copy( iobj.InputString );
		//通信
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_NAME);
		// Moving to WAIT makes Update start polling on the next frame, and further OK presses are
		// ignored until the state changes.
		Seq = SEQ.WAIT;
	}
}
