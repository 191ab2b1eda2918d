/*
 * Posts a logout request with the session and token but no further id. The reply is handled as in
 * the login call: Data is replaced, time and token are refreshed, and success means RESULT 1.
 */
using System;
using LitJson;

public class SCAPI_FacebookLogout : SCAPI_Base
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
        sc.createConnectPost_SID("/user/facebook/logout/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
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
