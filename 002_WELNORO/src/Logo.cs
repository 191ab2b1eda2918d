/*
 * Runs the startup scene as a frame-counted state machine in Update. It shows logo_evtafen, swaps
 * to the logo_root logo, then walks the WELNORO server steps in order (SDK version, game version,
 * fast register, fast login, push register), then fades out and changes to the MpTitle scene. Each
 * SEND state fires one request and moves to its WAIT state, which waits for a static flag that the
 * success callback sets. Error callbacks open a popup and park the machine until OK sets seq to
 * seq_next. Fast login needs the fast register response, and the tracking scripts start only after
 * login has set strFastLoginUID.
 */
using UnityEngine;

// ロゴシーケンス
public class Logo : MonoBehaviour {

	const int seq_delay_max = 30 * 6;

	int sql_delay_now = seq_delay_max;
	
	/// <summary>
	/// Also reused after the server flow: LOGO_FADE stores showCount in seqCount, and no server
	/// state touches seqCount, so SHOW counts the same 150 frames down before the final fade.
	/// </summary>
	public int showCount = 150;		// 2.5秒
	/// <summary>
	/// Frames per fade step; both LOGO_FADE and FADE count this down.
	/// </summary>
	public int fadeCount = 30;		// 0.5秒

	enum SEQ {
		IDLE = 0,
		LOGO_SHOW,
		LOGO_FADE,
		LOGO_WAIT,

		SHOW,
		FADE,

		WELNORO_IDLE,
		WELNORO_START,
		WELNORO_SDK_VERSION_SEND,
		WELNORO_SDK_VERSION_UPDATE,
		WELNORO_SDK_VERSION_STAGE,
		WELNORO_SDK_VERSION_WAIT,
		WELNORO_GAME_VERSION_SEND,
		WELNORO_GAME_VERSION_UPDATE,
		WELNORO_GAME_VERSION_STAGE,
		WELNORO_GAME_VERSION_WAIT,
		WELNORO_FAST_REG_SEND,
		WELNORO_FAST_REG_WAIT,
		WELNORO_FAST_LOGIN_SEND,
		WELNORO_FAST_LOGIN_WAIT,
		WELNORO_PUSH_REG_SEND,
		WELNORO_PUSH_REG_WAIT,
		WELNORO_END,

		WELNORO_ERROR,
		WELNORO_SDK_VERSION_ERROR_POPUP,
		WELNORO_GAME_VERSION_ERROR_POPUP,
		WELNORO_FAST_REG_ERROR_POPUP,
		WELNORO_FAST_LOGIN_ERROR_POPUP,
		
		WELNORO_SDK_VERSION_RESUME_POPUP,
		WELNORO_GAME_VERSION_RESUME_POPUP,
		WELNORO_FAST_REG_RESUME_POPUP,
		WELNORO_FAST_LOGIN_RESUME_POPUP,
		WELNORO_PUSH_REG_RESUME_POPUP,

		WELNORO_RESET,
		
		ERROR_POPUP,
		ERROR_RESUME,
		ERROR_SHOW,
	}

	/// <summary>
	/// Current state; Update handles only states that have a case, so any other value, such as
	/// ERROR_SHOW, leaves the machine waiting.
	/// </summary>
	private SEQ seq;
	/// <summary>
	/// State that the error popup's OK button moves to: either the failed SEND state, for a retry,
	/// or an UPDATE state after a forced update notice.
	/// </summary>
	private SEQ seq_next;
	private int seqCount;
	private GameObject logo_root;
	private GameObject logo_evtafen;

	static public bool isResetSDK = false;

	// [新規会員登録]-----------------------------------------------------------------------------

	static public bool bSDKVersionCheck = false;
	/// <summary>
	/// The step flags are set by response callbacks and polled each frame by the matching WAIT
	/// state; WELNORO_START clears the first four but not bPushReg.
	/// </summary>
	static public bool bGameVersionCheck = false;
	static public bool bFastRegister = false;
	static public bool bFastLogin = false;
	static public bool bPushReg = false;
	
	/// <summary>
	/// Holds the uid from the fast login response and is passed as the user ID when the tracking
	/// scripts start; WELNORO_START puts it back to "0".
	/// </summary>
	static public string strFastLoginUID = "0";

