/*
 * Posts to the endpoint that acquires all item presents, keyed by session ID "@" access token, and
 * maps the reply into Data. Done refreshes time and token, reports RESULT, and returns true only
 * for OK.
 */
using LitJson;

public class SCAPI_PresentBoxAcquireItemAll : SCAPI_Base
{
    [System.Serializable]
    public class BaseResult
    {
        public int RESULT = 0;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    };
    public static BaseResult Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/user/presentbox/acquire/multiple/item/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
    }
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<BaseResult>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        ResultCode(Data.RESULT);
        if (Data.RESULT == (int)SCAPI.RESULT.OK)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
            }
            return true;
        }
        return false;
    }
}
