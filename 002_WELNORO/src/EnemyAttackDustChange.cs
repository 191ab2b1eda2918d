/*
 * Starts turning a normal-coloured block into a PURPLE one. setAttackBlock shows a change effect
 * at the block's world position and plays a sound. It also registers cbChangeDust as a field event
 * with a delay value of 30, and that event performs the actual change later.
 */
using UnityEngine;
/**
 * 属性犯される敵攻撃スキル
 */
public class EnemyAttackDustChange : EnemyAttack
{
	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackDustChange() : base()
	{
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackDustChange(){}
	
	/**
	 * 更新処理
	 */
	public override void update()
	{
	}
	private void cbChangeDust( int param )
	{
		// param is the block's packed coordinates, unpacked back into x and y.
		GameSystem.Instance.field.GemManager.ChangeBlock( BlockObject.UnPackedX( param ) , BlockObject.UnPackedY( param ) , ELEMENT.PURPLE , false );
	}

	/**
	 * 指定ブロックを攻撃中にする
	 */
	private void setAttackBlock( BlockObject block )
	{
		// 普通の色じゃなかったらなにもしない
		if( !block.IsNormal() )
			return;

		int gridX = block.GetX();
		int gridY = block.GetY();
		Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint( gridX, gridY );
		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.GEM_CHANGE_DUST, pos, ELEMENT.WHITE );

		// ブロック変換
		GameSystem.Instance.field.SetEvent( cbChangeDust, block.PackedXY(), 30, true );

		// サウンド
		SoundManager.Instance.PlaySE( "EneSkill_changedust" );
	}

	/**
	 * 敵攻撃をセットする
	 */
	public override void SetEnemyAttack( int x , int y , int enemy_guid )
	{
		setAttackBlock( getBlock( x , y ) );
	}
}
