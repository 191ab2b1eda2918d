/*
 * Decides once per frame, over repeated Update calls, whether to resend the LOGIN request after
 * the local date changes or the hour LOGIN_CHECK_HOUR passes since the last LOGIN request. PREPARE
 * compares server time with that request's time and EXECUTION waits for the reply. If the returned
 * consecutive count differs from SaveData.LoginBonusCount, a one-button popup opens and its OK
 * button sends the player to the MpLogin scene. loginDayChange lives on GlobalParamObject, so it
 * carries across instances.
 */
using System;
using UnityEngine;

/** 
* ログインボーナスチェック
**/

public class MenuLoginBonusCheck
{
	private enum Sequence
	{
		PREPARE = 0,
		EXECUTION,
		COMPLETE,
		SETUP_POPUP,
		WAIT,
		END	
	};
	
	private Sequence		Seq;
	private bool			bBusy;
	/// <summary>
	/// Read once when the object is built, so the singleton must already exist at construction.
	/// </summary>
	private GlobalParamObject globalParamObject = SingletonMonoBehaviour<GlobalParamObject>.Instance;
	private const int LOGIN_CHECK_HOUR = 4;

	/** コンストラクタ */
	public MenuLoginBonusCheck()
	{
		Seq = Sequence.PREPARE;
		bBusy = true;
	}


	/** デストラクタ */
	~MenuLoginBonusCheck()
	{

	}
	
		
	/** 制御 */
	public void Update()
	{
		switch( Seq ) {
		case Sequence.PREPARE:
			// With no active connection the check is skipped and the object finishes at once.
			if(!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				bBusy = false;
				Seq = Sequence.COMPLETE;
			} else {
				// While the client is busy, Seq stays PREPARE and the check repeats next frame.
				if (! SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
					long time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
					long requested = SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.LOGIN);
					DateTime dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(time).ToLocalTime();
					DateTime lastDateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(requested).ToLocalTime();

					bool transition = false;
					// Only the day of the month is compared. Example: the last request was at
					// 23:50 on the 10th, it is now 00:10 on the 11th, and the flag is clear, so a
					// request is forced and the flag is set. The flag clears again once the hour
					// reaches 2.
					if(!globalParamObject.loginDayChange && dateTime.Day != lastDateTime.Day) {
						transition = true;
						globalParamObject.loginDayChange = true;
					} else if(globalParamObject.loginDayChange && dateTime.Hour > 1) {
						globalParamObject.loginDayChange = false;
					}

					// Example: the last request was at 03:30, it is now 04:05 on the same day, and
					// the flag is clear, so crossing the hour boundary forces a request.
					if (!globalParamObject.loginDayChange && dateTime.Hour >= LOGIN_CHECK_HOUR && lastDateTime.Hour < LOGIN_CHECK_HOUR) {
						transition = true;
						globalParamObject.loginDayChange = true;
					}

					// While the flag stays set, a request is also sent once time minus requested
					// exceeds 300000 in ServerTime's units.
					if(transition || (globalParamObject.loginDayChange && (time - requested) > 300000)) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
						bBusy = true;
						Seq = Sequence.EXECUTION;
					} else {
						bBusy = false;
						Seq = Sequence.COMPLETE;
					}
				}
			}
			break;
		case Sequence.EXECUTION:
			if(! SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				// On error, COMPLETE clears bBusy on the next Update.
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
					Seq = Sequence.COMPLETE;
				} else if (SCAPI_Login.Data != null && SCAPI_Login.Data.RESULT == 1) {
					#region 次のログイン日数 == 保存しているログイン日数でない場合(７日間終了時)は日付またぎで作り直しメッセージを出す
					if(SCAPI_Login.Data.LOGIN_COUNT.cons != SaveData.Data.LoginBonusCount) {
						Seq = Sequence.SETUP_POPUP;
						globalParamObject.loginDayChange = false;
					} else {
						Seq = Sequence.COMPLETE;
					}
					#endregion
				}
			}
			break;
		case Sequence.COMPLETE:
			bBusy = false;
			break;
		case Sequence.SETUP_POPUP:
			#region ポップアップセットアップ
			// Waits frame by frame until no other popup is open.
			if(!Menu.MenuSubRoot.IsPopupActive()) {
				Menu.MenuSubRoot.OpenPopup(4, null, false);	// 4: 1ボタンポップアップ
                GameObject work = GameObject.Find("menu_sub_root/common_popup_1btn(Clone)").gameObject;
				ButtonObject _btn = work.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
				if(_btn != null) {
					_btn.callBackParam = 0;
					_btn.callBack = selectCallback;
					_btn.enableBack();
				}


				MessageData _message = SingletonMonoBehaviour<MessageData>.Instance;
							
                MenuUtil.LabelText(work, "pos/title_txt", _message.Get("menu", "login_day_change_title"), false);
                MenuUtil.LabelText(work, "pos/txt", _message.Get("menu", "login_day_change_message"), false);

				// WAIT does nothing by itself; only selectCallback moves on to END.
				Seq = Sequence.WAIT;
			}
			#endregion
			break;
		case Sequence.WAIT:
			break;
		}
	}
	/** 
	* タッチされた場合の処理
	**/
	private void selectCallback(int idx, int param) {
		// Taps outside WAIT are ignored. END is never left and bBusy stays true, so IsBusy keeps
		// returning true after the scene change.
		switch(Seq) {
		case Sequence.WAIT:
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin", false);
			globalParamObject.toMenuScreen = (int)SUB_MENU.HOME_ROOT;
			Seq = Sequence.END;
			break;
		}
	}
	

	/** 制御中か */
	public bool IsBusy()
	{
		return bBusy;
	}
}
