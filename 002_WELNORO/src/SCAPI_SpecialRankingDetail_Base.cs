/*
 * Declares the reply shape of a special stage ranking detail request and parses it into a single
 * static Data. The reply carries the player's own ranking, profile data, stage info, a top ranking
 * list with a five-slot party per entry, and an open flag. Done replaces Data with the parsed
 * JSON, updates the server time and access token, reports the result code and returns whether it
 * is OK.
 */
using System.Collections.Generic;

public abstract class SCAPI_SpecialRankingDetail_Base : SCAPI_Base
{
    /// <summary>
    /// Because the class is not generic, every subclass reads and writes this same field, and the
    /// last reply parsed replaces the earlier one.
    /// </summary>
    public static RankingDetail Data = new RankingDetail();

    protected SCAPI_SpecialRankingDetail_Base()
    {}

    [System.Serializable]
    public class _RANKING_STAGE_DATA
    {
        public long id;
        public int schedule_master_id;
        public string stage_name;
        public string stage_name_short;
        public long event_start_at;
        public long event_end_at;
    }

    [System.Serializable]
    public class _OWN_RANKING
    {
        public int ranking;
        public long accu_score;
        public long accu_point;
        public long clear_date;
    }
    
    [System.Serializable]
    public class _USER_DATA
    {
        public int user_id;
        public string user_name;
        public int user_rank;
        public int diver_id;
        public int diver_inventory_id;
        public int diver_attribution;
        public int diver_rarity;
        public int grade_point;
        public int grade_level;
        public int grade_rank;
    }

    [System.Serializable]
    public class _PARTY_INFO
    {
        /// <summary>
        /// One field per party slot, diver1 to diver5, and each slot holds only a diver id.
        /// </summary>
        public _DIVER_INFO diver1;
        public _DIVER_INFO diver2;
        public _DIVER_INFO diver3;
        public _DIVER_INFO diver4;
        public _DIVER_INFO diver5;
    }

    [System.Serializable]
    public class _DIVER_INFO
    {
        public int diverId;
    }

    [System.Serializable]
    public class _TOP_RANKING_LIST
    {
        public int user_id;
        public int ranking;
        public string user_name;
        public int user_rank;
        public int user_grade_point;
        public int user_grade_level;
        public int user_grade_rank;
        public _PARTY_INFO party_info;
        public int goddess_id;
        public int accu_point;
        public long high_score;
        public long clear_date;
    }

    [System.Serializable]
    public class RankingDetail
    {
        public int RESULT;
        public _OWN_RANKING OWN_RANKING;
        public _USER_DATA USER_DATA;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        public _RANKING_STAGE_DATA RANKING_STAGE_DATA;
        /// <summary>
        /// Starts empty, so code reading Data before any reply gets an empty list rather than null.
        /// </summary>
        public List<_TOP_RANKING_LIST> TOP_RANKING_LIST = new List<_TOP_RANKING_LIST>();
        public bool IS_OPEN;
    }
    
    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<RankingDetail>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        return Data.RESULT == (int)SCAPI.RESULT.OK;
    }
}
