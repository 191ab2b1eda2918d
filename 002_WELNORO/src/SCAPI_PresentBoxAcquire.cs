/*
 * Posts to the present box acquire endpoint and parses the JSON reply into Data. The path is the
 * session ID, "@", the access token, "/" and the ServerClient's current string parameter. Done
 * refreshes server time and token before checking the result, and it returns true only when RESULT
 * is OK.
 */
using LitJson;

public class SCAPI_PresentBoxAcquire : SCAPI_Base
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
        sc.createConnectPost_SID("/user/presentbox/acquire/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
    }
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<BaseResult>(res);

        // Time and token are updated even when the request fails.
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
