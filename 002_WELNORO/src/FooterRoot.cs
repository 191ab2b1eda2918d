/*
 * Runs the bottom tab bar. Each tab button callback goes through SelectTab, which checks the
 * tutorial, lock and menu-busy gates. It then switches Menu to the chosen screen or, if that tab
 * is already current, sends it back to its root sub screen. Badges, animated labels and
 * exclamation marks go to the FooterParts entry indexed by TAB_ID. Update recomputes the home
 * exclamation mark every frame, and the sale event keeps the shop label current.
 * ActiveMenuTabButton stores the current tab in m_RootTabID and drives the animator from it.
 */
using UnityEngine;

public class FooterRoot : MonoBehaviour {
	/// <summary>
	/// Values index partsList and are sent to the animator's "tab_switch" integer; TAB_MAX is the
	/// tab count (7) and sizes partsList.
	/// </summary>
	public enum TAB_ID : int {
		TAB_HOME = 0,
		TAB_QUEST,
		TAB_DIVER,
		TAB_GACHA,
		TAB_FRIEND,
		TAB_SHOP,
        TAB_MENU,
		TAB_MAX
	}

	bool isSale;

	void Awake ()
	{
		// Resolved in Awake so SelectTab can query it; the scene needs an object named
		// menu_sub_root carrying a MenuSubRoot, or this throws.
		m_MenuSubRoot = GameObject.Find("menu_sub_root").GetComponent<MenuSubRoot>();
	}

