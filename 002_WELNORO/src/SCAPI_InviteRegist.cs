/*
 * Registers an invitation code by posting the URL-escaped current string parameter through the Enc
 * post variant with no body. Done applies time, token and result code. It returns true for result
 * 1 and for seven listed negative codes, and false for anything else. It stores nothing beyond the
 * parsed Data.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_InviteRegist : SCAPI_Base
{
    public static SCAPI_InviteRegist.InviteRegistResult Data = new SCAPI_InviteRegist.InviteRegistResult();

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_Enc_SID("/user/invitation/regist/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + WWW.EscapeURL(sc.currentStringParam), null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_InviteRegist.InviteRegistResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        // True here only means the reply was one of the expected outcomes, and Data.RESULT still
        // tells success apart. Example: -1331 returns true, while -1333 falls through and returns
        // false.
        switch (Data.RESULT)
        {
            case 1:
                return true;
            case -9002:
            case -9001:
            case -1332:
            case -1331:
            case -9999:
            case -9112:
            case -1342:
                return true;
        }
        return false;
    }

    [System.Serializable]
    public class _REWARD_DATA
    {
        public int invite_master_id;

        public int invite_type;

        public int item_category;

        public int item_id;

        public int item_level;

        public int item_amount;

        public int game_gem;

        public int game_coin;

        public int game_pcoin;
    }

    [System.Serializable]
    public class _USER_DATA
    {
        public int user_id;
    }

    [System.Serializable]
    public class InviteRegistResult
    {
        public int RESULT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;

        /// <summary>
        /// Both start non-null, so a reply without them leaves an empty reward list and a user_id
        /// of 0.
        /// </summary>
        public List<SCAPI_InviteRegist._REWARD_DATA> REWARD_DATA = new List<SCAPI_InviteRegist._REWARD_DATA>();

        public SCAPI_InviteRegist._USER_DATA USER_DATA = new SCAPI_InviteRegist._USER_DATA();
    }
}
