/*
 * Posts a zero-currency purchase history update for sc.currentStringParam and succeeds on RESULT
 * 1.
 */
using LitJson;
using System;

public class SCAPI_CurrencyHistoryUpdate : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public int RESULT = 0;
	}
	
	public static Response Data;

	public override bool Done(string res)
	{
		// Only RESULT is read; the local purchase history list is left untouched.
		Data = JsonMapper.ToObject<Response> (res);
		if (Data.RESULT == 1)
		{
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
			}
			
			return true;
		}
		
		return false;
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID (
			"/user/zero/currency/history/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
}
