/*
 * Requests a special stage event's point reward list and keeps the parsed reply in the static
 * Data, which the reward screen and its rows read directly. Open posts to a path built from the
 * session id, access token and current string parameter, and marks the result as pending. Done
 * replaces Data with the parsed JSON, moves incomplete rewards ahead of completed ones, adopts any
 * regenerated token, updates the server time and returns whether the result is OK.
 */
using System.Collections.Generic;
using System.Linq;

public class SCAPI_SpecialPointReward : SCAPI_Base
{
    /// <summary>
    /// Shared by every reader; each Done call swaps in a new object rather than updating this one.
    /// </summary>
    public static SpecialPointRewardResult Data = new SpecialPointRewardResult();

    [System.Serializable]
    public class SpecialPointRewardResult
    {
        public int RESULT;
        public long CURRENT_POINT;
        public List<_POINT_REWARD_LIST> POINT_REWARD_LIST;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    [System.Serializable]
    public class _POINT_REWARD_LIST
    {
        public int id;
        public long stage_master_id;
        public long target_point;
        public int reward_category;
        public int reward_item_icon;
        public int reward_item_id;
        public int reward_item_level;
        public int reward_item_amount;
        public int diver_overdive;
        public int diver_skill_level;
        public int diver_param_promote_atk;
        public int diver_param_promote_life;
        public int diver_param_promote_heal;
        public int present_expired_day;
        public string reward_description1;
        public string reward_description2;
        public bool complete_flag;
        public _ITEM_INFO item_info;
        public ServerClientAPI.ResponseData.RewardDiver diver_info;
    }

    [System.Serializable]
    public class _ITEM_INFO
    {
        public int id;
        public string item_name;
        public int item_type;
        public int item_effect;
        public int item_icon;
        public string item_description;
    }

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/game/specialstage/reward/point/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
        // RESULT is set to NONE while the request is in flight, so it no longer reports the
        // previous reply's result.
        Data.RESULT = (int)SCAPI.RESULT.NONE;
    }
    
    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<SpecialPointRewardResult>(res);

        if (Data.POINT_REWARD_LIST != null)
        {
            // OrderBy on a bool puts false first and is stable, so server order is kept within the
            // incomplete group and within the completed group.
            Data.POINT_REWARD_LIST = Data.POINT_REWARD_LIST.OrderBy(x => x.complete_flag).ToList();
        }
        
        // An empty or missing regenerated token keeps the current one.
        if (!string.IsNullOrEmpty(Data.ACCESS_TOKEN_REGEN))
        {
            sc.ACCESS_TOKEN = Data.ACCESS_TOKEN_REGEN;
        }

        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);
        return Data.RESULT == (int)SCAPI.RESULT.OK;
    }
}
