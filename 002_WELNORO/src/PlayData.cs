/*
 * Captures a battle in progress into one serializable snapshot, saves it as encrypted,
 * checksum-prefixed JSON, and later rebuilds the battle from it. The Write methods copy state out
 * of the global parameter object and the battle-scene singletons into RESUME_INFO. Suspend
 * persists that snapshot only after WriteData or WriteEventResumeData has set the ResumeData flag.
 * Resume loads the file and restores only the pre-battle setup through RestoreDataFirst;
 * RestoreData must then run once the battle managers exist, to push enemies, divers, blocks,
 * markers and enemy-attack lists back into them. IsExistData can check the checksum and the saved
 * server time and delete a bad or old file, and ClearData drops the snapshot and optionally the
 * file.
 */
using System.Collections.Generic;

/// <summary>
/// Owns one mutable snapshot, RESUME_INFO, plus the ResumeData flag. Every write and restore method
/// works on that same instance, so a field that a later write doesn't touch keeps whatever an
/// earlier write or a load left in it.
/// </summary>
public class PlayData
{
    /// <summary>
    /// Plain data class that LitJson maps to and from the save file by public field name. Renaming
    /// or retyping a field therefore changes the file format, and a file written with the old name
    /// will no longer fill the new one.
    /// </summary>
    public class _RESUME_INFO
    {
        /// <summary>
        /// Suspend forces this to 1 before every write; nothing in this class reads it back.
        /// </summary>
        public int version = 1;
        /// <summary>
        /// Compared with 3 in the write and restore methods to choose between the ranking and the
        /// normal game-start payload.
        /// </summary>
        public int SpecialStageType;
        public int StageNo;
        public int EventMasterID;
        public int EventStageID;
        public int EventClearCount;

        // rushevent params
        // ==================
        public int SpecialRankingType;
        /// <summary>
        /// Stored as a plain int; WriteData and WriteEventResumeData cast from the global value,
        /// and RestoreDataFirst casts it back to RankingType.
        /// </summary>
        public int SpecialRankingAttribution;
        public bool EventStageIPFlag;
        public string EventStageName;
        /// <summary>
        /// Taken by reference from the global divers list and handed back the same way on restore,
        /// so the snapshot and the global object share one list until the file is reloaded.
        /// </summary>
        public List<int> Divers;
        public int FriendIndex;
        /// <summary>
        /// Random seed captured by WriteDataFirst at battle setup. RestoreDataFirst reseeds with
        /// this one, while RandomSeed holds the seed from the latest WriteData or
        /// WriteEventResumeData and is applied later by RestoreData.
        /// </summary>
        public int RandomSeedFirst;
        // ==================

        public int RandomSeed;
        public int blockUID;

        /// <summary>
        /// Server time stamped by Suspend just before writing. IsExistData(true) measures its age
        /// and deletes the file once seven or more whole days have passed.
        /// </summary>
        public long playTime = 1L;

        /// <summary>
        /// Diver-side hit points; RestoreData writes this value into both Hitpoint and
        /// DispHitpoint, so the displayed value starts equal to the real one.
        /// </summary>
        public int Hitpoint;        
        public bool GameContinueEnable = true; // コンティニューが可能か.

        // 追加ドロップ情報
        public int ExtraDropInfo;
        //!< @brief オプション画面で選択されてたバックミュージック
        public int playBgmID_Now;
        public int playBgmID_Prev;
        public int playBgmID_Req;

        public int enemyUID;
        public int EnemyWaveCount;
        public int EnemyWaveCountMax;
        public int EnemyWaveCountMaxDisp;
        public int EnemyWaveCountLocal;
        public int EnemyTotalTurn;
        public List<int> EnemyDropFlag;
        /// <summary>
        /// Saved from the manager's EnemyDropIndexWaveStart but restored into EnemyDropIndex, a
        /// different member. After a resume, the drop index therefore equals the wave-start value
        /// held at save time, not the drop index at save time.
        /// </summary>
        public int EnemyDropIndexWaveStart;

        // treasure data
        public List<int> dropBoxs;
        public int dropBoxIndex;
        // Save Get Box List
        public List<string> dropBoxGetNameList;
        /// <summary>
        /// Written only while the divers have the SealGoddess condition, so otherwise it keeps its
        /// previous value in this reused object. RestoreData always copies it to the seal-goddess
        /// attack, whatever the condition was.
        /// </summary>
        public int SealTurn;

        /// <summary>
        /// Stored by reference from the global stageInfo and restored by RestoreEventResumeData,
        /// RestoreDataFirst and RestoreData alike.
        /// </summary>
        public MapData.AreaStageInfo StageInfo;
        /// <summary>
        /// Each write fills only one of GameStart and GameStartRanking, chosen by SpecialStageType;
        /// the other keeps any earlier value.
        /// </summary>
        public SCAPI_GameStart.GameStart GameStart;
        public SCAPI_GameStartRanking.GameStartRanking GameStartRanking;

        // ブロック.
        public List<PlayData._BLOCK_INFO> BLOCK_INFO;
        // 敵.
        public List<PlayData._ENEMY_INFO> ENEMY_INFO;
        // ダイバー.
        public List<PlayData._DIVER_INFO> DIVER_INFO;

        //敵攻撃 爆弾
        public List<EnemyAttackBlockBomb.bombInfo> EA_BOMB_INFO;

        //敵攻撃 大型爆弾
        public List<EnemyAttackBlockBomb.bombInfo> EA_BBOMB_INFO;

        //敵攻撃 ファイアーボンブ
        public List<EnemyAttackWitchBreathe.WitchBreatheItemObject> EA_FBOMB_INFO;

        // 敵攻撃 チャーム
        public List<EnemyAttackDiverStatusChange.BadStatusInfo> EA_CHARM_INFO;

        // 敵攻撃 ヒプノシス
        public List<EnemyAttackDiverStatusChange.BadStatusInfo> EA_HYPNOSIS_INFO;

        // 敵攻撃 ヘビー
        public List<EnemyAttackHeavy.HeavyObject> EA_HEAVY_INFO;

        // 敵攻撃 ウイーク
        public List<EnemyAttackWeak.weakInfo> EA_WEAK_INFO;

        // 敵攻撃 ボイド
        public List<EnemyAttackVoid.voidInfo> EA_VOID_INFO;

        /// <summary>
        /// Each EA_ list holds one enemy attack's pending entries. WriteData rebuilds every list on
        /// each call, and RestoreData hands any non-null list straight back as that attack's
        /// working list.
        /// </summary>
        public List<EnemyAttackPoison.poisonInfo> EA_POISON_INFO;

        public List<EnemyAttackMovingBomb.BombInfo> EA_MBOMB_INFO;

        public List<EnemyAttackMeteo.MeteoItemObject> EA_METEO_INFO;

        // 敵攻撃 カウンター
        public List<EnemyAttackCounterAttack.CounterAttackInfo> EA_COUNTER_ATTACK_INFO;

        /// <summary>
        /// No code in this class fills or reads SG_CANNON_INFO or SG_BLACKHOLE_INFO. The stage
        /// gimmick manager receives the whole PlayData on both write and restore.
        /// </summary>
        public List<Cannons.Cannon> SG_CANNON_INFO;

        public List<BlackHole.BlackHoleInfo> SG_BLACKHOLE_INFO;

        /// <summary>
        /// Built from the play score's ScoreInfo during WriteData. On restore, a null clone skips
        /// both score Restore calls, leaving the play score as it was.
        /// </summary>
        public _SCORE_INFO_CLONE SCORE_INFO_CLONE;

