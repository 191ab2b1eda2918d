using UnityEngine;

/// <summary>
/// ガード. The marked gems become the enemy's guard gems (BLOCK_LOCK with BLOCK_GUARD and the enemy's
/// guid, hit_count 0 as PlayData restores them): while one is on the board the enemy takes no damage
/// (EnemyAttackManager.IsEnemyGuard). They can still be linked, and a guard gem goes when it is broken.
/// </summary>
public class EnemyAttackGuard : EnemyAttack
{
	protected int power;	//!< 攻撃パラメータ (パワーアップの上がる％)

	// ブロックに付ける状態
	protected virtual BlockObject.BLOCK_STATUS status
	{
		get { return BlockObject.BLOCK_STATUS.BLOCK_GUARD; }
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		power = param;
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		BlockObject block = getBlock(x, y);
		if (!block.IsNormal())
		{
			return;
		}
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_LOCK | status);
		block.hit_count = 0;
		block.enemy_guid = enemy_guid;
		block.enemy_power = power;
		Restore(block, x, y);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockAppear", 0);
	}

	public override void CheckBlockDelete(int x, int y)
	{
		BlockObject block = getBlock(x, y);
		if (block.Test(status))
		{
			block.RemoveEffect(this, true);
			block.Clear(BlockObject.BLOCK_STATUS.BLOCK_LOCK | status);
		}
	}

	// 表示はロックのエフェクト
	public override void Restore(BlockObject block, int x, int y)
	{
		GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK, null);
		effect.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop.transform;
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;
		block.SetEffect(this, effect, true);
	}
}
