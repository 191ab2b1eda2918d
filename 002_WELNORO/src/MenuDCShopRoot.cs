using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections.Generic;

using Gallerex.GALLANO;

public class MenuDCShopRoot : MonoBehaviour
{
	public const int LimitAmount = 10000;
	
	public enum DCSHOP_SEQ
	{
		ERROR = -3,
		REMOVE = -2,
		WAITE = -1,
		SERVER_CHECK = 0,
		SELECT = 1,
		
		BUYPOPUP = 10000,
		BUY = 10010,
		
		AGE_LIMIT = 10020,
		
		WEBVIEW = 10030,
		
		END = 99999,
	}

	public enum BUY_STATUS
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE = 1,
		CANCEL = 2,
		RETRY = 3,
	}
	
	public enum ERROR_ID
	{
		NONE,
		NO_POINT,     // ポイントが足りません。
		NETWORK_ERROR,// 通信エラー
		LIMIT_OVER,   // 購入限度額を超えています。
	}
	
	public enum WEB_ID
	{
		FUND_SETTLEMENT,	// 資金決済法
		TRADE_LAW,			// 特定商取引法
	}
	private const int c_RetryCountMax = 3; 
	
	 public enum AGE_LIMIT_ID
	 {
	 	NONE = -1,
	 	UNDER, 	// 未成年
	 	OVER,
	 }
	 
	[HideInInspector,SerializeField]
	public int callBackParam;

	[HideInInspector,SerializeField]
	public callbackDCShop callBack;
	[HideInInspector,SerializeField]
	public delegate void callbackDCShop(
		int idx,
		int param
	);
	    
	[SerializeField]
	private UIViewDCItem viewDCItem;

	private int Seq = 0;
	private int BackSeq = 0;
	private int SubSeq = 0;

	// Gridのスペース
	private float grid_dy = -120f;
	private float grid_sx = 0f;
	private float grid_sy = 0f;

	private int WaitCount = 0;

	private GameObject itemObject;
	private GameObject baseObject;
	private GameObject popupObject;
	private GameObject webObject;
    
	private int itemIndex = 0;

	private bool bBuy = false;
	private int old_num = 0;
	private int ErrorID = 0;
	private int buyStatus = 0;
	
	private int WebID = 0;
	
	private bool bBusy = false;
	
	public Product purchasedProduct;

	private class ItemInfo
	{
		public int id = 0;
		public long price = 0;
		public long num = 0;
		public string name = string.Empty;
		public UIViewDCItem view = null;
		public Product product = null;
	}

	private List<ItemInfo> items = new List<ItemInfo>();

	private UITable table;
	
	private List<int> itemsID = new List<int>();
	private Gallerex.GALLANO.Balance myBalance;
	private List<Product> products;
	
	private int ageLimit = (int)AGE_LIMIT_ID.UNDER; 
	
	private bool bDelegateRegist = false;
	
	private int RetryCount = c_RetryCountMax;
	
	private MessageData messageData;
	
	private float oiabActivityTimeout = -1.0f;

	private
	void Awake()
	{
#if UNITY_EDITOR
		itemObject = Resources.Load("dc_shop_list") as GameObject;
#else
		itemObject = Resources.Load("dc_shop_list") as GameObject;
		
#endif
		
		messageData = SingletonMonoBehaviour<MessageData>.Instance;

		Seq = (int)DCSHOP_SEQ.SERVER_CHECK;

		SubSeq = 0;

		WaitCount = 0;
		
		ErrorID = (int)ERROR_ID.NONE;

		ageLimit = (int)AGE_LIMIT_ID.UNDER;
		
		items.Clear();
		
		itemsID.Clear();
		
		itemIndex = 0;
	}
	
	private
	void registDelegete(bool bRegist)
	{
		if( bRegist ) {
			if( bDelegateRegist == false ) {
				GallerexEventManager.purchaseSuccessEvent		+= new Action<string>(onComplete);
				GallerexEventManager.purchaseCancelEvent			+= new Action<long>(onCancel);
				GallerexEventManager.purchaseErrorEvent 			+= new Action<long>(onError);
				bDelegateRegist = true;
			}
		} else {
			if( bDelegateRegist == true ) {
				GallerexEventManager.purchaseSuccessEvent		-= new Action<string>(onComplete);
				GallerexEventManager.purchaseCancelEvent			-= new Action<long>(onCancel);
				GallerexEventManager.purchaseErrorEvent 			-= new Action<long>(onError);
				bDelegateRegist = false;
			}
		}
	}

	private
	void Start()
	{
		var client = SingletonMonoBehaviour<ServerClient>.Instance;
		int gameID = client.MPZ_GALLEREX_GAME_ID;
		string userID = client.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		ENV_TYPE env = client.gallerexEnvType;
		RuntimePlatform platform = client.sdkPlatform;
		Settings.Initialize(gameID, userID, platform, env);
		Settings.DebugPurchase = client.sdkDebugMode;
		Seq = (int)DCSHOP_SEQ.SERVER_CHECK;
	}
	
	private
	void OnDestroy()
	{
		registDelegete(false);
	}
	
	private
	void onComplete(string args)
	{
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		
		var item = items[itemIndex];
		
		if(SCAPI_Analystycs.enable)
		{
			MetapsAnalyticsScript.TrackPurchase(item.product.ProductID, (double)item.product.Price, EvtaFen.ClientSettings.Env_Global.PurchaseCurrency);
            AppsFlyerScript.TrackPurchase(item.product.ProductID, item.product.Price, EvtaFen.ClientSettings.Env_Global.TrackerCurrency);
			PartyTrackScript.TrackPurchase(item.product.ProductID, item.product.Price, EvtaFen.ClientSettings.Env_Global.TrackerCurrency);
		}

		GallerexEventManager.getBalanceSuccessEvent = delegate(Balance[] balances)
		{
			int index = 0;
			
			myBalance = balances[index];
			
			SaveData.Data.GiftPoint = (int)myBalance.free;
			SaveData.Data.BuyPoint = (int)myBalance.charge;
			
			buyStatus = (int)BUY_STATUS.COMPLTE;
			
			return;
		};
		
		GallerexEventManager.getBalanceErrorEvent = delegate(long errorCode)
		{
			Seq = (int)DCSHOP_SEQ.ERROR;
			
			return;
		};

		GallerexBridge.Instance.getBalances();

		string query = string.Format("{0}/{1}/{2}", purchasedProduct.GroupID, purchasedProduct.Serial, DataStore.ReadTransaction());
		client.Request(ServerClient.SEQ.CURRENCY_HISTORY_UPDATE, query);
		
		SCAPI_CurrencyHistoryCheck.LocalUpdate((int)purchasedProduct.GroupID, (int)purchasedProduct.Serial);

		UpdateItem();
	}
	
	private
	void onCancel(long e)
	{
		buyStatus = (int)BUY_STATUS.CANCEL;
	}
	
	private
	void onError(long e)
	{
		if(e == ErrorCode.NETWORK_ERROR)
		{
			if((RetryCount-=1)<=0)
			{
				buyStatus = (int)BUY_STATUS.ERROR;
			}
			else
			{
				var transactionStatus = DataStore.ReadStatus();
				if(transactionStatus != TransactionStatus.Proceeded)
				{
					buyStatus = (int)BUY_STATUS.ERROR;
				} 
				else
				{
					Bank.ContinuePurchase();
					buyStatus = (int)BUY_STATUS.RETRY;
				}
			}
		}
		else
		{
			buyStatus = (int)BUY_STATUS.ERROR;
		}
	}
    
	private
	void Update()
	{
		if (Seq != (int)DCSHOP_SEQ.WAITE && Seq != (int)DCSHOP_SEQ.END) {
			bBusy = true;
		}
		
		switch(Seq) {
		case (int)DCSHOP_SEQ.WAITE:
			if ((WaitCount-=1) < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;

		case (int)DCSHOP_SEQ.SERVER_CHECK:
			UpdateServerCheck();
			break;
			
		case (int)DCSHOP_SEQ.SELECT:
			UpdateDCShopSelect();
			break;

		case (int)DCSHOP_SEQ.BUYPOPUP:
			UpdateBuyPopup();
			break;
			
		case (int)DCSHOP_SEQ.BUY:
			UpdateBuy();
			break;
		
		case (int)DCSHOP_SEQ.ERROR:
			UpdateErrorPopup();
			break;
			
		case (int)DCSHOP_SEQ.AGE_LIMIT:
			UpdateAgeLimitPopup();
			break;
		
		case (int)DCSHOP_SEQ.WEBVIEW:
			UpdateWebView();
			break;
		}
	}

	void InitServerCheck()
	{
		GameObject parent = base.gameObject;

		GameObject resource = Resources.Load("dc_shop_select") as GameObject;

		GameObject obj = NGUITools.AddChild(parent, resource);
		
		MenuUtil.SetLayer(obj, parent.layer);

		ActiveConnect(true);

		ButtonObject but;
		
		// 戻るボタン。
		
		Transform backButton = obj.transform.Find("title/btn_back");
		but = ((Component)backButton).GetComponent<ButtonObject>();
		if( but != null ) {
			but.callBackParam = 1;
			but.callBack = selectCallback;
			but.enableBack();
		}
		
		// ※何をするボタンかわからないのでとりあえず、見えないようにしときましたよ。
		
		Transform addButtonA = obj.transform.Find("list_bg/buttons/btn_a");
		if( addButtonA != null ) {
			addButtonA.gameObject.SetActive(false);
		}
		
		Transform addButtonB = obj.transform.Find("list_bg/buttons/btn_b");
		if( addButtonB != null ) {
			addButtonB.gameObject.SetActive(false);
		}


		int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;

		MenuUtil.LabelText(obj, "title/friend_value/txt/friend_value", point.ToString());

		baseObject = obj;
		
		MenuUtil.SetBool(obj, null, "switch", true);
		
		buyStatus = (int)BUY_STATUS.NONE;

	
		// 通貨履歴確認（ネットワークが使える状態にあるか確認）
		
		var publicKey = EvtaFen.ClientSettings.Env_Global.publicKey;
		GallerexBridge.Instance.BankInit(publicKey, delegate()
		{
			GallerexEventManager.getBalanceSuccessEvent = delegate(Balance[] balances)
			{
				int index = 0;
				
				myBalance = balances[index];
				
				SaveData.Data.GiftPoint = (int)myBalance.free;
				SaveData.Data.BuyPoint = (int)myBalance.charge;
				
				GallerexEventManager.getPurchaseProductSuccessEvent = delegate(List<Product> pList)
				{
					buyStatus = (int)BUY_STATUS.COMPLTE;
					
					products = new List<Product>();
					
					var pgListOrder = GallerexBridge.ProductGroupList.OrderByDescending(x=>x.GroupID);
					foreach(var pg in pgListOrder)
					{
						// 公開フラグ
						var publicFlag = true;
						if( publicFlag){ products.AddRange(pg.Products);}
					}
					
					// 単品商品
					products.AddRange(GallerexBridge.ProductList.Where(x=>x.Group == null));
				
					SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct();
					
					return;
				};
				
				GallerexEventManager.getPurchaseProductErrorEvent = delegate(long errorCode)
				{
					Seq = (int)DCSHOP_SEQ.ERROR;
					ActiveConnect(false);
					
					return;
				};

				GallerexBridge.Instance.getProductDetail();
				
				return;
			};
			
			GallerexEventManager.getBalanceErrorEvent = delegate(long errorCode)
			{
				Seq = (int)DCSHOP_SEQ.ERROR;
				ActiveConnect(false);
				
				return;
			};
			
			GallerexBridge.Instance.getBalances();
			
			return;
		},
		delegate (long errorCode)
		{
			Seq = (int)DCSHOP_SEQ.ERROR;
			ActiveConnect(false);
			
			return;
		});
		
		SetWait(Seq, 30);
		SubSeq++;
	}
	
	void WaitServerCheck()
	{
		// 通貨履歴確認
		
		if (buyStatus == (int)BUY_STATUS.NONE) {
			return;
		}
		
		if (buyStatus == (int)BUY_STATUS.COMPLTE) {
			Seq = (int)DCSHOP_SEQ.SELECT;
			SubSeq = 0;
		}
		else if (buyStatus == (int)BUY_STATUS.CANCEL) {
			ChangeScreen("back_to_dcshop_select");
		}
		else if (buyStatus == (int)BUY_STATUS.ERROR) {
			ErrorID = (int)ERROR_ID.NETWORK_ERROR;
			ChangeScreen("error");
		}
		
		ActiveConnect(false);
	}
	
	void UpdateServerCheck()
	{
		switch(SubSeq) {
		case 0:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
			SubSeq++;
			break;
		
		case 1:
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false) {
				
				registDelegete(true);
				
				SubSeq++;
			}
			break;
			
		case 2:
			InitServerCheck();
			break;
			
		case 3:
			WaitServerCheck();
			break;
		}
	}

	void InitDCShopSelect()
	{
		GameObject hScrollView = baseObject;
		GameObject parent = hScrollView.transform.Find("list_bg/scroll_offset/scrollview/Table").gameObject;

		table = parent.GetComponent<UITable>();

		setBaseItemList(table, 11);

		updateDCTitleInfo();

		SetWait(Seq, 30);
		SubSeq++;
	}
	
	void updateDCTitleInfo()
	{
		int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		MenuUtil.LabelText(baseObject, "title/friend_value/txt/friend_value", point.ToString());

		old_num = point;
	}

	void setBaseItemList(UITable parent, int offsetIndex)
	{
		ItemInfo item = null;
		int index = 0;

			if(products == null) {
				return;
			};
			
			List<Product> plist = new List<Product>();
			
			plist.AddRange(products.Where(x=>x.Group?.TypeCode == GROUP_TYPE.EVENT));
			plist.AddRange(products.Where(x=>x.Group?.TypeCode == GROUP_TYPE.PERIOD).OrderBy(x=>x.Price));
			plist.AddRange(products.Where(x=>x.Group == null || x.Group.TypeCode == GROUP_TYPE.NORMAL).OrderBy(x=>x.Price));

			foreach(var product in plist) {

				item = new ItemInfo();
				item.id = index;
				item.price = product.Price;
				item.num = product.Amount + product.Free;
				item.name = EvtaFen.ClientTranslate.UI_Text_TW.dream_drop; // ドリームドロップ

				item.product = product;

				item.view = createItem(parent.gameObject, item);

				items.Add(item); 

				index++;
			}

			UpdateItem();
	}
	
	UIViewDCItem createItem(GameObject parent, ItemInfo info)
	{
		GameObject objChild = NGUITools.AddChild(parent, viewDCItem.gameObject);
		
		var view = objChild.GetComponent<UIViewDCItem>();
		
		view.SetupItem(info.product);
		view.onClickPurchase.RemoveAllListeners();
		view.onClickPurchase.AddDynamicListener(OnClick_Purchase);
		
		return view;
	}

	void UpdateItem()
	{
		foreach (var item in items) {
			item.view.UpdateItem(ageLimit == (int)AGE_LIMIT_ID.UNDER ? LimitAmount : -1 );
		}

		if (table) {
			table.repositionNow = true;
		}
	}
	
	void UpdateDCShopSelect()
	{
		switch(SubSeq) {
		case 0:
			if(MenuUtil.GetBool(base.gameObject, null, "switch")) {
				InitDCShopSelect();
			}
			break;

		case 1:
			if(ageLimit==(int)AGE_LIMIT_ID.NONE){
				ChangeScreen("age_limit");
			} else {
				bBusy = false;
				if(MenuUtil.GetBool(base.gameObject, null, "switch")==false) {
					MenuUtil.SetBool(baseObject, null, "switch", false);
						SetWait(Seq, 20);
					SubSeq = 3; // 終了させる
				}
			}
			break;
			
		case 2:
			MenuUtil.SetBool(baseObject, null, "switch", false);
			SetWait(Seq, 10);
			SubSeq++;
			break;

		case 3:
			if (baseObject != null) {
				Destroy(baseObject);
				baseObject = null;
			}

			ChangeScreen("back_to_shop_select");
			break;
		}
	}

	void InitBuyPopup()
	{
		ItemInfo item = items[itemIndex];

		GameObject parent = base.gameObject;

		GameObject resource = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;

		GameObject obj = NGUITools.AddChild(parent, resource);
		
		MenuUtil.SetLayer(obj, resource.layer);
	
		MenuUtil.LabelText(obj, "pos/title_txt", messageData.Get("menu", "dc_buy"));

		string str = string.Format(messageData.Get("menu", "dc_buy_info"), item.name, item.num);		
		MenuUtil.LabelText(obj, "pos/txt", str);

		ButtonObject but;

		but = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.BUYPOPUP;
			but.callBack = selectCallback;
			but.enableBack();
		}
		
		but = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.BUYPOPUP + 1;
			but.callBack = selectCallback;
		}

		popupObject = obj;
				
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	bool isBuyPoint(long price)
	{
		return true;
	}

	void ChackBuyNextScene()
	{
		Destroy(popupObject);

		popupObject = null;

		if (bBuy) {
			var item = items[itemIndex];
			
			if(isBuyPoint(item.product.Price)) {
				ChangeScreen("buy");
			} else {
				ErrorID = (int)ERROR_ID.NO_POINT;
				ChangeScreen("error");
			}
		} else {
			ChangeScreen("back_to_dcshop_select");
		}
	}
	
	void UpdateBuyPopup()
	{
		switch(SubSeq) {
		case 0:
			InitBuyPopup();
			break;
			
		case 1:
			break;
			
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
			
		case 3:
			ChackBuyNextScene();
			break;
		}
	}

	void InitBuy()
	{
		ItemInfo item = items[itemIndex];

		GameObject parent = base.gameObject;

		GameObject resource = Resources.Load("shop_popup_06") as GameObject;

		GameObject obj = NGUITools.AddChild(parent, resource);
		
		MenuUtil.SetLayer(obj, resource.layer);

		string str = string.Format(messageData.Get("menu", "dc_buy_end"), item.name, item.num);	
				
		int point = SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;

		MenuUtil.LabelText(obj, "pos/explain/txt_01_value", str);
		MenuUtil.LabelText(obj, "pos/explain/txt_03_value", old_num.ToString());
		MenuUtil.LabelText(obj, "pos/explain/txt_04_value", point.ToString());

		var but = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.BUY;
			but.callBack = selectCallback;
			but.enableBack();
		}

		popupObject = obj;

		updateDCTitleInfo();

		UpdateItem();
				
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	void UpdateServerClient()
	{
		var item = items[itemIndex];

		buyStatus = (int)BUY_STATUS.NONE;

		GallerexBridge.Instance.startPurchase(item.product);
		
		purchasedProduct = item.product;
		
		RetryCount = c_RetryCountMax;
		
		oiabActivityTimeout = -1.0f;
		
		ActiveConnect(true);
		SubSeq++;
	}
	
	void WaitServerClient()
	{
		if(0.0f < oiabActivityTimeout)
		{
			oiabActivityTimeout -= Time.deltaTime;
			if(oiabActivityTimeout<0.0f)
			{
				buyStatus = (int)BUY_STATUS.CANCEL;
			}
		}
		
		if(buyStatus == (int)BUY_STATUS.NONE) {
			return;
		}
		
		if(buyStatus == (int)BUY_STATUS.RETRY)
		{
			return;
		}
		
		if(buyStatus == (int)BUY_STATUS.COMPLTE) {
			// データセーブ（DreamDrops）
			SaveData.Save();

			SubSeq++;
		}
		else if(buyStatus == (int)BUY_STATUS.CANCEL) {
			ChangeScreen("back_to_dcshop_select");
		}
		else if(buyStatus == (int)BUY_STATUS.ERROR) {
			ErrorID = (int)ERROR_ID.NETWORK_ERROR;
			ChangeScreen("error");
		}
	
		ActiveConnect(false);
	}
	
	void OnApplicationFocus(bool isFocus)
	{
		oiabActivityTimeout = 5.0f;
	}
	
	void UpdateBuy()
	{
		// 購入処理
		
		switch(SubSeq) {
		case 0:
			UpdateServerClient();
			break;
			
		case 1:
			WaitServerClient();
			break;
			
		case 2:
			InitBuy();
			break;
			
		case 3:
			break;
			
		case 4:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
			
		case 5:
			Destroy(popupObject);

			popupObject = null;

			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}

	// 年齢制限ポップアップ
	
	void InitAgeLimitPopup()
	{
		GameObject parent = base.gameObject;

		GameObject resource = Resources.Load("age_check_popup") as GameObject;

		GameObject obj = NGUITools.AddChild(parent, resource);
		
		MenuUtil.SetLayer(obj, resource.layer);
	
		ButtonObject but;

		but = obj.transform.Find("pos/btn_under").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.AGE_LIMIT + 0;
			but.callBack = selectCallback;
			but.enableBack();
		}
		
		but = obj.transform.Find("pos/btn_over").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.AGE_LIMIT + 1;
			but.callBack = selectCallback;
		}

		popupObject = obj;
				
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}
	
	void UpdateAgeLimitPopup()
	{
		switch(SubSeq) {
		case 0:
			InitAgeLimitPopup();
			break;
			
		case 1:
			break;
			
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
			
		case 3:
			Destroy(popupObject);

			popupObject = null;

			UpdateItem();

			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}
	
	void InitErrorPopup()
	{
		GameObject parent = base.gameObject;

		GameObject resource = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;

		GameObject obj = NGUITools.AddChild(parent, resource);
		
		MenuUtil.SetLayer(obj, resource.layer);

		setErrorInfo(obj);

		ButtonObject but;
		
		but = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.ERROR;
			but.callBack = selectCallback;
		}

		popupObject = obj;
				
		MenuUtil.SetBool(popupObject, null, "switch", true);
		
		SubSeq++;
	}

	void setErrorInfo(GameObject parent)
	{
		switch(ErrorID) {
		case (int)ERROR_ID.NO_POINT:
			MenuUtil.LabelText(parent, "pos/title_txt", messageData.Get("menu", "dc_error_point"));
			MenuUtil.LabelText(parent, "pos/txt", messageData.Get("menu", "dc_error_point"));
			break;
			
		case (int)ERROR_ID.NETWORK_ERROR:
			MenuUtil.LabelText(parent, "pos/title_txt", messageData.Get("menu", "dc_error_net"));
			MenuUtil.LabelText(parent, "pos/txt", messageData.Get("menu", "dc_error_net_info"));
			break;
			
		case (int)ERROR_ID.LIMIT_OVER:
			MenuUtil.LabelText(parent, "pos/title_txt", messageData.Get("menu", "dc_error_over"));
			MenuUtil.LabelText(parent, "pos/txt", messageData.Get("menu", "dc_error_over_info"));
			break;
		}
	}
	
	void UpdateErrorPopup()
	{
		switch(SubSeq) {
		case 0:
			InitErrorPopup();
			break;
			
		case 1:
			break;
			
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
			
		case 3:
			Destroy(popupObject);

			popupObject = null;

			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}	
	
	
	void InitWebView()
	{
#if UNITY_EDITOR
		GameObject resource = Resources.Load("menu/menu_common/webview") as GameObject;
#else
		GameObject resource = Resources.Load("menu/menu_common/webview") as GameObject;
		
#endif
		GameObject obj = NGUITools.AddChild(baseObject, resource);
		
		MenuUtil.SetLayer(obj, resource.layer);
		
		ButtonObject but;
		
		but = obj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
		if (but != null) {
			but.callBackParam = (int)DCSHOP_SEQ.WEBVIEW;
			but.callBack = selectCallback;
			but.enableBack();
		}
		
		var webView = obj.GetComponentInChildren<WebViewController>();
		if (webView != null) {
			if (WebID==(int)WEB_ID.FUND_SETTLEMENT) {
				webView.LoadUrl(SCAPI_Config.Data.GAME_CONFIG.webview_url_settlement_law);
			} else {
				webView.LoadUrl(SCAPI_Config.Data.GAME_CONFIG.webview_url_commercial_law);
			}
		}
		
		MenuUtil.SetBool(obj, null, "switch", true);

		webObject = obj;
		
		SubSeq++;
	}
	
	void UpdateWebView()
	{
		switch(SubSeq) {
		case 0:
			InitWebView();
			break;
			
		case 1:
			break;
			
		case 2:
			var webView = webObject.GetComponentInChildren<WebViewController>();
			if(webView != null){
				webView.SetVisibility(false);
			}
			MenuUtil.SetBool(webObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
			
		case 3:
			if( webObject != null ) {
				Destroy(webObject);
			}
			webObject = null;
			
			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}
	
	
	public void OnClick_Purchase(Product product)
	{
		bool bBuyCheck = false;
		
		switch ((AGE_LIMIT_ID)ageLimit)
		{
		case AGE_LIMIT_ID.OVER:
			bBuyCheck = true;
			break;
		case AGE_LIMIT_ID.UNDER:
			var monthlyPurchase = Bank.ReadMonthlyPurchase();
			bBuyCheck = LimitAmount >= product.Price + monthlyPurchase;
			if (!bBuyCheck) {
				ErrorID = (int)ERROR_ID.LIMIT_OVER; // 上限を超えている時
				ChangeScreen("error");
				return;
			}
			break;
		}
		if (bBuyCheck)
		{
			itemIndex = items.FindIndex(x=>x.product == product);
			ChangeScreen("buy_popup");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
		}
	}

	void selectCallback(
		int idx,
		int param
		)
	{
		if (Seq == (int)DCSHOP_SEQ.WAITE) {
			return;
		}
		
		if (param == (int)DCSHOP_SEQ.ERROR) {
			if (SubSeq == 1) {
				SubSeq++;
			}
		}
		else if (param == (int)DCSHOP_SEQ.REMOVE) {
		}
		else if (param >= 1 && param < (int)DCSHOP_SEQ.BUYPOPUP) { // 1以上10000未満
			if (Seq != (int)DCSHOP_SEQ.SELECT) {
				return;
			}

			if (param == 1 && SubSeq==1) {
				SubSeq++;	
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == 2 && SubSeq==1) { // 資金決済法
				if (SCAPI_Config.Data.GAME_CONFIG.webview_url_settlement_law != null) {
					WebID = (int)WEB_ID.FUND_SETTLEMENT;
					ChangeScreen("webview");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				}
			}
			else if (param == 3 && SubSeq==1) { // 特定商取引法
				if (SCAPI_Config.Data.GAME_CONFIG.webview_url_commercial_law != null) {
					WebID = (int)WEB_ID.TRADE_LAW;
					ChangeScreen("webview");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				}
			}
		}
		else if (param >= (int)DCSHOP_SEQ.BUYPOPUP && param < (int)DCSHOP_SEQ.BUY) { // 10000以上10010未満
			bBuy = param == (int)DCSHOP_SEQ.BUYPOPUP + 1 ? true : false;
			if (bBuy) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			} else {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			
			SubSeq++;
		}
		else if (param >= (int)DCSHOP_SEQ.BUY && param < (int)DCSHOP_SEQ.AGE_LIMIT) { // 10010以上10020未満
			
			if (SubSeq == 3) {
				
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				SubSeq++;
			}
		}
		else if(param >= (int)DCSHOP_SEQ.AGE_LIMIT && param < (int)DCSHOP_SEQ.WEBVIEW)
		{
			if(SubSeq == 1) {
				if(param == (int)DCSHOP_SEQ.AGE_LIMIT + 0) {
					ageLimit = (int)AGE_LIMIT_ID.UNDER;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				} else if(param == (int)DCSHOP_SEQ.AGE_LIMIT + 1) {
					ageLimit = (int)AGE_LIMIT_ID.OVER;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				}
				SubSeq++;
			}
		}
		else if (param >= (int)DCSHOP_SEQ.WEBVIEW && param < (int)DCSHOP_SEQ.END) {
			if(SubSeq == 1) {
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
		}
	}
	
	private
	void CheckBuyLimitAmountAll()
	{
		if (ageLimit == (int)AGE_LIMIT_ID.UNDER) {
			var monthlyPurchase = Bank.ReadMonthlyPurchase();
			foreach (var item in items) {
				MenuUtil.Active(item.view.gameObject, "cover", LimitAmount < item.product.Price + monthlyPurchase ? true : false);
			}
		}
	}

	void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)DCSHOP_SEQ.WAITE;
	}

	void ChangeScreen(string tag)
	{
		if (Seq == (int)DCSHOP_SEQ.WAITE) {
			return;
		}

		if (tag == "back_to_shop_select") {
			if (callBack != null) {
				// コールバックで処理を移譲(親での処理用)

				callBack(0, callBackParam);

				Seq = (int)DCSHOP_SEQ.SELECT;
				SubSeq = 0;
			}
			else {
				// 親がいないとき(自前での処理用)

				bBusy = false;

				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT, false, 20, null);

				Seq = (int)DCSHOP_SEQ.END;
				SubSeq = 0;
			}
		}

		else if (tag == "buy_popup") {
			Seq = (int)DCSHOP_SEQ.BUYPOPUP;
			SubSeq = 0;
		}

		else if (tag == "buy") {
			Seq = (int)DCSHOP_SEQ.BUY;
			SubSeq = 0;
		}

		else if (tag == "error") {
			Seq = (int)DCSHOP_SEQ.ERROR;
			SubSeq = 0;
		}

		else if (tag == "back_to_dcshop_select") {
			Seq = (int)DCSHOP_SEQ.SELECT;
			SubSeq = 1;
		}
		
		else if (tag == "age_limit") {
			Seq = (int)DCSHOP_SEQ.AGE_LIMIT;
			SubSeq = 0;
		}
		else if (tag == "webview") {
			Seq = (int)DCSHOP_SEQ.WEBVIEW;
			SubSeq = 0;
		}
		
	}

	bool isScreen(string tag)
	{
		int id = 0;

		if (tag == "shop_select") {
			id = 39;
		}

		return Menu.MenuSubRoot.IsMenuTask(id);
	}

	void ActiveConnect(bool flag)
	{
		if (flag == true) {
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}
		else {
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}

	public
	bool IsBusy()
	{
		return bBusy;
	}
}
