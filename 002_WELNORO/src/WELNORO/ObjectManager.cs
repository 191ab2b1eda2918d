/*
 * Serves as a single, scene-persistent Unity entry point for account, payment, push and
 * version-check requests. Awake makes the first instance survive scene loads and become the static
 * inst. Init then gives each request type its own child GameObject and component.
 * InitializePlatformInformation, or the individual setters, fills the shared client values, pushes
 * the site string to every component, and reports through IsInnerDataReady whether the required
 * values exist. Each Send method copies its arguments into that component's m_request_data and
 * calls ConnectToSDK; fast and push registration can answer from saved files instead.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

namespace WELNORO
{
	/// <summary>
	/// A Send method returns true once its request has been handed to ConnectToSDK, or answered
	/// from a saved file. It returns false when the component or a required argument is null. The
	/// server's actual outcome never comes back through this bool; it arrives later through the
	/// component's finish, error or timeout callbacks.
	/// </summary>
	public class ObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Filled lazily from SystemInfo.deviceUniqueIdentifier by GetDeviceID unless SetDeviceID
		/// stored a value first. While it stays null, IsInnerDataReady reports not ready.
		/// </summary>
		private string m_device_id;
		/// <summary>
		/// Follows the same lazy rule through GetUUID and reads the same system identifier, so it
		/// equals m_device_id unless one of them is set explicitly.
		/// </summary>
		private string m_uuid;
		private string m_pwd;
		
		/// <summary>
		/// Holds the enum's default until GetDefaultOSType or SetOSType assigns it.
		/// CreateRequestBaseData sends it as the enum's integer value converted to text.
		/// </summary>
		private eOS_sys m_os_type;
		private string m_os_ver;
		
		/// <summary>
		/// Rewritten on every GetIP call, so a value from SetIP only lasts until the next GetIP.
		/// </summary>
		private string m_ip_address;
		/// <summary>
		/// Sent as the FastRegister request's key, but only when SendFastRegister finds no saved
		/// registration to reuse.
		/// </summary>
		private string m_game_pkey;
		private string m_game_name;
		private string m_game_version;
		
		private string m_server_id;
		
		/// <summary>
		/// InitSDKEntry copies this value into every request component. ResetSDKURL bypasses this
		/// field entirely.
		/// </summary>
		private string m_sdk_site;
		private string m_sdk_uid;
		/// <summary>
		/// SetMyCardArea only ever assigns "tw" or "hk" here. SendMyCardBuy takes its own area
		/// argument and does not read this field.
		/// </summary>
		private string m_mycard_area;
		
		private bool m_bInitialized;
		
		/// <summary>
		/// Created in Init and filled by CreateRequestBaseData with the shared client values. It is
		/// a snapshot: later setter calls leave it unchanged until CreateRequestBaseData runs
		/// again.
		/// </summary>
		public RequestBase m_RequestBase;
		public ResponseBase m_ResponseBase;
		
		/// <summary>
		/// Init creates all of these request components at runtime on child objects, so they are
		/// null until Awake has run on the surviving instance. The Send methods check for that and
		/// return false instead of sending.
		/// </summary>
		[HideInInspector]
		public FastRegister m_FastRegister;
		[HideInInspector]
		public FastLogin m_FastLogin;
		[HideInInspector]
		public EmailBind m_EmailBind;
		[HideInInspector]
		public EmailForget m_EmailForget;
		[HideInInspector]
		public EmailLogin m_EmailLogin;
		[HideInInspector]
		public EmailPasswordUpdate m_EmailPasswordUpdate;
		[HideInInspector]
		public EmailPlay m_EmailPlay;
		[HideInInspector]
		public EmailRegister m_EmailRegister;
		[HideInInspector]
		public EmailReset m_EmailReset;
		[HideInInspector]
		public FBBind m_FBBind;
		[HideInInspector]
		public FBLogin m_FBLogin;
		[HideInInspector]
		public FBPlay m_FBPlay;
		[HideInInspector]
		public FBRegister m_FBRegister;
		[HideInInspector]
		public ProductID m_ProductID;
		[HideInInspector]
		public Payment m_Payment;
		[HideInInspector]
		public MyCardAuthCode m_MyCardAuthCode;
		[HideInInspector]
		public GameVersionCheck m_GameVersionCheck;
		[HideInInspector]
		public SDKVersionCheck m_SDKVersionCheck;
		[HideInInspector]
		public PushNotificationRegister m_PushRegister;
		
		/// <summary>
		/// Child GameObjects hosting the request components above, one per request type, each
		/// created and parented by AddChildGameObject.
		/// </summary>
		[HideInInspector]
		public GameObject goFastRegister;
		[HideInInspector]
		public GameObject goFastLogin;
		[HideInInspector]
		public GameObject goEmailBind;
		[HideInInspector]
		public GameObject goEmailForget;
		[HideInInspector]
		public GameObject goEmailLogin;
		[HideInInspector]
		public GameObject goEmailPasswordUpdate;
		[HideInInspector]
		public GameObject goEmailPlay;
		[HideInInspector]
		public GameObject goEmailRegister;
		[HideInInspector]
		public GameObject goEmailReset;
		[HideInInspector]
		public GameObject goFBBind;
		[HideInInspector]
		public GameObject goFBLogin;
		[HideInInspector]
		public GameObject goFBPlay;
		[HideInInspector]
		public GameObject goFBRegister;
		[HideInInspector]
		public GameObject goProductID;
		[HideInInspector]
		public GameObject goPayment;
		[HideInInspector]
		public GameObject goMyCardAuthCode;
		[HideInInspector]
		public GameObject goGameVersionCheck;
		[HideInInspector]
		public GameObject goSDKVersionCheck;
		[HideInInspector]
		public GameObject goPushRegister;
		
		/// <summary>
		/// Set by the first instance's Awake. Any later instance leaves it pointing at that first
		/// one.
		/// </summary>
		public static ObjectManager inst;

		#region Implemented Functions
		//===API
		[Obsolete]
		public bool SendDoamin()
		{
			//未實做
			return false;
		}
		
		/// <summary>
		/// Always returns false and sends nothing.
		/// </summary>
		public bool SendErrorReport()
		{
			//沒有用到.
			return false;
		}
		
		// 判斷是否需要更新
		public bool SendGameVersionCheckEx(string in_client_version,
										ConnBase<GameVersionCheckRequestData, GameVersionCheckResponseData>.callbackEventWithResponseData on_finish,
										ConnBase<GameVersionCheckRequestData, GameVersionCheckResponseData>.callbackEventWithIDString on_error,
										ConnBase<GameVersionCheckRequestData, GameVersionCheckResponseData>.callbackEventWithIDString on_timeout)
		{
			// Every Ex method follows this pattern. It checks the component, registers handlers
			// through SetupCallback using only the finish, error and timeout slots (the other five
			// are passed null), and then delegates to the plain method.
			if(m_GameVersionCheck == null)
				return false;
			
			m_GameVersionCheck.SetupCallback(null,
											null,
											null,
											on_finish,
											null,
											null,
											on_error,
											on_timeout);
			
			// SendGameVersionCheck has no argument checks, so once the component exists this
			// returns true.
			return SendGameVersionCheck(in_client_version);
		}
		
		// 判斷是否需要更新
		public bool SendGameVersionCheck(string in_client_version)
		{
			if(m_GameVersionCheck == null)
				return false;
			
			// The request object belongs to the component and is written in place, so this
			// replaces the version from any earlier check.
			m_GameVersionCheck.m_request_data.client_version = in_client_version;
			
			// true only means the GET was handed to ConnectToSDK. Whether an update is needed
			// arrives through the registered callbacks.
			m_GameVersionCheck.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}
		
		public bool SendSDKVersionCheckEx(ConnBase<SDKVersionCheckRequestData, SDKVersionCheckResponseData>.callbackEventWithResponseData on_finish,
										ConnBase<SDKVersionCheckRequestData, SDKVersionCheckResponseData>.callbackEventWithIDString on_error,
										ConnBase<SDKVersionCheckRequestData, SDKVersionCheckResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern as SendGameVersionCheckEx; handlers are only installed when the
			// component exists.
			if(m_SDKVersionCheck == null)
				return false;
			
			m_SDKVersionCheck.SetupCallback(null,
											null,
											null,
											on_finish,
											null,
											null,
											on_error,
											on_timeout);
			
			return SendSDKVersionCheck();
		}
		
		public bool SendSDKVersionCheck()
		{
			if(m_SDKVersionCheck == null)
				return false;
				
			// The reported SDK version is this fixed literal rather than a field, so reporting a
			// different version means changing this line.
			m_SDKVersionCheck.m_request_data.sdk_version = "1.1.2";
			
			m_SDKVersionCheck.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		//快速註冊.
		///////////////////////////////////////////////////////////////////////////////////////////////////////
		//是否需要快速註冊.
		public FastRegisterResponseData IsFastRegisted()
		{
			
			// Reads only the registration response saved on the device; no network call is made.
			// m_FastRegister must already exist (Init), because this method uses it directly.
			FileIO<FastRegisterResponseData> file_obj = m_FastRegister.GetResponseFile();
			if(file_obj.CheckFile(true))
			{
				//已註冊.
				m_FastRegister.m_response_base_data.succ = 1;
				// The base status is filled by hand with succ 1, a message and process_time "0".
				// Code reading m_response_base_data then sees the same shape as a server success.
				m_FastRegister.m_response_base_data.error_msg = "Device Already Registed.";
				m_FastRegister.m_response_base_data.process_time = "0";
				// The loaded object replaces m_response_data, so SendFastRegister's OnFinish and
				// ClearFastRegisterData work on the saved registration afterwards.
				m_FastRegister.m_response_data = (FastRegisterResponseData) file_obj.LoadDataFromFile(true);
				// The return type allows null, so it is a reference type: the caller gets the
				// component's own stored object, and changing it changes that object. Returns null
				// when no saved file exists.
				return m_FastRegister.m_response_data;
			}
			else
			{
				//不須註冊.
				return null;
			}
		}

		//取得device_id.
		//讀取預存在本地端 飛行船系統id.
		//注意: 謹慎使用, 建議使用IsFastRegisted
		public bool LoadFastRegisterData()
		{
			//檢查是否已註冊 (執行IsFastRegisted與 LoadFastRegisterData結果相同)
			FileIO<FastRegisterResponseData> file_obj = m_FastRegister.GetResponseFile();
			// Performs the same check and load as IsFastRegisted but reports a bool.
			// SendFastRegister depends on this load filling m_response_data before it calls
			// OnFinish.
			if(file_obj.CheckFile(true))
			{
				//已註冊.
				m_FastRegister.m_response_base_data.succ = 1;
				m_FastRegister.m_response_base_data.error_msg = "Device Already Registed.";
				m_FastRegister.m_response_base_data.process_time = "0";
				m_FastRegister.m_response_data = (FastRegisterResponseData) file_obj.LoadDataFromFile(true);
				return true;
			}
			else
			{
				//須註冊.
				return false;
			}
		}

		public void ClearFastRegisterData()
		{
			// Resets the in-memory registration to a no-data state: succ 0 and every id field set
			// to the string "0", not null. m_response_data must be non-null, since its fields are
			// written directly.
			m_FastRegister.m_response_base_data.succ = 0;
			m_FastRegister.m_response_base_data.error_msg = "No Data.";
			m_FastRegister.m_response_base_data.process_time = "0";
			m_FastRegister.m_response_data.fast_id = "0";
			m_FastRegister.m_response_data.fast_sign = "0";
			m_FastRegister.m_response_data.uid = "0";
			m_FastRegister.m_response_data.result_game = "0";
		}

		public bool DeleteFastRegisterResponseData(bool is_internal = true)
		{
			//刪除檔案
			FileIO<FastRegisterResponseData> file_obj = m_FastRegister.GetResponseFile();
			// Without a saved file, this returns false and leaves the in-memory data as it was.
			// With one, the file is deleted first, then the memory copy is reset through
			// ClearFastRegisterData.
			if(file_obj.CheckFile(true))
			{
				file_obj.DeleteFile(is_internal);
				ClearFastRegisterData();
				return true;
			}
			else
			{
				return false;
			}
		}

		//快速登入.
		//輸入本地端預存的資料.
		public bool SendFastLoginEx(string in_id, string in_sign, 
							ConnBase<FastLoginRequestData, FastLoginResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<FastLoginRequestData, FastLoginResponseData>.callbackEventWithIDString on_error,
							ConnBase<FastLoginRequestData, FastLoginResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern: handlers are installed, then SendFastLogin runs.
			if(m_FastLogin == null)
				return false;
			
			m_FastLogin.SetupCallback(null,
								null,
								null,
								on_finish,
								null,
								null,
								on_error,
								on_timeout);
			
			// Handlers are registered before SendFastLogin checks in_id and in_sign. A null
			// argument therefore returns false with the new handlers already installed and no
			// request sent.
			return SendFastLogin(in_id, in_sign);
		}

		//快速登入.
		//輸入本地端預存的資料.
		public bool SendFastLogin(string in_id, string in_sign)
		{
			// Arguments are checked before the component. Only null is rejected; empty strings
			// pass and are sent as they are.
			if(in_id == null) return false;
			if(in_sign == null) return false;
			
			if(m_FastLogin == null)
				return false;
			
			// The id and sign are used exactly as passed; this method does not read the saved
			// registration file. A caller would typically take fast_id and fast_sign from
			// IsFastRegisted's result.
			m_FastLogin.m_request_data.fast_id = in_id;
			m_FastLogin.m_request_data.fast_sign = in_sign;
			m_FastLogin.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}
		
		//註冊.
		public bool SendFastRegisterEx(ConnBase<FastRegisterRequestData, FastRegisterResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<FastRegisterRequestData, FastRegisterResponseData>.callbackEventWithIDString on_error,
									ConnBase<FastRegisterRequestData, FastRegisterResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern as the other Ex methods. Note that SendFastRegister may call
			// OnFinish before this method even returns.
			if(m_FastRegister == null)
				return false;
			
			m_FastRegister.SetupCallback(null,
								null,
								null,
								on_finish,
								null,
								null,
								on_error,
								on_timeout);
			
			return SendFastRegister();
		}
		
		//註冊.
		public bool SendFastRegister()
		{
			
			if(m_FastRegister == null)
				return false;
			
			// A saved registration short-circuits the request. OnFinish is invoked synchronously,
			// inside this call, with the loaded data, and no error or timeout handler can fire.
			// Otherwise a GET carrying the game key is sent.
			if(LoadFastRegisterData() == true)
			{
				//註冊過了.
				if(m_FastRegister.OnFinish != null)
					m_FastRegister.OnFinish(m_FastRegister.m_response_data);
			}
			else
			{
				//沒註冊過.
				m_FastRegister.m_request_data.key = m_game_pkey;
				// m_game_pkey must be set first (SetGameKey or InitializePlatformInformation);
				// otherwise key holds null when the request goes out.
				m_FastRegister.ConnectToSDK(eConnectType.kHttpGET);
			}
			
			// true in both branches, so the return value does not distinguish a cached answer from
			// a sent request.
			return true;
		}

		//email 綁定.
		public bool SendEmailBindEx(
							string in_id, 
							string in_sign, 
							string in_mail, 
							string in_pwd,
							ConnBase<EmailBindRequestData, EmailBindResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailBindRequestData, EmailBindResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailBindRequestData, EmailBindResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern; handlers are installed before the four arguments are checked.
			if(m_EmailBind == null)
				return false;
			
			m_EmailBind.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendEmailBind(in_id, in_sign, in_mail, in_pwd);
		}

		//email 綁定.
		public bool SendEmailBind(string in_id, string in_sign, string in_mail, string in_pwd)
		{
			// All four values must be non-null. Unlike fast login's GET, this request is sent with
			// POST.
			if(in_id == null) return false;
			if(in_sign == null) return false;
			if(in_mail == null) return false;
			if(in_pwd == null) return false;
			
			if(m_EmailBind == null)
				return false;
			
			// The fast id and sign identify the existing fast account; email and password are the
			// values to attach to it.
			m_EmailBind.m_request_data.fast_id = in_id;
			m_EmailBind.m_request_data.fast_sign = in_sign;
			m_EmailBind.m_request_data.email = in_mail;
			m_EmailBind.m_request_data.password = in_pwd;
			m_EmailBind.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}
		
		// 忘記使用email登入遊戲
		public bool SendEmailForgetEx(
							string in_mail,
							ConnBase<EmailForgetRequestData, EmailForgetResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailForgetRequestData, EmailForgetResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailForgetRequestData, EmailForgetResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern with a single email argument.
			if(m_EmailForget == null)
				return false;
			
			m_EmailForget.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendEmailForget(in_mail);
		}
		
		// 忘記使用email登入遊戲
		public bool SendEmailForget(string in_mail)
		{
			// Only the email is sent, with GET. A null email returns false before the component is
			// checked.
			if(in_mail == null) return false;

			if(m_EmailForget == null)
				return false;
			
			m_EmailForget.m_request_data.email = in_mail;
			m_EmailForget.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		//判斷是否是email login type
		public bool IsEmailLogin()
		{
			//沒用到??
			return false;
		}
		
		//email 登入.
		public bool SendEmailLoginEx(
							string in_mail, 
							string in_pwd,
							ConnBase<EmailLoginRequestData, EmailLoginResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailLoginRequestData, EmailLoginResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailLoginRequestData, EmailLoginResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern; the credentials are checked afterwards in SendEmailLogin.
			if(m_EmailLogin == null)
				return false;
			
			m_EmailLogin.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendEmailLogin(in_mail, in_pwd);
		}
		
		//email 登入.
		public bool SendEmailLogin(string in_mail, string in_pwd)
		{
			// Both credentials must be non-null. The request goes out with POST.
			if(in_mail == null) return false;
			if(in_pwd == null) return false;

			if(m_EmailLogin == null)
				return false;
			
			m_EmailLogin.m_request_data.email = in_mail;
			m_EmailLogin.m_request_data.password = in_pwd;
			m_EmailLogin.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		// 變更密碼
		public bool SendEmailPasswordUpdateEx(
							string in_mail, 
							string in_pwd_old,
							string in_pwd_new,
							ConnBase<EmailPasswordUpdateRequestData, EmailPasswordUpdateResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailPasswordUpdateRequestData, EmailPasswordUpdateResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailPasswordUpdateRequestData, EmailPasswordUpdateResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern; the argument order is mail, old password, new password.
			if(m_EmailPasswordUpdate == null)
				return false;
			
			m_EmailPasswordUpdate.SetupCallback(null,
											null,
											null,
											on_finish,
											null,
											null,
											on_error,
											on_timeout);
			
			return SendEmailPasswordUpdate(in_mail, in_pwd_old, in_pwd_new);
		}
		
		// 變更密碼
		public bool SendEmailPasswordUpdate(string in_mail, string in_pwd_old, string in_pwd_new)
		{
			// All three strings must be non-null. Because they share one type, swapping the old
			// and new password arguments in a call still compiles.
			if(in_mail == null) return false;
			if(in_pwd_old == null) return false;
			if(in_pwd_new == null) return false;

			if(m_EmailPasswordUpdate == null)
				return false;
			
			// Both passwords travel in one POST request, each in its own field.
			m_EmailPasswordUpdate.m_request_data.email = in_mail;
			m_EmailPasswordUpdate.m_request_data.new_password = in_pwd_new;
			m_EmailPasswordUpdate.m_request_data.old_password = in_pwd_old;
			m_EmailPasswordUpdate.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		// email play.
		public bool SendEmailPlayEx(
							string in_id, 
							string in_sign, 
							ConnBase<EmailPlayRequestData, EmailPlayResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailPlayRequestData, EmailPlayResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailPlayRequestData, EmailPlayResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern for the email play request.
			if(m_EmailPlay == null)
				return false;
			
			m_EmailPlay.SetupCallback(null,
										null,
										null,
										on_finish,
										null,
										null,
										on_error,
										on_timeout);
			
			return SendEmailPlay(in_id, in_sign);
		}
		
		// email play.
		public bool SendEmailPlay(string in_id, string in_sign)
		{
			if(in_id == null) return false;
			if(in_sign == null) return false;

			if(m_EmailPlay == null)
				return false;
			
			// This request uses email_id and email_sign fields rather than the fast_id and
			// fast_sign used by fast login and email bind.
			m_EmailPlay.m_request_data.email_id = in_id;
			m_EmailPlay.m_request_data.email_sign = in_sign;
			// Sent with GET, unlike the other email account requests, which use POST.
			m_EmailPlay.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		//是否是email註冊.
		public bool IsEmailRegisted()
		{
			//沒用到??
			return false;
		}

		//email註冊
		public bool SendEmailRegisterEx(
							string in_mail, 
							string in_pwd,
							ConnBase<EmailRegisterRequestData, EmailRegisterResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailRegisterRequestData, EmailRegisterResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailRegisterRequestData, EmailRegisterResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern; the argument order is mail, then password.
			if(m_EmailRegister == null)
				return false;
			
			m_EmailRegister.SetupCallback(null,
											null,
											null,
											on_finish,
											null,
											null,
											on_error,
											on_timeout);
			
			return SendEmailRegister(in_mail, in_pwd);
		}
		
		//email註冊
		public bool SendEmailRegister(string in_mail, string in_pwd)
		{
			// Both must be non-null. Registration is sent with POST.
			if(in_mail == null) return false;
			if(in_pwd == null) return false;

			if(m_EmailRegister == null)
				return false;
			
			m_EmailRegister.m_request_data.email = in_mail;
			m_EmailRegister.m_request_data.password = in_pwd;
			m_EmailRegister.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		// 使用email註冊後，重置密碼
		public bool SendEmailResetEx(
							string in_mail, 
							string in_pwd,
							string in_key,
							ConnBase<EmailResetRequestData, EmailResetResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<EmailResetRequestData, EmailResetResponseData>.callbackEventWithIDString on_error,
							ConnBase<EmailResetRequestData, EmailResetResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern; the argument order is mail, new password, reset key.
			if(m_EmailReset == null)
				return false;
			
			m_EmailReset.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendEmailReset(in_mail, in_pwd, in_key);
		}
		
		// 使用email註冊後，重置密碼
		public bool SendEmailReset(string in_mail, string in_pwd, string in_key)
		{
			// All three must be non-null. The reset key is sent alongside the new password in a
			// single POST.
			if(in_mail == null) return false;
			if(in_pwd == null) return false;
			if(in_key == null) return false;

			if(m_EmailReset == null)
				return false;
			
			m_EmailReset.m_request_data.email = in_mail;
			m_EmailReset.m_request_data.new_password = in_pwd;
			m_EmailReset.m_request_data.reset_key = in_key;
			m_EmailReset.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		// Facebook 綁定.
		public bool SendFacebookBindEx(
								string in_id, 
								string in_sign,
								string in_facebook_id,
								string in_email,
								string in_birthday,
								string in_username,
								ConnBase<FBBindRequestData, FBBindResponseData>.callbackEventWithResponseData on_finish,
								ConnBase<FBBindRequestData, FBBindResponseData>.callbackEventWithIDString on_error,
								ConnBase<FBBindRequestData, FBBindResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern with six string arguments; the handlers are installed before any of
			// them is checked.
			if(m_FBBind == null)
				return false;
			
			m_FBBind.SetupCallback(null,
								null,
								null,
								on_finish,
								null,
								null,
								on_error,
								on_timeout);
			
			return SendFacebookBind(in_id, in_sign, in_facebook_id, in_email, in_birthday, in_username);
		}
		
		// Facebook 綁定.
		public bool SendFacebookBind(
								string in_id, 
								string in_sign,
								string in_facebook_id,
								string in_email,
								string in_birthday,
								string in_username)
		{
			// All six strings must be non-null; any null returns false and nothing is sent.
			if(in_id == null) return false;
			if(in_sign == null) return false;
			if(in_facebook_id == null) return false;
			if(in_email == null) return false;
			if(in_birthday == null) return false;
			if(in_username == null) return false;
			
			if(m_FBBind == null)
				return false;
			
			// The fast id and sign come first, then the profile values. Unlike the email requests,
			// this is sent with GET.
			m_FBBind.m_request_data.fast_id = in_id;
			m_FBBind.m_request_data.fast_sign = in_sign;
			m_FBBind.m_request_data.facebook_id = in_facebook_id;
			m_FBBind.m_request_data.email = in_email;
			m_FBBind.m_request_data.birthday = in_birthday;
			m_FBBind.m_request_data.username = in_username;
			m_FBBind.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}
		
		//facebook login
		public bool SendFacebookLoginEx(string in_facebook_id,
									ConnBase<FBLoginRequestData, FBLoginResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<FBLoginRequestData, FBLoginResponseData>.callbackEventWithIDString on_error,
									ConnBase<FBLoginRequestData, FBLoginResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern for the Facebook login request.
			if(m_FBLogin == null)
				return false;
			
			m_FBLogin.SetupCallback(null,
								null,
								null,
								on_finish,
								null,
								null,
								on_error,
								on_timeout);
			
			return SendFacebookLogin(in_facebook_id);
		}
		
		//facebook login
		public bool SendFacebookLogin(string in_facebook_id)
		{
			// Only the Facebook id is sent, with GET.
			if(in_facebook_id == null) return false;
			
			if(m_FBLogin == null)
				return false;
			
			m_FBLogin.m_request_data.facebook_id = in_facebook_id;
			m_FBLogin.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}
		
		// Facebook Play.
		public bool SendFacebookPlayEx(
							string in_id, 
							string in_sign, 
							ConnBase<FBPlayRequestData, FBPlayResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<FBPlayRequestData, FBPlayResponseData>.callbackEventWithIDString on_error,
							ConnBase<FBPlayRequestData, FBPlayResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern; the handlers go on m_FBPlay.
			if(m_FBPlay == null)
				return false;
			
			m_FBPlay.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendFacebookPlay(in_id, in_sign);
		}
		
		// Facebook Play.
		public bool SendFacebookPlay(string in_id, string in_sign)
		{
			if(in_id == null) return false;
			if(in_sign == null) return false;
			
			if(m_FBPlay == null)
				return false;
			
			// This request's fields are named fb_id and fb_sign, not fast_id or email_id.
			m_FBPlay.m_request_data.fb_id = in_id;
			m_FBPlay.m_request_data.fb_sign = in_sign;
			m_FBPlay.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		// Facebook 註冊.
		public bool SendFacebookRegisterEx(string in_facebook_id,
										string in_email,
										string in_username,
										string in_birthday,
										ConnBase<FBRegisterRequestData, FBRegisterResponseData>.callbackEventWithResponseData on_finish,
										ConnBase<FBRegisterRequestData, FBRegisterResponseData>.callbackEventWithIDString on_error,
										ConnBase<FBRegisterRequestData, FBRegisterResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern. The order here is facebook id, email, username, birthday.
			if(m_FBRegister == null)
				return false;
			
			m_FBRegister.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendFacebookRegister(in_facebook_id, in_email, in_username, in_birthday);
		}
		
		// Facebook 註冊.
		public bool SendFacebookRegister(string in_facebook_id, string in_email, string in_username, string in_birthday)
		{
			// SendFacebookBind takes email, birthday, username, while this method takes email,
			// username, birthday. All are strings, so a swapped call compiles unnoticed.
			if(in_facebook_id == null) return false;
			if(in_email == null) return false;
			if(in_username == null) return false;
			if(in_birthday == null) return false;
			
			if(m_FBRegister == null)
				return false;
			
			m_FBRegister.m_request_data.facebook_id = in_facebook_id;
			m_FBRegister.m_request_data.email = in_email;
			m_FBRegister.m_request_data.username = in_username;
			m_FBRegister.m_request_data.birthday = in_birthday;
			m_FBRegister.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		// product_id
		public bool SendProductIDEx(string in_sid,
									ConnBase<ProductIDRequestData, ProductIDResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<ProductIDRequestData, ProductIDResponseData>.callbackEventWithIDString on_error,
									ConnBase<ProductIDRequestData, ProductIDResponseData>.callbackEventWithIDString on_timeout)
		{
			// Same Ex pattern for the product list request.
			if(m_ProductID == null)
				return false;
			
			m_ProductID.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendProductID(in_sid);
		}
		
		//取得 遊戲道具 清單.
		public bool SendProductID(string in_sid)
		{
			// The sid must be non-null; it is the only value sent with this GET.
			if(in_sid == null) return false;

			if(m_ProductID == null)
				return false;
			
			m_ProductID.m_request_data.sid = in_sid;
			m_ProductID.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		//月卡.
		public bool SendMonthlyCard()
		{
			//未完成.
			return false;
		}

		// 付款(apple store)
		public bool SendPaymentAppleStoreEx(string in_uid,
									string in_sid,
									string in_order_id,
									string in_receipt,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_error,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// The Apple, Google Play and MyCard payment paths all share m_Payment. Its handlers
			// are whichever Ex call ran last, and its single request object is overwritten by each
			// send.
			if(m_Payment == null)
				return false;
			
			m_Payment.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendPaymentAppleStore(in_uid, in_sid, in_order_id, in_receipt);
		}
		
		// 付款(apple store)
		public bool SendPaymentAppleStore(string in_uid, string in_sid, string in_order_id, string in_receipt)
		{
			// All four values must be non-null; no signature argument exists on this path.
			if(in_uid == null) return false;
			if(in_sid == null) return false;
			if(in_order_id == null) return false;
			if(in_receipt == null) return false;
			
			if(m_Payment == null)
				return false;
			
			m_Payment.m_request_data.uid = in_uid;
			m_Payment.m_request_data.sid = in_sid;
			m_Payment.m_request_data.apps_order_id = in_order_id;
			m_Payment.m_request_data.receipt = in_receipt;
			// Clearing the signature to an empty string also discards any signature left on the
			// shared request by an earlier Google Play or MyCard call.
			m_Payment.m_request_data.signature = string.Empty;
			
			// Apple payments are sent with POST.
			m_Payment.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		// 付款(google play)
		public bool SendPaymentGooglePlayEx(string in_uid,
									string in_sid,
									string in_order_id,
									string in_receipt,
									string in_signature,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_error,
									ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same shared m_Payment as the other payment paths, so these handlers replace any set
			// by another payment Ex call.
			if(m_Payment == null)
				return false;
			
			m_Payment.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendPaymentGooglePlay(in_uid, in_sid, in_order_id, in_receipt, in_signature);
		}
		
		// 付款(google play)
		public bool SendPaymentGooglePlay(string in_uid,
									string in_sid,
									string in_order_id,
									string in_receipt,
									string in_signature)
		{
			// All five values, including the signature, must be non-null.
			if(in_uid == null) return false;
			if(in_sid == null) return false;
			if(in_order_id == null) return false;
			if(in_receipt == null) return false;
			if(in_signature == null) return false;
			
			if(m_Payment == null)
				return false;
			
			m_Payment.m_request_data.uid = in_uid;
			m_Payment.m_request_data.sid = in_sid;
			m_Payment.m_request_data.apps_order_id = in_order_id;
			m_Payment.m_request_data.receipt = in_receipt;
			// Unlike the Apple path, the caller's signature is sent as given.
			m_Payment.m_request_data.signature = in_signature;
			
			m_Payment.ConnectToSDK(eConnectType.kHttpPOST);
			
			return true;
		}

		//此功能需要 client--合約API--管理員--mycard
		//get area 
		public string GetMyCardArea()
		{
			// Returns null until SetMyCardArea has accepted a value.
			return m_mycard_area;
		}

		//set area
		public bool SetMyCardArea(string in_area)
		{
			//hk=港, tw=台
			bool bResult = false;
			// Only the exact, case-sensitive strings "tw" and "hk" are accepted. Anything else,
			// such as "TW", returns false and keeps the previous area. in_area must not be null,
			// because Equals is called on it.
			if( in_area.Equals("tw") ) bResult = true;
			if( in_area.Equals("hk") ) bResult = true;
			if(!bResult) return false;

			m_mycard_area = in_area;
			return true;
		}
		
		// 取得認證碼.
		public bool SendMyCardBuyEx(string in_uid,
									string in_sid,
									string in_product_id,
									string in_area,
									ConnBase<MyCardAuthCodeRequestData, MyCardAuthCodeResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<MyCardAuthCodeRequestData, MyCardAuthCodeResponseData>.callbackEventWithIDString on_error,
									ConnBase<MyCardAuthCodeRequestData, MyCardAuthCodeResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern; these handlers go on m_MyCardAuthCode, not on m_Payment.
			if(m_MyCardAuthCode == null)
				return false;
			
			m_MyCardAuthCode.SetupCallback(null,
											null,
											null,
											on_finish,
											null,
											null,
											on_error,
											on_timeout);
			
			return SendMyCardBuy(in_uid, in_sid, in_product_id, in_area);
		}
		
		// 取得認證碼.
		public bool SendMyCardBuy(string in_uid, string in_sid, string in_product_id, string in_area)
		{
			// All four values must be non-null; in_area is not checked against "tw" or "hk" here.
			if(in_uid == null) return false;
			if(in_sid == null) return false;
			if(in_product_id == null) return false;
			if(in_area == null) return false;
			
			if(m_MyCardAuthCode == null)
				return false;
			
			m_MyCardAuthCode.m_request_data.uid = in_uid;
			m_MyCardAuthCode.m_request_data.sid = in_sid;
			m_MyCardAuthCode.m_request_data.product_id = in_product_id;
			// The area comes from this call's argument, not from m_mycard_area.
			m_MyCardAuthCode.m_request_data.area = in_area;
			
			m_MyCardAuthCode.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}

		// 付款(mycard)
		public bool SendMyCardPayEx(
							string in_uid,
							string in_sid,
							string in_order_id,
							string in_receipt,
							string in_signature,
							ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithResponseData on_finish,
							ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_error,
							ConnBase<PaymentRequestData, PaymentResponseData>.callbackEventWithIDString on_timeout)
		{
			// Shares m_Payment with the store payment paths, so the handlers set here also receive
			// any store payment sent afterwards.
			if(m_Payment == null)
				return false;
			
			m_Payment.SetupCallback(null,
									null,
									null,
									on_finish,
									null,
									null,
									on_error,
									on_timeout);
			
			return SendMyCardPay(in_uid, in_sid, in_order_id, in_receipt, in_signature);
		}
		
		// 付款(mycard)
		public bool SendMyCardPay(string in_uid,
							string in_sid,
							string in_order_id,
							string in_receipt,
							string in_signature)
		{

			// All five values must be non-null, as on the Google Play path.
			if(in_uid == null) return false;
			if(in_sid == null) return false;
			if(in_order_id == null) return false;
			if(in_receipt == null) return false;
			if(in_signature == null) return false;
			
			if(m_Payment == null)
				return false;
			
			m_Payment.m_request_data.uid = in_uid;
			m_Payment.m_request_data.sid = in_sid;
			m_Payment.m_request_data.apps_order_id = in_order_id;
			m_Payment.m_request_data.receipt = in_receipt;
			m_Payment.m_request_data.signature = in_signature;
			
			// Same request fields as the store payments, but sent with GET, while the Apple and
			// Google Play paths use POST.
			m_Payment.ConnectToSDK(eConnectType.kHttpGET);
			
			return true;
		}


		//推播.
		public bool SendPushRegisterEx(string in_uid,
									string in_ver,
									string in_token,
									ConnBase<PushNotificationRegisterRequestData, PushNotificationRegisterResponseData>.callbackEventWithResponseData on_finish,
									ConnBase<PushNotificationRegisterRequestData, PushNotificationRegisterResponseData>.callbackEventWithIDString on_error,
									ConnBase<PushNotificationRegisterRequestData, PushNotificationRegisterResponseData>.callbackEventWithIDString on_timeout)
		{
			
			// Same Ex pattern; SendPushRegister may call OnFinish synchronously before this
			// returns.
			if(m_PushRegister == null)
				return false;
			
			m_PushRegister.SetupCallback(null,
										null,
										null,
										on_finish,
										null,
										null,
										on_error,
										on_timeout);
			
			return SendPushRegister(in_uid, in_ver, in_token);
		}
		
		//推播.
		public bool SendPushRegister(string in_uid, string in_ver, string in_token)
		{
			// All three must be non-null, because each is compared with the saved request below.
			if(in_uid == null) return false;
			if(in_ver == null) return false;
			if(in_token == null) return false;
			
			if(m_PushRegister == null)
				return false;
			
			//如果token有紀錄則不再送註冊請求
			FileIO<PushNotificationRegisterRequestData> file_obj = m_PushRegister.GetRequestFile();
			// A saved earlier push request is compared with the new values to decide whether a
			// network call is needed.
			if(file_obj.CheckFile(true))
			{
				// The saved request replaces m_request_data even when it turns out not to match.
				// In that case the three assignments further down overwrite its fields.
				m_PushRegister.m_request_data = (PushNotificationRegisterRequestData) file_obj.LoadDataFromFile(true);
				
				bool bCheckPush = true;
				// All three of uid, push_ver and token must match. For example, saved uid "A", ver
				// "1", token "t" against a call with token "u" fails the third test, so a new GET
				// is sent.
				bCheckPush &= m_PushRegister.m_request_data.uid.CompareTo(in_uid) == 0;
				bCheckPush &= m_PushRegister.m_request_data.push_ver.CompareTo(in_ver) == 0;
				bCheckPush &= m_PushRegister.m_request_data.token.CompareTo(in_token) == 0;
				
				if(bCheckPush)
				{
					//已註冊.
					m_PushRegister.m_response_base_data.succ = 1;
					m_PushRegister.m_response_base_data.error_msg = "Push Token Already Registed.";
					m_PushRegister.m_response_base_data.process_time = "0";
					
					// The cached path calls OnFinish synchronously with whatever m_response_data
					// currently holds. Only the request was read from the file, not a response.
					if(m_PushRegister.OnFinish != null)
						m_PushRegister.OnFinish(m_PushRegister.m_response_data);
					
					return true;
				}
			}
			
			// Reached when there is no saved file or any of the three values differs.
			m_PushRegister.m_request_data.uid = in_uid;
			m_PushRegister.m_request_data.push_ver = in_ver;
			m_PushRegister.m_request_data.token = in_token;

			
			m_PushRegister.ConnectToSDK(eConnectType.kHttpGET);		
			return true;
		}

		//===functions
		/// <summary>
		///取得裝置編號
		/// </summary>
		public string GetDeviceID()
		{
			// Resolved on the first call and then kept. Passing null to SetDeviceID makes the next
			// call read the system identifier again.
			if(m_device_id == null)
			{ 
				m_device_id = SystemInfo.deviceUniqueIdentifier;
			}
			
			return m_device_id;
		}
		
		/// <summary>
		///設定裝置編號
		/// </summary>
		public void SetDeviceID(string in_id)
		{
			// Any value is accepted, including null, which resets the lazy lookup.
			m_device_id = in_id;
		}
		
		/// <summary>
		/// UUID
		/// </summary>
		public string GetUUID()
		{
			if(m_uuid == null)
			{ 
				// Uses the same system identifier as GetDeviceID.
				m_uuid = SystemInfo.deviceUniqueIdentifier;
			}
			
			return m_uuid;
		}
		
		/// <summary>
		/// UUID
		/// </summary>
		public void SetUUID(string in_id)
		{
			m_uuid = in_id;
		}
		
		//Password
		public string GetPassword()
		{
			// Returns whatever SetPassword stored; null until then, which IsInnerDataReady counts
			// as not ready.
			return m_pwd;
		}
		
		//Password
		public void SetPassword(string in_pwd)
		{
			m_pwd = in_pwd;
		}
		
		public eOS_sys GetDefaultOSType()
		{
			// Overwrites any type set earlier by SetOSType. InitializePlatformInformation calls
			// this, so a SetOSType call has to come after it to take effect.
			m_os_type = eOS_sys.kAndroid;
			return m_os_type;
		}
		
		public eOS_sys GetOSType()
		{
			return m_os_type;
		}
		
		public void SetOSType(eOS_sys in_type)
		{
			m_os_type = in_type;
		}
		
		public long GetUnixTimeNow()
		{
			// Whole seconds since the Unix epoch. The cast truncates toward zero, so 1234.9
			// seconds becomes 1234.
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
		}
		
		public string GetIP()
		{
			// Cleared first so the result reflects only this lookup, never a value from SetIP.
			m_ip_address = null;
			
			try
			{
				string in_host_name = Dns.GetHostName();
				IPHostEntry host_entry = Dns.GetHostEntry(in_host_name);
				IPAddress[] ip_buffer = host_entry.AddressList;
				
				int loop_count = 0;
				foreach(IPAddress ip_info in ip_buffer)
				{
					bool bCheck_ip4 = (ip_info.AddressFamily == AddressFamily.InterNetwork);
					bool bCheck_ip6 = (ip_info.AddressFamily == AddressFamily.InterNetworkV6);

					if(bCheck_ip4)
					{
						//只要 ipv4, 取最後一個.
						m_ip_address = ip_buffer[loop_count].ToString();
					}

					loop_count += 1;
				}

				if(m_ip_address == null)
				{
					m_ip_address = ip_buffer[loop_count - 1].ToString();
				}

			} catch(Exception)
			{
				m_ip_address = "0.0.0.0";
			}

			return m_ip_address;
		}
		
		public void SetIP(string in_ip)
		{
			m_ip_address = in_ip;
		}
		
		public string GetGameKey()
		{
			return m_game_pkey;
		}
		
		public void SetGameKey(string in_key)
		{
			m_game_pkey = in_key;
		}
		
		public string GetGameName()
		{
			return m_game_name;
		}
		
		public void SetGameName(string in_name)
		{
			m_game_name = in_name;
		}
		
		public string GetGameVersion()
		{
			return m_game_version;
		}
		
		public void SetGameVersion(string in_ver)
		{
			m_game_version = in_ver;
		}
		
		/// <summary>
		/// 取得完整Unity手機系統的版本號碼資訊.
		/// For example: Android OS 4.1.2 / API-16 (JZO54K/1288321)
		/// </summary>
		public string GetSystemNumberFullString()
		{
			//return full description of Unity
            return SystemInfo.operatingSystem;
		}
		
		/// <summary>
		/// Parses the same operating-system string that GetSystemNumberFullString returns.
		/// InitializePlatformInformation stores the result through SetSystemNumber.
		/// </summary>
		public string GetSystemNumberParsedString()
		{
			// parse operating system number form Unity
			return Utilities.ParseSystemNumber(SystemInfo.operatingSystem);
		}
		
		/// <summary>
		/// 手機系統版本號碼
		/// </summary>
		public string GetSystemNumber()
		{
			// Null until SetSystemNumber runs; IsInnerDataReady requires it.
			return m_os_ver;
		}
		
		/// <summary>
		/// 手機系統版本號碼
		/// </summary>
		public void SetSystemNumber(string in_ver)
		{
			m_os_ver = in_ver;
		}
		
		public string GetServerID()
		{
			return m_server_id;
		}
		
		public void SetServerID(string in_id)
		{
			m_server_id = in_id;
		}


		/// <summary>
		/// Awake, 執行生命週期-1，Awake只運行一次。Awake用於在游戏開始之前初始化變量或游戏狀態。
		/// </summary>
		public void Awake()
		{
			// Only the first instance is set up. A later instance whose Awake runs takes neither
			// branch, so it stays alive but uninitialized and creates no components.
			if(inst == null)
			{

				//遊戲回到物件, 不會被destroy.
				//如果你把 WELNORO 加入 Hierarchy, 則DontDestroyOnLoad() 時..會新增第2個GNSDK.
				//建議無論如何,你的object, DontDestroyOnLoad 只能有1次

				DontDestroyOnLoad(this.gameObject);

				// inst is assigned before Init, so code that runs during Init can already reach
				// ObjectManager.inst.
				inst = this;
				
				// Init runs only from this branch, so its components exist only on the instance
				// stored in inst.
				Init();
				
			} else if(inst != this) {
					
				//遊戲回到物件, DontDestroyOnLoad只能有1次.
			}

		}
		
		/// <summary>
		/// 初始化
		/// </summary>
		public void Init()
		{
			//各資料結構
			m_RequestBase = new RequestBase();
			// CreateRequestBaseData fills this at the end of Init. Unless set earlier, game name,
			// game version and system number are still null then, while device id, timestamp and
			// IP are resolved at that moment.
			m_ResponseBase = new ResponseBase();
			
			// Each request type gets its own child object carrying one component. Being parented
			// to this object, the children persist with it across scene loads.
			goFastRegister = AddChildGameObject("fast_register");
			m_FastRegister = goFastRegister.gameObject.AddComponent<FastRegister>();
			
			goFastLogin = AddChildGameObject("fast_login");
			m_FastLogin = goFastLogin.gameObject.AddComponent<FastLogin>();
			
			goEmailBind = AddChildGameObject("email_bind");
			m_EmailBind = goEmailBind.gameObject.AddComponent<EmailBind>();
			
			goEmailForget = AddChildGameObject("email_forget");
			m_EmailForget = goEmailForget.gameObject.AddComponent<EmailForget>();
			
			goEmailLogin = AddChildGameObject("email_login");
			m_EmailLogin = goEmailLogin.gameObject.AddComponent<EmailLogin>();
			
			goEmailPasswordUpdate = AddChildGameObject("email_password_update");
			m_EmailPasswordUpdate = goEmailPasswordUpdate.gameObject.AddComponent<EmailPasswordUpdate>();
			
			goEmailPlay = AddChildGameObject("email_play");
			m_EmailPlay = goEmailPlay.gameObject.AddComponent<EmailPlay>();
			
			goEmailRegister = AddChildGameObject("email_register");
			m_EmailRegister = goEmailRegister.gameObject.AddComponent<EmailRegister>();
			
			goEmailReset = AddChildGameObject("email_reset");
			m_EmailReset = goEmailReset.gameObject.AddComponent<EmailReset>();
			
			goFBBind = AddChildGameObject("fb_bind");
			m_FBBind = goFBBind.gameObject.AddComponent<FBBind>();
			
			goFBLogin = AddChildGameObject("fb_login");
			m_FBLogin = goFBLogin.gameObject.AddComponent<FBLogin>();
			
			goFBPlay = AddChildGameObject("fb_play");
			m_FBPlay = goFBPlay.gameObject.AddComponent<FBPlay>();
			
			goFBRegister = AddChildGameObject("fb_register");
			m_FBRegister = goFBRegister.gameObject.AddComponent<FBRegister>();
			
			goProductID = AddChildGameObject("product_id");
			m_ProductID = goProductID.gameObject.AddComponent<ProductID>();
			
			goPayment = AddChildGameObject("payment");
			m_Payment = goPayment.gameObject.AddComponent<Payment>();
			
			goMyCardAuthCode = AddChildGameObject("mycard_authcode");
			m_MyCardAuthCode = goMyCardAuthCode.gameObject.AddComponent<MyCardAuthCode>();
			
			goGameVersionCheck = AddChildGameObject("game_version_check");
			m_GameVersionCheck = goGameVersionCheck.gameObject.AddComponent<GameVersionCheck>();
			
			goSDKVersionCheck = AddChildGameObject("sdk_version_check");
			m_SDKVersionCheck = goSDKVersionCheck.gameObject.AddComponent<SDKVersionCheck>();
			
			goPushRegister = AddChildGameObject("push_regiester");
			// This is the nineteenth and last component; ResetSDKURL and InitSDKEntry each update
			// exactly these nineteen.
			m_PushRegister = goPushRegister.gameObject.AddComponent<PushNotificationRegister>();
			
			//各data structure的初始值
			CreateRequestBaseData();
			
			//處理完成
			m_bInitialized = true;
		}

		public void ResetSDKURL(string in_url)
		{
			// Pushes in_url straight to all nineteen components without updating m_sdk_site. A
			// later InitSDKEntry or InitializePlatformInformation therefore replaces this URL
			// again. It must run after Init, because every component is called directly.
			m_FastRegister.SetSDKURL(in_url);
			m_FastLogin.SetSDKURL(in_url);
			m_EmailBind.SetSDKURL(in_url);
			m_EmailForget.SetSDKURL(in_url);
			m_EmailLogin.SetSDKURL(in_url);
			m_EmailPasswordUpdate.SetSDKURL(in_url);
			m_EmailPlay.SetSDKURL(in_url);
			m_EmailRegister.SetSDKURL(in_url);
			m_EmailReset.SetSDKURL(in_url);
			m_FBBind.SetSDKURL(in_url);
			m_FBLogin.SetSDKURL(in_url);
			m_FBPlay.SetSDKURL(in_url);
			m_FBRegister.SetSDKURL(in_url);
			m_ProductID.SetSDKURL(in_url);
			m_Payment.SetSDKURL(in_url);
			m_MyCardAuthCode.SetSDKURL(in_url);
			m_GameVersionCheck.SetSDKURL(in_url);
			m_SDKVersionCheck.SetSDKURL(in_url);
			m_PushRegister.SetSDKURL(in_url);
		}

		/// <summary>
		/// Start, 執行生命週期-2，Start只運行一次..在awake之後，update前。
		/// </summary>
		public void Start()
		{
			//生命週期 2. Awake之後, 就是Start了...
			
		}
		
		/// <summary>
		/// Update
		/// </summary>
		public void Update()
		{
		}
		
		//Create class
		public GameObject AddChildGameObject(string name)
		{
			// The new object starts at the scene root and is then moved under this object's
			// transform.
			GameObject go = new GameObject();
			
			go.name = name;
			go.transform.parent = gameObject.transform;
			return go;
		}
		
		//create request base
		public RequestBase CreateRequestBaseData()
		{
			
			// Each value is read at call time; calling this again after the setters refreshes the
			// shared snapshot.
			m_RequestBase.os_sys = ((int)GetOSType()).ToString();
			m_RequestBase.game_name = GetGameName();
			m_RequestBase.system_number = GetSystemNumber();
			m_RequestBase.device_id = GetDeviceID();
			m_RequestBase.game_version = GetGameVersion();

			//timestamp 使用 string
			m_RequestBase.timestamp = GetUnixTimeNow().ToString();
			// GetIP performs a fresh DNS lookup each time this runs.
			m_RequestBase.ip = GetIP();
			
			return m_RequestBase;
		}

		//適用於 需要自行設定 更多初始值
		//目前先提供遊戲名稱與遊戲固定密碼設定功能.其他預設..
		//注意這沒有做任何預設值的輸入檢查,所以你必須輸入string類型值.且值齊全.否則請自行改code.
		public bool InitializePlatformInformation(string in_game_name, string in_game_key, string in_game_pwd, string in_game_ver)
		{
			// The site has to be set before InitSDKEntry, because InitSDKEntry copies m_sdk_site
			// into each component. In the reverse order, the components would receive the
			// previous, possibly null, value.
			SetSDKSite("sdk.provider.example");

			//執行此函數後.須執行各module的 設定/初始化
			InitSDKEntry();

			// The argument values are stored without checks; a null argument simply leaves its
			// field null.
			SetGameName(in_game_name);
			SetGameKey(in_game_key);
			SetGameVersion(in_game_ver);
			// Server id is reset to "0" on every call, so a value set earlier with SetServerID is
			// lost.
			SetServerID("0");

			//使用手機本身的UUID
			GetUUID();
			//password使用輸入值
			SetPassword(in_game_pwd);

			//使用預設的OSType
			GetDefaultOSType();

			//使用本身的值
			GetDeviceID();

			//忽略 Required機制.直接取相對應值
			GetIP();

			//忽略 Required機制.直接取相對應值
			SetSystemNumber(GetSystemNumberParsedString());

			// A null game name, key, version or password leaves its field null, which makes this
			// return false. Components already have the site URL at that point either way.
			bool result = IsInnerDataReady();
			return result;
		}
		
		//該功能提供 用戶可自行更改 網域位置
		public void SetSDKSite(string in_url)
		{
			// Nothing is pushed to the components here; InitSDKEntry has to run afterwards for the
			// new site to take effect.
			m_sdk_site = in_url;
		}
		
		//初始化...
		public void InitSDKEntry()
		{
			// Copies the current m_sdk_site into the same nineteen components as ResetSDKURL, so
			// all requests share one site.
			m_FastLogin.SetSDKURL(m_sdk_site);
			m_FastRegister.SetSDKURL(m_sdk_site);
			m_EmailBind.SetSDKURL(m_sdk_site);
			m_EmailForget.SetSDKURL(m_sdk_site);
			m_EmailLogin.SetSDKURL(m_sdk_site);
			m_EmailPasswordUpdate.SetSDKURL(m_sdk_site);
			m_EmailPlay.SetSDKURL(m_sdk_site);
			m_EmailRegister.SetSDKURL(m_sdk_site);
			m_EmailReset.SetSDKURL(m_sdk_site);
			m_FBBind.SetSDKURL(m_sdk_site);
			m_FBLogin.SetSDKURL(m_sdk_site);
			m_FBPlay.SetSDKURL(m_sdk_site);
			m_FBRegister.SetSDKURL(m_sdk_site);
			m_ProductID.SetSDKURL(m_sdk_site);
			m_Payment.SetSDKURL(m_sdk_site);
			m_MyCardAuthCode.SetSDKURL(m_sdk_site);
			m_GameVersionCheck.SetSDKURL(m_sdk_site);
			m_SDKVersionCheck.SetSDKURL(m_sdk_site);
			m_PushRegister.SetSDKURL(m_sdk_site);
		}
		
		//其他有些Native客戶端架構,會先讀取設定檔.預先取得相關資訊,我們提供方法讓他自行輸入值
		public bool IsInnerDataReady()
		{
			// Only presence is checked, so empty strings pass. Server id, IP and OS type are not
			// part of this check.
			if(m_sdk_site == null)	return false;		//You Must Call SetSDKSite
			if(m_game_name == null)return false;		//You Must Call SetGameName
			if(m_game_version == null)	return false;   //You Must Call SetGameVersion
			if(m_game_pkey == null)	return false;		//You Must Call SetGameKey
			if(m_os_ver == null)	return false;		//You Must Call SetSystemNumber
			if(m_device_id == null)	return false;		//You Must Call GetDeviceID or SetDeviceID
			if(m_uuid == null)	return false;		//You Must Call GetUUID or SetUUID
			if(m_pwd == null)	return false;		//You Must Call SetPassword
			//ok-------------------------------
			return true;
		}
		#endregion
	}
}
