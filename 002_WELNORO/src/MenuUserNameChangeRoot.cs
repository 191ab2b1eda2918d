/*
 * Runs the user-name change screen as a frame-driven state machine: Update dispatches on Seq, and
 * each state uses SubSeq for its own steps, with step 0 doing one-time setup. Button and input
 * callbacks only change Seq or SubSeq, and the next Update acts on the change. Entering a name and
 * pressing OK moves to SEND, which stores the name in SaveData, requests the server update and
 * waits for the result. Each outcome opens a one-button popup through callErrorPopup, and closing
 * the popup returns to the idle step of SELECT.
 */
using UnityEngine;

// 名称変更
public class MenuUserNameChangeRoot : MonoBehaviour
{
	// シーケンス
	public enum SEQ
	{
		/// <summary>
		/// Negative values are short-lived states and SELECT (0) is the start state. END has no
		/// case in Update, so once it is reached the component does nothing more.
		/// </summary>
		ERROR_POPUP = -2,
		WAITE = -1,
		SELECT,
		SEND,
		END = 99999,
	};

	// エラーID
	private enum ERROR_ID
	{
		/// <summary>
		/// Picks the popup text in InitErrorPopup; NONE and NETWORK_ERROR both get the network
		/// error text.
		/// </summary>
		NONE = 0,
		NETWORK_ERROR,	//!< ネットワークエラー
		NAME_TABOO,		//!< 利用不可な文字列
		NAME_COMPLETED,	//!< 変更完了
	};

	/// <summary>
	/// Seq holds a SEQ value as an int. SubSeq is the step within that state and is reset to 0
	/// whenever Seq changes through ChangeScreen or callErrorPopup.
	/// </summary>
	private int Seq = 0;
	/// <summary>
	/// State to return to when a WAITE countdown ends.
	/// </summary>
	private int BackSeq = 0;
	private int SubSeq = 0;
	private int WaitCount = 0;
	private InputObject input;
	/// <summary>
	/// Last name the server accepted. checkName rejects a name equal to it, and a failed send
	/// copies it back into SaveData.
	/// </summary>
	private string oldUserName;

