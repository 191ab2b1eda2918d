/*
 * Fetches the event stage id lists and tracks which of those ids the player has already recorded.
 * Open posts to the entrance path and sets RESULT to 0, and Done replaces the static Data with the
 * parsed reply. Each IsUpdate method reports true when an id in its Data list is missing from
 * SaveData.Data.specialStageList. The matching Update method appends the missing ids and saves, so
 * after it runs the check returns false for the same Data. Every helper returns early when Data is
 * null or RESULT is -1.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_EventStageEntrance : SCAPI_Base
{
    [Serializable]
    public class _STAGE_ENTRANCE_BANNER_LIST
    {
        public int banner_type;
        public string banner_image;
        public int banner_link_type;
        public string banner_link_url;
        public int stage_type;
        public int stage_master_id;
        public long enabled_at;
        public long disabled_at;
    }

    [Serializable]
    public class _WEEK_STAGE_INFO
    {
        public int id;
        public int enable_weekday;
        public string stage_name;
        public string chapter_title;
        public long event_start_at;
        public long event_end_at;
        public int enable_flag;
        public int ip_flag;
        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        public List<int> sp_auto_skill_diver_ids;
        public int overlap_reinforce_lucky_flag;
        public long event_close_at;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_ap;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_exp;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_coin;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_mid;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_drop_rate_big;
        public SCAPI_EventStageLevelList_Base._EVENT_DATA event_treasurebox_drop_rate;
        public bool isAllStageClear;
        public int playCountTotal;
    }

    [Serializable]
    public class EventStageEntranceResult
    {
        public int RESULT;
        /// <summary>
        /// These lists start empty, so the loops in the static helpers still run when the reply
        /// omits a list.
        /// </summary>
        public List<int> SP_STAGE_NORMAL_LIST = new List<int>();
        public List<int> SP_STAGE_KEYLOCKED_LIST = new List<int>();
        public List<int> SP_STAGE_CHALLENGE_LIST = new List<int>();
        public List<int> WEEK_STAGE_LIST = new List<int>();
        public List<int> SUBSTORY_STAGE_LIST = new List<int>();
        public List<_STAGE_ENTRANCE_BANNER_LIST> STAGE_ENTRANCE_BANNER_LIST;
        public _WEEK_STAGE_INFO WEEK_STAGE_INFO;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    /// <summary>
    /// Initialized so the static helpers can read it before any reply arrives. Its RESULT starts at
    /// 0, not -1, so they walk the empty lists instead of returning early.
    /// </summary>
    public static EventStageEntranceResult Data = new EventStageEntranceResult();

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/game/eventstage/entrance/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
        // Sets RESULT to 0 on the current Data until Done replaces the whole object.
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<EventStageEntranceResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        
        if (Data.RESULT == 1)
        {
            return true;
        }
        return false;
    }

    //--  期間限定ステージマスタバージョンの確認
    /// true: 更新必要
    public static bool IsUpdateEventTermStage(TermStageType type)
    {
        // Only RESULT -1 blocks the check, so a 0 from a pending request or any other failure code
        // still lets the list be scanned.
        if (Data == null || Data.RESULT == -1)
        {
            return false;
        }
        List<int> list = getTermStageList(type);
        // Returns true on the first id not yet saved. For example, with list {5, 7} and saved {5},
        // the loop reaches 7 and returns true.
        foreach (var stageId in list)
        {
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                return true;
            }
        }
        return false;
    }

    /// true: 更新必要
    public static bool IsUpdateEventWeekStage()
    {
        // Unlike the other two checks, this one also returns false early on an empty
        // WEEK_STAGE_LIST, which is the same result the empty loop would give.
        if (Data == null || Data.RESULT == -1 || Data.WEEK_STAGE_LIST.Count < 1)
        {
            return false;
        }
        foreach (var stageId in Data.WEEK_STAGE_LIST)
        {
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                return true;
            }
        }
        return false;
    }

    /// true: 更新必要
    public static bool IsUpdateEventSubstoryStage()
    {
        if (Data == null || Data.RESULT == -1)
        {
            return false;
        }
        foreach (var stageId in Data.SUBSTORY_STAGE_LIST)
        {
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                return true;
            }
        }
        return false;
    }
    
    //--  期間限定ステージマスタバージョンの更新
    public static void UpdateEventTermStageList(TermStageType type)
    {
        if (Data == null || Data.RESULT == -1)
        {
            return;
        }
        List<int> list = getTermStageList(type);
        foreach (var stageId in list)
        {
            // The Contains check keeps specialStageList free of duplicates. For example, saved {5}
            // merged with list {5, 7} becomes {5, 7}.
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                SaveData.Data.specialStageList.Add(stageId);
            }
        }
        // Saves every time the guard passes, even when no id was new.
        SaveData.Save();
    }

    /// <summary>
    /// Does the same merge and save as UpdateEventTermStageList, but over WEEK_STAGE_LIST.
    /// </summary>
    public static void UpdateEventWeekStageList()
    {
        if (Data == null || Data.RESULT == -1)
        {
            return;
        }

        foreach (var stageId in Data.WEEK_STAGE_LIST)
        {
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                SaveData.Data.specialStageList.Add(stageId);
            }
        }
        SaveData.Save();
    }

    public static void UpdateEventSubstoryStageList()
    {
        if (Data == null || Data.RESULT == -1)
        {
            return;
        }

        foreach (var stageId in Data.SUBSTORY_STAGE_LIST)
        {
            if (!SaveData.Data.specialStageList.Contains(stageId))
            {
                SaveData.Data.specialStageList.Add(stageId);
            }
        }
        SaveData.Save();
    }

    private static List<int> getTermStageList(TermStageType type)
    {
        // KeyLocked and Challenge each pick their own list; every other TermStageType value falls
        // through to the normal list.
        switch (type)
        {
            case TermStageType.KeyLocked:
                return Data.SP_STAGE_KEYLOCKED_LIST;
            case TermStageType.Challenge:
                return Data.SP_STAGE_CHALLENGE_LIST;
            default:
                return Data.SP_STAGE_NORMAL_LIST;
        }
    }
}
