/*
 * Requests the term event stage master list and keeps the parsed reply in the shared static Data.
 * Open posts to a specialstage path ending in currentStringParam and sets Data.RESULT to 0 until
 * the reply arrives. Done replaces Data, applies CURRENT_TIME and ACCESS_TOKEN_REGEN through the
 * base helpers, and returns true only for RESULT 1. The reply splits stage masters into three
 * lists of the same entry type: no ranking, ranking entry enabled, and ranking entry closed.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_TermEventStageMaster : SCAPI_Base
{
    public SCAPI_TermEventStageMaster()
    {
    }

    /// <summary>
    /// The initial empty object has RESULT 0, and all three lists are null before any reply because
    /// they have no initialiser.
    /// </summary>
    public static TermEventStageMasterListResult Data = new SCAPI_TermEventStageMaster.TermEventStageMasterListResult();

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // With session id S, token T and parameter P, the path is
        // /game/specialstage/list/get/master/S@T/P.
        this.sc.createConnectPost_SID("/game/specialstage/list/get/master/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<TermEventStageMasterListResult>(res);
        this.UpdateTime(Data.CURRENT_TIME);
        this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
        this.ResultCode(Data.RESULT);
        return ((Data.RESULT) == 1);
    }

    /// <summary>
    /// One term event stage master. The stage name and chapter title each come as a plain field
    /// plus _ko and _en fields, and the event_* fields share the event data shape of
    /// SCAPI_EventStageLevelList_Base.
    /// </summary>
    [System.Serializable]
	public class _TERM_EVENT_STAGE_MASTER_DATA
	{
		public int id;
		public int schedule_master_id;

		public string stage_name;
		public string stage_name_ko;
		public string stage_name_en;

		public string chapter_title;
		public string chapter_title_ko;
		public string chapter_title_en;


		public long event_start_at;
		public long event_end_at;
		public int enable_flag;
        public int ip_flag;
		public string banner_url;
        /// <summary>
        /// The defaults of 0 and false hold when the reply lacks these fields.
        /// </summary>
        public int banner_info_enable = 0;
        public string banner_info_url;
        public string banner_info_link_url;
        public int order_no;

        public bool isAllStageClear = false;

        public int playCountTotal = 0;

        public List<int> sp_auto_skill_diver_ids;

		public int unlock_key_id;
		public int unlock_key_flag;

		public int unlock_key_shop_item_flag;
        public int unlock_key_shop_item_id;
        public int unlock_key_shop_item_price;

        public bool isKeyHold;
        public int key_item_inventory_id;
        public int key_item_amount;

        public int ranking_fix_status;

		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_ap;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_exp;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_coin;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_mid;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_big;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate;

        public int score_ranking_flag;
        public int point_ranking_flag;
        public int point_reward_flag;

        /// <summary>
        /// Schedule times are longs, like event_start_at and CURRENT_TIME.
        /// </summary>
        public long schedule_start_date_time;
        public long schedule_end_date_time;
        public long schedule_entry_end_at;
	}

	[System.Serializable]
	public class TermEventStageMasterListResult
	{
		public int RESULT;
		/// <summary>
		/// All three lists use the same entry type; the server decides which list each entry goes
		/// into.
		/// </summary>
		public List<SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA> TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA;
        public List<SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA> TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA;
        public List<SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA> TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

}
