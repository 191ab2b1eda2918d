/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always MOVING_BOMB.
/// </summary>
public class GuardEnemyAttack_MovingBomb : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.MOVING_BOMB;
		}
	}
}
