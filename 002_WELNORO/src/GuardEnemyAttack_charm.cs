/// <summary>
/// GuardEnemyAttack_StatusBase variant whose guardAttackType is always CHARM.
/// </summary>
public class GuardEnemyAttack_Charm : GuardEnemyAttack_StatusBase
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.CHARM;
		}
	}
}
