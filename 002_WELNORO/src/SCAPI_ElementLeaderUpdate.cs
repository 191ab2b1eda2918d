/*
 * Sends the chosen leader settings, taken from sc.currentStringParam, to the server as a GET path
 * segment. Done parses the reply, refreshes server time and access token, reports the result code,
 * and returns true only when RESULT is 1.
 */
using System;
using LitJson;

public class SCAPI_ElementLeaderUpdate : SCAPI_Base
{
    [Serializable]
    public class Result
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
    
    public static Result Data = new Result();
    
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet("/user/attributeleader/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<Result>(res);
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
