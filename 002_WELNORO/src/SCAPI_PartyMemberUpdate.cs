/*
 * Posts a party member update built from the current parameter string and parses the reply into
 * the static Data. Done passes the time, regenerated token and result code to the base class and
 * returns true only for RESULT 1. It leaves local save data unchanged.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PartyMemberUpdate : SCAPI_Base
{
	[System.Serializable]
	public class PartyMemberUpdate
	{
		public int			RESULT;
		public string 		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}
	public static SCAPI_PartyMemberUpdate.PartyMemberUpdate Data;
	
	public SCAPI_PartyMemberUpdate ()
	{
		
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID ("/user/party/member/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
		
	}
	
	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_PartyMemberUpdate.PartyMemberUpdate> (res);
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
