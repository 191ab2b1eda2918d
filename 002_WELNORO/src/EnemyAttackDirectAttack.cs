using UnityEngine;
/**
 * 直接攻撃敵攻撃スキル
 */
public class EnemyAttackDirectAttack : EnemyAttack
{
	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackDirectAttack() : base()
	{
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackDirectAttack(){}
	
	/**
	 * 更新処理
	 */
	public override void update()
	{
	}
}
