/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always POISON.
/// </summary>
public class GuardEnemyAttack_Poison : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.POISON;
		}
	}
}
