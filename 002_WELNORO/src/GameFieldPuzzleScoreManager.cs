/*
 * Keeps a running puzzle score for a stage, using a calculator chosen at setup to score each hit,
 * holding those per-hit results as pending entries and folding them into base totals when they are
 * flushed. Each flush also recomputes the bonuses from the new base total. Initialize must run
 * first, because it creates the dictionaries and the calculator, and ScoreReset puts every enum
 * key into both dictionaries so the fixed-key lookups elsewhere never miss. CalcScore adds pending
 * entries, and CalcScoreEnd commits them, refreshes the on-screen total and writes one-turn-kill
 * logs; it runs when called directly or when CalcOneTurnKillCountCount drops to zero. OnWriteData
 * and OnRestoreData save and reload the base totals and log for resuming, while ToServerData and
 * RequestRankingScoreLog report results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameFieldPuzzleScoreManager : GameFieldManager<GameFieldPuzzleScoreManager>
{
    /// <summary>
    /// Each value is a key of puzzleScore, and the sum of that dictionary's values is the base
    /// puzzle score shown on screen.
    /// </summary>
    public enum SCORE_TYPE
    {
        DAMAGE,
        RARITY,
        ONE_TURN_KILL,
        OVER_DIVE,
        EIGHTEEN,
        ELEMENT
    }

    /// <summary>
    /// Keys of puzzleScoreBonus. CalcScoreBonus recomputes the first five from the base total, and
    /// OVER_DIVE_SKILL_BONUS is only zeroed there.
    /// </summary>
    public enum SCORE_BONUS_TYPE
    {
        CLEAR_TURN_BONUS,
        HP_BONUS,
        CHAIN_AVERAGE_BONUS,
        EIGHTEEN_COUNT_BONUS,
        SET_EFFECT_BONUS,
        OVER_DIVE_SKILL_BONUS,
    }

    [SerializeField]
    PuzzleScoreRoot puzzleScoreRoot;

    [SerializeField]
    Transform scoreRootTransform;

    [SerializeField]
    Transform puzzleScoreRootTransform;

    //ランクインのランクタイプ
    RankingType rankingType;

    /// <summary>
    /// Running base totals for each SCORE_TYPE; they change only when CalcScoreEnd commits pending
    /// entries or when OnRestoreData overwrites them.
    /// </summary>
    Dictionary<SCORE_TYPE, long> puzzleScore { get; set; }
    /// <summary>
    /// Bonus values derived from the current base total; they are zeroed and rebuilt on every
    /// CalcScoreBonus call rather than accumulated.
    /// </summary>
    Dictionary<SCORE_BONUS_TYPE, long> puzzleScoreBonus { get; set; }

    PuzzleScore.Calculator puzzleScoreCalculator;

    /// <summary>
    /// Replaced with a new instance by Initialize and again by DeserializeScoreLog, so outside
    /// references to an earlier instance stop receiving entries.
    /// </summary>
    public ScoreLog scoreLog;

    /// <summary>
    /// Countdown for the pending hits of a turn; it reaching zero is what triggers the flush in the
    /// setter below.
    /// </summary>
    private int calcOneTurnKillCountCount = 0;
    /// <summary>
    /// Per-hit score dictionaries returned by CalcScore and not yet added to puzzleScore;
    /// CalcScoreEnd empties this list.
    /// </summary>
    private List<Dictionary<SCORE_TYPE, long>> temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();

    public Dictionary<SCORE_TYPE, long> GetPuzzleScore
    {
       get
       {
            return puzzleScore;
       }
    }

    public Dictionary<SCORE_BONUS_TYPE, long> GetPuzzleScoreBonus
    {
        get
        {
            return puzzleScoreBonus;
        }
    }

    public int CalcOneTurnKillCountCount
    {
        get { return calcOneTurnKillCountCount; }
        // The flush fires on any value at or below zero, not only on an exact zero. For example,
        // setting 1 then 0 commits all pending hits once, and setting -2 also flushes and then
        // stores 0.
        set
        {
            calcOneTurnKillCountCount = value;

            if(calcOneTurnKillCountCount <= 0)
            {
                // CalcScoreEnd runs before the clamp, so the counter still holds the raw value
                // while the flush happens.
                CalcScoreEnd();
                calcOneTurnKillCountCount = 0;
            }
        }
    }

    public void Initialize(SCAPI_GameStart._CLIENT_COEFFICIENT coefficient)
    {
        puzzleScore = new Dictionary<SCORE_TYPE, long>();
        puzzleScoreBonus = new Dictionary<SCORE_BONUS_TYPE, long>();
        // Must follow the two allocations above, because ScoreReset writes every key into both
        // dictionaries and sets the displayed score to 0.
        ScoreReset();
        scoreLog = new ScoreLog();
        var globalParamObject = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        // A SpecialStageType of 3 makes the calculator depend on SpecialRankingType; any other
        // stage type, or a ranking type other than EIGHTEEN or ELEMENT, uses the base Calculator.
        if(globalParamObject.SpecialStageType != 3)
        {
            puzzleScoreCalculator = new PuzzleScore.Calculator();
        }
        else
        {
            switch (globalParamObject.SpecialRankingType)
            {
                case RankingType.EIGHTEEN:
                    puzzleScoreCalculator = new PuzzleScore.EighteenRankingCalculator();
                    break;
                case RankingType.ELEMENT:
                    puzzleScoreCalculator = new PuzzleScore.ElementRankingCalculator();
                    break;
                default:
                    puzzleScoreCalculator = new PuzzleScore.Calculator();
                    break;
            }
        }

        // A null coefficient is replaced by a default-constructed one, so the flag checks and
        // calculator.Initialize below always get an object.
        if (null == coefficient)
        {
            coefficient = new SCAPI_GameStart._CLIENT_COEFFICIENT();
        }

        // The flags pick which of the two score roots moves to its parent's origin; when isScoreOn
        // is false, neither is moved.
        if(coefficient.isScoreOn)
        {
            if (coefficient.isStageNewCoefficient)
            {
                puzzleScoreRootTransform.localPosition = Vector3.zero;
            }
            else
            {
                scoreRootTransform.localPosition = Vector3.zero;
            }
        }

        puzzleScoreCalculator.Initialize(coefficient);
        temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();
    }

    public void ScoreReset()
    {
        // Assigning through the indexer both creates missing keys and zeroes existing ones, which
        // keeps the key sets complete after Initialize.
        foreach (SCORE_TYPE scoreType in System.Enum.GetValues(typeof(SCORE_TYPE)))
        {
            puzzleScore[scoreType] = 0;
        }

        foreach (SCORE_BONUS_TYPE bonusType in System.Enum.GetValues(typeof(SCORE_BONUS_TYPE)))
        {
            puzzleScoreBonus[bonusType] = 0;
        }

        puzzleScoreRoot.SetScore(0);
    }

    public string GetDebugMessage()
    {
        string debugMessage = string.Empty;

        // The first line is the sum of all base entries; the lines after it break that sum down by
        // SCORE_TYPE.
        debugMessage += string.Format("基本パズルスコア　　　　　：{0}\n", puzzleScore.Select(d => d.Value).Sum());
        debugMessage += string.Format("　ーダメージスコア　　　　：{0}\n", puzzleScore[SCORE_TYPE.DAMAGE]);
        debugMessage += string.Format("　ーレアリティスコア　　　：{0}\n", puzzleScore[SCORE_TYPE.RARITY]);
        debugMessage += string.Format("　ーオーバーダイブスコア　：{0}\n", puzzleScore[SCORE_TYPE.OVER_DIVE]);
        debugMessage += string.Format("　ー１ターンキルスコア　　：{0}\n", puzzleScore[SCORE_TYPE.ONE_TURN_KILL]);
        debugMessage += string.Format("　ー１８発動中スコア　　　：{0}\n", puzzleScore[SCORE_TYPE.EIGHTEEN]);
        debugMessage += string.Format("　ー属性ボーナススコア　　：{0}\n", puzzleScore[SCORE_TYPE.ELEMENT]);

        debugMessage += string.Empty;
        // The sum covers every bonus entry, including OVER_DIVE_SKILL_BONUS, which has no
        // breakdown line of its own below.
        debugMessage += string.Format("パズルスコアボーナス　　　　：{0}\n", puzzleScoreBonus.Select(d => d.Value).Sum());
        debugMessage += string.Format("　ークリアターン数ボーナス　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS]);
        debugMessage += string.Format("　ー残りＨＰボーナス　　　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS]);
        debugMessage += string.Format("　ー平均チェインボーナス　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS]);
        debugMessage += string.Format("　ー１８発動回数ボーナス　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS]);
        debugMessage += string.Format("　ーセット効果ボーナス　　　：{0}\n", puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS]);

        return debugMessage;
    }

    // パズルスコアの計算をします
    public Dictionary<SCORE_TYPE, long> CalcScore(int damage, int subDamage, EnemyManager.DamageInfo info, EnemyObject enemyObject)
    {
        var scoreDatas = new Dictionary<SCORE_TYPE, long>();

        // Hits that the calculator refuses, either in general or for the damage element, yield an
        // empty dictionary that is not queued, so they never reach the totals.
        if (!puzzleScoreCalculator.CanAggregate())
        {
            return scoreDatas;
        }

        if (!puzzleScoreCalculator.CanAggregate(info.dmg_element))
        {
            return scoreDatas;
        }

        int currentHitpoint = enemyObject.Hitpoint;
        int maxHitpoint = enemyObject.MaxHitpoint;

        long normalScore = 0;
        long overKillScore = 0;

        // The damage score is built from two parts: a normal part from subDamage and an overkill
        // part from the full damage compared with the enemy's current and maximum hit points.
        normalScore = puzzleScoreCalculator.CalcNormalScore(subDamage);
        overKillScore = puzzleScoreCalculator.CalcOverKillScore(damage, currentHitpoint, maxHitpoint);

        long damageScore = this.puzzleScoreCalculator.CalcDamageScore(normalScore, overKillScore);
        scoreDatas[SCORE_TYPE.DAMAGE] = damageScore;
        // Rarity, over-dive, eighteen and element scores are each derived from the same
        // damageScore, so a change to the damage formula shifts all four.
        scoreDatas[SCORE_TYPE.RARITY] = this.puzzleScoreCalculator.CalcRarityScore(damageScore);
        scoreDatas[SCORE_TYPE.OVER_DIVE] = this.puzzleScoreCalculator.CalcOverDiveScore(damageScore);
        scoreDatas[SCORE_TYPE.EIGHTEEN] = this.puzzleScoreCalculator.CalcEighteenScore(damageScore);
        scoreDatas[SCORE_TYPE.ELEMENT] = this.puzzleScoreCalculator.CalcElementScore(damageScore);

        // The dictionary queued here is the same object returned to the caller. ONE_TURN_KILL is
        // missing from it until CalcScoreEnd adds that key to this same instance.
        temporaryPuzzleScore.Add(scoreDatas);
        return scoreDatas;
    }

    // パズルスコアの計算終了
    public void CalcScoreEnd()
    {
        foreach (var scoreDatas in temporaryPuzzleScore)
        {
            // The one-turn-kill score is computed only at flush time, from each entry's own DAMAGE
            // value; its log entry uses the enemy turn count plus one.
            scoreDatas[SCORE_TYPE.ONE_TURN_KILL] = puzzleScoreCalculator.CalcOneTurnKillScore(scoreDatas[SCORE_TYPE.DAMAGE]);
            if(scoreDatas[SCORE_TYPE.ONE_TURN_KILL] > 0)
            {
                AddPuzzleScoreOneTurnKillLog((SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1),scoreDatas[SCORE_TYPE.ONE_TURN_KILL]);
            }

            puzzleScore[SCORE_TYPE.DAMAGE] += scoreDatas[SCORE_TYPE.DAMAGE];
            puzzleScore[SCORE_TYPE.RARITY] += scoreDatas[SCORE_TYPE.RARITY];
            puzzleScore[SCORE_TYPE.ONE_TURN_KILL] += scoreDatas[SCORE_TYPE.ONE_TURN_KILL];
            puzzleScore[SCORE_TYPE.OVER_DIVE] += scoreDatas[SCORE_TYPE.OVER_DIVE];
            puzzleScore[SCORE_TYPE.EIGHTEEN] += scoreDatas[SCORE_TYPE.EIGHTEEN];
            puzzleScore[SCORE_TYPE.ELEMENT] += scoreDatas[SCORE_TYPE.ELEMENT];

            // Bonuses are rebuilt after each entry is committed, so they always reflect the base
            // total at that point in the loop.
            CalcScoreBonus();

            // Both sums are taken before the toast is shown. For example, with a committed total
            // of 1000 and pending entries summing to 100 and 50, the toasts show 100 and then 50,
            // and their callbacks set the display to 1100 and then 1150.
            var score = scoreDatas.Select(d => d.Value).Sum();
            var totalScore = puzzleScore.Select(d => d.Value).Sum();
            puzzleScoreRoot.Toast(score, () =>
            {
                puzzleScoreRoot.SetScore(totalScore);
            });
        }

        // 値を破棄
        temporaryPuzzleScore = new List<Dictionary<SCORE_TYPE, long>>();
    }

    // パズルスコアボーナスの計算をします
    public void CalcScoreBonus()
    {
        // Zeroing every bonus first makes the += lines below act as plain assignments from the
        // fresh base total.
        foreach (SCORE_BONUS_TYPE bonusType in System.Enum.GetValues(typeof(SCORE_BONUS_TYPE)))
        {
            puzzleScoreBonus[bonusType] = 0;
        }

        var puzzleScoreTotal = puzzleScore.Select(d => d.Value).Sum();
        puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS] += puzzleScoreCalculator.CalcClearTurnBonus(puzzleScoreTotal);
        puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS] += puzzleScoreCalculator.CalcHPBonus(puzzleScoreTotal);
        puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS] += puzzleScoreCalculator.CalcChainAverageBonus(puzzleScoreTotal);
        puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS] += puzzleScoreCalculator.CalcEighteenCountBonus(puzzleScoreTotal);
        puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS] += puzzleScoreCalculator.CalcSetEffectBonus(puzzleScoreTotal);

        // Runs after the five bonuses are set, so anything it does to the score data happens after
        // they are refreshed.
        SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Invoke<ClearBonus_ScoreUp>(0);
    }

    public void EnableSlipPosition()
    {
        puzzleScoreRoot.EnableSlipPosition();
    }

    public void DisableSlipPosition()
    {
        puzzleScoreRoot.DisableSlipPosition();
    }
    // 新スコアが使用されているか
    public bool UseNewScore()
    {
        return puzzleScoreCalculator.IsStageNewCoefficient;
    }

    public bool IsScoreOn()
    {
        return puzzleScoreCalculator.IsScoreOn;
    }

    public bool IsLogMonitor()
    {
        // Returns true unconditionally, so each of the log methods below always writes to
        // scoreLog.
        return true;
    }

    /// <summary>
    /// Base values come first, followed by bonus values; callers only sum this list.
    /// </summary>
    public List<long> GetScoreList()
    {
        var scoreList = new List<long>();

        scoreList.AddRange(puzzleScore.Values.ToList());
        scoreList.AddRange(puzzleScoreBonus.Values.ToList());

        return scoreList;
    }

    /// <summary>
    /// The total includes the bonuses. For example, a base of 1150 plus bonuses of 200 returns
    /// 1350.
    /// </summary>
    public long GetTotalScore()
    {
        var scoreList = GetScoreList();
        return scoreList.Sum();
    }

    public override void OnRestoreData(PlayData data)
    {
        // Only the six base scores are restored; bonuses keep whatever values they already hold
        // until the next CalcScoreBonus.
        puzzleScore[SCORE_TYPE.DAMAGE] = data.RESUME_INFO.PUZZLE_SCORE_INFO.damageScore;
        puzzleScore[SCORE_TYPE.RARITY] = data.RESUME_INFO.PUZZLE_SCORE_INFO.rarityScore;
        puzzleScore[SCORE_TYPE.ONE_TURN_KILL] = data.RESUME_INFO.PUZZLE_SCORE_INFO.oneTurnScore;
        puzzleScore[SCORE_TYPE.OVER_DIVE] = data.RESUME_INFO.PUZZLE_SCORE_INFO.overDiveScore;
        puzzleScore[SCORE_TYPE.EIGHTEEN] = data.RESUME_INFO.PUZZLE_SCORE_INFO.eighteenScore;
        puzzleScore[SCORE_TYPE.ELEMENT] = data.RESUME_INFO.PUZZLE_SCORE_INFO.elementScore;

        // The displayed score is set to the base sum only, without bonuses, which matches what
        // CalcScoreEnd displays.
        puzzleScoreRoot.SetScore(puzzleScore.Select(d => d.Value).Sum());
        if (data.RESUME_INFO.PUZZLE_SCORE_INFO.isScoreOn)
        {
            if (data.RESUME_INFO.PUZZLE_SCORE_INFO.isStageNewCoefficient)
            {
                puzzleScoreRootTransform.localPosition = Vector3.zero;
            }
            else
            {
                scoreRootTransform.localPosition = Vector3.zero;
            }
        }

        // The saved log must be loaded before the Resume marker is appended, because
        // DeserializeScoreLog replaces scoreLog and would discard an earlier entry.
        DeserializeScoreLog(data);
        PutResumeLog();
        puzzleScoreCalculator.OnRestoreData(data.RESUME_INFO.PUZZLE_SCORE_INFO);
    }

    public override void OnWriteData(PlayData data)
    {
        // A fresh info object is created on each write, so only the fields set here and those the
        // calculator writes afterwards are saved.
        data.RESUME_INFO.PUZZLE_SCORE_INFO = new PlayData._PUZZLE_SCORE_INFO();
        data.RESUME_INFO.PUZZLE_SCORE_INFO.damageScore = puzzleScore[SCORE_TYPE.DAMAGE];
        data.RESUME_INFO.PUZZLE_SCORE_INFO.rarityScore = puzzleScore[SCORE_TYPE.RARITY];
        data.RESUME_INFO.PUZZLE_SCORE_INFO.oneTurnScore = puzzleScore[SCORE_TYPE.ONE_TURN_KILL];
        data.RESUME_INFO.PUZZLE_SCORE_INFO.overDiveScore = puzzleScore[SCORE_TYPE.OVER_DIVE];
        data.RESUME_INFO.PUZZLE_SCORE_INFO.eighteenScore = puzzleScore[SCORE_TYPE.EIGHTEEN];
        data.RESUME_INFO.PUZZLE_SCORE_INFO.elementScore = puzzleScore[SCORE_TYPE.ELEMENT];

        data.RESUME_INFO.PUZZLE_SCORE_INFO.log = this.scoreLog.JsonSerialize();
        puzzleScoreCalculator.OnWriteData(data.RESUME_INFO.PUZZLE_SCORE_INFO);
    }

    public SCAPI_GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT ToServerData()
    {
        SCAPI_GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT data = new SCAPI_GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_ROOT();

        // When the new score system is off, the result root goes back with none of its sections
        // filled.
        if (!UseNewScore())
        {
            return data;
        }

        data.za = new SCAPI_GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_DATA();
        data.za.za0 = puzzleScore.Select(d => d.Value).Sum();
        data.za.za1 = puzzleScore[SCORE_TYPE.DAMAGE];
        data.za.za2 = puzzleScore[SCORE_TYPE.RARITY];
        data.za.za3 = puzzleScore[SCORE_TYPE.OVER_DIVE];
        data.za.za4 = puzzleScore[SCORE_TYPE.ONE_TURN_KILL];
        data.za.za5 = puzzleScore[SCORE_TYPE.EIGHTEEN];
        data.za.za6 = puzzleScore[SCORE_TYPE.ELEMENT];

        data.zb = new SCAPI_GameResult.RES_STAGE_PUZZLE_SCORE_DETAIL_SCORE_BONUS_DATA();
        data.zb.zb0 = puzzleScoreBonus.Select(d => d.Value).Sum();
        data.zb.zb1 = puzzleScoreBonus[SCORE_BONUS_TYPE.CLEAR_TURN_BONUS];
        data.zb.zb2 = puzzleScoreBonus[SCORE_BONUS_TYPE.HP_BONUS];
        data.zb.zb3 = puzzleScoreBonus[SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS];
        data.zb.zb4 = puzzleScoreBonus[SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS];
        data.zb.zb5 = puzzleScoreBonus[SCORE_BONUS_TYPE.SET_EFFECT_BONUS];
        data.zb.zb6 = puzzleScoreBonus[SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS];

        return data;
    }

    // log に書き込み
    public void AddPuzzleScoreLog(
        int turn, int goddessCount, 
        ATTACK_TYPE attackType, 
        EnemyManager.DamageInfo.EFFECT_KIND effectKind, 
        int damage, int damageOver, long scoreSum,
        int targetEnemyIndex, int attackDiverIndex)
    {
        if (this.IsLogMonitor())
        {
            this.scoreLog.AddPuzzleScoreLog(turn, goddessCount, attackType, effectKind, damage, damageOver, scoreSum, targetEnemyIndex, attackDiverIndex);
        }
    }

    // log に書き込み
    public void AddPuzzleScoreOneTurnKillLog(int turn, long score)
    {
        if (this.IsLogMonitor())
        {
            this.scoreLog.AddPuzzleScoreOneTurnKillLog(turn, score);
        }
    }

    // resume 開始書き込み
    public void PutResumeLog()
    {
        if (this.IsLogMonitor())
        {
            this.scoreLog.AddLog((SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1), "Resume");
        }
    }

    // continue 開始書き込み
    public void PutContinueLog()
    {
        if (this.IsLogMonitor())
        {
            this.scoreLog.AddLog((SingletonMonoBehaviour<EnemyManager>.Instance.EnemyTotalTurn + 1), "Continue");
        }
    }

    void DeserializeScoreLog(PlayData data)
    {
        this.scoreLog = new ScoreLog();
        this.scoreLog.JsonDeserialize(data.RESUME_INFO.PUZZLE_SCORE_INFO.log);
    }

    /// <summary>
    /// Coroutine that sends the score log and stage coefficients to the server and then waits for
    /// the request to finish before invoking the optional callback.
    /// </summary>
    public IEnumerator RequestRankingScoreLog(System.Action Callback)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("session_id", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID.ToString());
        param.Add("stage_type", SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType.ToString());

        // The reported stage score is base plus bonus, the same value that GetTotalScore returns.
        var totalScore = GetScoreList().Sum();
        param.Add("stage_score", totalScore.ToString());

        #region stage_coeff
        var stageCoeff = new ScoreLog.StageCoeff();
        stageCoeff.score_element_bonus_rate = puzzleScoreCalculator.ScoreElementBonusRate.ToString();
        stageCoeff.score_rarity_rate = puzzleScoreCalculator.ScoreRarityRate.ToString();
        stageCoeff.score_over_dive_rate = puzzleScoreCalculator.ScoreOverDiveRate.ToString();
        stageCoeff.clear_turn = puzzleScoreCalculator.ClearTurn.ToString();
        stageCoeff.clear_hp = puzzleScoreCalculator.ClearHP.ToString();
        stageCoeff.max_hp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint.ToString();
        stageCoeff.chain_average = puzzleScoreCalculator.ChainAverage.ToString();
        stageCoeff.goddess_total_count = puzzleScoreCalculator.GoddessTotalCount.ToString();
        stageCoeff.score_bonus_set_effect_rate = puzzleScoreCalculator.ScoreBonusSetEffectRate.ToString();
        // Defaults to "0" and is overwritten with the parameter of the first ClearBonus_ScoreUp
        // skill found, if there is one.
        stageCoeff.score_bonus_odskill_rate = "0";

        var scoreUpSkill = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithNoProbability<ClearBonus_ScoreUp>(_ => true);
        stageCoeff.score_bonus_odskill_rate = scoreUpSkill != null ? scoreUpSkill.skill_parameter.ToString() : "0";
        #endregion
        // — 開始ログID
        string start_log_id = string.Empty;
        // Stage type 3 takes its log id and ranking-type fields from the ranking start data; types
        // 0, 1, 2 and 4 use the normal start data, and any other value leaves start_log_id empty.
        switch (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType)
        {
            case 0:
                start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
                break;
            case 1:
                start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
                break;
            case 2:
                start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
                break;
            case 3:
                start_log_id = SCAPI_GameStartRanking.Data.PLAY_LOG_ID.ToString();
                stageCoeff.ranking_type = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT.ranking_type.ToString();
                stageCoeff.ranking_type_attribution = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT.ranking_type_attribution.ToString();
                break;
            case 4:
                start_log_id = SCAPI_GameStart.Data.PLAY_LOG_ID.ToString();
                break;

        }
        param.Add("start_log_id", start_log_id);

        // The coefficient object is sent as a JSON string, so the ranking fields are present in it
        // only when stage type 3 filled them above.
        string jsonCoeff = JsonUtility.ToJson(stageCoeff);
        param.Add("stage_coeff", jsonCoeff);
        param.Add("stage_score_history", this.scoreLog.JsonSerialize());

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG, param);
        // Polls once per frame until the client is no longer busy; the response is not inspected
        // here before the callback runs.
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }

        if (null != Callback)
        {
            Callback();
        }
    }
}