        public string ScoreLog;

        // 女神.
        public _GODDESS_INFO GODDESS_INFO;

        // パズル.
        public _PUZZLE_INFO PUZZLE_INFO;

        // buster puzzle info
        public _PUZZLE_SCORE_INFO PUZZLE_SCORE_INFO;

        // マーカー.
        public List<PlayData._BLOCK_MARK> BLOCK_MARK;

        //! チケット取得上限数(現在)
        public int skill_charge_ticket_limit_count = 0;
        //! チケット取得上限数(全体)
        public int skill_all_charge_ticket_limit_count = 0;
    }
    /// <summary>
    /// Created eagerly, but ClearData sets it to null and Resume replaces it with the deserialized
    /// object. For that reason each write method recreates it when it is null.
    /// </summary>
    public _RESUME_INFO RESUME_INFO = new _RESUME_INFO();

    /// <summary>
    /// Gate for Suspend. WriteEventResumeData and WriteData set it true; WriteDataFirst and
    /// ClearData set it false. Resume leaves it untouched, so a loaded snapshot is not re-suspended
    /// until one of the write methods runs again.
    /// </summary>
    bool ResumeData;

    /// <summary>
    /// Serializable mirror of a BlockMarker.Mark. WriteData and RestoreData copy the same seven
    /// fields in each direction.
    /// </summary>
    public class _BLOCK_MARK
    {
        public int x;
        public int y;
        public int uid;
        public int guid;
        public int removeCount;
        public bool direct;         // ブロックタイプ＆カウンターだけな奴の場合、方向フラグより優先(0:maker,1:direct)
        public bool mark;           // ブロックタイプのみ場合はない状態で示されてしまうので常にON状態で表示してしまうフラグを追加する。

        public _BLOCK_MARK() { }
    }

    /// <summary>
    /// State of one field cell. WriteData stores 63 of these, one for each cell of the 7-column by
    /// 9-row grid, in row-major order.
    /// </summary>
    public class _BLOCK_INFO
    {
        public ELEMENT element;
        public BlockObject.BLOCK_STATUS stat;
        public int dir;
        public int uid;
        public int enemy_guid;
        public int enemy_power;
        public ELEMENT enemy_element;
        public int hit_count;
        public int hit_turn;

        /// <summary>
        /// RestoreData treats a value above zero as the power-up flag when it rebuilds a block's
        /// object.
        /// </summary>
        public int specialPow;

        public _BLOCK_INFO() { }
    }

    /// <summary>
    /// Stored in enemy_list order. RestoreData pairs each entry with the freshly spawned list by
    /// index, so the order must match.
    /// </summary>
    public class _ENEMY_INFO
    {
        public int GUID;
        public int MaxHitpoint;
        public int Hitpoint; // HPがそのまま温存されるか.
        /// <summary>
        /// ELEMENT cast to int on write and turned back through ElementUtil.element on restore.
        /// </summary>
        public int Element;
        /// <summary>
        /// A value of zero or less makes RestoreData keep the image the enemy got from SetEnemy
        /// rather than reloading one.
        /// </summary>
        public int ImageID;

        public int blockMarkerGUID;

        /// <summary>
        /// Passed to the enemy's SkipActionInfo on restore.
        /// </summary>
        public int ActionCount; // ターン数のhit減算カウンタ付きスキル.

        public int ScorePoint;

        // 毒.
        public int poisonTurnLeft;
        /// <summary>
        /// The three poison fields are copied only when poisonTurnLeft is above zero, so an
        /// unpoisoned enemy is saved with all three at zero and gets no poison effect on restore.
        /// </summary>
        public int poisonDmg;
        public int poisonRate;

        public _ENEMY_INFO() { }
    }

    /// <summary>
    /// One entry per diver slot, in diver_manager index order; RestoreData pairs them by the same
    /// index.
    /// </summary>
    public class _DIVER_INFO
    {
        public int SkillGauge;
        /// <summary>
        /// Null when the diver has no skill, in which case SkillGauge is stored as 0.
        /// </summary>
        public Skill.INFO SkillInfo;
        //! ターン経過後にスキル使用したか
        public bool currentTurnInSkillUsed = false;

        // 攻撃バフ.
        public int buffAtkDmg;
        /// <summary>
        /// Defaults to 100 for an entry that is created but never filled; WriteData always
        /// overwrites it with the diver's value.
        /// </summary>
        public int buffAtkRate = 100;
        /// <summary>
        /// A value above zero makes RestoreData show the buff message again for the remaining
        /// turns.
        /// </summary>
        public int buffTurnLeft;

        public _DIVER_INFO() { }
    }

    /// <summary>
    /// No code in this class assigns GODDESS_INFO. The goddess manager receives the whole PlayData
    /// in OnWriteData and OnRestoreData.
    /// </summary>
    public class _GODDESS_INFO
    {
        public bool skillStarted;
        public bool skillOneShot;
        public List<int> targetIndex;

        /// <summary>
        /// Fixed two-element array created with every instance, so a newly built object always has
        /// both slots at 0.
        /// </summary>
        public int[] skillIndex = new int[2];

        public int goddessCount;
        public bool goddessExist;
        public bool goddessStart;
        public bool skipEnemyAttackReq;
        public bool addAttackReq;

        public List<BlockObject.BLOCK_STATUS> bottomBlockStatus;

        //re:ゼロ
        public int continueCount;//連続何回プレイしたか？　確認用
        public int totalCount;//総回数
    }
    /// <summary>
    /// WriteData replaces PUZZLE_INFO with a new, empty instance just before calling the gem
    /// manager's OnWriteData.
    /// </summary>
    public class _PUZZLE_INFO
    {
        public int colorDropUpSurplusTurn;  // 残りターン.
        public int colorDropUpSurplusMaxTurn; // 最大ターン.
        public List<double> colorDropUpRateData;    // 生成?.
        public List<ELEMENT> colorDropUpResultElementList; // 結果リスト.
        public List<ELEMENT> colorDropUpTargetElementList; // ターゲットリスト.
    }

    /// <summary>
    /// Nothing in this class assigns PUZZLE_SCORE_INFO. The puzzle score manager receives this
    /// PlayData in OnWriteData and OnRestoreData.
    /// </summary>
    public class _PUZZLE_SCORE_INFO
    {
        public long damageScore;
        public long rarityScore;
        public long oneTurnScore;
        public long overDiveScore;
        public long eighteenScore;
        public long elementScore;
        public float score_over_kill_pow;	    // キルパワーオーバーダメージキルボーナス.
        public float score_over_kill_max;	    // キルパワーオーバーダメージキルボーナス上限.
        public float score_1turn_kill_bonus_rate;	// 1ターンキルボーナス.
        public List<float> score_18_bonus_rate_list; // 18！！盛り上がりボーナス.
        public float score_element_bonus_rate;	// 属性ボーナス.
        public float score_rarity_rate;           // レアリティボーナス.
        public float score_over_dive_rate;        // ダイバー超えタイムスコアレートボーナス(%)
        public int score_bonus_clear_turn;    // ターンボーナス.
        public float score_bonus_clear_turn_rate; // ターンボーナス.
        public float score_bonus_hp_max_rate;     // 残りHPボーナス.
        public float score_bonus_hp_rate;         // 残りHPボーナス.
        public float score_bonus_chain_average_rate;      // 平均チェインパワーボーナス.
        public float score_bonus_chain_average_pow;       // 平均チェインパワーボーナス.
        public float score_bonus_18_pow;                  // 18！！盛り上がりボーナス.
        public float score_bonus_18_rate;                 // 1ターンキル18！！盛り上がりボーナス.
        public float score_bonus_set_effect_rate;         // セットエフェクトスコアレートボーナス(形、色、スライド、スキルボーナス)(%)
        public bool isStageNewCoefficient;
        public bool isScoreOn;
        /// <summary>
        /// Starts as an empty string rather than null, so appending to it needs no null check.
        /// </summary>
        public string log = "";             // スコア計算用のログ.

    }

