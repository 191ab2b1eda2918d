/*
 * Drives the main menu frame: the component registers itself as Menu.Instance, forwards header and
 * footer calls to its HeaderRoot and FooterRoot, and switches sub screens through the shared
 * MenuSubRoot. Its Update polls the MenuPopup to keep bPopupProfile current, performs the deferred
 * save requested by ResetNewFlag, and counts down the timed scene-wide button lock set by
 * WaitButtonLock. It also saves when the app sleeps and requests an AP refresh on resume once
 * enough server time has passed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>メニュー(ヘッダーとフッター含む)
/// </summary>
public class Menu : MonoBehaviour
{
	/// <summary>
	/// Top-level screens handled by ChangeMenu; each maps to one sub menu and one footer tab.
	/// </summary>
	public enum MENU_ID
	{
		HOME = 0,
		QUEST,
		DIVER,
		GACHA,
		FRIEND,
		FRIEND_INVITE,
		SHOP,
		MENU,
	}
	/// <summary>
	/// ChangeMenu resets this to Normal on every call.
	/// </summary>
	public enum SceneTransition
	{
		Normal = 0,
		DiveFormation,
		TeamFormation,
		NON,
	}
	
	//-------------------------------------------

	public static Menu Instance = null;

	/// <summary>
	/// Static and shared by all Menu instances; set from the menu_sub_root object each time a Menu
	/// wakes.
	/// </summary>
	public static MenuSubRoot MenuSubRoot;

	private int Seq;

	/// <summary>
	/// Overwritten from MPopup.Update each frame and set by OpenPlayerInfoPopup; while it is true,
	/// a second player info popup is not opened.
	/// </summary>
	private bool bPopupProfile;
	private MenuPopup MPopup;

	/// <summary>ユーザー情報ポップアップ
	/// </summary>
	public GameObject map_user_info;
	/// <summary>
	/// Created on first use by OpenPlayerUserInfoPopup from the map_user_info prefab and reused
	/// afterwards.
	/// </summary>
	public GameObject map_user_window;

	//-------------------------------------------

	private UIPanel m_MyPanel;
	public UIPanel MyPanel
	{
		get
		{
			return m_MyPanel;
		}
	}

	//-------------------------------------------

	[SerializeField] private HeaderRoot m_HeaderRoot;
	[SerializeField] private FooterRoot m_FooterRoot;
	public void ActiveFooter( bool flag )
	{
		m_FooterRoot.ActiveTab( flag );
	}
	public void ActiveFooterTab( FooterRoot.TAB_ID tabID )
	{
		m_FooterRoot.ActiveMenuTabButton( tabID );
	}
	public void ActiveHeader( bool flag )
	{
		m_HeaderRoot.ActiveParts( flag );
	}

	/// <summary>
	/// Write-only; each value goes to both the header and the footer.
	/// </summary>
	public bool IsLock
	{
		set
		{
			m_HeaderRoot.IsLock = value;
			m_FooterRoot.IsLock = value;
		}
	}
	
	public FooterRoot.TAB_ID currentTab
	{
		get
		{
			return m_FooterRoot.m_RootTabID;
		}
	}
	
	[HideInInspector][SerializeField] public bool bDiversViewSellMode = false;
	[HideInInspector][SerializeField] public bool bShopDCMode = false;
	/// <summary>
	/// Requested by ResetNewFlag, handled on the next Update, then cleared.
	/// </summary>
	[HideInInspector][SerializeField] public bool bNewFlagReset = false;

	public SceneTransition m_SceneTransition = SceneTransition.Normal;

	// バッジ
	public Dictionary<string, GameObject> badges = new Dictionary<string, GameObject>();

	//-------------------------------------------
	
	// 画面全体のロック制御
	private int buttonLockCount = -1;
	
	/// <summary>
	/// Assigns the static Instance and MenuSubRoot, so the last Menu to wake replaces earlier ones;
	/// menu_sub_root must exist and be active, since GameObject.Find skips inactive objects.
	/// </summary>
	void Awake()
	{
		Instance = gameObject.GetComponent<Menu>();

		MenuSubRoot = GameObject.Find( "menu_sub_root" ).GetComponent<MenuSubRoot>();
	
		m_MyPanel = gameObject.GetComponent<UIPanel>();
		MPopup = new MenuPopup();
		
		bDiversViewSellMode = false;
		bShopDCMode = false;
		bNewFlagReset = false;
		
		IsLock = false;

		// Only the prefab is loaded here; the window itself stays null until it is first opened.
		map_user_info = Resources.Load("popup_user_info") as GameObject;
		map_user_window = null;

		// Both checks guard the call, since either the GameSystem singleton or its m_lobi may be
		// null.
		if( SingletonMonoBehaviour<GameSystem>.Instance != null
		&& SingletonMonoBehaviour<GameSystem>.Instance.m_lobi != null ){
			SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.RecordStop();
		}
	}
	
	// Use this for initialization
	void Start()
	{
		ActiveFooter(true);
		ActiveHeader(true);
	}
	
	// Update is called once per frame
	void Update()
	{
		if( MPopup != null )
		{
			// The value returned by MPopup.Update replaces bPopupProfile every frame, including
			// the true set in OpenPlayerInfoPopup.
			bPopupProfile = MPopup.Update();
		}
		
		//エンター押し忘れ防止処置
		if ( bNewFlagReset )
		{
			// Saves only when UpdateDisableNewFlag reports a change; the flag is cleared either
			// way, so one request triggers at most one save.
			if ( SaveData.UpdateDisableNewFlag() )
			{
				SaveData.Save();
			}
			
			bNewFlagReset = false;
		}

		//	ボタン処理整理：WaitButtonLock関数使用
		if ( buttonLockCount >= 0 )
		{
			if( (--buttonLockCount) == 0 )
			{
				ButtonObject.ButtonLockScene = false;
			}
		}
	}

	// スリープ呼出し:true/復帰呼出し:false
	void OnApplicationPause( bool pauseStatus )
	{
		// On resume, ServerTime replaces playTimeNow, and AP_UPDATE is requested when the gap
		// since ap_recovery_at is at least 60 * 1000: a gap of 59999 sends nothing, while 60000
		// sends the request. On sleep, the save data is written.
		if( pauseStatus == false ){
			// 復帰
			SaveData.GameData tmp = SaveData.Data;
			tmp.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			double diff = tmp.playTimeNow - tmp.ap_recovery_at;
			if( diff >= (60 * 1000) ){
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.AP_UPDATE );
			}
		}else{
			// スリープ
			SaveData.Save();
		}
	}


	/// <summary>
	/// Does nothing when the lock already equals block, so a repeated call does not restart an
	/// earlier countdown; autoCount -1 means no automatic release.
	/// </summary>
	public void WaitButtonLock( bool block, int autoCount = -1 )
	{
		if ( ButtonObject.ButtonLockScene != block )
		{
			ButtonObject.ButtonLockScene = block;
			buttonLockCount = autoCount;
		}
	}

	public void DisableFooter( bool enable )
	{
		m_FooterRoot.DisableTab( enable );
	}

	/// <summary>
	/// HOME and QUEST show the header and the other screens hide it; FRIEND_INVITE shares the
	/// friend footer tab.
	/// </summary>
	public void ChangeMenu(MENU_ID id)
	{
		string openButtonName = string.Empty;
		
		m_SceneTransition = SceneTransition.Normal;
		
		switch (id)
		{
			case MENU_ID.HOME:
				openButtonName = "home";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false, 20);
				ActiveHeader(true);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
				break;

			case MENU_ID.QUEST:
				openButtonName = "map";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.MAP_SELECT, false, 20);
				ActiveHeader(true);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
				break;

			case MENU_ID.DIVER:
				openButtonName = "party";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				break;

			case MENU_ID.GACHA:
				openButtonName = "gacha";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.GACHA_ROOT, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);
				break;

			case MENU_ID.FRIEND:
				openButtonName = "friend";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.FRIEND_LIST, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
				break;

			case MENU_ID.FRIEND_INVITE:
				openButtonName = "friend_invite";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.FRIEND_INVITE, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
				break;

			case MENU_ID.SHOP:
				openButtonName = "shop";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
				break;

			case MENU_ID.MENU:
				openButtonName = "menu";
				MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
				ActiveHeader(false);
				ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
				break;
		}
		
		// The placement name is "open_" plus the button name, e.g. "open_gacha"; an id outside the
		// enum leaves the name empty and gives "open_".
		SCAPI_PreloadPlacement.ShowPlacement( "open_" + openButtonName );
	}

	// ユーザー情報表示(シーンの上)
	public void OpenPlayerUserInfoPopup(){
		// 生成
		if (null == map_user_window)
		{
			map_user_window = NGUITools.AddChild(gameObject, map_user_info);
			MenuUtil.SetLayer(map_user_window, map_user_info.layer);
		}
		// 送信
		map_user_window.SendMessage("initUserProfile", SaveData.Data.USER_ID );
	}

	// 操作ユーザー情報表示(ポップアップ)
	public void OpenPlayerInfoPopup()
	{
		if(bPopupProfile){
			return;
		}
		
		// Adds the popup under this object; the lookup below depends on it appearing as the child
		// player_info_root(Clone).
		MPopup.CreatePopup( gameObject, 7, true );
		
		GameObject go = gameObject.transform.Find("player_info_root(Clone)").gameObject;
		
		ButtonObject btn = go.transform.Find("window/btn_ok").GetComponent<ButtonObject>();
		if( btn != null ){
			btn.callBack = delegate (int x, int y) {
				ClosePlayerInfoPopup();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
			btn.enableBack();
		}

		SaveData.GameData data = SaveData.Data;

		MenuUtil.LabelText( go, "window/rank/rank_value", data.playerRank.ToString() );
		// Shown as a suffix, e.g. a max rank of 100 gives "/100" next to the current rank.
		MenuUtil.LabelText( go, "window/rank/max_rank_value", "/" + SaveData.Data.playerRankMax.ToString() );
		MenuUtil.LabelText( go, "window/rank/next_value", data.rankupRemainExp.ToString() );

		// The gem total is the sum of both point kinds, e.g. 10 gift points plus 5 bought points
		// shows 15.
		int gem = data.GiftPoint + data.BuyPoint;
		MenuUtil.LabelText( go, "window/jem/value", gem.ToString() );
		
		int gold = data.Money;
		MenuUtil.LabelText( go, "window/gold/value", gold.ToString() );
		
		int point = data.GachaPoint;
		MenuUtil.LabelText( go, "window/point/value", point.ToString() );
		
		int cnt = data.diverList.Count - 1;	// 0番に「ソロプレイ用の枠」を登録しているので1つ減算
		int max = data.CardMax;
		MenuUtil.LabelText( go, "window/diver/value", string.Format("{0}/{1}", cnt, max ) );
		
		int gcnt = SaveData.Data.goddessList.Count;
		MenuUtil.LabelText( go, "window/goddess/value", gcnt.ToString() );
		
		int star = SaveData.Data.TotalStars;
		MenuUtil.LabelText( go, "window/crown/value", star.ToString() + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ko_unit") );
		
		// Set after the labels are filled, so the guard at the top blocks reopening until
		// MPopup.Update returns false.
		bPopupProfile = true;
	}
	private void ClosePlayerInfoPopup()
	{
		// Does nothing when no popup is marked open.
		if(bPopupProfile){
			MPopup.ClosePopup();
		}
	}

	public void ActiveConnect( bool flag )
	{
		if( flag ){
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}else{
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}
	
	//---------------------------------------------------------------------------

	public GameObject CreateBadge( GameObject parent, int num )
	{
		// Values above 99 show as 99, e.g. 150 shows "99"; zero or a negative value hides the
		// badge; a null parent returns null and creates nothing.
		if( parent != null )
		{
			GameObject go = NGUITools.AddChild( parent, Resources.Load("menu/menu_badge/badge_root") as GameObject );
			num = (num > 99) ? 99 : num;
			MenuUtil.LabelText( go, "pos/value", num.ToString() );
			MenuUtil.Active( go, null, (num > 0) ? true : false );
			return go;
		}
		else return null;
	}
	
	public GameObject CreateExclamation( GameObject parent )
	{
		if( parent != null )
		{
			GameObject go = NGUITools.AddChild( parent, Resources.Load("menu/menu_badge/badge_exclamation_root") as GameObject );
			go.SetActive(true);
			return go;
		}
		else return null;
	}
	
	public void SetFooterTabBadgeValue( FooterRoot.TAB_ID tabID, int num )
	{
		m_FooterRoot.SetBadgeValue( tabID, num );
	}
	
	public void ActiveFooterTabExclamationBage( FooterRoot.TAB_ID tabID, bool flag )
	{
		m_FooterRoot.ActiveExclamation( tabID, flag );
	}
	
	/// <summary>
	/// Only sets a flag; the save happens in the next Update, so several calls in one frame cost at
	/// most one save.
	/// </summary>
	public void ResetNewFlag()
	{
		bNewFlagReset = true;
	}

	public bool IsPopupActive()
	{
		return MPopup.IsActive();
	}

	/// <summary>
	/// False when the window was never created or has no PopUserInfo; otherwise the result of
	/// OpenToClose decides.
	/// </summary>
	public bool IsUserInfoOpen()
	{
		if (null == map_user_window)
		{
			return false;
		}
		PopUserInfo p_user_info = map_user_window.GetComponent<PopUserInfo>();
		if (null == p_user_info)
		{
			return false;
		}
		if (true == p_user_info.OpenToClose())
		{
			return true;
		}
		return false;
	}
}
