/// <summary>
/// GuardEnemyAttack_StatusBase variant whose guardAttackType is always WEAK.
/// </summary>
public class GuardEnemyAttack_Weak : GuardEnemyAttack_StatusBase
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.WEAK;
		}
	}
}