    // コンストラクタ.
    public PlayData()
    {
    }

    /// <summary>
    /// Resolved on each access through ApplicationPath.PersistentPathPreferInternal from the fixed
    /// name "/PlayData.dat". Every file operation here uses this one path, so there is exactly one
    /// resume slot, and each save overwrites the previous one.
    /// </summary>
    string PlayDataPath
    {
        get
        {
            string fileName = "/PlayData.dat";
            return ApplicationPath.PersistentPathPreferInternal(fileName);
        }
    }


    /// <summary>
    /// Captures only the event and stage setup, the game-start payload and the current random seed,
    /// with no field state. It reads only the global parameter object and the static game-start
    /// data, so it doesn't need the battle managers. Setting ResumeData at the end allows Suspend
    /// to write.
    /// </summary>
    public void WriteEventResumeData()
    {
        var global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        // ClearData leaves RESUME_INFO null, so each write method recreates it before filling it.
        if (RESUME_INFO == null)
        {
            RESUME_INFO = new _RESUME_INFO();
        }

        RESUME_INFO.SpecialStageType = global.SpecialStageType;
        RESUME_INFO.EventMasterID = global.EventMasterID;

        RESUME_INFO.EventStageID = global.EventStageID;
        RESUME_INFO.EventClearCount = global.EventClearCount;

        RESUME_INFO.SpecialRankingType = (int)global.SpecialRankingType;
        RESUME_INFO.SpecialRankingAttribution = global.SpecialRankingAttribution;
        RESUME_INFO.EventStageIPFlag = global.EventStageIPFlag;

        RESUME_INFO.EventStageName = global.EventStageName;
        RESUME_INFO.StageNo = global.stageNo;
        RESUME_INFO.EventStageID = global.EventStageID;
        RESUME_INFO.EventMasterID = global.EventMasterID;
        RESUME_INFO.StageInfo = global.stageInfo;
        RESUME_INFO.FriendIndex = global.friendIndex;

        // Shares the global list rather than copying it, so later changes to the global divers
        // list also show up in the snapshot until it is serialized.
        RESUME_INFO.Divers = global.divers;

        RESUME_INFO.GameContinueEnable = global.GameContinueEnable;

        // SpecialStageType 3 stores the ranking payload; any other value stores the normal one.
        // The same test picks the target on restore.
        if (3 != global.SpecialStageType)
        {
            RESUME_INFO.GameStart = SCAPI_GameStart.Data;
        }
        else
        {
            RESUME_INFO.GameStartRanking = SCAPI_GameStartRanking.Data;
        }

        // Current value of UnityEngine.Random.seed. RestoreEventResumeData and RestoreData write
        // it back there.
        RESUME_INFO.RandomSeed = UnityEngine.Random.seed;

        // Set last, so an exception thrown earlier in this method leaves the flag at its previous
        // value.
        ResumeData = true;
    }

    /// <summary>
    /// Records the seed and the drop-box list as they stand at battle setup, then clears
    /// ResumeData. A Suspend right after this call writes nothing until WriteData or
    /// WriteEventResumeData runs.
    /// </summary>
    public void WriteDataFirst()
    {
        if (RESUME_INFO == null)
        {
            RESUME_INFO = new _RESUME_INFO();
        }

        RESUME_INFO.RandomSeedFirst = UnityEngine.Random.seed;
        // Stores the global dropBoxs list by reference.
        RESUME_INFO.dropBoxs = SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs;

        ResumeData = false;
    }

