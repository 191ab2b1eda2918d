/*
 * Posts the encrypted parameter string to the Gallerex connect transfer endpoint. The path carries
 * the session, the token, and the device, language, market, UUID and push registration IDs. Done
 * parses the reply, forwards the time, token and result to the base class, and returns true for
 * every result.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GallerexConnectTransfer : SCAPI_Base
{
	public class Response  {
		public int		RESULT;
		public string	NEW_SESSION_ID;
		public int		USER_ID;
		public string	ACCESS_TOKEN_REGEN;
		public long		CURRENT_TIME;
	}
	
	public static Response Data;

	public SCAPI_GallerexConnectTransfer ()
	{
		
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;
		
		string jsonData = "{\"encryptData\":\""+sc.currentStringParam + "\"}";
		
		sc.createConnectPost ("/gallerex/connect/transfer/"
		                      +sc.SESSION_ID + "@"
		                      +sc.ACCESS_TOKEN
		                      +"/" + DeviceID().ToString()
		                      +"/" + LanguageID()
		                      +"/" + MarketID().ToString()
		                      +"/" + DeviceUUID()
		                      +"/" + PushRegistrationID(), null, jsonData, null, null);
		
	}
	
	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<Response> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);

		// On result 1 the reply carries a new session. It replaces SESSION_ID and overwrites the
		// file at SessionDataPath with that single line.
		if (Data.RESULT == 1) {
			sc.SESSION_ID = Data.NEW_SESSION_ID; 
			System.IO.StreamWriter writer = new System.IO.StreamWriter(sc.SessionDataPath);
			writer.WriteLine(sc.SESSION_ID);
			writer.Close();
		}
		
		return true;
	}
}
