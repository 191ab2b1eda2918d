/*
 * Posts three values to the game's result_notification endpoint: the invite code and access token
 * stored in SaveData.Data.invitedInfo, and the user id with GALLEREX_USER_ID_PREFIX in front. The
 * parsed reply is kept in the static Data.
 */
using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// フレンド紹介成功結果送信
/// </summary>
public class SCAPI_FriendInviteResultNotification : SCAPI_Base
{
	/// <summary>
	/// 受け取りデータクラス
	/// </summary>
	[Serializable]
	public class Response
	{
		public string 	status;
		public string 	rid;
		public int 		time;
	}

	public static Response Data;

	/// <summary>
	/// リザルト受け取り。
	/// </summary>
	/// <param name="res">Res.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		// Any reply that parses counts as success. status is stored but not checked here, unlike
		// in SCAPI_FriendInviteLocationUrl.
		return true;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		Dictionary<string, string> p = new Dictionary<string, string>()
		{
			{ "access_token", SaveData.Data.invitedInfo.AccessToken },
			{ "appuid_to", 	sc.GALLEREX_USER_ID_PREFIX + "" + SaveData.Data.USER_ID },
			{ "invite_code", SaveData.Data.invitedInfo.InviteCode },
		};
		sc.createConnectPost_Zero(string.Format("/invite/apps/{0}/result_notification", sc.MPZ_GALLEREX_GAME_ID), p);
	}
}
