/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always BIGBOMB.
/// </summary>
public class GuardEnemyAttack_BigBomb : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.BIGBOMB;
		}
	}
}
