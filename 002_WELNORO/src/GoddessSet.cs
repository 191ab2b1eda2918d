/*
 * Posts the goddess selection to the use path, with the current string parameter appended and no
 * body. On reply, Done applies time, token and result code, returns true only for result 1, and
 * changes no local state.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GoddessSet : SCAPI_Base
{
    public static SCAPI_GoddessSet.GoddessSet Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/user/goddess/use/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_GoddessSet.GoddessSet>(res);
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
    public class GoddessSet
    {
        public int RESULT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;
    }
}
