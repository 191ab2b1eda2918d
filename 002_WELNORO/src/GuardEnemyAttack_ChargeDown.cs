/// <summary>
/// GuardEnemyAttack_StatusBase variant whose guardAttackType is always CHARGE_DOWN.
/// </summary>
public class GuardEnemyAttack_ChargeDown : GuardEnemyAttack_StatusBase
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.CHARGE_DOWN;
		}
	}
}
