/*
 * Posts the current encrypted parameter string to the Gallerex connect register endpoint, with the
 * session and access token in the path. Done parses the JSON reply into the static Data and passes
 * its time, regenerated token and result code to the base class. It returns true whatever the
 * result.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GallerexConnectRegister : SCAPI_Base
{
	[System.Serializable]
	public class _data
	{
		public string message;
	}
	
	[System.Serializable]
	public class _DATA
	{
		public _data	data;
	}

	public class Response  {
		public int		RESULT;
		public string	ACCESS_TOKEN_REGEN;
		public long		CURRENT_TIME;

		public _DATA	DATA;
	}
	
	public static Response Data;

	public SCAPI_GallerexConnectRegister ()
	{
		
	}

	public override void Open ()
	{
		sc = ServerClient.Instance;
		
		string jsonData = "{\"encryptData\":\""+sc.currentStringParam + "\"}";
		sc.createConnectPost ("/gallerex/connect/register/"
		                      +sc.SESSION_ID + "@"
		                      +sc.ACCESS_TOKEN , null, jsonData, null, null);
		
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<Response> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		return true;
	}
}
