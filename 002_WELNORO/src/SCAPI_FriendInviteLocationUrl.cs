/*
 * Fetches the invite location URL for sc.MPZ_GALLEREX_GAME_ID with a GET and keeps the parsed
 * response in the static Data. It reports success only when status is "ok", and always hands
 * control to the SESSION sequence next.
 */
using System;
using LitJson;

public class SCAPI_FriendInviteLocationUrl:SCAPI_Base
{
	[Serializable]
	public class Response{
		public string	status;
		public string	invite_location_url;
		public string 	rid;
		public int 		time;
	}

	public static Response Data;

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		return Data.status == "ok";
	}

	public override ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.SESSION;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet_Zero(string.Format("/invite/apps/{0}/invite_location_url",sc.MPZ_GALLEREX_GAME_ID));
	}
}
