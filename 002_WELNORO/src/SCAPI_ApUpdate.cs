/*
 * Asks the server for the player's current AP and copies AP, its cap and its recovery time into
 * SaveData. Open posts with the session and token. Done parses the reply, updates the time and
 * token, and on RESULT 1 fires OnSuccess. It returns false otherwise.
 */
using UnityEngine;
using LitJson;
using System;

public class SCAPI_ApUpdate : SCAPI_Base
{
	[System.Serializable]
	public class ApUpdate
	{
		public int RESULT = 0;
		public int AP = 0;
		public int AP_MAX = 0;
		public long AP_RECOVERY_AT = 0;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME = 0;
	}
	public static ApUpdate Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/ap/update/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN, null); 
    }

    public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ApUpdate>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN); 
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			// SaveData is changed only while the connection is active, but OnSuccess still fires
			// on RESULT 1 either way.
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				var d = SaveData.Data; 
				//ターン消費APの請求
				d.ap = Data.AP;
				d.apMax = Data.AP_MAX;
				d.ap_recovery_at = Data.AP_RECOVERY_AT;
			}
			
			OnSuccess.Exec();
			return true;
		}

		return false;
	}
}
