/*
 * Fetches invitation counts. The parsed reply stays in the static Data, which is the only place
 * these counts are kept. Done applies time, token and result code, returns true only for result 1,
 * and changes nothing else even when the connection is active.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_InviteCountList : SCAPI_Base
{
    /// <summary>
    /// Non-null before the first reply. Every Done replaces it, including replies whose RESULT is
    /// not 1.
    /// </summary>
    public static SCAPI_InviteCountList.InviteCountResult Data = new SCAPI_InviteCountList.InviteCountResult();

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/invitation/count/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_InviteCountList.InviteCountResult>(res);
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

    [System.Serializable]
    public class _INVITE_COUNT_DATA
    {
        public int invite_master_id;

        public int invite_count;

        public int invite_count_accu;
    }

    [System.Serializable]
    public class InviteCountResult
    {
        /// <summary>
        /// INVITE_COUNT_DATA has no default, so a reply without that key leaves it null.
        /// </summary>
        public int RESULT;

        public SCAPI_InviteCountList._INVITE_COUNT_DATA INVITE_COUNT_DATA;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;
    }
}
