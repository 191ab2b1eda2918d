/*
 * Heavy stone attack. SetEnemyAttack turns a plain gem into E_HEAVY and tracks it in heavyList by
 * uid with a durability count. Each normal deletion of a side neighbour lowers that count, and a
 * count of zero or a skill deletion releases the stone into a random gem. Cancel releases all
 * stones, and Restore recreates the count displays after a resume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 重石: 宝石を重石 (E_HEAVY) に変える. 隣で宝石を消すたびに耐久が1減り, 0 で普通の宝石に戻る.
/// </summary>
public class EnemyAttackHeavy : EnemyAttack
{
	public class HeavyObject
	{
		public int uid = -1;
		public int count;				// 残り耐久
		public GameObject effect;

		public HeavyObject()
		{
		}

		/// <summary>
		/// The effect is not copied; Restore makes a new one.
		/// </summary>
		public HeavyObject(HeavyObject info)
		{
			uid = info.uid;
			count = info.count;
		}

		public void updateNumber()
		{
			if (effect != null)
			{
				MenuUtil.LabelText(effect, "heavy_count/label", count.ToString(), false);
			}
		}
	}

	public List<HeavyObject> heavyList = new List<HeavyObject>();

	private GameObject pfEffect;
	private int heavyCount = 3;
	private int px, py;

	public EnemyAttackHeavy()
	{
	}

	~EnemyAttackHeavy()
	{
	}

	public override void Init()
	{
		pfEffect = Resources.Load("INGame/Gem_Heavy") as GameObject;
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.HEAVY; }
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A param of zero or less gives durability 3.
		heavyCount = (0 < param) ? param : 3;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		// Locked or bombed gems and non-normal gems are skipped.
		if (block == null || !block.IsNormal() || block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_BOMB))
		{
			return;
		}
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, ELEMENT.E_HEAVY, false);
		// Read again after ChangeBlock so the uid and the effect belong to whatever block now sits
		// at (x, y).
		block = getBlock(x, y);

		HeavyObject heavy = new HeavyObject();
		heavy.uid = block.uid;
		heavy.count = heavyCount;
		heavy.effect = createEffect(x, y);
		block.SetEffect(this, heavy.effect, true);
		heavy.updateNumber();
		heavyList.Add(heavy);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_heavy");
	}

	private GameObject createEffect(int x, int y)
	{
		GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfEffect);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;
		return effect;
	}

	// 消されたマスの上下左右の重石を削る
	public override void CheckBlockDelete(int x, int y)
	{
		// Only the four side neighbours count, not diagonals; out-of-range neighbours such as x-1
		// = -1 come back null from find.
		ReleaseAttackBlock(x - 1, y);
		ReleaseAttackBlock(x + 1, y);
		ReleaseAttackBlock(x, y - 1);
		ReleaseAttackBlock(x, y + 1);
	}

	// スキルで消されたら即解除
	public override void CheckBlockDeleteBySkill(int x, int y)
	{
		// A skill releases the stone at once, whatever its remaining count.
		HeavyObject heavy = find(x, y);
		if (heavy != null)
		{
			release(heavy, x, y);
		}
	}

	public override void ReleaseAttackBlock(int x, int y)
	{
		HeavyObject heavy = find(x, y);
		if (heavy == null)
		{
			return;
		}
		// With durability 3, three neighbouring deletions release the stone; the first two only
		// update the label.
		if (--heavy.count <= 0)
		{
			release(heavy, x, y);
		}
		else
		{
			heavy.updateNumber();
		}
	}

	public override void Cancel(int num)
	{
		for (int i = heavyList.Count - 1; i >= 0; i--)
		{
			// Stones whose gem can't be found are not released; the Clear below drops them.
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
			{
				release(heavyList[i], px, py);
			}
		}
		heavyList.Clear();
	}

	private HeavyObject find(int x, int y)
	{
		// Guards the neighbour coordinates that CheckBlockDelete passes outside the board.
		if (!SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange(x, y))
		{
			return null;
		}
		BlockObject block = getBlock(x, y);
		if (block == null)
		{
			return null;
		}
		return heavyList.Find(h => h.uid == block.uid);
	}

	// 普通の宝石に戻す
	private void release(HeavyObject heavy, int x, int y)
	{
		// The effect is removed before ChangeBlock, while the block at (x, y) still holds it.
		getBlock(x, y).RemoveEffect(this, true);
		heavyList.Remove(heavy);
		// The stone becomes a gem of a random element.
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, ElementUtil.GetRandom(), false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_heavy_break");
	}

	public override void Restore()
	{
		// Entries whose uid is no longer on the board are discarded.
		for (int i = heavyList.Count - 1; i >= 0; i--)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
			{
				heavyList[i].effect = createEffect(px, py);
				getBlock(px, py).SetEffect(this, heavyList[i].effect, false);
				heavyList[i].updateNumber();
			}
			else
			{
				heavyList.RemoveAt(i);
			}
		}
	}
}
