/*
 * Runs the title scene as a state machine that advances once per frame. Start queues the server
 * connection requests and sets seq to START. Update then moves seq through timed waits, the title
 * screen, optional downloads and resume prompts, and ends with a scene change. Button callbacks
 * wired in Awake or on popup creation mostly just set bStart or seq, seqNext and seqCount, so the
 * real work happens on a later Update. Popups are built from serialized prefab fields under
 * Panel_Center_Center, and the title menu popup is hidden while one is open. Update does nothing
 * until WaitSDKResponse sees all four Logo flags set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaFen;

/// <summary>
/// Title
/// </summary>
public class Title : MonoBehaviour
{
	/// <summary>
	/// seq of Title
	/// </summary>
	private enum SEQ
	{
		/// <summary>
		/// Resting state with no per-frame work; the scene sits here after a scene change has been
		/// requested.
		/// </summary>
		IDLE = 0,
		/// <summary>
		/// Set by Start; the next Update shows title_root, starts sound and moves to WAIT for 60
		/// frames, then SHOW.
		/// </summary>
		START,
		/// <summary>
		/// Title screen. It first waits for the server and asset checks, then for the start tap or
		/// the Escape key.
		/// </summary>
		SHOW,
		/// <summary>
		/// Counts seqCount down once per frame and then switches to seqNext; most delayed
		/// transitions go through here.
		/// </summary>
		WAIT,
		/// <summary>
		/// Updates the progress gauge while AssetFileManager is loading, then hides the window and
		/// waits 10 frames.
		/// </summary>
		DOWNLOAD,
		/// <summary>
		/// Builds the download-ready popup once, then parks in DOWNLOAD_END_POPUP until its OK
		/// button is pressed.
		/// </summary>
		DOWNLOAD_END,
		DOWNLOAD_END_POPUP,
		/// <summary>
		/// Loads asset bundles, user data and sound after a download (or on the first start that
		/// needed none), then END.
		/// </summary>
		DOWNLOADED_TO_START,
		/// <summary>
		/// Entered from SHOW on Escape; stays here while MenuSystem's quit confirmation is still
		/// open.
		/// </summary>
		QUIT_POPUP,
		/// <summary>
		/// Builds the event resume popup; EVENT_RESUME_POPUP then waits for
		/// eventResumeButtonCallback.
		/// </summary>
		EVENT_RESUME,
		EVENT_RESUME_POPUP,
		EVENT_RESUME_POPUP_END,
		/// <summary>
		/// Shows the stage resume popup, or forwards to EVENT_RESUME when an event name is saved.
		/// </summary>
		RESUME,
		RESUME_POPUP,
		RESUME_POPUP_END,
		/// <summary>
		/// Picks and opens the next scene once the server is idle, then returns to IDLE.
		/// </summary>
		END,
		/// <summary>
		/// Entered after the transfer request is sent from the transfer popup's Yes button.
		/// </summary>
		WAIT_NET,
		/// <summary>
		/// Waits for the GALLEREX connect register request queued by OnApplicationPause.
		/// </summary>
		WAIT_GALLEREX_CONNECT_MAPPING,
		WAIT_GALLEREX_CONNECT_TRANSFER,
		/// <summary>
		/// No per-frame work; holds the machine while a GALLEREX result popup waits for its OK
		/// button.
		/// </summary>
		WAIT_GALLEREX_CONNECT_POPUP,
		/// <summary>
		/// Title menu popup is open; selectButtonCallback and errorButtonCallback act only in this
		/// state.
		/// </summary>
		MENU,
		SELECT,
		SEND,
		ERROR,
    };

	/// <summary>
	/// seq of Tips
	/// </summary>
	private enum TIPS
	{
		/// <summary>
		/// Loads the next tip into download_tips_root and starts showing it.
		/// </summary>
		IDLE = 0,
		/// <summary>
		/// 20-frame opening delay before the tip counts as shown.
		/// </summary>
		OPEN,
		/// <summary>
		/// Tip is visible; it closes at the end of its time, or on a tap once the minimum time has
		/// passed.
		/// </summary>
		SHOW,
		/// <summary>
		/// 20-frame closing delay before the next tip is loaded.
		/// </summary>
		CLOSE,
	};

	/// <summary>
	/// Read and advanced once per frame by Update; callbacks check it so a button only acts in the
	/// state that created its popup.
	/// </summary>
	private SEQ seq = SEQ.IDLE;
	/// <summary>
	/// Target that WAIT switches to when seqCount reaches zero; the GALLEREX transfer error popup
	/// also returns to it.
	/// </summary>
	private SEQ seqNext = SEQ.IDLE;
	/// <summary>
	/// 0 uses the full download window (download_root), any other value the tips screen
	/// (download_tips_root) driven by updateTips; SHOW sets 0 after the tutorial gacha and 1 before
	/// it.
	/// </summary>
	private int download_type = 0;

	/// <summary>
	/// to Start flag of Title
	/// </summary>
	private bool bStartReady = false;
	/// <summary>
	/// start of Title
	/// </summary>
	private bool bStart = false;

	/// <summary>
	/// Wait Count
	/// </summary>
	private int seqCount = 0;

	/// <summary>
	/// title_popup GameObject
	/// </summary>
	private GameObject titlePopup = null;

	///// <summary>
	///// web_view GameObject
	///// </summary>
	private GameObject webView = null;

	///// <summary>
	///// cache_popup GameObject
	///// </summary>
	private GameObject cachePopup = null;

	/// <summary>
	/// transfer_popup GameObject
	/// </summary>
	private GameObject transferPopup = null;

	/// <summary>
	/// transferIssuePopup Game Object
	/// </summary>
	private GameObject transferIssuePopup;

	/// <summary>
	/// Facebook Game Object
	/// </summary>
	private GameObject facebookObj;

	/// <summary>
	/// Facebook Bind Game Object
	/// </summary>
	private GameObject facebookBindObj;

	/// <summary>
	/// Safety GameObject
	/// </summary>
	private GameObject safetyPopup = null;

	/// <summary>
	/// error_popup GameObject
	/// </summary>
	private GameObject errorPopup = null;

	/// <summary>
	/// resume_popup GameObject
	/// </summary>
	private GameObject resumePopup = null;

	/// <summary>
	/// title_root GameObject property
	/// </summary>
	[SerializeField]
	private GameObject title_root = null;

	/// <summary>
	/// download_root GameObject
	/// </summary>
	[SerializeField]
	private GameObject download_root = null;

	/// <summary>
	/// Info text in the full download window; SHOW fills it from a translated string only on the
	/// first full download.
	/// </summary>
	[SerializeField]
	private UILabel download_root_info = null;

	/// <summary>
	/// download_tips_root GameObject
	/// </summary>
	[SerializeField]
	private GameObject download_tips_root = null;

	/// <summary>
	/// titlePopup_Rc GameObject property
	/// </summary>
	[SerializeField]
	private GameObject titlePopupRc = null;

	/// <summary>
	/// webView_Rc GameObject property
	/// </summary>
	[SerializeField]
	private GameObject webViewRc = null;

	/// <summary>
	/// cachePopup_Rc GameObject property
	/// </summary>
	[SerializeField]
	private GameObject cachePopupRc = null;

	/// <summary>
	/// transferPopup_Rc GameObject property
	/// </summary>
	[SerializeField]
	private GameObject transferPopupRc = null;

	/// <summary>
	/// Prefab for the popup that asks for a password and then issues a transfer code (menu button
	/// 5).
	/// </summary>
	[SerializeField]
	private GameObject transferIssuePopupRc = null;

	/// <summary>
	/// errorPopup GameObject
	/// </summary>
	[SerializeField]
	private GameObject errorPopupRc = null;

	/// <summary>
	/// resumePopup GameObject
	/// </summary>
	[SerializeField]
	private GameObject resumePopupRc = null;

	/// <summary>
	/// FacebookGameObject
	/// </summary>
	[SerializeField]
	private GameObject facebookPopupRc = null;

	/// <summary>
	/// FacebookBindGameObject
	/// </summary>
	[SerializeField]
	private GameObject facebookBindPopupRc = null;

	/// <summary>
	/// ecomodePopup GameObject property
	/// </summary>
	[SerializeField]
	private GameObject ecomodePopup = null;

	/// <summary>
	/// optionTransferPopup GameObject property
	/// </summary>
	[SerializeField]
	private GameObject optionTransferPopup = null;

	/// <summary>
	/// info_root GameObject
	/// </summary>
	[SerializeField]
	private GameObject info_root = null;

	/// <summary>
	/// info_root window title label
	/// </summary>
	[SerializeField]
	private UILabel infoTitle = null;

	/// <summary>
	/// info_root window message label
	/// </summary>
	[SerializeField]
	private UILabel infoMessage = null;

	/// <summary>
	/// transfer id input data
	/// </summary>
	private InputObject input_id = null;

	/// <summary>
	/// transfer pass input data
	/// </summary>
	private InputObject input_pass = null;
	
	/// <summary>
	/// FacebookToggle
	/// </summary>
	[SerializeField]
	private UICompositeToggle facebookToggle = null;

	/// <summary>
	/// seq of tips
	/// </summary>
	private TIPS tips_seq;

	/// <summary>
	/// count of tips
	/// </summary>
	private int tips_count;

	/// <summary>
	/// index of tips
	/// </summary>
	private int tips_index;

	/// <summary>
	/// tips show time min
	/// </summary>
	private int tips_show_sec_min = 120;

	/// <summary>
	/// tips show time max
	/// </summary>
	private int tips_show_sec_max = 600;

	/// <summary>
	/// Cache for the AssetFileManager singleton; filled on first access through assetFileManager.
	/// </summary>
	AssetFileManager m_AssetFileManager = null;
	/// <summary>
	/// The first read fetches the singleton and stores it in m_AssetFileManager; later reads reuse
	/// the stored field.
	/// </summary>
	public AssetFileManager assetFileManager { get { return m_AssetFileManager ?? (m_AssetFileManager = SingletonMonoBehaviour<AssetFileManager>.Instance); } }

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		// Wires both title buttons to okButtonCallback before Start runs; callBackParam 0 marks
		// the start button and 1 the support button.
		seq = SEQ.IDLE;
		ButtonObject bt = title_root.transform.Find("btn_start").GetComponent<ButtonObject>();
		bt.callBack = okButtonCallback;
		bt.callBackParam = 0;
		ButtonObject bt2 = title_root.transform.Find("bg_img/btn_support").GetComponent<ButtonObject>();
		bt2.callBack = okButtonCallback;
		bt2.callBackParam = 1;
		// Shows the bundle version string on the title background.
		string version = ServerClient.BundleVersion;
		MenuUtil.LabelText(title_root, "bg_img/version", "Version " + version, false);

		// On 5:8 screens the background fills the full view and the start button width scales by
		// fr; for example, fr 1.2 gives (int)(776 × 1.2) = 931 px at a height of 90.
		if (RootViewController.aspect5x8)
		{
			MenuUtil.WidgetSize(title_root, "bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(title_root, "btn_start/btn_bg", (int)(776 * RootViewController.fr), 90);
		}
		
		// ログイン
		this.facebookToggle.booleanValue = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin();
	}

	/// <summary>
	/// Static, so it survives the reload of MpTitle after a successful transfer. On that reload
	/// Start requests the user profile and SHOW refreshes the patch files, and SHOW then clears the
	/// flag.
	/// </summary>
	private static bool backTitleFromeTransfer = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Reset on every scene start, so returning to the title always needs a fresh tap.
		seq = SEQ.START;
		bStart = false;
		bStartReady = false;

		// On an existing connection error nothing is requested. START still shows the title, but
		// SHOW never leaves its first phase while AppConnectError is set.
		if (SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError) {
			return;
		}

		SingletonMonoBehaviour<RootController>.Instance.StartServer (false);
		// If FirstConnected was set by an earlier END or resume, only maintenance, version and
		// config requests are queued. Otherwise, including after a transfer clears the flag,
		// StartSequence runs.
		if (SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MAINTENANCE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.VERSION_CHECK);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CONFIG);
		} else {
			SingletonMonoBehaviour<ServerClient>.Instance.StartSequence ();
		}
		
		// After a transfer reload, the user profile is requested in addition to the sequence
		// above.
		if (backTitleFromeTransfer) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
		}
		
		// Shows the connecting popup; SHOW waits for IsBusyUI to clear before the title accepts
		// taps.
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow (true);
	}

	/// <summary>
	/// Does nothing on pause. On resume it waits one frame, then for config data, then for the MENU
	/// state, and only then reads any URL-scheme parameters for GALLEREX connect.
	/// </summary>
	IEnumerator OnApplicationPause (bool isPaused)
	{
		if (isPaused)
		{
			yield break;
		}

		yield return null;

		// Config may not be loaded right after a resume, so this polls each frame until
		// SCAPI_Config.Data exists.
		while (SCAPI_Config.Data == null)
		{
			yield return null;
		}

		// Config flag; 0 skips both the mapping and the transfer handling.
		if (SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0)
		{
			yield break;
		}

		// Waiting for MENU means the result popup appears over the open title menu and seqNext
		// captures MENU.
		while (this.seq != SEQ.MENU)
		{
			yield return null;
		}

		// An empty string means no mapping request is pending.
		var gallerexConnectMappingParam = UrlSchemeManager.CheckGallerexConnectMappingParam();

		// Checks for a mapping request and then for a transfer request. If both are present, the
		// second overwrites seq, and seqNext then holds WAIT_GALLEREX_CONNECT_MAPPING rather than
		// MENU.
		if (gallerexConnectMappingParam != string.Empty)
		{
			// The parameter is sent with the register request; WAIT_GALLEREX_CONNECT_MAPPING then
			// shows the result once the server is idle.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER, gallerexConnectMappingParam);
			this.seqNext = this.seq;
			this.seq = SEQ.WAIT_GALLEREX_CONNECT_MAPPING;
		}

		var gallerexConnectTransferParam = UrlSchemeManager.CheckGallerexConnectTransferParam();

		if (gallerexConnectTransferParam != string.Empty)
		{
			// If this succeeds, WAIT_GALLEREX_CONNECT_TRANSFER reloads the title scene the same
			// way a code transfer does.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_TRANSFER, gallerexConnectTransferParam);
			this.seqNext = this.seq;
			this.seq = SEQ.WAIT_GALLEREX_CONNECT_TRANSFER;
		}
	}

	/// <summary>
	/// 開始ボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void okButtonCallback (int idx, int param)
	{
		// param 0 is the start button; any other value comes from the support button.
		switch (param) {
		case 0:
			// Taps are ignored until SHOW has finished its checks and set bStartReady.
			if (bStartReady == true) {
				// A needed download after the tutorial gacha, before the first full download has
				// finished, shows a confirmation window first; infoOkButtonCallback then sets
				// bStart.
				bool needDownload = assetFileManager.CheckDownloadFile();
				if(needDownload && SaveData.Data.bTutorialGacha && !SaveData.Data.isFirstDownloadComplete) {
					MenuUtil.SetBool(info_root, null, "switch", true);
					infoTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_title");
					infoMessage.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_message");
				}
				else if(needDownload && SaveData.Data.bTutorialGacha && !SaveData.Data.isUnity5AssetBundleDownloadComplete) {
					MenuUtil.SetBool(info_root, null, "switch", true);
					infoTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_unity5_title");
					infoMessage.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_unity5_message");
				}
				else {
					// No confirmation is needed; the next SHOW frame picks up bStart once the
					// server is idle.
					bStart = true;
				}
			}
			break;
		default:
			// The support menu opens only from SHOW. It switches the existing title popup back on,
			// or creates it the first time.
			if (seq == SEQ.SHOW) {
				if (titlePopup != null) {
					MenuUtil.SetBool (titlePopup, null, "switch", true);
				} else {
					titlePopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), titlePopupRc);
				}
				// MENU lets selectButtonCallback accept presses and lets OnApplicationPause
				// continue.
				seq = SEQ.MENU;
				ButtonObject bt = titlePopup.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				// Every popup button goes to selectButtonCallback with its index as callBackParam;
				// 0 is close and is also the back action.
				bt.callBack = selectButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				ButtonObject bt1 = titlePopup.transform.Find ("pos/Table/btn_01").GetComponent<ButtonObject> ();
				bt1.callBack = selectButtonCallback;
				bt1.callBackParam = 1;
				ButtonObject bt2 = titlePopup.transform.Find ("pos/Table/btn_02").GetComponent<ButtonObject> ();
				bt2.callBack = selectButtonCallback;
				bt2.callBackParam = 2;
				ButtonObject bt3 = titlePopup.transform.Find ("pos/Table/btn_03").GetComponent<ButtonObject> ();
				bt3.callBack = selectButtonCallback;
				bt3.callBackParam = 3;
				ButtonObject bt4 = titlePopup.transform.Find ("pos/Table/btn_04").GetComponent<ButtonObject> ();
				bt4.callBack = selectButtonCallback;
				bt4.callBackParam = 4;
				ButtonObject bt5 = titlePopup.transform.Find ("pos/Table/btn_05").GetComponent<ButtonObject> ();
				bt5.callBack = selectButtonCallback;
				bt5.callBackParam = 5;
				ButtonObject bt6 = titlePopup.transform.Find ("pos/Table/btn_06").GetComponent<ButtonObject> ();
				bt6.callBack = selectButtonCallback;
				bt6.callBackParam = 6;
				ButtonObject bt7 = titlePopup.transform.Find ("pos/Table/btn_07").GetComponent<ButtonObject> ();
				bt7.callBack = selectButtonCallback;
				bt7.callBackParam = 7;

				// Buttons 6 and 7 are hidden unless the server reports a released version and
				// GALLEREX connect is enabled in config.
				if (!SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion || SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0)
				{
					bt6.gameObject.SetActive(false);
					bt7.gameObject.SetActive(false);
				}

				// Before the tutorial gacha, button 5 (transfer code issue) and button 6 are
				// hidden as well.
				if (!SaveData.Data.bTutorialGacha)
				{
					bt6.gameObject.SetActive(false);
					bt5.gameObject.SetActive(false);
				}

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			}
			break;
		}
	}

	/// <summary>
	/// プライバシーポリシ・操作に関する情報のWebViewを閉じる
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void webCloseButtonCallback (int idx, int param)
	{
		// Closes the web view only if one is open and shows the title menu again; the NG sound
		// plays in either case.
		if (webView != null) {
			MenuUtil.SetBool (webView, null, "switch", false);
			MenuUtil.DestroyObject (webView, 10);
			// Clearing the field lets SHOW's Escape check work again and makes the next
			// support-page open create a fresh view.
			webView = null;
			MenuUtil.SetBool (titlePopup, null, "switch", true);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
	}

	/// <summary>
	/// キャッシュデリートボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void cacheButtonCallback (int idx, int param)
	{
		// param 0 (No) only closes the popup; param 1 (Yes) clears the local caches and restarts
		// sound. The title menu is shown again in both cases.
		if (cachePopup != null) {
			MenuUtil.SetBool (cachePopup, null, "switch", false);
			MenuUtil.DestroyObject (cachePopup, 10);
			cachePopup = null;
			switch (param) {
			case 0:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;//No
			case 1:
				// Sound is reset before the asset data is deleted. It is reloaded only if asset
				// bundles still report ready after the delete, and BGM 0 restarts either way.
				SingletonMonoBehaviour<SoundManager>.Instance.Reset ();
				assetFileManager.DeleteData ();
				SingletonMonoBehaviour<WebFileManager>.Instance.DeleteData ();
				// The patch file list is refreshed after the delete, the same step SHOW takes
				// after a transfer reload.
				SCAPI_Config.UpdatePatchFiles();
				if (assetFileManager.AssetBundleReady) {
					SingletonMonoBehaviour<SoundManager>.Instance.Load ();
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (0);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;//Yes
			}
			MenuUtil.SetBool (titlePopup, null, "switch", true);
		}
	}

	/// <summary>
	/// トランスファーコードのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void transferButtonCallback (int idx, int param)
	{
		if (transferPopup != null) {
			// param 0 closes the popup and returns to the title menu; param 1 submits the entered
			// code and password.
			switch (param) {
			case 0:
				MenuUtil.SetBool (transferPopup, null, "switch", false);
				MenuUtil.DestroyObject (transferPopup, 10);
				MenuUtil.SetBool (titlePopup, null, "switch", true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;//NO
			case 1:
				ServerClient server = SingletonMonoBehaviour<ServerClient>.Instance;
				// A field that RequestString turns into an empty string is replaced with "error",
				// so a request is still sent and WAIT_NET reports the server's result.
				if (string.IsNullOrEmpty(ServerClient.RequestString(input_id.InputString))) input_id.InputString = "error";
				if (string.IsNullOrEmpty(ServerClient.RequestString(input_pass.InputString))) input_pass.InputString = "error";
				// Code and password are handed over through ServerClient fields before the
				// USER_TRANSFER request is queued.
				server.TRANSFER_CODE = ServerClient.RequestString (input_id.InputString);
				server.TRANSFER_PASSWORD = ServerClient.RequestString (input_pass.InputString);
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_TRANSFER);
				// WAIT_NET polls until the server is idle and then reads
				// SCAPI_Transfer.Data.RESULT.
				seq = SEQ.WAIT_NET;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
                break;//OK
			}
		}
	}

	/// <summary>
	/// APP安全モードボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void ecoButtonCallback (int idx, int param)
	{
		if (safetyPopup != null) {
			MenuUtil.SetBool (safetyPopup, null, "switch", false);
			MenuUtil.DestroyObject (safetyPopup, 10);
			safetyPopup = null;
			MenuUtil.SetBool (titlePopup, null, "switch", true);
			// Every param closes the popup and shows the menu. 1 clears LOW_SPEC (normal mode), 2
			// sets it (eco mode), and any other value only plays the NG sound.
			switch (param) {
			default:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				break;//No
			case 1:
				SaveData.ClearFlag (SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;//Normal
			case 2:
				SaveData.SetFlag (SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				break;//Eco
			}
		}
	}

	/// <summary>
	/// Facebookのボタンコールバック（ログインしていなかったとき用）
	/// </summary>
	public void facebookBindButtonCallback()
	{
	}

	/// <summary>
	/// Facebookの利用しないボタンコールバック
	/// </summary>
	public void facebookNoBindButtonCallback(int idx, int param)
	{
	}

	/// <summary>
	/// Facebookのボタンコールバック
	/// </summary>
	public void facebookOpenButtonCallBack()
	{
		
		// Creates a new Facebook popup on each call; only its No button is wired, to
		// facebookCloseButtonCallback.
		this.facebookObj = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_Center_Center"), this.facebookPopupRc);
		
		if (this.facebookObj!= null) {
			//Content_Rcと同じ階層のレイヤーを設定する
			MenuUtil.SetLayer (this.facebookObj, this.facebookPopupRc.layer);
			MenuUtil.SetBool (this.facebookObj, null, "switch", true);
			ButtonObject bt = this.facebookObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			bt.callBack = this.facebookCloseButtonCallback;

		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
	}

	/// <summary>
	/// 閉じるボタンのコールバック.
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void facebookCloseButtonCallback(int idx, int param)
	{
		if (this.facebookObj != null) {
			MenuUtil.SetBool (this.facebookObj, null, "switch", false);
			MenuUtil.DestroyObject (this.facebookObj, 10);
			this.facebookObj = null;
		}
		// Resyncs the toggle with the current login state, which may have changed while the popup
		// was open.
		this.facebookToggle.booleanValue = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
	}
	
	/// <summary>
	/// メニューボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void selectButtonCallback (int idx, int param)
	{
		// Menu buttons act only while the title menu is open and its popup exists.
		if (seq != SEQ.MENU) {
			return;
		}
		if (titlePopup == null) {
			return;
		}
		switch (param) {
		// Close hides the menu and returns to SHOW, where the start tap and Escape work again.
		case 0:
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			seq = SEQ.SHOW;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			break;
		case 1:
			// Transfer entry: both fields take up to 10 ASCII characters, and the menu stays
			// hidden until the popup's No button.
			transferPopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), transferPopupRc);
			if (transferPopup != null) {
				ButtonObject bt = transferPopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
				bt.callBack = transferButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				bt = transferPopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
				bt.callBack = transferButtonCallback;
				bt.callBackParam = 1;
				Transform it = transferPopup.transform.Find ("pos/id_input/input_txt");
				input_id = it.GetComponent<InputObject> ();
				input_id.MaxText = 10;
				input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				it = transferPopup.transform.Find ("pos/pass_input/input_txt");
				input_pass = it.GetComponent<InputObject> ();
				input_pass.MaxText = 10;
				input_pass.keyboardType = TouchScreenKeyboardType.ASCIICapable;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 2:
			// Cache delete confirmation; No is also bound to the back action.
			cachePopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), cachePopupRc);
			if (cachePopup != null) {
				//Content_Rcと同じ階層のレイヤーを設定する
				MenuUtil.SetLayer (cachePopup, cachePopupRc.layer);
				ButtonObject bt = cachePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
				bt.callBack = cacheButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				bt = cachePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
				bt.callBack = cacheButtonCallback;
				bt.callBackParam = 1;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 3:
			// Support web view. Headers carry the app version, the invite code as user id and the
			// OS version, and then the configured URL loads.
			webView = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), webViewRc);
			if (webView != null) {
				//Content_Rcと同じ階層のレイヤーを設定する
				MenuUtil.SetLayer(webView, webViewRc.layer);
				WebViewController webviewCont = webView.GetComponentInChildren<WebViewController> ();
				webviewCont.ClearHeader ();
				webviewCont.AddHeader ("X-APP-VERSION", ServerClient.AppVersion.ToString ());
				webviewCont.AddHeader ("X-USER-ID", SaveData.Data.INVITE_CODE);
				webviewCont.AddHeader ("X-OS-VERSION", SystemInfo.operatingSystem);
				webviewCont.LoadUrl (SCAPI_Config.Data.GAME_CONFIG.webview_url_cs);
				MenuUtil.SetBool (webView, null, "switch", true);
				ButtonObject bt = webView.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				bt.callBack = webCloseButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 4:
			// Eco mode popup. Its text and on/off images reflect the current LOW_SPEC flag; for
			// example, with the flag set, btn_eco shows img_on and btn_normal shows img_off.
			safetyPopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), ecomodePopup);
			if (safetyPopup != null) {
				MenuUtil.LabelText (safetyPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_title"), false);
				MenuUtil.LabelText (safetyPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_txt") + "\n\n" + (SaveData.TestFlag (SaveData.SYSTEM_FLAG.LOW_SPEC) ? SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_now_eco") : SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_now_normal")), false);
				MenuUtil.LabelText (safetyPopup, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_btn_eco"), false);
				MenuUtil.LabelText (safetyPopup, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "eco_btn_normal"), false);
				if (SaveData.TestFlag (SaveData.SYSTEM_FLAG.LOW_SPEC)) {
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_on", true);
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_off", false);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_on", false);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_off", true);
				} else {
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_on", false);
					MenuUtil.Active (safetyPopup, "pos/btn_eco/img_off", true);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_on", true);
					MenuUtil.Active (safetyPopup, "pos/btn_normal/img_off", false);
				}
				ButtonObject bt = safetyPopup.transform.Find ("pos/btn_close").GetComponent<ButtonObject> ();
				bt.callBack = ecoButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				bt = safetyPopup.transform.Find ("pos/btn_normal").GetComponent<ButtonObject> ();
				bt.callBack = ecoButtonCallback;
				bt.callBackParam = 1;
				bt = safetyPopup.transform.Find ("pos/btn_eco").GetComponent<ButtonObject> ();
				bt.callBack = ecoButtonCallback;
				bt.callBackParam = 2;
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 5: // トランスファーコード取得処理
			// Transfer code issue: asks for a password, sends USER_TRANSFER_PASSWORD, then shows
			// the issued code.
			transferIssuePopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), transferIssuePopupRc);
			if (transferIssuePopup != null)
			{
				// パスワード入力欄の初期状態を設定しておく
				Transform it = transferIssuePopup.transform.Find("pos_/group/id_input/input_txt");
				// input_id and input refer to the same InputObject on input_txt, which is cleared
				// to empty.
				this.input_id = it.GetComponent<InputObject>();
				input_id.MaxText = 10;
				input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				var input = it.GetComponent<InputObject>();
				input.MaxText = 10;
				input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				input.InputString = string.Empty;
				var label = it.GetComponent<UILabel>();
				if (label != null) {
					label.text = input.InputString;
				}
				
				// 「いいえ」のボタン処理
				ButtonObject bt = transferIssuePopup.transform.Find ("pos_/group/btn_no").GetComponent<ButtonObject> ();
				// No closes the issue popup and shows the menu again; seq stays MENU.
				bt.callBack = (_, __) => {
					MenuUtil.SetBool (this.transferIssuePopup, null, "switch", false);
					MenuUtil.DestroyObject (this.transferIssuePopup, 10);
					MenuUtil.SetBool (titlePopup, null, "switch", true);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
				};

				// 「はい」ボタン処理
				bt = transferIssuePopup.transform.Find ("pos_/group/btn_yes").GetComponent<ButtonObject> ();
				// An empty password shows the code-0 message from ShowErrorPopup, and no request
				// is sent.
				bt.callBack = (_, __) => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
					if (String.IsNullOrEmpty(input.InputString))
					{
						this.ShowErrorPopup(0);
						return;
					}
					
					SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = input.InputString;
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_TRANSFER_PASSWORD);	
					// OnSuccess and OnError are reassigned on the shared API entry for this
					// sequence on every Yes press, so only the latest pair applies.
					var api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.USER_TRANSFER_PASSWORD];
					api.OnSuccess = () => {
						// On success seq becomes SHOW, the issue popup is switched off and the
						// code board is built as its child.
						this.seq = SEQ.SHOW;			
						MenuUtil.SetBool (this.transferIssuePopup, null, "switch", false);
						this.showTransferCodePopup(this.transferIssuePopup);
					};
					api.OnError = () => {
						// On error ShowErrorPopup picks its message from the server's RESULT code.
						this.ShowErrorPopup(SCAPI_TransferCode.Data.RESULT);
					};
				};
			}
			MenuUtil.SetBool (titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 6:
			// Buttons 6 and 7 only play the OK sound here.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		case 7:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			break;
		}
	}

	/// <summary>
	///     開始ボタンでデータDL確認OK.
	/// </summary>
	public void infoOkButtonCallback()
	{
		// Confirms the download notice; because bStart is set, the next SHOW frame begins the
		// download.
		MenuUtil.SetBool(info_root, null, "switch", false);
		bStart = true;
	}

	/// <summary>
	///     開始ボタンでデータDL確認キャンセル.
	/// </summary>
	public void infoCancelButtonCallback()
	{
		// Cancel only hides the window; bStart stays false, so the title waits for another tap.
		MenuUtil.SetBool(info_root, null, "switch", false);
	}

	/// <summary>
	/// トランスファーコードと暗証番号の表示ボード.
	/// </summary>
	/// <param name="parent"></param>
	private void showTransferCodePopup(UnityEngine.GameObject parent) {
		// Shows the issued code, password and expiry from ServerClient and SCAPI_TransferCode. Its
		// OK button closes the issue popup and this board and leaves the title menu off, which
		// matches seq already being SHOW.
		GameObject obj = NGUITools.AddChild(parent, this.optionTransferPopup);
		MenuUtil.SetLayer(obj, this.optionTransferPopup.layer);
		ButtonObject bt = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (bt != null) {
			bt.callBack = (_, __) => {
				MenuUtil.SetBool (this.transferIssuePopup, null, "switch", false);
				MenuUtil.DestroyObject (this.transferIssuePopup, 10);
				MenuUtil.SetBool (this.titlePopup, null, "switch", false);
				MenuUtil.SetBool (obj, null, "switch", false);
			};
		}
		MenuUtil.LabelText(obj, "pos/code/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_CODE, false);
		MenuUtil.LabelText(obj, "pos/password/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD, false);
		MenuUtil.LabelText(obj, "pos/validity/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString(SCAPI_TransferCode.Data.TRANSFER_EXPIRE), false);
		MenuUtil.SetBool(obj, null, "switch", true);
	}

	/// <summary>
	///     エラー時の表示ボード.
	/// </summary>
	private void ShowErrorPopup(Int32 errorCode) {
		// Error board for the transfer-code issue flow. errorCode 0 is the local empty-password
		// case; the other values come from the server's RESULT.
		errorPopup = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_Center_Center"), this.errorPopupRc);
		MenuUtil.SetLayer(errorPopup, this.errorPopupRc.layer);
		ButtonObject bt = this.errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
		if (bt != null) {
			bt.callBack = (_, __) => {
				MenuUtil.SetBool (this.errorPopup, null, "switch", false);
				MenuUtil.DestroyObject (this.errorPopup, 10);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				this.seq = SEQ.MENU;	
			};
		}
		var messagedata = SingletonMonoBehaviour<MessageData>.Instance;
		switch (errorCode)
		{
			case 0:
				MenuUtil.LabelText (errorPopup, "pos/title_txt", messagedata.Get ("menu", "dt_error"), false);
				MenuUtil.LabelText (errorPopup, "pos/txt", messagedata.Get ("menu", "dt_error_code"), false);
				break;			
			// These four codes share the illegal-code message, -1312 uses the same terms text as
			// WAIT_NET, and any other code gets the network error text.
			case -9002:
			case -9001:
			case -9999:
			case -9112:
				MenuUtil.LabelText (errorPopup, "pos/title_txt", messagedata.Get ("menu", "dt_error"), false);
				MenuUtil.LabelText (errorPopup, "pos/txt", messagedata.Get ("menu", "dt_error_code_illegal"), false);
				break;			
			case -1312:
				MenuUtil.LabelText (errorPopup, "pos/title_txt", messagedata.Get ("menu", "dt_error"), false);
				MenuUtil.LabelText (errorPopup, "pos/txt", messagedata.Get ("menu", "dt_error_code_term"), false);
				break;
			default:
				MenuUtil.LabelText (errorPopup, "pos/title_txt", messagedata.Get ("menu", "dt_error"), false);
				MenuUtil.LabelText (errorPopup, "pos/txt", messagedata.Get ("menu", "dt_error_net"), false);
				break;
		}
		// With seq at SHOW, menu buttons are ignored until this popup's OK button sets MENU again.
		this.seq = SEQ.SHOW;
		MenuUtil.SetBool(errorPopup, null, "switch", true);
	}

	/// <summary>
	/// 入力テキストのコールバック
	/// </summary>
	/// <param name="str">String</param>
	/// <param name="param">param</param>
	private void callbackInput (string str, int param)
	{
		// Switches on the btn_ok child under this object when input arrives.
		MenuUtil.Active (gameObject, "pos/btn_ok", true);
	}

	/// <summary>
	/// エラーが起きた時のボタンコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void errorButtonCallback (int idx, int param)
	{
		// Closes the transfer error popup from WAIT_NET, which sets MENU before showing it. The
		// transfer popup stays open for another attempt.
		if (seq != SEQ.MENU) {
			return;
		}
		if (errorPopup == null) {
			return;
		}
		MenuUtil.SetBool (errorPopup, null, "switch", false);
		MenuUtil.DestroyObject (errorPopup, 10);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
	}

	/// <summary>
	/// DL完了ボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void downloadReadyButtonCallback (int idx, int param)
	{
		// Closes the download-ready popup and waits 10 frames before DOWNLOADED_TO_START loads the
		// new assets.
		if (seq != SEQ.DOWNLOAD_END_POPUP) {
			return;
		}
		if (errorPopup == null) {
			return;
		}
		
		MenuUtil.SetBool (errorPopup, null, "switch", false);
		MenuUtil.DestroyObject (errorPopup, 10);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
		seqCount = 10;
		seq = SEQ.WAIT;
		seqNext = SEQ.DOWNLOADED_TO_START;
	}

	/// <summary>
	/// イベントのレジュームボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void eventResumeButtonCallback (int idx, int param)
	{
		// Yes (param 1) restarts the saved event. Any other value discards the saved play data and
		// event name and returns to SHOW after 10 frames.
		if (seq != SEQ.EVENT_RESUME_POPUP) {
			return;
		}
		MenuUtil.SetBool (resumePopup, null, "switch", false);
		MenuUtil.DestroyObject (resumePopup, 10);
		switch (param) {
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData (true);
			SaveData.Data.resumeEvent = string.Empty;
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			break;
		case 1:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			if (assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			// Event names containing "sp" start in dive_special mode; all others start in dive.
			if (SaveData.Data.resumeEvent.Contains("sp")) {
				SingletonMonoBehaviour<EventManager>.Instance.Start (SaveData.Data.resumeEvent, "dive_special", true);
			} else {
				SingletonMonoBehaviour<EventManager>.Instance.Start (SaveData.Data.resumeEvent, "dive", true);
			}
			seqCount = 10;
			seq = SEQ.WAIT;
			// EVENT_RESUME_POPUP_END then waits for the server before switching to MpEvent.
			seqNext = SEQ.EVENT_RESUME_POPUP_END;
			break;
		}
	}

	/// <summary>
	/// レジュームボタンのコールバック
	/// </summary>
	/// <param name="idx">index</param>
	/// <param name="param">param</param>
	private void resumeButtonCallback (int idx, int param)
	{
		// Stage version of the event prompt: No clears the play data, and Yes continues to MpStage
		// once the server is idle.
		if (seq != SEQ.RESUME_POPUP) {
			return;
		}
		MenuUtil.SetBool (resumePopup, null, "switch", false);
		MenuUtil.DestroyObject (resumePopup, 10);
		switch (param) {
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData (true);
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			break;
		case 1:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			if (assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.RESUME_POPUP_END;
			break;
		}
	}

	/// <summary>
	/// Tipsの更新
	/// </summary>
	private void updateTips ()
	{
		// Called every frame during a tips download. It cycles IDLE → OPEN (20 frames) → SHOW →
		// CLOSE (20 frames) → IDLE and loads the next tip on each pass.
		switch (tips_seq) {
		case TIPS.IDLE:
			string title = null, message = null, image = null;
			// tips_index is incremented after the call, so each IDLE pass asks for the next tip.
			SingletonMonoBehaviour <MenuSystem>.Instance.tips.GetTipsDownload (ref title, ref message, ref image, tips_index++);
			MenuUtil.LabelText (download_tips_root, "tips/tips_labels/tips_title", title, false);
			download_tips_root.transform.Find ("tips/tips_labels/tips_txt").GetComponent<TypewriterEffectEx> ().Reset (message);
			MenuUtil.Texture (download_tips_root, "image/hint_img", "hint/" + image);
			// The image panel is switched on only when GetTipsDownload returned an image name.
			if (image != null) MenuUtil.SetBool (download_tips_root, null, "img_switch", true);
			MenuUtil.SetBool (download_tips_root, null, "txt_switch", true);

			tips_count = 20;
			tips_seq = TIPS.OPEN;
			break;

		case TIPS.OPEN:
			if (--tips_count <= 0) {
				tips_seq = TIPS.SHOW;
				// From here tips_count counts down the show time, starting at tips_show_sec_max
				// (600).
				tips_count = tips_show_sec_max;
			}
			break;

		case TIPS.SHOW:
			--tips_count;
			// A tap closes the tip only after the minimum time. With max 600 and min 120, taps
			// count once tips_count ≤ 480, that is after 120 calls; without a tap the tip closes
			// at 0 after 600 calls.
			if (tips_count <= 0 || ( tips_count <= tips_show_sec_max - tips_show_sec_min && Input.GetMouseButtonDown (0) )) {
				tips_seq = TIPS.CLOSE;
				MenuUtil.SetBool (download_tips_root, null, "img_switch", false);
				MenuUtil.SetBool (download_tips_root, null, "txt_switch", false);
				tips_count = 20;
			}
			break;

		case TIPS.CLOSE:
			// After the 20-call close, the next call loads a new tip in IDLE.
			if (--tips_count <= 0) {
				tips_seq = TIPS.IDLE;
			}
			break;
		}
	}
	
	/// <summary>
	/// SDKからのレスポンス待ち
	/// </summary>
	/// <returns>true：レスポンス待ち, false：レスポンス待ち完了</returns>
	private bool WaitSDKResponse() {
		// Returns false once all four Logo flags are set; until then Update returns early every
		// frame.
		if(Logo.bSDKVersionCheck && Logo.bGameVersionCheck && Logo.bFastRegister && Logo.bFastLogin) {
			return false;
		}
		
		if(--this.inner_count <= 0) {
			this.inner_count = 60;
		}
		
		if(this.inner_tick >= 600) {
			Debug.LogError ("WaitSDKResponse - Dead Loop");
			this.inner_tick = 0;
		}
		
		return true;
	}
	
	/// <summary>
	/// SDKレスポンス待ちのカウンタ
	/// </summary>
	private int inner_count = 60;

	/// <summary>
	/// SDKレスポンス待ちの経過カウンタ
	/// </summary>
	private int inner_tick;

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// Nothing advances, not even START, while the SDK checks are pending.
		if(WaitSDKResponse()) {
			return;
		}
		
		switch (seq) {
		case SEQ.WAIT_NET:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				// RESULT 1 is success for the USER_TRANSFER request.
				if (SCAPI_Transfer.Data.RESULT == 1) {
					seq = SEQ.SHOW;
					// FirstConnected false and the static flag make the reloaded title run
					// StartSequence and request the user profile. Clearing isFirstDownloadComplete
					// makes the next start show the download notice and the full download window
					// whenever a download is needed.
					SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
					Title.backTitleFromeTransfer = true;
					SaveData.Data.isFirstDownloadComplete = false;
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpTitle", false);
				} else {
					// On failure, an error popup opens over the still-open transfer popup; unknown
					// codes use the same text as -1301.
					errorPopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), this.errorPopupRc);
					MenuUtil.SetLayer (this.errorPopup, this.errorPopupRc.layer);
					MenuUtil.LabelText (this.errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_ok_btn"), false);
					MenuUtil.LabelText (this.errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_title"), false);
					switch (SCAPI_Transfer.Data.RESULT) {
					default:
					case -1301:
					case -9002: // 個体識別情報が取得できませんでした（権限なし）。
						MenuUtil.LabelText (this.errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1301"), false);
						break;
					case -1304: // トランスファーコード もしくは暗証番号が間違っています。
						MenuUtil.LabelText (this.errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1304"), false);
						break;
					case -1305: // 対象のユーザーの作成したデータが存在しませんでした。
						MenuUtil.LabelText (this.errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_error_txt_1305"), false);
						break;
					case -1312: // 利用規約に同意していない
						MenuUtil.LabelText (this.errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "dt_error_code_term"), false);
						break;
					}
					ButtonObject bt = this.errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
					bt.callBack = this.errorButtonCallback;
					bt.callBackParam = 0;
					bt.enableBack ();
					MenuUtil.SetBool (this.errorPopup, null, "switch", true);
					// MENU is the state errorButtonCallback requires before it closes this popup.
					seq = SEQ.MENU;
				}
			}
			break;
		case SEQ.WAIT_GALLEREX_CONNECT_MAPPING:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				var popup = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_Center_Center"), this.errorPopupRc);
				MenuUtil.SetLayer(popup, this.errorPopupRc.layer);

				// Both success and failure show a popup; a failure formats the numeric RESULT into
				// sc_error_s.
				switch (SCAPI_GallerexConnectRegister.Data.RESULT)
				{
					case 1:
						MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping"), false);
						MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping_txt"), false);
						break;
					default:
						MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"), false);
						MenuUtil.LabelText(popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectRegister.Data.RESULT.ToString()), false);
						break;
				}

				var bt = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (bt != null)
				{
					bt.callBack = (_, __) => {
						MenuUtil.SetBool(popup, null, "switch", false);
						MenuUtil.DestroyObject(popup, 10);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						// The OK button returns to MENU, the state the URL-scheme requests are
						// sent from (see OnApplicationPause).
						this.seq = SEQ.MENU;
					};
				}

				// The machine holds in WAIT_GALLEREX_CONNECT_POPUP until OK is pressed.
				this.seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
				MenuUtil.SetBool(popup, null, "switch", true);
			}
			break;
		case SEQ.WAIT_GALLEREX_CONNECT_TRANSFER:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				// Success reloads the title exactly like a successful code transfer in WAIT_NET.
				switch (SCAPI_GallerexConnectTransfer.Data.RESULT)
				{
					case 1:
						seq = SEQ.SHOW;
						SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
						Title.backTitleFromeTransfer = true;
						SaveData.Data.isFirstDownloadComplete = false;
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
						break;
					default:
						{
							var popup = NGUITools.AddChild(UnityEngine.GameObject.Find("Panel_Center_Center"), this.errorPopupRc);
							MenuUtil.SetLayer(popup, this.errorPopupRc.layer);

							MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"), false);
							MenuUtil.LabelText(popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectTransfer.Data.RESULT.ToString()), false);

							var bt = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
							if (bt != null)
							{
								bt.callBack = (_, __) => {
									MenuUtil.SetBool(popup, null, "switch", false);
									MenuUtil.DestroyObject(popup, 10);
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
									// OK returns to the state saved when the request was sent,
									// normally MENU.
									this.seq = this.seqNext;
								};
							}

							this.seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
							MenuUtil.SetBool(popup, null, "switch", true);
						}
						break;
				}
			}
			break;
		case SEQ.WAIT_GALLEREX_CONNECT_POPUP:
			break;
		case SEQ.MENU:
			break;
		case SEQ.WAIT:
			// For example, with seqCount 10 the switch to seqNext happens on the tenth Update
			// after entering WAIT.
			if (--seqCount <= 0) {
				seq = seqNext;
			}
			break;
		case SEQ.IDLE:
			break;
		case SEQ.START:
			// Shows the title and starts BGM 0, loading sound first only if asset bundles are
			// ready, then holds for 60 frames before SHOW.
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			seqCount = 60;
			MenuUtil.SetBool (title_root, null, "switch", true);
			if (assetFileManager.AssetBundleReady) {
				SingletonMonoBehaviour<SoundManager>.Instance.Load ();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM (0);
			break;
		case SEQ.SHOW:
			// First phase: once the connect UI is idle and there is no connection error, loads
			// data if no download is pending, then chooses between the resume prompts and enabling
			// the start tap.
			if (bStartReady == false) {
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI () && !SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError) {
					if (!assetFileManager.NeedDownloadFile ()) {
						if (assetFileManager.UseAssetBundle) {
							SingletonMonoBehaviour<RootController>.Instance.Load (false);
						}
						SingletonMonoBehaviour<SoundManager>.Instance.Load ();
					}
					if (backTitleFromeTransfer) {
						// ローカルのリソース一通り消したが状態チェックが通ってしまい、すでに存在する前提で処理を行い落ちる問題の對策
						SCAPI_Config.UpdatePatchFiles();
					}
					// Cleared after its one use, so later scene starts skip the profile request
					// and the patch refresh.
					backTitleFromeTransfer = false;

					// A saved event name selects EVENT_RESUME. Saved play data overrides that with
					// RESUME, whose handler sends it back to EVENT_RESUME while resumeEvent is
					// set.
					if (!string.IsNullOrEmpty (SaveData.Data.resumeEvent)) {
						seq = SEQ.EVENT_RESUME;
					}

					if (SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData (true)) {
						seq = SEQ.RESUME;
						// With resume data present, assets are loaded even if a download is still
						// pending, because the resume path never enters DOWNLOAD.
						if (assetFileManager.NeedDownloadFile ()) {
							if (assetFileManager.UseAssetBundle) {
								SingletonMonoBehaviour<RootController>.Instance.Load (false);
							}
							SingletonMonoBehaviour<SoundManager>.Instance.Load ();
						}
					} else {
						// With no resume data, the tap prompt appears and bStartReady lets
						// okButtonCallback accept the start tap; it also moves this state to its
						// second phase.
						MenuUtil.SetBool (title_root, null, "tap_switch", true);
						bStartReady = true;
					}
				}
			} else {
				// Second phase: a start tap with the server idle either begins a download or goes
				// toward END.
				if (bStart == true && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("sys_start");
					MenuUtil.SetBool (title_root, null, "switch", false);
					MenuUtil.SetBool (title_root, null, "tap_switch", false);
					// Keeps the screen awake through the download; END restores the system
					// setting.
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					// A true result enters DOWNLOAD; download_type picks the window, 0 after the
					// tutorial gacha and 1 before it.
					if (assetFileManager.DownloadFile ()) {
						if(SaveData.Data.bTutorialGacha) {
							download_type = 0;
							if (!SaveData.Data.isFirstDownloadComplete) {
								download_root_info.text = EvtaFen.ClientTranslate.UI_Text_TW.title_download_root_info;
							}
						}
						else {
							download_type = 1;
						}
						switch (download_type) {
						case 0:
							MenuUtil.SetBool (download_root, null, "switch", true);
							break;
						default:
							MenuUtil.SetBool (download_tips_root, null, "switch", true);
							break;
						}
						seq = SEQ.DOWNLOAD;
					} else {
						if (assetFileManager.UseAssetBundle) {
							SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
						}
						// Even with nothing to download, the first start after the tutorial gacha
						// goes through DOWNLOADED_TO_START to load assets and marks the first
						// download done.
						if (SaveData.Data.bTutorialGacha && !SaveData.Data.isFirstDownloadComplete) {
							SaveData.Data.isFirstDownloadComplete = true;
							seq = SEQ.DOWNLOADED_TO_START;
						} else {
							seq = SEQ.END;
						}
					}
				} else {
					// bStart is dropped while the server is busy, so the tap has to be repeated.
					bStart = false;
					// Escape (the Android back key) opens the quit popup only when no web view,
					// active event or server popup is present.
					if(webView == null && SingletonMonoBehaviour<EventManager>.Instance != null && !SingletonMonoBehaviour<EventManager>.Instance.IsActive () &&
						SingletonMonoBehaviour<ServerClient>.Instance != null && !SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow () && Input.GetKeyDown(KeyCode.Escape))
					{
						SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
						seq = SEQ.QUIT_POPUP;
					}
				}
			}
			break;
		case SEQ.QUIT_POPUP:
			if (SingletonMonoBehaviour<MenuSystem>.Instance != null) {
				// Stays in QUIT_POPUP while UpdateConfirmQuit returns true; false returns to SHOW.
				if(!SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit()) {
					seq = SEQ.SHOW;
				}
			}
			break;
		case SEQ.DOWNLOAD:
			if (assetFileManager.IsLoading ()) {
				float progress = assetFileManager.Progress ();
				// Each file is 1/DownloadNum of the gauge, plus the current file's share. For
				// example, 4 files with 2 done and the current one at 0.5 gives 0.25×2 + 0.25×0.5
				// = 0.625, shown as "62.5%".
				float dl_rate = 1.0f / (assetFileManager.DownloadNum);
				// Clamped to 1, so the label never shows more than 100.0%.
				float gauge = Mathf.Min (dl_rate * assetFileManager.DownloadedNum + dl_rate * progress, 1.0f);
				float value = gauge * 100;
				switch (download_type) {
				case 0:
					MenuUtil.Gauge (download_root, "window/gauge/gauge", gauge);
					MenuUtil.LabelText (download_root, "window/gauge/download_value", value.ToString ("F1") + "%", false);
					break;
				default:
					MenuUtil.Gauge (download_tips_root, "download_bar/gauge/gauge", gauge);
					MenuUtil.LabelText (download_tips_root, "download_bar/gauge/download_value", value.ToString ("F1") + "%", false);
					updateTips ();
					break;
				}
			} else {
				switch (download_type) {
				case 0:
					MenuUtil.SetBool (download_root, null, "switch", false);
					break;
				default:
					MenuUtil.SetBool (download_tips_root, null, "switch", false);
					break;
				}
				MenuUtil.SetBool (title_root, null, "switch", true);
				seqCount = 10;
				seq = SEQ.WAIT;
				// Tips downloads (type 1) show a ready popup first. Full downloads (type 0) go
				// straight to DOWNLOADED_TO_START and mark both download flags complete.
				seqNext = (download_type == 1) ? SEQ.DOWNLOAD_END : SEQ.DOWNLOADED_TO_START;
				if(download_type == 0) {
					SaveData.Data.isFirstDownloadComplete = true;
					SaveData.Data.isUnity5AssetBundleDownloadComplete = true;
				}
			}
			break;
		case SEQ.DOWNLOAD_END:
			{
				// Runs once: builds the ready popup and moves to DOWNLOAD_END_POPUP, which idles
				// until downloadReadyButtonCallback.
				errorPopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), this.errorPopupRc);
				MenuUtil.SetLayer (this.errorPopup, this.errorPopupRc.layer);
				MenuUtil.LabelText (this.errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_ok_btn"), false);
				MenuUtil.LabelText (this.errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_download_ready_title"), false);
				MenuUtil.LabelText (this.errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_download_ready_text"), false);
				ButtonObject bt = this.errorPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
				bt.callBack = downloadReadyButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				MenuUtil.SetBool (this.errorPopup, null, "switch", true);
				seq = SEQ.DOWNLOAD_END_POPUP;
			}
			break;
		case SEQ.DOWNLOAD_END_POPUP:
			break;
		case SEQ.DOWNLOADED_TO_START:
			// With asset bundles in use, loads them and starts the user sequence before END.
			if (assetFileManager.UseAssetBundle) {
				SingletonMonoBehaviour<RootController>.Instance.Load (true);
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence ();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.Load ();
			seq = SEQ.END;
			break;
		case SEQ.EVENT_RESUME:
			// If the popup cannot be created, seq stays at EVENT_RESUME and creation is tried
			// again on the next frame.
			resumePopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), this.resumePopupRc);
			if (resumePopup != null) {
				MenuUtil.LabelText (resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_event_resume_title"), false);
				MenuUtil.LabelText (resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_event_resume_text"), false);
				ButtonObject bt = resumePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
				bt.callBack = eventResumeButtonCallback;
				bt.callBackParam = 0;
				bt.enableBack ();
				bt = resumePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
				bt.callBack = eventResumeButtonCallback;
				bt.callBackParam = 1;
				seq = SEQ.EVENT_RESUME_POPUP;
			}
			break;
		case SEQ.EVENT_RESUME_POPUP:
			break;
		case SEQ.EVENT_RESUME_POPUP_END:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				// FirstConnected true makes the next title Start queue only maintenance, version
				// and config.
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi ();
				SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpEvent", false);
				seq = SEQ.IDLE;
			}
			break;
		case SEQ.RESUME:
			// The stage resume popup appears only when no event is saved; otherwise the event
			// prompt takes priority.
			if (string.IsNullOrEmpty (SaveData.Data.resumeEvent)) {
				resumePopup = NGUITools.AddChild (UnityEngine.GameObject.Find ("Panel_Center_Center"), this.resumePopupRc);
				if (resumePopup != null) {
					MenuUtil.LabelText (resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_title"), false);
					MenuUtil.LabelText (resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_resume_text"), false);
					ButtonObject bt = resumePopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
					bt.callBack = resumeButtonCallback;
					bt.callBackParam = 0;
					bt.enableBack ();
					bt = resumePopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
					bt.callBack = resumeButtonCallback;
					bt.callBackParam = 1;
					seq = SEQ.RESUME_POPUP;
				}
			} else {
				seq = SEQ.EVENT_RESUME;
			}
			break;
		case SEQ.RESUME_POPUP:
			break;
		case SEQ.RESUME_POPUP_END:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi ();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpStage", false);
				seq = SEQ.IDLE;
			}
			break;
		case SEQ.END:
			// Final step once the server is idle: restore the sleep setting, store URL-scheme
			// invite data that is not already saved, save, then pick the next scene from tutorial
			// progress.
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				UrlSchemeManager.CheckSerialCode();
				// A saved invite code or access token is kept; GetStringWithClear runs only when
				// the saved value is empty.
				if (string.IsNullOrEmpty(SaveData.Data.invitedInfo.InviteCode))
				{
					SaveData.Data.invitedInfo.InviteCode = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_InviteCode");
				}
				if (string.IsNullOrEmpty(SaveData.Data.invitedInfo.AccessToken))
				{
					SaveData.Data.invitedInfo.AccessToken = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_AccessToken");
				}
				SaveData.Save();
				// Before the first tutorial ends, this sets the tutorial stage with stageNo 0,
				// clears cooperators, queues the op event and opens MpEvent.
				if (!SaveData.Data.bFirstTutorialEnd) {
					SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.TutorialStage;
					SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 0;
					SaveData.Data.cooperatorList.Clear();
					SingletonMonoBehaviour<EventManager>.Instance.Request("op", 1, 0);
					SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpEvent", false);
				} else {
					// After the first tutorial, a stageNo of 0 or below is raised to 1.
					if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0) {
						SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;
					}
					// bTutorialEnd without bTutorialGacha plays op_gacha. With both flags, login
					// data chooses between MpLogin and MpMenu. Without bTutorialEnd, MpMenu opens
					// with toMenuScreen 0.
					if (SaveData.Data.bTutorialEnd) {
						if (!SaveData.Data.bTutorialGacha) {
							SingletonMonoBehaviour<EventManager>.Instance.Request("op_gacha", 1, 0);
							SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
							SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpEvent", false);
						} else {
							int beforeLoginBonusCount = 0;
							int beforeLoginBonusTotalCount = 0;
							bool isMultiPlayChangeConsecutiveLoginDay = false;
							// Login counts are used only when login data exists and its RESULT is
							// 1.
							if (SCAPI_Login.Data != null && SCAPI_Login.Data.RESULT == 1)
							{
								beforeLoginBonusCount = SCAPI_Login.Data.LOGIN_COUNT.cons;
								beforeLoginBonusTotalCount = SCAPI_Login.Data.LOGIN_COUNT.accu;
								isMultiPlayChangeConsecutiveLoginDay = true;
							}
							// MpLogin opens when the consecutive or total login count differs from
							// the saved one (for example, saved cons 3 against server cons 4) or
							// when the ranking participation list is not empty; MpTitle is
							// recorded as the return scene first.
							if (isMultiPlayChangeConsecutiveLoginDay
							    && (beforeLoginBonusCount != SaveData.Data.LoginBonusCount
							    || beforeLoginBonusTotalCount != SaveData.Data.LoginBonusTotalCount)) {
								SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName ("MpTitle");
								SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogin", false);
							} else if (isMultiPlayChangeConsecutiveLoginDay && SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0) {
								SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName("MpTitle");
								SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin", false);
							} else {
								SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu", false);
								SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
							}
							SingletonMonoBehaviour<EventManager>.Instance.RequestReject();
						}
					} else {
						SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpMenu", false);
						SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
					}
				}
				// The background download continues only while either tutorial flag is still
				// unset.
				if(!SaveData.Data.bTutorialEnd || !SaveData.Data.bTutorialGacha) {
					assetFileManager.BackGroundDownloadFile ();
				}
				// IDLE stops all further work in this scene after the scene change has been
				// requested.
				seq = SEQ.IDLE;
			}
			break;
		}
	}
}
