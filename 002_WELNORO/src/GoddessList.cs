/*
 * Fetches the user's goddess inventory and mirrors it into SaveData. On result 1 with an active
 * connection, Done rebuilds SaveData's goddess list from the reply and selects the goddess whose
 * use flag is set. If no goddess is flagged, Done selects the first listed goddess and asks the
 * server client for a GODDESS_SET request with that goddess's inventory ID. Time, token and result
 * code are applied before RESULT is checked, and only result 1 returns true.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GoddessList : SCAPI_Base
{
    public static SCAPI_GoddessList.GoddessList Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/goddess/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_GoddessList.GoddessList>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        if (Data.RESULT == 1)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                SaveData.GameData gameData = SaveData.Data;
                // Clearing the list and zeroing setGoddess first makes this reply the whole
                // source. Zero means nothing is selected, which the check after the loop relies
                // on.
                gameData.goddessList.Clear();
                SaveData.Data.setGoddess = 0;
                using (List<SCAPI_GoddessList._GODDESS_INVENTORY_LIST>.Enumerator enumerator = Data.GODDESS_INVENTORY_LIST.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SCAPI_GoddessList._GODDESS_INVENTORY_LIST current = enumerator.Current;
                        SaveData.AddGoddess(current.goddess_id, current.id);
                        // If several entries have use_flag above zero, the last one in reply order
                        // wins.
                        if (current.use_flag > 0)
                        {
                            SaveData.Data.setGoddess = current.goddess_id;
                        }
                    }
                }
                // This fallback runs only for a non-empty list with nothing flagged. Example: no
                // flags and a first entry with inventory ID 55 select its goddess locally and
                // request GODDESS_SET with 55 and 1. An empty reply leaves setGoddess at 0 and
                // sends no request.
                if (SaveData.Data.goddessList.Count > 0 && SaveData.Data.setGoddess == 0)
                {
                    SaveData.Data.setGoddess = SaveData.Data.goddessList[0].GoddessID;
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GODDESS_SET, SaveData.Data.goddessList[0].InventoryGID, 1);
                }
            }
            return true;
        }
        return false;
    }

    [System.Serializable]
    public class _GODDESS_INVENTORY_LIST
    {
        public int id;

        public int user_id;

        public int area_id;

        public int goddess_id;

        public int use_flag;
    }

    [System.Serializable]
    public class GoddessList
    {
        public int RESULT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;

        public List<SCAPI_GoddessList._GODDESS_INVENTORY_LIST> GODDESS_INVENTORY_LIST = new List<SCAPI_GoddessList._GODDESS_INVENTORY_LIST>();
    }
}
