/*
 * Fetches per-area goddess piece counts and copies them into SaveData's area records. Done applies
 * time, token and result code. On result 1 with an active connection, it calls
 * SaveData.ClearGoddessPiece and then walks the reply. For each entry, it writes the goddess ID,
 * the six piece counts and the complete count into the area found by area ID. Only result 1
 * returns true.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GoddessPiece : SCAPI_Base
{
    public static SCAPI_GoddessPiece.GoddessPiece Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/goddess/piece/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_GoddessPiece.GoddessPiece>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        if (Data.RESULT == 1)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                // The reset runs before the loop. The loop then writes counts only for areas named
                // in the reply.
                SaveData.ClearGoddessPiece();
                using (List<SCAPI_GoddessPiece._GODDESS_PIECE_INVENTORY_LIST>.Enumerator enumerator = Data.GODDESS_PIECE_INVENTORY_LIST.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SCAPI_GoddessPiece._GODDESS_PIECE_INVENTORY_LIST current = enumerator.Current;
                        // An area_id for which SaveData.Area returns null is skipped and its
                        // counts are dropped. If two entries share an area ID, the later one
                        // overwrites the earlier.
                        SaveData.AreaInfo areaInfo = SaveData.Area(current.area_id);
                        if (areaInfo != null)
                        {
                            areaInfo.GoddessID = current.goddess_id;
                            areaInfo.PieceCount1 = current.piece1_count;
                            areaInfo.PieceCount2 = current.piece2_count;
                            areaInfo.PieceCount3 = current.piece3_count;
                            areaInfo.PieceCount4 = current.piece4_count;
                            areaInfo.PieceCount5 = current.piece5_count;
                            areaInfo.PieceCount6 = current.piece6_count;
                            areaInfo.PieceCompleteCount = current.piece_complete_count;
                        }
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// piece1_count to piece6_count map one to one onto PieceCount1 to PieceCount6.
    /// </summary>
    [System.Serializable]
    public class _GODDESS_PIECE_INVENTORY_LIST
    {
        public int id;

        public int area_id;

        public int goddess_id;

        public int piece1_count;

        public int piece2_count;

        public int piece3_count;

        public int piece4_count;

        public int piece5_count;

        public int piece6_count;

        public int piece_complete_count;
    }

    [System.Serializable]
    public class GoddessPiece
    {
        public int RESULT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;

        /// <summary>
        /// Starts empty, so a reply without this key gives an empty loop instead of a null
        /// enumerator.
        /// </summary>
        public List<SCAPI_GoddessPiece._GODDESS_PIECE_INVENTORY_LIST> GODDESS_PIECE_INVENTORY_LIST = new List<SCAPI_GoddessPiece._GODDESS_PIECE_INVENTORY_LIST>();
    }
}
