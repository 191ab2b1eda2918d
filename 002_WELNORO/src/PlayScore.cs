/*
 * Turns in-game damage into a running score, animates score increases on screen, and builds the
 * score result sent to the server. DamageScoreBonus and EnemyPoisonBonus queue pending score
 * points. AddTurn fixes those points through AddScores and CalcScore, adding them to
 * ScoreInfo.score and to the latest wave. UpdateScore runs every frame, shows the increase effect
 * for the front queued point and refreshes the total label. InitScore must run first: it creates
 * the lists and the log, finds the UI objects and picks the ScoreBase variant. Most entry points
 * do nothing when the score root object is missing or an extra wave is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayScore {
	public class WAVE_INFO
	{
		public ObscuredInt no = 0;
		public ObscuredLong score  = 0;
		public ObscuredInt turn = 0;
		public ObscuredInt skill_now_dmg = 0;
		public ObscuredInt skill_dmg = 0;
		public ObscuredInt now_dmg = 0;
		public ObscuredInt dmg = 0;
		public ObscuredInt b18 = 0;
		public ObscuredInt b1Turn = 0;
		public WAVE_INFO()
		{
			
		}
		/// <summary>
		/// Copies every field, so the new wave record can change without touching the source.
		/// </summary>
		public WAVE_INFO(WAVE_INFO info)
		{
			no = info.no;
			turn = info.turn;
			score = info.score;
			skill_now_dmg = info.skill_now_dmg;
			skill_dmg = info.skill_dmg;
			now_dmg = info.now_dmg;
			dmg = info.dmg;
			b18 = info.b18;
			b1Turn = info.b1Turn;
		}
	}

	public class SCORE_INFO {
		public ObscuredLong score = 0;
		public ObscuredInt turn = 0;
		public ObscuredInt fdID = 0;
		public ObscuredInt fdLevel = 0;
		public ObscuredInt fdSLevel = 0;
		public ObscuredInt count18 = 0;
		public ObscuredDouble PtRarityRate = 0;
		public ObscuredBool bExtraWave = false;
		public List<WAVE_INFO> WAVE_INFO = new List<WAVE_INFO>();		// ウェーブ情報
		public string log = string.Empty;
		public SCORE_INFO()
		{
		}
		/// <summary>
		/// Builds a new WAVE_INFO for each wave, so the copy's wave list shares no entries with the
		/// source.
		/// </summary>
		public SCORE_INFO(SCORE_INFO info)
		{
			score = info.score;
			turn = info.turn;
			fdID = info.fdID;
			fdLevel = info.fdLevel;
			fdSLevel = info.fdSLevel;
			count18 = info.count18;
			PtRarityRate = info.PtRarityRate;
			bExtraWave = info.bExtraWave;
			log = info.log;
			foreach (WAVE_INFO inf in info.WAVE_INFO)
			{
				WAVE_INFO.Add(new WAVE_INFO(inf));
			}
		}
		
	}
	/// <summary>
	/// Holds the authoritative score state: totals, turn counts, per-wave records and the
	/// serialized log used for resume.
	/// </summary>
	[NonSerialized]
	public SCORE_INFO ScoreInfo = new SCORE_INFO();
	/// <summary>
	/// Replaced with a new object each time MakeSrvScore runs.
	/// </summary>
	[NonSerialized]
	public SCAPI_GameResult.RES_STAGE_SCORE SRV_SCORE = new SCAPI_GameResult.RES_STAGE_SCORE();

	/// <summary>
	/// Queue of pending and fixed score points. UpdateScore consumes it from the front, one entry
	/// at a time.
	/// </summary>
	private List<ScoreBase.ScorePointData> scorePointDataList;
	/// <summary>
	/// Damage entries held back until AddScores writes them to the score log. It is cleared only
	/// there.
	/// </summary>
	private List<ScoreBase.ScorePointData> damageLogDataList;
    private GameObject score_root_obj = null;
    private GameObject score_add_rc_obj = null;
    private UILabel score_value_label = null;
	private UILabel m_magnificationLabel = null;

    /// <summary>
    /// Displayed total, which grows only through AddScoreAnim. It is kept apart from
    /// ScoreInfo.score and compared with score_value_prev, so the label text is rebuilt only when
    /// the value changes.
    /// </summary>
    private long score_value;
    private long score_value_prev;

	private ScoreBase m_scoreBase;

	private ScoreLog m_ScoreLog;

    /// <summary>
    /// ゲーム開始に伴うスコアの初期化設定
    /// </summary>
	public void InitScore()
    {
	    // Creates a fresh SCORE_INFO with no waves, a zero score and an empty log.
	    ScoreInfo = new SCORE_INFO();

		m_ScoreLog = new ScoreLog();

		scorePointDataList = new List<ScoreBase.ScorePointData>();
		damageLogDataList = new List<ScoreBase.ScorePointData>();

        score_root_obj = GameObject.Find("score_root");
        score_add_rc_obj = Resources.Load("INGame/score_add_value") as GameObject;
        // These lookups need the score UI objects to be in the scene. SetDatas below uses
        // score_root_obj, so this order matters.
        score_value_label = GameObject.Find("score_value").GetComponent<UILabel>();

        score_value = 0;
        score_value_prev = 0;
        score_value_label.text = "0";

		SetDatas();
    }

	/// <summary>
	/// Expects ScoreInfo to be filled already: the log is rebuilt from ScoreInfo.log, a Resume
	/// entry is added when monitoring is on, and the displayed total jumps to the stored score
	/// without any animation.
	/// </summary>
	public void Restore ()
	{
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.DeserializeScoreLog ();
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.PutResumeLog ();
		score_value = ScoreInfo.score;
	}

	/// <summary>
	/// スコアに使用する値の初期設定を行います。
	/// </summary>
	private void SetDatas ()
	{
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// Ranking-score stages use a ScoreBase subclass chosen by ranking type; every other stage
		// uses plain ScoreBase.
		if (gp.SpecialStageType != (int)SpecialStageType.RANKING_SCORE) {
			m_scoreBase = new ScoreBase ();
		} else {
			switch (gp.SpecialRankingType) {
			case RankingType.EIGHTEEN:
				m_scoreBase = new ScoreEighteen ();
				// Only the EIGHTEEN ranking sets m_magnificationLabel, so Enable18 and
				// SetEighteenAnimation do nothing for other stage types. The label is made active
				// but left disabled until Enable18(true).
				Transform mag_t = score_root_obj.transform.Find ("score_magnification");
				mag_t.gameObject.SetActive (true);
				m_magnificationLabel = mag_t.GetComponent<UILabel> ();
				m_magnificationLabel.gameObject.SetActive (true);
				m_magnificationLabel.enabled = false;
				break;
			case RankingType.ELEMENT:
				m_scoreBase = new ScoreElement ();
				break;
			}
		}
		m_scoreBase.SetDatas ();
		// Fills ScoreInfo.PtRarityRate, which DamageScoreBonus and CalcScore use as the rarity
		// multiplier.
		m_scoreBase.SetPartyRarity (ScoreInfo);
	}

	public static long round_score(long score)
	{
		return score;
	}

	/// <summary>
	/// Finalizes every queued point not yet fixed, replacing its raw value with the amount actually
	/// added. Points already fixed are skipped, so a point is never counted twice.
	/// </summary>
	private void ScoreFixed(bool isOneTurnKill)
	{
		foreach (ScoreBase.ScorePointData data in scorePointDataList)
		{
			if (data.isFixed){continue;}

			data.score = AddScores(data, isOneTurnKill, true);
			data.isFixed = true;
		}
		// Sorts ascending by score, so the smallest increases are animated first.
		scorePointDataList = scorePointDataList.OrderBy(_score => (long)_score.score).ToList();
	}

    private long AddScores(ScoreBase.ScorePointData Data, bool IsOneTurnKill, bool PutLog = true)
    {
        if (score_root_obj == null)
        {
            return 0;
        }

		// Adds to the total even when logging is off. Only the log writes depend on PutLog and
		// IsLogMonitor.
		long addScore = CalcScore(Data, IsOneTurnKill);
		ScoreInfo.score += addScore;

		if (PutLog && IsLogMonitor())
		{
			//ドリームマスターはゴデスと一緒に使われないため注意
			int goddess = 0;
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess())
			{
				// The logged value is 0 outside a goddess session and goddessContinueCount + 1
				// inside one; for example, a continue count of 2 is logged as 3.
				goddess = SingletonMonoBehaviour<GameSystem>.Instance.field.goddessContinueCount + 1;
			}

			m_ScoreLog.AddScoreLog(ScoreInfo.turn, goddess, Data.attackType, Data.damage, addScore);

			foreach (ScoreBase.ScorePointData data in damageLogDataList)
			{
				m_ScoreLog.AddDamageLog(ScoreInfo.turn, data.attackType, data.damage, data.overDamage);
			}
			
			damageLogDataList.Clear();
		}

		// The score goes to the last wave in the list, which is the wave most recently added by
		// WaveStart.
		WAVE_INFO wInfo = getWave();
		if (wInfo != null)
		{
			wInfo.score += addScore;
		}

		return addScore;
	}

	/// <summary>
	/// Builds the result from the queued value plus an overkill bonus, times the ScoreBase original
	/// rate, times a combined rate. The combined rate is the base rate, times the one-turn-kill
	/// rate, times the leader-skill rate, times the Dream Masters rate when that applies.
	/// </summary>
	private long CalcScore(ScoreBase.ScorePointData Data, bool IsOneTurnKill)
	{
		var datascore = (long)Data.score;

		float rate = (float)m_scoreBase.GetCalculateRate ();

		// X = a × b
		//* X：1回分のダメージから、スコア換算した値
		//* a：かなりの確率で、パーティのゲームスコアレアリティ値と同等
		//* b：敵の体力と敵への与ダメージについての補正値。通常のダメージは補正なし
		//* 敵の体力の比になる : (与ダメージ / 敵の体力)^a
		//オーバーキ時破補正
		if ( (int)Data.overDamage > 0 && (int)Data.maxHp > 0 ) {
			// Example: overDamage 500, maxHp 1000, PtRarityRate 1.5, power 1 and a cap above 0.5
			// give pw 0.5 and ov = 0.5 × 1000 × 1.5 = 750. That is added to a queued 1500 to make
			// 2250.
			float pw = Mathf.Min ( Mathf.Pow ((float)(int)Data.overDamage / (int)Data.maxHp, m_scoreBase.score_over_kill_pow), m_scoreBase.score_over_kill_max );
			long ov = (long)(pw * (int)Data.maxHp * ScoreInfo.PtRarityRate);
			ov = round_score (ov);
			datascore += ov;
		}

		datascore = round_score ((long)((double)datascore * m_scoreBase.GetOriginalRate (Data)));

		//ワンターンクリア
		if(IsOneTurnKill)
		{
			rate *= m_scoreBase.score_rate_1tkill;
		}

		//リーダースキルによる倍率補正
		rate *= SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill.InvokeGetRate<ScoreSpRate>(
			s => s.ScoreRate());
		GlobalParamObject gp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// The goddess-skill multiplier counts only on ranking-score stages, and only after the
		// goddess skill has run and it behaves as DreamMastersScoreUp.
		if (gp.SpecialStageType == (int)SpecialStageType.RANKING_SCORE) 
		{
			GoddessSkill gds = SingletonMonoBehaviour<GameSystem> .Instance.field.GoddessSkill;
			if (gds != null) 
			{
				if (SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkillExecuted) 
				{
					DreamMastersScoreUp dms = gds.ToBehave<DreamMastersScoreUp> ();
					if(dms != null){
						rate *= dms.GetRate();
					}
				}
			}
		}

		// Multiplies a long by a float and casts back to long, so any fraction is truncated.
		return (long)(datascore * rate);
	}

    //スコア表示更新(カウントアップじゃなく直に表示されるようになったので、スコアの増加演出だけ出す)
    private void AddScoreAnim(long addScore)
    {
        score_value_label.ResizeCollider();

        // Zero or negative values make no effect and do not change the displayed total.
        if (0 < addScore)
        {
            float offset_x;
            float add_value_scale;
            int ghost_type = 0;

            // +の値の拡大
            GameObject add_rc = NGUITools.AddChild(score_value_label.gameObject, score_add_rc_obj);

            // The value picks the size tier. For example, 2,500,000 falls in the second band:
            // offset 80, scale 2.0 and a yellow ghost label. Values below 100,000 get no ghost.
            if (10000000 <= addScore)
            {
                offset_x = 120.0f;
                add_value_scale = 3.0f;
                ghost_type = 3;
            }
            else if (1000000 <= addScore)
            {
                offset_x = 80.0f;
                add_value_scale = 2.0f;
                ghost_type = 2;
            }
            else if (100000 <= addScore)
            {
                offset_x = 60.0f;
                add_value_scale = 1.5f;
                ghost_type = 1;
            }
            else
            {
                offset_x = 50.0f;
                add_value_scale = 1.0f;
            }

            string add_score_str = "" + '+' + addScore.ToString("#,0");

            Transform add_rc_t = add_rc.transform;
            {
                TweenScale ts = add_rc_t.Find("add_value").GetComponent<TweenScale>();

                ts.to = new Vector3(add_value_scale, add_value_scale, 1.0f);
                // Places the popup to the right of the current label width, which ResizeCollider
                // has just refreshed.
                add_rc_t.localPosition = new Vector2(score_value_label.width + offset_x, -50.0f);

                MenuUtil.LabelText(add_rc, "add_value", add_score_str);

                if (ghost_type != 0)
                {
                    UIWidget uiw = add_rc_t.Find("add_value/add_value_ghost").GetComponent<UIWidget>();

                    switch (ghost_type)
                    {
                    case 1:
                        uiw.color = new Color(1.0f, 1.0f, 1.0f, uiw.color.a);
                        break;
                    case 2:
                        uiw.color = new Color(1.0f, 1.0f, 0.0f, uiw.color.a);
                        break;
                    case 3:
                        uiw.color = new Color(1.0f, 0.11764706f, 0.11764706f, uiw.color.a);
                        break;
                    }

                    MenuUtil.LabelText(add_rc, "add_value/add_value_ghost", add_score_str);
                }
                else
                {
                    // Clears the ghost text so the prefab's ghost label shows nothing at the
                    // lowest tier.
                    MenuUtil.LabelText(add_rc, "add_value/add_value_ghost", string.Empty);
                }
            }

            score_value += addScore;
        }
    }

	// Wave 開始時

    private void addWave(int index)
    {

        // A wave number already recorded is ignored, so restarting the same wave keeps its totals.
        foreach (WAVE_INFO info in ScoreInfo.WAVE_INFO)
        {
            if (info.no == index)
            {
                return;
            }
        }

        WAVE_INFO winfo = new WAVE_INFO();
        winfo.no = index;
        ScoreInfo.WAVE_INFO.Add(winfo);

    }

    /// <summary>
    /// Returns the newest wave record, or null before the first WaveStart.
    /// </summary>
    private WAVE_INFO getWave()
    {
        int Cnt = ScoreInfo.WAVE_INFO.Count;
        if (Cnt <= 0 )
        {
            return null;
        }
        return ScoreInfo.WAVE_INFO[Cnt - 1];
    }

    private WAVE_INFO getWave(int index)
    {
        foreach (WAVE_INFO info in ScoreInfo.WAVE_INFO)
        {
            if (info.no == index)
            {
                return info;
            }
        }
        return null;
    }

    public void WaveStart(int index, bool extra)
    {
        if (score_root_obj == null)
        {
            return;
        }
        // The extra-wave flag is stored before the check. While it is set, damage, poison,
        // 18-combo and turn events are all ignored.
        ScoreInfo.bExtraWave = extra;
        if (!ScoreInfo.bExtraWave)
        {
            addWave(index);
        }
    }

    // 毎フレーム呼び出し
    public void UpdateScore()
    {
        // Only the front entry is handled. It shows its effect on its first fixed frame and is
        // removed once its count reaches 45, so each increase holds the queue for about 45 frames.
        // A front entry that is not yet fixed waits for the next AddTurn.
        if (scorePointDataList.Count > 0)
        {
            ScoreBase.ScorePointData pointData = scorePointDataList[0];
            { //1フレーム表示
                if(pointData.isFixed)
                {
                    if (pointData.showCount <= 0)
                    {
						AddScoreAnim(pointData.score);
                    }
                    else if (pointData.showCount >= 45)
                    {
                        scorePointDataList.Remove(pointData);
                    }
                    pointData.showCount++;
                }
            }
        }

        if (score_value_prev != score_value)
        {
            score_value_label.text = score_value.ToString("#,0");
            score_value_prev = score_value;
        }
    }

    // 敵ダメージ
    public void DeleteGem(int num, int chNum, bool bAtk)
    {
    }

    // 連鎖
    public void AddChain(int num)
    {
    }

    // コンボ
    public void AddCombo()
    {
    }

	// ダメージ
	public void DamageScoreBonus (int dmg, int now_dmg, int maxHp, ELEMENT damageElement, ATTACK_TYPE AttackType)
	{
		if (score_root_obj == null)
		{
			return;
		}

		if (ScoreInfo.bExtraWave)
		{
			return;
		}

		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData ();
		data.damage = dmg;
		// Stores only the part of now_dmg above dmg, never a negative value. For example, dmg 300
		// and now_dmg 500 give 200.
		data.overDamage = Mathf.Max (0, now_dmg - dmg);
		data.maxHp = maxHp;
		data.element = damageElement;
		data.attackType = AttackType;
		data.showCount = 0;

		// Rejected hits leave the queue and the wave damage totals unchanged.
		if (!m_scoreBase.CanAggregate (data) || data.damage <= 0) {
			return;
		}

		// Provisional value is damage times the party rarity rate, for example 1000 × 1.5 = 1500.
		// It is raised to at least 1, and CalcScore recomputes it when the turn ends.
		data.score = round_score ((long)(data.damage * ScoreInfo.PtRarityRate));
		
		if ((long)data.score <= 0)
		{
			data.score = 1;
		}
		
		scorePointDataList.Add(data);
		
		WAVE_INFO wInfo = getWave();
		if (wInfo != null) {
			// Normal attacks go to dmg and now_dmg. Every other attack type goes to the skill
			// counters.
			if (AttackType == ATTACK_TYPE.NORMAL) {
				wInfo.dmg   += dmg;
				wInfo.now_dmg += now_dmg;
			} else {
				wInfo.skill_dmg   += dmg;
				wInfo.skill_now_dmg += now_dmg;
			}
		}
	}
	
	/// <summary>
	/// Queues a damage entry for the score log only. It adds no score points.
	/// </summary>
	public void AddDamageLog(int dmg, int now_dmg, int maxHp, ELEMENT damageElement, ATTACK_TYPE AttackType)
	{
		if (score_root_obj == null)
		{
			return;
		}
		
		if (ScoreInfo.bExtraWave)
		{
			return;
		}
		
		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData ();
		data.damage = dmg;
		data.overDamage = Mathf.Max (0, now_dmg - dmg);
		data.maxHp = maxHp;
		data.element = damageElement;
		data.attackType = AttackType;
		data.showCount = 0;

		damageLogDataList.Add (data);
	}

	public void EnemyPoisonBonus (int score, int damage)
	{
		if (score_root_obj == null)
		{
			return;
		}
		
		if (ScoreInfo.bExtraWave)
		{
			return;
		}

		if (score == 0) {
			return;
		}

		if(!m_scoreBase.CanAggregate (null)){
			return;
		}

		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData ();
		// The given score is queued as is, without the rarity multiplier, and is still passed
		// through CalcScore when fixed.
		data.score = score;
		data.damage = damage;
		data.attackType = ATTACK_TYPE.SKILL;

		scorePointDataList.Add (data);
	}

	// 撃破ボーナス
	public void EnemyBreakBonus(EnemiesData.CATEGORY category, int hp)
	{
	}

	// 18コンボ
	public void Add18 ()
	{
		if (score_root_obj == null) {
			return;
		}
		
		if (ScoreInfo.bExtraWave) {
			return;
		}
		
		ScoreInfo.count18++;
		
		WAVE_INFO wInfo = getWave ();
		if (wInfo != null) {
			// Marks the current wave as having reached an 18 combo. This is a flag, not a count;
			// the total lives in count18.
			wInfo.b18 = 1;
		}
		
		SetEighteenAnimation ();
	}

	// 18コンボ倍率表示
	public void Enable18(bool bEnable) 
	{
		m_scoreBase.b18 = bEnable;

		if (m_magnificationLabel != null) {

			m_magnificationLabel.enabled = m_scoreBase.b18;
			if(m_scoreBase.b18){
				SetEighteenAnimation();
				// Shows the ScoreBase 18-combo rate with one decimal place in the localized
				// magnification text.
				m_magnificationLabel.text = string.Format(SingletonMonoBehaviour<MessageData> .Instance.Get ("menu", "special_ranking_eighteen_magnification"),m_scoreBase.score_rate_18.ToString("F1"));
			}
		}
	 }

	private void SetEighteenAnimation() {

		if (m_magnificationLabel == null) {
			return;
		}
		
		// Restarts the label's alpha tween, using the flash time given by the field.
		TweenAlpha ta = m_magnificationLabel.GetComponent<TweenAlpha> ();
		float duration = GameSystem.Instance.field.GetEighteenFlashTime ();
		ta.duration = duration;
		ta.ResetToBeginning ();
	}

    // ターン終了
    public void AddTurn()
    {
        if (score_root_obj == null)
        {
            return;
        }

        if (ScoreInfo.bExtraWave)
        {
            return;
        }

        ScoreInfo.turn++;

        WAVE_INFO info = getWave();
        if (info != null)
        {
            info.turn++;
        }

        bool bTurnKill = false;

        EnemyManager enemy_manager = GameSystem.Instance.enemy_manager;
        {
            // A one-turn kill means no enemy is alive and the local wave count is 0. The turn then
            // marks the wave and raises every point fixed below by the one-turn-kill rate.
            if (enemy_manager.CheckEnemyAlive() == false && 
                0 == enemy_manager.EnemyWaveCountLocal)
            {
                bTurnKill = true;
                if (info != null)
                {
                    info.b1Turn = 1;
                }
            }
        }

		//表示していなかった分をここで確定演出する
		ScoreFixed (bTurnKill);

    }

    // コンティニュー
    public void Continue()
    {
        if (score_root_obj == null)
        {
            return;
        }

		// Clears the total, the displayed value and each wave's score, but leaves turn counts and
		// count18 as they are. The Continue log entry is written without checking IsLogMonitor.
		ScoreInfo.score = 0;
		score_value = 0;

		m_ScoreLog.AddLog(ScoreInfo.turn, "Continue");

        foreach (WAVE_INFO info in ScoreInfo.WAVE_INFO)
		{
			info.score = 0;
		}
    }

	public void MakeSrvScore()
	{
		GameFieldPuzzleScoreManager pzlMgr = SingletonMonoBehaviour<GameFieldPuzzleScoreManager> .Instance;
		pzlMgr.CalcScoreBonus ();
		// Starts from the accumulated score. When the puzzle score manager uses the new scoring,
		// the value is replaced by the sum of its puzzle scores plus the bonus sum.
		ObscuredLong sum = ScoreInfo.score;

		long score_bonus = 0;
		if (pzlMgr.UseNewScore ()) {
			var SCORE = pzlMgr.GetPuzzleScore;
			var BONUS = pzlMgr.GetPuzzleScoreBonus;

			score_bonus = BONUS.Select (d => d.Value).Sum ();
			sum = SCORE.Select (d => d.Value).Sum () + score_bonus;
		}

		// ゲームスコアの加算
		if (!SaveData.Data.bTutorialEnd)
		{
			// Before the tutorial is finished, the total sent is always 0.
			sum = 0;
		}

		SRV_SCORE = new SCAPI_GameResult.RES_STAGE_SCORE();
		SRV_SCORE.a = sum;														// 総合スコア
		SRV_SCORE.b = 0;														// 総ターン数
		SRV_SCORE.c = ScoreInfo.WAVE_INFO.Count; 								// パズル回数
		SRV_SCORE.d = new List<SCAPI_GameResult.RES_STAGE_SCORE_PHASE>();		// フェーズ別スコア情報
		foreach (WAVE_INFO wInfo in ScoreInfo.WAVE_INFO)
		{
			// フェーズ情報
			SCAPI_GameResult.RES_STAGE_SCORE_PHASE phase = new SCAPI_GameResult.RES_STAGE_SCORE_PHASE();
			// Wave numbers are stored from the index passed to WaveStart and sent one higher. The
			// b field becomes the sum of the wave turn counts.
			phase.d1 = wInfo.no + 1;
			phase.d2 = wInfo.score;
			SRV_SCORE.b += wInfo.turn; 
			SRV_SCORE.d.Add(phase);	
		}
		// The bonus stays 0 unless the new scoring path ran.
		SRV_SCORE.e = score_bonus;// ボーナススコア

		SRV_SCORE.z = pzlMgr.ToServerData ();
	}

	public void ClearBonus()
	{
		if (score_root_obj == null)
		{
			return;
		}

		// Builds the server score first, because MakeSrvScore calls CalcScoreBonus before the
		// puzzle score data is copied into the global parameters below.
		MakeSrvScore ();

		SingletonMonoBehaviour<GlobalParamObject> .Instance.PuzzleScore		= SingletonMonoBehaviour<GameFieldPuzzleScoreManager> .Instance.GetPuzzleScore;
		SingletonMonoBehaviour<GlobalParamObject> .Instance.PuzzleScoreBonus	= SingletonMonoBehaviour<GameFieldPuzzleScoreManager> .Instance.GetPuzzleScoreBonus;
		SingletonMonoBehaviour<GlobalParamObject> .Instance.isStageNewCoefficient	= SingletonMonoBehaviour<GameFieldPuzzleScoreManager> .Instance.UseNewScore ();
		SingletonMonoBehaviour<GlobalParamObject> .Instance.isScoreOn			= SingletonMonoBehaviour<GameFieldPuzzleScoreManager> .Instance.IsScoreOn ();
	}

	public void SerializeScoreLog ()
	{
		ScoreInfo.log = m_ScoreLog.JsonSerialize ();
	}

	public void DeserializeScoreLog ()
	{
		m_ScoreLog = new ScoreLog ();
		m_ScoreLog.JsonDeserialize (ScoreInfo.log);
	}

	public bool IsLogMonitor ()
	{
		// Each listed stage type reads the monitor flag from its own game-start response. Any
		// other stage type leaves it at 0, so logging stays off.
		int monitor = 0;
		var stageType = SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType;
		switch (stageType)
		{
		case (int)SpecialStageType.RANGE_EVENT:
		case (int)SpecialStageType.RANGE_FUND:
		case (int)SpecialStageType.RANGE_RECOVERY:
			monitor = SCAPI_GameStart.Data.CLIENT_MONITOR;
			break;
		case (int)SpecialStageType.RANKING_SCORE:
			monitor = SCAPI_GameStartRanking.Data.CLIENT_MONITOR;
			break;
		case (int)SpecialStageType.DEFEND:
			monitor = SCAPI_GameStart.Data.CLIENT_MONITOR;
			break;
		}
		return monitor > 0;
	}

	public void PutResumeLog ()
	{
		if (IsLogMonitor ()) {
			m_ScoreLog.AddLog (ScoreInfo.turn, "Resume");
		}
	}

	/// <summary>
	/// Coroutine that sends the score, the stage coefficients and the score history in one request.
	/// It then polls the client every frame until it is no longer busy and runs the callback, if
	/// one was given.
	/// </summary>
	public IEnumerator RequestRankingScoreLog (Action Callback)
	{
		Dictionary<string, string> param = new Dictionary<string, string> ();
		param.Add ("session_id", SingletonMonoBehaviour<ServerClient> .Instance.SESSION_ID.ToString ());
		param.Add ("stage_type", SingletonMonoBehaviour<GlobalParamObject> .Instance.SpecialStageType.ToString ());
		param.Add ("stage_score", ScoreInfo.score.ToString ());

		var stageType = SingletonMonoBehaviour<GlobalParamObject> .Instance.SpecialStageType;
		if (stageType == (int)SpecialStageType.RANKING_SCORE)
		{
			param.Add ("start_log_id", SCAPI_GameStartRanking.Data.PLAY_LOG_ID.ToString ());
			param.Add ("stage_coeff", JsonMapper.ToJson(m_scoreBase.GetRankingDatas ()));
		} else {
			param.Add ("start_log_id", SCAPI_GameStart.Data.PLAY_LOG_ID.ToString ());
			param.Add ("stage_coeff", JsonMapper.ToJson(m_scoreBase.GetNormalDatas ()));
		}
		// Serializes before reading ScoreInfo.log, so the history sent includes every entry logged
		// so far.
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.SerializeScoreLog ();
		param.Add ("stage_score_history", ScoreInfo.log);

		SingletonMonoBehaviour<ServerClient> .Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG, param);
		while (SingletonMonoBehaviour<ServerClient> .Instance.IsBusy ()) {
						yield return null;
		}
		if (Callback != null) {
			Callback ();
		}
	}
}
