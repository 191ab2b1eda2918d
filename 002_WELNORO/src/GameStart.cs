/*
 * Builds the request body for starting a stage and turns the server's reply into client state.
 * MakeScoreString serializes the cooperator values and the used-diver list into the static EBP
 * string, and Open later posts that string to the start path, so MakeScoreString must run first.
 * Done passes the JSON reply through DoneWrapping, which stores the full parsed object in the
 * static Data and copies out only the fields Done needs. Done then applies time, token and result
 * code, and on result 1 rebuilds the global drop-box list. Subclasses keep Done and replace the
 * path or the wrapper.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GameStart : SCAPI_Base
{
    /// <summary>
    /// Replaced on every DoneWrapping call. It starts as an empty object, so Data itself is never
    /// null before the first reply.
    /// </summary>
    public static SCAPI_GameStart.GameStart Data = new SCAPI_GameStart.GameStart();
    /// <summary>
    /// Shared JSON body, posted by Open here and in the subclasses. It keeps whatever
    /// MakeScoreString last wrote, and it is null if MakeScoreString was never called.
    /// </summary>
    public static string EBP;
    /// <summary>
    /// The subclasses' Open sets this to true before posting. This class never sets it.
    /// </summary>
    public bool specialStage;

    /// <summary>
    /// Nests the arguments as STAGE_SCORE with keys a to d, and each list item serializes as its d1
    /// and d2 fields. Example: ID 12, level 30, skill 2 and one _SEND_USE_DIVER(5, 7) give
    /// STAGE_SCORE with a 12, b 30, c 2 and d holding one object with d1 5 and d2 7. The passed
    /// list replaces the empty default list.
    /// </summary>
    public static void MakeScoreString(int cooperatorDiverID, int cooperatorDiverLevel, int cooperatorSkillLevel, List<SCAPI_GameStart._SEND_USE_DIVER> useDiverList)
    {
        SCAPI_GameStart._SEND_STAGE_SCORE send_STAGE_SCORE = new SCAPI_GameStart._SEND_STAGE_SCORE();
        send_STAGE_SCORE.STAGE_SCORE.a = cooperatorDiverID;
        send_STAGE_SCORE.STAGE_SCORE.b = cooperatorDiverLevel;
        send_STAGE_SCORE.STAGE_SCORE.c = cooperatorSkillLevel;
        send_STAGE_SCORE.STAGE_SCORE.d = useDiverList;
        SCAPI_GameStart.EBP = JsonMapper.ToJson(send_STAGE_SCORE);
    }


    /// <summary>
    /// Example: session S1, token T1 and parameter 101 give the path /game/start/S1@T1/101, with
    /// EBP as the body.
    /// </summary>
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID_EBP("/game/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
    }

    /// <summary>
    /// A double-to-float importer is registered before parsing because LitJson reads fractional
    /// numbers as double and cannot otherwise fill the float fields of CLIENT_COEFFICIENT. The
    /// parsed object then replaces Data. Only time, token, result, the four box flags and the
    /// goddess piece type are copied out, so Done depends on nothing else.
    /// </summary>
    protected virtual SCAPI_GameStart.DoneWrapper DoneWrapping(string res)
    {
        JsonMapper.RegisterImporter<double, float>((double input) =>
        {
            return System.Convert.ToSingle(input);
        });
        SCAPI_GameStart.Data = JsonMapper.ToObject<SCAPI_GameStart.GameStart>(res);
        return new SCAPI_GameStart.DoneWrapper
        {
            CURRENT_TIME = SCAPI_GameStart.Data.CURRENT_TIME,
            ACCESS_TOKEN_REGEN = SCAPI_GameStart.Data.ACCESS_TOKEN_REGEN,
            RESULT = SCAPI_GameStart.Data.RESULT,
            TREASURE_BOX1_DROP = SCAPI_GameStart.Data.TREASURE_BOX1_DROP,
            TREASURE_BOX2_DROP = SCAPI_GameStart.Data.TREASURE_BOX2_DROP,
            TREASURE_BOX3_DROP = SCAPI_GameStart.Data.TREASURE_BOX3_DROP,
            TREASURE_BOX4_DROP = SCAPI_GameStart.Data.TREASURE_BOX4_DROP,
            DROP_GODDESS_PIECE_TYPE = SCAPI_GameStart.Data.DROP_GODDESS_PIECE_TYPE
        };
    }

    /// <summary>
    /// Time, token and result code are applied for every reply before RESULT is checked, so a
    /// failed reply still reaches UpdateToken. Done returns true only for RESULT 1. The drop list
    /// changes only if ConnectActive is also true, but true is returned either way.
    /// </summary>
    public override bool Done(string res)
    {
        SCAPI_GameStart.DoneWrapper doneWrapper = DoneWrapping(res);
        UpdateTime(doneWrapper.CURRENT_TIME);
        UpdateToken(doneWrapper.ACCESS_TOKEN_REGEN);
        ResultCode(doneWrapper.RESULT);
        if (doneWrapper.RESULT == 1)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                // Clearing first stops boxes from an earlier stage from carrying over. Each box
                // flagged true adds its index 0 to 3, in box order, and a goddess piece type above
                // zero adds 10. Example: boxes 1 and 3 true and piece type 2 give 0, 2, 10.
                SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Clear();
                if (doneWrapper.TREASURE_BOX1_DROP)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(0);
                }
                if (doneWrapper.TREASURE_BOX2_DROP)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(1);
                }
                if (doneWrapper.TREASURE_BOX3_DROP)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(2);
                }
                if (doneWrapper.TREASURE_BOX4_DROP)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(3);
                }
                if (doneWrapper.DROP_GODDESS_PIECE_TYPE > 0)
                {
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(10);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inner score payload. MakeScoreString fills a, b and c with the cooperator diver ID, level
    /// and skill level, and d with the used-diver list.
    /// </summary>
    private class __SEND_STAGE_SCORE
    {
        public int a;

        public int b;

        public int c;

        public List<SCAPI_GameStart._SEND_USE_DIVER> d = new List<SCAPI_GameStart._SEND_USE_DIVER>();
    }

    /// <summary>
    /// Outer wrapper. Its field name becomes the STAGE_SCORE key of the serialized body.
    /// </summary>
    private class _SEND_STAGE_SCORE
    {
        public SCAPI_GameStart.__SEND_STAGE_SCORE STAGE_SCORE = new SCAPI_GameStart.__SEND_STAGE_SCORE();
    }

    /// <summary>
    /// One used-diver entry. The constructor stores its two values under d1 and d2, the names
    /// written into the JSON.
    /// </summary>
    public class _SEND_USE_DIVER
    {
        public _SEND_USE_DIVER(int d1, int d2)
        {
            this.d1 = d1;
            this.d2 = d2;
        }

        public int d1;

        public int d2;
    }

    /// <summary>
    /// Reply objects are filled by LitJson through matching public field names. A key missing from
    /// the reply leaves its nested object null.
    /// </summary>
    [System.Serializable]
    public class _REWARD_ITEM_DATA
    {
        public int treasurebox_icon;
    }

    public class _REWARD_ITEM_DATAS
    {
        public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox1Reward;

        public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox2Reward;

        public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox3Reward;

        public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox4Reward;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardRare1;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardRare2;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardSilver1;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardSilver2;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardGold1;

        public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardGold2;
    }

    public class _STAGE_SCORE
    {
        public int sid;
    }

    [System.Serializable]
    public class _SKILL_CHARGE_TICKET
    {
        public int inventory_id;

        public int item_amount;
    }

    public class _SKILL_CHARGE_TICKET_STOCK
    {
        public SCAPI_GameStart._SKILL_CHARGE_TICKET DIVER_ONE;

        public SCAPI_GameStart._SKILL_CHARGE_TICKET DIVER_ALL;
    }

    /// <summary>
    /// These float coefficients, including each element of score_18_bonus_rate_list, are why
    /// DoneWrapping registers the double-to-float importer.
    /// </summary>
    public class _CLIENT_COEFFICIENT
    {
        public bool isStageNewCoefficient;

        public bool isScoreOn;

        public float score_over_kill_pow;

        public float score_over_kill_max;

        public float score_1turn_kill_bonus_rate;

        public List<float> score_18_bonus_rate_list;

        public float score_element_bonus_rate;

        public int score_bonus_clear_turn;

        public float score_bonus_clear_turn_rate;

        public float score_bonus_hp_max_rate;

        public float score_bonus_hp_rate;

        public float score_bonus_chain_average_rate;

        public float score_bonus_chain_average_pow;

        public float score_bonus_18_pow;

        public float score_bonus_18_rate;

        public float score_rarity_rate;

        public float score_over_dive_rate;

        public float score_bonus_set_effect_rate;
    }

    /// <summary>
    /// Full shape of the start reply, kept in Data. Done reads only the fields copied into
    /// DoneWrapper, so the others are reachable only through Data.
    /// </summary>
    [System.Serializable]
    public class GameStart
    {
        public int RESULT;

        public long PLAY_LOG_ID;

        public int CLIENT_MONITOR;

        public int USER_AP;

        public long AP_RECOVERY_AT;

        public int DIVER_INVENTORY_REMAIN_COUNT;

        public bool TREASURE_BOX1_DROP;

        public bool TREASURE_BOX2_DROP;

        public bool TREASURE_BOX3_DROP;

        public bool TREASURE_BOX4_DROP;

        public SCAPI_GameStart._REWARD_ITEM_DATAS REWARD_ITEM_DATAS;

        public SCAPI_GameStart._STAGE_SCORE STAGE_SCORE;

        public SCAPI_GameStart._SKILL_CHARGE_TICKET_STOCK SKILL_CHARGE_TICKET_STOCK;

        /// <summary>
        /// Any value above zero makes Done add 10 to the drop list.
        /// </summary>
        public int DROP_GODDESS_PIECE_TYPE;

        public SCAPI_GameStart._CLIENT_COEFFICIENT CLIENT_COEFFICIENT;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;
    }

    /// <summary>
    /// The common result shape Done works from. It is protected so subclasses can build it from
    /// their own reply types.
    /// </summary>
    protected class DoneWrapper
    {
        public long CURRENT_TIME;

        public string ACCESS_TOKEN_REGEN;

        public int RESULT;

        public bool TREASURE_BOX1_DROP;

        public bool TREASURE_BOX2_DROP;

        public bool TREASURE_BOX3_DROP;

        public bool TREASURE_BOX4_DROP;

        public int DROP_GODDESS_PIECE_TYPE;
    }
}
