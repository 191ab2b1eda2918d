/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always LOCK.
/// </summary>
public class GuardEnemyAttack_Lock : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.LOCK;
		}
	}
}
