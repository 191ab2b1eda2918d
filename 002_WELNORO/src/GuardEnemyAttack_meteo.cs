/// <summary>
/// GuardEnemyAttack_Base variant whose guardAttackType is always METEO.
/// </summary>
public class GuardEnemyAttack_Meteo : GuardEnemyAttack_Base
{
	protected override EnemyAttackManager.ATTACK_TYPE guardAttackType
	{
		get
		{
			return EnemyAttackManager.ATTACK_TYPE.METEO;
		}
	}
}
