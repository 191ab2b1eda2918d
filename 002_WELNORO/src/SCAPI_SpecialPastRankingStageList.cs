/*
 * Requests the past ranking-stage list with sc.currentStringParam as the path tail and parses the
 * reply into Data. Done runs OnSuccess on RESULT 1 and OnError otherwise. The int-to-long importer
 * is registered before parsing so that JSON integers can fill the long CURRENT_TIME.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_SpecialPastRankingStageList : SCAPI_SpecialRankingStageBase
{
	public class RankingList
	{
		public int RESULT;
		public string ERROR_MESSAGE;
		public long CURRENT_TIME;
		public string ACCESS_TOKEN_REGEN;
		public List<SpecialRankingMasterDataList> RANKING_STAGE_PAST_MASTERS_LIST_DATA;
		
		/// <summary>
		/// The copy gets a new List that holds the same element objects, so adding or removing
		/// entries in the copy leaves the original list alone.
		/// </summary>
		public RankingList Clone()
		{
			return new RankingList()
			{
					RESULT = this.RESULT,
					RANKING_STAGE_PAST_MASTERS_LIST_DATA = new List<SpecialRankingMasterDataList>(this.RANKING_STAGE_PAST_MASTERS_LIST_DATA),
					ACCESS_TOKEN_REGEN = this.ACCESS_TOKEN_REGEN,
					CURRENT_TIME = this.CURRENT_TIME,
			};
		}
	}

	public static RankingList Data;
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/rankingstage/list/get/past/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" 
				+ sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		//int -> long への強制型変換
		JsonMapper.RegisterImporter<int,long> (input => Convert.ToInt64(input));
		
		Data = JsonMapper.ToObject<RankingList>(res);

		//現在時刻
		UpdateTime(Data.CURRENT_TIME);
		//アクセストークン
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		
		if( Data.RESULT == 1 )
		{
			OnSuccess.Exec();
			return true;
		}

		OnError.Exec();
		return false;
	}
}
