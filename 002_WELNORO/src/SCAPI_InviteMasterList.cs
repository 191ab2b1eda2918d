/*
 * Fetches the current invitation settings and two reward lists, and keeps the parsed reply in the
 * static Data. Done applies time, token and result code, returns true only for result 1, and makes
 * no other local change.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_InviteMasterList : SCAPI_Base
{
    /// <summary>
    /// Replaced by every reply, including failed ones. After a failure it holds that reply, with
    /// defaults for any missing keys.
    /// </summary>
    public static SCAPI_InviteMasterList.InviteMasterListResult Data = new SCAPI_InviteMasterList.InviteMasterListResult();

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/invitation/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_InviteMasterList.InviteMasterListResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        if (Data.RESULT == 1)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Settings block. The campaign window comes as two long timestamps, and each condition has a
    /// variant ending in _invite and one ending in _invited.
    /// </summary>
    [System.Serializable]
    public class _INVITE_MASTER_DATA
    {
        public int id;

        public long invite_start_at;

        public long invite_end_at;

        public int condition_rank_invite;

        public int condition_clear_stage_id_invite;

        public int condition_limit_invite_count_invite;

        public int condition_clear_stage_id_invited;

        public int condition_limit_invite_count_invited;

        public string banner_url_to;

        public string banner_url_from;
    }

    [System.Serializable]
    public class _INVITE_REWARD_DATA
    {
        public int invite_master_id;

        public int item_category;

        public int item_icon;

        public int item_id;

        public int item_level;

        public int item_amount;

        public int game_gem;

        public int game_coin;

        public int gacha_point;

        public string reward_item_info;

        public string reward_info_text;
    }

    [System.Serializable]
    public class InviteMasterListResult
    {
        public int RESULT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;

        /// <summary>
        /// With these defaults, a reply missing these keys leaves an empty settings object and
        /// empty lists instead of nulls.
        /// </summary>
        public SCAPI_InviteMasterList._INVITE_MASTER_DATA INVITE_MASTER_DATA = new SCAPI_InviteMasterList._INVITE_MASTER_DATA();

        /// <summary>
        /// Both reward lists share the _INVITE_REWARD_DATA shape and are told apart only by their
        /// keys.
        /// </summary>
        public List<SCAPI_InviteMasterList._INVITE_REWARD_DATA> INVITE_REWARD_FOR_INVITED_USER = new List<SCAPI_InviteMasterList._INVITE_REWARD_DATA>();

        public List<SCAPI_InviteMasterList._INVITE_REWARD_DATA> INVITE_REWARD_FOR_INVITE_USER = new List<SCAPI_InviteMasterList._INVITE_REWARD_DATA>();
    }
}
