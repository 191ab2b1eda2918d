/*
 * Turns a block whose element is a dust element into an enemy-attack block. setAttackBlock clears
 * the block's effect, sets BLOCK_ENEMY_ATTACK and plays a sound. SetEnemyAttack then stamps the
 * enemy's guid, power and element on it and queues it in the field's enemyAttackBlockselList.
 */
using UnityEngine;
/**
 * 属性犯される敵攻撃スキル
 */
public class EnemyAttackDustAttack : EnemyAttack
{
	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackDustAttack() : base()
	{
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackDustAttack(){}
	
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

		// 属性汚染じゃなかったら処理しない
		if ( !ElementUtil.IsDust( block.getElement() ) )
			return;

		block.enemy_guid = enemy_guid;

		// 攻撃
		setAttackBlock( block );
		
		// Only blocks that carry the attack flag after setAttackBlock are given the enemy's values
		// and queued.
		if ( block != null && block.Test( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK ) )
		{
			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );

			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );
		}
	}
}
