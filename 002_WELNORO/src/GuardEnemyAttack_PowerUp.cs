/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always POWER_UP.
/// </summary>
public class GuardEnemyAttack_PowerUp : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.POWER_UP;
		}
	}
}
