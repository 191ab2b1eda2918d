/*
 * Requests a substory stage grade list from the server and keeps the parsed reply in the shared
 * static Data. Open posts to a path made of the session id, the access token and
 * currentStringParam, then sets Data.RESULT to 0 so the previous reply no longer reads as success
 * before Done runs. Done replaces Data with a new object parsed from the JSON reply. It then
 * applies CURRENT_TIME and any regenerated token, reports the result code, and returns true only
 * when RESULT is 1. The nested classes mirror the JSON field names that JsonMapper fills.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_SubstoryStageGradeList : SCAPI_Base
{
    public SCAPI_SubstoryStageGradeList()
    {
    }

    /// <summary>
    /// Static, so every instance and every reader share the latest reply. The initial empty object
    /// keeps Data non-null before the first request, and its RESULT starts at 0, which is not
    /// success.
    /// </summary>
    public static SubstoryStageGradeListResult Data = new SubstoryStageGradeListResult();

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // The id and token are joined by "@" and the path ends with currentStringParam. With
        // session id S, token T and parameter P, the path is /game/substory/list/grade/S@T/P.
        this.sc.createConnectPost_SID("/game/substory/list/grade/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
        // Set after the request call, so code that reads Data while the reply is pending sees
        // RESULT 0 rather than the last reply's success value.
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        // Data is replaced, not merged: fields missing from the reply keep the defaults declared
        // in the nested classes.
        Data = JsonMapper.ToObject<SubstoryStageGradeListResult>(res);
        this.UpdateTime(Data.CURRENT_TIME);
        // The token is overwritten only when the reply carries a non-empty ACCESS_TOKEN_REGEN, so
        // an empty or missing value keeps the current token.
        if (!string.IsNullOrEmpty(Data.ACCESS_TOKEN_REGEN))
        {
            this.sc.ACCESS_TOKEN = Data.ACCESS_TOKEN_REGEN;
        }
        this.ResultCode(Data.RESULT);
        // Only 1 counts as success; 0 and every other code return false after ResultCode has
        // received them.
        return ((Data.RESULT) == 1);
    }

    /// <summary>
    /// Play conditions for one grade, reached through _SUBSTORY_STAGE_GRADE_DATA.playConditionData.
    /// The two overdive fields stay 0 when the reply omits them.
    /// </summary>
    [System.Serializable]
    public class _playConditionData
    {
        public int cond_clear_before_grade_stage;
        public int cond_get_diver_id;
        public int cond_leader_diver_id;
        public List<int> cond_leader_diver_ids;
        public int cond_lv_max_diver_id;
        public int cond_overdive_diver_id = 0;
        public int cond_overdive_count = 0;
    }

    /// <summary>
    /// One entry of SUBSTORY_STAGE_GRADE_LIST_DATA. start_at and end_at are longs, like
    /// CURRENT_TIME, and the event_* fields reuse the event data shape of
    /// SCAPI_EventStageLevelList_Base.
    /// </summary>
    [System.Serializable]
    public class _SUBSTORY_STAGE_GRADE_DATA
    {
        public int stage_master_id;
        public int stage_id;
        public int grade_type;
        public int play_condition_id;
        public long start_at;
        public long end_at;
        public int stage_attribution;
        public string stage_name_sub;
        public string comment;
        public int use_ap;
        public int get_coin;
        public int get_rank_exp;
        public int get_diver_exp;
        public string client_ai_file_name;
        public string client_bg_file_name;
        public int continue_flag;
        public int continue_cost;
        public int clear_max;
        public int clear_max_disp_flag;
        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        public int skill_charge_ticket_enable_flag;
        public int skill_charge_ticket_limit_count;
        public int skill_all_charge_ticket_limit_count;
        public List<int> sp_auto_skill_diver_ids;
        public int overlap_reinforce_lucky_flag;
        public string scenario_title;
        public string scenario_desc;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_ap;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_exp;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_coin;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_mid;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_big;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_reward_rate;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_reward_rate_mid;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_reward_rate_big;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate_mid;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate_big;
        public _playConditionData playConditionData;
        public int playCount;
        public int clearCount;
        public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;
        public bool isStageUnlock;
        public string chapter_title;
        /// <summary>
        /// Stays 0 when the reply has no such field.
        /// </summary>
        public int use_ap_default = 0;
        public List<int> reward_diver_id_list;
    }

	/// <summary>
	/// Top-level reply shape; Done treats RESULT 1 as success.
	/// </summary>
	[System.Serializable]
	public class SubstoryStageGradeListResult
	{
		public int RESULT;
        public List<SCAPI_SubstoryStageGradeList._SUBSTORY_STAGE_GRADE_DATA> SUBSTORY_STAGE_GRADE_LIST_DATA;
        public bool SUBSTORY_STAGE_SCENARIO_OPENING;
        public bool SUBSTORY_STAGE_SCENARIO_VIEW;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
