/*
 * Looks up a user by invite code and stores the match as one guest entry in SaveData's friend
 * search list. Open URL-escapes the current string parameter into the path and posts through the
 * Enc variant with no body. Done applies time, token and result code, and fills the list only on
 * result 1 with an active connection. It returns true for result 1 and for three specific error
 * codes, so true alone does not mean a user was found.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_InviteCodeSearch : SCAPI_Base
{
    public static SCAPI_InviteCodeSearch.FriendSearch Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // Escaping keeps characters such as a slash or @ in the code from being read as path
        // separators.
        sc.createConnectPost_Enc_SID("/user/profile/search/inviteCode/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + WWW.EscapeURL(sc.currentStringParam), null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_InviteCodeSearch.FriendSearch>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        switch (Data.RESULT)
        {
            case 1:
                if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
                {
                    // Clearing before the add leaves exactly one entry after a successful search,
                    // so earlier results never remain. Type, FriendListID and FaceBookListID get
                    // fixed values rather than reply data.
                    SaveData.friendSearchList.Clear();
                    SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
                    friendInfo.Type = "guest";
                    // SEARCH_USER_DATA is read without a null check, so a RESULT of 1 requires it
                    // to be present in the reply.
                    friendInfo.UserName = Data.SEARCH_USER_DATA.user_name;
                    friendInfo.UserID = Data.SEARCH_USER_DATA.user_id;
                    friendInfo.FriendListID = 0;
                    friendInfo.FaceBookListID = null;
                    friendInfo.Rank = Data.SEARCH_USER_DATA.user_rank;
                    friendInfo.DiverID = Data.SEARCH_USER_DATA.diver_id;
                    friendInfo.Level = Data.SEARCH_USER_DATA.diver_level;
                    friendInfo.Cost = Data.SEARCH_USER_DATA.diver_cost;
                    friendInfo.ClearStageNo = Data.SEARCH_USER_DATA.user_stage_clear;
                    friendInfo.PlayTime = Data.SEARCH_USER_DATA.last_play_at;
                    friendInfo.LifePromote = Data.SEARCH_USER_DATA.diver_life_promote;
                    friendInfo.AttackPromote = Data.SEARCH_USER_DATA.diver_attack_promote;
                    friendInfo.LifePromote = Data.SEARCH_USER_DATA.diver_life_promote;
                    friendInfo.OverlapCount = Data.SEARCH_USER_DATA.diver_overlap_reinforce_count;
                    friendInfo.GradeLevel = Data.SEARCH_USER_DATA.grade_level;
                    SaveData.friendSearchList.Add(friendInfo);
                }
                return true;
            // These three codes return true without touching the list, which keeps its previous
            // contents.
            case -9002:
            case -1342:
            case -9112:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Done copies twelve of these fields into FriendInfo. The rest are reachable only through
    /// Data.
    /// </summary>
    [System.Serializable]
    public class _SEARCH_USER_DATA
    {
        public int user_id;

        public int user_rank;

        public int user_exp;

        public int user_stage_clear;

        public long last_login_at;

        public long last_play_at;

        public int diver_id;

        public int diver_attribution;

        public int diver_cost;

        public int diver_rarity;

        /// <summary>
        /// Defaults to empty, so a reply without user_name gives an empty name rather than null.
        /// </summary>
        public string user_name = string.Empty;

        public string diver_name;

        public int diver_level;

        public int diver_exp;

        public int diver_attack;

        public int diver_life;

        public int diver_heal;

        public int diver_attack_promote;

        public int diver_life_promote;

        public int diver_heal_promote;

        public int diver_overlap_reinforce_count;

        public int grade_level;
    }

    [System.Serializable]
    public class FriendSearch
    {
        public int RESULT;

        public int SEARCH_COUNT;

        public SCAPI_InviteCodeSearch._SEARCH_USER_DATA SEARCH_USER_DATA;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;
    }
}
