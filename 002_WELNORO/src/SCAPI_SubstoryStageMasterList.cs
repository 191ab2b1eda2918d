/*
 * Fetches the substory stage master list and stores the parsed reply in the shared static Data.
 * Open posts to a path built from only the session id and the access token, with no extra
 * parameter, and resets Data.RESULT to 0 until the reply arrives. Done swaps in the new reply,
 * passes CURRENT_TIME and ACCESS_TOKEN_REGEN to the base helpers, reports the code, and succeeds
 * only on RESULT 1.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_SubstoryStageMasterList : SCAPI_Base
{
    public SCAPI_SubstoryStageMasterList()
    {
    }

    /// <summary>
    /// Starts as an empty result, so readers find a non-null Data with RESULT 0 before any reply.
    /// </summary>
    public static SubstoryStageMasterListResult Data = new SCAPI_SubstoryStageMasterList.SubstoryStageMasterListResult();

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        this.sc.createConnectPost_SID("/game/substory/list/master/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN, null);
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SubstoryStageMasterListResult>(res);
        this.UpdateTime(Data.CURRENT_TIME);
        this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
        this.ResultCode(Data.RESULT);
        return ((Data.RESULT) == 1);
    }

    [System.Serializable]
	public class _SUBSTORY_STAGE_MASTER_DATA
	{
        public int stage_master_id;
        public string stage_name;
        public int cond_main_stage_id;
        public int cond_get_diver_id;
        /// <summary>
        /// The defaults of 0 and false here hold when the reply leaves these fields out.
        /// </summary>
        public int cond_lv_max_diver_id = 0;
        public int cond_overdive_diver_id;
        public int cond_overdive_count;
        public string banner_url;
        public int banner_info_enable = 0;
        public string banner_info_url;
        public string banner_info_link_url;
        public long start_at;
        public long end_at;
        public int ip_flag;
        public int order_no;
        public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;
        public bool isStageUnlock;
        public bool isAllStageClear = false;
        public int playCountTotal = 0;
        public string chapter_title;
        public List<int> sp_auto_skill_diver_ids;
	}

	[System.Serializable]
	public class SubstoryStageMasterListResult
	{
		public int RESULT;
        public List<SCAPI_SubstoryStageMasterList._SUBSTORY_STAGE_MASTER_DATA> SUBSTORY_STAGE_MASTER_LIST_DATA;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
	}
}
