/*
 * Marks any block at the given cell as an enemy-attack block, with no element check, clearing its
 * effect and playing a sound. It then gives the block the enemy's guid, power and element, resets
 * its break state and adds it to the field's enemyAttackBlockselList.
 */
using UnityEngine;
/**
 * 宝石持ち去り攻撃スキル
 */
public class EnemyAttackGemAttack : EnemyAttack
{
	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackGemAttack() : base()
	{
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackGemAttack(){}
	
	/**
	 * 更新処理
	 */
	public override void update()
	{
	}

	/**
	 * 指定ブロックを攻撃中にする
	 */
	private void setAttackBlock( BlockObject block )
	{
		// 万が一の為に
		block.ClearEffect();

		// ブロック削除
		block.Set( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK );

		// サウンド
		SoundManager.Instance.PlaySE( "EneSkill_dustheel_move" );
	}

	/**
	 * 敵攻撃をセットする
	 */
	public override void SetEnemyAttack( int x , int y , int enemy_guid )
	{
		BlockObject block = getBlock( x , y );

		block.enemy_guid = enemy_guid;

		// 攻撃
		setAttackBlock( block );
		
		// Only a block that holds the attack flag is given the enemy's values and queued.
		if ( block != null && block.Test( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK ) )
		{
			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );
			block.ResetBreakBlock();
			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );
		}
	}
}
