/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always BOMB.
/// </summary>
public class GuardEnemyAttack_Bomb : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.BOMB;
		}
	}
}
