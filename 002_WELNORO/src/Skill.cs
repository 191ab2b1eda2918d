/*
 * Runs one diver's skill from charge to effect. Create looks the skill up in the skill table,
 * derives the gauge maximum from cost and level, and starts loading the cutin image. The caller
 * fills SkillGauge, calls StartSkill, then polls Update, which idles until the image is loaded,
 * plays the cutin on one call, and on the next clears the gauge and applies the effect chosen by
 * prog_id. A FIELD result goes with UpdateField, and Resume and Suspend copy started and
 * attackCount into INFO and back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダイバーのスキル
/// ターンごとに溜まるゲージが最大になると顔アイコンから発動でき, カットインの後に
/// 種類 (スキルデータの prog_id) ごとの効果を出し, 戦闘の進め方を RESULT で返す.
/// </summary>
public class Skill
{
	// スキルの進行結果
	public enum RESULT
	{
		IDLE,					// 演出中
		DIVER_ATK,				// 狙った敵1体に攻撃
		DIVER_ATK_ALL,			// 敵全体に攻撃
		DIVER_ATK_RANDOM,		// ランダムな敵に複数回攻撃
		DIVER_ATK_RANDOM_ALL,	// 全体攻撃を複数回
		DIVER_ATK_POISON,		// 毒攻撃
		FIELD,					// 宝石を消す
		MOVE_BLOCK,				// 宝石を変える
		DIRECT,					// 効果のみ (ターンは進まない)
		END,					// 終了
		END_DO_NOTHING,			// 何もせず終了
	}

	// 中断データ用の進行状態
	public class INFO
	{
		public bool started;
		public int attackCount;
	}

	public int Id;
	public int ElementID;

	// スキルゲージ (最大で発動可能)
	public int SkillGauge;
	public int SkillGaugeMax;

	protected DiverObject diver;
	protected SkillsData.SkillData data;

	private bool started;
	private bool cutinStarted;
	private int attackCount;
	private ELEMENT skillElement = ELEMENT.NONE;
	private Texture cutinTexture;
	private bool cutinLoaded;

	public Skill()
	{
	}

	/// <summary>
	/// スキルIDのスキルを作る (0・知らないIDは null)
	/// </summary>
	public static Skill Create(int skillID, int skillLevel, DiverObject diver)
	{
		Dictionary<int, SkillsData.SkillData> sets = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets;
		if (skillID == 0 || !sets.ContainsKey(skillID))
		{
			return null;
		}
		Skill skill = new Skill();
		skill.diver = diver;
		skill.data = sets[skillID];
		skill.Id = skillID;
		skill.ElementID = (int)diver.Element;
		// スキルレベル1つごとに必要なターンが1つ減る (最低1)
		skill.SkillGaugeMax = Mathf.Max(1, skill.data.cost - (Mathf.Max(skillLevel, 1) - 1));
		skill.SkillGauge = 0;
		// An empty rm_color falls back to the diver's own element; this value drives UpdateField's
		// element filter.
		skill.skillElement = string.IsNullOrEmpty(skill.data.rm_color) ? diver.Element : ElementUtil.element(skill.data.rm_color);
		skill.createCutin(skillID, SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID].image_id, skill.ElementID);
		return skill;
	}

	//--------------------
	// カットイン
	//--------------------
	public bool IsLoadTexture
	{
		get { return cutinLoaded; }
	}

	// カットインの絵を読み込む (読み終わるまで発動を待つ)
	protected void createCutin(int skillID, int imageID, int elementID)
	{
		string name = string.Format("chC_{0:D4}", imageID);
		// cutinLoaded turns true only inside this callback, so Update keeps returning IDLE until
		// the load finishes.
		GameResourceManager.Instance.LoadTexture(name, () =>
		{
			cutinTexture = GameResourceManager.Instance.Texture(name);
			cutinLoaded = true;
		});
	}

	protected void startCutin()
	{
		prd_Skill_CutIn cutin = Object.FindObjectOfType<prd_Skill_CutIn>();
		if (cutin != null)
		{
			string name = (data != null) ? data.name : string.Empty;
			cutin.StartDiverSkillCutIn((ELEMENT)ElementID, name, cutinTexture, (diver != null) ? diver.DiverID : 0);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_start");
	}

	//--------------------
	// ゲージと発動
	//--------------------
	public bool IsSkillCharged()
	{
		// A SkillGaugeMax of 0 or less is never charged, whatever the gauge holds.
		return 0 < SkillGaugeMax && SkillGaugeMax <= SkillGauge;
	}

	public bool IsSkillStarted()
	{
		return started;
	}

	public virtual void StartSkill()
	{
		started = true;
		cutinStarted = false;
	}

	/// <summary>
	/// 発動中の進行: カットインの次の回に効果を出して結果を返す
	/// </summary>
	public virtual RESULT Update()
	{
		if (!started || !IsLoadTexture)
		{
			return RESULT.IDLE;
		}
		// The first call after loading only starts the cutin and returns IDLE; the effect is
		// applied on the following call.
		if (!cutinStarted)
		{
			cutinStarted = true;
			startCutin();
			return RESULT.IDLE;
		}

		// The reset happens before the switch, so every prog_id, unknown ones included, ends the
		// skill and empties the gauge.
		started = false;
		SkillGauge = 0;
		diver.AddSkillGauge(0);
		diver.currentTurnInSkillUsed = true;

		// Multiplying before dividing keeps integer precision: AttackPower 250 with dmg_rate 150
		// gives 37500 / 100 = 375.
		int power = diver.AttackPower * data.dmg_rate / 100;
		switch (data.prog_id)
		{
			case "attack":
				diver.ChargePoint = power;
				return RESULT.DIVER_ATK;
			case "attack_all":
				diver.ChargePoint = power;
				return RESULT.DIVER_ATK_ALL;
			case "attack_random":
				diver.ChargePoint = power;
				// A num of 0 or below still gives one hit; the count is read later through
				// AttackCount.
				attackCount = Mathf.Max(data.num, 1);
				return RESULT.DIVER_ATK_RANDOM;
			case "attack_random_all":
				diver.ChargePoint = power;
				attackCount = Mathf.Max(data.num, 1);
				return RESULT.DIVER_ATK_RANDOM_ALL;
			case "poison":
				diver.poisonTurnLeft = Mathf.Max(data.num, 1);
				diver.poisonDmg = power;
				diver.poisonRate = data.dmg_rate;
				diver.poisonTarget = data.type ?? string.Empty;
				return RESULT.DIVER_ATK_POISON;
			case "heal":
			{
				DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
				// MaxHitpoint 1000 with p_heal 30 heals 300.
				dm.SetHealPoint(dm.MaxHitpoint * data.p_heal / 100, false);
				return RESULT.END;
			}
			case "change":
				changeBlocks();
				return RESULT.MOVE_BLOCK;
			case "delete":
				// The board is not touched here; the blocks are chosen by UpdateField.
				return RESULT.FIELD;
			case "buff":
				// num ターンの間, 攻撃を dmg_rate ％にする (type all なら全員)
				foreach (DiverObject target in SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers())
				{
					// Only this diver is buffed unless type is "all", which buffs every diver the
					// manager returns.
					if (target == diver || data.type == "all")
					{
						target.buffTurnLeft = Mathf.Max(data.num, 1);
						target.buffAtkRate = data.dmg_rate;
						target.buffAtkDmg = 0;
						target.SetBuffMsg(target.buffTurnLeft, true);
					}
				}
				return RESULT.DIRECT;
			case "counter":
			{
				// num 回の敵ターンの間, 受けたダメージの dmg_rate ％を返す (rm_color が無ければ受けた属性で)
				DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
				dm.counterTurn = Mathf.Max(data.num, 1);
				dm.counterRate = data.dmg_rate;
				// Unlike skillElement, an empty rm_color gives NONE here instead of the diver's
				// element.
				dm.counterElement = string.IsNullOrEmpty(data.rm_color) ? ELEMENT.NONE : skillElement;
				return RESULT.DIRECT;
			}
		}
		// An unknown prog_id still ends the skill, since the state was reset above.
		return RESULT.END_DO_NOTHING;
	}

	// 盤面の src_color の宝石を dst_color に変える
	private void changeBlocks()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		ELEMENT src = ElementUtil.element(data.src_color);
		ELEMENT dst = ElementUtil.element(data.dst_color);
		// Columns 0 to 6 and rows from GetValidBottomIndex up to 8 are scanned; ANY as the source
		// changes every normal block.
		for (int x = 0; x < 7; x++)
		{
			for (int y = field.GetValidBottomIndex(); y < 9; y++)
			{
				BlockObject block = field.GemManager.fieldBlocks[x, y];
				if (block != null && block.IsNormal() && (src == ELEMENT.ANY || block.getElement() == src))
				{
					field.GemManager.ChangeBlock(x, y, dst, false);
				}
			}
		}
	}

	/// <summary>
	/// 宝石を消すスキル: rm_color の宝石 (rc_* の範囲があればその中) を選択に入れる
	/// </summary>
	public void UpdateField()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// Bounds are inclusive: left 1, right 3, top 2, bottom 4 selects columns 1 to 3 and rows 2
		// to 4; if neither pair is widened, the whole board is filtered by element instead.
		bool rect = (data.rc_right > data.rc_left) || (data.rc_bottom > data.rc_top);
		field.selList.Clear();
		for (int x = 0; x < 7; x++)
		{
			for (int y = field.GetValidBottomIndex(); y < 9; y++)
			{
				if (rect && (x < data.rc_left || data.rc_right < x || y < data.rc_top || data.rc_bottom < y))
				{
					continue;
				}
				BlockObject block = field.GemManager.fieldBlocks[x, y];
				// Inside a range every normal block is taken, whatever its element.
				if (block != null && block.IsNormal() && (skillElement == ELEMENT.ANY || rect || block.getElement() == skillElement))
				{
					block.Set(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
					field.selList.Add(block);
				}
			}
		}
	}

	//--------------------
	// 効果の値
	//--------------------
	// 複数回攻撃の回数
	public int AttackCount()
	{
		return attackCount;
	}

	// 宝石を消すスキルで消す属性と, その倍率
	public ELEMENT SkillElement()
	{
		return skillElement;
	}

	public int SkillElementPower()
	{
		// num doubles as the removal multiplier, at least 1.
		return Mathf.Max(data.num, 1);
	}

	// 宝石を消すスキルの攻撃の割合
	public float AttackRate()
	{
		// Float division keeps fractions: dmg_rate 150 gives 1.5.
		return data.dmg_rate / 100f;
	}

	// 宝石を1つ消した
	public void BlockDeleting()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_delete");
	}

	//--------------------
	// 中断と再開
	//--------------------
	public INFO Resume()
	{
		// Only started and attackCount are saved; the gauge and cutin state are not.
		INFO info = new INFO();
		info.started = started;
		info.attackCount = attackCount;
		return info;
	}

	public void Suspend(INFO info)
	{
		// A null INFO leaves the current state unchanged.
		if (info == null)
		{
			return;
		}
		started = info.started;
		attackCount = info.attackCount;
		diver.AddSkillGauge(0);
	}
}
