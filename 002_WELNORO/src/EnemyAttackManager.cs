/*
 * Keeps one EnemyAttack per attack ID in eatkLists and maps the prog_id names of attack data to
 * those IDs. The list is built at stage start so that its index equals the ID. One enemy action
 * goes to a single attack through SetEnemyAttackStart, then SetEnemyAttack for each cell, then
 * SetEnemyAttackEnd. The field phases, block deletions and Restore are handed to every attack in
 * list order. The manager also scans the 7 x 9 fieldBlocks for blocks tied to one enemy (attack
 * marks, guard, power-up), and around gimmick animations it moves attack effects under their
 * blocks and back. Calls that index eatkLists need CreateEnemyAttack to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 敵攻撃スキルの管理
 * 攻撃ID (ATTACK_TYPE) ごとに EnemyAttack を1つずつ eatkLists に持ち,
 * 敵の行動・フィールドの進行を各攻撃へ振り分ける.
 */
public class EnemyAttackManager : MonoBehaviour
{
	// 攻撃ID. eatkLists の添字で, オーバーダイブスキルの防御対象の指定にも使う.
	public enum ATTACK_TYPE
	{
		NONE = 0,			// 何もしない
		DIRECT,				// 直接攻撃
		DUST,				// おじゃま化
		DUST_CHANGE,		// 属性犯し
		DUST_HEAL,			// 回復封じ
		GEM,				// 宝石持ち去り
		BOMB,				// 爆弾
		BIGBOMB,			// 大爆弾
		CHARM,				// 魅了
		HYPNOSIS,			// 催眠
		HEAVY,				// 重石
		WEAK,				// 弱体
		CHARGE_DOWN,		// スキルゲージ減少
		POISON,				// 毒
		MOVING_BOMB,		// 移動爆弾
		METEO,				// 隕石
		WITCHBREATHE,		// 魔女の吐息
		VOID,				// 無効マス
		GUARD,				// ガード
		POWER_UP,			// パワーアップ
		SPECIAL,			// 特殊ブロック (パワーアップのブロック)
		SEAL_GODDESS,		// 女神封印
		LOCK,				// ロック (敵ターン終了ごとに EndField)
		BREAK,				// 破壊 (敵ターンの追加)
		STATUS_CHANGE,		// 状態異常 (魅了・催眠の元. 守るのは GuardEnemyAttack_StatusBase)
		/// <summary>
		/// The IDs jump from 24 to 30, so 25 to 29 have no name. CreateEnemyAttack still fills
		/// those slots with a plain EnemyAttack, giving 31 entries, so every later index keeps
		/// matching its ID.
		/// </summary>
		COUNTER_ATTACK = 30,	// 反撃 (ビーム)
	}

	// 攻撃の名前 (攻撃データの prog_id) と攻撃ID
	private static readonly Dictionary<string, ATTACK_TYPE> attackNames = new Dictionary<string, ATTACK_TYPE>()
	{
		{ "none",			ATTACK_TYPE.NONE },
		{ "direct_atk",		ATTACK_TYPE.DIRECT },
		{ "dust_atk",		ATTACK_TYPE.DUST },
		{ "dust_change",	ATTACK_TYPE.DUST_CHANGE },
		{ "dust_heal",		ATTACK_TYPE.DUST_HEAL },
		{ "gem_atk",		ATTACK_TYPE.GEM },
		{ "bomb",			ATTACK_TYPE.BOMB },
		{ "big_bomb",		ATTACK_TYPE.BIGBOMB },
		{ "charm",			ATTACK_TYPE.CHARM },
		{ "hypnosis",		ATTACK_TYPE.HYPNOSIS },
		{ "heavy",			ATTACK_TYPE.HEAVY },
		{ "weak",			ATTACK_TYPE.WEAK },
		{ "charge_down",	ATTACK_TYPE.CHARGE_DOWN },
		{ "poison",			ATTACK_TYPE.POISON },
		{ "moving_bomb",	ATTACK_TYPE.MOVING_BOMB },
		{ "meteo",			ATTACK_TYPE.METEO },
		{ "fire_bomb",		ATTACK_TYPE.WITCHBREATHE },
		{ "void",			ATTACK_TYPE.VOID },
		{ "guard",			ATTACK_TYPE.GUARD },
		{ "power_up",		ATTACK_TYPE.POWER_UP },
		{ "special",		ATTACK_TYPE.SPECIAL },
		{ "seal_goddess",	ATTACK_TYPE.SEAL_GODDESS },
		{ "lock",			ATTACK_TYPE.LOCK },
		{ "break",			ATTACK_TYPE.BREAK },
		{ "status_change",	ATTACK_TYPE.STATUS_CHANGE },
		{ "counter_attack",	ATTACK_TYPE.COUNTER_ATTACK },
	};

