/*
 * Creates a server session. Open posts device, language, market, UUID and push-registration values
 * as path segments. Done stores the returned session ID on the ServerClient and writes it to the
 * file at SessionDataPath. Next moves the sequence on to TOKEN after this step.
 */
using System;
using LitJson;
using UnityEngine;

public class SCAPI_Session : SCAPI_Base
{
	[System.Serializable]
	public class _SESSION_DATA
	{
		public int			user_id;
		public string		session_id;
	}
	
	[System.Serializable]
	public class SessionCreate
	{
		public int					RESULT;
		public string				SESSION_ID;
		public _SESSION_DATA		SESSION_DATA;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;
	}

	public static SessionCreate Data;

	public override ServerClient.SEQ Next(){ return ServerClient.SEQ.TOKEN; } 

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		int deviceId = DeviceID();
		int marketId = MarketID();
		string languageId = LanguageID();

		string path = "/session/create/" + deviceId + "/" + languageId + "/"
			+ marketId + "/" + DeviceUUID ()  
				+ "/" + PushRegistrationID();
		sc.createConnectPost(path, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SessionCreate>(res); 
		// 現在時刻
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		switch (Data.RESULT) 
		{
		case 1:		// 成功
			// Set before the file write so that both hold the same value; the other requests in
			// this set read sc.SESSION_ID when they build their paths.
			sc.SESSION_ID = Data.SESSION_ID;		// 発行されたセッションIDを保持

			// セッションの文字列をファイルに保存
			System.IO.StreamWriter sw = new System.IO.StreamWriter( sc.SessionDataPath );
			sw.WriteLine( sc.SESSION_ID );
			sw.Close();

			// Reads SCAPI_Config.Data and SCAPI_FriendInviteLocationUrl.Data, so in a released
			// build those replies must already be parsed when this runs.
			if( SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion ){
				if( SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1 ){
					Application.OpenURL( SCAPI_FriendInviteLocationUrl.Data.invite_location_url );
				}
			}

			return true;

		default:    // 失敗
			return false;
		}
	}
}
