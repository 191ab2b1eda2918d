/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always HEAVY.
/// </summary>
public class GuardEnemyAttack_Heavy : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.HEAVY;
		}
	}
}