	// 共通エフェクト
	public enum EFFECT
	{
		ADD_TIME,		// ターン追加
		/// <summary>
		/// Not an effect: it is the number of entries and sizes pfEffect.
		/// </summary>
		COUNT,
	}

	/// <summary>
	/// Prefabs indexed by EFFECT. The array is filled only by CreateEnemyAttack, so GetEffect
	/// returns null before that has run.
	/// </summary>
	private GameObject[] pfEffect = new GameObject[(int)EFFECT.COUNT];

	// 攻撃IDごとの攻撃
	public List<EnemyAttack> eatkLists = new List<EnemyAttack>();

	// 敵の追加行動ターン数と, 行動する敵
	public int ExtraTurn = 0;
	public int ExtraTurnEnemyGUID = 0;

	// 演出中に一時的にブロックへ付けたエフェクトと元の親
	private Dictionary<GameObject, Transform> boundEffects = new Dictionary<GameObject, Transform>();

	/**
	 * 攻撃を生成する (ステージ開始時)
	 */
	public void CreateEnemyAttack()
	{
		pfEffect[(int)EFFECT.ADD_TIME] = Resources.Load("INGame/Effect_AddTime") as GameObject;

		// Cleared first so that a second stage start rebuilds the list instead of appending
		// entries past the ID range.
		eatkLists.Clear();
		// Walks every value up to COUNTER_ATTACK, gaps included, and adds them in ID order; every
		// eatkLists[id] lookup relies on this.
		for (int id = 0; id <= (int)ATTACK_TYPE.COUNTER_ATTACK; id++)
		{
			EnemyAttack atk = create((ATTACK_TYPE)id);
			atk.Init();
			eatkLists.Add(atk);
		}
		// The extra-turn state and the binding record are reset here too, because this runs at
		// each stage start.
		ExtraTurn = 0;
		ExtraTurnEnemyGUID = 0;
		boundEffects.Clear();
	}

	private EnemyAttack create(ATTACK_TYPE type)
	{
		switch (type)
		{
			case ATTACK_TYPE.DIRECT:		return new EnemyAttackDirectAttack();
			case ATTACK_TYPE.DUST:			return new EnemyAttackDustAttack();
			case ATTACK_TYPE.DUST_CHANGE:	return new EnemyAttackDustChange();
			case ATTACK_TYPE.DUST_HEAL:		return new EnemyAttackDustHeal();
			case ATTACK_TYPE.GEM:			return new EnemyAttackGemAttack();
			case ATTACK_TYPE.BOMB:			return new EnemyAttackBlockBomb();
			case ATTACK_TYPE.BIGBOMB:		return new EnemyAttackBlockBigBomb();
			case ATTACK_TYPE.CHARM:			return new EnemyAttackCharm();
			case ATTACK_TYPE.HYPNOSIS:		return new EnemyAttackHypnosis();
			case ATTACK_TYPE.HEAVY:			return new EnemyAttackHeavy();
			case ATTACK_TYPE.WEAK:			return new EnemyAttackWeak();
			case ATTACK_TYPE.CHARGE_DOWN:	return new EnemyAttackChargeDown();
			case ATTACK_TYPE.POISON:		return new EnemyAttackPoison();
			case ATTACK_TYPE.MOVING_BOMB:	return new EnemyAttackMovingBomb();
			case ATTACK_TYPE.METEO:			return new EnemyAttackMeteo();
			case ATTACK_TYPE.WITCHBREATHE:	return new EnemyAttackWitchBreathe();
			case ATTACK_TYPE.VOID:			return new EnemyAttackVoid();
			case ATTACK_TYPE.GUARD:			return new EnemyAttackGuard();
			case ATTACK_TYPE.POWER_UP:		return new EnemyAttackPowerUp();
			// This is a second, separate EnemyAttackPowerUp instance, so SPECIAL and POWER_UP each
			// have their own object in eatkLists.
			case ATTACK_TYPE.SPECIAL:		return new EnemyAttackPowerUp();	// 中断からの復帰はパワーアップをここで戻す (PlayData)
			case ATTACK_TYPE.SEAL_GODDESS:	return new EnemyAttackSealGoddess();
			case ATTACK_TYPE.LOCK:			return new EnemyAttackBlockLock();
			case ATTACK_TYPE.BREAK:			return new EnemyAttackBreak();
			case ATTACK_TYPE.STATUS_CHANGE:	return new EnemyAttackDiverStatusChange();
			case ATTACK_TYPE.COUNTER_ATTACK:	return new EnemyAttackCounterAttack();
		}
		// 専用の処理を持たない攻撃 (空きIDを含む)
		return new EnemyAttack();
	}

