/*
 * Drives a Facebook login/logout screen frame by frame: Seq picks the phase (select, login,
 * logout, error popup, wait) and SubSeq the step inside it, and every handler advances by changing
 * these two fields. On entry the back and OK buttons are bound to selectCallback, labels come from
 * the message table according to the login state, and after a 31-frame wait the screen idles at
 * SubSeq 1. The OK press starts a login or logout request on the shared MenuFacebookAPI singleton,
 * whose IsBusy is polled until it completes. Errors route through callErrorPopup, which stores the
 * state to resume after the popup's button is pressed.
 */
using UnityEngine;

public class MenuFacebookViewRoot : MonoBehaviour {

	// ==================================================================
	// const
	// ==================================================================

	public enum FB_SEQ : int {
		/// <summary>
		/// WAITE and ERROR_POPUP are below zero so selectCallback's 0 to 99998 range never matches
		/// them; END falls through Update's default branch and does nothing.
		/// </summary>
		ERROR_POPUP = -2,
		WAITE = -1,

		SELECT = 0,
		LOGIN = 10,
		LOGOUT = 20,
		END = 99999
	}

	/// <summary>
	/// SET_MESSAGE makes InitErrorPopup show the stored string; other values show the network-error
	/// message.
	/// </summary>
	private enum FB_ERROR_ID : int {
		NONE = 0,
		NETWORK_ERROR = 1,
		SET_MESSAGE = 2
	}


	// ==================================================================
	// instance
	// ==================================================================

	// ==================================================================
	// member param
	// ==================================================================

	int Seq = 0;
	/// <summary>
	/// Target Seq for the WAITE countdown, written only by SetWait.
	/// </summary>
	int BackSeq = 0;
	int SubSeq = 0;
	int WaitCount = 0;

	MenuFacebookAPI fbApi = null;

	bool bLogin = false;
	/// <summary>
	/// Becomes true on the way back to the menu and keeps InitFacebookLogin from sending a request
	/// afterwards.
	/// </summary>
	bool bExit = false;

	GameObject ErrorPopupObj = null;
	int ErrorID = 0;
	/// <summary>
	/// Never used before callErrorPopup sets it, since no other code enters ERROR_POPUP.
	/// </summary>
	int ErrorPopupNextSeq = (int)FB_SEQ.ERROR_POPUP;
	int ErrorPopupNextSubSeq = 0;
	string ErrorPopupString = null;

