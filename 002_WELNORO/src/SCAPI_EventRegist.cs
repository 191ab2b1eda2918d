/*
 * Registers the code given in sc.currentStringParam through createConnectPost_Enc_SID, then parses
 * the reply into Data and refreshes time and token.
 */
using System;
using LitJson;

public class SCAPI_EventRegist : SCAPI_Base
{
    [Serializable]
    public class EventRegist
    {
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        public int RESULT = 1;
    }

    public static EventRegist Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_Enc_SID("/event/serialcode/regist/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<EventRegist>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        
        // Done returns true for RESULT 1 and also for -7004, -7003, -7001 and -9112, after
        // ResultCode has seen them. Any other code gives false.
        switch (Data.RESULT)
        {
            case 1:
                return true;
            case -7004:
            case -7003:
            case -7001:
            case -9112:
                return true;
            default:
                return false;
        }
    }
}