	/// <summary>
	/// URL taken from a version check response; the UPDATE states open it.
	/// </summary>
	private string openURL = string.Empty;
	
	/// <summary>
	/// Starts AppsFlyerScript at most once per Logo instance and tags it with the login uid; SHOW
	/// calls it only after the server flow has ended, so the uid is already set.
	/// </summary>
	void InitAppsFlyer()
	{
		// AppsFlyer.初期化.
		if ( !bAppsFlyerInit )
		{
			bAppsFlyerInit = true;
			AppsFlyerScript.inst.Start();
			AppsFlyerScript.SetUserID(strFastLoginUID);
		}
	}
	
	/// <summary>
	/// Same as InitAppsFlyer, but for PartyTrackScript, with its own guard flag.
	/// </summary>
	void InitPartyTrack()
	{
		// PartyTrack.初期化.
		if ( !bPartyTrackInit )
		{
			bPartyTrackInit = true;
			PartyTrackScript.inst.Start();
			PartyTrackScript.SetUserID(strFastLoginUID);
		}
	}

	/// <summary>
	/// Looks up both logo objects by name; GameObject.Find only returns active objects, so both
	/// must be active in the scene when Awake runs.
	/// </summary>
	void Awake()
	{
		seq = SEQ.IDLE;
		seq_next = SEQ.IDLE;

		logo_root = GameObject.Find( "free_buy" );
		logo_evtafen = GameObject.Find( "logo_evtafen" );
	}
	
	// Use this for initialization
	void Start () {
		// The logo_root logo starts hidden and logo_evtafen shown, so logo_evtafen is the logo
		// counted down in LOGO_SHOW.
		MenuUtil.SetBool( logo_root, null, "switch", false );
		MenuUtil.SetBool( logo_evtafen, null, "switch", true );
		
		seqCount = showCount;
		seq = SEQ.LOGO_SHOW;
	}
	
