/// <summary>
/// GuardEnemyAttack_StatusBase variant whose guardAttackType is always HYPNOSIS.
/// </summary>
public class GuardEnemyAttack_Hypnosis : GuardEnemyAttack_StatusBase
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.HYPNOSIS;
		}
	}
}
