using UnityEngine;

/// <summary>
/// 破壊 (break_point, allbreak). The enemy breaks into the turn order: the enemy turn is played again
/// param times (at least once) before the player's turn; GameFieldObject counts ExtraTurn down and
/// stops when the acting enemy (ExtraTurnEnemyGUID) has fallen.
/// </summary>
public class EnemyAttackBreak : EnemyAttack
{
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		EnemyAttackManager manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
		manager.ExtraTurn = Mathf.Max(param, 1);
		manager.ExtraTurnEnemyGUID = enmy_guid;
	}
}
