/*
 * Fetches the score-ranking list with a GET on the session-and-token path and parses the JSON
 * reply into the nested RankingList types held in the static Data. Open sends the request, and
 * Done receives the raw response text and reports success only for RESULT 1.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_RankingList : SCAPI_Base
{
    [System.Serializable]
    public class _rewardList
    {
        public int rankingStart;
        public int rankingEnd;
        public int rewardCategory;
        public int rewardItemIcon;
        public int rewardItemId;
        public int rewardItemLevel;
        public int rewardItemAmount;
        public string subject;
    }

    public class _SCORE_RANKING_MASTER_DATA_LIST
    {
        public long scoreRankingId;
        public int stageId;
        public long rankinStartAt;
        public long rankinEndAt;
        public string bannerUrl;
        public List<_rewardList> rewardList;
        public List<_rewardList> entryRewardList;
    }

    public class RankingList
    {
        public int RESULT;
        public List<_SCORE_RANKING_MASTER_DATA_LIST> SCORE_RANKING_MASTER_DATA_LIST;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    /// <summary>
    /// Replaced by each Done call, so it holds only the latest reply; it stays null until the first
    /// parse.
    /// </summary>
    public static RankingList Data;
	public override void Open()
	{

		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/game/ranking/list/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		//int -> long への強制型変換
		JsonMapper.RegisterImporter<int,long> (input => Convert.ToInt64(input));
		
		// Relies on the int-to-long importer registered just above, so whole-number JSON values
		// can fill long fields such as CURRENT_TIME, scoreRankingId and rankinStartAt.
		Data = JsonMapper.ToObject<RankingList>(res);
		
		//現在時刻
		UpdateTime(Data.CURRENT_TIME);
		//アクセストークン
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		
		// Only RESULT 1 yields true; every other code, including negatives, yields false.
		switch(Data.RESULT)
		{
		case 1:		// 成功
			return true;
			
		default:	// 失敗
			return false;
		}
	}
}