	/**
	 * 攻撃の名前から攻撃IDを得る. 名前が無い・知らない名前は -1 (攻撃しない)
	 */
	public int AttackID(string name)
	{
		// A null name and an unknown name both give -1, which IsAttackNone treats as no attack.
		// Only the unknown name logs a warning, and "none" gives 0.
		if (name == null)
		{
			return -1;
		}
		ATTACK_TYPE type;
		if (attackNames.TryGetValue(name, out type))
		{
			return (int)type;
		}
		Debug.LogWarning("EnemyAttackManager: unknown attack " + name);
		return -1;
	}

	public EnemyAttack GetEnemyAttack(string name)
	{
		int id = AttackID(name);
		// The -1 from AttackID fails the range test and gives null. "none" gives eatkLists[0], a
		// plain EnemyAttack, not null.
		return (0 <= id && id < eatkLists.Count) ? eatkLists[id] : null;
	}

	public GameObject GetEffect(EFFECT id)
	{
		return pfEffect[(int)id];
	}

	public bool IsAttackNone(int id)
	{
		// Both -1 (no name or an unknown name) and 0 (NONE) count as no attack.
		return id <= (int)ATTACK_TYPE.NONE;
	}

	public bool IsDirectAttack(int id)
	{
		return id == (int)ATTACK_TYPE.DIRECT;
	}

	//--------------------
	// 敵の攻撃
	//--------------------
	public void SetEnemyAttackStart(int id, int param, string param_str, ELEMENT elem, int enemy_guid)
	{
		// There is no range check, so id must already be a valid index. Parameters are stored
		// before the start call; EnemyAttackSealGoddess, for example, reads the stored sealParam
		// in SetEnemyAttackStart, so this order matters.
		eatkLists[id].SetEnemyAttackParam(param, param_str, elem, enemy_guid);
		eatkLists[id].SetEnemyAttackStart();
	}

	// マップの初期配置は敵を持たない (enemy_guid -1)
	public void SetEnemyAttack(int x, int y, int id, int enemy_guid = -1)
	{
		// Skips -1, 0 and any ID past the list, so map data with no attack or an unknown attack
		// places nothing.
		if (IsAttackNone(id) || eatkLists.Count <= id)
		{
			return;
		}
		eatkLists[id].SetEnemyAttack(x, y, enemy_guid);
	}

	public void SetEnemyAttackEnd(int id)
	{
		// Unlike SetEnemyAttack, this call has no range check.
		eatkLists[id].SetEnemyAttackEnd();
	}

