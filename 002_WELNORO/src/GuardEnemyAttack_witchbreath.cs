/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always WITCHBREATHE.
/// </summary>
public class GuardEnemyAttack_WitchBreath : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.WITCHBREATHE;
		}
	}
}
