/*
 * Builds the options menu as a static tree of Option nodes and draws the current node's visible
 * children as buttons. Each node has a title, either a submenu list or a callback, and a
 * visibility predicate. Picking a node with a list pushes the current node onto a static stack and
 * shows the menu screen again so that node is drawn; back pops the stack or goes home. After a
 * resume from pause, a URL-scheme parameter may be registered with the server and its result shown
 * in a popup. An eco popup sets or clears the LOW_SPEC save flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MenuMenuSelect : MonoBehaviour
{
	/// <summary>
	/// SELECT and NAME share the value 0; Update only acts on WAITE and SELECT.
	/// </summary>
	public enum MENU_SEQ
	{
		WAITE = -1,
		SELECT = 0,
		NAME = 0,
		GALLERY,
		EVENT_GALLERY,
		ITEMUVIEW,
		INVITECODEINPUT,
		CAMPAIGN,
		FACEBOOK,
		TITLE,
		OPTION,
		ECO,
		INQUIRY,
		DATATRANSFER,
		HELP,
		CREDIT,
		TOS,
		END,	
	};

	/// <summary>
	/// A menu node: a non-null list makes it a submenu, a callback makes it an action, and
	/// canDisplay decides whether it is listed, showing it by default.
	/// </summary>
	private class Option	
	{
		public string title;
		public List<Option> list;
		public Action callback;

		public Func<bool> canDisplay = () => { return true; };

		public Option(string _title, List<Option> _list, Func<bool> _canDisplay = null)
		{
			title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			if (_list != null) list = _list;
			if (_canDisplay != null) canDisplay = _canDisplay;
		}

		public Option(string _title, Action _callback = null, Func<bool> _canDisplay = null)
		{
			title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			if (_callback != null) callback = _callback;
			if (_canDisplay != null) canDisplay = _canDisplay;
		}

		/// <summary>
		/// Unlike the other constructors, this one uses the title verbatim instead of looking it up
		/// as a message key.
		/// </summary>
		public Option(Action _callback, Func<bool> _canDisplay, string _title)
		{
			title = _title;
			if (_callback != null) callback = _callback;
			if (_canDisplay != null) canDisplay = _canDisplay;
		}

		public Option(string _title, SUB_MENU _menu, Func<bool> _canDisplay = null)
		{
			title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			// The sub-menu id becomes a callback that plays the OK sound and switches the sub
			// menu.
			callback = () => ChangeMenu(_menu);
			if (_canDisplay != null) canDisplay = _canDisplay;
		}
	}

	private float grid_sy = 250f;
	private float grid_dy = -100f;

	[SerializeField]
	private UITable table;

	/// <summary>
	/// optionRoot, currentOption and stackOption are static, so the position in the tree survives
	/// when this component is destroyed and recreated.
	/// </summary>
	private static Option optionRoot;
	private float grid_sx;
	private int Seq;
	private GameObject	itemRS = null;
	private GameObject eco_pop = null;
	private WebViewController webview;
	private List<string> menuList = new List<string>(); 
	private static Stack<Option> stackOption = new Stack<Option>();
	/// <summary>
	/// Static initializers run in textual order, so this starts as null; only InitOptions sets it.
	/// </summary>
	private static Option currentOption = optionRoot;
	private List<Option> currentOptionList;

	private static void ChangeMenu(SUB_MENU _menu)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK(); 
		Menu.MenuSubRoot.ChangeMenu((int)_menu,false, 20);
	}

	private static void OpenWebview(string _url, bool oldWebview = false)
	{
		// A null or empty URL does nothing, not even a sound.
		if (string.IsNullOrEmpty(_url)) return;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(oldWebview ? 12 : 13, _url, true);	// 12: WEBVIEW, 13: uniWebView
	}

	private static void OpenBrowser(string _url)
	{
		if (string.IsNullOrEmpty(_url)) return;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Application.OpenURL(_url);
	}

	private static bool checkPackageAppIsPresent(string package)
	{
		// Non-Android platforms always get false. On Android it walks the installed packages
		// through JNI and returns true on the first matching package name.
		if (Application.platform != RuntimePlatform.Android) return false;
		// root activityを取得する
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages",0);
		int size = appList.Call<int>("size");
		for (int i = 0; i < size; i ++){
			AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
			String packageNew = appInfo.Get<String>("packageName");
			if(packageNew.CompareTo(package) == 0){
				return true;
			}
		}
		return false;
	}

	public static void InitOptions(bool rootMenu = true)
	{
		string fb_official_site_tw = SCAPI_Config.Data.GAME_CONFIG.webview_url_official_community_gallerex;

		// With the app installed, the link becomes an app-scheme link instead of the configured
		// web URL.
		if (checkPackageAppIsPresent("com.facebook.katana"))
		{
			fb_official_site_tw = "fb://page/0000000000000000";
		}

		// The tree is built only once, and its lambda captures fb_official_site_tw from that first
		// call, so values computed on later calls are not used.
		if (optionRoot == null)
		{
			optionRoot = new Option(String.Empty, new List<Option>() 
			{ 
				new Option("ms_title_recent_infomation", new List<Option>() 
				{
					new Option("ms_title_official_site", () => 
						OpenBrowser(SCAPI_Config.Data.GAME_CONFIG.webview_url_official_site)),
					new Option(() => OpenBrowser(fb_official_site_tw), null, "官方粉絲團")
				}, IsNotExpo),
				new Option("ms_title_play_movie", () => 
				           SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.SeeThePlayVideos(true), 
					SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.CanMoviePlayed),
				new Option("ms_title_player_info", new List<Option>() 
				{
					new Option("ms_title_player_info", () => 
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						Menu.Instance.OpenPlayerInfoPopup();
					}),
					new Option("ms_title_name", SUB_MENU.MENU_USERNAMECHANGE ),
					new Option("ms_title_itemview", SUB_MENU.MENU_ITEMSVIEW),
					new Option("ms_title_login_bonus", SUB_MENU.MENU_LOGIN_BONUS),
				}),
				new Option("ms_title_campaige", SUB_MENU.MENU_CAMPAIGN, 
					() => IsNotExpo() && SCAPI_Config.Data.GAME_CONFIG.serial_code_flag == (int)SCAPI_Config.CODE_FLAG.CODE_ON),
				new Option("ms_title_how_to_play", () => 
					OpenWebview(SCAPI_Config.Data.GAME_CONFIG.webview_url_help)),
				new Option("ms_title_recommend_games", () => OpenWebview(
							               SCAPI_Config.Data.GAME_CONFIG.webview_url_recommended_games), 
					() => IsNotExpo() && SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == (int)SCAPI_Config.GALLEREX_CONNECT.ON),
				new Option("ms_title_eco", OpenEcoPopup),
				new Option("ms_title_option", SUB_MENU.MENU_OPTION),
				new Option("ms_title_gallary", new List<Option>() 
				{
					new Option("ms_title_gallary", SUB_MENU.MENU_GALLERY),
					new Option("ms_title_event_gallary", SUB_MENU.MENU_EVENT_GALLERY)
				}),
				new Option("ms_title_others", new List<Option>() 
				{
					new Option("ms_title_facebook", SUB_MENU.MENU_FACEBOOKVIEW), 
					new Option("ms_title_tos",  () => OpenWebview(
						SCAPI_Config.Data.GAME_CONFIG.webview_url_rule)), 
					new Option("ms_title_inquiry", () => OpenWebview(
						SCAPI_Config.Data.GAME_CONFIG.webview_url_cs, true))
				}),
				new Option("ms_title_data_transfer_issue", SUB_MENU.MENU_DATATRANSFER),
				new Option("ms_title_return_title", () => 
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle",false);
				}),
			});

			currentOption = optionRoot;
		}

		// Passing true returns to the top and clears the back stack. Awake passes false, so coming
		// back to this screen keeps the current submenu.
		if (rootMenu)
		{
			currentOption = optionRoot;
			stackOption.Clear();
		}
	}

	/** フェイスブックコネクトしているか */
	private static bool IsConnectedFB()
	{
		return SingletonMonoBehaviour<ServerClient>.Instance.FacebookConnectActive;
	}

	private static bool IsNotExpo()
	{
		// Entries gated by IsNotExpo are hidden while ReleasedVersion is false.
		return SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion;
	}

	private void Awake()
	{
		// Runs before Start, so currentOption is set before the first InitMenuSelect.
		InitOptions(false);
	}

	/** 初期化 */
	private void Start()
	{
		itemRS = Resources.Load("menu/menu_option/menu_option_list") as GameObject;
		// InitMenuSelect then runs on the next Update.
		Seq = (int)MENU_SEQ.SELECT;

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM((int)CRIWAREWork.BGM_ID.TITLE, 30);
	}

	/** 制御 */
	private void Update()
	{
		// After InitMenuSelect, Seq becomes 1, which no case handles, so the list is built once
		// per instance.
		switch( Seq ) {
		case (int)MENU_SEQ.WAITE:
			break;
		case (int)MENU_SEQ.SELECT:
			InitMenuSelect();
			break;
		}
	}

	/** ポーズ無視 */
	private System.Collections.IEnumerator OnApplicationPause(bool isPaused)
	{
		// ポーズを無視する
		if(SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == (int)SCAPI_Config.GALLEREX_CONNECT.OFF) {
			yield break;
		}

		// ポーズを解除した時
		if (!isPaused) {
			// Waits one frame after resuming before checking for the URL scheme parameter.
			yield return null;
			// FlavorConfigを参照し、URLスキームの判定
			string gallerexConnectMappingParam = UrlSchemeManager.CheckGallerexConnectMappingParam();
			// パラメータがある場合
			if (gallerexConnectMappingParam != string.Empty) {
				// The coroutine is started by name, so the method must keep the name
				// gallerexConnectMapping.
				StartCoroutine("gallerexConnectMapping", gallerexConnectMappingParam);
			}
		}
	}

	private System.Collections.IEnumerator gallerexConnectMapping(string gallerexConnectMappingParam)
	{
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER, gallerexConnectMappingParam);

		// Polls each frame until the register request finishes.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{ 
			yield return null; 
		}

		PopupParts parts = Menu.MenuSubRoot.OpenPopup(4, null, false);	// 4: 1ボタンポップアップ

		if (parts == null)
		{
			// If the popup could not be opened, no result is shown.
			yield break;
		}

		int result = SCAPI_GallerexConnectRegister.Data.RESULT;

		switch (result)
		{
		// RESULT 1 is success; any other value shows the error text with the numeric code.
		case 1:
			parts.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping"),
				SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping_txt"));

			break;
		default:
			parts.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"),
							string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectRegister.Data.RESULT.ToString()));
			break;
		}

		parts.SetButtonCallback(0, Menu.MenuSubRoot.ClosePopup);
	}

	private void callbackOption(int index, int param)
	{
		// param is the position in currentOptionList as filtered when the buttons were built,
		// matching each button's callBackParam.
		Option option = currentOptionList[param];
		// A callback takes precedence over a list, and an option with neither does nothing when
		// tapped.
		if (option.callback != null) option.callback();
		else if (option.list != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK(); 
			// Pushing the current node lets the back button return to it; the menu screen is then
			// shown again so that InitMenuSelect draws the new currentOption.
			stackOption.Push(currentOption);
			currentOption = option;
			Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
		}
	}

	private void InitMenuSelect()
	{
		// The root has an empty title, so the logo is shown in place of the title text.
		MenuUtil.Active(gameObject, "title/title_bg/logo_img", string.IsNullOrEmpty(currentOption.title));
		MenuUtil.Active(gameObject, "title/title_txt", !string.IsNullOrEmpty(currentOption.title));
		MenuUtil.LabelText(gameObject, "title/title_txt", currentOption.title, false);

		int index = 0;
		// currentOption always has a list here, because only nodes with a list become current.
		// Hidden options get no button and no index.
		currentOptionList = currentOption.list.Where(x => x.canDisplay()).ToList();
		foreach (var option in currentOptionList)
		{
			GameObject _gameObj = NGUITools.AddChild(table.gameObject, itemRS);
			MenuUtil.LabelText(_gameObj, "list_txt", option.title, false);
			ButtonObject _btnObj = _gameObj.GetComponent<ButtonObject>();
			_btnObj.callBack = callbackOption;
			_btnObj.callBackParam = index;
			index++;
		}
		// Asks the table to lay out the newly added rows.
		table.repositionNow = true;

		ButtonObject _btn = gameObject.transform.Find("btn_back").GetComponent<ButtonObject>();
		_btn.callBack = (i, p) => 
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			// Back goes up one level while submenus remain; at the top it goes back to the
			// home screen.
			if (0 < stackOption.Count)
			{
				currentOption = stackOption.Pop();
				Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
			}
			else
			{
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, true, 20);
			}
		};
		_btn.enableBack();

		// Clears the menu lock once all buttons are wired.
		Menu.Instance.IsLock = false;

		Seq++;
	}



	private static void OpenEcoPopup()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// The popup is built fresh under Panel_Center_Center on each call.
		GameObject eco_pop = MenuUtil.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/ecomode_popup") as GameObject, false);
		if (eco_pop != null)
		{
			MenuUtil.LabelText(eco_pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_title"), false);
			MenuUtil.LabelText(eco_pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_txt") + "\n\n" + (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_eco") : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_normal")), false);
			MenuUtil.LabelText(eco_pop, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_eco"), false);
			MenuUtil.LabelText(eco_pop, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_normal"), false);
            // The on and off images mirror the current LOW_SPEC flag.
            if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC)) {
                MenuUtil.Active(eco_pop, "pos/btn_eco/img_on", true);
                MenuUtil.Active(eco_pop, "pos/btn_eco/img_off", false);
                MenuUtil.Active(eco_pop, "pos/btn_normal/img_on", false);
                MenuUtil.Active(eco_pop, "pos/btn_normal/img_off", true);
            }
            else {
                MenuUtil.Active(eco_pop, "pos/btn_eco/img_on", false);
                MenuUtil.Active(eco_pop, "pos/btn_eco/img_off", true);
                MenuUtil.Active(eco_pop, "pos/btn_normal/img_on", true);
                MenuUtil.Active(eco_pop, "pos/btn_normal/img_off", false);
            }

			// Sets the switch animator bool to false, then destroys the popup, passing 10 as the
			// delay argument.
			Action closeAction = () =>
			{
				MenuUtil.SetBool(eco_pop, null, "switch", false);
				MenuUtil.DestroyObject(eco_pop, 10);
			};
			ButtonObject _btn = eco_pop.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
			_btn.callBack = (i, p) => { closeAction(); SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG(); };
			_btn.enableBack();

			_btn = eco_pop.transform.Find("pos/btn_normal").GetComponent<ButtonObject>();
			// Each choice closes the popup first, then clears or sets LOW_SPEC.
			_btn.callBack = (i, p) => { closeAction(); SaveData.ClearFlag(SaveData.SYSTEM_FLAG.LOW_SPEC); SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK(); };

			_btn = eco_pop.transform.Find("pos/btn_eco").GetComponent<ButtonObject>();
			_btn.callBack = (i, p) => { closeAction(); SaveData.SetFlag(SaveData.SYSTEM_FLAG.LOW_SPEC); SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK(); };
		}
	}
}