	//--------------------
	// フィールドの進行
	//--------------------
	public void BeginField()
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			atk.BeginField();
		}
	}

	// 1つでもブロック攻撃が起きたら true
	public bool UpdateField()
	{
		bool ret = false;
		foreach (EnemyAttack atk in eatkLists)
		{
			// The |= operator evaluates its right side every time, so every attack's UpdateField
			// runs even after one has returned true. The result tells whether any of them did.
			ret |= atk.UpdateField();
		}
		return ret;
	}

	public bool UpdateFieldAfter()
	{
		bool ret = false;
		foreach (EnemyAttack atk in eatkLists)
		{
			// As in UpdateField, every attack runs and the result is true if any of them returned
			// true.
			ret |= atk.UpdateFieldAfter();
		}
		return ret;
	}

	public void EndField()
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			atk.EndField();
		}
	}

	public bool IsChangeField()
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			// Stops at the first attack that reports a change; the rest are not asked.
			if (atk.IsChangeField())
			{
				return true;
			}
		}
		return false;
	}

	public void Restore()
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			atk.Restore();
		}
	}

	//--------------------
	// ブロック
	//--------------------
	public void CheckBlockDelete(int x, int y)
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			// This is the normal deletion path, and each attack checks the cell against its own
			// entries. EnemyAttackPoison, for one, deals damage here.
			atk.CheckBlockDelete(x, y);
		}
	}

	public void CheckFieldBottom(int x, int y)
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			atk.CheckFieldBottom(x, y);
		}
	}

	// 指定マスの敵攻撃をすべて解除
	public void ClearEnemyAttackBlock(int x, int y)
	{
		foreach (EnemyAttack atk in eatkLists)
		{
			// Uses the BySkill path, where EnemyAttackPoison releases its gem without the damage
			// that CheckBlockDelete would deal.
			atk.CheckBlockDeleteBySkill(x, y);
		}
	}

	// 指定マスの指定した攻撃を解除
	public void ClearEnemyAttackBlock(int x, int y, string name)
	{
		// An unknown name gives null (after the warning from AttackID), and then nothing is
		// cleared.
		EnemyAttack atk = GetEnemyAttack(name);
		if (atk != null)
		{
			atk.CheckBlockDeleteBySkill(x, y);
		}
	}

	// 倒れた敵が攻撃中にしたブロックを元に戻す
	public void ClearEnemyAttackBlock(int enemy_index)
	{
		GameFieldGemManager gem = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// Walks the 7 x 9 fieldBlocks and resets only marked blocks whose enemy_guid resolves to
		// this enemy index.
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject block = gem.fieldBlocks[x, y];
				if (block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK)
					&& enemy_manager.GetEnemyIndex(block.enemy_guid) == enemy_index)
				{
					block.ClearEffect();
					block.Clear(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
				}
			}
		}
	}

	// 無効マスか
	public bool IsVoidField(int x, int y)
	{
		// The cast gives null if the VOID slot holds another type, and then no cell counts as
		// void.
		EnemyAttackVoid atk = eatkLists[(int)ATTACK_TYPE.VOID] as EnemyAttackVoid;
		return atk != null && atk.IsVoid(x, y);
	}

	// 敵がガードブロックで守られているか
	public bool IsEnemyGuard(int enemy_index)
	{
		// True when at least one BLOCK_GUARD block belonging to this enemy is on the field.
		return countEnemyBlock(enemy_index, BlockObject.BLOCK_STATUS.BLOCK_GUARD) > 0;
	}

	// 敵の攻撃倍率: パワーアップブロック1つにつき enemy_power % 上がる
	public float GetPowerUpRate(int enemy_index)
	{
		// Starts at 1.0, so an enemy with no power-up blocks keeps its base attack.
		float rate = 1.0f;
		GameFieldGemManager gem = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject block = gem.fieldBlocks[x, y];
				if (block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)
					&& enemy_manager.GetEnemyIndex(block.enemy_guid) == enemy_index)
				{
					// Example: two blocks with enemy_power 20 and 30 give 1.0 + 0.2 + 0.3 = 1.5.
					// The 100f divisor keeps the division in floats.
					rate += block.enemy_power / 100f;
				}
			}
		}
		return rate;
	}

	private int countEnemyBlock(int enemy_index, BlockObject.BLOCK_STATUS status)
	{
		int count = 0;
		GameFieldGemManager gem = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject block = gem.fieldBlocks[x, y];
				if (block != null && block.Test(status) && enemy_manager.GetEnemyIndex(block.enemy_guid) == enemy_index)
				{
					count++;
				}
			}
		}
		return count;
	}

	//--------------------
	// ギミック演出中はエフェクトをブロックに付けて一緒に動かす
	//--------------------
	public void BindObject()
	{
		GameFieldGemManager gem = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager;
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				BlockObject block = gem.fieldBlocks[x, y];
				// A block without a gem_effect has nothing to carry an effect, so it is skipped.
				if (block == null || block.gem_effect == null)
				{
					continue;
				}
				foreach (EnemyAttack atk in eatkLists)
				{
					GameObject effect = block.GetEffect(atk);
					// ContainsKey keeps the first recorded parent. Without it, a second BindObject
					// before UnbindObject would record gem_effect as the parent to return to.
					if (effect != null && !boundEffects.ContainsKey(effect))
					{
						boundEffects.Add(effect, effect.transform.parent);
						effect.transform.parent = block.gem_effect.transform;
					}
				}
			}
		}
	}

	public void UnbindObject()
	{
		foreach (var pair in boundEffects)
		{
			// A destroyed effect compares equal to null in Unity, so it is skipped rather than
			// reparented.
			if (pair.Key != null)
			{
				pair.Key.transform.parent = pair.Value;
			}
		}
		// Emptied so that the next BindObject starts a fresh record.
		boundEffects.Clear();
	}
}
