/*
 * Posts the current parameter string to the party member update endpoint and parses the reply into
 * the static Data. Done forwards the time, token and result code to the base class and returns
 * true only when RESULT is 1. It changes no local party data.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PartyAllUpdate : SCAPI_Base
{
	[System.Serializable]
	public class PartyMemberUpdate
	{
		public int			RESULT;
		public string 		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}
	public static SCAPI_PartyAllUpdate.PartyMemberUpdate Data;

	public SCAPI_PartyAllUpdate ()
	{
		
	}

	public override void Open ()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID ("/user/party/member/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
		
	}
	
	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_PartyAllUpdate.PartyMemberUpdate> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);

		if (Data.RESULT == 1) {
			if (ServerClient.Instance.ConnectActive) {
			}
			return true;
		}
		return false;
	}
}