    /// <summary>
    /// Full snapshot. It takes the same setup fields as WriteEventResumeData, then counters, score,
    /// enemies, divers, treasure names, every pending enemy-attack list, the block grid and the
    /// markers. Every singleton it reads must already exist, so it can only run during a battle.
    /// Each list is newly built, so a repeated call replaces the previous lists instead of adding
    /// to them.
    /// </summary>
    public void WriteData()
    {

        // Each manager is fetched once here and reused for the whole snapshot.
        var enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        var enemy_atk_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
        var diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        var field = SingletonMonoBehaviour<GameSystem>.Instance.field;

        if (RESUME_INFO == null)
        {
            RESUME_INFO = new _RESUME_INFO();
        }

        var global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        RESUME_INFO.SpecialStageType = global.SpecialStageType;
        RESUME_INFO.EventMasterID = global.EventMasterID;

        RESUME_INFO.EventStageID = global.EventStageID;
        RESUME_INFO.EventClearCount = global.EventClearCount;

        RESUME_INFO.SpecialRankingType = (int)global.SpecialRankingType;
        RESUME_INFO.SpecialRankingAttribution = global.SpecialRankingAttribution;
        RESUME_INFO.EventStageIPFlag = global.EventStageIPFlag;

        RESUME_INFO.EventStageName = global.EventStageName;
        RESUME_INFO.StageNo = global.stageNo;
        RESUME_INFO.EventStageID = global.EventStageID;
        RESUME_INFO.EventMasterID = global.EventMasterID;
        RESUME_INFO.StageInfo = global.stageInfo;
        RESUME_INFO.FriendIndex = global.friendIndex;

        RESUME_INFO.Divers = global.divers;

        RESUME_INFO.GameContinueEnable = global.GameContinueEnable;

        if (3 != global.SpecialStageType)
        {
            RESUME_INFO.GameStart = SCAPI_GameStart.Data;
        }
        else
        {
            RESUME_INFO.GameStartRanking = SCAPI_GameStartRanking.Data;
        }

        RESUME_INFO.RandomSeed = UnityEngine.Random.seed;
        RESUME_INFO.blockUID = SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID;
        RESUME_INFO.dropBoxIndex = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxIndex;

        RESUME_INFO.playBgmID_Now = field.playBgmID_Now;
        RESUME_INFO.playBgmID_Prev = field.playBgmID_Prev;
        RESUME_INFO.playBgmID_Req = field.playBgmID_Req;

        RESUME_INFO.Hitpoint = diver_manager.Hitpoint;

        RESUME_INFO.ExtraDropInfo = global.ExtraDropInfo;

        // 敵系.
        RESUME_INFO.enemyUID = enemy_manager.getGUID();
        RESUME_INFO.EnemyWaveCount = enemy_manager.EnemyWaveCount;
        RESUME_INFO.EnemyWaveCountMax = enemy_manager.EnemyWaveCountMax;
        RESUME_INFO.EnemyWaveCountMaxDisp = enemy_manager.EnemyWaveCountMaxDisp;
        RESUME_INFO.EnemyWaveCountLocal = enemy_manager.EnemyWaveCountLocal;
        RESUME_INFO.EnemyTotalTurn = enemy_manager.EnemyTotalTurn;
        RESUME_INFO.EnemyDropFlag = enemy_manager.EnemyDropFlag;
        RESUME_INFO.EnemyDropIndexWaveStart = enemy_manager.EnemyDropIndexWaveStart;

        // SerializeScoreLog runs on the play score before its ScoreInfo is handed to the
        // _SCORE_INFO_CLONE constructor.
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.SerializeScoreLog();
        RESUME_INFO.SCORE_INFO_CLONE = new _SCORE_INFO_CLONE( SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo );

        // Hands this whole object to the puzzle score manager; what it stores is decided by that
        // manager's own code.
        SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.OnWriteData(this);

        RESUME_INFO.ENEMY_INFO = new System.Collections.Generic.List<_ENEMY_INFO>();
        // One entry per enemy in list order, with no filter, so enemies already at zero hit points
        // are saved too. RestoreData kills those again after respawning.
        foreach (EnemyObject enemy in enemy_manager.enemy_list)
        {
            PlayData._ENEMY_INFO i = new PlayData._ENEMY_INFO();
            i.GUID = enemy.GUID;
            i.MaxHitpoint = enemy.MaxHitpoint;
            i.Hitpoint = enemy.Hitpoint;
            i.Element = (int)enemy.Element;
            i.ImageID = enemy.ImageID;
            i.blockMarkerGUID = enemy.blockMarkerGUID;
            i.ActionCount = enemy.ActionCount;
            i.ScorePoint = enemy.ScorePoint;            

            // An enemy with no turns of poison left leaves the three poison fields at their
            // default of 0.
            if (0 < enemy.poisonTurnLeft)
            {
                i.poisonTurnLeft = enemy.poisonTurnLeft;
                i.poisonRate = enemy.poisonRate;
                i.poisonDmg = enemy.poisonDmg;
            }

            RESUME_INFO.ENEMY_INFO.Add(i);
        }

        RESUME_INFO.DIVER_INFO = new System.Collections.Generic.List<_DIVER_INFO>();
        // Walks diver slots 0 to GetDiverNum() - 1. A diver without a skill still gets an entry,
        // so the indices stay aligned with the slots.
        for (int i = 0; i < diver_manager.GetDiverNum(); ++i)
        {
            DiverObject diver = diver_manager.Diver(i);
            PlayData._DIVER_INFO DIVER_INFO_NOW = new PlayData._DIVER_INFO();            

            //SP回復.
            if(null != diver.skill)
            {
                DIVER_INFO_NOW.SkillGauge = diver.skill.SkillGauge;
                // The skill's Resume() supplies the info to save; on restore the same info goes
                // back through the skill's Suspend().
                DIVER_INFO_NOW.SkillInfo = diver.skill.Resume();
            }
            else
            {
                DIVER_INFO_NOW.SkillGauge = 0;
                DIVER_INFO_NOW.SkillInfo = null;
            }

            DIVER_INFO_NOW.buffAtkDmg = diver.buffAtkDmg;
            DIVER_INFO_NOW.buffAtkRate = diver.buffAtkRate;
            DIVER_INFO_NOW.buffTurnLeft = diver.buffTurnLeft;

            DIVER_INFO_NOW.currentTurnInSkillUsed = diver.currentTurnInSkillUsed;
            
            RESUME_INFO.DIVER_INFO.Add(DIVER_INFO_NOW);


        }

        // トレジャー.
        RESUME_INFO.dropBoxGetNameList = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList;

        {
            // Each block below casts the eatkLists entry at its ATTACK_TYPE index to the concrete
            // attack class, which throws InvalidCastException if a different class sits at that
            // index. Entries are added as new objects built by each info type's constructor that
            // takes an existing entry, so the snapshot does not hold the live instances.
            EnemyAttackBlockBomb eaTemp = (EnemyAttackBlockBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.BOMB];
            RESUME_INFO.EA_BOMB_INFO = new System.Collections.Generic.List<EnemyAttackBlockBomb.bombInfo>();
            foreach (EnemyAttackBlockBomb.bombInfo item in eaTemp.bombList)
            {
                RESUME_INFO.EA_BOMB_INFO.Add(new EnemyAttackBlockBomb.bombInfo(item));
            }
        }

        {
            // The big-bomb attack keeps entries of the same bombInfo type as the regular bomb, so
            // EA_BOMB_INFO and EA_BBOMB_INFO share one element type.
            EnemyAttackBlockBigBomb eaTemp = (EnemyAttackBlockBigBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.BIGBOMB];
            RESUME_INFO.EA_BBOMB_INFO = new System.Collections.Generic.List<EnemyAttackBlockBomb.bombInfo>();
            foreach (EnemyAttackBlockBomb.bombInfo item in eaTemp.bombList)
            {
                RESUME_INFO.EA_BBOMB_INFO.Add(new EnemyAttackBlockBomb.bombInfo(item));
            }
        }

        {
            EnemyAttackWitchBreathe eaTemp = (EnemyAttackWitchBreathe)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.WITCHBREATHE];
            RESUME_INFO.EA_FBOMB_INFO = new System.Collections.Generic.List<EnemyAttackWitchBreathe.WitchBreatheItemObject>();
            foreach (EnemyAttackWitchBreathe.WitchBreatheItemObject item in eaTemp.wbList)
            {
                RESUME_INFO.EA_FBOMB_INFO.Add(new EnemyAttackWitchBreathe.WitchBreatheItemObject(item));
            }
        }

