/*
 * Enemy bomb attack. SetEnemyAttackParam stores the turn count, power and element that later
 * SetEnemyAttack calls copy onto each new bombInfo. Bombs are tracked in bombList by block uid,
 * and FindBlock writes their current position into the shared px, py. UpdateField runs once per
 * enemy turn: it counts bombs down, and one that reaches zero is handed to the field's
 * enemyAttackBlockselList with cbBreakBom as its callback. CheckBlockDelete defuses a bomb, and
 * Restore rebuilds the visuals after a resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 爆弾: 宝石に爆弾を付け, ターンごとにカウントを減らす. 0 になると爆発してパーティにダメージ.
/// 爆弾の宝石を消せば解除できる.
/// </summary>
public class EnemyAttackBlockBomb : EnemyAttack
{
	// 爆弾情報 (中断データにも保存する)
	public class bombInfo
	{
		/// <summary>
		/// A uid rather than a position is kept because gems move; FindBlock finds the block again
		/// by it.
		/// </summary>
		public int uid = -1;			// 爆弾を付けたブロック
		public int Count;				// 爆発までのターン
		public int power;				// 爆発の攻撃力
		public ELEMENT element = ELEMENT.NONE;
		public GameObject effect;

		public bombInfo()
		{
		}

		/// <summary>
		/// The copy leaves effect null, so the copy shows nothing until Restore creates a new
		/// effect.
		/// </summary>
		public bombInfo(bombInfo info)
		{
			uid = info.uid;
			Count = info.Count;
			power = info.power;
			element = info.element;
		}

		// カウント表示の更新
		public void updateNumber()
		{
			if (effect != null)
			{
				// Clamped so an overshoot displays 0; for example, Count 1 minus 2 turns shows
				// "0", not "-1".
				MenuUtil.LabelText(effect, "bomb_count/label", Mathf.Max(Count, 0).ToString(), false);
			}
		}
	}

	protected GameObject pfEffect;		// 爆弾
	protected GameObject pfSpawn;		// 出現
	protected GameObject pfBreak;		// 爆発
	protected GameObject pfClear;		// 解除

	public List<bombInfo> bombList = new List<bombInfo>();

	// FindBlock の結果
	protected int px, py;

	// 爆発までのターン数と攻撃
	private int bombCount = 3;
	/// <summary>
	/// Taken from the issuing enemy's BaseAttack, or 0 when that enemy can't be found.
	/// </summary>
	private int bombPower;
	private ELEMENT bombElement = ELEMENT.NONE;

	public EnemyAttackBlockBomb()
	{
	}

	~EnemyAttackBlockBomb()
	{
	}

	public override void Init()
	{
		pfEffect = Resources.Load("INGame/Gem_Bom") as GameObject;
		pfSpawn = Resources.Load("INGame/Effect_Bom_Drop") as GameObject;
		pfBreak = Resources.Load("INGame/Effect_Bom_001") as GameObject;
		pfClear = Resources.Load("INGame/Effect_Bom_cl") as GameObject;
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.BOMB; }
	}

	public override void update()
	{
	}

	// param: 爆発までのターン数 (0 以下は3ターン)
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A param of zero or less falls back to 3; a param of 5 gives 5.
		bombCount = (0 < param) ? param : 3;
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
		bombPower = (enemy != null) ? enemy.BaseAttack : 0;
		// The explicit element wins, then the enemy's own element, then NONE.
		bombElement = (elem != ELEMENT.NONE) ? elem : ((enemy != null) ? enemy.Element : ELEMENT.NONE);
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// 普通の宝石で, まだ爆弾・ロックの無いものだけ
		if (block == null || !block.IsNormal() || block.Test(BlockObject.BLOCK_STATUS.BLOCK_BOMB | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return;
		}

		bombInfo info = new bombInfo();
		info.uid = block.uid;
		info.Count = bombCount;
		info.power = bombPower;
		info.element = bombElement;
		info.effect = createEffect(x, y);
		// The effect is keyed by this attack, so GetEffect(this) in CheckBlockDelete and
		// cbBreakBom finds it later.
		block.SetEffect(this, info.effect, true);
		// The BLOCK_BOMB flag stops a second bomb here, and EnemyAttackHeavy also refuses such
		// gems.
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
		info.updateNumber();
		bombList.Add(info);

		if (pfSpawn != null)
		{
			GameObject spawn = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfSpawn);
			spawn.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_set");
	}

	private GameObject createEffect(int x, int y)
	{
		GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfEffect);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;
		return effect;
	}

	public override bool UpdateField()
	{
		// 1フィールド更新に1度だけ (EndField で戻る)
		if (b_done)
		{
			return false;
		}
		b_done = true;
		// count 0 with turn 1 lowers every bomb by one turn.
		return UpdateField(0, 1, null);
	}

	/// <summary>
	/// count 番目以降の爆弾のカウントを turn 減らし, 0 以下になったものを爆発させる.
	/// 爆発が起きたら true.
	/// </summary>
	public virtual bool UpdateField(int count, int turn, Action<BlockObject> showEffect = null)
	{
		bool bExplosion = false;
		bool bCountSE = false;

		// Iterates backwards because entries are removed inside the loop; indices below count are
		// left untouched.
		for (int i = bombList.Count - 1; i >= count; i--)
		{
			// When this fails, the gem has already been cleared, so the entry is dropped in the
			// else branch.
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, bombList[i].uid))
			{
				bombList[i].Count -= turn;
				bombList[i].updateNumber();
				// For example, Count 1 with turn 1 becomes 0 and explodes.
				if (bombList[i].Count <= 0)
				{
					// 爆発: 敵の攻撃ブロックとしてパーティに当たる
					BlockObject block = getBlock(px, py);
					// Power and element are copied onto the block because the bombInfo is removed
					// right after.
					block.cbBreak = cbBreakBom;
					block.enemy_power = bombList[i].power;
					block.enemy_element = bombList[i].element;
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
					bombList.RemoveAt(i);
					bExplosion = true;
				}
				else if (0 < turn)
				{
					// The tick sound plays only for a real countdown; a call with turn 0 just
					// refreshes the labels.
					bCountSE = true;
				}

				if (showEffect != null)
				{
					// Called for every bomb that was found, including ones that just exploded.
					showEffect(getBlock(px, py));
				}
			}
			else
			{
				// 消されていた
				bombList.RemoveAt(i);
			}
		}

		if (bCountSE)
		{
			// A single sound plays however many bombs ticked.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count");
		}
		return bExplosion;
	}

	// 爆発したブロックの後始末 (ブロックの攻撃が当たった時に呼ばれる)
	protected void cbBreakBom(int x, int y)
	{
		BlockObject block = getBlock(x, y);
		GameObject effect = block.GetEffect(this);
		if (pfBreak != null && effect != null)
		{
			// The burst goes under the bomb effect's own parent, at the same local position.
			GameObject breakEffect = NGUITools.AddChild(effect.transform.parent.gameObject, pfBreak);
			breakEffect.transform.localPosition = effect.transform.localPosition;
		}
		block.RemoveEffect(this, true);
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
		// Cleared so the block no longer calls back into this attack.
		block.cbBreak = null;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_explosion");
	}

	// 爆弾のカウントを増やす
	public override void AddTurn(int turn)
	{
		// Returns early so the sound does not play when there are no bombs.
		if (bombList.Count <= 0)
		{
			return;
		}
		foreach (bombInfo info in bombList)
		{
			// For example, Count 2 with turn 1 becomes 3.
			info.Count += turn;
			info.updateNumber();
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
	}

	// 爆弾の宝石が消されたら解除
	public override void CheckBlockDelete(int x, int y)
	{
		BlockObject block = getBlock(x, y);
		// Only gems carrying this attack's effect are bombs; any other deletion is ignored.
		if (block == null || block.GetEffect(this) == null)
		{
			return;
		}
		// Removes every entry that has this uid.
		for (int i = bombList.Count - 1; i >= 0; i--)
		{
			if (bombList[i].uid == block.uid)
			{
				bombList.RemoveAt(i);
			}
		}
		GameObject effect = block.GetEffect(this);
		if (pfClear != null)
		{
			GameObject clear = NGUITools.AddChild(effect.transform.parent.gameObject, pfClear);
			clear.transform.localPosition = effect.transform.localPosition;
		}
		block.RemoveEffect(this, true);
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
	}

	// 中断からの復帰: 保存した爆弾の見た目を作り直す
	public override void Restore()
	{
		// Entries restored from saved data have no effect object, so one is built here; bombs
		// whose gem can't be found are discarded.
		for (int i = bombList.Count - 1; i >= 0; i--)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, bombList[i].uid))
			{
				BlockObject block = getBlock(px, py);
				bombList[i].effect = createEffect(px, py);
				block.SetEffect(this, bombList[i].effect, false);
				block.Set(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
				bombList[i].updateNumber();
			}
			else
			{
				bombList.RemoveAt(i);
			}
		}
	}
}
