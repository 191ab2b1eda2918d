/*
 * Posts a rank update for the current user, with sc.currentStringParam as the last path segment,
 * and keeps the parsed reply in the static Data.
 */
using UnityEngine;
using System;
using LitJson;

public class SCAPI_UserRank : SCAPI_Base
{
	public static UserRank	Data	= null;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/user/profile/update/userRank/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
	public override bool Done( string res ){
		Data = JsonMapper.ToObject<UserRank>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		// Done completes once the reply parses; the result code is handled only by ResultCode.
		return true;
	}
	[Serializable]
	public class UserRank 
	{
		public int				RESULT;
		public string 			ACCESS_TOKEN_REGEN;
		public long				CURRENT_TIME;
	}
}
