/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always GUARD.
/// </summary>
public class GuardEnemyAttack_Guard : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.GUARD;
		}
	}
}
