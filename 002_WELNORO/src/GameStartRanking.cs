/*
 * Starts a ranking stage using the same request body and inherited Done as the plain stage start.
 * Open sets specialStage and posts the shared EBP to the ranking start path. DoneWrapping parses
 * the reply into this class's own Data and leaves the base Data unchanged. The inherited Done then
 * works on the wrapper as it does for a normal start.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GameStartRanking : SCAPI_GameStart
{
    /// <summary>
    /// Hides the base Data with the ranking reply type, so only SCAPI_GameStartRanking.Data gives
    /// access to the ranking fields.
    /// </summary>
    public static SCAPI_GameStartRanking.GameStartRanking Data = new SCAPI_GameStartRanking.GameStartRanking();

    public override void Open()
    {
        // Example path: session S1, token T1 and parameter 7 give /rankingstage/start/S1@T1/7.
        specialStage = true;
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID_EBP("/rankingstage/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
    }

    /// <summary>
    /// The float importer is still needed because CLIENT_COEFFICIENT holds floats.
    /// DROP_GODDESS_PIECE_TYPE is forced to 0 because the ranking reply has no such field, so Done
    /// never adds entry 10 for ranking stages.
    /// </summary>
    protected override SCAPI_GameStart.DoneWrapper DoneWrapping(string res)
    {
        JsonMapper.RegisterImporter<double, float>((double input) =>
        {
            return System.Convert.ToSingle(input);
        });
        SCAPI_GameStartRanking.Data = JsonMapper.ToObject<SCAPI_GameStartRanking.GameStartRanking>(res);
        SCAPI_GameStart.DoneWrapper result = new SCAPI_GameStart.DoneWrapper();
        result.CURRENT_TIME = SCAPI_GameStartRanking.Data.CURRENT_TIME;
        result.ACCESS_TOKEN_REGEN = SCAPI_GameStartRanking.Data.ACCESS_TOKEN_REGEN;
        result.RESULT = SCAPI_GameStartRanking.Data.RESULT;
        result.TREASURE_BOX1_DROP = SCAPI_GameStartRanking.Data.TREASURE_BOX1_DROP;
        result.TREASURE_BOX2_DROP = SCAPI_GameStartRanking.Data.TREASURE_BOX2_DROP;
        result.TREASURE_BOX3_DROP = SCAPI_GameStartRanking.Data.TREASURE_BOX3_DROP;
        result.TREASURE_BOX4_DROP = SCAPI_GameStartRanking.Data.TREASURE_BOX4_DROP;
        result.DROP_GODDESS_PIECE_TYPE = 0;
        return result;
    }

    [System.Serializable]
    public class GameStartRanking
    {
        public int RESULT;

        public string ERROR_MESSAGE;

        public string ACCESS_TOKEN_REGEN;

        public long CURRENT_TIME;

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

        public SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT RANKING_STAGE_PLAY_COEFFICIENT;

        public SCAPI_GameStart._CLIENT_COEFFICIENT CLIENT_COEFFICIENT;
    }

    /// <summary>
    /// These coefficients are doubles, so they parse without the importer.
    /// diverRarityOverDivePointScoreMagnify keeps 1.0 when the reply omits it.
    /// </summary>
    [System.Serializable]
    public class _RANKING_STAGE_PLAY_COEFFICIENT
    {
        public int ranking_type;

        public int ranking_type_attribution;

        public double score_rarity_base;

        public double score_rarity_pow;

        public double score_over_kill_pow;

        public double score_over_kill_max;

        public double score_1turn_kill_bonus_rate;

        public double score_18_bonus_rate;

        public double attribution_bonus;

        public double overdive1_1;

        public double overdive1_2;

        public double overdive1_3;

        public double overdive1_4;

        public double overdive2_1;

        public double overdive2_2;

        public double overdive2_3;

        public double overdive2_4;

        public double diverRarityOverDivePointScoreMagnify = 1.0;
    }
}
