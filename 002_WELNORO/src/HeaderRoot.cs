/*
 * Fills the top header from SaveData every frame: rank and exp gauge, name, AP with its recovery
 * countdown, currencies, grade sprite and the mission reward marker. ActiveParts slides the left
 * and right groups with two animators and fades the background with them. Each button callback
 * returns early when IsLock is set. Otherwise it opens the shop, menu, player info, stars reward
 * webview, mission screen or community page.
 */
using UnityEngine;

public class HeaderRoot : MonoBehaviour
{

	[SerializeField] private Animator SlideRight;			//.> 右側
	[SerializeField] private Animator SlideLeft;			//.> 左側
	[SerializeField] private GameObject BgImg;

	#region SlideRight

	[SerializeField] private UISprite  rankGauge;
	[SerializeField] private UILabel   rankLabel;
	[SerializeField] private UISprite apGauge;
	[SerializeField] private UILabel   apTimeLabel;
	[SerializeField] private UILabel   apNumLabel;
	[SerializeField] private UILabel   coinLabel;
	[SerializeField] private UILabel   dcLabel;

	#endregion

	#region SlideLeft

	[SerializeField] private UISprite gradeSprite;
	[SerializeField] private UILabel  nameLabel;
	[SerializeField] private GameObject goHasUnrecieveMissionReward;
	[SerializeField] private GameObject communityButton;

	#endregion

	private FooterRoot.TAB_ID oldTab;

	[HideInInspector] public bool IsLock = false;		//.> 追加

	void Start()
	{
		//コミュニティボタンをコンフィグの値によって切りかえる
		this.communityButton.SetActive(SCAPI_Config.Data.GAME_CONFIG.lobi_flag == 1);

		//本番環境以外のコミュニティのm＠ぼたんを非表示
		if ( ! SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion )
		{
			// Outside the released version, BtnCommunity under the SlideRightObjects child is
			// hidden too; SlideRightObjects must exist or this throws.
			GameObject sc = this.gameObject.transform.Find("SlideRightObjects").gameObject;
			Transform btnObj = sc.transform.Find("BtnCommunity");
			if ( btnObj != null )
			{
				btnObj.gameObject.SetActive(false);
			}
		}

	}

	void Update()
	{
		UpdatePlayerProfile();
	}

	private void UpdatePlayerProfile()
	{
		SaveData.GameData data = SaveData.Data;

		// ランク
		int rank = data.playerRank;
		rankLabel.text = rank.ToString();
        if (data.rankupNowExp < data.rankupNextExp)
        {
			// Fraction of the current rank's exp span, e.g. now 100, next 200, exp 150 gives 0.5;
			// when now is not below next the gauge is full, which also avoids dividing by zero.
			rankGauge.fillAmount = (float)(data.Exp - data.rankupNowExp) / (float)(data.rankupNextExp - data.rankupNowExp);
        }
        else 
		{
			rankGauge.fillAmount = 1.0f;
		}

		// 名前
		nameLabel.text = SaveData.Data.UserName;

		// ＡＰ
		if (data.ap < data.apMax)
		{
			// Seconds until the next AP point: interval minus time elapsed since ap_recovery_at,
			// both converted from ms, clamped to 0 through the interval, e.g. 300000 and 120000
			// give 180.
			int apTime = (int)Mathf.Clamp( ( (float)data.ap_recovery_interval / 1000.0f ) - ( (data.playTimeNow - data.ap_recovery_at) / 1000.0f ) , 0 , (float)data.ap_recovery_interval / 1000.0f );

			apTimeLabel.text = MenuSystem.TimeToString( apTime );
		}
		else
		{
			apTimeLabel.text = string.Empty;
		}
		apNumLabel.text = data.ap.ToString() + "/" + data.apMax.ToString();
		apGauge.fillAmount = (float)(data.ap) / (float)(data.apMax);


		// DC
		dcLabel.text = (SaveData.Data.BuyPoint + SaveData.Data.GiftPoint).ToString();

		// coin
		coinLabel.text = SaveData.Data.Money.ToString();

		// グレード
		string gradeSpriteName = string.Format( "grade_{0:00}" , SaveData.Data.GradeLevel );
		// Assigned only on change, e.g. GradeLevel 3 gives "grade_03".
		if( gradeSprite.spriteName != gradeSpriteName )
		{
			gradeSprite.spriteName = gradeSpriteName;
		}

        // ミッション報酬が受け取れるかませんマーク
        bool isMissonRewardButonActive = SCAPI_MissionList_Normal.IsShowBadge() || SCAPI_MissionList_Term.IsShowBadge();

		goHasUnrecieveMissionReward.SetActive( isMissonRewardButonActive );
	}

	// パーツのアクティブ切り替え
	public void ActiveParts( bool flag )
	{
		// Both sides get the same flag; the background fades over 0.2 s to alpha 0.8 or 0.
		SlideRight.SetBool( "switch" , flag );
		SlideLeft.SetBool( "switch" , flag );
		TweenAlpha.Begin(BgImg, 0.2f, flag ? 0.8f : 0.0f);
	}

	#region Callback

	public void OnClickButtonDc()
	{
		if( IsLock )
		{
			return;
		}

		Menu.Instance.ChangeMenu( Menu.MENU_ID.SHOP );
        // Set after ChangeMenu.
        Menu.Instance.bShopDCMode = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void OnClickButtonMenu()
	{
		if( IsLock )
		{
			return;
		}

        MenuMenuSelect.InitOptions(true);
		Menu.Instance.ChangeMenu( Menu.MENU_ID.MENU );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void OnClickButtonGrade()
	{
		if( IsLock )
		{
			return;
		}

		Menu.Instance.OpenPlayerUserInfoPopup();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

    public void OnClickButtonCrown()
    {
        if (IsLock)
        {
            return;
        }

		// Popup 13 loads the stars reward page with TotalStars passed as the num query value.
		Menu.MenuSubRoot.OpenPopup(13 , SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars , true);

		// このままだとプレハブ内位置がMenuSubRootから見たローカル位置分ピボットがずれる
		GameObject wvClone = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
		if(wvClone)
		{
			// コールバック指定
			WebViewController web = wvClone.GetComponentInChildren<WebViewController>();
			// Page callbacks are routed to MenuHomeRoot.webViewCallback.
			web.callback = new WebViewController.callBackWebView(MenuHomeRoot.webViewCallback);
		}
    }

	public void OnClickButtonMission() 
    {
        if (IsLock)
        {
            return;
        }

		// Header parts slide out before the mission sub screen opens.
		ActiveParts( false );
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_MISSION, false, 20);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void OnClickButtonCommunity()
	{
		if (IsLock)
		{
			return;
		}

		//config取れていない場合ボタン非表示のバグを防ぐため
		if( SCAPI_Config.Data.RESULT != 1 )
		{
			return;
		}

		this.OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_community_gallerex);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		return;
	}

	private void OpenBrowser(string _url)
	{
		// A null or empty URL does nothing, not even the sound.
		if (string.IsNullOrEmpty(_url))
		{
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		Application.OpenURL(_url);
		return;
	}

	#endregion
}
