/// <summary>
/// Runs the present box menu screen as a frame-driven state machine, with Seq picking the phase
/// (list selection, server send, popup, timed wait, end) and SubSeq the step within it. Update
/// dispatches on Seq, and server work goes through the ServerClient singleton: each step queues a
/// request and later steps poll IsBusy and IsError every frame before reading SCAPI_* data. Every
/// button calls selectCallback, whose param says which button was pressed, and ChangeScreen is the
/// one place that switches phases. selectIndex carries the chosen action from selection through
/// sending to the result popup, and popupID plus the actionButton delegates tie each popup to what
/// its buttons do.
/// </summary>
public class MenuPresentBoxRoot : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Count above which a receive-all asks for confirmation first. It is also formatted into the
	/// limit info label.
	/// </summary>
	private int PRESENT_LIMIT_MAX = 200;

	/// <summary>
	/// WAITE has no explicit value, so it follows BACK_MENU and equals -1. PRESENT_TOP and POPUP
	/// also act as bases for button callback params: rows send 10 + row index and popup buttons
	/// send 20000 + button number.
	/// </summary>
	public enum PBOX_SEQ {
		BACK_MENU = -2,
		WAITE,
		SELECT = 0,
		PRESENT_TOP = 10,
		SC_SEND = 10000,
		POPUP = 20000,
		END = 99999,
	}

	/// <summary>
	/// Current phase, compared against casts of PBOX_SEQ. Update does nothing while it is END or
	/// any value without a case.
	/// </summary>
	private int Seq;
	/// <summary>
	/// Phase that the WAITE countdown restores when it runs out.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step within the current phase. ChangeScreen resets it to 0 for popup and sc_check, and sets
	/// it to 2 for back_to_select.
	/// </summary>
	private int SubSeq;
	/// <summary>
	/// Frames left in the WAITE phase. Update decrements it before testing it.
	/// </summary>
	private int WaitCount;

	private UnityEngine.GameObject itemObject;
	private UnityEngine.GameObject popupObject;
	private UnityEngine.GameObject listView;

	/// <summary>
	/// POPUP_ID value that setPopupInfo builds the next popup from.
	/// </summary>
	private int popupID;
	/// <summary>
	/// Chosen action: 0 or more is a row index into presentsID, -1 receives items only, -2 receives
	/// everything, and -3 buys diver frame space.
	/// </summary>
	private int selectIndex;
	/// <summary>
	/// Position in sendList that StartServerSend sends. InitServerSend resets it to 0.
	/// </summary>
	private int sendIndex;

	/// <summary>
	/// Each value except NONE has its own case in setPopupInfo. NONE falls through, so no popup
	/// object is built.
	/// </summary>
	private enum POPUP_ID {
		NONE,
		NETWORK_ERROR,		// 通信エラー
		NO_PRESENT,			// プレゼント無いよ
		ONE_GET,			// 1つ取得完了
		ALL_GET,			// 全取得完了
		TENS_GET,			// 10件取得完了
		CARD_OVER,			// ダイバー所持数オーバー
		CARD_FRAME_BUY,		// ダイバー枠拡張購入
		CARD_FRAME_BUY_OK,	// ダイバー枠拡張購入完了
		CARD_FRAME_BUY_OVER,// ダイバー枠拡張購入上限に達した
		RECEIVE_OVER_LIMIT,	// 所持限界受け取り確認
		RECEIVE_OVER_LIMIT_DIVER,	// ダイバー所持限界受け取り確認
	};
	/// <summary>
	/// Button number pressed in the popup, found by subtracting PBOX_SEQ.POPUP from the callback
	/// param. setNextScenePopup reads it.
	/// </summary>
	private int popupSelect;

	/// <summary>
	/// Set when the user accepts the receive-over-limit warnings. InitServerSend then skips the
	/// matching warning on the next pass. back_to_select clears both flags.
	/// </summary>
	private bool isConfirmReceiveOverLimit;
	private bool isConfirmReceiveOverLimitCard;

	/// <summary>
	/// Row layout: x is grid_sx, and y = grid_dy * index + grid_sy. Row 2 therefore sits at -118 *
	/// 2 + 190 = -46.
	/// </summary>
	private float grid_sx;
	private float grid_sy = 190f;
	private float grid_dy = -118f;

	/// <summary>
	/// Pairs a present's index in SaveData with the row GameObject built for it, so
	/// releasePresentList can destroy the row later.
	/// </summary>
	private class PresentInfo {
		public int id;
		public UnityEngine.GameObject obj;
	};
	/// <summary>
	/// Rows created by callbackCreatePresent. releasePresentList empties it.
	/// </summary>
	private System.Collections.Generic.List<PresentInfo> presents = new System.Collections.Generic.List<PresentInfo>();
	/// <summary>
	/// Indices 0 to SaveData.GetPresentInfoMax() - 1, rebuilt by getPresentBoxList. Row index i and
	/// selectIndex both look up entries here.
	/// </summary>
	private System.Collections.Generic.List<int> presentsID = new System.Collections.Generic.List<int>();

	private void Awake () {
		// Row prefab, loaded once here and instantiated for every row in createPresent.
		this.itemObject = UnityEngine.Resources.Load("menu/menu_presentbox/present_list") as UnityEngine.GameObject;
		this.Seq = 0;
		this.SubSeq = 0;
		this.WaitCount = 0;
		this.selectIndex = 0;
		this.presentsID.Clear();
		this.presents.Clear();
		// Field initializers run before Awake, so sendList already exists at this point.
		this.sendList.Clear();
	}

	private void Start () {
		// Unity runs Start before the first Update, so listView is set before any code path builds
		// or releases the list.
		this.listView = gameObject.transform.Find("scroll_offset/scrollview").gameObject;
	}

	private void Update () {
		// BACK_MENU, PRESENT_TOP and END have no case here, so Seq = END leaves the component
		// inert once it has handed off to another menu.
		switch( Seq ) {
		case (int)PBOX_SEQ.WAITE :
			// The counter is decremented before the test. SetWait(Seq, 20) therefore holds for 21
			// frames: the values go 19 down to 0, then -1 restores BackSeq.
			if( --WaitCount < 0 ) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)PBOX_SEQ.SELECT :
			UpdatePresentBoxSelect();
			break;
		case (int)PBOX_SEQ.SC_SEND :
			UpdateServerSend();
			break;
		case (int)PBOX_SEQ.POPUP :
			UpdatePopup();
			break;
		}
	}

	// 初期化
	private void InitPresentBoxSelect() {
		// Step 0 of the selection phase. It binds the back, items-only and receive-all buttons to
		// params 0, 1 and 2, fills the limit info label, and queues the list request that step 1
		// polls.
		UnityEngine.GameObject root = base.gameObject;
		ButtonObject button;
		button = root.transform.Find("btn_back").GetComponent<ButtonObject>();		// 戻る
		if( button != null ) {
			button.callBackParam = 0;
			button.callBack = selectCallback;
			button.enableBack();
		}
		button = root.transform.Find("receive/btn_without_diver").GetComponent<ButtonObject>();
		if( button != null ) {
			button.callBackParam = 1;
			button.callBack = selectCallback;
		}
		button = root.transform.Find("receive/btn_receive_all").GetComponent<ButtonObject>();
		if( button != null ) {
			button.callBackParam = 2;
			button.callBack = selectCallback;
		}
		MenuUtil.LabelText(root, "present_limit_top/info_txt", 
		                   string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_limit_over_info_txt"), PRESENT_LIMIT_MAX));

		// The reply is read only in UpdatePresentBoxSelect step 1, after the client stops
		// reporting busy.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);

		// Moves to step 1 so the request is issued only once.
		++SubSeq;
	}

	// プレゼント箱からデータ取得
	private void getPresentBoxList() {
		// Rebuilds the index list from the count SaveData currently holds, so it reflects the most
		// recent list response.
		presentsID.Clear();
		for (int i = 0; i < SaveData.GetPresentInfoMax(); i++) {
			presentsID.Add(i);
		}

		// Stores and saves how many presents were listed. The footer badge check below compares
		// against this value.
		SaveData.Data.PresentListCount = SaveData.GetPresentInfoMax();
		SaveData.Save();

		// Uses 0 when no summary data exists. The gacha tab badge then shows whenever any presents
		// are listed.
		int sum = SCAPI_SummaryInfomation.Data != null ? SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT.total : 0;
		Menu.Instance.ActiveFooterTabExclamationBage(FooterRoot.TAB_ID.TAB_GACHA, (SaveData.Data.PresentListCount == sum) ? false : true);
	}

	// プレゼント選択メインループ
	private void UpdatePresentBoxSelect() {
		// Steps: 0 initialises and requests, 1 waits for the reply and builds the list, 2 idles
		// while buttons drive everything.
		switch( SubSeq ) {
		case 0 : InitPresentBoxSelect(); break;
		case 1 :
			if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
				// On error the list is emptied and the screen idles at step 2 without a popup. The
				// count labels are still set below.
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
					presentsID.Clear();
					releasePresentList();
					SubSeq++;
				}
				else {
					getPresentBoxList();
					// With nothing to show, the NO_PRESENT popup opens. ChangeScreen switches Seq
					// to POPUP, so this step is not reached again.
					if(presentsID.Count==0){
						popupID = (int)POPUP_ID.NO_PRESENT;
						ChangeScreen("popup");
					}
					else {
						releasePresentList();
						createPresentList(listView, (int)PBOX_SEQ.PRESENT_TOP, presentsID);
						SubSeq++;
					}
				}
				// Runs once the request finishes, whatever the outcome, so the count labels always
				// match the latest list data.
				setPresentBoxInfo();
			}
			break;
		case 2:
			// Idle step. back_to_select also returns here, so the list is not requested again.
			break;
		}
	}

	/// <summary>
	/// Shows the server's total present count in both the top and bottom count labels.
	/// </summary>
	private void setPresentBoxInfo() {
		UnityEngine.GameObject root = base.gameObject;

		// 現在受信数
		MenuUtil.LabelText(root,"present_limit_top/value",SCAPI_PresentBoxList.Data.PRESENT_COUNT.total.ToString());
		MenuUtil.LabelText(root,"present_limit_bottom/value",SCAPI_PresentBoxList.Data.PRESENT_COUNT.total.ToString());
	}

	/// <summary>
	/// Resets the scroll position, then gives the scroll controller the row count and
	/// callbackCreatePresent as the factory that builds each row by index.
	/// </summary>
	private void createPresentList(UnityEngine.GameObject parent,int offsetIndex,System.Collections.Generic.List<int> lists){
		ScrollViewController svc = parent.GetComponent<ScrollViewController>();
		svc.ResetScroll();
		svc.CreateListStart(parent,lists.Count,callbackCreatePresent);
	}

	/// <summary>
	/// Builds the row for list position index, links it to its presentsID entry, and records it in
	/// presents so it can be destroyed later.
	/// </summary>
	private UnityEngine.GameObject callbackCreatePresent(UnityEngine.GameObject parent,int index){
		PresentInfo info = null;
		int id = presentsID[index];
		info = new PresentInfo();
		info.id = id;
		info.obj = createPresent(parent,info,index,(int)PBOX_SEQ.PRESENT_TOP);
		presents.Add(info);
		return info.obj;
	}

	/// <summary>
	/// Each of these four helpers passes the present's ItemIcon to the matching SaveData lookup.
	/// </summary>
	private string GetIconSpriteName(SaveData.PresentInfo info) {
		return SaveData.GetIconSpriteName(info.ItemIcon);
	}
	private UnityEngine.Color GetIconSpriteColor(SaveData.PresentInfo info) {
		return SaveData.GetIconSpriteColor(info.ItemIcon);
	}
	private string GetIconFrameSpriteName(SaveData.PresentInfo info) {
		return SaveData.GetIconFrameSpriteName(info.ItemIcon);
	}
	private string GetIconBGSpriteName(SaveData.PresentInfo info) {
		return SaveData.GetIconBGSpriteName(info.ItemIcon);
	}

	/// <summary>
	/// Instantiates one row under parent and fills its subject and message labels from the
	/// present's SaveData entry.
	/// </summary>
	private UnityEngine.GameObject createPresent(UnityEngine.GameObject parent,PresentInfo info,int index, int offsetIndex){
		SaveData.PresentInfo present = SaveData.GetPresentInfo(info.id);

		UnityEngine.GameObject obj;
		obj = NGUITools.AddChild(parent,itemObject);

		ButtonObject bo;
		bo = obj.GetComponent<ButtonObject>();				// プレゼント一つのボタン
		if( bo != null ) {
			// The row button sends offsetIndex + index. With offsetIndex 10, row 3 sends 13, and
			// selectCallback subtracts 10 to get selectIndex 3.
			bo.callBackParam = offsetIndex+index;
			bo.callBack = selectCallback;
		}

		// Rows are stacked by index using the grid fields.
		obj.transform.localPosition = new UnityEngine.Vector3(grid_sx,grid_dy*index+grid_sy,0f);
		MenuUtil.LabelText(obj,"name_item_txt",present.Subject);
		MenuUtil.LabelText(obj,"present_txt",present.Message);
		UnityEngine.GameObject iconObj = obj.transform.Find ("faceicon_pos").gameObject;
		// Adds a SimpleItemForMenu icon under the row's faceicon_pos node and sets it up from the
		// same present data.
		UnityEngine.GameObject itemObj = NGUITools.AddChild (
			iconObj,
			UnityEngine.Resources.Load("SimpleItemForMenu") as UnityEngine.GameObject
		);
		SimpleItemForMenu item = itemObj.GetComponent<SimpleItemForMenu> ();
		item.initItemWithPresentInfo (present);
		return obj;
	}

	/// <summary>
	/// Destroys every row and empties presents before telling the scroll controller to drop its
	/// list. Each rebuild calls this first so old rows are not left behind.
	/// </summary>
	private void releasePresentList(){
		for(int i=0;i<presents.Count;i++){
			UnityEngine.Object.Destroy(presents[i].obj);
			presents[i].obj = null;
		}
		presents.Clear();
		// The scroll controller also keeps list state, which ReleaseList clears alongside the rows
		// destroyed above.
		ScrollViewController svc = listView.GetComponent<ScrollViewController>();
		svc.ReleaseList();
	}

	// サーバー送信処理
	private System.Collections.Generic.List<long> sendList = new System.Collections.Generic.List<long>();

	// ダイバー送信処理
	private void InitServerSend() {
		// Step 0 of sending. It either moves on to step 1 or opens a blocking popup, and
		// confirming a popup re-enters this step through sc_check.
		sendList.Clear();
		// A frame purchase needs no checks here. CARD_FRAME_BUY sets -3 only after checking the
		// currency count.
		if (selectIndex == -3) {
			SubSeq ++;
		} else if (selectIndex == -2) {
			// プレゼント全受取
			if (SCAPI_PresentBoxList.Data.PRESENT_COUNT.total > PRESENT_LIMIT_MAX && !isConfirmReceiveOverLimit) {
				popupID = (int)POPUP_ID.RECEIVE_OVER_LIMIT;
				ChangeScreen("popup");
			} else if (IsPresentListInCard() && SaveData.IsCardMax(true, 0)) {
				popupID = (int)POPUP_ID.CARD_OVER;
				ChangeScreen("popup");
			} else if (SaveData.IsCardMax(true, SCAPI_PresentBoxList.Data.PRESENT_COUNT.card) && !isConfirmReceiveOverLimitCard) {
				popupID = (int)POPUP_ID.RECEIVE_OVER_LIMIT_DIVER;
				ChangeScreen("popup");
			} else {
				SubSeq ++;
			}
		} else if (selectIndex == -1) {
			SubSeq ++;
		} else if (selectIndex >= 0) {
			if(IsCard(presentsID[selectIndex]) && SaveData.IsCardMax(true,0)){
				popupID = (int)POPUP_ID.CARD_OVER;
				ChangeScreen("popup");
			} else {
				SaveData.PresentInfo present = SaveData.GetPresentInfo(presentsID[selectIndex]);
				sendList.Add(present.ID);
				SubSeq ++;
			}
		}
		// Always resets, whichever branch ran.
		sendIndex = 0;
	}

	// ダイバー、アイテム送信開始
	private void StartServerSend() {
		// Step 1 issues the server request for the chosen action. The next step waits on it.
		if (selectIndex >= 0) {
			if(sendIndex < sendList.Count){
				// Adds the diver to local data before the acquire request is queued. The present
				// ID goes to the server as a string parameter.
				DiverCheck(presentsID[selectIndex]);
				SingletonMonoBehaviour<ServerClient>.Instance.currentStringParam = sendList[sendIndex].ToString();
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_ACQUIRE);
			}
		} else if (selectIndex == -2) {
			// Receive-all adds every diver card in the list to local data, then asks the server to
			// acquire everything.
			for( int i = 0 ; i < presentsID.Count ; ++ i ) {
				DiverCheck( presentsID[ i ] );
			}
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_ACQUIRE_ALL );
		} else if (selectIndex == -1) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_ACQUIRE_ITEMALL );
		} else if (selectIndex == -3) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SHOP_DIVER_WAKU);
		}
		// Advances even if sendList is empty and nothing was requested, so the next step still
		// polls the client.
		SubSeq ++;
	}

	// ダイバー、ダイバーキット追加処理
	private void DiverCheck(int index) {
		// Only presents of type card are added with SaveData.AddDiver. Type custom is not added
		// here.
		if( IsCard(index) ) {
			SaveData.PresentInfo present = SaveData.GetPresentInfo(presentsID[index]);
			// ダイバーは追加
			SaveData.AddDiver(present.ItemID);
		}
	}

	// ダイバー、アイテム送信待ち
	private void WaitServerSend() {
		// Step 2 waits for the acquire or purchase reply. After a successful acquire it queues
		// every refresh request that step 3 waits on.
		if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
			// On failure the screen returns to idle selection without a popup and without
			// rebuilding the list.
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
				ChangeScreen("back_to_select");
			}
			else if (selectIndex == -3) {
				if (SCAPI_ShopDiverWaku.Data.RESULT == 1) {
					popupID = (int)POPUP_ID.CARD_FRAME_BUY_OK;
					ChangeScreen ("popup");
				} else {
					popupID = (int)POPUP_ID.NETWORK_ERROR;
					ChangeScreen ("popup");
				}
			}
			else {
				// These four refreshes run after every successful acquire, whatever was received.
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_LIST );			// プレゼント受け取り後のプレゼントボックスを取得
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);				// プレイヤー情報初期化
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);		// モブキャスト残高照会
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);	// プレゼントボックス数取得
				
				// 全取得時は両方取ってくる必要がある
				if( selectIndex == -2 ) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_HISTORY );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				}
				else if( selectIndex == -1 ) {
					// アイテム一括受け取りの場合はupdateする必要がないが何も更新しないわけにも行かないので追加した
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				}
				else if( selectIndex >= 0 ) {
					SaveData.PresentInfo present = SaveData.GetPresentInfo(presentsID[selectIndex]);
					// For a single present, card and custom types refresh the diver lists and any
					// other type refreshes the item list.
					if( present.Type == "card" || present.Type == "custom") {
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_HISTORY );
					}
					else {
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
					}
				}
				// Advances only after all refresh requests are queued, so EndServerSend's busy
				// check covers all of them.
				SubSeq ++;
			}
		}
	}

	// 送信終了
	private void EndServerSend() {
		// Step 3 waits for the refreshes, then rebuilds the rows from the new data and picks the
		// result popup.
		if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
				ChangeScreen("back_to_select");
			}
			else{
				// The list is always released, and rebuilt only when presents remain. An emptied
				// box leaves no rows.
				getPresentBoxList();
				releasePresentList();
				if(presentsID.Count==0){
				}
				else{
					createPresentList(listView,(int)PBOX_SEQ.PRESENT_TOP,presentsID);
				}
				setPresentBoxInfo();
				// 終了コメント表示
				if( selectIndex == -2 ) {// プレゼント全受け取りアラート
					popupID = (int)POPUP_ID.ALL_GET;
				}
				else if( selectIndex == -1 ) {	// アイテムのみ全受け取りアラート
					popupID = (int)POPUP_ID.TENS_GET;
				}
				else if( selectIndex >= 0 ) {// ダイバー選択受け取りアラート
					popupID = (int)POPUP_ID.ONE_GET;
				}
				// Step 4 opens the popup through ChangeScreen. A frame purchase never reaches this
				// step, since WaitServerSend already switched to its popup.
				SubSeq ++;
			}
		}
	}

	// 完了コメント表示
	private void UpdateServerSend() {
		// Steps run one per frame in order 0 to 4. Steps 0, 2 and 3 may instead jump to a popup or
		// back to selection.
		switch( SubSeq ) {
		case 0 : InitServerSend(); break;
		case 1 : StartServerSend(); break;
		case 2 : WaitServerSend(); break;
		case 3 : EndServerSend(); break;
		case 4 : ChangeScreen("popup"); break;
		}
	}

	// ポップアップ共通
	private System.Action actionButton0 = null;
	/// <summary>
	/// Actions for popup buttons 0 to 3, set by setPopupInfo and run by setNextScenePopup after the
	/// closing wait.
	/// </summary>
	private System.Action actionButton1 = null;
	private System.Action actionButton2 = null;
	private System.Action actionButton3 = null;

	/// <summary>
	/// Clears every action first, so a popup with fewer buttons cannot run an action left over from
	/// the previous one.
	/// </summary>
	private void InitPopup() {
		actionButton0 = null;
		actionButton1 = null;
		actionButton2 = null;
		actionButton3 = null;
		popupObject = setPopupInfo(gameObject);
		// Sets the popup's switch flag to true. UpdatePopup step 2 sets it back to false before
		// the popup is destroyed.
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	/// <summary>
	/// Builds the popup for popupID under parent and returns it. Every case puts its buttons on
	/// params 20000 + n and gives button 0 enableBack.
	/// </summary>
	private UnityEngine.GameObject setPopupInfo(UnityEngine.GameObject parent){
		UnityEngine.GameObject popupContainer = null;
		switch(popupID){
		case (int)POPUP_ID.NETWORK_ERROR :
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_1btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			// The new popup is moved onto the prefab's layer.
			MenuUtil.SetLayer(popupContainer,prefab.layer);

			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pr_error_net_title"));
			string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pr_error_net_txt"));
			MenuUtil.LabelText(popupContainer,"pos/txt",txt);
			ButtonObject okButton = popupContainer.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( okButton != null ) {
				okButton.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				okButton.callBack = selectCallback;
				okButton.enableBack();
			}
			// Every one-button result popup returns to idle selection, where the list already
			// reflects the last refresh.
			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
		}
			break;
		case (int)POPUP_ID.NO_PRESENT :
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_1btn_small") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);

			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_title"));
			string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_no_present_txt"));
			MenuUtil.LabelText(popupContainer,"pos/txt",txt);
			ButtonObject okButton = popupContainer.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( okButton != null ) {
				okButton.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				okButton.callBack = selectCallback;
				okButton.enableBack();
			}
			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
		}
			break;
		case (int)POPUP_ID.ONE_GET :
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_1btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);

			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_title"));
			string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_recieve_present_txt"));
			MenuUtil.LabelText(popupContainer,"pos/txt",txt);
			ButtonObject okButton = popupContainer.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( okButton != null ) {
				okButton.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				okButton.callBack = selectCallback;
				okButton.enableBack();
			}
			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
		}
			break;
		case (int)POPUP_ID.ALL_GET :
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_1btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);
			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_title"));
			string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_recieve_present_all_txt"));
			MenuUtil.LabelText(popupContainer,"pos/txt",txt);
			ButtonObject okButton = popupContainer.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( okButton != null ) {
				okButton.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				okButton.callBack = selectCallback;
				okButton.enableBack();
			}
			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
		}
			break;
			
		case (int)POPUP_ID.TENS_GET :
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_1btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);
			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_title"));
			string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_recieve_present_10_txt"));
			MenuUtil.LabelText(popupContainer,"pos/txt",txt);
			ButtonObject okButton = popupContainer.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( okButton != null ) {
				okButton.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				okButton.callBack = selectCallback;
				okButton.enableBack();
			}
			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
		}
			break;

		case (int)POPUP_ID.CARD_OVER :
		{
			// Four buttons: close, frame expansion, power up and sell. The text includes
			// SaveData.GetCardOverNum(), formatted in below.
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_3btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);
			ButtonObject button;
			// 戻る
			button = popupContainer.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}
			// 枠拡張
			button = popupContainer.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 1;
				button.callBack = selectCallback;
				MenuUtil.LabelText(popupContainer,"pos/btn_01/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_extend_btn"));
			}
			// 強化
			button = popupContainer.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 2;
				button.callBack = selectCallback;
				MenuUtil.LabelText(popupContainer,"pos/btn_02/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_intension_btn"));
			}
			// 売却
			button = popupContainer.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 3;
				button.callBack = selectCallback;
				MenuUtil.LabelText(popupContainer,"pos/btn_03/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_pop_sell_btn"));
			}

			MenuUtil.LabelText(popupContainer,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pb_error_diver_count_over_title"));
			string text = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pb_error_diver_count_over_txt" );
			// ダイバーの超過数を求める
			text = string.Format( text, SaveData.GetCardOverNum() );
			MenuUtil.LabelText(popupContainer,"pos/txt",text);

			actionButton0 = delegate {
				ChangeScreen("back_to_select");
			};
			actionButton1 = delegate {
				// Frame expansion leads to the purchase popup, or to the limit-reached popup if
				// adding DIVER_FRAME_BUY_NUM would pass the frame cap.
				if( SaveData.IsCardFrameMax( SaveData.DIVER_FRAME_BUY_NUM ) ) {
					popupID = (int)POPUP_ID.CARD_FRAME_BUY_OVER;
					ChangeScreen("popup");
				}
				else {
					popupID = (int)POPUP_ID.CARD_FRAME_BUY;
					ChangeScreen("popup");
				}
			};
			actionButton2 = delegate {
				ChangeScreen("go_to_powerup");
			};
			// Opens the diver view with Menu.Instance.bDiversViewSellMode set.
			actionButton3 = delegate {
				ChangeScreen("go_to_diverview");
			};
		}
			break;

		case (int)POPUP_ID.CARD_FRAME_BUY:
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load("menu/menu_common/common_popup_2btn") as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild(parent,prefab);
			MenuUtil.SetLayer(popupContainer,prefab.layer);
			ButtonObject button;

			button = popupContainer.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}
			button = popupContainer.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 1;
				button.callBack = selectCallback;
			}

			MenuUtil.LabelText( popupContainer, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_title" ) );
			// The text and yes label depend on whether SaveData.GetDCNum() is above 0. The yes
			// action below checks the same condition.
			if( SaveData.GetDCNum() > 0 ) {
				MenuUtil.LabelText( popupContainer, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_use_drop_txt" ) );
				MenuUtil.LabelText( popupContainer, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_btn" ) );
			}
			else {
				MenuUtil.LabelText( popupContainer, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_drop_txt" ) );
				MenuUtil.LabelText( popupContainer, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_go_to_shop_btn" ) );
			}

			actionButton0 = delegate {
				ChangeScreen( "back_to_select" );
			};
			// If GetDCNum() is above 0, yes runs the purchase through the send steps as
			// selectIndex -3. Otherwise it opens the shop with bShopDCMode set.
			actionButton1 = delegate {
				if( SaveData.GetDCNum() > 0 ) {
					selectIndex = -3;
					ChangeScreen( "sc_check" );
				}
				else {
					ChangeScreen( "go_to_shop" );
					Menu.Instance.bShopDCMode = true;
				}
			};
		}
			break;

		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load( "menu/menu_common/common_popup_1btn_small" ) as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild( parent, prefab );
			MenuUtil.SetLayer( popupContainer, prefab.layer );
			ButtonObject button;

			button = popupContainer.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}

			MenuUtil.LabelText( popupContainer, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_title" ) );
			// The message is formatted with the new SaveData.Data.CardMax.
			string txt = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_txt" ), SaveData.Data.CardMax );
			MenuUtil.LabelText( popupContainer, "pos/txt", txt );

			// Expanding may still leave the player over the cap. OK then goes straight back to
			// CARD_OVER instead of to selection.
			actionButton0 = delegate {
				// ダイバーオーバーチェック
				if( SaveData.IsCardMax( true, 0 ) ) {
					popupID = (int)POPUP_ID.CARD_OVER;
					ChangeScreen( "popup" );
				}
				else {
					ChangeScreen( "back_to_select" );
				}
			};
		}
			break;
			
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load( "menu/menu_common/common_popup_1btn_small" ) as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild( parent, prefab );
			MenuUtil.SetLayer( popupContainer, prefab.layer );
			ButtonObject button;
			
			button = popupContainer.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
			if( button != null ) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}
			
			MenuUtil.LabelText( popupContainer, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_title" ) );
			MenuUtil.LabelText( popupContainer, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_txt" ) );
			
			actionButton0 = delegate {
				ChangeScreen( "back_to_select" );
			};
		}
			break;

		case (int)POPUP_ID.RECEIVE_OVER_LIMIT:
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load (
				"menu/menu_common/common_popup_2btn"
			) as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild (parent, prefab);
			MenuUtil.SetLayer (popupContainer, prefab.layer);
			ButtonObject button;
			
			button = popupContainer.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (button != null) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}
			button = popupContainer.transform.Find ("pos/btn_yes").GetComponent<ButtonObject>();
			if (button != null) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 1;
				button.callBack = selectCallback;
			}
			
			// The title label is set to an empty string, and the total present count is formatted
			// into the message.
			MenuUtil.LabelText (popupContainer, "pos/title_txt", "");
			MenuUtil.LabelText (
				popupContainer,
				"pos/txt",
				string.Format(
					SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pb_receive_over_limit_txt" ),
					SCAPI_PresentBoxList.Data.PRESENT_COUNT.total
				)
			);
			
			actionButton0 = delegate {
				ChangeScreen ("back_to_select");
			};
			// selectIndex is still -2, so sc_check re-runs InitServerSend, which now skips the
			// total-count check and goes on to the diver checks.
			actionButton1 = delegate {
				isConfirmReceiveOverLimit = true;
				ChangeScreen( "sc_check" );
			};
		}
			break;
		case (int)POPUP_ID.RECEIVE_OVER_LIMIT_DIVER:
		{
			UnityEngine.GameObject prefab = UnityEngine.Resources.Load (
				"menu/menu_common/common_popup_2btn"
			) as UnityEngine.GameObject;
			popupContainer = NGUITools.AddChild (parent, prefab);
			MenuUtil.SetLayer (popupContainer, prefab.layer);
			ButtonObject button;
			
			button = popupContainer.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (button != null) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 0;
				button.callBack = selectCallback;
				button.enableBack();
			}
			button = popupContainer.transform.Find ("pos/btn_yes").GetComponent<ButtonObject>();
			if (button != null) {
				button.callBackParam = (int)PBOX_SEQ.POPUP + 1;
				button.callBack = selectCallback;
			}
			
			MenuUtil.LabelText (popupContainer, "pos/title_txt", "");
			MenuUtil.LabelText (
				popupContainer,
				"pos/txt",
				SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pb_receive_over_limit_diver_txt" )
			);
			
			actionButton0 = delegate {
				ChangeScreen ("back_to_select");
			};
			// With this flag set, the next InitServerSend pass skips the diver-count warning and
			// goes ahead with receive-all.
			actionButton1 = delegate {
				isConfirmReceiveOverLimitCard = true;
				ChangeScreen( "sc_check" );
			};
		}
			break;
		}
		return popupContainer;
	}

	// 優先をけすのは注意
	private void setNextScenePopup(){
		// The popup is destroyed before its action runs, because the action may open a new popup
		// through ChangeScreen("popup").
		UnityEngine.Object.Destroy(popupObject);
		popupObject = null;
		// If no action is set for the pressed button, nothing runs here.
		switch (popupSelect) {
		case 0 : if (actionButton0 != null) actionButton0 (); break;
		case 1 : if (actionButton1 != null) actionButton1 (); break;
		case 2 : if (actionButton2 != null) actionButton2 (); break;
		case 3 : if (actionButton3 != null) actionButton3 (); break;
		}
	}

	/// <summary>
	/// Steps: 0 builds the popup, 1 waits for selectCallback to record a button, 2 starts closing
	/// and waiting, 3 runs the chosen action.
	/// </summary>
	private void UpdatePopup(){
		switch(SubSeq) {
		case 0 : InitPopup(); break;
		case 1 : break;
		case 2 :
			// Sets the switch flag false, then waits 21 frames before the action runs.
			MenuUtil.SetBool(popupObject, null, "switch", false);
			// BackSeq becomes POPUP. SetWait does not touch SubSeq, so the increment below makes
			// the wait return straight to step 3.
			SetWait(Seq, 20);
			SubSeq++;
			break;
		// Step 3 repeats every frame until the action leaves the phase. An action that opens
		// another popup resets SubSeq to 0.
		case 3 : setNextScenePopup(); break;
		}
	}

	/// <summary>
	/// Phases other than WAITE stop running until the countdown ends, and ChangeScreen ignores
	/// requests during the wait.
	/// </summary>
	private void SetWait(int nextSeq,int Count) {
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)PBOX_SEQ.WAITE;
	}

	// 各画面で使うボタンコールバック
	private void selectCallback(int idx, int param){
		// Presses are ignored while the menu system reports a menu move.
		if( Menu.MenuSubRoot.IsMoveMenu() ) return;

		// ボタン選択処理
		if (param >= (int)PBOX_SEQ.SELECT && param < (int)PBOX_SEQ.POPUP) {	// 選択処理
			// Selection-range presses count only in the SELECT phase.
			if (Seq != (int)PBOX_SEQ.SELECT) {
				return;
			}
					
			// Back works only after step 0 has run. The NG sound plays in either case.
			if (param == 0) {	// 戻る
				if(SubSeq > 0){	// 初期化終了
					ChangeScreen ("back_to_home");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if (param == 1) {
				// アイテムを全受け取り
				if( presentsID.Count > 0 && IsPresentListInItem() ) {
					selectIndex = -1;
					ChangeScreen ("sc_check");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			} else if (param == 2) {
				// プレゼント全受け取り
				if (presentsID.Count > 0) {
					selectIndex = -2;
					ChangeScreen ("sc_check");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			}
			else if (param >= (int)PBOX_SEQ.PRESENT_TOP) {
				// Row buttons send 10 + row index, so subtracting PRESENT_TOP gives the index into
				// presentsID. Params 3 to 9 do nothing.
				int prevIndex = param - (int)PBOX_SEQ.PRESENT_TOP;
				selectIndex = prevIndex;
				ChangeScreen("sc_check");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if (param >= (int)PBOX_SEQ.SC_SEND && param < (int)PBOX_SEQ.POPUP) {//　確認処理
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		} else if (param >= (int)PBOX_SEQ.POPUP && param < (int)PBOX_SEQ.END) {	// ポップアップ選択処理
			if (Seq != (int)PBOX_SEQ.POPUP) {
				return;
			}
			if(SubSeq == 1){
				popupSelect = param - (int)PBOX_SEQ.POPUP;
				SubSeq ++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
	}

	// 画面遷移
	private void ChangeScreen(string tag) {
		// Ignored during WAITE, so button callbacks and delayed steps cannot change phase
		// mid-wait.
		if( Seq == (int)PBOX_SEQ.WAITE) {
			return;
		}
		// Each menu-change tag hands off to another submenu with the same third argument, 20, and
		// parks this component at END.
		if (tag == "back_to_home") {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT,false,20);
			Seq = (int)PBOX_SEQ.END;
		}
		else if (tag == "go_to_shop") {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT,false,20);
			Seq = (int)PBOX_SEQ.END;
		}
		else if (tag == "go_to_powerup") {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT,false,20);
			Seq = (int)PBOX_SEQ.END;
		}
		else if (tag == "go_to_diverview") {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DIVERSVIEW_VIEW,false,20);
			Menu.Instance.bDiversViewSellMode = true;
			Seq = (int)PBOX_SEQ.END;
		}
		else if (tag == "popup" ) {
			// SubSeq 0 makes UpdatePopup build a new popup from the current popupID on its next
			// call.
			Seq = (int)PBOX_SEQ.POPUP;
			SubSeq = 0;
		}
		else if(tag == "sc_check"){
			Seq = (int)PBOX_SEQ.SC_SEND;
			SubSeq = 0;
		}
		else if (tag == "back_to_select" ) {
			// Clears both confirmations, so the next receive-all asks again.
			this.isConfirmReceiveOverLimit = false;
			this.isConfirmReceiveOverLimitCard = false;
			Seq = (int)PBOX_SEQ.SELECT;
			// Uses the idle step 2 so the list is not requested or rebuilt again.
			SubSeq = 2;
		}
	}

	/// <summary>
	/// Type card only. Custom presents do not count here, though WaitServerSend refreshes the diver
	/// lists for them.
	/// </summary>
	private bool IsCard(int index) {
		SaveData.PresentInfo present = SaveData.GetPresentInfo(index);
		return (present.Type == "card")?true:false;
	}

	/// <summary>
	/// Returns true at the first present of an item-like type, and false for an empty list.
	/// </summary>
	private bool IsPresentListInItem() {
		foreach( int id in presentsID ) {
			SaveData.PresentInfo present = SaveData.GetPresentInfo(id);
			switch ( present.Type ) {
				case "gem" :
				case "item" :
				case "coin" :
				case "gacha" :
				case "custom" :
					return true;
				default :
					continue;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Uses the server's card count from the latest list response rather than scanning presentsID.
	/// </summary>
	private bool IsPresentListInCard() {
		return SCAPI_PresentBoxList.Data.PRESENT_COUNT.card > 0;
	}
}
