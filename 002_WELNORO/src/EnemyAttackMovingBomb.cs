/*
 * Runs bombs that sit on gems. Each bomb is tracked in bombList by its gem's uid rather than by
 * cell, so it follows the gem as blocks move. SetEnemyAttackParam fixes the count, power and
 * element for the next placements. On the first UpdateField of a turn, each bomb is found again
 * with FindBlock and counts down. It then either explodes, by queuing its block in
 * enemyAttackBlockselList, or hops to a random free neighbour. Deleting a bomb's gem disarms it,
 * AddTurn delays every bomb, and Restore rebuilds the effects after a resume.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移動爆弾: 爆弾が敵ターンごとに隣の宝石へ移りながらカウントを減らし, 0 で爆発してパーティにダメージ.
/// 爆弾の宝石を消せば解除できる.
/// </summary>
public class EnemyAttackMovingBomb : EnemyAttack
{
	// 爆弾情報は置く爆弾と同じもの (中断データにも保存する)
	public class BombInfo : EnemyAttackBlockBomb.bombInfo
	{
		public BombInfo()
		{
		}

		public BombInfo(BombInfo info) : base(info)
		{
		}
	}

	public List<BombInfo> bombList = new List<BombInfo>();

	private GameObject pfEffect;
	private int bombCount = 3;
	private int bombPower;
	private ELEMENT bombElement = ELEMENT.NONE;
	private int px, py;

	public EnemyAttackMovingBomb()
	{
	}

	~EnemyAttackMovingBomb()
	{
	}

	public override void Init()
	{
		pfEffect = Resources.Load("INGame/Gem_Bom_move") as GameObject;
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.MOVING_BOMB; }
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A param of 0 or less falls back to 3: param 5 gives 5, and param 0 gives 3.
		bombCount = (0 < param) ? param : 3;
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
		bombPower = (enemy != null) ? enemy.BaseAttack : 0;
		// An explicit element wins. With ELEMENT.NONE the enemy's element is used, or NONE when no
		// enemy is found.
		bombElement = (elem != ELEMENT.NONE) ? elem : ((enemy != null) ? enemy.Element : ELEMENT.NONE);
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		if (!canPut(block))
		{
			return;
		}
		BombInfo info = new BombInfo();
		info.Count = bombCount;
		info.power = bombPower;
		info.element = bombElement;
		put(info, block, x, y);
		bombList.Add(info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_set");
	}

	private bool canPut(BlockObject block)
	{
		// A gem takes a bomb only if it is normal and Test does not report the combined bomb and
		// lock flags. The same check keeps a moving bomb off another bomb.
		return block != null && block.IsNormal()
			&& !block.Test(BlockObject.BLOCK_STATUS.BLOCK_BOMB | BlockObject.BLOCK_STATUS.BLOCK_LOCK);
	}

	private void put(BombInfo info, BlockObject block, int x, int y)
	{
		info.uid = block.uid;
		info.effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop, pfEffect);
		info.effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		info.effect.transform.localScale = Vector3.one;
		block.SetEffect(this, info.effect, true);
		// canPut checks this flag, so one gem never holds two bombs.
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
		info.updateNumber();
	}

	private void take(BombInfo info, BlockObject block)
	{
		block.RemoveEffect(this, true);
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_BOMB);
	}

	public override bool UpdateField()
	{
		if (b_done)
		{
			// b_done lets only the first call count down; further calls return false until b_done
			// is cleared.
			return false;
		}
		b_done = true;

		bool bExplosion = false;
		// Runs backwards because entries are removed inside the loop.
		for (int i = bombList.Count - 1; i >= 0; i--)
		{
			BombInfo info = bombList[i];
			if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				bombList.RemoveAt(i);
				continue;
			}
			BlockObject block = getBlock(px, py);
			// The count is decremented before the test, so a count of 3 becomes 2, then 1, and the
			// bomb explodes on the third turn.
			if (--info.Count <= 0)
			{
				// 爆発
				take(info, block);
				block.enemy_power = info.power;
				block.enemy_element = info.element;
				// The exploding block carries the bomb's power and element and is queued for the
				// field to resolve.
				SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
				bombList.RemoveAt(i);
				bExplosion = true;
				continue;
			}

			// 上下左右の置ける宝石へ移動 (無ければその場)
			List<BlockObject> next = new List<BlockObject>();
			// Checks left, right, up and down; only in-range neighbours that pass canPut are
			// candidates.
			int[,] dir = { { -1, 0 }, { 1, 0 }, { 0, -1 }, { 0, 1 } };
			for (int d = 0; d < 4; d++)
			{
				int nx = px + dir[d, 0];
				int ny = py + dir[d, 1];
				if (SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange(nx, ny) && canPut(getBlock(nx, ny)))
				{
					next.Add(getBlock(nx, ny));
				}
			}
			if (0 < next.Count)
			{
				BlockObject dst = next[Random.Range(0, next.Count)];
				take(info, block);
				put(info, dst, dst.GetX(), dst.GetY());
			}
			else
			{
				// When no neighbour qualifies, the bomb stays and only its number is refreshed.
				// When the bomb moves, put refreshes the number instead.
				info.updateNumber();
			}
		}
		if (bExplosion)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_explosion");
		}
		return bExplosion;
	}

	public override void AddTurn(int turn)
	{
		foreach (BombInfo info in bombList)
		{
			// Example: a bomb at 1 given AddTurn(2) shows 3.
			info.Count += turn;
			info.updateNumber();
		}
	}

	// 爆弾の宝石が消されたら解除
	public override void CheckBlockDelete(int x, int y)
	{
		BlockObject block = getBlock(x, y);
		BombInfo info = (block != null) ? bombList.Find(b => b.uid == block.uid) : null;
		if (info != null)
		{
			// Disarms the bomb with no explosion and no damage.
			take(info, block);
			bombList.Remove(info);
		}
	}

	public override void Restore()
	{
		for (int i = bombList.Count - 1; i >= 0; i--)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, bombList[i].uid))
			{
				// put rebuilds the effect and the flag on the gem's current cell, while bombs
				// whose gem is gone are dropped.
				put(bombList[i], getBlock(px, py), px, py);
			}
			else
			{
				bombList.RemoveAt(i);
			}
		}
	}
}
