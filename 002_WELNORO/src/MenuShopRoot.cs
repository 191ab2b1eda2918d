/*
 * Runs the in-menu shop as a per-frame state machine. Update dispatches on Seq to a handler, and
 * each handler steps through SubSeq: step 0 builds a screen or popup, and later steps wait for a
 * button, hide the popup, pause and move on. Data flows from the server item list into
 * shopDataList and then into list rows, whose button parameters encode both the target state and
 * the row index; selectCallback decodes those parameters and either advances SubSeq or calls
 * ChangeScreen. A purchase goes from SELECT to BUYPOPUP to BUY (a server request or an offline
 * point deduction), then to a result popup and back to the list, and ERROR can be reached from
 * several steps. Seq, SubSeq, itemIndex, ErrorID, bBuy, bOk and popupObject are shared by these
 * steps, so each must be set before the state that reads it is entered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
public class MenuShopRoot : MonoBehaviour {
	// SEQ //
	private float grid_sx;
	/// <summary>
	/// Layout for list rows: each row sits at y = grid_dy * rowIndex + grid_sy, with x = grid_sx,
	/// which stays 0. With these values row 0 is at 220, row 1 at 90 and row 3 at -170.
	/// </summary>
	private float grid_sy = 220f;
	private float grid_dy = -130f;
	/// <summary>
	/// Chooses the popup layout and text in InitErrorPopup; it is set just before
	/// ChangeScreen("error") and read when that state starts.
	/// </summary>
	public enum ERROR_ID
	{
		NONE = 0,
		NO_DCPOINT,
		DIVERFRAME_MAX,
		NETWORK_ERROR,
		NO_AP_RECOVERY,
		BUY_LIMIT_OVER,
	}
	
	/// <summary>
	/// Top-level states held in Seq. From BUYPOPUP upward the values also act as button callback
	/// bases, and selectCallback routes a parameter by its range: 1–9999 are list and header
	/// buttons, 10000–10009 the buy popup, 10010–10019 the purchase result, 10020–10029 errors, and
	/// 10030 up to END the DC shop.
	/// </summary>
	public enum SHOP_SEQ
	{
		REMOVE = -2,
		WAITE = -1,
		SERVER_CHECK = 0,
		SELECT,
		BUYPOPUP = 10000,
		BUY = 10010,
		ERROR = 10020,
		DC_SELECT = 10030,
		END = 99999,
	}
	/// <summary>
	/// Seq is the current state and SubSeq the step within it. BackSeq is the state restored after
	/// a WAITE countdown, and WaitCount counts the frames of that countdown.
	/// </summary>
	private int Seq, BackSeq, SubSeq;
	private int WaitCount;
	/// <summary>
	/// ItemInfo.id values of the two frame-extension entries. The buy popup shows +5 for id 2 and
	/// +100 for id 5, and InitBuy gives both the same result text.
	/// </summary>
	private const int _id_add_five = 2;
	private const int _id_add_hund = 5;
	
	// DEF //
	/// <summary>
	/// アイテムデータ.
	/// </summary>
	public class ItemInfo
	{
		/// <summary>
		/// id is the server row id (0 for the fixed first row) and selects the server request and
		/// result screen. itemID is the item type and selects the icon and the checks made before
		/// purchase.
		/// </summary>
		public int id;
		public int price;
		public int itemID;
		public int itemNum;
		/// <summary>
		/// Nonzero when the server row's immediately flag is set. For items 1001 and 1005 it turns
		/// the entry into an AP entry, and for every entry it picks which purchase wording the buy
		/// popup uses.
		/// </summary>
		public int immediately;
		public string category;
		public string itemName;
		public string iconName;
		public Color iconColor;
		public string iconFrameName;
		public string iconBGName;
		public int itemHave;
		public string itemHaveTitle;
		public string itemHaveCount;
	}
	
	// OBJECT //
	private List<ItemInfo> shopDataList = new List<ItemInfo>();
	/// <summary>
	/// After a list is built, items holds the same entries as shopDataList in the same order, so a
	/// row index (a button parameter minus 2) indexes both.
	/// </summary>
	private List<ItemInfo> items = new List<ItemInfo>();
	private List<int> itemsID = new List<int>();
	
	// PREFAB //
	private GameObject itemObject00 = null;
	private GameObject itemObject01 = null;
	private GameObject popupObject = null;
	
	// VALUE //
	private int itemIndex = 0;
	/// <summary>
	/// bBuy records whether the buy popup was confirmed. bOk records whether the error popup's yes
	/// or OK button was pressed rather than btn_no.
	/// </summary>
	private bool bBuy = false;
	private int ErrorID = 0;
	private bool bOk = false;
	
	/// <summary>
	/// コールバック関数.
	/// </summary>
	private delegate void ButtonAction();
	/// <summary>
	/// Close actions for the error popup. InitErrorPopup assigns them and they run after the popup
	/// is hidden; actionButton1 runs when bOk is true.
	/// </summary>
	private ButtonAction actionButton0;
	private ButtonAction actionButton1;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		itemObject00 = Resources.Load("shop_list_01") as GameObject;
		itemObject01 = Resources.Load("shop_item") as GameObject;
		
		// Seq 0 is SERVER_CHECK, so the first Update requests the shop item list.
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		
		items.Clear();
		itemsID.Clear();
		
		// itemIndex starts at 1 rather than 0; it is overwritten whenever a list row opens the buy
		// popup.
		itemIndex++;
	}
	
	// Use this for initialization
	void Start () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(2, 30);
	}
	
	// Update is called once per frame
	void Update () {
		switch(Seq){
		case (int)SHOP_SEQ.WAITE:
			// The counter is decremented before the test, so SetWait(seq, 20) holds WAITE for 21
			// frames: 20 → 19 … 0 → -1 on the 21st.
			if((--WaitCount) < 0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)SHOP_SEQ.SERVER_CHECK:
			UpdateServerCheck();
			break;
		case (int)SHOP_SEQ.SELECT:
			UpdateShopSelect();
			break;
		case (int)SHOP_SEQ.BUYPOPUP:
			UpdateBuyPopup();
			break;
		case (int)SHOP_SEQ.BUY:
			UpdateBuy();
			break;
		case (int)SHOP_SEQ.ERROR:
			UpdateErrorPopup();
			break;
		case (int)SHOP_SEQ.DC_SELECT:
			UpdateDCSelect();
			break;
		}
	}
	
	/// <summary>
	/// サーバーメンテナンスチェック.
	/// </summary>
	private void UpdateServerCheck()
	{
		switch(SubSeq){
		case 0:
			InitServerCheck();
			break;
		case 1:
			WaitServerCheck();
			break;
		}
	}
	private void InitServerCheck()
	{
		releaseShopItemList();
		
		// The local list is emptied before the request. The request completes over later frames,
		// and WaitServerCheck polls it.
		ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM_LIST);
		SubSeq++;
	}
	private void WaitServerCheck()
	{
		// Nothing happens until the client is idle. Then an error takes priority; otherwise the
		// bShopDCMode flag sends the player straight to the DC shop and is cleared, so a later
		// check opens the list.
		if( ServerClient.Instance.IsBusy() == false ){
			if( ServerClient.Instance.IsError() == true ){
				ErrorID = (int)ERROR_ID.NETWORK_ERROR;
				ChangeScreen("error");
			}
			else if(Menu.Instance.bShopDCMode){
				ChangeScreen("go_to_dcshop");
				Menu.Instance.bShopDCMode = false;
			}
			else{
				ChangeScreen("shop_select");
			}
		}
	}
	
	/// <summary>
	/// ショップ選択画面.
	/// </summary>
	private void InitShopSelect()
	{
		// Returns until the shop-select menu task is active, so this step is retried every frame
		// while SubSeq stays 0.
		if(isScreen("shop_select") == false) return;
		
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject itemList = obj.transform.Find("scroll_offset/scroll/Table").gameObject;
		
		// タイトルに戻るボタン
		ButtonObject btn = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null){
			// Parameter 1 is the back button and 501 the inventory button; selectCallback handles
			// both before treating a parameter as a row index.
			btn.callBackParam = 1;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		// インベントリボタン
		btn = obj.transform.Find("btn_inventory").GetComponent<ButtonObject>();
		if(btn != null){
			btn.callBackParam = 501;
			btn.callBack = selectCallback;
		}
		
		releaseShopItemList();
		createShopItemList();
		
		// Offset 2 makes row i report parameter i + 2, which selectCallback turns back into
		// items[i].
		setBaseItemList(itemList.GetComponent<UITable>(), 2);
		
		updateDcPointDisp();
		
		SubSeq++;
	}	
	
	/// <summary>
	/// ショップ用アイテムデータの解放.
	/// </summary>
	private void releaseShopItemList()
	{
		shopDataList.Clear();
		items.Clear();
	}
	
	/// <summary>
	/// ショップ用アイテムデータの生成.
	/// </summary>
	private void createShopItemList()
	{
		// index only fills the fixed row's id (0); later rows take their id from the server, and
		// nothing else reads the later increments.
		int index = 0;
		
		//アイテムリストを作る
		
		// 最初は固定要素
		ItemInfo info = new ItemInfo();
		info.id = index;
		info.price = 0;
		info.itemID = 1;
		info.itemNum = 0;
		info.category = "gem";
		info.itemName = EvtaFen.ClientTranslate.UI_Text_TW.dream_drop;
		info.iconName = SaveData.GetIconSpriteName(1);
		info.iconFrameName = SaveData.GetIconFrameSpriteName(1);
		info.iconBGName = SaveData.GetIconBGSpriteName(1);
		info.iconColor = SaveData.GetIconSpriteColor(1);
		info.itemHave = 0; // 所持数はいらない
		shopDataList.Add(info);
		
		index++;
		
		foreach (ServerClientDB.ShopItemInfo row in SingletonMonoBehaviour<ServerClientDB>.Instance.ShopItemLists) {
			// 非表示
			if (row.item_id == 1001 && row.item_immediately_flag > 0)
				continue;
			
			info = new ItemInfo();
			info.id = row.id;
			info.price = row.item_price;
			info.itemID = row.item_id;
			info.immediately = row.item_immediately_flag;
			info.itemHave = row.item_have;
			info.itemHaveTitle = row.label_text;
			info.itemHaveCount = row.label_text_unit;
			info.iconColor = SaveData.GetIconSpriteColor(row.item_icon);
			
			// If the lookup yields null, only the id, price, counts, labels and icon colour are
			// filled; name, category, icon sprite names and itemNum keep their defaults.
			var itemInf = SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable[row.item_id];
			if (itemInf != null) {
				info.itemName = row.item_name_display;
				switch (row.item_id) {
				case 1001:
				case 1005:
					// For 1001 and 1005, a zero immediately flag gives a normal item with the
					// row's icon and amount. Otherwise the row becomes an AP entry with icon 7 and
					// the item's effect value as its amount.
					if (info.immediately == 0) {
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(row.item_icon);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(row.item_icon);
						info.iconBGName = SaveData.GetIconBGSpriteName(row.item_icon);
						info.itemNum = row.item_amount;
					}
					else {
						info.category = "ap";
						info.iconName = SaveData.GetIconSpriteName(7);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(7);
						info.iconBGName = SaveData.GetIconBGSpriteName(7);
						info.itemNum = itemInf.item_effect;
					}
					break;
				case 1002:
					info.category = "item";
					info.iconName = SaveData.GetIconSpriteName(row.item_icon);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(row.item_icon);
					info.iconBGName = SaveData.GetIconBGSpriteName(row.item_icon);
					info.itemNum = itemInf.item_effect;
					break;
				case 1003:
				case 1008:
					// Items 1003 and 1008 share the frame category and icon 8. itemNum here is the
					// amount later passed to IsCardFrameMax.
					info.category = "diver_frame";
					info.iconName = SaveData.GetIconSpriteName(8);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(8);
					info.iconBGName = SaveData.GetIconBGSpriteName(8);
					info.itemNum = itemInf.item_effect;
					break;
				case 1004:
					info.category = "item";
					info.iconName = SaveData.GetIconSpriteName(9);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(9);
					info.iconBGName = SaveData.GetIconBGSpriteName(9);
					info.itemNum = itemInf.item_effect;
					break;
				case 1006:
					info.category = "item";
					info.iconName = SaveData.GetIconSpriteName(10);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(10);
					info.iconBGName = SaveData.GetIconBGSpriteName(10);
					info.itemNum = itemInf.item_effect;
					break;
				case 1007:
					info.category = "item";
					info.iconName = SaveData.GetIconSpriteName(11);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(11);
					info.iconBGName = SaveData.GetIconBGSpriteName(11);
					info.itemNum = itemInf.item_effect;
					break;
				default:
					// 基本アイテム
					info.category = "item";
					info.iconName = SaveData.GetIconSpriteName(row.item_icon);
					info.iconFrameName = SaveData.GetIconFrameSpriteName(row.item_icon);
					info.iconBGName = SaveData.GetIconBGSpriteName(row.item_icon);
					info.iconColor = SaveData.GetIconSpriteColor(row.item_icon);
					info.itemNum = row.item_amount;
					break;
				}
			}
			
			shopDataList.Add(info);
			index++;
		}
	}
	
	/// <summary>
	/// アイテムの配置.
	/// </summary>
	/// <param name="parent">Parent.</param>
	private void setBaseItemList(UITable parent, int offsetIndex)
	{
		int index = 0;
		
		// Rows are created in list order, so position, button parameter and items index all follow
		// the same index.
		foreach(ItemInfo data in shopDataList){
			ItemInfo info = createItem(parent.gameObject, data, index, offsetIndex);
			items.Add(info);
			
			index++;
		}
		
		// アイテムリストのリポジショニングをする
		parent.repositionNow = true;
	}
	
	/// <summary>
	/// プレゼントパネルのボタン生成.
	/// </summary>
	/// <param name="data">Data.</param>
	private ItemInfo createItem(GameObject parent, ItemInfo data, int index, int offset)
	{
		ItemInfo info = new ItemInfo();
		// info now refers to the same object as data, so the returned entry is the one held in
		// shopDataList, and a change made through either list shows in both.
		info = data;
		
		// 1行目は装飾を変える
		GameObject obj = (index == 0) ? NGUITools.AddChild(parent, itemObject00) : NGUITools.AddChild(parent, itemObject01);
		
		// ボタンイベント
		ButtonObject btn = obj.GetComponent<ButtonObject>();
		if(btn != null){
			btn.callBackParam = (offset+index);
			btn.callBack = selectCallback;
		}
		
		// 位置調整
		obj.transform.localPosition = new Vector3(grid_sx, (grid_dy*index)+grid_sy, 0);
		
		// 説明
		ShopItem item = obj.GetComponent<ShopItem>();
		item.setDescription(info.itemName, info.itemHaveTitle, info.itemHave, info.itemHaveCount, info.price);
		
		// アイコン
		GameObject prefab = NGUITools.AddChild(item.itemIcon, Resources.Load("SimpleItemForMenu") as GameObject);
		SimpleItemForMenu simpleItem = prefab.GetComponent<SimpleItemForMenu>();
		simpleItem.initItemWithItemID(data.itemID);
		
		info.id = data.id;
		
		return info;
	}
	
	/// <summary>
	/// DCポイント表示を更新する.
	/// </summary>
	private void updateDcPointDisp()
	{
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		
		if(obj)
		{
			// The displayed balance is the sum of bought and gifted points, the same total that
			// isBuyDcPoint compares against a price.
			int point = (SaveData.Data.BuyPoint + SaveData.Data.GiftPoint);
			MenuUtil.LabelText(obj, "dc_value_top/txt/dc_value", point.ToString(), false);
		}
	}
	
	/// <summary>
	/// ショップ選択画面の更新.
	/// </summary>
	private void UpdateShopSelect()
	{
		switch(SubSeq){
		case 0:
			InitShopSelect();
			break;
		case 1:
			break;
		}
	}
	
	/// <summary>
	/// 購入選択画面.
	/// </summary>
	private void InitBuyPopup()
	{
		ItemInfo info = items[itemIndex];
		
		// Ids 2 and 5 get the frame-extension popup, which shows current and new capacity; every
		// other entry gets the generic two-button popup.
		if(info.id == _id_add_five || info.id == _id_add_hund){
			popupObject = createDiverExtendBuyPopup(info, (int)SHOP_SEQ.BUYPOPUP);
		}
		else{
			popupObject = createItemBuyPopup(info, (int)SHOP_SEQ.BUYPOPUP);
		}
		
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
		
		// 操作ロック
		Menu.Instance.IsLock = true;
	}
	private GameObject createDiverExtendBuyPopup(ItemInfo info, int offsetIndex)
	{
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject prefab = Resources.Load("shop_popup_08") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		
		// Example: with CardMax 30, id 2 shows 30 and 35, and id 5 shows 30 and 130.
		int addNum = (info.id == _id_add_five) ? 5 : 100;
		
		// テキスト生成
		string desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_by_drop_txt"), info.price, addNum);
		MenuUtil.LabelText(popup, "pos/explain/txt_01", desc, false);
		// テキスト生成
		int cur = SaveData.Data.CardMax;
		MenuUtil.LabelText(popup, "pos/explain/txt_03_value", cur.ToString(), false);
		MenuUtil.LabelText(popup, "pos/explain/txt_04_value", (cur+addNum).ToString(), false);
		
		// ボタン処理
		ButtonObject btn = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if(btn != null){
			// btn_no reports offsetIndex (10000) and btn_yes reports offsetIndex + 1 (10001).
			// selectCallback sets bBuy from whichever arrives and moves SubSeq from 1 to 2.
			btn.callBackParam = offsetIndex;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		btn = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if(btn != null){
			btn.callBackParam = offsetIndex+1;
			btn.callBack = selectCallback;
		}
		
		return popup;
	}
	private GameObject createItemBuyPopup(ItemInfo info, int offsetIndex)
	{		
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject prefab = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		
		// テキスト生成
		string itemName = info.itemName;
		
		MenuUtil.LabelText(popup, "pos/title_txt", itemName+SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_title"), false);
		
		//ドリームドロッ価格、種類数で注意すること
		if (info.immediately == 0)
		{
			string desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_num_txt"),info.price,itemName);
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
		}
		else
		{	
			string desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_txt"),info.price,itemName);
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
		}
			
		// ボタン処理
		ButtonObject btn = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if(btn != null){
			btn.callBackParam = offsetIndex;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		btn = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if(btn != null){
			btn.callBackParam = offsetIndex+1;
			btn.callBack = selectCallback;
		}
		
		return popup;
	}
	
	/// <summary>
	/// 購入へ遷移.
	/// </summary>
	private void BuyNextScene()
	{
		// Runs after the hide animation and the wait, so the popup is gone in both outcomes before
		// the next state starts.
		Destroy(popupObject);
		popupObject = null;
		
		if( bBuy == true ){
			ItemInfo info = items[itemIndex];
			
			// DCポイント不足チェック
			if(isBuyDcPoint(info.price)){
				// 購入へ
				ChangeScreen("buy");
			}
			else{
				// エラー表示へ
				ErrorID = (int)ERROR_ID.NO_DCPOINT;
				ChangeScreen("error");
			}
		}
		else{
			//BUYに進めないため操作解除
			Menu.Instance.IsLock = false;
			ChangeScreen("back_to_shop_select");
		}
	}
	
	/// <summary>
	/// 購入可能かチェックする.
	/// </summary>
	/// <returns><c>true</c>, if buy dc point was ised, <c>false</c> otherwise.</returns>
	/// <param name="price">Price.</param>
	private bool isBuyDcPoint(int price)
	{
		int buyPoint = (SaveData.Data.BuyPoint + SaveData.Data.GiftPoint);
		// An equal balance is enough: price 100 with 60 bought plus 40 gifted points returns true.
		if(buyPoint < price) return false;
		
		return true;
	}
	
	/// <summary>
	/// 購入選択画面の更新.
	/// </summary>
	private void UpdateBuyPopup()
	{
		switch(SubSeq){
		case 0:
			InitBuyPopup();
			break;
		case 1:
			// ポップアップ操作中
			break;
		case 2:
			// ポップアップを非表示にする
			MenuUtil.SetBool(popupObject, null, "switch", false);
			
			// Waits 21 frames in WAITE and then returns to this same Seq. SubSeq has already been
			// advanced, so the next step runs afterwards.
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			BuyNextScene();
			break;
		}
	}
	
	/// <summary>
	/// 購入画面.
	/// </summary>
	private void InitBuy()
	{
		ItemInfo info = items[itemIndex];
		
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject prefab = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		
		string desc;
		// テキスト生成
		switch(info.id){
		case 1:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_txt") );
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			break;
		case _id_add_five:
		case _id_add_hund:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title"), false);
			
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			break;
		default:
			string name = info.itemName;
			MenuUtil.LabelText(popup, "pos/title_txt", name+SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_title"), false);
			
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_bought_txt"), name);
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			break;
		}
		
		// ボタン処理
		ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(btn != null){
			// The OK button reports SHOP_SEQ.BUY, which selectCallback accepts only while SubSeq
			// is 3.
			btn.callBackParam = (int)SHOP_SEQ.BUY;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	/// <summary>
	/// サーバー更新用の処理を実行する.
	/// </summary>
	private void InitServerUpdate()
	{
		ItemInfo info = items[itemIndex];
		
		// Online, the request type is chosen by entry id, and other ids buy through SHOP_ITEM with
		// the id followed by a refresh of the user's item list. Offline, the purchase is applied
		// to local save data directly.
		if(ServerClient.Instance.ConnectActive){
			switch(info.id){
			case 1:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_AP);
				break;
			case _id_add_five:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
				break;
			case 3:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_CONTINUE);
				break;
			case 5:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_SKILL_CHARGE);
				break;
			case 6:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_SKILL_CHARGE_ALL);
				break;
			default:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM, info.id);
				ServerClient.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
				break;
			}
		}
		else{
			int price = info.price;
			int gift = SaveData.Data.GiftPoint;
			
			// Gift points are spent first, and any shortfall comes from bought points. Example:
			// gift 30, buy 100 and price 50 give gift -20, so BuyPoint becomes 80 and GiftPoint 0.
			gift -= price;
			if(gift < 0){
				SaveData.Data.BuyPoint += gift;
				gift = 0;
			}
			
			SaveData.Data.GiftPoint = gift;
			// Offline, only id 2 raises CardMax; every other id, 5 included, is added as an item
			// under its entry id.
			if(info.id == _id_add_five){
				SaveData.Data.CardMax += info.itemNum;
			}
			else{
				SaveData.AddItem(info.id, info.itemNum);
			}
			SaveData.Save();
		}
		
		SubSeq++;
	}
	/// <summary>
	/// サーバー更新の結果確認.
	/// </summary>
	private void WaitServerUpdate()
	{
		if( ServerClient.Instance.IsBusy() == false ){
			
			if( ServerClient.Instance.IsError() == true ){
				ErrorID = (int)ERROR_ID.NETWORK_ERROR;
				ChangeScreen("error");
			}
			else if(ServerClient.Instance.ConnectActive){
				// SubSeq moves to 2 before the result is read. A success therefore continues to
				// InitBuy, while an error code resets SubSeq through ChangeScreen.
				SubSeq++;
				
				int result = 0;
				ItemInfo info = items[itemIndex];
				// The result is read from the response data that matches the request sent in
				// InitServerUpdate, using the same id mapping.
				switch(info.id){
				case 1:
					result = (int)SCAPI_ShopAP.Data.RESULT;
					break;
				case _id_add_five:
					result = (int)SCAPI_ShopDiverWaku.Data.RESULT;
					break;
				case 3:
					result = (int)SCAPI_ShopContinue.Data.RESULT;
					break;
				case 5:
					result = (int)SCAPI_ShopSkillRecovery.Data.RESULT;
					break;
				case 6:
					result = (int)SCAPI_ShopSkillRecoveryAll.Data.RESULT;
					break;
				default:
					result = (int)SCAPI_ShopItem.Data.RESULT;
					break;
				}
				
				InitServerItemCheck();
				
				// Result 1 is success, and -5001 to -5004 map to error popups. Any other value
				// leaves SubSeq at 2 and so proceeds like a success.
				switch(result){
				case 1:
					break;
				case -5004:
					ErrorID = (int)ERROR_ID.DIVERFRAME_MAX;
					ChangeScreen("error");
					break;
				case -5003:
					ErrorID = (int)ERROR_ID.NO_AP_RECOVERY;
					ChangeScreen("error");
					break;
				case -5002:
					ErrorID = (int)ERROR_ID.NO_DCPOINT;
					ChangeScreen("error");
					break;
				case -5001:
					ErrorID = (int)ERROR_ID.BUY_LIMIT_OVER;
					ChangeScreen("error");
					break;
				}
			}
			else{
				// サーバーモードが切れた事に気付かずだった場合が有る為
				// ここはスルーさせる
				SubSeq++;
			}
			
			// These lines run after every outcome, network error included: the balance label is
			// refreshed and updateItem reloads the list to update the owned counts.
			updateDcPointDisp();
			StartCoroutine("updateItem");
		}
	}
	
	/// <summary>
	/// サーバー更新の結果確認.
	/// </summary>
	private void InitServerItemCheck()
	{
		ServerClient.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
		
		// Checks the client state once, in the same frame right after the request.
		WaitServerItemCheck();
	}
	private void WaitServerItemCheck()
	{
		if( ServerClient.Instance.IsBusy() == false ){
			
			if( ServerClient.Instance.IsError() == true ){
				ChangeScreen("error_popup");
			}
		}
	}
	
	/// <summary>
	/// 購入画面の更新.
	/// </summary>
	private void UpdateBuy()
	{
		switch(SubSeq){
		case 0:
			// Locks input for the whole purchase; case 5 releases it when returning to the list.
			Menu.Instance.IsLock = true;
			InitServerUpdate();
			break;
		case 1:
			WaitServerUpdate();
			break;
		case 2:
			InitBuy();
			break;
		// Waits for the OK button, which moves SubSeq to 4 in selectCallback.
		case 3:
			// 購入済みポップアップ
			break;
		case 4:
			// ポップアップを非表示にする
			MenuUtil.SetBool(popupObject, null, "switch", false);
			
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 5:
			Destroy(popupObject);
			popupObject = null;
			Menu.Instance.IsLock = false;
			// "back_to_shop_select" sets SubSeq 1, so the existing list rows are kept and not
			// rebuilt.
			ChangeScreen("back_to_shop_select");
			break;
		}
	}
	
	/// <summary>
	/// ショートエラー表示画面.
	/// </summary>
	private void InitErrorPopup()
	{
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		
		GameObject prefab = null;
		
		// NO_DCPOINT uses a two-button popup; the other error ids use a one-button popup.
		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			prefab = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
			break;
		case (int)ERROR_ID.DIVERFRAME_MAX:
		case (int)ERROR_ID.NETWORK_ERROR:
		case (int)ERROR_ID.NO_AP_RECOVERY:
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
			break;
		}
		
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		
		string desc;
		// テキスト生成
		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_txt") );
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			
			// For NO_DCPOINT, btn_no closes back to the list and btn_yes opens the DC shop. Every
			// other error returns to the list with either action.
			actionButton0 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate(){	// to DCShop
				ChangeScreen("go_to_dcshop");
			};
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_txt"));
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			
			actionButton0 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.DIVERFRAME_MAX:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt"));
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			
			actionButton0 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.NO_AP_RECOVERY:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_ap_full_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_ap_full_txt"));
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			
			actionButton0 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_buy_limit_title"), false);
			desc = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_buy_limit_txt"));
			MenuUtil.LabelText(popup, "pos/txt", desc, false);
			
			actionButton0 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate(){	// close
				ChangeScreen("back_to_shop_select");
			};
			break;
		}
		
		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			// ボタン処理
			ButtonObject btn = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject> ();
			if (btn != null) {
					btn.callBackParam = (int)SHOP_SEQ.ERROR;
					btn.callBack = selectCallback;
			}
			
			btn = popup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
			if (btn != null) {
					// btn_yes reports ERROR + 1, so bOk becomes true and actionButton1 runs.
					btn.callBackParam = (int)SHOP_SEQ.ERROR + 1;
					btn.callBack = selectCallback;
					
					MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_go_to_shop_btn"), false);
			}
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
		case (int)ERROR_ID.DIVERFRAME_MAX:
		case (int)ERROR_ID.NO_AP_RECOVERY:
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			// ボタン処理
			btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if(btn != null){
				// The single OK button also reports ERROR + 1, so these errors run actionButton1.
				btn.callBackParam = (int)SHOP_SEQ.ERROR+1;
				btn.callBack = selectCallback;
			}
			break;
		}
		
		
		
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	/// <summary>
	/// ショートエラー表示画面の更新.
	/// </summary>
	private void UpdateErrorPopup()
	{
		switch(SubSeq){
		case 0:
			Menu.Instance.IsLock = true;
			InitErrorPopup();
			break;
		case 1:
			// ポップアップ操作中
			break;
		case 2:
			// ポップアップを非表示にする
			MenuUtil.SetBool(popupObject, null, "switch", false);
			
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Menu.Instance.IsLock = false;
			Destroy(popupObject);
			popupObject = null;
			
			// The popup is destroyed before the stored action runs. The action's ChangeScreen is
			// not dropped because the WAITE countdown has already ended.
			if(bOk){
				actionButton1();
			}
			else{
				actionButton0();
			}
			break;
		}
	}
		
	/// <summary>
	/// DCショップへ.
	/// </summary>
	private void InitDCSelect()
	{
		// Stays at SubSeq 0 until the DC shop menu task is active. It then gives that root
		// selectCallback with parameter DC_SELECT, so the root can report when it is done.
		if(isScreen("dc_shop") == false) return;
		
		GameObject obj = gameObject.transform.Find("../menu_dc_shop_root(Clone)").gameObject;
		MenuDCShopRoot prog = obj.GetComponent<MenuDCShopRoot>();
		if(prog != null){
			prog.callBack = selectCallback;
			prog.callBackParam = (int)SHOP_SEQ.DC_SELECT;
		}
		
		SubSeq++;
	}
	private void UpdateDCSelect()
	{
		switch(SubSeq){
		case 0:
			InitDCSelect();
			break;
		case 1:
			// コールバックに設定したDCショップルートに処理があるのでループする
			GameObject obj = gameObject.transform.Find("../menu_dc_shop_root(Clone)").gameObject;
			MenuDCShopRoot prog = obj.GetComponent<MenuDCShopRoot>();
			if(prog)
			{
				// While the DC shop is open, the lock follows its busy state every frame. Its
				// callback with parameter 10030 moves to case 2, which reopens the list.
				Menu.Instance.IsLock = (prog.IsBusy()) ? true : false;
			}
			break;
		case 2:
			Menu.Instance.IsLock = false;
			ChangeScreen("shop_select");
			break;
		}
	}
	
	/// <summary>
	/// ボタンコールバック.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallback(int idx, int param)
	{
		// Taps do nothing while the menu is moving, another popup is active or a WAITE countdown
		// is running.
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) return;
		if(Seq == (int)SHOP_SEQ.WAITE) return;
		
		if (param == (int)SHOP_SEQ.REMOVE) {
		}
		else if (param >= 1 && param < (int)SHOP_SEQ.BUYPOPUP) {
			// List and header buttons act only in SELECT, so a list press during a popup or
			// purchase is ignored.
			if(Seq != (int)SHOP_SEQ.SELECT) return;
			
			if(param == 1){
				ChangeScreen("back_to_map");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if(param == 500 + 1){
				Menu.MenuSubRoot.prevTab = 38;
				ChangeScreen("go_to_inventory");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else{
				// Row parameters are index + 2, so parameter 2 is the fixed first row with id 0.
				int ind = param-2;
				
				if(items[ind].id == 0){
					// ドリーム購入ボタン
					ChangeScreen("go_to_dcshop");
				}
				else{
					switch(items[ind].itemID){
					case 1001:
						// AP items with immediately flag 1 are refused up front when AP is already
						// at its maximum, and no buy popup is shown.
						if(items[ind].immediately == 1 && IsApMax()){
							// apの回復アイテムだった
							ErrorID = (int)ERROR_ID.NO_AP_RECOVERY;
							ChangeScreen("error");
						}
						else{
							itemIndex = ind;
							ChangeScreen("buy_popup");
						}
						break;
					case 1003:
					case 1008:
						// Frame items are refused, with no buy popup, when SaveData.IsCardFrameMax
						// returns true for the entry's amount.
						if(IsCardFrameMax(items[ind].itemNum)){
							// ダイバーフレームがMAX超えてる
							ErrorID = (int)ERROR_ID.DIVERFRAME_MAX;
							ChangeScreen("error");
						}
						else{
							itemIndex = ind;
							ChangeScreen("buy_popup");
						}
						break;
					default:
						itemIndex = ind;
						ChangeScreen("buy_popup");
						break;
					}
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			
		}
		else if(param >= (int)SHOP_SEQ.BUYPOPUP && param < (int)SHOP_SEQ.BUY){
			
			// 10001 is the yes button, and any other value in this range counts as cancel. Both
			// advance SubSeq from 1 to 2, which starts hiding the popup.
			bBuy = (param == (int)SHOP_SEQ.BUYPOPUP+1) ? true : false;
			if( bBuy == true )SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			else SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			
			SubSeq++;
			
		}
		else if(param >= (int)SHOP_SEQ.BUY && param < (int)SHOP_SEQ.ERROR){
			if(param == (int)SHOP_SEQ.BUY && SubSeq == 3){
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				SubSeq++;
			}
		}
		else if(param >= (int)SHOP_SEQ.ERROR && param < (int)SHOP_SEQ.DC_SELECT){
			if(SubSeq == 1){
				
				// ERROR itself comes from btn_no; any higher parameter in this range counts as
				// confirm.
				bOk = (param == (int)SHOP_SEQ.ERROR) ? false : true;
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				
			}
		}
		else if(param >= (int)SHOP_SEQ.DC_SELECT && param < (int)SHOP_SEQ.END){
			if( param == (int)SHOP_SEQ.DC_SELECT ){
				if(SubSeq == 1){
					SubSeq++;
				}
			}
		}
	}
	
	/// <summary>
	/// ボタンコールバック タップ判定.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallbackTap(int idx, int param)
	{
		// Applies the same menu and popup guard as selectCallback and then does nothing further.
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) return;
	}
	
	/// <summary>
	/// 指定フレーム待機.
	/// </summary>
	/// <param name="nextSeq">Next seq.</param>
	/// <param name="Count">Count.</param>
	private void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		// Update returns to nextSeq once the count drops below zero. ChangeScreen and
		// selectCallback are ignored until then.
		Seq = (int)SHOP_SEQ.WAITE;
	}
	
	/// <summary>
	/// メニューシーン切り替え.
	/// </summary>
	/// <param name="tag">Tag.</param>
	private void ChangeScreen(string tag)
	{
		// Screen changes requested during a WAITE countdown are dropped, not queued.
		if(Seq == (int)SHOP_SEQ.WAITE) return;
		
		if(tag == "shop_select"){
			// "shop_select" switches the visible menu and sets SubSeq 0, so InitShopSelect
			// rebuilds the list; "back_to_shop_select" only sets the state.
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_SELECT, false, 20, null);
			Seq = (int)SHOP_SEQ.SELECT;
			SubSeq = 0;
		}
		else if(tag == "buy_popup"){
			Seq = (int)SHOP_SEQ.BUYPOPUP;
			SubSeq = 0;
		}
		else if(tag == "buy"){
			Seq = (int)SHOP_SEQ.BUY;
			SubSeq = 0;
		}
		else if(tag == "error"){
			Seq = (int)SHOP_SEQ.ERROR;
			SubSeq = 0;
		}
		else if(tag == "back_to_shop_select"){
			Seq = (int)SHOP_SEQ.SELECT;
			SubSeq = 1;
		}
		else if(tag == "back_to_map"){
			Menu.Instance.IsLock = false;
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, true, 20, null);
			// Update has no case for END, so the shop stops stepping once the player leaves for
			// the map.
			Seq = (int)SHOP_SEQ.END;
			SubSeq = 0;
		}
		else if(tag == "go_to_dcshop"){
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DC_SHOP_ROOT, false, 20, null);
			Seq = (int)SHOP_SEQ.DC_SELECT;
			SubSeq = 0;
		}
		else if(tag == "go_to_inventory"){
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_ITEMSVIEW, false, 20, null);
			// The inventory also uses DC_SELECT, whose step 0 waits until the DC shop menu task is
			// active.
			Seq = (int)SHOP_SEQ.DC_SELECT;
			SubSeq = 0;
		}
	}
	private bool isScreen(string tag)
	{
		int id = 0;
		// Known tags map to menu task ids 39 and 40; any other tag checks id 0.
		if(tag == "shop_select"){
			id = 39;
		}
		else if(tag == "dc_shop"){
			id = 40;
		}
		
		return Menu.MenuSubRoot.IsMenuTask(id);
	}
	
	/// <summary>
	/// アピールポイントが最大値かどうか.
	/// </summary>
	/// <returns><c>true</c>, if ap max was ised, <c>false</c> otherwise.</returns>
	private bool IsApMax()
	{
		// AP at or above apMax counts as full.
		if(SaveData.Data.ap < SaveData.Data.apMax) return false;
		return true;
	}
	/// <summary>
	/// ダイバーフレームが最大値かどうか.
	/// </summary>
	/// <returns><c>true</c>, if diver count max was ised, <c>false</c> otherwise.</returns>
	/// <param name="num">Number.</param>
	private bool IsCardFrameMax(int num)
	{
		return SaveData.IsCardFrameMax(num);
	}
	
	/// <summary>
	/// アイテムリスト更新遅延書き込み
	/// </summary>
	private IEnumerator updateItem()
	{
		// Polls every 0.01 seconds until the list request finishes, then rebuilds shopDataList
		// from the fresh data.
		ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM_LIST);
		while(ServerClient.Instance.IsBusy()){
			yield return new WaitForSeconds(0.01f);
		}
		yield return new WaitForSeconds(0.01f);
		releaseShopItemList();
		createShopItemList();
		// After this assignment items holds the same rows as shopDataList in its own list; the
		// loop below also assumes the table children
		// are still in the same order and count as shopDataList.
		items = new List<ItemInfo>(shopDataList);
		GameObject obj = gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		Transform itemList = obj.transform.Find("scroll_offset/scroll/Table");
		int cnt = 0;
		foreach(ItemInfo info in shopDataList){
			// Only each existing row's owned count is updated; names, prices and button parameters
			// on the rows stay unchanged.
			ShopItem item = itemList.GetChild(cnt).GetComponent<ShopItem>();
			item.setHave(info.itemHave);
			cnt++;
		}
	}

}
