/// <summary>
/// パワーアップ (特殊ブロックも同じ). The marked gems become the enemy's power-up gems (BLOCK_LOCK with
/// BLOCK_POWER_UP): each raises the enemy's attack by the attack's param % (enemy_power, read by
/// EnemyAttackManager.GetPowerUpRate) until it is broken.
/// </summary>
public class EnemyAttackPowerUp : EnemyAttackGuard
{
	protected override BlockObject.BLOCK_STATUS status
	{
		get { return BlockObject.BLOCK_STATUS.BLOCK_POWER_UP; }
	}
}
