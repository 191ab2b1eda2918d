/*
 * Shows the player's item collection list and drives it with a frame-by-frame state machine in
 * Update, where Seq picks the phase and SubSeq the step within it. The first phase rebuilds
 * itemDataList with a leading gem-total row plus one row per server item definition, then requests
 * the player's item list from the server. When that finishes, one row is cloned per entry the
 * player has a save record for. Button taps arrive through selectCallback and change phase only
 * through ChangeScreen. SetWait inserts frame delays around popup closes and list setup, and all
 * input is ignored during them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// アイテム収集
public class MenuItemsView : MonoBehaviour
{
	// シーケンス
	public enum ITEM_SEQ
	{
		ERROR = -2,				// エラー
		WAITE = -1,				// 待機
		SERVER_CHECK = 0,		// サーバー通信
		SELECT,					// 選択
		/// <summary>
		/// ITEM_HEAD is also the base of the row button parameters: the row at display position n
		/// reports 11 + n, and selectCallback treats 11 up to 9999 as row taps.
		/// </summary>
		ITEM_HEAD = 11,			// アイテム詳細
		/// <summary>
		/// DC_POPUP is both a phase and the popup OK button's parameter; selectCallback treats
		/// 10000 up to 99998 as that button.
		/// </summary>
		DC_POPUP = 10000,		// 収集率確認

		/// <summary>
		/// END has no case in Update, so once it is set the view stops acting.
		/// </summary>
		END = 99999,			// 終了
	}

	// 通信結果
	public enum NET_STATUS
	{
		ERROR = -1,		// エラー
		NONE = 0,		// 初期化
		COMPLTE = 1,	// 通信完了
		CANCEL = 2,		// 通信失敗
	}

	/// <summary>
	/// Seq selects the Update branch and SubSeq the step inside it; ChangeScreen resets SubSeq to 0
	/// on each switch. BackSeq is the phase that WAITE returns to.
	/// </summary>
	private int Seq;
	private int BackSeq;
	private int SubSeq;

	// リスト表示情報
	public class ItemData {
		/// <summary>
		/// ID is the list position assigned in WaitServerCheck, with 0 for the gem row; itemID is
		/// the server item id, or -1 for the gem row.
		/// </summary>
		public int ID;
		public int itemID;
		public int itemNum;
		public string category;
		public string itemName;
		public string itemMessage;
		public string iconName;
		public Color iconColor;
		public string iconFrameName;
		public string iconBGName;
	}
	
	/// <summary>
	/// Rebuilt by WaitServerCheck; entry 0 is always the gem row.
	/// </summary>
	private List<ItemData> itemDataList = new List<ItemData>();

	// グリッド開始座標
	private float  grid_sx;
	/// <summary>
	/// Row y position is -120 * n + 250, so rows 0, 1 and 2 sit at 250, 130 and 10; grid_sx stays
	/// 0.
	/// </summary>
	private float  grid_sy = 250;
	private float  grid_dy = -120;

	/// <summary>
	/// Frames still to wait while Seq is WAITE.
	/// </summary>
	private int WaitCount;
	private GameObject itemObject;
	private GameObject baseObject;

	private List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Every row created, in display order; the entries are the same objects held in itemDataList.
	/// </summary>
	private List<ItemData> getItemsList = new List<ItemData>();

	/// <summary>
	/// Shared by the DC and error popups; each phase destroys it before leaving.
	/// </summary>
	private GameObject	popupObject;

	//
	//
	//
	void Awake()
	{
		// Row prefab that createItem clones for each visible entry.
		itemObject  = Resources.Load( "menu/menu_option/option_itemlist_list") as GameObject;

		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		items.Clear();
		itemDataList.Clear();
	}

	//
	//
	//
	void Start()
	{
		// Setting Seq again here makes the view begin at SERVER_CHECK step 0.
		Seq = 0;
	}

	//
	//
	//
	void Update () 
	{
		switch(Seq) {
		case (int)ITEM_SEQ.WAITE:
			// Pre-decrement means SetWait(x, 30) returns to x on the 31st Update, when the count
			// reaches -1.
			if (--WaitCount < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)ITEM_SEQ.ERROR:
			UpdateErrorPopup();
			break;
		case (int)ITEM_SEQ.SERVER_CHECK:
			UpdateServerCheck();
			break;
		case (int)ITEM_SEQ.SELECT:
			UpdateItemList();
			break;
		case (int)ITEM_SEQ.DC_POPUP:
			UpdateDCPopup();
			break;
		}
	}
	
	//==========================================================================================
	// サーバー接続待ち
	//==========================================================================================
	void InitServerCheck()
	{
		GameObject topObject = this.gameObject;
		// The back button reports parameter 1, which selectCallback routes to "back_to_menu".
		ButtonObject _button = topObject.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( _button != null ) {
			_button.callBackParam = 1;
			_button.callBack = this.selectCallback;
			_button.enableBack();
		}
		
		// InitItemList searches under baseObject for the scroll container.
		baseObject = this.gameObject;

		SubSeq++;
	}
	
	//
	//
	//
	void WaitServerCheck()
	{
		// Rebuilt from scratch, so a retry after an error does not duplicate rows.
		itemDataList.Clear();
		
		int ID = 0;
		
		// The first row is the gem total, not a server item; itemID -1 and category "gem" make
		// getItemNum sum purchased and gifted points for it.
		ItemData item_drop = new ItemData();
		item_drop.ID = ID;
		item_drop.itemID = -1;
		item_drop.itemNum = 0;
		item_drop.category = "gem";
		item_drop.itemName = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "item_drop");
		item_drop.itemMessage = string.Copy(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "item_drop_txt"));
		
		int icon_no = 1;
		item_drop.iconName = SaveData.GetIconSpriteName(icon_no);
		item_drop.iconFrameName = SaveData.GetIconFrameSpriteName(icon_no);
		item_drop.iconBGName = SaveData.GetIconBGSpriteName(icon_no);
		item_drop.iconColor = SaveData.GetIconSpriteColor(icon_no);
		
		itemDataList.Add(item_drop);
		ID++;
		//
		foreach( KeyValuePair<int, ServerClientDB.ItemInfo> info in SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable ) {
			
			ItemData itemData = new ItemData();
			
			itemData.ID = ID;
			itemData.itemID = info.Value.id;
			itemData.itemName = info.Value.item_name;
			itemData.itemNum = 0;
			// Null descriptions become empty; others have their tags converted by
			// MenuUtil.ReplaceTagToBR.
			if (info.Value.item_description != null) {
				itemData.itemMessage = info.Value.item_description;
				MenuUtil.ReplaceTagToBR(ref itemData.itemMessage);
			} else {
				itemData.itemMessage = string.Empty;
			}
			
			// Color always comes from the item's own icon number, even for the ids below whose
			// sprites use a fixed icon number.
			itemData.iconColor = SaveData.GetIconSpriteColor(info.Value.item_icon);
			
			//
			switch(info.Value.id) {
			case 1001:
			case 1005:		// 3×
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(info.Value.item_icon);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(info.Value.item_icon);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(info.Value.item_icon);
				break;
			case 1002:			// スコア結晶
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(info.Value.item_icon);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(info.Value.item_icon);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(info.Value.item_icon);
				break;
			// Ids 1003, 1004, 1006 and 1007 take sprite, frame and background from fixed icon
			// numbers 8, 9, 10 and 11. This is the only case outside category "item", so
			// getItemNum reports 0 for it.
			case 1003:			// ダイバーフレーム
				itemData.category = "diver_frame";
				itemData.iconName = SaveData.GetIconSpriteName(8);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(8);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(8);
				break;
			case 1004:			// おはようアイテム
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(9);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(9);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(9);
				break;
			case 1006:			// おやすみアイテム
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(10);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(10);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(10);
				break;
			case 1007:			// ガチャチケット
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(11);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(11);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(11);
				break;
			case 2001:			// うさオバQシャツ
			case 2002:			// マイケルミノカサゴシャツ
			case 2003:			// シロおんぷシャツ
			case 2004:			// ゲームバグミノカサゴシャツ
			case 2005:			// うさトシャツ
			case 2006:			// シロかまぼこシャツ
			case 2007:			// コハダぱーかーシャツ
			case 2008:			// タティウスリュボビーテシャツ
			case 2009:			// はてシャツ
			case 2010:			// めげんちゃんシャツ
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(info.Value.item_icon);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(info.Value.item_icon);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(info.Value.item_icon);
				itemData.iconColor = SaveData.GetIconSpriteColor(info.Value.item_icon);
				break;
			default:
				itemData.category = "item";
				itemData.iconName = SaveData.GetIconSpriteName(info.Value.item_icon);
				itemData.iconFrameName = SaveData.GetIconFrameSpriteName(info.Value.item_icon);
				itemData.iconBGName = SaveData.GetIconBGSpriteName(info.Value.item_icon);
				itemData.iconColor = SaveData.GetIconSpriteColor(info.Value.item_icon);
				break;
			}
			
			itemDataList.Add(itemData);
			ID++;
		}
		
		SubSeq++;
	}

	//
	//
	//
	void InitServerItemCheck()
	{
		// The result is read later through SaveData.FindItem when rows are built.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
		SubSeq++;
	}

	//
	//
	//
	void WaitServerItemCheck()
	{
		// Polled every frame at step 3 until the request finishes; success goes to list display,
		// failure to the retry popup.
		if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
				Seq = (int)ITEM_SEQ.SELECT;
				SubSeq = 0;
			} else {
				ChangeScreen("error_popup");
			}
		}
	}

	//
	//
	//
	void UpdateServerCheck()
	{
		switch (SubSeq) {
		case 0: InitServerCheck(); break;
		case 1: WaitServerCheck(); break;
		case 2: InitServerItemCheck(); break;
		case 3: WaitServerItemCheck(); break;
		}
	}

	//==========================================================================================
	// リスト表示
	//==========================================================================================
	//
	//
	//
	void InitItemList()
	{
		GameObject obj = baseObject;
		// Expects a "scroll_offset/scroll" child under the view's root.
		GameObject scroll = obj.transform.Find("scroll_offset/scroll").gameObject;

		setItemList(scroll, (int)ITEM_SEQ.ITEM_HEAD);
		
		// SetWait switches Seq to WAITE, and the following SubSeq++ makes the step 1. After the
		// wait, SELECT resumes at its idle step, so the list is not rebuilt.
		SetWait((int)ITEM_SEQ.SELECT, 30);
		
		SubSeq++;
	}
	
	//
	//
	//
	private void setItemList(GameObject parent, int offsetIndex)
	{
		int count = 0;
		// The gem row is always shown at position 0; this needs itemDataList to hold at least that
		// entry.
		GameObject item = createItem(parent, itemDataList[0], count, offsetIndex);
		items.Add(item);
		count++;
		
		for(int i = 1; i < itemDataList.Count; i++) {
			
			// Server items without a save record are skipped, so count, the display position, can
			// fall behind i; button parameters and y positions follow count.
			SaveData.ItemInfo info = SaveData.FindItem(itemDataList[i].itemID);
			
			if (info != null) {
				GameObject itemChild = createItem(parent, itemDataList[i], count, offsetIndex);
				items.Add(itemChild);
				count++;
			}
		}
	}
	
	//
	//
	//
	private GameObject createItem(GameObject parent, ItemData data, int index, int offsetIndex)
	{
		GameObject child = NGUITools.AddChild(parent, itemObject);
		
		ButtonObject button = child.GetComponent<ButtonObject>();
		if( button != null ) {
			// The parameter is 11 + display position, e.g. the third visible row reports 13.
			button.callBackParam = offsetIndex + index;
			button.callBack = this.selectCallback;
		}

		child.transform.localPosition = new Vector3(grid_sx, grid_dy * index + grid_sy, 0f);
		
		//
		ItemData _data = new ItemData();
		// _data now refers to the same object as data, so the count stored below is also written
		// into itemDataList.
		_data = data;
		
		// アイテム名
		MenuUtil.LabelText(child, "name_item_txt", _data.itemName);
		
		// アイテム詳細
		MenuUtil.LabelText(child, "info_item_txt", _data.itemMessage);
		
		// アイテム
		if (data.iconName != null) {
			MenuUtil.Active(child, "item_icon", true);
			MenuUtil.SetItemIcon(child, "item_icon", _data.iconName, _data.iconFrameName, _data.iconBGName, _data.iconColor, -1, -1);
		} else {
			MenuUtil.Active(child, "item_icon", false);
		}

		// アイテム数
		_data.itemNum = getItemNum(_data);
		// The "iv_item_num" message is a format string filled with the count.
		MenuUtil.LabelText(child, "unit_value", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "iv_item_num"), _data.itemNum));
		
		//
		getItemsList.Add(_data);

		return child;
	}

	//
	//
	//
	private int getItemNum(ItemData data)
	{
		// "gem" gives BuyPoint + GiftPoint, and "item" gives the saved ItemNum, or 0 if no record
		// is found. Any other category, such as "diver_frame", gives 0.
		if (data.category == "gem") {
			return SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
		} else if (data.category == "item") {
			SaveData.ItemInfo info = SaveData.FindItem(data.itemID);
			if (info != null) {
				return info.ItemNum;
			}
			return 0;
		}

		return 0;
	}

	//
	//
	//
	void UpdateItemList()
	{
		switch(SubSeq) {
		case 0: InitItemList(); break;	// アイテムリスト表示
		// Idle; only selectCallback, through ChangeScreen, moves the view on from here.
		case 1: break;	// 待ち
		}
	}

	//==========================================================================================
	// 収集値取得確認
	//==========================================================================================
	//
	//
	//
	void UpdateDCPopup(){
		switch(SubSeq) {
		case 0: InitDCPopup(); break;	// DCポップアップ初期化
		// Stays here until the OK button, through selectCallback, moves SubSeq to 2.
		case 1: break;	// 汎用ポップアップ選択
		case 2:
			// Turns the popup's "switch" flag off, then waits 20 frames before returning to
			// DC_POPUP at step 3 to destroy it.
			MenuUtil.SetBool(popupObject, null, "switch", false);

			SetWait((int)ITEM_SEQ.DC_POPUP, 20);
			SubSeq++; break;	// 終了時間待ち
		case 3:

			Destroy(popupObject);
			popupObject = null;

			// Returns to the list's idle step, keeping the rows already built.
			Seq = (int)ITEM_SEQ.SELECT; SubSeq = 1; break;	// アイテムウィンドウ
		}
	}

	//
	//
	//
	void InitDCPopup(){
		
		GameObject topObject = this.gameObject;

		GameObject res = Resources.Load( "menu/menu_common/common_popup_1btn" ) as GameObject;
		GameObject popup = NGUITools.AddChild(topObject, res);
		MenuUtil.SetLayer( popup, res.layer );

		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "iv_drop_title"));
		
		string drop_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "iv_drop_txt"), SaveData.Data.BuyPoint, SaveData.Data.GiftPoint);
		MenuUtil.LabelText(popup, "pos/txt", drop_txt);

		ButtonObject _button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( _button != null ) {
			// OK reports DC_POPUP, which selectCallback treats as closing this popup.
			_button.callBackParam = (int)ITEM_SEQ.DC_POPUP;
			_button.callBack = this.selectCallback;
			_button.enableBack();
		}

		popupObject = popup;
		// Setting "switch" true shows the popup; step 2 sets it false to close it.
		MenuUtil.SetBool(popupObject, null, "switch", true);

		SubSeq++;
	}

	//
	//
	//
	void UpdateErrorPopup(){
		switch(SubSeq) {
		case 0: InitErrorPopup(); break;	// エラーポップアップ初期化
		case 1: break;	// 汎用ポップアップ選択
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			
			SetWait((int)ITEM_SEQ.ERROR, 20);
			SubSeq++; break;					// 終了時間待ち
		case 3:
			
			Destroy(popupObject);
			popupObject = null;
		
			// Retry restarts SERVER_CHECK from step 0, which rebuilds the item data and asks the
			// server again.
			ChangeScreen("server_check"); break;	// アイテム情報取得
		}
	}
	
	//
	//
	//
	void InitErrorPopup(){

		GameObject topObject = this.gameObject;
	
		GameObject res = Resources.Load( "menu/menu_common/common_popup_1btn" ) as GameObject;
		GameObject popup = NGUITools.AddChild(topObject, res);
		MenuUtil.SetLayer( popup, res.layer );
		// The second SetLayer leaves the popup on this view's layer rather than the prefab's.
		MenuUtil.SetLayer( popup, this.gameObject.layer );
		
		MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "iv_error_connect_net_txt"));
		MenuUtil.LabelText(popup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "iv_error_retry_btn"));
		
		ButtonObject _button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( _button != null ) {
			// OK reports ERROR (-2), which selectCallback uses to advance this popup from step 1
			// to 2.
			_button.callBackParam = (int)ITEM_SEQ.ERROR;
			_button.callBack = this.selectCallback;
		}

		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	//==========================================================================================
	//==========================================================================================
	private void selectCallback(int idx, int param)
	{
		// Taps are ignored during any wait, such as a popup closing or the list settling.
		if (Seq == (int)ITEM_SEQ.WAITE) {
			return;
		}
		
		// Closes the error popup only when it is waiting for input.
		if (param == (int)ITEM_SEQ.ERROR && (SubSeq == 1)) {
			SubSeq++;
		}
		
		// Back button; ChangeScreen leaves the view at END.
		if( param == 1 ){
			ChangeScreen("back_to_menu");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			
		} else if ((param >= 11) && (param < 10000)) {
			
			// lIdx is the row position; 0 is the gem row, which opens the popup, while other rows
			// only play the OK sound.
			int lIdx = param - (int)ITEM_SEQ.ITEM_HEAD;
			if (lIdx == 0) {	// 収集率
				ChangeScreen("dc_popup");
			}
			
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			
		} else if (param >= 10000 && param < 99999){	// DC選択
			// Advances only from the popup's waiting step, so repeated taps cannot skip steps.
			if (SubSeq == 1) {
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}
	
	//
	//
	//
	void SetWait(int nextSeq, int Count)
	{
		// SubSeq is left untouched, so the caller decides which step resumes after the wait.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)ITEM_SEQ.WAITE;
	}
	
	//
	//
	//
	void ChangeScreen(string tag)
	{
		// Ignored while waiting, including calls made from selectCallback.
		if (Seq == (int)ITEM_SEQ.WAITE) {
			return;
		}
		
		if (tag == "back_to_menu") {
			// Returns to the shop if that was the previous tab and clears the record; otherwise
			// returns to the menu select screen.
			if (Menu.MenuSubRoot.prevTab == (int)SUB_MENU.SHOP_ROOT) {
				Menu.MenuSubRoot.ChangeMenu(Menu.MenuSubRoot.prevTab);
				Menu.MenuSubRoot.prevTab = 0;
			} else {
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT);
			}
			Seq = (int)ITEM_SEQ.END;
			SubSeq = 0;
		} else if (tag == "server_check"){
			Seq = (int)ITEM_SEQ.SERVER_CHECK;
			SubSeq = 0;
		} else if (tag == "dc_popup"){
			Seq = (int)ITEM_SEQ.DC_POPUP;
			SubSeq = 0;
		} else if (tag == "error_popup" ){
			Seq = (int)ITEM_SEQ.ERROR;
			SubSeq = 0;
		}
	}
	
	//
	//
	//
	bool isScreen(string tag)
	{
		// Only "item_view" maps to a menu index; any other tag checks index 0.
		int idx = 0;
		if (tag == "item_view") {
			idx = (int)SUB_MENU.MENU_ITEMSVIEW;
		}
		return Menu.MenuSubRoot.IsMenuTask(idx);
	}

}
