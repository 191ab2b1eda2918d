/*
 * Switches between sub-menu screens under the "menu_sub_root" object and owns the popups opened
 * over them. ChangeMenu, or CloseActiveMenu, retires the current tab at once through outMenu,
 * which plays its closing animation and moves its GameObjects from MenuList into deleteList. It
 * then arms a frame-counted state machine in Update. That state machine destroys the queued
 * objects, waits while the server client is busy, builds the new tab through inMenu and
 * LoadMenuStart, waits again, and fires OnMoveEnd. Many tabs are children of a root tab that is
 * loaded without animation and kept while moving inside its group. Popups share the static
 * MenuPopup, and bPopupActive keeps a second one from opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuSubRoot : MonoBehaviour
{
	/// <summary>
	/// Resources path of the item-resources strip that Start instantiates under this object.
	/// </summary>
	private const string strItemResources = "item_resources";
	/// <summary>
	/// Tab number of the screen now shown. inMenu writes it after loading, and ChangeMenu uses it
	/// as the outgoing tab.
	/// </summary>
	public int Tab = 0;
	/// <summary>
	/// Destination of a pending move. It is -1 while idle, because Update's state 0 resets it every
	/// frame, and also after CloseActiveMenu.
	/// </summary>
	public int ChangeTab = -1;
	/// <summary>
	/// The tab that was current before the last inMenu call.
	/// </summary>
	public int BackTab = 0;
	public int MoveWait{ set{ moveWait = value; } get{ return moveWait; } }
	public GameObject MenuBG;
	public Menu MenuObj;
	public GameObject MenuSubObj;
	/// <summary>
	/// Live screen object per tab number. IsMenuTask tests only for the key, and outMenu does
	/// nothing for a tab that has no entry here.
	/// </summary>
	public Dictionary<int,GameObject> MenuList = new Dictionary<int,GameObject>();
	/// <summary>
	/// Objects already taken out of MenuList that are still alive so their closing animation can
	/// play. deleteTab destroys them once the move's wait has run out.
	/// </summary>
	public List<GameObject> deleteList = new List<GameObject>();	
	/// <summary>
	/// Static, so every instance shares it. Each Start replaces it with a new MenuPopup.
	/// </summary>
	public static MenuPopup MPopup = null;

	/// <summary>
	/// Frames left in the current move phase.
	/// </summary>
	private int moveWait = 0;
	/// <summary>
	/// Move state: 0 is idle, 1 waits before loading the new tab, and 2 waits after loading it.
	/// </summary>
	private int moveTab = 0;
	private bool bMove = false;
	/// <summary>
	/// Whether the background was last told to show. DispBG compares against it so each animator
	/// trigger fires only on a real change.
	/// </summary>
	private bool bBG = false;
	/// <summary>
	/// True while a popup opened here is up. Update refreshes it every frame from MPopup.Update,
	/// and the Open methods refuse while it is set.
	/// </summary>
	private bool bPopupActive = false;

	[System.NonSerialized]
	public int toBackTab = 41;

	/// <summary>
	/// Counts down once per non-empty deleteTab batch. When it reaches zero, unused assets are
	/// unloaded and the count restarts at CASH_COUNT_MAX, so that happens on every tenth batch.
	/// </summary>
	private int CashCount = 0;
	private const int CASH_COUNT_MAX = 10;

	#region UNITY_MESSAGE
	void Awake(){
		// Starts the asset-unload countdown at its full value.
		CashCount = CASH_COUNT_MAX;
	}
	/// <summary>
	/// Order matters here. The background must exist before inMenu runs, because inMenu calls
	/// DispBG, which triggers animations on MenuBG. toMenuScreen is read for the first tab and then
	/// reset to 0, so a later Start opens tab 0 unless something sets it again.
	/// </summary>
	void Start () 
	{
		prefabItemResources = Resources.Load (strItemResources) as GameObject;
		GameObject obj = NGUITools.AddChild (this.gameObject, prefabItemResources);
		// If instantiation fails, _itemResources stays null; showItemResources, hideItemResources
		// and ChangeMenu all test it before use.
		if (null != obj) {
			this._itemResources = obj.GetComponent<ItemResources> ();
		}

		bPopupActive = false;

		MenuObj = Menu.Instance;
		MPopup = new MenuPopup();
		GameObject parent = GameObject.Find("menu_sub_root");
		GameObject obj2;
		this.MenuSubObj = parent;
		this.MenuList.Clear();
		this.deleteList.Clear();
		this.isWebViewSpecial = false;
		obj2 = NGUITools.AddChild(parent, Resources.Load("menu/menu_bg") as GameObject);

		if(obj2 != null)
		{
			this.MenuBG = obj2;
			// On 5:8 layouts, stretches both background images to RootViewController.fw by fh.
			if (RootViewController.aspect5x8)
			{
				MenuUtil.WidgetSize(this.MenuBG, "bg_img", RootViewController.fw, RootViewController.fh);
				MenuUtil.WidgetSize(this.MenuBG, "bg_black", RootViewController.fw, RootViewController.fh);
			}
		}
		// Starting from false makes the first DispBG(true) fire "start", while a DispBG(false)
		// does nothing.
		this.bBG = false;
		this.inMenu(SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen, true);
		SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
		
		// Asks the server for an AP_UPDATE once the first screen has been requested.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
	}

	/// <summary>
	/// Drives a move armed by ChangeMenu. For example, with the default wait of 20, state 1 counts
	/// 20 frames and then destroys the queued objects. If the server client is busy it breaks out,
	/// and because moveWait stays at or below zero it retries every frame, where deleteTab only
	/// clears an empty list. Next it loads ChangeTab and sets 30 frames of state 2, after which the
	/// state resets and OnMoveEnd fires.
	/// </summary>
	void Update () {
		switch(this.moveTab)
		{
			case 0:
				this.ChangeTab = -1;
				this.bMove = false;
				break;
			case 1:
				if (--moveWait <= 0) {
					deleteTab ();
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
						break;
					}

					// For CloseActiveMenu's -1 no inMenu case matches, so nothing loads and Tab
					// becomes -1.
					this.inMenu (this.ChangeTab);
					this.moveWait = 30;
					this.moveTab++;
				}
				break;
			case 2:
				if (--moveWait <= 0) {
					this.moveWait = 0;
					this.moveTab = 0;
					this.bMove = false;
                    if (this.OnMoveEnd != null)
                    {
                        this.OnMoveEnd.Invoke();
                    }
				}
				break;
		}
		// The return value replaces bPopupActive, so a popup that closes itself becomes visible
		// here on the next frame.
		if (MPopup != null) {
			bPopupActive = MPopup.Update();
		}
	}
	#endregion
	/// <summary>
	/// Retires the current screen immediately and defers building the new one to Update. The
	/// parameters are kept and handed to IScreenTransition.SetParameters on every screen created
	/// later. Because an omitted argument stores null, each call overwrites what the previous call
	/// passed.
	/// </summary>
	public void ChangeMenu(int tabID, bool bBackMenu = false, int wait = 20, Dictionary<string, object> parameters = null)
	{
		// Enables the server client's connection popup.
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);

		if (bBackMenu && tabID == 41) {
			tabID = toBackTab;
		}

		// The item-resources strip is hidden on every change. Tab 5 shows it again through
		// showItemResources(-285).
		if ((bool)_itemResources) {
			_itemResources.Hide ();
		}

		// Tabs 5 and 4 need extra handling so that the tab 5 screen can be parked and reused
		// instead of rebuilt. Every other tab goes straight to outMenu.
		if (Tab == 5) {
			hideMaterialSelectMenu (Tab, tabID);
		} else if (Tab == 4) {
			checkMaterialSelectMenu (Tab, tabID);
		} else {
			outMenu (Tab, tabID);
		}
		ChangeTab = tabID;
		this.moveWait = wait;
		this.moveTab = 1;
		this.bMove = true;

		this.parameters = parameters;
	}
	/// <summary>
	/// Closes the current screen without opening another. The -1 target lies outside every child
	/// range that outMenu checks, so in most groups the root is queued as well. Tabs 61, 62, 65, 67
	/// and 68 skip that step for -1. The stored parameters are left unchanged.
	/// </summary>
	public void CloseActiveMenu()
	{
		outMenu(Tab, -1);
		ChangeTab = -1;
		this.moveWait = 20;
		this.moveTab = 1;
		this.bMove = true;
	}
	
	/// <summary>
	/// True while a popup is animating or a tab move has not finished. That lasts from ChangeMenu
	/// until Update's state 2 ends.
	/// </summary>
	public bool IsMoveMenu()
	{
		if (MPopup != null) {
			if(MPopup.bPopMove){
				return true;
			}
		}
		return this.bMove;
	}
	
	/// <summary>
	/// Fires "start" or "end" on the background only when the requested state differs from bBG, so
	/// repeated calls with the same flag are ignored.
	/// </summary>
	private void DispBG(bool flag)
	{
		if(this.bBG == flag)	return;
		if(flag)
			MenuUtil.SetTrigger(this.MenuBG, null, "start");
		else
			MenuUtil.SetTrigger(this.MenuBG, null, "end");
		this.bBG = flag;
		return;
	}
	
	/// <summary>
	/// Toggles the "bg_mat" child of the background.
	/// </summary>
	public void ActiveFillBG(bool value)
	{
		MenuUtil.Active(this.MenuBG, "bg_mat", value);
	}

	/// <summary>
	/// Used for tab 5. A screen that is already loaded is reused and only gets its "start" trigger
	/// again. That is how the material-select screen returns after hideMaterialSelectMenu parked it
	/// on a move to tab 4. Tabs with no prefab entry are ignored.
	/// </summary>
	public void showMenu(GameObject parent, int inTab, bool bAnimStart)
	{
		if (!MenuList.ContainsKey (inTab)) {
			SUB_MENU subMenu = (SUB_MENU)inTab;
			if (!dicPrefabNames.ContainsKey (subMenu)) {
				return;
			}
			string prefabName = dicPrefabNames [subMenu];
			GameObject prefab = Resources.Load (prefabName) as GameObject;
			GameObject obj = NGUITools.AddChild (parent, prefab);
			if (null != obj) {
				IScreenTransition bsc = (IScreenTransition)obj.GetComponent (typeof(IScreenTransition));
				if (bsc != null) {
					bsc.SetParameters (parameters);
				}
				this.MenuList.Add (inTab, obj);
			}
		}
		MenuUtil.SetTrigger(this.MenuList[inTab], null, "start");
	}

	/// <summary>
	/// On the first visit to tab 56, starts the "ranking" event, records it in save data and waits
	/// 0.5 s. It then sets header, footer and background and waits another 0.5 s before loading.
	/// inMenu has already set Tab to 56 while this is still running.
	/// </summary>
	private IEnumerator checkTutorial(GameObject parent, int tabID)
	{
		if(!SaveData.Data.isShownRankingTutorial){
			SingletonMonoBehaviour<EventManager>.Instance.Start("ranking", 1);
			SaveData.Data.isShownRankingTutorial = true;
			yield return new WaitForSeconds(0.5f);
		}

		MenuObj.ActiveHeader(false);
		MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
		DispBG(false);
		yield return new WaitForSeconds(0.5f);
		LoadMenuStart(parent, tabID);
		yield return null;
	}

	/// <summary>
	/// Loads the tab after a delay. Tab 42 uses it while the background is shown immediately.
	/// </summary>
	private IEnumerator WaitAndLoadMenu(float waitSeconds, GameObject parent, int tabID )
	{
		yield return new WaitForSeconds(waitSeconds);
		LoadMenuStart (parent, tabID);
	}

	public bool IsMenuTask(int tabID)
	{
		return this.MenuList.ContainsKey(tabID);
	}

	/// <summary>
	/// Returns true only when a new screen was created. It returns false for a tab missing from
	/// dicPrefabNames, for one already in MenuList, or when instantiation fails. An already-loaded
	/// tab gets no animation call at all. With bAnimStart false the screen opens with no animation;
	/// inMenu does this for group roots.
	/// </summary>
	private bool LoadMenuStart(GameObject parent, int inTab, bool bAnimStart = true)
	{
		SUB_MENU subMenu = (SUB_MENU)inTab;
		if (!dicPrefabNames.ContainsKey (subMenu)) {
			return false;
		}
		string prefabName = dicPrefabNames [subMenu];
         
		if(!this.MenuList.ContainsKey(inTab))
		{
			GameObject prefab = Resources.Load (prefabName) as GameObject;
			GameObject obj = NGUITools.AddChild(parent, prefab);
			if(obj != null)
			{
                // The goddess profile instance is given its prefab's layer through
                // MenuUtil.SetLayer.
                if (subMenu == SUB_MENU.GODDESS_PROFILE)
                {
                    MenuUtil.SetLayer(obj, prefab.layer);
                }

                // Screens that implement IScreenTransition receive the parameters from the last
                // ChangeMenu before their open animation starts.
                IScreenTransition bsc = (IScreenTransition)obj.GetComponent(typeof(IScreenTransition));
                if(bsc != null)
				{
					bsc.SetParameters(parameters);
				}

                this.MenuList.Add(inTab, obj);
				if(bAnimStart){

					// The listed screens open by setting animator bool "switch" to true, and
					// outMenu closes them by setting it false. The rest open with the "start"
					// trigger and close with "end".
					switch (subMenu)
					{
						case SUB_MENU.FRIEND_ROOT:
						case SUB_MENU.FRIEND_LIST:
						case SUB_MENU.FRIEND_NOTICE:
						case SUB_MENU.FRIEND_INVITE:
					    case SUB_MENU.FB_INVITE:
					    case SUB_MENU.FB_PREFER:
						case SUB_MENU.DC_SHOP_ROOT:
						case SUB_MENU.HOME_ROOT:
						case SUB_MENU.MENU_SELECT:
						case SUB_MENU.MENU_ITEMSVIEW:
						case SUB_MENU.MENU_GALLERY:
						case SUB_MENU.MENU_EVENT_GALLERY:
						case SUB_MENU.MENU_FACEBOOKVIEW:
						case SUB_MENU.MENU_CAMPAIGN:
						case SUB_MENU.MENU_USERNAMECHANGE:
						case SUB_MENU.MENU_INVITECODEINPUT:
						case SUB_MENU.MENU_DATATRANSFER:
						case SUB_MENU.MENU_OPTION:
						case SUB_MENU.MENU_SPECIAL_ROOT:
						case SUB_MENU.MENU_SPECIAL_SELECT:
						case SUB_MENU.MENU_SPECIAL_LEVEL:
						case SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
						case SUB_MENU.MENU_SPECIAL_PAST_RANKING:
						case SUB_MENU.MENU_SCORE_RANKING_ROOT:
						case SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
						case SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
						case SUB_MENU.MENU_SCORE_RANKING_HEADER:
						case SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
						case SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
						case SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD:
						case SUB_MENU.MENU_SCORE_RANKING_REWARD:
						case SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
						case SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
						case SUB_MENU.MENU_LOGIN_BONUS:
						case SUB_MENU.MENU_MISSION:
						case SUB_MENU.MENU_SPECIAL_TOP:
					    case SUB_MENU.MENU_SUBSTORY_ROOT:
					    case SUB_MENU.MENU_SUBSTORY_LEVEL:
						case SUB_MENU.MENU_POINT_RANKING:
						case SUB_MENU.MENU_POINT_REWARD:
						case SUB_MENU.MENU_CHALLENGE_LIST:
							MenuUtil.SetBool(this.MenuList[inTab], null, "switch", true);
							break;
						default:
							MenuUtil.SetTrigger(this.MenuList[inTab], null, "start");
							break;
					}
				}
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// Builds a tab and sets header, footer tab and background for it. In a tab group, the root is
	/// loaded without animation if it is missing, then the child is loaded. Some roots rewrite
	/// tabID to their first child (8 to 9, 23 to 24, 26 to 27, 30 to 31, 32 to 33), so Tab ends on
	/// the child. For example, inMenu(8) loads 8 quietly, then 9, and sets Tab to 9.
	/// </summary>
	private void inMenu(int tabID, bool bFirst = false)
	{
		GameObject parent = GameObject.Find("menu_sub_root");
		switch(tabID)
		{
			case 0:
				if(!SaveData.Data.bTutorialEnd)
					MenuObj.DisableFooter(false);
				MenuObj.ActiveHeader(true);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
				this.LoadMenuStart(parent, tabID);

				DispBG(false);
				break;

			case 1:
                MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(parent, tabID);	
				DispBG(true);
				break;

			case 2:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(parent, tabID, false);

				break;
			// The material-select screen goes through showMenu so a parked instance can be reused,
			// with the resources strip placed at y = -285.
			case 5:
				showItemResources(-285);
				showMenu(parent, tabID, true);
				break;
			// These tabs share root tab 2.
			case 3:
			case 4:
			case 6:
			case 7:
			case 69:
				if(!IsMenuTask(2))
				{
					LoadMenuStart(parent, 2, false);				
				}
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;

			case 8:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(parent, tabID, false);

				tabID = 9;
				LoadMenuStart(parent, tabID);

				DispBG(true);
				break;

			case 9:
			case 10:
			case 11:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				if(!IsMenuTask(8))
				{
					LoadMenuStart(parent, 8, false);
				}
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;
			
			case 12:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(parent, tabID, false);
				DispBG(true);
				break;
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
				if(!IsMenuTask(12))
				{
					LoadMenuStart(parent, 12, false);
				}
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;
			case 73:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;

			case 18:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);
				LoadMenuStart(parent, tabID, false);
				DispBG(false);
				break;
			case 19:
			case 20:
			case 21:
			case 22:
				if(!IsMenuTask(18))
				{
					LoadMenuStart(parent, 18, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			// Tab 23 changes neither the header nor the footer tab.
			case 23:
				LoadMenuStart(parent, tabID, false);
				tabID = 24;
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;
			case 24:
			case 25:
				if(!IsMenuTask(23))
				{
					LoadMenuStart(parent, 23, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			case 26:
				MenuObj.ActiveHeader(false);
				LoadMenuStart(parent, tabID, false);
				tabID = 27;
				LoadMenuStart(parent, tabID);
				break;


			case 27:
			case 28:
			case 29:
				if(!SaveData.Data.bTutorialEnd)
					MenuObj.DisableFooter(true);	//チュートリアル時はヘッダーとフッターを消す
				MenuObj.ActiveHeader(false);
				if(!IsMenuTask(26))
				{
					LoadMenuStart(parent, 26, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			case 30:
				MenuObj.ActiveHeader(false);
				LoadMenuStart(parent, tabID, false);
				tabID = 31;
				LoadMenuStart(parent, tabID);
				break;

			case 31:
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
				MenuObj.ActiveHeader(false);
				if(!IsMenuTask(30))
				{
					LoadMenuStart(parent, 30, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			// Unlike the other roots, the friend root is loaded with its open animation. It is in
			// the "switch" list, so it gets switch set to true.
			case 32:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
				LoadMenuStart(parent, tabID);
				tabID = 33;
				LoadMenuStart(parent, tabID);
				break;
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:
				MenuObj.ActiveHeader(false);
				if(!IsMenuTask(32))
				{
					LoadMenuStart(parent, 32);
				}
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;

			case 38:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
				LoadMenuStart(parent, tabID, false);
				DispBG(true);
				break;
			case 39:
			case 40:
				if(!IsMenuTask(38))
				{
					LoadMenuStart(parent, 38, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			case 41:
				MenuObj.ActiveHeader(true);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;

			case 42:
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
				// The background changes now, while the screen is created 0.5 s later by the
				// coroutine.
				base.StartCoroutine(this.WaitAndLoadMenu(0.5f, parent, tabID));
				DispBG(true);
				break;

			case 43:
			case 47:
				MenuObj.ActiveHeader(false);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;

			case 44:
			case 45:
			case 46:
			case 48:
			case 49:
			case 50:
			case 51:
			case 52:
			case 72:
				MenuObj.ActiveHeader(false);
				LoadMenuStart(parent, tabID);
				break;
			case 74:
				MenuObj.ActiveHeader(false);
				LoadMenuStart(parent, tabID);
				DispBG(true);
				break;
			// Root of tabs 54, 55, 70, 80, 85 and 86. The background is shown before the root is
			// loaded.
			case 53:
				MenuObj.ActiveHeader(true);
				MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);

				DispBG(true);
				LoadMenuStart(parent, tabID, false);
				break;

			case 54:
			case 55:
			case 70:
			case 80:
			case 85:
			case 86:
				if (!IsMenuTask (53)) {
					LoadMenuStart (parent, 53, false);
				}
				LoadMenuStart (parent, tabID);
				break;

			// Root of tabs 61 to 65, 67 and 68. It is loaded without animation, with the header
			// off.
			case 60:
				MenuObj.ActiveHeader(false);
				this.LoadMenuStart(parent, tabID, false);
				break;
			case 63:
			case 64:
				if(!IsMenuTask(60))
				{
					LoadMenuStart(parent, 60, false);
				}
				LoadMenuStart(parent, tabID);
				break;
			case 61:
			case 62:
			case 65:
			case 67:
			case 68:
				if(!IsMenuTask(60))
				{
					LoadMenuStart(parent, 60, false);
				}
				LoadMenuStart(parent, tabID);
				break;

			case 56:
			case 57:
			case 58:
			case 59:
			case 71:
				// Tab 56 goes through checkTutorial, which sets header, footer and background
				// itself after its waits.
				if(tabID == 56)
				{
					base.StartCoroutine( checkTutorial(parent,tabID));
				}
				else
				{
					MenuObj.ActiveHeader(false);
					MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
					DispBG(false);
					LoadMenuStart(parent, tabID);
				}
				break;
			// These tabs change neither header, footer nor background.
			case 87:
			case 88:
			case 89:
				LoadMenuStart(parent, tabID);
				break;
		}

		// Runs for every tabID, including unknown ones such as CloseActiveMenu's -1.
		this.BackTab = this.Tab;
		this.Tab = tabID;
	}

	/// <summary>
	/// Resources path for each sub-menu. LoadMenuStart and showMenu build only tabs listed here.
	/// Several tabs share "diver_select", and each still gets its own instance.
	/// </summary>
	private Dictionary<SUB_MENU, string> dicPrefabNames = new Dictionary<SUB_MENU, string>(){
		{SUB_MENU.MAP_SELECT, "menu/menu_map/StageSelectRoot"},
		{SUB_MENU.PARTY_SELECT, "menu_diver_root"},
		{SUB_MENU.POWERUP_ROOT, "menu_powerup_root"},
		{SUB_MENU.POWERUP_BASE_SELECT, "diver_select"},
		{SUB_MENU.POWERUP_CHECK, "powerup_check"},
		{SUB_MENU.POWERUP_MATERIAL_SELECT, "powerup_material_select"},
		{SUB_MENU.POWERUP_EVENT, "powerup_event"},
		{SUB_MENU.POWERUP_RESULT, "powerup_result"},
		{SUB_MENU.FORMATION_ROOT, "menu_formation_root"},
		{SUB_MENU.FORMATION_CHECK, "formation_party_check"},
		{SUB_MENU.FORMATION_LEADER_SELECT, "leader_select"},
		{SUB_MENU.FORMATION_DIVER_SELECT, "diver_select"},
		{SUB_MENU.EVOLVE_ROOT, "menu_evolve_root"},
		{SUB_MENU.EVOLVE_BASE_SELECT, "diver_select"},
		{SUB_MENU.EVOLVE_CHECK, "evolve_check"},
		{SUB_MENU.EVOLVE_DETAIL, "evolve_detail"},
		{SUB_MENU.EVOLVE_EVENT, "evolve_event"},
		{SUB_MENU.EVOLVE_RESULT, "evolve_result"},
		{SUB_MENU.GACHA_ROOT, "menu_gacha_root"},
		{SUB_MENU.GACHA_SELECT, "menu_gacha_select2"},
		{SUB_MENU.GACHA_STANDBY_ACTION, "gacha_standby_action"},
		{SUB_MENU.GACHA_IN_ROOT, "gacha_in_root"},
		{SUB_MENU.GACHA_RESULT_ROOT, "gacha_result_root"},
		{SUB_MENU.GODDESS_ROOT, "menu_goddess_root"},
		{SUB_MENU.GODDESS_SELECT, "megami_select"},
		{SUB_MENU.GODDESS_PROFILE, "megami_detail"},
		{SUB_MENU.BRIEFING_ROOT, "menu_briefing_root"},
		{SUB_MENU.BRIEFING_FRIEND_SELECT, "briefing_friend_select"},
		{SUB_MENU.BRIEFING_PARTY_CHECK, "briefing_party_check"},
		{SUB_MENU.BRIEFING_PARTY_SELECT, "diver_select"},
		{SUB_MENU.DIVERSVIEW_ROOT, "menu_diversview_root"},
		{SUB_MENU.DIVERSVIEW_VIEW, "diverlist"},
		{SUB_MENU.FRIEND_ROOT, "menu/menu_friend/friend_header"},
		{SUB_MENU.FRIEND_LIST, "menu/menu_friend/friend_window_list"},
		{SUB_MENU.FRIEND_NOTICE, "menu/menu_friend/friend_window_notice"},
		{SUB_MENU.FRIEND_INVITE, "menu/menu_friend/friend_window_invite"},
		{SUB_MENU.FB_INVITE, "menu/menu_friend/friend_window_list_fb_invite"},
		{SUB_MENU.FB_PREFER, "menu/menu_friend/friend_window_list_fb_prefer"},
		{SUB_MENU.SHOP_ROOT, "menu_shop_root"},
		{SUB_MENU.SHOP_SELECT, "menu_shop_select"},
		{SUB_MENU.DC_SHOP_ROOT, "menu_dc_shop_root"},
		{SUB_MENU.HOME_ROOT, "menu/menu_home/home_root"},
		{SUB_MENU.PRESENTBOX_ROOT, "menu/menu_presentbox/menu_presentbox"},
		{SUB_MENU.MENU_SELECT, "menu/menu_option/menu_option_select"},
		{SUB_MENU.MENU_ITEMSVIEW, "menu/menu_option/option_itemlist_select"},
		{SUB_MENU.MENU_GALLERY, "menu/menu_option/option_gallery"},
		{SUB_MENU.MENU_EVENT_GALLERY, "menu/menu_option/option_gallery_event"},
		{SUB_MENU.MENU_FACEBOOKVIEW, "menu/menu_option/option_facebook"},
		{SUB_MENU.MENU_CAMPAIGN, "menu/menu_option/option_campaign_select"},
		{SUB_MENU.MENU_USERNAMECHANGE, "menu/menu_option/option_username_change"},
		{SUB_MENU.MENU_INVITECODEINPUT, "menu/menu_option/option_invite_select"},
		{SUB_MENU.MENU_DATATRANSFER, "menu/menu_option/option_transfer"},
		{SUB_MENU.MENU_OPTION, "menu/menu_option/option_option"},
		{SUB_MENU.MENU_SPECIAL_ROOT, "menu/menu_special/menu_special_root"},
		{SUB_MENU.MENU_SPECIAL_SELECT, "menu/menu_special/special_root"},
		{SUB_MENU.MENU_SPECIAL_LEVEL, "menu/menu_special/special_level_root"},
		{SUB_MENU.MENU_SPECIAL_RANKING_ROOT, "menu/menu_special_ranking/ranking_root"},
		{SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, "menu/menu_special_ranking/ranking_detail"},
		{SUB_MENU.MENU_SPECIAL_RANKING_REWARD, "menu/menu_special_ranking/ranking_reward"},
		{SUB_MENU.MENU_SPECIAL_PAST_RANKING, "menu/menu_special_ranking/past_ranking"},
		{SUB_MENU.MENU_SCORE_RANKING_ROOT, "menu/menu_national/menu_score_ranking_root"},
		{SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT, "menu/menu_national/national_stage_select"},
		{SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD, "menu/menu_national/national_stage_select_pastranking"},
		{SUB_MENU.MENU_SCORE_RANKING_HEADER, "menu/menu_national/national_header"},
		{SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD, "menu/menu_national/national_header_pastranking"},
		{SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST, "menu/menu_national/national_window"},
		{SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD, "menu/menu_national/national_window_pastranking"},
		{SUB_MENU.MENU_SCORE_RANKING_REWARD, "menu/menu_national/national_reward"},
		{SUB_MENU.POWERUP_CHECK_PARAM, "powerup_check_param"},
		{SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION, "menu/menu_special/special_level_recollection_root"},
		{SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION, "menu/menu_special_ranking/ranking_recollection"},
		{SUB_MENU.MENU_LOGIN_BONUS, "menu/menu_option/menu_login_bonus"},
		{SUB_MENU.EXCHANGE_CARDS_SELECT, "menu_exchange_items"},
		{SUB_MENU.MENU_MISSION, "menu_mission"},
		{SUB_MENU.MENU_SPECIAL_TOP, "menu/menu_special/menu_special_top"},
		{SUB_MENU.MENU_SUBSTORY_ROOT, "menu/menu_special/substory/substory_root"},
		{SUB_MENU.MENU_SUBSTORY_LEVEL, "menu/menu_special/substory/substory_level_root"},
		{SUB_MENU.MENU_POINT_RANKING, "ranking_base"},
		{SUB_MENU.MENU_POINT_REWARD, "reward_base"},
		{SUB_MENU.MENU_CHALLENGE_LIST, "menu/menu_special/special_challenge_root"},
	};

	/// <summary>
	/// Tabs for which root 53 survives when its group is left.
	/// </summary>
	private bool IsSpecialMenuRoot(int inTab)
	{
		switch((SUB_MENU)inTab)
		{
			case SUB_MENU.MENU_SPECIAL_ROOT:
			case SUB_MENU.MENU_SPECIAL_SELECT:
			case SUB_MENU.MENU_SPECIAL_LEVEL:
		    case SUB_MENU.MENU_SUBSTORY_ROOT:
		    case SUB_MENU.MENU_SUBSTORY_LEVEL:
			case SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
			case SUB_MENU.MENU_SPECIAL_TOP:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Destroys the queued screens and empties the list. Only a non-empty batch counts toward the
	/// unload. Starting from 10, the tenth such batch calls Resources.UnloadUnusedAssets and resets
	/// the count.
	/// </summary>
	private void deleteTab()
	{
		if (deleteList.Count > 0) {
			for (int i = 0; i < deleteList.Count; i++) {
				GameObject.Destroy (deleteList [i]);
			}
			if (--CashCount <= 0) {
				Resources.UnloadUnusedAssets ();
				CashCount = CASH_COUNT_MAX;
			}
		}
		deleteList.Clear();
	}

	/// <summary>
	/// Leaving tab 5 for tab 4 only plays "end" and keeps the screen in MenuList, so showMenu can
	/// bring it back. Any other destination takes the normal outMenu path, which removes tab 5 and,
	/// outside tabs 2 to 7 and 69, also root 2.
	/// </summary>
	private void hideMaterialSelectMenu(int outTab, int inTab)
	{
		if (inTab != 4) {
			outMenu (outTab, inTab);
		} else {
			MenuUtil.SetTrigger (this.MenuList [outTab], null, "end");
		}
	}

	/// <summary>
	/// Leaving tab 4 discards a parked tab 5 screen unless the move goes to tab 5, then continues
	/// through outMenu.
	/// </summary>
	private void checkMaterialSelectMenu(int outTab, int inTab)
	{
		int materialTab = 5;
		if (inTab != materialTab && MenuList.ContainsKey (materialTab)) {
			deleteList.Add (this.MenuList [materialTab]);
			MenuList.Remove (materialTab);
		}

		outMenu (outTab, inTab);
	}

	/// <summary>
	/// Does nothing if outTab is not loaded. Child screens play their close animation, either "end"
	/// or switch set to false, and are queued. Their root is queued too when inTab falls outside
	/// the group's range. Roots 2, 12, 18, 38 and 60 are also queued when left directly for a tab
	/// outside their group.
	/// </summary>
	private void outMenu(int outTab, int inTab)
	{
		if(!this.MenuList.ContainsKey(outTab))	return;

		switch(outTab)
		{
			case 0:
			case 1:	
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
			case 2:
				// Root 2 is left in place when the move stays in tabs 2 to 7 or goes to 69.
				if(inTab < 2 || inTab > 7)
				{
					if(inTab != 69)
					{
						deleteList.Add(this.MenuList[outTab]);
						this.MenuList.Remove(outTab);
					}
				}
				break;

			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 69:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				//レンズEXP獲得演出の開始フラグ
				if (outTab == 3) {
					Menu.Instance.ResetNewFlag ();
				}

				if(inTab < 2 || inTab > 7)
				{					
					if(inTab != 69)
					{
						// Before root 2 is queued, any parked material-select screen goes with it,
						// and MenuPowerUpRoot.BaseDiverIndex is cleared to -1.
						CheckMaterialSelect();

						deleteList.Add(this.MenuList[2]);
						this.MenuList.Remove(2);

						MenuPowerUpRoot.BaseDiverIndex = -1;
					}
				}
				break;

			case 8:
			case 9:
			case 10:
			case 11:

				if(outTab == 9)
				{	//隊長/道連れ選択画面削除
					// Before tab 9 closes, root 8's MenuFormationRoot has EndStart called.
					GameObject gobj = this.MenuList[8];
					if( gobj != null)
					{
						MenuFormationRoot dst = gobj.GetComponent<MenuFormationRoot>();
						dst.EndStart();
					}
				}

				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				//レンズEXP獲得演出の開始フラグ
				if (outTab == 11) {
					Menu.Instance.ResetNewFlag ();
				}

				if(inTab < 8 || inTab > 11)
				{	
					// Leaving the formation group requests a full party update and saves before
					// root 8 is queued.
					SaveData.RequestPartyAllUpdate();
                    SaveData.Save();

					deleteList.Add(this.MenuList[8]);
					this.MenuList.Remove(8);
				}
				break;
			case 73:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
			case 12:
				if(inTab < 12 || inTab > 17)
				{
					deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				//レンズEXP獲得演出の開始フラグ
				if (outTab == 14) {
					Menu.Instance.ResetNewFlag ();
				}

				if(inTab < 12 || inTab > 17)
				{

					deleteList.Add(this.MenuList[12]);
					this.MenuList.Remove(12);

					MenuEvolveRoot.BaseDiverIndex = -1;
				}
				break;
			case 18:
				if(inTab < 18 || inTab > 22)
				{
					deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			case 19:
			case 20:
			case 21:
			case 22:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				if(inTab < 18 || inTab > 22)
				{
					GameObject obj = this.MenuList[18];
					// The gacha root is sent "hideView" before it is queued.
					obj.SendMessage("hideView");

					deleteList.Add(obj);
					this.MenuList.Remove(18);
				}
				break;

			case 23:
			case 24:
			case 25:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				if(inTab < 23 || inTab > 25)
				{
					deleteList.Add(this.MenuList[23]);
					this.MenuList.Remove(23);
				}
				break;

			case 26:
			case 27:
			case 28:
			case 29:
				if(outTab == 28)
				{
					// Before tab 28 closes, root 26's DiverSelect has EndStart called.
					GameObject gobj = this.MenuList[26];
					if( gobj != null)
					{
						DiverSelect dst = gobj.GetComponent<DiverSelect>();
						dst.EndStart();
					}
				}
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				//レンズEXP獲得演出の開始フラグ
				if (outTab == 29) {
					Menu.Instance.ResetNewFlag ();
				}

				if(inTab < 26 || inTab > 29)
				{					
					deleteList.Add(this.MenuList[26]);
					this.MenuList.Remove(26);
					// Leaving this group also requests a party update and saves, after root 26 has
					// been queued.
					SaveData.RequestPartyAllUpdate();
					SaveData.Save();
				}
				break;

			case 30:
			case 31:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				//レンズEXP獲得演出の開始フラグ
				if (outTab == 31) {
					Menu.Instance.ResetNewFlag ();
				}
				if(inTab < 30 || inTab > 31)
				{
					deleteList.Add(this.MenuList[30]);
					this.MenuList.Remove(30);
				}
				break;

			case 32:
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:
				
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);

				if(inTab < 32 || inTab > 37)
				{
					// When the friend group is left, root 32 also has switch set to false before
					// it is queued.
					MenuUtil.SetBool(this.MenuList[32], null, "switch", false);
					deleteList.Add(this.MenuList[32]);
					this.MenuList.Remove(32);
				}
				break;

			case 38:
				if(inTab < 38 || inTab > 40)
				{
					deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			case 39:
			case 40:
				if(outTab == 40)
				{
					MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				}
				else
				{
					MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				}
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// The <= test means a move from 39 or 40 back to 38 also queues the old root 38,
				// so inMenu(38) builds a new instance.
				if(inTab <= 38 || inTab > 40)
				{
					deleteList.Add(this.MenuList[38]);
					this.MenuList.Remove(38);
				}
				break;
			case 41:
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
			case 42:
				MenuUtil.SetTrigger(this.MenuList[outTab], null, "end");
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
			case 43:
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

            case 44:
            case 45:
            case 46:
			case 47:
			case 48:
            case 49:
			case 50:
			case 51:
			case 52:
			case 72:
			case 74:
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;

			case 53:
				// Root 53 is kept when the destination is one of the special roots checked by
				// IsSpecialMenuRoot.
				if(!IsSpecialMenuRoot(inTab))
				{
					deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			case 54:
			case 55:
			case 70:
			case 80:
			case 85:
			case 86:
				// del records whether root 53 was already queued, so the web-view branch below
				// does not queue it twice.
				bool del = false;
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				if(!IsSpecialMenuRoot(inTab))
				{
					deleteList.Add(this.MenuList[53]);
					this.MenuList.Remove(53);
					del = true;
				}
				// When isWebViewSpecial is set, root 53 is queued even for a special-root
				// destination, and the flag is cleared for the next exit.
				if (this.isWebViewSpecial)
				{
					this.isWebViewSpecial = false;
					if (this.MenuList.ContainsKey(53) && ! del)
					{
						deleteList.Add(this.MenuList[53]);
						this.MenuList.Remove(53);
					}
				}
				break;
			case 60:
				// The range here ends at 67. Tabs 63 and 64 are closed only if they are loaded.
				if(inTab < 60 || inTab > 67){
					if(this.IsMenuTask(63))
					{
						MenuUtil.SetBool(this.MenuList[63], null, "switch", false);
						deleteList.Add(this.MenuList[63]);
						this.MenuList.Remove(63);
					}
					if(this.IsMenuTask(64))
					{
						MenuUtil.SetBool(this.MenuList[64], null, "switch", false);
						deleteList.Add(this.MenuList[64]);
						this.MenuList.Remove(64);
					}
					deleteList.Add(this.MenuList[outTab]);
					this.MenuList.Remove(outTab);
				}
				break;
			case 63:
			case 64:
				if(inTab < 60 || inTab > 67){
					if(this.IsMenuTask(outTab))
					{
						MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
						deleteList.Add(this.MenuList[outTab]);
						this.MenuList.Remove(outTab);
					}
					deleteList.Add(this.MenuList[60]);
					this.MenuList.Remove(60);
				}
				break;
			case 61:
			case 62:
			case 65:
			case 67:
			case 68:
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				// A -1 target from CloseActiveMenu skips both branches, so root 60 and tabs 63 and
				// 64 stay in MenuList.
				if(inTab != -1)
				{
					if(inTab < 60 || inTab > 68)
					{
						if(this.IsMenuTask(63))
						{
							MenuUtil.SetBool(this.MenuList[63], null, "switch", false);
							deleteList.Add(this.MenuList[63]);
							this.MenuList.Remove(63);
						}
						if(this.IsMenuTask(64))
						{
							MenuUtil.SetBool(this.MenuList[64], null, "switch", false);
							deleteList.Add(this.MenuList[64]);
							this.MenuList.Remove(64);
						}
						deleteList.Add(this.MenuList[60]);
						this.MenuList.Remove(60);
					}
					else if(inTab == 68 || inTab == 61 || inTab == 62)
					{
						if(this.IsMenuTask(63))
						{
							MenuUtil.SetBool(this.MenuList[63], null, "switch", false);
							deleteList.Add(this.MenuList[63]);
							this.MenuList.Remove(63);
						}
						if(this.IsMenuTask(64))
						{
							MenuUtil.SetBool(this.MenuList[64], null, "switch", false);
							deleteList.Add(this.MenuList[64]);
							this.MenuList.Remove(64);
						}
					}
				}
				break;
			// These tabs have no root, so only the screen itself is closed.
			case 56:
			case 57:
			case 58:
			case 59:
			case 71:
			case 87:
			case 88:
			case 89:
				MenuUtil.SetBool(this.MenuList[outTab], null, "switch", false);
				deleteList.Add(this.MenuList[outTab]);
				this.MenuList.Remove(outTab);
				break;
		}
	}

	public void CheckMaterialSelect()
	{
		// Also called from outMenu before root 2 is discarded, so a parked tab 5 screen is not
		// left behind.
		if(this.MenuList.ContainsKey(5))
		{
			//素材選択中かサブがたまたま開いていたら消す
			deleteList.Add(this.MenuList[5]);
			this.MenuList.Remove(5);
		}
	}

	[SerializeField]
	private GameObject prefabItemResources;
	private ItemResources _itemResources;

#region 子専用ポップアップ
	//作ることが前提。
	public PopupParts OpenPopup(int popID, string param=null, bool selfClose=false)
	{
		// Returns null while a popup is active or when MenuPopup fails to create one. The popup is
		// created under "menu_sub_root".
		if(bPopupActive)	return null;
		if(MPopup.CreatePopup(GameObject.Find("menu_sub_root"), popID, false, param))
		{
			bPopupActive = true;
			if (selfClose){
				// For popups 12 and 13 with selfClose, finds the sibling "webview(Clone)" object
				// and routes its close button to ClosePopupDelegate.
				if (popID == 12 || popID == 13){
					var obj = MPopup.Object.transform.Find("../webview(Clone)").gameObject;
					ButtonObject popobj = obj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
					if (popobj != null) {
						popobj.callBack = ClosePopupDelegate;
						popobj.enableBack();
					}
				}
			}
			// Returns the PopupParts component of the object MenuPopup just created.
			return MPopup.Object.GetComponent<PopupParts>();
		}
		return null;
	}

	// 秘宝管理のためにカスタムクラスを返す特別仕様
	public GetOverDiveSkillPopup OpenGetOverDiveSkillPopup(string param = null)
	{
		// Same guard and flag as OpenPopup, for popup 18, but returns its GetOverDiveSkillPopup
		// component instead of PopupParts.
		if (bPopupActive)	return null;

		if (MPopup.CreatePopup(GameObject.Find("menu_sub_root"), 18, false, param)) {
			bPopupActive = true;
			return MPopup.Object.GetComponent<GetOverDiveSkillPopup>();
		}
		return null;
	}

	//強制的に作る。必要な時のみ作る。
	public PopupParts ForceOpenPopup(int popID, string param=null, bool selfClose=false)
	{
		// Clears the guard so OpenPopup goes ahead even while a popup is up. The existing popup is
		// not closed here.
		this.bPopupActive = false;
		return this.OpenPopup(popID,param,selfClose);
	}
	public void ClosePopup()
	{
		// bPopupActive is not cleared here; it drops only when Update assigns the result of
		// MPopup.Update.
		if(bPopupActive == false)	return;
		if(MPopup != null)
		{
			MPopup.ClosePopup();
		}
	}
	/// <summary>
	/// Button callback: closes the popup, then plays the system NG sound.
	/// </summary>
	public void ClosePopupDelegate(int idx, int param)
	{
		this.ClosePopup();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>
	/// Opens profile popup 3 under "menu_sub_root/scroll_side" for the saved diver at diverIndex.
	/// It combines the saved entry with master data found by its DiverID. Without a callback,
	/// closing falls back to callBackProfile. The side scroller is given the index with menu id -1.
	/// </summary>
	public bool OpenProfileUserIndex(int diverIndex, bool bScrollSide = true, bool lockDisp = true, DiverProfileWindow.callbackProfile callback = null )
	{
		if(bPopupActive)	return false;
		GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
		if(MPopup.CreatePopup(parent, 3, bScrollSide, null))
		{
			bPopupActive = true;
			DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diverIndex);
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dif.DiverID];
			DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
			dpo.initWithDiverProfile(dp);
			dpo.callBack = (callback == null) ? new DiverProfileWindow.callbackProfile(callBackProfile) : callback;
			DiverProfileScroller dps = parent.GetComponent<DiverProfileScroller>();
			dps.SetDiverIndex(diverIndex, MPopup, -1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Like OpenProfileUserIndex, but it always uses side scrolling and returns nothing. For
	/// category-1 divers it enables the powerup and evolve buttons when MenuUtil allows them, and
	/// both the window and the scroller receive curMenuID.
	/// </summary>
	public void OpenProfileUserIndex_AddPowerup(int diverIndex, int curMenuID, bool lockDisp = true, DiverProfileWindow.callbackProfile callback = null )
	{
		if(bPopupActive)	return;
		GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
		if(MPopup.CreatePopup(parent, 3, true, null))
		{
			bPopupActive = true;
			DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diverIndex);
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dif.DiverID];
			DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
			dpo.initWithDiverProfile(dp);
			dpo.callBack = (callback == null) ? new DiverProfileWindow.callbackProfile(callBackProfile) : callback;

			if(MenuUtil.isDiverCategory(dif.DiverID, 1))
			{
				if(MenuUtil.canPowerup(diverIndex))
				{
					dpo.setDiverPowerup(true, curMenuID);
				}
				if(MenuUtil.IsEvolve(diverIndex))
				{
					dpo.setDiverEvolve(true, curMenuID);
				}
			}
			DiverProfileScroller dps = parent.GetComponent<DiverProfileScroller>();
			dps.SetDiverIndex(diverIndex, MPopup, curMenuID);
		}
	}

	/// <summary>
	/// Shows a diver the player may not own. A DiverInfo is built at level 1 and filled by
	/// ServerClientDB.GetDiverInfo. Lock, inventory id, skill level 1 and overlap count 0 are
	/// assigned after that call, so they take precedence. The scroller is set up only when
	/// bScrollSide is true.
	/// </summary>
	public bool OpenProfileDiverID(int diverID, bool bScrollSide = true, DiverProfileWindow.callbackProfile callback = null, bool hideSound = false  )
	{
		if(bPopupActive)	return false;
		GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
		if(MPopup.CreatePopup(parent, 3, bScrollSide, null))
		{
			bPopupActive = true;
			DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo dif = new SaveData.DiverInfo();
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
			dif.DiverID = diverID;
			dif.Level = 1;
			SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo( dif );
			dif.bLock = false;
			dif.InventoryDID = 0;
			dif.SkillLevel = 1;
			dif.overlap_count = 0;
			DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
			dpo.initWithDiverProfile(dp);
			if(hideSound) dpo.hideSound();
			dpo.hideLock();
			dpo.callBack = (callback == null) ? new DiverProfileWindow.callbackProfile(callBackProfile) : callback;
			if (bScrollSide)
			{
				DiverProfileScroller dps = parent.GetComponent<DiverProfileScroller>();
				dps.SetDiverID(diverID, MPopup, hideSound );
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the diver of the friend at friendIndex, with the friend's user name. Lock and sound
	/// controls are hidden, and the side scroller steps through friends.
	/// </summary>
	public bool OpenProfileFriendID(int friendIndex)
	{
		if(bPopupActive)	return false;
		GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
		if(MPopup.CreatePopup(parent, 3, true, null))
		{
			bPopupActive = true;
			DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.FriendInfo fif = SaveData.GetFriendIndex(friendIndex);
			SaveData.DiverInfo dif = SaveData.GetFriendInfoToDiverInfo(fif);
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dif.DiverID];
			DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
			dpo.initWithDiverProfile(dp);
			dpo.callBack = new DiverProfileWindow.callbackProfile(callBackProfile);
			dpo.setDiverName(fif.UserName);
			dpo.hideLock();
			dpo.hideSound();
			DiverProfileScroller dps = parent.GetComponent<DiverProfileScroller>();
			dps.SetFriendID(friendIndex, MPopup);
			return true;
		}
		return false;
	}
    /// <summary>
    /// Same as OpenProfileFriendID, but it reads the friend-notice list and scrolls through
    /// notices.
    /// </summary>
    public bool OpenProfileFriendNoticeID(int noticeIndex)
    {
        if (bPopupActive) return false;
        GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
        if (MPopup.CreatePopup(parent, 3, true, null))
        {
            bPopupActive = true;
            DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
            SaveData.FriendInfo fif = SaveData.GetFriendNoticeIndex(noticeIndex);
            SaveData.DiverInfo dif = SaveData.GetFriendInfoToDiverInfo(fif);
            DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dif.DiverID];
            DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
            dpo.initWithDiverProfile(dp);
            dpo.callBack = new DiverProfileWindow.callbackProfile(callBackProfile);
            dpo.setDiverName(fif.UserName);
            dpo.hideLock();
            dpo.hideSound();
            DiverProfileScroller dps = parent.GetComponent<DiverProfileScroller>();
            dps.SetFriendNoticeID(noticeIndex, MPopup);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the popup without side scrolling and with no scroller. The promote values are set
    /// before GetDiverInfo runs. Lock, inventory id, skill level, overdive count and skill-release
    /// count are assigned after it, so the exchange entry's values take precedence.
    /// </summary>
    public bool OpenProfileExchangeItem(ExchangeItemInfo exchangeItemInfo, DiverProfileWindow.callbackProfile callback = null)
    {
        if (bPopupActive) return false;
        GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
        if (MPopup.CreatePopup(parent, 3, false, null))
        {
            bPopupActive = true;
            DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
            SaveData.DiverInfo dif = new SaveData.DiverInfo();
            DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[exchangeItemInfo.diverID];
	            dif.DiverID = exchangeItemInfo.diverID;
            dif.Level = exchangeItemInfo.diverLevel;
            dif.diver_life_promote = exchangeItemInfo.diverParamPromoteLife;
            dif.diver_attack_promote = exchangeItemInfo.diverParamPromoteAtk;
            dif.diver_heal_promote = exchangeItemInfo.diverParamPromoteHeal;
            SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo( dif );
            dif.bLock = false;
            dif.InventoryDID = 0;
            dif.SkillLevel = exchangeItemInfo.diverSkillLevel;
            dif.overlap_count = exchangeItemInfo.diverOverdiveCount;
            dif.custom_od_skill_release_count = exchangeItemInfo.custom_od_skill_release_count;

			dif.overDiveSkill = exchangeItemInfo.overdiveSkill;
			dif.customOverDiveSkill = exchangeItemInfo.customOverdiveSkill;

            DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
            dpo.initWithDiverProfile(dp);
            dpo.hideLock();
            dpo.hideSound();
            dpo.callBack = (callback == null) ? new DiverProfileWindow.callbackProfile(callBackProfile) : callback;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// No server lookup is made; stats are base plus promote. For example, a base_attack of 100
    /// with an attack promote of 20 gives atk 120, and heal and hp follow the same rule.
    /// </summary>
    public bool OpenProfileMissionReward(MissionReward reward)
    {
        if (bPopupActive) return false;
        GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
        if (MPopup.CreatePopup(parent, 3, false, null))
        {
            bPopupActive = true;
            DiverProfileWindow dpo = MPopup.Object.GetComponent<DiverProfileWindow>();
            SaveData.DiverInfo dif = new SaveData.DiverInfo();
            DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[reward.diver_info.id];
            dif.DiverID = reward.diver_info.id;
            dif.Level = reward.reward_item_level;
            dif.bLock = false;
            dif.InventoryDID = 0;
            dif.SkillLevel = reward.diver_info.diver_skill_level;
            dif.overlap_count = reward.diver_info.diver_overdive;

            dif.diver_attack_promote = reward.diver_info.diver_param_promote_atk;
            dif.diver_life_promote = reward.diver_info.diver_param_promote_life;
            dif.diver_heal_promote = reward.diver_info.diver_param_promote_heal;

            dif.atk = reward.diver_info.base_attack + dif.diver_attack_promote;
            dif.heal = reward.diver_info.base_heal + dif.diver_heal_promote;
            dif.hp = reward.diver_info.base_life + dif.diver_life_promote;

            dif.custom_od_skill_release_count = reward.diver_info.custom_od_skill_release_count;

			dif.overDiveSkill = reward.diver_info.overdiveSkill;
			dif.customOverDiveSkill = reward.diver_info.customOverdiveSkill;

            DiverProfile dp = dpo.makeDiverProfileWithDiverInfoData(dif, dd);
            dpo.initWithDiverProfile(dp);
            dpo.hideSound();
            dpo.hideLock();
            dpo.callBack = new DiverProfileWindow.callbackProfile(callBackProfile);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Default profile callback: it only closes the popup.
    /// </summary>
    private void callBackProfile(int idx, int param)
	{
		this.ClosePopup();
	}
#endregion

	public bool IsPopupActive(){
		return this.bPopupActive;
	}

	/// <summary>
	/// Places the strip at local (0, height, 0) and shows it; it does nothing if the strip was
	/// never created.
	/// </summary>
	public void showItemResources(float height){
		if (_itemResources) {
			_itemResources.gameObject.transform.localPosition = new Vector3 (0, height, 0);
			_itemResources.Show ();
		}
	}

	public void hideItemResources(){
		if (_itemResources) {
			_itemResources.Hide ();
		}
	}

    /// <summary>
    /// Invoked once by Update when a move's state 2 countdown ends.
    /// </summary>
    public System.Action OnMoveEnd;
    /// <summary>
    /// Set by ChangeMenu and passed to each screen created afterwards.
    /// </summary>
    public Dictionary<string, object> parameters = null;

    public int prevTab = 0;

	/// <summary>
	/// Cleared in Start and after use in outMenu. While set, the next exit from tabs 54, 55, 70,
	/// 80, 85 or 86 also queues root 53.
	/// </summary>
	[HideInInspector]
	public bool isWebViewSpecial = false;
}
