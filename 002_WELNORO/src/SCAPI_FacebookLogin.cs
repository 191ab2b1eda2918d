/*
 * Posts the stored FACEBOOK_ID to the login path with the session and token. It then parses the
 * reply into Data, refreshes time and token, and returns true only when RESULT is 1.
 */
using System;
using LitJson;

public class SCAPI_FacebookLogin : SCAPI_Base
{
    [Serializable]
    public class BaseResult
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    public static BaseResult Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/user/facebook/login/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.FACEBOOK_ID, null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<BaseResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        
        if (Data.RESULT == 1)
        {
            return true;
        }
        return false;
    }
}