	// Update is called once per frame
	void Update () {
		// Each case handles one state per frame; IDLE, ERROR_POPUP and ERROR_SHOW have no case and
		// do nothing.
		switch( seq )
		{
		case SEQ.LOGO_SHOW:
			// Pre-decrement: with showCount 150 the test first passes on the 150th frame, and a
			// showCount of 0 or less passes on the first frame.
			if( (--seqCount) <= 0 ){
				MenuUtil.SetBool( logo_evtafen, null, "switch", false );
				seqCount = fadeCount;
				seq = SEQ.LOGO_FADE;
			}
			break;
		
		case SEQ.LOGO_FADE:
			if( (--seqCount) <= 0 ){
				MenuUtil.SetBool( logo_root, null, "switch", true );
				seqCount = showCount;
				seq = SEQ.LOGO_WAIT;
			}
			break;
			
		// Reached one frame after the logo_root logo is shown. A pending reset goes through
		// WELNORO_RESET, which clears isResetSDK before the normal start, so it only applies once.
		case SEQ.LOGO_WAIT:
if (isResetSDK) {
	seq = SEQ.WELNORO_RESET;
} else {
			seq = SEQ.WELNORO_START;
}
			break;

		// The SHOW and FADE steps run only after the SDK flow reaches WELNORO_END, so the logo_root
		// logo stays on screen while the requests are in flight.
		case SEQ.SHOW:
			if( (--seqCount) <= 0 ){
				MenuUtil.SetBool( logo_root, null, "switch", false );
				seqCount = fadeCount;
				seq = SEQ.FADE;
				// Called here, after WELNORO_END, so SetUserID receives the uid from fast login
				// instead of the initial "0".
				InitAppsFlyer();
				InitPartyTrack();
			}
			break;
			
		case SEQ.FADE:
			if( (--seqCount) <= 0 ){
				// Moving to IDLE before the scene change keeps later frames of this object from
				// repeating it.
				seq = SEQ.IDLE;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene( "MpTitle", false );
			}
			break;

		case SEQ.WELNORO_IDLE:
			break;

		// The completion flags are cleared so that a restart through WELNORO_RESET has to redo every
		// check instead of passing straight through the WAIT states.
		case SEQ.WELNORO_START:
			bSDKVersionCheck = false;
			bGameVersionCheck = false;
			bFastRegister = false;
			bFastLogin = false;

			strFastLoginUID = "0";

			SingletonMonoBehaviour<RootController>.Instance.StartServer(true);

			seq = SEQ.WELNORO_SDK_VERSION_SEND;
			break;

		case SEQ.WELNORO_SDK_VERSION_SEND:
			// The three delegates are success, error with a server code, and the third failure
			// delegate; only success lets the WAIT state move on.
			WELNORO.ObjectManager.inst.SendSDKVersionCheckEx
			(
				delegate( WELNORO.SDKVersionCheckResponseData data )
				{
					switch ( data.stage_type )
					{
					case WELNORO.eSDKVersionStageType.kSDKVersionStageNormal:
						bSDKVersionCheck = true;
						break;
						
					case WELNORO.eSDKVersionStageType.kSDKVersionStageForceUpdate:
						// The response value is URL-unescaped, then escaped slashes are turned
						// back into plain ones, e.g. a\/b becomes a/b.
						openURL = WWW.UnEscapeURL(data.sdk_domain).Replace("\\/", "/");
						// ShowErrorPopup overwrites this with ERROR_SHOW, so the machine waits on
						// the popup until its OK button applies seq_next.
						seq = SEQ.ERROR_POPUP;
						seq_next = SEQ.WELNORO_SDK_VERSION_UPDATE;
						ShowErrorPopup( string.Format( "強制更新(1)" ), string.Format( "請下載新版本" ) );
						break;
						
					case WELNORO.eSDKVersionStageType.kSDKVersionStageRedirection:
						// Redirection counts as a passed check: the stage URL is only stored, and
						// the flow moves on to the game version check.
						openURL = WWW.UnEscapeURL(data.sdk_stage_domain).Replace("\\/", "/");
						bSDKVersionCheck = true;
						break;
					}
				},
				delegate( int id, string msg )
				{
					// The popup shows the server code and its SDK text, and OK sends the same
					// check again.
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_SDK_VERSION_SEND;
					ShowErrorPopup( id );
				},
				delegate( int id, string msg )
				{
					// This path shows code -1 through the same WELNORO lookup and also retries on
					// OK.
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_SDK_VERSION_SEND;
					ShowErrorPopup( -1 );
				}
			);

			// Set right after sending; a callback that changes seq later replaces this wait.
			seq = SEQ.WELNORO_SDK_VERSION_WAIT;
			break;

		case SEQ.WELNORO_SDK_VERSION_UPDATE:
				// Opens the URL from the force update response, then sends the check again, so the
				// popup comes back if the version is still outdated.
				Application.OpenURL( openURL );
				seq = SEQ.WELNORO_SDK_VERSION_SEND;
			break;
		
		case SEQ.WELNORO_SDK_VERSION_STAGE:
				Application.OpenURL( openURL );
				seq = SEQ.WELNORO_SDK_VERSION_SEND;
			break;

		case SEQ.WELNORO_SDK_VERSION_WAIT:
			if( (--inner_delay_wait) < 0 )
			{
				inner_delay_wait = inner_delay_max;
			}
			// The flag is only set on success, so after a failure the popup, not this state,
			// decides what runs next.
			if( bSDKVersionCheck )
			{
				seq = SEQ.WELNORO_GAME_VERSION_SEND;
			}
			break;

		case SEQ.WELNORO_GAME_VERSION_SEND:
			// Sends ServerClient.AppVersion as a string and handles the same three stage types as
			// the SDK check.
			WELNORO.ObjectManager.inst.SendGameVersionCheckEx
			(
				ServerClient.AppVersion.ToString(),
				delegate( WELNORO.GameVersionCheckResponseData data )
				{
					switch ( data.stage_type )
					{
					case WELNORO.eGameVersionStageType.kGameVersionStageNormal:
						bGameVersionCheck = true;
						break;
						
					case WELNORO.eGameVersionStageType.kGameVersionStageForceUpdate:
						// Same unescaping as the SDK check, applied to game_url.
						openURL = WWW.UnEscapeURL(data.game_url).Replace("\\/", "/");
						seq = SEQ.ERROR_POPUP;
						seq_next = SEQ.WELNORO_GAME_VERSION_UPDATE;
						ShowErrorPopup( string.Format( "強制更新(2)" ), string.Format( "請下載新版本" ) );
						break;
						
					case WELNORO.eGameVersionStageType.kGameVersionStageRedirection:
						openURL = WWW.UnEscapeURL(data.game_stage_url).Replace("\\/", "/");
						bGameVersionCheck = true;
						break;
					}
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_GAME_VERSION_SEND;
					ShowErrorPopup( id );
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_GAME_VERSION_SEND;
					ShowErrorPopup( -1 );
				}
			);

			seq = SEQ.WELNORO_GAME_VERSION_WAIT;
			break;
		
		case SEQ.WELNORO_GAME_VERSION_UPDATE:
				Application.OpenURL( openURL );
				seq = SEQ.WELNORO_GAME_VERSION_SEND;
			break;
		
		case SEQ.WELNORO_GAME_VERSION_STAGE:
				Application.OpenURL( openURL );
				seq = SEQ.WELNORO_GAME_VERSION_SEND;
			break;

		case SEQ.WELNORO_GAME_VERSION_WAIT:
			if( (--inner_delay_wait) < 0 )
			{
				inner_delay_wait = inner_delay_max;
			}
			if( bGameVersionCheck )
			{
				seq = SEQ.WELNORO_FAST_REG_SEND;
			}
			break;
		
		case SEQ.WELNORO_FAST_REG_SEND:
			// Fast register has no stage branching: success just sets bFastRegister, and failures
			// retry through the popup.
			WELNORO.ObjectManager.inst.SendFastRegisterEx
			(
				delegate( WELNORO.FastRegisterResponseData data )
				{
					bFastRegister = true;
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_FAST_REG_SEND;
					ShowErrorPopup( id );
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_FAST_REG_SEND;
					ShowErrorPopup( -1 );
				}
			);

			seq = SEQ.WELNORO_FAST_REG_WAIT;
			break;
		
		case SEQ.WELNORO_FAST_REG_WAIT:
			if( (--inner_delay_wait) < 0 )
			{
				inner_delay_wait = inner_delay_max;
			}
			if( bFastRegister )
			{
				seq = SEQ.WELNORO_FAST_LOGIN_SEND;
			}
			break;
		
		case SEQ.WELNORO_FAST_LOGIN_SEND:
			// Uses fast_id and fast_sign from the stored fast register response, which is why this
			// step must follow FAST_REG.
			WELNORO.ObjectManager.inst.SendFastLoginEx
			(
				WELNORO.ObjectManager.inst.m_FastRegister.m_response_data.fast_id,
				WELNORO.ObjectManager.inst.m_FastRegister.m_response_data.fast_sign,
				delegate( WELNORO.FastLoginResponseData data )
				{
					// The uid is kept for the tracking scripts started in SHOW.
					strFastLoginUID = data.uid;
					bFastLogin = true;
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_FAST_LOGIN_SEND;
					ShowErrorPopup( id );
				},
				delegate( int id, string msg )
				{
					seq = SEQ.ERROR_POPUP;
					seq_next = SEQ.WELNORO_FAST_LOGIN_SEND;
					ShowErrorPopup( -1 );
				}
			);
		
			seq = SEQ.WELNORO_FAST_LOGIN_WAIT;
			break;

		case SEQ.WELNORO_FAST_LOGIN_WAIT:
			if( (--inner_delay_wait) < 0 )
			{
				inner_delay_wait = inner_delay_max;
			}
			if( bFastLogin )
			{
				seq = SEQ.WELNORO_PUSH_REG_SEND;
			}
			break;

		case SEQ.WELNORO_PUSH_REG_SEND:
			// Takes uid from the fast register response, not strFastLoginUID, and sends status "1"
			// with the value from PushRegistrationID.
			WELNORO.ObjectManager.inst.SendPushRegisterEx
			(
				WELNORO.ObjectManager.inst.m_FastRegister.m_response_data.uid,	// uid
				"1",															// status
				PushRegistrationID(),											// push_id
				delegate( WELNORO.PushNotificationRegisterResponseData data )
				{
					// Every outcome sets bPushReg, so a failed push registration never blocks
					// startup and shows no popup.
					bPushReg = true;
				},
				delegate( int id, string msg )
				{
					bPushReg = true;
				},
				delegate( int id, string msg )
				{
					bPushReg = true;
				}
			);
		
			seq = SEQ.WELNORO_PUSH_REG_WAIT;
			break;
		
		case SEQ.WELNORO_PUSH_REG_WAIT:
			if( (--inner_delay_wait) < 0 )
			{
				inner_delay_wait = inner_delay_max;
			}
			if( bPushReg )
			{
				seq = SEQ.WELNORO_END;
			}
			break;
		
		case SEQ.WELNORO_END:
			// Hands control back to the logo steps; seqCount still holds showCount from LOGO_FADE.
			seq = SEQ.SHOW;
			break;

		case SEQ.WELNORO_ERROR:
			seq = SEQ.WELNORO_IDLE;
			break;
		
		case SEQ.WELNORO_RESET:
			isResetSDK = false;
			seq = SEQ.WELNORO_START;
			break;
		}
	}
	
