/*
 * Runs a Facebook account screen as a per-frame state machine: Update dispatches on Seq (select,
 * login, logout, error popup, wait), and each branch steps through SubSeq, so handlers advance by
 * bumping SubSeq or by setting both fields together. The select phase wires the back and OK
 * buttons to selectCallback, shows the current login state, then idles at SubSeq 1 until a press
 * arrives. Login and logout send requests to the shared MenuFacebookAPI instance and poll IsBusy
 * every frame, then return to the idle select state. Failures go through callErrorPopup, which
 * records where to resume once the one-button popup is dismissed.
 */
using UnityEngine;

public class MenuFacebookBindViewRoot : MonoBehaviour {

	// ==================================================================
	// const
	// ==================================================================

	public enum FB_SEQ : int {
		/// <summary>
		/// Negative values are transient states; END has no case in Update, so once it is set no
		/// per-frame work runs.
		/// </summary>
		ERROR_POPUP = -2,
		WAITE = -1,

		SELECT = 0,
		LOGIN = 10,
		LOGOUT = 20,
		END = 99999
	}

	/// <summary>
	/// Picks the popup body in InitErrorPopup: SET_MESSAGE shows the string handed to
	/// callErrorPopup, and any other value shows the message table's network-error text.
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
	/// Seq to restore when a WAITE countdown ends; only SetWait assigns it.
	/// </summary>
	int BackSeq = 0;
	int SubSeq = 0;
	int WaitCount = 0;

	MenuFacebookAPI fbApi = null;

	bool bLogin = false;
	/// <summary>
	/// Set on leaving for the menu; InitFacebookLogin checks it so no login request starts after
	/// exit.
	/// </summary>
	bool bExit = false;

	GameObject ErrorPopupObj = null;
	int ErrorID = 0;
	/// <summary>
	/// Read only after callErrorPopup overwrites it, because ERROR_POPUP is entered only through
	/// that method.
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
		fbApi = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
		Seq = (int)FB_SEQ.SELECT;
	}

	// Update is called once per frame
	void Update () {
		// With WaitCount 30 the pre-decrement first goes below zero on the 31st call, so Seq
		// returns to BackSeq after 31 frames; selectCallback and ChangeScreen ignore input
		// meanwhile.
		switch(Seq) {
		case (int)FB_SEQ.WAITE:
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
		// The back button sends param 0 and the OK button param 1 to selectCallback; a missing
		// object or component is skipped.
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

		// SetWait switches Seq to WAITE, and the increment below still runs, so the screen resumes
		// at SELECT with SubSeq 1, the idle state where presses are accepted.
		SetWait((int)FB_SEQ.SELECT, 30);

		++SubSeq;
	}

	/// <summary>
	/// Sets the OK label and toggles the find_friend and account widgets; when logged in but no
	/// profile has been fetched, the account label shows a fixed placeholder instead of the name.
	/// </summary>
	void setLoginInfo(bool login)
	{
		GameObject obj = this.gameObject;
		if(login == true) {
			MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", "FB帳號綁定");
			MenuUtil.Active(obj, "pos/main/find_friend", false);
			MenuUtil.Active(obj, "pos/main/account_title", true);
			MenuUtil.Active(obj, "pos/main/account", true);
			if(fbApi.IsGetProfile()) {
				MenuUtil.LabelText(obj, "pos/main/account", fbApi.GetMyName());
			} else {
				MenuUtil.LabelText(obj, "pos/main/account", "Not GetProfile");
			}
		} else {
			MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", "請先登入FB");
			MenuUtil.Active(obj, "pos/main/find_friend", true);
			MenuUtil.Active(obj, "pos/main/account_title", false);
			MenuUtil.Active(obj, "pos/main/account", false);
		}
	}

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
		// After exit this returns without advancing SubSeq, so the login phase stays inert.
		if(bExit == true) return;

		// Locks menu input and shows the connecting indicator, through Menu.Instance when it
		// exists and the ServerClient popup otherwise; each way out of the login flow undoes this
		// through the same branch choice.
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
	/// Polls until the API is idle. If not logged in afterwards, error IDs 2, 3 or 4 show the API's
	/// own message, any other error ID the network text, and no error flag returns straight to idle
	/// select; the lock is released in every case. If logged in, the friend-list request starts and
	/// SubSeq moves to 2 with the lock kept.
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
		// Without an API it returns and the flow stays at SubSeq 2. A friend-list error shows the
		// network popup and releases the lock; otherwise the flow moves on.
		if(fbApi == null)
		{
			return;
		}

		if(fbApi.IsBusy() == false)
		{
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
	/// Steps: 0 sends the request, 1 waits for login, 2 waits for the friend list, 3 spends one
	/// frame, 4 releases the lock, refreshes labels and returns to idle select.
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

			// Refreshing bLogin here makes the next OK press choose logout.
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
		// Logout neither locks the menu nor shows the connecting indicator.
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
			// Once idle, bLogin and the labels are refreshed from the API whatever the outcome;
			// this path shows no error popup.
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
		// With a sub-menu root, the shared popup is opened and found as a sibling by its clone
		// name; otherwise the prefab is instantiated under the center panel. selectCallback closes
		// it by the same branch choice.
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
			// Param ERROR_POPUP (-2) routes the press to the popup branch of selectCallback
			// instead of the select-button branch.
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

		++SubSeq;
	}

	/// <summary>
	/// SubSeq 1 waits for the popup press, which sets 2; case 2 resumes at the stored Seq and
	/// SubSeq, which every caller here sets to SELECT and 1.
	/// </summary>
	void UpdateErrorPopup()
	{
		switch(SubSeq) {
		case 0:
			InitErrorPopup();
			break;

		case 1:
			break;

		case 2:
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}

	/// <summary>
	/// Only records the parameters and switches state; the popup is built on the next Update.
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
		// Popup presses act only while the popup is shown (SubSeq 1); select presses also need
		// SubSeq 1, and the back button additionally needs Seq to be SELECT.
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
			if(SubSeq == 1) {
				if(param == 0) {
					if(Seq == (int)FB_SEQ.SELECT) {
						ChangeScreen("back_to_menu");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
				}
				else if(param == 1) {
					// The choice follows bLogin as last read from the API.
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

	void ChangeScreen(string tag)
	{
		// A change requested during a WAITE countdown is dropped.
		if(Seq == (int)FB_SEQ.WAITE) return;

		if(tag == "back_to_menu") {
			// BackTab 41 goes to HOME_ROOT and any other value to MENU_SELECT; END then stops
			// per-frame work and bExit blocks new login requests.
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
			// SubSeq 1 skips InitFacebookSelect, so the buttons stay wired and no new wait starts.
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