        {
            EnemyAttackCharm eaTemp = (EnemyAttackCharm)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.CHARM];
            RESUME_INFO.EA_CHARM_INFO = new System.Collections.Generic.List<EnemyAttackDiverStatusChange.BadStatusInfo>();
            foreach (EnemyAttackDiverStatusChange.BadStatusInfo item in eaTemp.badStatusList)
            {
                RESUME_INFO.EA_CHARM_INFO.Add(new EnemyAttackDiverStatusChange.BadStatusInfo(item));
            }
        }

        {
            EnemyAttackHypnosis eaTemp = (EnemyAttackHypnosis)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.HYPNOSIS];
            RESUME_INFO.EA_HYPNOSIS_INFO = new System.Collections.Generic.List<EnemyAttackDiverStatusChange.BadStatusInfo>();
            foreach (EnemyAttackDiverStatusChange.BadStatusInfo item in eaTemp.badStatusList)
            {
                RESUME_INFO.EA_HYPNOSIS_INFO.Add(new EnemyAttackDiverStatusChange.BadStatusInfo(item));
            }
        }

        {
            EnemyAttackHeavy eaTemp = (EnemyAttackHeavy)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.HEAVY];
            RESUME_INFO.EA_HEAVY_INFO = new System.Collections.Generic.List<EnemyAttackHeavy.HeavyObject>();
            foreach (EnemyAttackHeavy.HeavyObject item in eaTemp.heavyList)
            {
                RESUME_INFO.EA_HEAVY_INFO.Add(new EnemyAttackHeavy.HeavyObject(item));
            }
        }

        {
            EnemyAttackWeak eaTemp = (EnemyAttackWeak)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.WEAK];
            RESUME_INFO.EA_WEAK_INFO = new System.Collections.Generic.List<EnemyAttackWeak.weakInfo>();
            foreach (EnemyAttackWeak.weakInfo item in eaTemp.weakList)
            {
                RESUME_INFO.EA_WEAK_INFO.Add(new EnemyAttackWeak.weakInfo(item));
            }
        }

        {
            EnemyAttackVoid eaTemp = (EnemyAttackVoid)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.VOID];
            RESUME_INFO.EA_VOID_INFO = new System.Collections.Generic.List<EnemyAttackVoid.voidInfo>();
            foreach (EnemyAttackVoid.voidInfo item in eaTemp.voidList)
            {
                RESUME_INFO.EA_VOID_INFO.Add(new EnemyAttackVoid.voidInfo(item));
            }
        }

        {
            EnemyAttackPoison eaTemp = (EnemyAttackPoison)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.POISON];
            RESUME_INFO.EA_POISON_INFO = new System.Collections.Generic.List< EnemyAttackPoison.poisonInfo>();
            foreach (EnemyAttackPoison.poisonInfo item in eaTemp.poisonList)
            {
                RESUME_INFO.EA_POISON_INFO.Add(new EnemyAttackPoison.poisonInfo(item));
            }
        }

        {
            EnemyAttackMovingBomb eaTemp = (EnemyAttackMovingBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.MOVING_BOMB];
            RESUME_INFO.EA_MBOMB_INFO = new System.Collections.Generic.List<EnemyAttackMovingBomb.BombInfo>();
            foreach (EnemyAttackMovingBomb.BombInfo item in eaTemp.bombList)
            {
                RESUME_INFO.EA_MBOMB_INFO.Add(new EnemyAttackMovingBomb.BombInfo(item));
            }
        }

        {
            EnemyAttackMeteo eaTemp = (EnemyAttackMeteo)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.METEO];
            RESUME_INFO.EA_METEO_INFO = new System.Collections.Generic.List<EnemyAttackMeteo.MeteoItemObject>();
            foreach (EnemyAttackMeteo.MeteoItemObject item in eaTemp.meteoList)
            {
                RESUME_INFO.EA_METEO_INFO.Add(new EnemyAttackMeteo.MeteoItemObject(item));
            }
        }

        {
            EnemyAttackCounterAttack eaTemp = (EnemyAttackCounterAttack)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.COUNTER_ATTACK];
            RESUME_INFO.EA_COUNTER_ATTACK_INFO = new System.Collections.Generic.List<EnemyAttackCounterAttack.CounterAttackInfo>();
            foreach(EnemyAttackCounterAttack.CounterAttackInfo item in eaTemp.counterList)
            {
                RESUME_INFO.EA_COUNTER_ATTACK_INFO.Add(new EnemyAttackCounterAttack.CounterAttackInfo(item));
            }
        }

        // Hands this object to the stage gimmick manager, after the enemy-attack lists and before
        // the seal-goddess turn and the goddess data.
        SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnWriteData(this);

        // SealTurn is refreshed only while this condition holds; otherwise the value from an
        // earlier write or load stays in the snapshot.
        if (diver_manager.IsCondition(DiverManager.PlayerCondition.SealGoddess))
        {
            EnemyAttackSealGoddess eaTemp = (EnemyAttackSealGoddess)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.SEAL_GODDESS];
            RESUME_INFO.SealTurn = eaTemp.SealTurn;
        }

        // 女神.
        SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnWriteData(this);

        // パズル.
        RESUME_INFO.PUZZLE_INFO = new PlayData._PUZZLE_INFO();
        // PUZZLE_INFO was replaced by an empty object just above, so the gem manager always starts
        // from a blank one.
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnWriteData(this);

        // ブロック.
        RESUME_INFO.BLOCK_INFO = new System.Collections.Generic.List<_BLOCK_INFO>();
        // Row-major walk over 9 rows and 7 columns, while fieldBlocks is indexed [col, row]. Each
        // block lands at index col + row * 7; for example, col 3 and row 2 give 3 + 14 = 17, and
        // the list ends with 63 entries.
        for (int row = 0; row < 9; ++row)
        {
            for (int col = 0; col < 7; ++col)
            {
                BlockObject block = field.GemManager.fieldBlocks[col, row];
                PlayData._BLOCK_INFO i = new PlayData._BLOCK_INFO();
                i.element = block.element;
                i.stat = block.stat;
                i.dir = block.dir;
                i.uid = block.uid;
                i.hit_count = block.hit_count;
                i.hit_turn = block.hit_turn;
                i.enemy_guid = block.enemy_guid;
                i.enemy_power = block.enemy_power;
                i.enemy_element = block.enemy_element;
                i.specialPow = block.specialPow;
                RESUME_INFO.BLOCK_INFO.Add(i);

            }
        }

        // ブロック.
        RESUME_INFO.BLOCK_MARK = new System.Collections.Generic.List<_BLOCK_MARK>();
        // Copies every live marker, so restore can rebuild the markers without the blocks having
        // to carry them.
        foreach (BlockMarker.Mark mark in enemy_manager.blockMarker.markerList)
        {
            PlayData._BLOCK_MARK i = new PlayData._BLOCK_MARK();
            i.x = mark.x;
            i.y = mark.y;
            i.uid = mark.uid;
            i.guid = mark.guid;
            i.removeCount = mark.removeCount;
            i.direct = mark.direct;
            i.mark = mark.mark;
            RESUME_INFO.BLOCK_MARK.Add(i);
        }

        // チケット
        RESUME_INFO.skill_charge_ticket_limit_count = SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count;
        // Both ticket limits are copied from GameSystem together and written back together at the
        // end of RestoreData.
        RESUME_INFO.skill_all_charge_ticket_limit_count = SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count;

        // Set only after every step has succeeded. If any manager call above throws, Suspend keeps
        // the state the flag had before this call.
        ResumeData = true;
    }

    /// <summary>
    /// Puts back only the stage type, stage info, game-start payload and random seed. It does not
    /// touch event IDs, divers or any field state.
    /// </summary>
    public void RestoreEventResumeData()
    {
        var global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        global.SpecialStageType = RESUME_INFO.SpecialStageType;
        global.stageInfo = RESUME_INFO.StageInfo;

        // The stage type assigned just above decides which static payload is restored, so the two
        // assignments must stay in this order.
        if (3 != global.SpecialStageType)
        {
            SCAPI_GameStart.Data = RESUME_INFO.GameStart;
        }
        else
        {
            SCAPI_GameStartRanking.Data = RESUME_INFO.GameStartRanking;
        }
        UnityEngine.Random.seed = RESUME_INFO.RandomSeed;

    }

    /// <summary>
    /// Called only from Resume, right after deserialization, to restore the setup that is needed
    /// before a battle scene is built. It reseeds with RandomSeedFirst, the setup-time seed;
    /// RestoreData later reseeds with RandomSeed.
    /// </summary>
    void RestoreDataFirst()
    {
        var global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        global.SpecialStageType = RESUME_INFO.SpecialStageType;

        global.EventMasterID = RESUME_INFO.EventMasterID;
        global.EventStageID = RESUME_INFO.EventStageID;
        global.EventClearCount = RESUME_INFO.EventClearCount;

        global.SpecialRankingType = (RankingType)RESUME_INFO.SpecialRankingType;
        global.SpecialRankingAttribution = RESUME_INFO.SpecialRankingAttribution;
        global.EventStageIPFlag = RESUME_INFO.EventStageIPFlag;

        global.EventStageName = RESUME_INFO.EventStageName;
        global.stageInfo = RESUME_INFO.StageInfo;

        global.friendIndex = RESUME_INFO.FriendIndex;

        global.divers = RESUME_INFO.Divers;

        // ドロップの上書き
        if (null != RESUME_INFO.dropBoxs)
        {
            // A file without a drop-box list leaves the global list as it is rather than setting
            // it to null.
            global.dropBoxs = RESUME_INFO.dropBoxs;
        }

        UnityEngine.Random.seed = RESUME_INFO.RandomSeedFirst;

        global.ExtraDropInfo = RESUME_INFO.ExtraDropInfo;

        if (3 != global.SpecialStageType)
        {
            SCAPI_GameStart.Data = RESUME_INFO.GameStart;
        }
        else
        {
            SCAPI_GameStartRanking.Data = RESUME_INFO.GameStartRanking;
        }
    }

    /// <summary>
    /// Expects RESUME_INFO to come from a full WriteData. BLOCK_INFO must hold 63 entries, and
    /// dropBoxGetNameList and BLOCK_MARK must be non-null, since they are read without checks; the
    /// enemy-attack lists are checked one by one. Enemies are respawned before their values are
    /// applied, block fields are set before locks and markers are rebuilt, and the attack manager's
    /// Restore runs only after all attack lists are in place.
    /// </summary>
    public void RestoreData()
    {

        var enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
        var enemy_atk_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
        var diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        var field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        var global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        // Restores fewer globals than RestoreDataFirst. For example, ranking fields, drop boxes
        // and ExtraDropInfo are left as RestoreDataFirst set them.
        global.SpecialStageType = RESUME_INFO.SpecialStageType;
        global.EventStageName = RESUME_INFO.EventStageName;
        global.stageNo = RESUME_INFO.StageNo;

        global.EventStageID = RESUME_INFO.EventStageID;
        global.EventMasterID = RESUME_INFO.EventMasterID;
        global.stageInfo = RESUME_INFO.StageInfo;
        global.friendIndex = RESUME_INFO.FriendIndex;

        global.divers = RESUME_INFO.Divers;

        global.GameContinueEnable = RESUME_INFO.GameContinueEnable;

        // Overrides the setup seed applied by RestoreDataFirst with the seed taken at the last
        // full write.
        UnityEngine.Random.seed = RESUME_INFO.RandomSeed;
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID = RESUME_INFO.blockUID;
        SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxIndex = RESUME_INFO.dropBoxIndex;

        field.playBgmID_Now = RESUME_INFO.playBgmID_Now;
        field.playBgmID_Prev = RESUME_INFO.playBgmID_Prev;
        field.playBgmID_Req = RESUME_INFO.playBgmID_Req;

        // Sets the real and the displayed hit points to the same saved value in one chained
        // assignment.
        diver_manager.Hitpoint = diver_manager.DispHitpoint = RESUME_INFO.Hitpoint;

        if( null != RESUME_INFO.SCORE_INFO_CLONE )
        {
            //!< 旧バージョンからの移行を行う
            RESUME_INFO.SCORE_INFO_CLONE.Restore();

            //!< 移行後のデータにRestoreする
            SingletonMonoBehaviour<GameSystem>.Instance.playScore.Restore();
        }

        // Restores the enemy GUID counter before SetEnemy, so the counter already holds the saved
        // value when SetEnemy runs.
        enemy_manager.setGUID(RESUME_INFO.enemyUID);
        enemy_manager.EnemyWaveCount = RESUME_INFO.EnemyWaveCount;
        enemy_manager.EnemyWaveCountMax = RESUME_INFO.EnemyWaveCountMax;
        enemy_manager.EnemyWaveCountMaxDisp = RESUME_INFO.EnemyWaveCountMaxDisp;
        enemy_manager.EnemyWaveCountLocal = RESUME_INFO.EnemyWaveCountLocal;
        enemy_manager.EnemyTotalTurn = RESUME_INFO.EnemyTotalTurn;
        enemy_manager.EnemyDropFlag = RESUME_INFO.EnemyDropFlag;
        // Target differs from the source field name in WriteData; see the note on
        // EnemyDropIndexWaveStart.
        enemy_manager.EnemyDropIndex = RESUME_INFO.EnemyDropIndexWaveStart;

        // SetEnemy fills enemy_list first; the saved values are then laid over those enemies by
        // position.
        enemy_manager.SetEnemy();
        int dead = 0;

        for (int i = 0; i < enemy_manager.enemy_list.Count; ++i)
        {
            // When more enemies spawn than were saved, the extra ones keep the values SetEnemy
            // gave them. When fewer spawn, the extra saved entries are ignored.
            if(RESUME_INFO.ENEMY_INFO.Count <= i)
            {
                continue;
            }

            EnemyObject enemy = enemy_manager.enemy_list[i];
            PlayData._ENEMY_INFO info = RESUME_INFO.ENEMY_INFO[i];
            enemy.GUID = info.GUID;
            enemy.MaxHitpoint = info.MaxHitpoint;
            enemy.Hitpoint = info.Hitpoint;

            // 敵の表示の上書き
            if (info.ImageID > 0)
            {
                // Reloads the display only for a positive saved ImageID.
                enemy.enemy_disp.Load(info.ImageID);
            }

            enemy.Element = ElementUtil.element(info.Element);
            enemy.blockMarkerGUID = info.blockMarkerGUID;
            enemy.ScorePoint = info.ScorePoint;

            // The poison effect starts only for enemies saved with turns of poison left, matching
            // the condition used when saving.
            if (0 < info.poisonTurnLeft)
            {
                enemy.poisonTurnLeft = info.poisonTurnLeft;
                enemy.poisonRate = info.poisonRate;
                enemy.poisonDmg = info.poisonDmg;
                enemy.enemy_disp.StartPoisonEffect();
            }

            // The saved ActionCount is applied through SkipActionInfo rather than assigned
            // directly.
            enemy.SkipActionInfo(info.ActionCount);

            // An enemy restored at zero or fewer hit points has DropID set to -1, then Death() is
            // called, and the dead counter goes up.
            if (0 >= enemy.Hitpoint)
            {
                ++dead;
                enemy.DropID = -1;
                enemy.Death();
            }
        }

        // Save GetDropBox
        int targetIndex = RESUME_INFO.dropBoxGetNameList.Count;

        // The treasure manager takes the saved list object itself. targetIndex was read from that
        // same list, and the loop below walks it backwards, removing only indices at or past that
        // count, before SetGetDropBox runs.
        SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList = RESUME_INFO.dropBoxGetNameList;

        // Clear Out of Index GetDropBox Data
        for (int i = SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList.Count - 1; 0 <= i; --i)
        {
            if (i >= targetIndex)
            {
                SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxGetNameList.RemoveAt(i);
            }
        }
        // Load GetDropBox
        SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.SetGetDropBox();

        // The diver loop mirrors the enemy loop: it pairs entries by slot index and skips slots
        // that have no saved entry.
        for (int i = 0; i < diver_manager.GetDiverNum(); ++i )
        {
            if(RESUME_INFO.DIVER_INFO.Count <= i )
            {
                continue;
            }

            DiverObject diver = diver_manager.Diver(i);
            PlayData._DIVER_INFO DIVER_INFO_NOW = RESUME_INFO.DIVER_INFO[i];

            if(null != diver.skill)
            {
                diver.skill.SkillGauge = DIVER_INFO_NOW.SkillGauge;
                // The skill's Suspend() takes back the info that its Resume() produced in
                // WriteData. Divers without a skill get only the buff fields.
                diver.skill.Suspend(DIVER_INFO_NOW.SkillInfo);
            }
            diver.buffAtkDmg = DIVER_INFO_NOW.buffAtkDmg;
            diver.buffAtkRate = DIVER_INFO_NOW.buffAtkRate;
            diver.buffTurnLeft = DIVER_INFO_NOW.buffTurnLeft;
            // Re-shows the buff message only while buff turns remain.
            if (0 < diver.buffTurnLeft)
            {
                diver.SetBuffMsg(diver.buffTurnLeft, true);
            }

            diver.currentTurnInSkillUsed = DIVER_INFO_NOW.currentTurnInSkillUsed;
            

        }

        // スコア情報の復帰.
        SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.OnRestoreData( this );

        // ブロック.
        for (int row = 0; row < 9; ++row)
        {
            for (int col = 0; col < 7; ++col)
            {
                BlockObject block = field.GemManager.fieldBlocks[col, row];

                // Same row-major index as WriteData; for example, col 6 and row 8 read the last
                // entry, 6 + 56 = 62.
                PlayData._BLOCK_INFO info = RESUME_INFO.BLOCK_INFO[col + (row * 7)];

                // Only elements for which ElementUtil.IsLessMulti holds get their object rebuilt,
                // using a positive specialPow as the power-up flag. Every cell still gets its
                // position updated below.
                if (ElementUtil.IsLessMulti(info.element))
                {
                    bool power_up = (0 < info.specialPow);
                    field.GemManager.UpdateBlockObject(col, row, (int)info.element, power_up);
                }

                field.GemManager.UpdateBlockPosition(col, row);

                // The saved fields are written after the object and position updates, so they are
                // the values left on the block.
                block.element = info.element;
                block.stat = info.stat;
                block.dir = info.dir;
                block.uid = info.uid;
                block.hit_count = info.hit_count;
                block.hit_turn = info.hit_turn;
                block.enemy_guid = info.enemy_guid;
                block.enemy_power = info.enemy_power;
                block.specialPow = info.specialPow;
                block.enemy_element = info.enemy_element;
            }
        }

        // マーカー.
        foreach (_BLOCK_MARK info in RESUME_INFO.BLOCK_MARK)
        {
            // Markers are appended to the existing markerList, which this method does not clear
            // first.
            BlockMarker.Mark mark = new BlockMarker.Mark();
            mark.x = info.x;
            mark.y = info.y;
            mark.uid = info.uid;
            mark.guid = info.guid;
            mark.direct = info.direct;
            mark.mark = info.mark;
            mark.removeCount = info.removeCount;
            enemy_manager.blockMarker.markerList.Add(mark);
        }
        // The marker object's Restore runs only after the whole list has been refilled.
        enemy_manager.blockMarker.Restore();

        // Runs as a second pass because it tests stat and hit_count, which the block loop above
        // has only just restored.
        for (int row = 0; row < 9; ++row)
        {
            for (int col = 0; col < 7; ++col)
            {
                BlockObject block = field.GemManager.fieldBlocks[col, row];

                // ロック持ち復帰.
                if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
                {
                    // The order decides which attack rebuilds a locked block. A positive hit_count
                    // goes to LOCK even if GUARD or POWER_UP is also set, and GUARD wins over
                    // POWER_UP. A locked block matching none of the three is left alone.
                    if (block.hit_count > 0)
                    {
                        enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.LOCK].Restore(block, col, row);
                    }
                    else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))
                    {
                        enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.GUARD].Restore(block, col, row);
                    }
                    else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)) // パワーアップ.                        
                    {
                        enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.SPECIAL].Restore(block, col, row);
                    }
                }
            }
        }

        // Each non-null saved list becomes the attack's working list object itself, with no copy.
        // A null list leaves that attack's current list unchanged.
        if( null!= RESUME_INFO.EA_BOMB_INFO)
        {
            EnemyAttackBlockBomb eaTemp = (EnemyAttackBlockBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.BOMB];
            eaTemp.bombList = RESUME_INFO.EA_BOMB_INFO;
        }

        if (null != RESUME_INFO.EA_BBOMB_INFO)
        {
            EnemyAttackBlockBigBomb eaTemp = (EnemyAttackBlockBigBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.BIGBOMB];
            eaTemp.bombList = RESUME_INFO.EA_BBOMB_INFO;
        }

        if (null != RESUME_INFO.EA_FBOMB_INFO)
        {
            EnemyAttackWitchBreathe eaTemp = (EnemyAttackWitchBreathe)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.WITCHBREATHE];
            eaTemp.wbList = RESUME_INFO.EA_FBOMB_INFO;
        }

        if (null != RESUME_INFO.EA_CHARM_INFO)
        {
            EnemyAttackCharm eaTemp = (EnemyAttackCharm)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.CHARM];
            eaTemp.badStatusList = RESUME_INFO.EA_CHARM_INFO;
        }

        if (null != RESUME_INFO.EA_HYPNOSIS_INFO)
        {
            EnemyAttackHypnosis eaTemp = (EnemyAttackHypnosis)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.HYPNOSIS];
            eaTemp.badStatusList = RESUME_INFO.EA_HYPNOSIS_INFO;
        }

        if (null != RESUME_INFO.EA_HEAVY_INFO)
        {
            EnemyAttackHeavy eaTemp = (EnemyAttackHeavy)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.HEAVY];
            eaTemp.heavyList = RESUME_INFO.EA_HEAVY_INFO;
        }

        if (null != RESUME_INFO.EA_WEAK_INFO)
        {
            EnemyAttackWeak eaTemp = (EnemyAttackWeak)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.WEAK];
            eaTemp.weakList = RESUME_INFO.EA_WEAK_INFO;
        }

        if (null != RESUME_INFO.EA_VOID_INFO)
        {
            EnemyAttackVoid eaTemp = (EnemyAttackVoid)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.VOID];
            eaTemp.voidList = RESUME_INFO.EA_VOID_INFO;
        }

        if (null != RESUME_INFO.EA_POISON_INFO)
        {
            EnemyAttackPoison eaTemp = (EnemyAttackPoison)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.POISON];
            eaTemp.poisonList = RESUME_INFO.EA_POISON_INFO;
        }

        if (null != RESUME_INFO.EA_MBOMB_INFO)
        {
            EnemyAttackMovingBomb eaTemp = (EnemyAttackMovingBomb)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.MOVING_BOMB];
            eaTemp.bombList = RESUME_INFO.EA_MBOMB_INFO;
        }

        if (null != RESUME_INFO.EA_METEO_INFO)
        {
            EnemyAttackMeteo eaTemp = (EnemyAttackMeteo)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.METEO];
            eaTemp.meteoList = RESUME_INFO.EA_METEO_INFO;
        }

        if(null != RESUME_INFO.EA_COUNTER_ATTACK_INFO)
        {
            EnemyAttackCounterAttack eaTemp = (EnemyAttackCounterAttack)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.COUNTER_ATTACK];
            eaTemp.counterList = RESUME_INFO.EA_COUNTER_ATTACK_INFO;
        }

        // Assigned unconditionally, unlike on write, so the seal-goddess attack always receives
        // whatever SealTurn the file holds.
        EnemyAttackSealGoddess eaSG = (EnemyAttackSealGoddess)enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.SEAL_GODDESS];
        eaSG.SealTurn = RESUME_INFO.SealTurn;

        // Called once every attack list and SealTurn are in place.
        enemy_atk_manager.Restore();

        // The stage gimmick manager restores before the background mesh is rebuilt and before the
        // goddess and gem managers.
        SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnRestoreData(this);

        // 形状.
        field.CreateBgMesh();

        // 女神.
        SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnRestoreData(this);

        // The gem manager restores last among the managers, after the block grid and the lock
        // states are back.
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnRestoreData(this);

        // チケット
        SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count = RESUME_INFO.skill_charge_ticket_limit_count;
        // Ticket limits go back to GameSystem, the same source WriteData read them from.
        SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count = RESUME_INFO.skill_all_charge_ticket_limit_count;
    }

    // 一時停止処理.
    public void Suspend()
    {
        // Writes nothing unless a write method has armed ResumeData, the tutorial has ended and a
        // snapshot exists; each failed check returns silently.
        if (false == ResumeData)
        {
            return;
        }

        if (true != SaveData.Data.bTutorialEnd)
        {
            return;
        }

        if(null == RESUME_INFO )
        {
            return;
        }

        // Stamps the snapshot with the server time; IsExistData(true) later compares against this
        // stamp.
        RESUME_INFO.playTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;

		string path = PlayDataPath;

        RESUME_INFO.version = 1;
        // Registers a LitJson exporter that writes floats as doubles. Registering on every call
        // replaces the earlier entry for float. Resume and IsExistData register the matching
        // double-to-float importer before reading.
        LitJson.JsonMapper.RegisterExporter<float>
            (
            (float obj, LitJson.JsonWriter writer) =>
            {
                writer.Write(System.Convert.ToDouble(obj));
            }
            );
        string json = LitJson.JsonMapper.ToJson(RESUME_INFO);

        // Before encryption, the layout is the first CHECKSUM_LENGTH (10) characters from MD5Hash
        // of the JSON, followed by the JSON itself. Resume and IsExistData cut off exactly that
        // many characters.
        string md5 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(json, CHECKSUM_LENGTH);
        json = md5 + json;

        // Encrypts the whole checksum-plus-JSON string, so the checksum can only be read after
        // DCrypt.Decrypt.
        json = DCrypt.Encrypt(json);

        // I/O errors are swallowed, so Suspend gives callers no sign of a failed write and still
        // logs the path below.
        try
        {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
            sw.Write(json);
            sw.Close();
        }
        catch (System.Exception)
        {
        }

        UnityEngine.Debug.Log("[Resume]Write Play Data: " + path);
    }

    /// <summary>
    /// Shared by Suspend, Resume and IsExistData; changing it makes existing files split at the
    /// wrong place.
    /// </summary>
    const int CHECKSUM_LENGTH = 10;

    // 復帰処理.
    public bool Resume()
    {
        // Returns true only when the file exists, deserializes and RestoreDataFirst completes; it
        // returns false when the file is absent or the try block throws.
        string path = PlayDataPath;

        if (System.IO.File.Exists(path))
        {
            UnityEngine.Debug.Log("[Resume]Read Play Data: " + path);

            // Reading, decrypting and cutting off the prefix all happen outside the try, so
            // failures there throw to the caller instead of returning false.
            System.IO.StreamReader sr = new System.IO.StreamReader(path);
            string json = sr.ReadToEnd();
            sr.Close();

            json = DCrypt.Decrypt(json);
            // Trailing NUL characters are removed before the checksum prefix is cut off.
            json = json.TrimEnd('\0');

            // Drops the 10-character checksum without comparing it; only IsExistData(true)
            // verifies it. A decrypted string shorter than 10 characters makes Substring throw
            // here.
            json = json.Substring(CHECKSUM_LENGTH);

            try
            {
                // The mirror of the float exporter in Suspend, so JSON doubles fill the snapshot's
                // float fields.
                LitJson.JsonMapper.RegisterImporter<double, float>(
                    (double input) => { return System.Convert.ToSingle(input); }
                );

                // Replaces RESUME_INFO before RestoreDataFirst runs. If that restore throws, the
                // method returns false but the new snapshot stays in place.
                RESUME_INFO = LitJson.JsonMapper.ToObject<_RESUME_INFO>(json);

                // Only the setup part is applied here; RestoreData has to be called separately
                // once the battle managers exist.
                RestoreDataFirst();
            }
            catch (System.Exception e)
            {
                // 破損チェックのハッシュの計算はここに入ると行われないのでprint.
                UnityEngine.Debug.LogError(e);
                return false;
            }

            return true;
        }

        return false;
    }

    // データのクリア.
    public void ClearData(bool bFile = false)
    {
        string path = PlayDataPath;

        // After this, the restore methods need a successful Resume first, since they read
        // RESUME_INFO without a null check.
        RESUME_INFO = null;

        // The file is deleted only when bFile is true; otherwise a later Resume can still load it.
        if (bFile)
        {
            // ファイルの削除.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        // データ保持フラグを落としておきます.
        ResumeData = false;

        // Also empties resumeEvent and eventTitle on SaveData.Data, whether or not the file was
        // deleted.
        SaveData.Data.resumeEvent = string.Empty;
        SaveData.Data.eventTitle = string.Empty;
    }

    // データの存在チェック.
    public bool IsExistData(bool checkTime = false)
    {
        string path = PlayDataPath;
        // Without checkTime, only the file's existence counts, and a corrupt or old file still
        // returns true.
        if (System.IO.File.Exists(path))
        {
            // 時間チェック.
            if (checkTime)
            {
                // Stays null whenever the file cannot be read or decrypted, or fails the checksum,
                // which sends it down the delete path below.
                string jsonBuffer = null;
                try
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(path);
                    jsonBuffer = sr.ReadToEnd();
                    sr.Close();

                    jsonBuffer = DCrypt.Decrypt(jsonBuffer);
                    jsonBuffer = jsonBuffer.TrimEnd('\0');

                    // Compares the stored first 10 characters with MD5Hash of the rest, using the
                    // same length as Suspend. A mismatch or any exception, including a decrypted
                    // string shorter than 10 characters, leaves jsonBuffer null.
                    string dataMd5 = jsonBuffer.Substring(0, CHECKSUM_LENGTH);
                    jsonBuffer = jsonBuffer.Substring(CHECKSUM_LENGTH);
                    string calcMd5 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(jsonBuffer, CHECKSUM_LENGTH);

                    if (dataMd5 != calcMd5)
                    {
                        jsonBuffer = null;
                    }
                }
                catch (System.Exception)
                {
                    jsonBuffer = null;
                }

                _RESUME_INFO tmpInfo = null;
                try
                {
                    LitJson.JsonMapper.RegisterImporter<double, float>(
                    (double input) => { return System.Convert.ToSingle(input); }
                        );
                    // Skips deserialization for a buffer that failed the checks above, so tmpInfo
                    // stays null.
                    if(null != jsonBuffer)
                    {
                        tmpInfo = LitJson.JsonMapper.ToObject<_RESUME_INFO>(jsonBuffer);
                    }
                }
                catch (System.Exception)
                {
                    tmpInfo = null;
                }

                // A file that fails the checksum or deserialization is deleted; errors from the
                // delete are ignored and false is still returned.
                if (null == tmpInfo)
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch (System.Exception)
                    {
                    }
                    return false;
                }
                else
                {
                    // Uses the whole Days part of the TimeSpan that GetTimeSpan returns for
                    // playTime. A file stamped 6 days 23 hours earlier gives 6 and is kept; one
                    // stamped exactly 7 days earlier gives 7 and is deleted.
                    if (7 <= SingletonMonoBehaviour<ServerClient>.Instance.GetTimeSpan(tmpInfo.playTime).Days)
                    {
                        // 7日以上経過.
                        try
                        {
                            System.IO.File.Delete(path);
                        }
                        catch (System.Exception)
                        {
                        }
                        return false;
                    }
                }
            }
            // Reached when the file exists and either checkTime is false or the file passed every
            // check. The parsed data is thrown away, and RESUME_INFO is never filled here.
            return true;
        }

        return false;
    }


};
