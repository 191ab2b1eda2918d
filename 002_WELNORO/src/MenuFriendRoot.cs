/*
 * Runs the friend screen as a state machine advanced from Update: SC_CHECK fetches the friend
 * list, SELECT builds rows for whichever friend window the sub-menu root shows and takes taps,
 * SEND waits on an accept, reject, bulk, delete or search request, and ERROR_POPUP shows a message
 * then resumes at a stored step. Every screen, row and popup button goes through selectCallback
 * with an integer param encoding what was pressed. After any change except a search the list is
 * fetched again and the window rebuilt, while search results are drawn straight into the search
 * window.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フレンド画面のルート (friend_header, SUB_MENU 32).
/// 一覧・申請・検索の窓 (33〜35) が開くと, その窓に MenuCooperatorList の行を並べ,
/// 承認・拒否・一括処理・削除・検索をサーバに送って一覧を取り直す.
/// 行ボタンの callBackParam はページ (1000 一覧, 2000 申請, 3000 検索) + 行番号.
/// </summary>
public class MenuFriendRoot : MonoBehaviour
{
	public enum SEQ
	{
		ERROR_POPUP = -2,
		SC_CHECK = 0,
		SELECT,
		SEND,
	};

	private enum ERROR_ID
	{
		NONE = 0,
		NETWORK_ERROR,
		FRIEND_MAX,
		NO_USER,
		DELETE_CHECK,
	};

	// 行のページ (MenuCooperatorList.PageType と同じ値)
	private const int PAGE_FRIEND = 1000;
	private const int PAGE_NOTICE = 2000;
	private const int PAGE_SEARCH = 3000;
	private const int PAGE_END = 4000;

	// 行ボタンの種類 (ページ + 行番号 の上に足す)
	private const int ROW_DELETE = 0;
	/// <summary>
	/// Example: rejecting notice row 3 sends 200000 + 2000 + 3 = 202003, which selectCallback
	/// splits back into kind 200000, page 2000 and index 3. The scheme holds while a page has fewer
	/// than 1000 rows.
	/// </summary>
	private const int ROW_ASSENT = 100000;
	private const int ROW_REJECT = 200000;

	// 画面のボタン
	private const int BTN_SORT = 1;
	/// <summary>
	/// Screen button params sit below PAGE_FRIEND, so once sort and search are handled any other of
	/// them decodes to page 0 and is ignored as a row.
	/// </summary>
	private const int BTN_SEARCH = 2;
	private const int BTN_POPUP_NO = 3;
	private const int BTN_POPUP_YES = 4;

	// 一括処理のチェック
	private const int CHECK_NONE = 0;
	private const int CHECK_ASSENT = 1;
	private const int CHECK_REJECT = 2;

	private int Seq = 0;
	private int SubSeq = 0;

	private GameObject itemObject;

	// 行を並べている窓 (SUB_MENU 番号, なければ -1)
	private int windowTab = -1;
	/// <summary>
	/// windowObj is the window rows are parented under; rows keeps those objects so they can be
	/// destroyed when the window or the search result changes.
	/// </summary>
	private GameObject windowObj;
	private List<GameObject> rows = new List<GameObject>();

	// 一覧の並び (SaveData.Data.friendList の番号)
	private List<int> friendOrder = new List<int>();

	// 申請の一括処理
	private bool bBulkActions = false;
	/// <summary>
	/// One entry per notice row, in noticeList order, while the notice window is shown; empty on
	/// other windows.
	/// </summary>
	private List<int> noticeChecks = new List<int>();
	private FriendNoticeBulkActions bulkActions;

	// 削除するフレンド (SaveData.Data.friendList の番号)
	private int deleteIndex = -1;

	// 送った API
	private ServerClient.SEQ sendSeq = ServerClient.SEQ.NONE;

	private int ErrorID = 0;
	/// <summary>
	/// Where the error popup resumes once dismissed; the delete confirmation rewrites it to SEND.
	/// </summary>
	private int ErrorPopupNextSeq = (int)SEQ.ERROR_POPUP;
	private int ErrorPopupNextSubSeq = 0;
	private GameObject popupObj;

	void Awake()
	{
		itemObject = Resources.Load("menu/menu_friend/friend_list_item") as GameObject;
		Seq = 0;
		SubSeq = 0;
	}

	void Start()
	{
		// Start begins the first list fetch; Awake has already loaded the row prefab that
		// createRows instantiates.
		Seq = (int)SEQ.SC_CHECK;
	}

	void Update()
	{
		switch (Seq) {
		case (int)SEQ.ERROR_POPUP:	UpdateErrorPopup();	break;
		case (int)SEQ.SC_CHECK:		UpdateSCCheck();	break;
		case (int)SEQ.SELECT:		UpdateSelect();		break;
		case (int)SEQ.SEND:			UpdateSend();		break;
		}
	}

	//----------------------------------------------------------------------
	// 一覧の取得
	//----------------------------------------------------------------------
	void UpdateSCCheck()
	{
		switch (SubSeq) {
		case 0:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_LIST);
			SubSeq++;
			break;
		case 1:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
					// A failed fetch still moves on to SELECT after the popup, so the window is
					// built from whatever list data is held.
					callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 0);
				} else {
					Seq = (int)SEQ.SELECT;
					SubSeq = 0;
				}
			}
			break;
		}
	}

	//----------------------------------------------------------------------
	// 窓の行
	//----------------------------------------------------------------------
	void UpdateSelect()
	{
		switch (SubSeq) {
		case 0:
			// 取り直した一覧で今の窓を作り直す
			windowTab = -1;
			SubSeq++;
			break;
		case 1:
			if (Menu.MenuSubRoot == null) {
				break;
			}
			int tab = Menu.MenuSubRoot.Tab;
			GameObject window;
			// Polled every frame: when the sub-menu root shows a tab other than the one built and
			// that tab has a window, its rows are rebuilt; tabs with no window entry are left
			// alone.
			if (tab != windowTab && Menu.MenuSubRoot.MenuList.TryGetValue(tab, out window)) {
				setWindow(tab, window);
			}
			break;
		}
	}

	void setWindow(int tab, GameObject window)
	{
		windowTab = tab;
		windowObj = window;
		releaseRows();
		// Building any window ends bulk mode and drops the previous bulk controls.
		bBulkActions = false;
		bulkActions = null;

		switch ((SUB_MENU)tab) {
		case SUB_MENU.FRIEND_LIST:
			SetButton(window, "btn_sort", BTN_SORT);
			MenuUtil.LabelText(window, "btn_sort/sort_txt", MenuFriendSort.SortName(SaveData.Data.FriendSortID), false);
			// friendOrder is filled by the saved sort id; rows follow it, and a delete maps back
			// through it to a friendList index.
			MenuFriendSort.SortFriends(SaveData.Data.FriendSortID, friendOrder, SaveData.Data.friendList);
			createRows(PAGE_FRIEND, SaveData.Data.friendList, friendOrder);
			break;
		case SUB_MENU.FRIEND_NOTICE:
			bulkActions = window.GetComponentInChildren<FriendNoticeBulkActions>();
			// Identity order keeps row i, noticeChecks[i] and noticeList[i] on the same request.
			List<int> order = new List<int>();
			for (int i = 0; i < SaveData.Data.noticeList.Count; i++) {
				order.Add(i);
			}
			createRows(PAGE_NOTICE, SaveData.Data.noticeList, order);
			// Runs after createRows because it sizes the checks from rows.Count.
			ResetCheck();
			if (bulkActions != null) {
				bulkActions.ScrollViewReset();
				if (SaveData.Data.noticeList.Count == 0) {
					bulkActions.AllRejectButttonDisabled();
				}
			}
			break;
		case SUB_MENU.FRIEND_INVITE:
			SetButton(window, "btn_search", BTN_SEARCH);
			InputObject input = window.GetComponentInChildren<InputObject>();
			if (input != null) {
				// At most 10 characters on a number pad, matching the numeric user id parsed in
				// selectCallback.
				input.MaxText = 10;
				input.keyboardType = TouchScreenKeyboardType.NumberPad;
			}
			break;
		}
	}

	void createRows(int page, List<SaveData.FriendInfo> list, List<int> order)
	{
		UIGrid grid = windowObj.GetComponentInChildren<UIGrid>();
		// Rows go under the window's UIGrid when present so Reposition lays them out; otherwise
		// directly under the window.
		GameObject parent = grid != null ? grid.gameObject : windowObj;
		for (int i = 0; i < order.Count; i++) {
			SaveData.FriendInfo info = list[order[i]];
			GameObject row = NGUITools.AddChild(parent, itemObject);
			MenuCooperatorList item = row.GetComponent<MenuCooperatorList>();
			item.initWithFriendInfo(info);
			item.setParent(windowObj);
			item.setFriendButton(page);
			// The param is page + i, where i is the position in order, not in list; a row lacking
			// one of these paths simply gets no callback for it.
			SetButton(row, "base/btn/btn_lift", page + i + ROW_DELETE);
			SetButton(row, "base/btn/btn_yes", page + i + ROW_ASSENT);
			SetButton(row, "base/btn/btn_no", page + i + ROW_REJECT);
			rows.Add(row);
		}
		if (grid != null) {
			grid.Reposition();
		}
	}

	void releaseRows()
	{
		foreach (GameObject row in rows) {
			Destroy(row);
		}
		rows.Clear();
	}

	void SetButton(GameObject obj, string path, int param)
	{
		Transform t = obj.transform.Find(path);
		ButtonObject button = t != null ? t.GetComponent<ButtonObject>() : null;
		if (button != null) {
			button.callBackParam = param;
			button.callBack = selectCallback;
		}
	}

	//----------------------------------------------------------------------
	// 申請の一括処理 (FriendNoticeBulkActions から)
	//----------------------------------------------------------------------
	/// <summary>
	/// 一括処理に移る. 以後, 申請の行の承認・拒否ボタンはすぐ送らずにチェックを付け外しする.
	/// </summary>
	public void StateToBulkActions()
	{
		// Only switches mode; sending waits for RequestToAssentsOrRejects.
		bBulkActions = true;
		ResetCheck();
	}

	public void ResetCheck()
	{
		noticeChecks.Clear();
		// The window test leaves noticeChecks empty on any other window, so dispChecks touches no
		// rows there.
		for (int i = 0; i < rows.Count && windowTab == (int)SUB_MENU.FRIEND_NOTICE; i++) {
			noticeChecks.Add(CHECK_NONE);
		}
		dispChecks();
	}

	public void AllRejects()
	{
		// Marks every notice for rejection; nothing is sent until RequestToAssentsOrRejects.
		for (int i = 0; i < noticeChecks.Count; i++) {
			noticeChecks[i] = CHECK_REJECT;
		}
		dispChecks();
		if (bulkActions != null) {
			bulkActions.AllRejectButttonDisabled();
		}
	}

	/// <summary>
	/// チェックの付いた申請をまとめて送る. チェックがなければ何もしない.
	/// </summary>
	public void RequestToAssentsOrRejects()
	{
		// Ignored while a fetch, send or popup is running.
		if (Seq != (int)SEQ.SELECT) {
			return;
		}
		List<int> assents = new List<int>();
		List<int> rejects = new List<int>();
		for (int i = 0; i < noticeChecks.Count; i++) {
			// Relies on noticeChecks[i] matching noticeList[i], which holds because notice rows
			// are built in list order.
			int id = SaveData.Data.noticeList[i].FriendListID;
			if (noticeChecks[i] == CHECK_ASSENT) {
				assents.Add(id);
			} else if (noticeChecks[i] == CHECK_REJECT) {
				rejects.Add(id);
			}
		}
		if (assents.Count + rejects.Count == 0) {
			return;
		}
		// Accepts and rejects go in one request; after it the list is fetched again.
		send(ServerClient.SEQ.FRIEND_BULK_ACCEPT_DECLINE, assents, rejects);
	}

	void dispChecks()
	{
		bool any = false;
		for (int i = 0; i < noticeChecks.Count; i++) {
			MenuUtil.Active(rows[i], "base/select", noticeChecks[i] != CHECK_NONE);
			MenuUtil.Active(rows[i], "base/select/assent", noticeChecks[i] == CHECK_ASSENT);
			MenuUtil.Active(rows[i], "base/select/reject", noticeChecks[i] == CHECK_REJECT);
			// The bulk send button is enabled only while at least one row has a check.
			any |= noticeChecks[i] != CHECK_NONE;
		}
		if (bulkActions != null) {
			bulkActions.BulkActionsButtonEnabled(any);
		}
	}

	void toggleCheck(int index, int check)
	{
		// Pressing the same choice twice clears it; pressing the other switches. Example: NONE,
		// assent gives ASSENT, assent again gives NONE, then reject gives REJECT.
		noticeChecks[index] = noticeChecks[index] == check ? CHECK_NONE : check;
		dispChecks();
	}

	//----------------------------------------------------------------------
	// 送信 (承認・拒否・一括・削除・検索) と一覧の取り直し
	//----------------------------------------------------------------------
	void send(ServerClient.SEQ seq, params object[] param)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(seq, param);
		// sendSeq tells UpdateSend which result to read.
		sendSeq = seq;
		Seq = (int)SEQ.SEND;
		SubSeq = 0;
	}

	void UpdateSend()
	{
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		if (client.IsBusy()) {
			return;
		}
		if (client.IsError()) {
			// Any network error returns to SC_CHECK after the popup, so the list is fetched again.
			callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SC_CHECK, 0);
		} else if (sendSeq == ServerClient.SEQ.FRIEND_ACCEPT && SCAPI_FriendAccept.Data.RESULT == -3018) {
			callErrorPopup((int)ERROR_ID.FRIEND_MAX, (int)SEQ.SC_CHECK, 0);
		} else if (sendSeq == ServerClient.SEQ.FRIEND_SEARCH) {
			// 見つかった人を並べる (見つからなければ前の結果も消す)
			releaseRows();
			// Results go into the current window without a refetch; SubSeq 1 resumes tap handling
			// with windowTab unchanged, so the rows stay.
			if (SCAPI_FriendSearch.Data.RESULT == 1 && SaveData.friendSearchList.Count > 0) {
				List<int> order = new List<int>();
				for (int i = 0; i < SaveData.friendSearchList.Count; i++) {
					order.Add(i);
				}
				createRows(PAGE_SEARCH, SaveData.friendSearchList, order);
				Seq = (int)SEQ.SELECT;
				SubSeq = 1;
			} else {
				// No match leaves the window empty and returns to tap handling after the popup.
				callErrorPopup((int)ERROR_ID.NO_USER, (int)SEQ.SELECT, 1);
			}
		} else {
			// 承認・拒否・一括・削除のあとは一覧を取り直す
			Seq = (int)SEQ.SC_CHECK;
			SubSeq = 0;
		}
	}

	//----------------------------------------------------------------------
	// ポップアップ
	//----------------------------------------------------------------------
	void InitErrorPopup()
	{
		// Only the delete confirmation has two buttons; every other message has a single OK wired
		// as BTN_POPUP_NO.
		bool check = ErrorID == (int)ERROR_ID.DELETE_CHECK;
		Menu.MenuSubRoot.OpenPopup(check ? 5 : 4, null, false);
		// OpenPopup must have created the clone before this lookup by name.
		popupObj = GameObject.Find(check ? "common_popup_2btn(Clone)" : "common_popup_1btn(Clone)");
		if (check) {
			SetButton(popupObj, "pos/btn_no", BTN_POPUP_NO);
			SetButton(popupObj, "pos/btn_yes", BTN_POPUP_YES);
		} else {
			SetButton(popupObj, "pos/btn_ok", BTN_POPUP_NO);
		}

		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		switch ((ERROR_ID)ErrorID) {
		case ERROR_ID.DELETE_CHECK:
			MenuUtil.LabelText(popupObj, "pos/title_txt", message.Get("menu", "fr_friend_delete_title"), false);
			// deleteIndex is a friendList index, set through friendOrder when the delete button
			// was pressed.
			MenuUtil.LabelText(popupObj, "pos/txt", string.Format(message.Get("menu", "fr_friend_delete_txt"), SaveData.Data.friendList[deleteIndex].UserName), false);
			break;
		case ERROR_ID.FRIEND_MAX:
			MenuUtil.LabelText(popupObj, "pos/title_txt", message.Get("menu", "fr_friend_error_max_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", message.Get("menu", "fr_friend_error_max_text"), false);
			break;
		case ERROR_ID.NO_USER:
			MenuUtil.LabelText(popupObj, "pos/title_txt", message.Get("menu", "fr_friend_search_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", message.Get("menu", "fr_friend_search_invalid_id"), false);
			break;
		case ERROR_ID.NETWORK_ERROR:
		default:
			MenuUtil.LabelText(popupObj, "pos/title_txt", message.Get("menu", "fr_friend_error_default_title"), false);
			MenuUtil.LabelText(popupObj, "pos/txt", message.Get("menu", "fr_friend_error_default"), false);
			break;
		}
		// Moves to step 1, where UpdateErrorPopup idles until selectCallback closes the popup and
		// advances to step 2.
		SubSeq++;
	}

	void UpdateErrorPopup()
	{
		switch (SubSeq) {
		case 0:	InitErrorPopup();	break;
		case 1:	break;
		case 2:
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}

	void callErrorPopup(int error_id, int next_seq, int next_subseq)
	{
		// Only records where to resume; the popup itself opens on the next Update.
		ErrorID = error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		Seq = (int)SEQ.ERROR_POPUP;
		SubSeq = 0;
	}

	//----------------------------------------------------------------------
	// 並び替え
	//----------------------------------------------------------------------
	void openSort()
	{
		Menu.MenuSubRoot.OpenPopup(8, null, false);
		MenuFriendSort sort = GameObject.Find("friend_sort_popup(Clone)").GetComponent<MenuFriendSort>();
		if (sort != null) {
			sort.callBackParam = BTN_SORT;
			// The popup receives friendOrder itself, and its result comes back through
			// sortCallback.
			sort.callBackList = friendOrder;
			sort.callBackSortBack = sortCallback;
			MenuFriendSort.searchFriendInfoList = SaveData.Data.friendList;
		}
	}

	void sortCallback(int idx, int param, List<int> lists)
	{
		// 1 は決定: 閉じて選んだ並びで作り直す
		if (idx == 1) {
			Menu.MenuSubRoot.ClosePopup();
			SaveData.Save();
			// Makes UpdateSelect rebuild the friend window with the saved sort id on its next
			// pass.
			windowTab = -1;
		}
	}

	//----------------------------------------------------------------------
	// ヘッダーのタブ (ボタンの onClick から): 一覧・申請・検索の窓に替える
	//----------------------------------------------------------------------
	public void OnClickTabList()
	{
		changeWindow(SUB_MENU.FRIEND_LIST);
	}

	public void OnClickTabNotice()
	{
		changeWindow(SUB_MENU.FRIEND_NOTICE);
	}

	public void OnClickTabInvite()
	{
		changeWindow(SUB_MENU.FRIEND_INVITE);
	}

	void changeWindow(SUB_MENU tab)
	{
		// Refused while a fetch, send or popup runs, when already on that tab, or during a menu
		// transition; UpdateSelect then notices the new tab and builds it.
		if (Seq != (int)SEQ.SELECT || SubSeq != 1 || Menu.MenuSubRoot.Tab == (int)tab || Menu.MenuSubRoot.IsMoveMenu()) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ChangeMenu((int)tab, false, 20);
	}

	//----------------------------------------------------------------------
	// コールバック
	//----------------------------------------------------------------------
	void selectCallback(int idx, int param)
	{
		if (Seq == (int)SEQ.ERROR_POPUP) {
			// In the popup only popup buttons count, and only once it is shown at step 1.
			if (SubSeq != 1 || (param != BTN_POPUP_NO && param != BTN_POPUP_YES)) {
				return;
			}
			Menu.MenuSubRoot.ClosePopup();
			SubSeq++;
			if (ErrorID == (int)ERROR_ID.DELETE_CHECK && param == BTN_POPUP_YES) {
				// 削除して一覧を取り直す
				ErrorPopupNextSeq = (int)SEQ.SEND;
				ErrorPopupNextSubSeq = 0;
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_DELETE, SaveData.Data.friendList[deleteIndex].FriendListID);
				sendSeq = ServerClient.SEQ.FRIEND_DELETE;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			} else {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			return;
		}
		// Other taps count only at step 1 of SELECT; while a window is rebuilt or a request runs
		// they are dropped.
		if (Seq != (int)SEQ.SELECT || SubSeq != 1) {
			return;
		}

		if (param == BTN_SORT) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			openSort();
			return;
		}
		if (param == BTN_SEARCH) {
			InputObject input = windowObj.GetComponentInChildren<InputObject>();
			// RequestString is applied to the typed text before parsing; only a positive integer
			// is sent.
			string id = input != null ? ServerClient.RequestString(input.InputString) : string.Empty;
			int userID;
			if (int.TryParse(id, out userID) && userID > 0) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				send(ServerClient.SEQ.FRIEND_SEARCH, userID);
			} else {
				callErrorPopup((int)ERROR_ID.NO_USER, (int)SEQ.SELECT, 1);
			}
			return;
		}

		// Integer division peels off the kind, then the page. Example: 1005 gives kind 0, page
		// 1000, index 5, a delete on friend row 5.
		int kind = param / ROW_ASSENT * ROW_ASSENT;
		int page = (param - kind) / PAGE_FRIEND * PAGE_FRIEND;
		int index = param - kind - page;
		// Params outside the three pages, including plain screen buttons, and indexes past the
		// built rows are ignored.
		if (page < PAGE_FRIEND || page >= PAGE_END || index >= rows.Count) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		if (page == PAGE_FRIEND && kind == ROW_DELETE) {
			deleteIndex = friendOrder[index];
			callErrorPopup((int)ERROR_ID.DELETE_CHECK, (int)SEQ.SELECT, 1);
		} else if (page == PAGE_NOTICE && bBulkActions) {
			toggleCheck(index, kind == ROW_ASSENT ? CHECK_ASSENT : CHECK_REJECT);
		} else if (page == PAGE_NOTICE && kind == ROW_ASSENT) {
			// Outside bulk mode a single accept or decline is sent at once; notice rows follow
			// list order, so index picks the request.
			send(ServerClient.SEQ.FRIEND_ACCEPT, SaveData.Data.noticeList[index].FriendListID);
		} else if (page == PAGE_NOTICE && kind == ROW_REJECT) {
			send(ServerClient.SEQ.FRIEND_DECLINE, SaveData.Data.noticeList[index].FriendListID);
		}
	}
}