	void Start ()
	{
		//フレンドリクエストの通知確認
		if (SCAPI_SummaryInfomation.Data != null)
		{
			// Set only once, and only if summary data has already been loaded.
			this.SetBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT);
		}
	}

	void Update ()
	{


        // Falls back to 0 when summary data is not loaded yet.
        int total = SCAPI_SummaryInfomation.Data != null ? SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT.total : 0;

        bool isMissonRewardButonActive = SCAPI_MissionList_Normal.IsShowBadge() || SCAPI_MissionList_Term.IsShowBadge();

        // Shown when the saved present count differs from the server total or any mission badge is
        // pending, e.g. saved 3 and server 5 shows the mark.
        this.ActiveExclamation(FooterRoot.TAB_ID.TAB_HOME, SaveData.Data.PresentListCount != total || isMissonRewardButonActive);

		//ここでホームのプレゼント数と報酬受け取り可能のステータスを監視
	}

	void OnEnable()
	{
		SCAPI_CurrencyHistoryCheck.onChangeSale += OnChangeSale;
		// Applies the current state at once so the label is right even if the sale changed while
		// this was disabled.
		OnChangeSale(SCAPI_CurrencyHistoryCheck.isSale);
	}

	void OnDisable()
	{
		// Unsubscribes so the static event stops calling this component while it is disabled.
		SCAPI_CurrencyHistoryCheck.onChangeSale -= OnChangeSale;
	}

	void OnChangeSale(bool sale)
	{
		//セールの場合
		if (sale == true)
		{
			this.SetAnimLabelString(FooterRoot.TAB_ID.TAB_SHOP, "SALE !");
		}
		else
		{
			this.SetAnimLabelString(FooterRoot.TAB_ID.TAB_SHOP, string.Empty);
		}
	}

	private MenuSubRoot m_MenuSubRoot;
	public FooterRoot.TAB_ID m_RootTabID;
	[HideInInspector]public bool IsLock = false;		//.>追加

	[SerializeField] private Animator anim;
	/// <summary>
	/// Must be filled in TAB_ID order; the inspector array replaces this default size, which is why
	/// the setters below bound-check the index.
	/// </summary>
	[SerializeField] [Tooltip("enum TAB_ID順に登録すること")] private FooterParts[] partsList = new FooterParts[(int)TAB_ID.TAB_MAX];

	/// <summary>
	/// Fired with the new tab only when it differs from m_RootTabID.
	/// </summary>
	public FooterChangeEvent onFooterChanged = new FooterChangeEvent();

	// フッター選択
	private void SelectTab(FooterRoot.TAB_ID tabID)
	{
        // Before the gacha tutorial is done, taps pass only when EventManager allows tutorial
        // buttons; afterwards, they are blocked by the global button lock or by an active event
        // that disallows taps.
        if (!SaveData.Data.bTutorialGacha)
        {
            if (!SingletonMonoBehaviour<EventManager>.Instance.canTapTutorialButtons)
            {
                return;
            }
        }
        else
        {
            if (ButtonObject.ButtonLockEvent)
            {
                return;
            }

            var evMgr = SingletonMonoBehaviour<EventManager>.Instance;
            if (evMgr.IsActive() && evMgr.canTapTutorialButtons == false)
            {
                return;
            }
        }

		if( IsLock )
		{
			return;
		}

		// Ignores taps while the sub menu is moving or a popup is open.
		if( m_MenuSubRoot.IsMoveMenu() || m_MenuSubRoot.IsPopupActive() )
		{
			return;
		}

		// セール対象商品の確認
		SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct();

		// チュートリアル誘導
		SingletonMonoBehaviour<EventManager>.Instance.Touch((int)tabID);

		// フッターボタン押下イベント送信.
        if (this.m_RootTabID != tabID) 
		{
			// m_RootTabID is not changed here; ActiveMenuTabButton updates it.
			this.onFooterChanged.Invoke(tabID);
		}

		switch(tabID)
		{
		case TAB_ID.TAB_HOME:
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_HOME )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.HOME );
			}
			else // メインサブに戻す
			{
				// Reselecting Home reloads HOME only from the home root, login bonus or mission
				// sub screens.
				if( m_MenuSubRoot.Tab == (int)SUB_MENU.HOME_ROOT ||
					m_MenuSubRoot.Tab == (int)SUB_MENU.MENU_LOGIN_BONUS ||
					m_MenuSubRoot.Tab == (int)SUB_MENU.MENU_MISSION )
				{
					Menu.Instance.ChangeMenu( Menu.MENU_ID.HOME );
				}
			}
			break;
		case TAB_ID.TAB_QUEST:
			// Tapping quest again reloads QUEST unless the map select screen is already showing.
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_QUEST 		||
				m_MenuSubRoot.Tab != (int)SUB_MENU.MAP_SELECT )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.QUEST );
			}
			break;
		case TAB_ID.TAB_DIVER:
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_DIVER || 
				m_MenuSubRoot.Tab != (int)SUB_MENU.PARTY_SELECT )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.DIVER );
			}
			break;
		case TAB_ID.TAB_GACHA:
			// Reselecting Gacha or Friend does nothing.
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_GACHA )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.GACHA );
			}
			break;
		case TAB_ID.TAB_FRIEND:
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_FRIEND )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.FRIEND );
			}
			break;
		case TAB_ID.TAB_SHOP:
			if( m_RootTabID != FooterRoot.TAB_ID.TAB_SHOP )
			{
				Menu.Instance.ChangeMenu( Menu.MENU_ID.SHOP );
			}
			else
			{
				// Tapping shop again goes back to the shop root unless it is already showing.
				if( m_MenuSubRoot.Tab != (int)SUB_MENU.SHOP_ROOT )
				{
					m_MenuSubRoot.ChangeMenu( (int)SUB_MENU.SHOP_ROOT , false , 20 );
				}
			}
			break;
        case TAB_ID.TAB_MENU:
            if (m_RootTabID != FooterRoot.TAB_ID.TAB_MENU)
            {
                // Options are initialised before each switch to MENU; reselecting reloads unless
                // MENU_SELECT is already showing.
                MenuMenuSelect.InitOptions(true);
                Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
            }
            else
            {
                if (m_MenuSubRoot.Tab != (int)SUB_MENU.MENU_SELECT)
                {
                    MenuMenuSelect.InitOptions(true);
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
                }
            }
            break;

		}

		// SE再生.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// タブアクティブ変更
	public void ActiveMenuTabButton( FooterRoot.TAB_ID tabID )
	{
        if (this.m_RootTabID != tabID)
		{
			this.onFooterChanged.Invoke(tabID);
		}

        // Assigned after the event, so listeners still see the old tab in m_RootTabID.
        this.m_RootTabID = tabID;

		anim.SetInteger("tab_switch" , (int)tabID);
	}

	public void DisableTab( bool enable )
	{
		anim.SetBool( "tut_switch" , enable );
	}

	public void ActiveTab( bool flag )
	{
		anim.SetBool( "all_start" , flag );
	}
	// バッジ、ラベルをアクティブ切り替え
	public void SetBadgeValue( FooterRoot.TAB_ID tabID , int value )
	{
		// Ids past the list end are ignored, e.g. TAB_MENU (6) with a six-entry list returns
		// silently.
		if( partsList.Length <= (int)tabID ) {	return;	}
        partsList[(int)tabID].SetBadge(value);
	}

	public void SetAnimLabelString( FooterRoot.TAB_ID tabID , string str )
	{
		if( partsList.Length <= (int)tabID ) {	return;	}
		partsList[(int)tabID].SetAnimLabel( str );
	}

	/// <summary>
	/// ！マーク・表示管理
	/// </summary>
	/// <param name="tabID">Tab I.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void ActiveExclamation( FooterRoot.TAB_ID tabID , bool flag )
	{
		if( partsList.Length <= (int)tabID ) {	return;	}
		partsList[(int)tabID].ActiveExclamation( flag );
	}

	#region Callback

    /// <summary>
    /// Button callbacks; each only forwards its TAB_ID to SelectTab.
    /// </summary>
    public void OnClickTabHome()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_HOME );
	}

	public void OnClickTabQuest()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_QUEST );
	}

	public void OnClickTabDiver()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_DIVER );
	}

	public void OnClickTabGacha()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_GACHA );
	}

	public void OnClickTabFriend()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_FRIEND );
	}

	public void OnClickTabShop()
	{
		SelectTab( FooterRoot.TAB_ID.TAB_SHOP );
	}
	#endregion
}
