/*
 * Requests the special ranking rewards and replaces the static Data with the parsed reply. Open
 * resets RESULT to 0. Done passes the server time, the regenerated access token and the result
 * code to the base class, and reports success only when RESULT is 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using ServerClientAPI;
using ServerClientAPI.ResponseData;
using LitJson;

////////////////////////
/// スペシャルランキングの報酬
////////////////////////
public class SCAPI_SpecialRankingReward : SCAPI_Base
{
	public static SpecialRankingRewardResult Data = new SpecialRankingRewardResult();

	#region RESPONSE_CLASS

	/// <summary>スペシャルランキング報酬APIの結果</summary>
	[System.Serializable]
	public class SpecialRankingRewardResult
	{
		/// <summary>結果/RESULTコード</summary>
		public int RESULT;

		/// <summary>再生成可能になったアクセストークン</summary>
		public string ACCESS_TOKEN_REGEN;

		/// <summary>サーバー時刻</summary>
		public long CURRENT_TIME;

		/// <summary>
		/// The rewards awarded, as parsed from the reply.
		/// </summary>
		public List<SpecialRankingRewardData> PRIZE_LIST;
	}

	#endregion

	/// <summary>APIをOpenにしてデータを送信する</summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/reward/ranking/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam, null);
		SCAPI_SpecialRankingReward.Data.RESULT = 0;
	}
	

	public override bool Done(string res)
	{
		SCAPI_SpecialRankingReward.Data = JsonMapper.ToObject<SpecialRankingRewardResult>(res);
		UpdateTime(SCAPI_SpecialRankingReward.Data.CURRENT_TIME);
		// Unlike the custom-skill call, this reply also carries a regenerated access token, which
		// is applied here.
		UpdateToken(SCAPI_SpecialRankingReward.Data.ACCESS_TOKEN_REGEN);
		ResultCode(SCAPI_SpecialRankingReward.Data.RESULT);
		
		return SCAPI_SpecialRankingReward.Data.RESULT == 1;
	}
}
