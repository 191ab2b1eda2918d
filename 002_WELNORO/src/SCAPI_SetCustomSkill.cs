/*
 * Sends a custom-skill set request and stores the parsed reply in the static Data. Open resets
 * RESULT to 0 before the reply arrives, so Done is where success is decided: RESULT equal to 1.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using LitJson;

////////////////////////
/// カスタムスキルの着脱
////////////////////////
public class SCAPI_SetCustomSkill : SCAPI_Base
{
	#region RESPONSE_CLASS

	[System.Serializable]
	public class _USED_SKILL_INVENTORY_DATA
	{
		public int		id;				// カスタムスキルユーザーID
		public int		skill_id;		// カスタムスキルマスターID
	}

	/// <summary>カスタムスキルの着脱APIの結果</summary>
	[System.Serializable]
	public class SetCustomSkill
	{
		/// <summary>結果/RESULTコード</summary>
		public int		RESULT;
		
		public _USED_SKILL_INVENTORY_DATA USED_SKILL_INVENTORY_DATA;		// 装着中のカスタムスキル情報
		
		/// <summary>サーバー時刻</summary>
		public long		CURRENT_TIME;
	}

	#endregion

	public static SetCustomSkill Data = new SetCustomSkill();

	/// <summary>キャッシュを利用しないのでAPIをOpenにして通信を行う</summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/diver/odskill/custom/set/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam, null);

		SCAPI_SetCustomSkill.Data.RESULT = 0;
	}
	

	public override bool Done(string res)
	{
		// Data is replaced by the parsed reply, then the server time and result code are handed to
		// the base class.
		SCAPI_SetCustomSkill.Data = JsonMapper.ToObject<SetCustomSkill>(res);
		UpdateTime(SCAPI_SetCustomSkill.Data.CURRENT_TIME);
		ResultCode(SCAPI_SetCustomSkill.Data.RESULT);
		
		return SCAPI_SetCustomSkill.Data.RESULT == 1;
	}
}
