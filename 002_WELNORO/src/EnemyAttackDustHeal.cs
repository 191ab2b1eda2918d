/*
 * Turns a block with a dust element into an enemy-heal block that carries the enemy's heal amount
 * and element, and adds it to the field's enemyAttackBlockselList. setAttackBlock instead acts
 * only on PURPLE blocks, clearing the effect and playing a sound.
 */
using UnityEngine;
/**
 * 属性犯される敵攻撃スキル
 */
public class EnemyAttackDustHeal : EnemyAttack
{

	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackDustHeal() : base()
	{
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackDustHeal(){}
	
	/**
	 * 更新処理
	 */
	public override void update()
	{
	}

	/**
	 * 指定ブロック攻撃中
	 */
	private void setAttackBlock( BlockObject block )
	{
		if( block.getElement() != ELEMENT.PURPLE ) 
			return;

		// 万が一の為に
		block.ClearEffect();

		// ブロック削除
		block.Set( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL );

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
		if ( block != null && !block.Test( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL ) )
		{
			block.Set( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL );

			block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyHeal( enemy_guid );
			block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( enemy_guid );

			SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( block );

			SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent( null , 0 , 15 , true );
		}
	}
}
