/*
 * Runs Facebook operations (login, logout, invitable-friend list, invite request, friend list, own
 * profile) one at a time as a per-frame state machine on a persistent singleton. Callers queue an
 * operation with Request. Update starts the next queued one whenever Seq is NONE, and on other
 * frames calls the Update method for the current Seq, which steps through SubSeq stages. SDK, Auth
 * and server callbacks move SubSeq forward or end the operation. Every ending writes ResultTable
 * (1 success, 0 nothing done or cancelled, -1 failure), sometimes ErrorTable and LastAccessTable,
 * and resets Seq to NONE. Callers poll IsBusy, Result, IsError and GetErrorMessage, keyed by the
 * FB_SEQ value.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;
using Gallerex.GALLANO;
using Facebook.Unity;
using facebook;
using ClientTranslate = EvtaFen.ClientTranslate;

public class MenuFacebookAPI : SingletonMonoBehaviour<MenuFacebookAPI>
{
	/// <summary>
	/// Set to 1 when an operation starts. It drops back to 0 only when Update finds Seq at NONE
	/// with an empty queue, so IsBusy stays true until the frame after the last operation ends.
	/// </summary>
	private int status = 0;
	
	[HideInInspector]
	[SerializeField]
	public string	errorString = null;
	
	/// <summary>
	/// Values below END are the keys of ResultTable and ErrorTable, and END is their count.
	/// </summary>
	public enum FB_SEQ
	{
		NONE = 0,
		LOGIN,
		LOGOUT,
		INVITE_LIST,
		INVITE_REQUEST,
		FRIEND_LIST,
		GET_MY_PROFILE,
		
		END
	};
	
	/// <summary>
	/// Stored in ErrorTable and turned into text by GetErrorMessage. NONE and NETWORK_ERROR both
	/// get the generic network message.
	/// </summary>
	public enum ERROR_ID {
		NONE = 0,
		NETWORK_ERROR,
		LOGIN_INVALID_PFUID_ERROR,
		LOGIN_INVALID_APPID_ERROR,
		LOGIN_TIMEOUT,
	};
	
	[SerializeField]
	[HideInInspector]
	public string FACEBOOK_ID = null;
	
	private FBFriendApiResult invitableFriendList = null;
	private FBFriendApiResult preferFriendList = null;
	
	[SerializeField]
	[HideInInspector]
	public FBUserData myFBProfile = null;
	private bool bGetFBProfile = false;

	/// <summary>
	/// Seq is the running operation, as an FB_SEQ value. SubSeq is its stage, reset to 0 whenever
	/// an operation starts.
	/// </summary>
	private int Seq;
	private int SubSeq;
	private string paramString;

	class RequestParam
	{
		public int seq;
		public string param;
	}

	/// <summary>
	/// First-in first-out queue of operations requested while another was running.
	/// </summary>
	private List<RequestParam> requestList = new List<RequestParam>();

	/// <summary>
	/// Initialize fills both tables with a 0 for every FB_SEQ value below END, so their indexers do
	/// not throw for those keys.
	/// </summary>
	private Dictionary<int,int> ResultTable = new Dictionary<int, int>();
	private Dictionary<int,int> ErrorTable = new Dictionary<int, int>();
	/// <summary>
	/// Has no entry for an operation until one of its ending paths records the server time.
	/// RequestedTime returns 0 until then.
	/// </summary>
	private Dictionary<int,long> LastAccessTable = new Dictionary<int, long>();
	
	/// <summary>
	/// Game UserID to the matching Facebook friend, filled by the FRIEND_LIST operation and cleared
	/// when that operation starts.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public Dictionary<int,FBFriendInfo> fbGamePlayUserDataMap = new Dictionary<int, FBFriendInfo>();
	
	/// <summary>
	/// Filled by callbackInviteList with only the invitable friends that are not in
	/// fbGamePlayUserDataMap.
	/// </summary>
	private List<FBUserData> inviteLists = new List<FBUserData>();
	
	
	/// <summary>
	/// Shared by the chained Auth callbacks in getUserIdsFromFacebookUsers and read at FRIEND_LIST
	/// stage 3.
	/// </summary>
	private bool b_callback_error = false;
	private bool isWaitCallBack = false;
	
	/// <summary>
	/// The login timeout counts only while this is above 0. OnApplicationPause sets it when the app
	/// resumes during login stage 1.
	/// </summary>
	private long startWaitTime = 0;
	
	
	/// <summary>
	/// Links a game UserID to its Facebook profile. gameUserData stays null until a FRIEND_SEARCH
	/// reply with RESULT 1 lists that user.
	/// </summary>
	public class FBFriendInfo {
		public int					UserID;
		public FBUserData			fbUserData;
		public SaveData.FriendInfo	gameUserData;
	}
	

	void Awake()
	{
		// Keeps the first instance. Any later copy destroys its GameObject before Initialize or
		// FB.Init can run again.
		if (this != SingletonMonoBehaviour<MenuFacebookAPI>.Instance) {
			Destroy (gameObject);
			return;
		}

		DontDestroyOnLoad (gameObject);
		Initialize ();
		// The SDK takes no request before its Init (Request drops them until then).
		FB.Init ();
	}

	
	void Start()
	{
		startWaitTime = 0;
	}
	
	
	/// <summary>
	/// Arms the login timeout only on resume, and only while waiting for the login dialog at LOGIN
	/// stage 1.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus==false){	// Unpause
			if(Seq == (int)FB_SEQ.LOGIN && SubSeq == 1){
				startWaitTime = ServerClient.Instance.ServerTime;
			}
		}
	}
	

	void Update()
	{
		switch(Seq){

		case (int)FB_SEQ.NONE:
			// Starts the oldest queued request. When the queue is empty, status returns to 0 here
			// and nowhere else.
			if(requestList.Count > 0){
				RequestParam fb = requestList[0];
				Seq = fb.seq;
				paramString = fb.param;
				SubSeq = 0;

				requestList.Remove(fb);
				status = 1;
			}else{
				status = 0;
			}
			break;
		case (int)FB_SEQ.LOGIN:
			UpdateLogin();
			break;
		case (int)FB_SEQ.LOGOUT:
			UpdateLogout();
			break;
		case (int)FB_SEQ.INVITE_LIST:
			UpdateInviteList();
		break;
		case (int)FB_SEQ.INVITE_REQUEST:
			UpdateInviteRequest();
		break;
		case (int)FB_SEQ.FRIEND_LIST:
			UpdateFriendList();
		break;
		case (int)FB_SEQ.GET_MY_PROFILE:
			UpdateGetMyProfile();
			break;
		}
	}
	
	
	/// <summary>
	/// Resets the queue, the tables and the stage. ResultTable.Clear runs twice, so the loop below
	/// always starts from an empty table.
	/// </summary>
	private void Initialize()
	{
		requestList.Clear();

		ResultTable.Clear();
		LastAccessTable.Clear();
		fbGamePlayUserDataMap.Clear();
		
		bGetFBProfile = false;
		Seq = 0;
		SubSeq = 0;
		
		ResultTable.Clear();
		for(int i=0 ; i<(int)FB_SEQ.END ; i++){
			ResultTable.Add(i,0);
		}

		ErrorTable.Clear();
		for(int i=0 ; i<(int)FB_SEQ.END ; i++){
			ErrorTable.Add(i,0);
		}
	}

	public bool IsLogin()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// True while an operation runs or is queued, and for one frame after the last one ends.
	/// </summary>
	public bool IsBusy()
	{
		return( status == 1 ) ? true : false;
	}
	
	public bool IsError( int seq )
	{
		return (ResultTable[seq] == -1) ? true : false;
	}
	
	/// <summary>
	/// The PFUID and APPID messages are format strings filled with SaveData.Data.USER_ID and
	/// FACEBOOK_ID respectively.
	/// </summary>
	public string GetErrorMessage( int seq )
	{

		switch(ErrorTable[seq])
		{
		case (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR:
			return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fb_error_invalid_pfuid"), SaveData.Data.USER_ID);
		case (int)ERROR_ID.LOGIN_INVALID_APPID_ERROR:
			return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fb_error_invalid_appid"), FACEBOOK_ID);
		case (int)ERROR_ID.LOGIN_TIMEOUT:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fb_error_login_timeout");
		default:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fb_error_net");
		}
	}
	
	public int GetErrorID( int seq )
	{
		return ErrorTable[seq];
	}
	
	public int Result( int seq )
	{
		return ResultTable[seq];
	}
	
	public long RequestedTime( int seq )
	{
		if (LastAccessTable.ContainsKey(seq))
		{
			return LastAccessTable[seq];
		}
		
		return 0L;
	}
	
	
	/// <summary>
	/// Moves SubSeq from 0 to 1 and opens the SDK login asking only for user_friends. Returns false
	/// when already logged in, which UpdateLogin records as result 0.
	/// </summary>
	private bool Login()
	{
		if (FB.IsLoggedIn == false)
		{
			Seq = (int)FB_SEQ.LOGIN;
			SubSeq++;
			
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;

			FB.LogInWithReadPermissions(new string[]{"user_friends"}, callbackLogin);
			errorString = null;

			startWaitTime = 0;
			
			return true;
		}
		
		return false;
	}


	void callbackLogin(ILoginResult result)
	{
		// Ignores callbacks that arrive after the login has left stage 1, for example after a
		// timeout.
		if (Seq != (int)FB_SEQ.LOGIN || SubSeq != 1)
			return;

		if (result.Error != null)
		{
			errorString = result.Error;
			ResultTable[Seq] = -1;
			Seq = (int)FB_SEQ.NONE;
		}
		else if (FB.IsLoggedIn == false)
		{
			// A login closed without error leaves ResultTable at the 0 written by Login, so the
			// caller sees neither success nor error.
			Seq = (int)FB_SEQ.NONE;
		}
		else
		{
			// Moves to stage 2 and fetches the user's own profile. callbackGetProfileLogin then
			// moves to stage 3.
			FACEBOOK_ID = AccessToken.CurrentAccessToken.UserId;
			SubSeq++;
			FB.API("me?fields=id,name,picture", HttpMethod.GET, callbackGetProfileLogin);
		}
	}
	

	/// <summary>
	/// On error the login ends with -1 here without calling FB.LogOut. On success the parsed
	/// profile is kept and the stage moves from 2 to 3.
	/// </summary>
	void callbackGetProfileLogin(IGraphResult result)
	{
		if (result.Error != null){
			ResultTable[Seq] = -1;
			Seq = (int)FB_SEQ.NONE;

		}else{
			myFBProfile = JsonMapper.ToObject<FBUserData>(result.RawResult);
			bGetFBProfile = true;
			SubSeq++;
		}
	}


	void UpdateLogin()
	{
		// Stage flow: 0 start, 1 wait for dialog, 2 wait for profile, 3 start Auth, 4 wait for
		// Auth, 5 server login, 6 wait for server, 8 failure. Stages 2, 4 and 7 only wait.
		switch(SubSeq){
		case 0:
			if(Login() == false)
			{
				ResultTable[Seq] = 0;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1: // Login -> callbackLogin -> callbackGetProfileLogin
			
			// 待ち時間をチェックする
			if(startWaitTime > 0){
				// With startWaitTime 1000 and ServerTime 9001, elapsed is 8001, which is over
				// 8000, so the login fails as LOGIN_TIMEOUT.
				long elapsedTime = ServerClient.Instance.ServerTime - startWaitTime;
				
				if(elapsedTime > 8000){
					startWaitTime = 0;
					
					ErrorTable[Seq] = (int)ERROR_ID.LOGIN_TIMEOUT;
					SubSeq = 8;
				}
			}
			
			break;
			
		case 2:
			break;
			
		// Advances to 4 before calling Auth, so this stage runs only once even if the callback
		// takes several frames. Success then moves to 5.
		case 3:
			SubSeq++;

			// Authenticate Facebook.
			Auth.Authenticate(PlatformID.Facebook, AccessToken.CurrentAccessToken.TokenString,
				delegate (string result) {
					SubSeq++;
				}, delegate (long errorCode) {
					// AUTH_DATA_INVALID_ERROR is reported with the same invalid-PFUID message as
					// AUTH_INVALID_PFUID_ERROR.
					if (errorCode == ErrorCode.AUTH_INVALID_PFUID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR;
					} else if (errorCode == ErrorCode.AUTH_INVALID_APPUID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_APPID_ERROR;
					} else if (errorCode == ErrorCode.AUTH_DATA_INVALID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR;
					} else {
						ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					}
					errorString = ErrorCode.GetErrorMessage(errorCode);
					SubSeq = 8;
				}
			);
			break;

		case 4:
			break;

		// Hands the Facebook user id to ServerClient before its FACEBOOK_LOGIN request.
		case 5:
			ServerClient.Instance.FACEBOOK_ID = AccessToken.CurrentAccessToken.UserId;
			ServerClient.Instance.Request(ServerClient.SEQ.FACEBOOK_LOGIN);
			SubSeq++;
			break;
			
		case 6:
			// Only a server error (to stage 8) or RESULT 1 (success) leaves this stage.
			if (ServerClient.Instance.IsBusy() == false)
			{
				if (ServerClient.Instance.IsError() == true){
					SubSeq = 8;
				}else if (SCAPI_FacebookLogin.Data != null && SCAPI_FacebookLogin.Data.RESULT == 1 ){
					ResultTable[Seq] = 1;
					LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
					Seq = 0;
				}
			}
			break;
			
		case 7:
			break;
			
		// Every login failure path arrives here. It signs out of Facebook so a failed login does
		// not leave the SDK logged in.
		case 8:
			FB.LogOut();
			ResultTable[Seq] = -1;
			LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
			Seq = (int)FB_SEQ.NONE;
			break;
		}
	}
	
	/// <summary>
	/// Runs while Seq is LOGOUT, so these writes reset the LOGOUT entries. Moves SubSeq from 0 to
	/// 1.
	/// </summary>
	private bool Logout()
	{
		if (FB.IsLoggedIn == true)
		{
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;

			FB.LogOut();
			return true;
		}

		return false;
	}
	
	void UpdateLogout()
	{
		switch(SubSeq){
		case 0:
			if(Logout() == false)
			{
				ResultTable[Seq] = 0;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = 0;
			}
			break;
		// The server logout request is sent only after FB.LogOut has run.
		case 1:
			ServerClient.Instance.Request(ServerClient.SEQ.FACEBOOK_LOGOUT);
			SubSeq++;
			break;
			
		case 2:
			if (ServerClient.Instance.IsBusy() == false)
			{
				// A server error ends the logout as a success for now, as FB.LogOut has already run;
				// otherwise RESULT 1 finishes it.
				if (ServerClient.Instance.IsError() == true){ //いったん成功で終らせておく
				}
				
				if(ServerClient.Instance.IsError() == true || (SCAPI_FacebookLogout.Data != null && SCAPI_FacebookLogout.Data.RESULT == 1))
				{
					myFBProfile = null;
					bGetFBProfile = false;
					ResultTable[Seq] = 1;
					LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
					Seq = 0;
				}
			}
			break;	
		}
	}
	
	
	/// <summary>
	/// Clears earlier results and asks the Graph API for invitable friends. Returns false when not
	/// logged in, which UpdateInviteList records as -1.
	/// </summary>
	private bool RequestInviteList()
	{
		if (FB.IsLoggedIn)
		{
			invitableFriendList = null;
			inviteLists.Clear();
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			
			FB.API("/me/invitable_friends", HttpMethod.GET, callbackInviteList);
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// Ends the operation on both paths. An error sets -1 and NETWORK_ERROR; otherwise the result
	/// is 1.
	/// </summary>
	void callbackInviteList(IGraphResult result)
	{
		if (result.Error != null){
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
		}else{
			ResultTable[Seq] = 1;
			invitableFriendList = JsonMapper.ToObject<FBFriendApiResult>(result.RawResult);
			
			// Leaves out friends already known as game players, so inviteLists depends on a
			// FRIEND_LIST that ran earlier.
			foreach(FBUserData fb_user in invitableFriendList.data){
				if(IsGameFriendFBID(fb_user.id) == false){
					inviteLists.Add(fb_user);
				}
			}
			
		}
		
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}

	/// <summary>
	/// Linear scan of the map values by Facebook id. Entries with no fbUserData never match.
	/// </summary>
	bool IsGameFriendFBID(string facebookID)
	{
		if(fbGamePlayUserDataMap.Count > 0){
			foreach(FBFriendInfo fBFriendInfo in fbGamePlayUserDataMap.Values){
				if(fBFriendInfo.fbUserData != null && facebookID == fBFriendInfo.fbUserData.id){
					return true;
				}
			}
		}else{
			
		}
		
		return false;
	}
	
	void UpdateInviteList()
	{
		switch(SubSeq){
		case 0:
			if(RequestInviteList() == false)
			{
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		}
	}

	/// <summary>
	/// GetInviteList returns the stored list itself, so callers that change it change the cached
	/// result. CopyInviteList returns a new list holding the same elements.
	/// </summary>
	public List<FBUserData> GetInviteList()
	{
		if (FB.IsLoggedIn && invitableFriendList != null)
		{
			return invitableFriendList.data;
		}
		
		return null;
	}

	public List<FBUserData> CopyInviteList()
	{
		if (FB.IsLoggedIn && invitableFriendList != null)
		{
			return new List<FBUserData>(invitableFriendList.data);
		}
		
		return null;
	}
	
	/// <summary>
	/// Sends an app request to one recipient id with fixed translated title and message. Moves to
	/// stage 1 only if the request was sent.
	/// </summary>
	bool CallInviteFriend(string _id)
	{
		string[] ids = { _id };
		string title = ClientTranslate.UI_Text_TW.menu_facebook_api_title;
		string message = ClientTranslate.UI_Text_TW.menu_facebook_api_message;
		
		if (CallAppRequestAsFriendSelector(title, message, callbackInvite, ids))
		{
			ResultTable[Seq] = 0;
			SubSeq++;
			return true;
		}
		
		return false;
	}

	
	void callbackInvite(IAppRequestResult result)
	{
		if (result.Error != null){
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
		}else{
			// is app request cancel
			if (result.RawResult.Contains("cancelled")){
				// A cancelled dialog is not an error, so IsError stays false while Result stays 0.
				ResultTable[Seq] = 0;
			}else{
				ResultTable[Seq] = 1;
			}
		}
		
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}


	/// <summary>
	/// paramString holds the recipient id passed to Request(seq, param).
	/// </summary>
	void UpdateInviteRequest()
	{
		switch(SubSeq){
		case 0:
			if(CallInviteFriend(paramString) == false)
			{
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		}
	}



	/// <summary>
	/// Clears the game-player map and asks the Graph API for the user's friends. Stage 0 moves to
	/// 1, and callbackPreferList moves it to 2.
	/// </summary>
	private bool RequestFriendList()
	{
		if(FB.IsLoggedIn)
		{
			invitableFriendList = null;
			fbGamePlayUserDataMap.Clear();

			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;

			errorString = null;
			FB.API("/me/friends?redirect=true&fields=id,name,picture", HttpMethod.GET, callbackPreferList);
			
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// A Graph error ends with -1 without writing LastAccessTable. A non-empty list moves to stage
	/// 2 and starts the id lookup.
	/// </summary>
	void callbackPreferList(IGraphResult result){
		
		if (result.Error != null){
			errorString = result.Error;
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
			Seq = (int)FB_SEQ.NONE;
			
		}else{
			preferFriendList = JsonMapper.ToObject<FBFriendApiResult>(result.RawResult);
			fbGamePlayUserDataMap.Clear();
			
			// No friends means no Auth lookup is needed, so the operation succeeds at once with an
			// empty map.
			if(preferFriendList.data.Count <= 0){
				ResultTable[Seq] = 1;
				Seq = (int)FB_SEQ.NONE;
				return;
			}
			
			SubSeq++;
			b_callback_error = false;
			isWaitCallBack = false;
			
			getUserIdsFromFacebookUsers(preferFriendList.data);
		}
	}
	
	/// <summary>
	/// Translates Facebook ids to platform ids, then to app user ids. Each path through the
	/// callbacks adds 1 to SubSeq, taking the operation from stage 2 to 3. isWaitCallBack blocks a
	/// second lookup while one is running.
	/// </summary>
	private void getUserIdsFromFacebookUsers(List<FBUserData> fblists)
	{
		if (isWaitCallBack)
			return;
		
		isWaitCallBack = true;
		
		List<string> userIds = new List<string>();
		Dictionary<string,FBUserData> fbUserDataMatchingMap = new Dictionary<string, FBUserData>();
		
		foreach (FBUserData fb_data in fblists) {
			userIds.Add(fb_data.id);

			// A Facebook id that appears twice keeps its first FBUserData.
			if(fbUserDataMatchingMap.ContainsKey(fb_data.id) == false){
				fbUserDataMatchingMap.Add(fb_data.id, fb_data);
			}
		}
		
		Auth.FacebookIdToPlatformUserIds(FB.AppId, userIds,
			delegate (List<FBUsers> fbUsersList) {
				// SucessResponder
				List<string> pfuids = new List<string>();
				Dictionary<string,string> pfuidMap = new Dictionary<string, string>();
				
				foreach (FBUsers fb in fbUsersList) {
					// When one pfuid comes back twice, the first fbappuid is kept.
					if(pfuidMap.ContainsKey(fb.pfuid)){
						continue;	// Duplicate User
					}
					
					pfuidMap.Add(fb.pfuid,fb.fbappuid);
					pfuids.Add(fb.pfuid);
				}
				
				if (pfuids.Count > 0) {
					Auth.PlatformUidToAppUid(PlatformID.Facebook, pfuids,
						delegate (List<PlatformUsers> platformUsersList) {
							// SucessResponder
							foreach (PlatformUsers pu in platformUsersList) {
								if (pu.appuid == null) {
									continue;
								}
								
								// Maps the platform user back through its Facebook pfuid to the
								// fbappuid, and from there to the FBUserData keyed by that id.
								string platform_id = pu.pfuids[(long)PlatformID.Facebook];
								string fb_appuid = pfuidMap[platform_id];
								
								// IDs without the prefix give 0 and are skipped, as is any id that
								// is 0 or below.
								int UserID = convertGallerexUserIdPrefix(pu.appuid);
								if(UserID <= 0){
									continue;
								}
								
								if(fbGamePlayUserDataMap.ContainsKey(UserID) == false){
									FBFriendInfo fbFriendInfo = new FBFriendInfo();
									fbFriendInfo.UserID = UserID;
									fbFriendInfo.fbUserData = (FBUserData)fbUserDataMatchingMap[fb_appuid];
									fbFriendInfo.gameUserData = null;
									
									fbGamePlayUserDataMap.Add(UserID, fbFriendInfo);
								}
							}
							
							b_callback_error = false;
							SubSeq++;
						},
						
						delegate(long errorCode) {
							// FailResponder
							b_callback_error = true;
							errorString = ErrorCode.GetErrorMessage(errorCode);
							SubSeq++;
						}
					);
				}else{
					SubSeq++;
				}
			},
			delegate(long errorCode) {
				// FailResponder
				b_callback_error = true;
				errorString = ErrorCode.GetErrorMessage(errorCode);
				SubSeq++;
			}
		);
	}

	
	/// <summary>
	/// Stage flow: 0 start, 1 wait for Graph, 2 wait for Auth lookups, 3 decide, 4 wait for
	/// FRIEND_SEARCH.
	/// </summary>
	void UpdateFriendList()
	{
		switch(SubSeq){
		case 0:
			if(RequestFriendList() == false)
			{
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		case 2:
			break;
		case 3:
			// A failure in either Auth call ends with -1. An empty map means no friend plays,
			// which counts as success.
			if(b_callback_error){
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				Seq = (int)FB_SEQ.NONE;
			}else if(fbGamePlayUserDataMap.Count > 0){
				int i = 0;
				List<int> UserlIDList = new List<int>();
				
				// Every key in the map is above 0 by this point, because
				// convertGallerexUserIdPrefix results of 0 or below were skipped.
				foreach (int userID in fbGamePlayUserDataMap.Keys){
					if(userID > 0){
						UserlIDList.Add(userID);
					}
					
					i++;
				}
				
				ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_SEARCH, UserlIDList);
				SubSeq++;
			}else{
				ResultTable[Seq] = 1;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 4:
			if(ServerClient.Instance.IsBusy() == false){
				// Errors and missing data end the request with -1, as does RESULT 0; every other
				// RESULT value ends the request with 1.
				if(ServerClient.Instance.IsError() == true || SCAPI_FriendSearch.Data == null){
					ResultTable[Seq] = -1;
					ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					Seq = (int)FB_SEQ.NONE;
					break;
				}
				
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				
				switch(SCAPI_FriendSearch.Data.RESULT){
				case 0:
					ResultTable[Seq] = -1;
					ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					Seq = (int)FB_SEQ.NONE;
					break;
				case 1:
					int j = 0;
					// Marks each matched search entry as "fbfriend" and attaches it to its
					// FBFriendInfo. Entries not in the map are left unchanged.
					foreach (SaveData.FriendInfo friendInfo in SaveData.friendSearchList)
					{
						if(fbGamePlayUserDataMap.ContainsKey(friendInfo.UserID)){
							FBFriendInfo fBFriendInfo = fbGamePlayUserDataMap[friendInfo.UserID];
							friendInfo.Type = "fbfriend";
							fBFriendInfo.gameUserData = friendInfo;
						}
						
						j++;
					}
					
					ResultTable[Seq] = 1;
					Seq = (int)FB_SEQ.NONE;
					break;
				default:
					ResultTable[Seq] = 1;
					Seq = (int)FB_SEQ.NONE;
					break;
				}
			}
			break;
		}
	}

	public List<FBUserData> GetFriendList()
	{
		if (FB.IsLoggedIn && preferFriendList != null)
		{
			return preferFriendList.data;
		}
		
		return null;
	}
	
	public Dictionary<int,FBFriendInfo> GetGamePlayUserTable()
	{
		if (FB.IsLoggedIn && fbGamePlayUserDataMap != null)
		{
			return fbGamePlayUserDataMap;
		}
		
		return null;
	}

	/// <summary>
	/// Sends only when the message is 1 to 60 characters and the title 1 to 16. A 17-character
	/// title returns false, which UpdateInviteRequest reports as -1 with NETWORK_ERROR.
	/// </summary>
	bool CallAppRequestAsFriendSelector(string title, string message, FacebookDelegate<IAppRequestResult> callback, string[] ids)
	{
		if (string.IsNullOrEmpty(message) == true) {
			return false;
		}

		if (message.Length > 60) {
			return false;
		}

		if (string.IsNullOrEmpty(title) == true) {
			return false;
		}

		if (title.Length > 16) {
			return false;
		}

		FB.AppRequest(message, ids, null, null, null, string.Empty, title, callback);
		return true;
	}



	/// <summary>
	/// Moves SubSeq from 0 to 1 and fetches the user's own profile. callbackGetProfile ends the
	/// operation either way.
	/// </summary>
	private bool RequestMyProfile()
	{
		if (FB.IsLoggedIn)
		{
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			
			FB.API("me?fields=id,name,picture", HttpMethod.GET, callbackGetProfile);
			errorString = null;
			return true;
		}
		
		return false;
	}
	

	void callbackGetProfile(IGraphResult result)
	{
		if (result.Error != null){
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
			errorString = result.Error;
			
		}else{
			
			myFBProfile = JsonMapper.ToObject<FBUserData>(result.RawResult);
			ResultTable[Seq] = 1;
			bGetFBProfile = true;
		}
		
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}



	/// <summary>
	/// When not logged in, this ends with -1 without writing ErrorTable.
	/// </summary>
	void UpdateGetMyProfile()
	{
		switch(SubSeq){
		case 0:
			if(RequestMyProfile() == false)
			{
				ResultTable[Seq] = -1;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		}
	}

	public string GetMyUserID()
	{
		// Reads the current access token instead of the stored FACEBOOK_ID. Returns an empty
		// string when logged out.
		return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : string.Empty;
	}
	
	public string GetMyName()
	{
		return myFBProfile != null ? myFBProfile.name : string.Empty;
	}
	
	/// <summary>
	/// Both lookups also need an active Facebook login, so they report no friend after logout even
	/// while the map still holds data.
	/// </summary>
	public FBFriendInfo SearchFacebookFriendUserID(int UserID)
	{
		if (IsLogin() && fbGamePlayUserDataMap.ContainsKey(UserID))
		{
			return fbGamePlayUserDataMap[UserID];
		}
		
		return null;
	}
	
	public bool IsFacebookFriendUserID(int UserID)
	{
		if(IsLogin()){
			return fbGamePlayUserDataMap.ContainsKey(UserID);
		}
		
		return false;
	}	

	/// <summary>
	/// Requests made before FB.IsInitialized are dropped without notice.
	/// </summary>
	public void Request(int seq)
	{
		if (!FB.IsInitialized)
			return;

		RequestParam param = new RequestParam ();
		param.seq = seq;
		param.param = null;

		request (param);
	}

	public void Request(int seq, string param)
	{
		if (!FB.IsInitialized)
			return;

		RequestParam requestParam = new RequestParam ();
		requestParam.seq = seq;
		requestParam.param = param;

		request (requestParam);
	}

	/// <summary>
	/// Starts at once when idle, otherwise appends to requestList. Update then starts queued
	/// requests in order.
	/// </summary>
	private void request(RequestParam data)
	{
		if (status == 1) {
			requestList.Add(data);
			return;
		}
		
		Seq = data.seq;
		paramString = data.param;
		SubSeq = 0;
		status = 1;
	}

	private void resetRequest()
	{
		requestList.Clear ();
	}

	public bool IsGetProfile()
	{
		return bGetFBProfile;
	}

	/// <summary>
	/// Replace removes every occurrence of the prefix, not only the leading one. int.Parse throws
	/// FormatException if what remains is not an integer.
	/// </summary>
	private int convertGallerexUserIdPrefix(string gallerexUserId)
	{
		string prefix = ServerClient.Instance.GALLEREX_USER_ID_PREFIX;
		if(gallerexUserId.StartsWith(prefix)){
			return int.Parse(gallerexUserId.Replace (prefix, string.Empty));
		}
		return 0;
	}
	
	/// <summary>
	/// Takes the last URL segment up to ".jpg" and hashes it with MD5Hash. For ".../abc.jpg?x" the
	/// hashed text is "abc". A URL without ".jpg" makes Substring throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static string GetFacebookIconFilename(string url)
	{
		int start_offset = url.LastIndexOf("/");
		string AvatarInclude = url.Substring(start_offset + 1);
		int offset = AvatarInclude.IndexOf(".jpg");
		string subBase64Data = AvatarInclude.Substring(0, offset);
		return ServerClient.Instance.MD5Hash(subBase64Data,32);
	}
}