	GameObject errorPopup;
	GameObject resumePopup;
	
	[SerializeField] private GameObject errorPopupRc;
	[SerializeField] private GameObject resumePopupRc;
	
	/// <summary>
	/// WELNORO codes are looked up through the SDK's error helper. Other codes are printed as a plain
	/// number.
	/// </summary>
	void ShowErrorPopup( int errorCode, bool isWELNOROCode = true )
	{
		string errorTitle, errorMessage;
		
		// Every caller in this class passes only the code, so the -1 from the third delegates also
		// goes through the helper lookup.
		if ( isWELNOROCode )
		{
			errorTitle = string.Format( "連線錯誤(GN:{0})", errorCode );
			errorMessage = WELNORO.Singleton<WELNORO.ErrorCodeHelper>.Instance.GetErrorStringByCode( errorCode );
		}
		else
		{
			errorTitle = string.Format( "連線錯誤" );
			errorMessage = string.Format( "錯誤碼：{0}", errorCode );
		}
		
		ShowErrorPopup( errorTitle, errorMessage );
	}
	
	/// <summary>
	/// Instantiates errorPopupRc under Panel_Center_Center, wires its OK button to resume at
	/// seq_next, fills in both labels and shows the popup.
	/// </summary>
	void ShowErrorPopup( string errorTitle, string errorMessage )
	{
		errorPopup = NGUITools.AddChild( GameObject.Find("Panel_Center_Center"), errorPopupRc );
		
		MenuUtil.SetLayer( errorPopup, errorPopupRc.layer );
	
		// The prefab must contain pos/btn_ok with a ButtonObject; without one, the popup has no
		// callback that can resume the sequence.
		ButtonObject errorPopupOK = errorPopup.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		if ( null != errorPopupOK )
		{
			errorPopupOK.callBack = delegate ( int x, int y )
							{
								MenuUtil.SetBool( errorPopup, null, "switch", false );
								MenuUtil.DestroyObject( errorPopup, 10 );
								
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	
								// Resumes at the stored state, e.g. WELNORO_FAST_LOGIN_SEND after
								// a login error, so the request is sent again.
								seq = seq_next;
							};
		}
		
		MessageData messageTable = SingletonMonoBehaviour<MessageData>.Instance;
	
		MenuUtil.LabelText( errorPopup, "pos/title_txt", errorTitle );
		MenuUtil.LabelText( errorPopup, "pos/txt", errorMessage);
	
		// Update has no case for ERROR_SHOW, so nothing advances until the OK callback runs.
		seq = SEQ.ERROR_SHOW;
		MenuUtil.SetBool( errorPopup, null, "switch", true );
	}

	public string PushRegistrationID()
	{
return "0000000000000000000000000000000000000000000000000000000000000000";
	}

	int inner_delay_wait = inner_delay_max;
	const int inner_delay_max = 60;

	
	// AppsFlyerの利用規約が見つからず、互換性を確保できないため、クライアント起動時即時実行できないように仕様を修正 #28538 対応
	bool bAppsFlyerInit = false;
	
	// PartyTrackの利用規約が見つからず、互換性を確保できないため、クライアント起動時即時実行できないように仕様を修正 #28538 対応
	bool bPartyTrackInit = false;
}