	private int ErrorID = 0;
	/// <summary>
	/// State and step the popup hands control to once it closes; every caller passes SELECT, 1.
	/// </summary>
	private int ErrorPopupNextSeq = (int)SEQ.ERROR_POPUP;
	private int ErrorPopupNextSubSeq = 0;

	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
	}

	void Start()
	{
		Seq = 0;
	}

	void Update()
	{
		switch ((SEQ)Seq) {
		case SEQ.WAITE:
			// ウェイト
			if( (--WaitCount) < 0 )
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case SEQ.ERROR_POPUP:	UpdateErrorPopup();		break;
		case SEQ.SELECT:		UpdateUserNameChange();	break;
		case SEQ.SEND:			UpdateSCSend();			break;
		}
	}

	// 名称変更初期化
	void InitUserNameChange()
	{
		GameObject menuRoot = this.gameObject;

		// 戻るボタンの初期化
		ButtonObject btnback = menuRoot.transform.Find ("btn_back").GetComponent<ButtonObject> ();
		if (btnback != null) {
			btnback.callBackParam = 0;
			btnback.callBack = selectCallback;
			btnback.enableBack ();
		}

		// OKボタン
		ButtonObject btnok = menuRoot.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		if (btnok != null) {
			btnok.callBackParam = 1;
			btnok.callBack = selectCallback;
		}

		// ユーザー名
		oldUserName = string.Copy (SaveData.Data.UserName);

		// 入力ボックスを利用可能に
		GameObject userNameObj = menuRoot.transform.Find ("pos/input/input_txt").gameObject;
		input = userNameObj.GetComponent<InputObject> ();
		input.MaxText = 8;
		input.InputString = SaveData.Data.UserName;
		input.callBack = callbackInput;
		input.callBackParam = 0;

		UILabel label = userNameObj.GetComponent<UILabel> ();
		if(label != null)
		{
			label.text = input.InputString;
		}

		// OK starts hidden. The wait that follows records SELECT as the return state, and SubSeq
		// becomes 1, so after the wait SELECT sits idle and only the callbacks act.
		dispOkButton(false);

		// ボタン振動防止ウェイト
		SetWait (Seq, 30);

		SubSeq++;
	}

	// OKボタン表示切替
	void dispOkButton(bool f)
	{
		MenuUtil.Active (gameObject, "pos/btn_ok", f);
	}

	// 名前入力コールバック
	void callbackInput(string str, int param)
	{
		// Runs on each input change, so OK is shown only while the current text passes checkName.
		dispOkButton (checkName ());
	}

	// 名称変更処理
	void UpdateUserNameChange()
	{
		// Step 0 builds the screen once; step 1 does nothing and waits for selectCallback.
		switch(SubSeq) {
			case 0:
			{
				InitUserNameChange();
			}
			break;
			case 1:
			{
			}
			break;
		}
	}

	// 送信処理初期化
	void InitSCSend()
	{
		// SaveData holds the new name from here on; UpdateSCSend puts oldUserName back if the
		// server does not report success.
		SaveData.Data.UserName = input.InputString;

		// ユーザー情報更新
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_NAME);

		SubSeq ++;
	}

	// 送信処理
	void UpdateSCSend()
	{
		switch(SubSeq) {
			case 0:		InitSCSend();		break;
			case 1:
			{
				// Polls each frame until the request finishes, then branches on the result code.
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
					switch (SCAPI_UserName.Data.RESULT) {
						case 1: // 成功
							callErrorPopup ((int)ERROR_ID.NAME_COMPLETED, (int)SEQ.SELECT, 1);

							oldUserName = string.Copy (SaveData.Data.UserName);
						break;

						case -9112:	// 利用できない文字列
						case -9005:	// 文字列長オーバー
							callErrorPopup ((int)ERROR_ID.NAME_TABOO, (int)SEQ.SELECT, 1);

							SaveData.Data.UserName = string.Copy (oldUserName);
						break;

						default:
							// 通信エラー
							callErrorPopup ((int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1);

							SaveData.Data.UserName = string.Copy (oldUserName);
						break;
					}

					// OK is hidden after any outcome, and because the text has not changed it only
					// reappears after the next edit.
					dispOkButton (false);
				}
			}
			break;
		}
	}

	// エラーポップアップ初期化
	void InitErrorPopup()
	{
		// ポップアップを開く
		Menu.MenuSubRoot.OpenPopup(4, null, false);

		// The popup is a sibling created by OpenPopup. Its OK button gets param -2, which equals
		// SEQ.ERROR_POPUP, and selectCallback uses that to tell it apart.
		GameObject popup1btnObj = transform.Find ("../common_popup_1btn(Clone)").gameObject;

		// OKボタンの初期化
		ButtonObject btnok = popup1btnObj.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
		if (btnok != null) {
			btnok.callBackParam = -2;
			btnok.callBack = selectCallback;
			btnok.enableBack ();
		}

		switch ((ERROR_ID)ErrorID)
		{
			case ERROR_ID.NAME_COMPLETED:
				MenuUtil.LabelText(popup1btnObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_change_name_title"));
				MenuUtil.LabelText(popup1btnObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_change_name_txt"));
			break;

			case ERROR_ID.NAME_TABOO:
				MenuUtil.LabelText(popup1btnObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_title"));
				MenuUtil.LabelText(popup1btnObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_taboo_txt"));
			break;

			case ERROR_ID.NETWORK_ERROR:
			default:
				MenuUtil.LabelText(popup1btnObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_title"));
				MenuUtil.LabelText(popup1btnObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_connect_net_txt"));
			break;
		}

		SubSeq ++;
	}

	// エラーポップアップ
	void UpdateErrorPopup()
	{
		// This check always holds, because the method is only called from the ERROR_POPUP case.
		switch ((SEQ)Seq) {
		case SEQ.ERROR_POPUP:
			{
				switch (SubSeq) {
				case 0:		InitErrorPopup();		break;
				case 1:
					{
					}
					break;
				// Step 2 is reached only after selectCallback closes the popup at step 1.
				case 2:
					{
						Seq = ErrorPopupNextSeq;
						SubSeq = ErrorPopupNextSubSeq;
					}
					break;
				}
			}
			break;
		}
	}

	// エラーポップアップ起動
	void callErrorPopup(int error_id, int next_seq, int next_subseq)
	{
		// Only records the target; the popup is built on the next Update, at step 0.
		ErrorID = error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		Seq = (int)SEQ.ERROR_POPUP;
		SubSeq = 0;
	}

	// 入力キーボード表示中判定
	bool IsShowKeyboard()
	{
		if (input != null && input.IsShowKeyboard ()) {
			return true;
		}

		return false;
	}

	//----------------------------------------------------------------------
	// コールバック
	//----------------------------------------------------------------------
	void selectCallback(int idx, int param)
	{
		// 入力キーボード表示中は処理しない
		if (IsShowKeyboard ()) {
			return;
		}
		// Taps during the wait after setup are ignored.
		if ((SEQ)Seq == SEQ.WAITE) {
			return;
		}

		if (param == (int)SEQ.ERROR_POPUP) {
			if (SubSeq == 1) {
				// ポップアップ閉じる
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if (param >= 0 && param < 99999 && SubSeq == 1) {
			if (param == 0) {
				ChangeScreen ("back_to_menu");

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if (param == 1 && Seq == (int)SEQ.SELECT) {
				if (checkName () == true) {
					ChangeScreen ("send");
				}
				
				// The OK sound plays even when checkName fails and nothing is sent.
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			}
		}
	}

	bool checkName()
	{
		// Both conditions must hold; for example, resubmitting the current name returns false.
		if (ServerClient.EnableUserName(input.InputString) == true && input.InputString != oldUserName) {
			return true;
		}

		return false;
	}

	//------------------------------------------------
	// ウェイト
	//------------------------------------------------
	// ウェイト設定
	private void SetWait( int nextSeq, int Count )
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAITE;
	}

	// 画面遷移
	private void ChangeScreen(string tag)
	{
		// 処理停止中
		if ((SEQ)Seq == SEQ.WAITE) {
			return;
		}

		// Going back sets END, which stops Update; send starts SEND at step 0.
		if (tag == "back_to_menu") {
			// 戻る
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);

			Seq = (int)SEQ.END;
			SubSeq = 0;
		} else if (tag == "send") {
			// 送信
			Seq = (int)SEQ.SEND;
			SubSeq = 0;
		}
	}
}