	// ==================================================================
	// mono behavior
	// ==================================================================

	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		bExit = false;
	}

	// Use this for initialization
	void Start () {
		// Every phase handler dereferences fbApi, so it must be set here before Update dispatches.
		fbApi = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
		Seq = (int)FB_SEQ.SELECT;
	}

	// Update is called once per frame
	void Update () {
		switch(Seq) {
		case (int)FB_SEQ.WAITE:
			// Countdown: starting from 30, WaitCount hits -1 on the 31st frame and Seq jumps to
			// BackSeq.
			if((--WaitCount) < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;

		case (int)FB_SEQ.ERROR_POPUP:
			UpdateErrorPopup();
			break;

		case (int)FB_SEQ.SELECT:
			UpdateFacebookSelect();
			break;

		case (int)FB_SEQ.LOGIN:
			UpdateFacebookLogin();
			break;

		case (int)FB_SEQ.LOGOUT:
			UpdateFacebookLogout();
			break;

		default:
			break;
		}
	}

	// ==================================================================
	// private func
	// ==================================================================

	// ==================================================================
	// FacebookSelect
	// ==================================================================

	void InitFacebookSelect()
	{
		// Param 0 marks the back button and param 1 the OK button; either is skipped if its object
		// or ButtonObject is missing.
		Transform btn_obj = this.gameObject.transform.Find("btn_back");
		if(null != btn_obj) {
			ButtonObject btn_ok = btn_obj.GetComponent<ButtonObject>();
			if(null != btn_ok) {
				btn_ok.callBackParam = 0;
				btn_ok.callBack = selectCallback;
				btn_ok.enableBack();
			}
		}

		btn_obj = this.gameObject.transform.Find("pos/btn_ok");
		if(null != btn_obj) {
			ButtonObject btn_ok = btn_obj.GetComponent<ButtonObject>();
			if(null != btn_ok) {
				btn_ok.callBackParam = 1;
				btn_ok.callBack = selectCallback;
			}
		}

		bLogin = fbApi.IsLogin();
		setLoginInfo(bLogin);

		// The increment after SetWait still applies, so the wait ends in SELECT at SubSeq 1, where
		// presses are handled.
		SetWait((int)FB_SEQ.SELECT, 30);

		++SubSeq;
	}

	/// <summary>
	/// Logged in: OK reads as logout, account widgets show, find_friend hides, and the name appears
	/// only once the profile has been fetched. Logged out: the reverse, with OK reading as login.
	/// </summary>
	void setLoginInfo(bool login)
	{
		GameObject obj = this.gameObject;
		if(login == true) {
			MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_logout"));
			MenuUtil.Active(obj, "pos/main/find_friend", false);
			MenuUtil.Active(obj, "pos/main/account_title", true);
			MenuUtil.Active(obj, "pos/main/account", true);
			if(fbApi.IsGetProfile()) {
				MenuUtil.LabelText(obj, "pos/main/account", fbApi.GetMyName());
			} else {
				MenuUtil.LabelText(obj, "pos/main/account", "Not GetProfile");
			}
		} else {
			MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_login"));
			MenuUtil.Active(obj, "pos/main/find_friend", true);
			MenuUtil.Active(obj, "pos/main/account_title", false);
			MenuUtil.Active(obj, "pos/main/account", false);
		}
	}

	/// <summary>
	/// Only SubSeq 0 does work; SubSeq 1 waits for selectCallback.
	/// </summary>
	void UpdateFacebookSelect()
	{
		switch(SubSeq) {
		case 0:
			InitFacebookSelect();
			break;

		case 1:
			break;
		}
	}

	// ==================================================================
	// FacebookLogin
	// ==================================================================

	void InitFacebookLogin()
	{
		// Once exiting, the step keeps returning at SubSeq 0.
		if(bExit == true) return;

		// Lock and connect indicator go through Menu.Instance when present, otherwise through the
		// ServerClient popup; the release calls below mirror this choice.
		if(null != Menu.Instance) {
			Menu.Instance.IsLock = true;
			Menu.Instance.ActiveConnect(true);
		} else {
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}
		fbApi.Request((int)MenuFacebookAPI.FB_SEQ.LOGIN);
		++SubSeq;
	}

	/// <summary>
	/// Waits for the API to go idle. Still logged out means failure: error IDs 2 to 4 carry an API
	/// message to display, other error IDs get the network text, and no error flag goes back to
	/// idle select. The lock is then released. Logged in moves on to the friend list with the lock
	/// still held.
	/// </summary>
	void WaitFacebookLogin()
	{
		if(fbApi.IsBusy() == false) {
			if(fbApi.IsLogin() == false) {
				// かならずLOGIN -> not LOGIN となるためエラー
				if(fbApi.IsError((int)MenuFacebookAPI.FB_SEQ.LOGIN)) {
					// エラー処理
					switch(fbApi.GetErrorID((int)MenuFacebookAPI.FB_SEQ.LOGIN)) {
					case 2:
					case 3:
					case 4:
						callErrorPopup((int)FB_ERROR_ID.SET_MESSAGE, (int)FB_SEQ.SELECT, 1, fbApi.GetErrorMessage((int)MenuFacebookAPI.FB_SEQ.LOGIN));
						break;

					default:
						callErrorPopup((int)FB_ERROR_ID.NETWORK_ERROR, (int)FB_SEQ.SELECT, 1, null);
						break;
					}
				} else {
					ChangeScreen("back_to_select");
				}

				if(null != Menu.Instance) {
					Menu.Instance.IsLock = false;
					Menu.Instance.ActiveConnect(false);
				} else {
					SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
				}
			} else {
			  //フレンドリスト、レアイテム情報の取得
			  fbApi.Request((int)MenuFacebookAPI.FB_SEQ.FRIEND_LIST);
			  ++SubSeq;

			}
		}
	}

  /// <summary>
  /// 遊べるフレンドの取得結果に関わらず処理を続行する
  /// </summary>
	void WaitGamePlayFacebookFriendList()
	{
		// A null API leaves the flow stuck at SubSeq 2.
		if(fbApi == null)
		{
			return;
		}

		if(fbApi.IsBusy() == false)
		{
			// On error the network popup is queued and the lock released; otherwise SubSeq 3
			// follows.
			if(fbApi.IsError((int)MenuFacebookAPI.FB_SEQ.FRIEND_LIST))
			{
				// エラー処理
				callErrorPopup((int)FB_ERROR_ID.NETWORK_ERROR, (int)FB_SEQ.SELECT, 1, null);

				if(null != Menu.Instance)
				{
					Menu.Instance.IsLock = false;
					Menu.Instance.ActiveConnect(false);
				}
				else
				{
					SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
				}
			}
			else
			{
				++SubSeq;
			}
		}
	}

	/// <summary>
	/// 0 request login, 1 wait for it, 2 wait for the friend list, 3 one idle frame, 4 unlock,
	/// refresh labels and go back to idle select.
	/// </summary>
	void UpdateFacebookLogin()
	{
		switch(SubSeq) {
		case 0:
			InitFacebookLogin();
			break;

		case 1:
			WaitFacebookLogin();
			break;

		case 2:
            WaitGamePlayFacebookFriendList();
			break;

		case 3:		/* フレンド処理+αだまして待機 */
			++SubSeq;
			break;

		case 4:
			if(null != Menu.Instance) {
				Menu.Instance.IsLock = false;
				Menu.Instance.ActiveConnect(false);
			} else {
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
			}

			// Updating bLogin here flips what the next OK press does.
			bLogin = fbApi.IsLogin();
			setLoginInfo(bLogin);
			ChangeScreen("back_to_select");
			break;
		}
	}

	// ==================================================================
	// FacebookLogout
	// ==================================================================

	void InitFacebookLogout()
	{
		// No lock or connect indicator is shown for logout.
		fbApi.Request((int)MenuFacebookAPI.FB_SEQ.LOGOUT);
		++SubSeq;
	}

	void UpdateFacebookLogout()
	{
		switch(SubSeq) {
		case 0:
			InitFacebookLogout();
			break;

		case 1:
			// The result is read back from IsLogin; a failed logout shows no popup and leaves the
			// labels in the logged-in state.
			if(fbApi.IsBusy() == false) {
				bLogin = fbApi.IsLogin();
				setLoginInfo(bLogin);
				ChangeScreen("back_to_select");
			}
			break;
		}
	}

	// ==================================================================
	// ErrorPopup
	// ==================================================================

	void InitErrorPopup()
	{
		// The popup comes from the sub-menu root when one exists (then located as a sibling
		// clone), or is instantiated from resources under the center panel; closing in
		// selectCallback follows the same test.
		if(null != Menu.MenuSubRoot)
		{
			//ポップアップ表示
			Menu.MenuSubRoot.OpenPopup (4, null);	// 4: 1ボタンポップアップ

			//表示したポップアップのゲームオブジェクト取得
			ErrorPopupObj = this.gameObject.transform.Find ("../common_popup_1btn(Clone)").gameObject;
		}
		else
		{
			ErrorPopupObj = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/common_popup_1btn") as GameObject);
		}

		ButtonObject btn_ok = ErrorPopupObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(null != btn_ok) {
			// The negative param steers the press into selectCallback's popup branch.
			btn_ok.callBackParam = (int)FB_SEQ.ERROR_POPUP;
			btn_ok.callBack = selectCallback;
			btn_ok.enableBack();
		}

		switch(ErrorID) {
		case (int)FB_ERROR_ID.SET_MESSAGE:
			MenuUtil.LabelText(ErrorPopupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error"));
			MenuUtil.LabelText(ErrorPopupObj, "pos/txt", ErrorPopupString);
			break;

		case (int)FB_ERROR_ID.NETWORK_ERROR:
		default:
			MenuUtil.LabelText(ErrorPopupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error"));
			MenuUtil.LabelText(ErrorPopupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error_net"));
			break;
		}

		// SubSeq 1 waits for the press; selectCallback then sets 2.
		++SubSeq;
	}

	void UpdateErrorPopup()
	{
		switch(SubSeq) {
		case 0:
			InitErrorPopup();
			break;

		case 1:
			break;

		// Resumes where callErrorPopup was told to; here always SELECT at SubSeq 1.
		case 2:
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}

	/// <summary>
	/// Stores the message and resume point and resets SubSeq to 0, so InitErrorPopup runs next
	/// frame.
	/// </summary>
	void callErrorPopup(int error_id, int next_seq, int next_subseq, string message)
	{
		ErrorID = error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		ErrorPopupString = message;
		Seq = (int)FB_SEQ.ERROR_POPUP;
		SubSeq = 0;
	}

	// ==================================================================
	// callback
	// ==================================================================

	void selectCallback(int idx, int param)
	{
		// Input is ignored while WAITE counts down.
		if(Seq == (int)FB_SEQ.WAITE) return;

		if(param == (int)FB_SEQ.ERROR_POPUP) {
			if(SubSeq == 1) {
				//ポップアップを消す
				if (null != Menu.MenuSubRoot) {
					//新ポップアップ消去処理
					Menu.MenuSubRoot.ClosePopup ();
				}else{
					//旧ポップアップ消去処理
					MenuUtil.SetBool(ErrorPopupObj, null, "switch", false);
					MenuUtil.DestroyObject(ErrorPopupObj, 20);
				}

				++SubSeq;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		else if(param >= 0 && param < 99999) {
			// Select presses count only when idle at SubSeq 1; the back button also requires Seq
			// to be SELECT, so it does nothing during login or logout.
			if(SubSeq == 1) {
				if(param == 0) {
					if(Seq == (int)FB_SEQ.SELECT) {
						ChangeScreen("back_to_menu");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
				}
				else if(param == 1) {
					// bLogin decides between logout and login.
					ChangeScreen(bLogin ? "logout" : "login");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		}
	}

	// ==================================================================
	// subroutine
	// ==================================================================

	void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)FB_SEQ.WAITE;
	}

	/// <summary>
	/// Maps a tag to a new Seq/SubSeq pair; unknown tags change nothing, and during WAITE every tag
	/// is ignored.
	/// </summary>
	void ChangeScreen(string tag)
	{
		if(Seq == (int)FB_SEQ.WAITE) return;

		if(tag == "back_to_menu") {
			// BackTab 41 leads to HOME_ROOT, others to MENU_SELECT; END and bExit then halt the
			// screen.
			if(Menu.MenuSubRoot.BackTab == 41) {
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false, 20);
			} else {
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
			}
			Seq = (int)FB_SEQ.END;
			SubSeq = 0;

			bExit = true;
		} else if(tag == "back_to_select") {
			Seq = (int)FB_SEQ.SELECT;
			// Returning at SubSeq 1 skips re-initialisation, so no wait is started and the buttons
			// keep their bindings.
			SubSeq = 1;
		} else if(tag == "login") {
			Seq = (int)FB_SEQ.LOGIN;
			SubSeq = 0;
		} else if(tag == "logout") {
			Seq = (int)FB_SEQ.LOGOUT;
			SubSeq = 0;
		}
	}

	// ==================================================================

}
