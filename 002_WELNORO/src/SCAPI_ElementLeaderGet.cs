/*
 * Fetches the player's per-attribute leader selections from the server and stores them in the save
 * data. Open issues a GET on the session and token path and resets the shared RESULT to 0. Done
 * parses the reply into the static Data, refreshes server time and access token, and on RESULT 1
 * copies the five inventory ids into SaveData.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ElementLeaderGet : SCAPI_Base
{
    [Serializable]
    public class ElementLeader
    {
        public int RESULT;
        public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    [Serializable]
    public class _USER_ATTRIBUTE_LEADER
    {
        public int diver_inventory_id_0;
        public int diver_inventory_id_1;
        public int diver_inventory_id_2;
        public int diver_inventory_id_3;
        public int diver_inventory_id_4;
    }
    
    public static ElementLeader Data = new ElementLeader();
    
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet("/user/attributeleader/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
        Data.RESULT = 0;
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<ElementLeader>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            // The list order follows the field suffixes 0 to 4, so index i in elementLeader holds
            // diver_inventory_id_i.
            SaveData.Data.elementLeader = new List<int>()
            {
                Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_0, Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_1, Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_2, Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_3, Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_4
            };
            return true;
        }

        return false;
    }
}
