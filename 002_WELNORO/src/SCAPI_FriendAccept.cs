/*
 * Accepts the friend request named by sc.currentStringParam and keeps the reply, including any
 * accepted friend entries, in Data.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_FriendAccept : SCAPI_Base
{
    [Serializable]
    public class BaseResult
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        /// <summary>
        /// Starts empty, so readers get an empty list when the reply omits this field.
        /// </summary>
        public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED =
            new List<SCAPI_FriendList._FRIEND_LIST>();

    }

    public static BaseResult Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/friend/request/accept/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<BaseResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Only -9991 returns false. Codes 1 and -3018, and every other code, return true, and
        // ResultCode has already been called on each.
        switch (Data.RESULT)
        {
            case 1:
                return true;
            
            case -9991:
                return false;
            
            case -3018:
            default:
                return true;
        }
    }
}
