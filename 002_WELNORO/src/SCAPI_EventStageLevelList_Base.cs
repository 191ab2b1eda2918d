/*
 * Holds the response shape and parsing shared by the week and term stage grade requests. Each
 * subclass supplies its own Open and path. Done here replaces the single static Data, refreshes
 * time and token, and returns true only on RESULT 1. Because both subclasses write to the same
 * Data, it holds whichever reply arrived last.
 */
using System;
using System.Collections.Generic;
using LitJson;

public abstract class SCAPI_EventStageLevelList_Base : SCAPI_Base
{
    /// <summary>
    /// Also used by SCAPI_EventStageEntrance, whose week stage info holds these bonus records for
    /// ap, exp, coin and drop rates.
    /// </summary>
    [Serializable]
    public class _EVENT_DATA
    {
        public bool event_on;
        public int enable_data;
        public int disable_data;
        public int enable_time;
        public int disable_time;
        public int effective_amount;
    }
    
    [Serializable]
    public class _set_effect
    {
        /// <summary>
        /// Both lists start empty, so readers can iterate them without a null check when the reply
        /// omits them.
        /// </summary>
        public List<int> set_diver_ids = new List<int>();
        public List<int> set_effect_values = new List<int>();
    }

    [Serializable]
    public class _diver_info
    {
        public int attribution;
        public int base_attack;
        public int base_heal;
        public int base_life;
        public int cost;
        public int grow_type;
        public int id;
        public int rarity;
        public string name;
    }

    [Serializable]
    public class _item_info
    {
        public int id;
        public string item_description;
        public int item_effect;
        public int item_icon;
        public string item_name;
        public int item_type;
    }

    [Serializable]
    public class _ACCU_POINT_NEXT_REWARD
    {
        public int reward_category;
        public int reward_item_icon;
        public int reward_item_id;
        public _item_info item_info;
        public _diver_info diver_info;
    }

    [Serializable]
    public class _ACCU_POINT_REWARD_DATA
    {
        public int accu_point;
        public bool accu_point_reward_complete;
        public int accu_point_next_reward_remain_point;
        public _ACCU_POINT_NEXT_REWARD accu_point_next_reward;
    }

    [Serializable]
    public class _ACCU_OWN_RANKING
    {
        public int ranking;
        public int score;
        public int accu_point;
    }

    [Serializable]
    public class _EVENT_STAGE_GRADE_DATA
    {
        public int stage_id;
        public int stage_master_id;
        public int grade_type;
        public int use_ap;
        public int stage_attribution;
        public int get_coin;
        public int get_rank_exp;
        public int get_diver_exp;
        public int reward_rate_id;
        public int reward_rate_id_event_mid;
        public int reward_rate_id_event_big;
        public int treasure_box_drop_rate_id;
        public int treasure_box_drop_rate_id_event;
        public string client_ai_file_name;
        public string banner_url;
        public int continue_flag;
        public int continue_cost;
        public int playCount;
        public int clearCount;
        public string stage_name;
        public string stage_name_ko;
        public string stage_name_en;
        public string chapter_title;
        public string chapter_title_ko;
        public string chapter_title_en;
        public string scenario_title;
        public string scenario_desc;
        public List<int> reward_diver_id_list;
        /// <summary>
        /// Initialized so set_effect is non-null even when a stage entry's JSON omits it.
        /// </summary>
        public _set_effect set_effect = new _set_effect();
        public _EVENT_DATA event_ap;
        public _EVENT_DATA event_coin;
        public _EVENT_DATA event_exp;
        public _EVENT_DATA event_reward_rate_mid;
        public _EVENT_DATA event_reward_rate_big;
        public _EVENT_DATA event_treasurebox_drop_rate_mid;
        public _EVENT_DATA event_treasurebox_drop_rate_big;
        public int use_ap_default;
        public bool is_challenge_target;
        public int challenge_max_num;
        public int challenge_cleared_count;
    }

    [Serializable]
    public class EventStageLevelListResult
    {
        public int RESULT;
        public _ACCU_POINT_REWARD_DATA ACCU_POINT_REWARD_DATA;
        public _ACCU_OWN_RANKING SCORE_OWN_RANKING;
        public _ACCU_OWN_RANKING POINT_OWN_RANKING;
        /// <summary>
        /// Both grade lists start empty, so a reply that carries only one of them leaves the other
        /// empty rather than null.
        /// </summary>
        public List<_EVENT_STAGE_GRADE_DATA> WEEK_EVENT_STAGE_GRADE_DATA = new List<_EVENT_STAGE_GRADE_DATA>();
        public List<_EVENT_STAGE_GRADE_DATA> TERM_EVENT_STAGE_GRADE_DATA = new List<_EVENT_STAGE_GRADE_DATA>();
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        public bool TERM_EVENT_SCENARIO_OPENING;
        public bool TERM_EVENT_SCENARIO_VIEW;
    }

    /// <summary>
    /// Initialized so a subclass's Open can set Data.RESULT to 0 before the first reply without a
    /// null reference.
    /// </summary>
    public static EventStageLevelListResult Data = new EventStageLevelListResult();

    public override bool Done(string res)
    {
        // The whole object is replaced, so fields from an earlier week reply are gone once a term
        // reply arrives, and the reverse.
        Data = JsonMapper.ToObject<EventStageLevelListResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        // ResultCode sees every code, including failures, before the success check.
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            return true;
        }
        return false;
    }
}
