/// <summary>
/// Names the gimmick that sits on a cell of the field, for the gimmick info popup.
/// </summary>
public static class TrapUtil
{
	public enum TRAP_TYPE
	{
		NONE = 0,
		LOCK,				//!< ロック
		GUARD,				//!< ガード
		POWER_UP,			//!< パワーアップ
		ENEMY_ATTACK,		//!< 敵の攻撃対象
		ENEMY_HEAL,			//!< 敵の回復対象
		WITCH_BREATHE,		//!< 魔女の吐息
		METEO,				//!< 隕石
		HEAVY,				//!< ヘビー
		ITEM,				//!< その他のアイテム
	}

	/// <summary>
	/// (x, y) のマスの仕掛け. 普通の宝石や空きマスは NONE.
	/// </summary>
	public static TRAP_TYPE GetTrapType(int x, int y, BlockObject block)
	{
		// A block whose own position is not (x, y) gives NONE, so a cell is named only by the
		// block that sits on it.
		if (block == null || block.GetX() != x || block.GetY() != y)
		{
			return TRAP_TYPE.NONE;
		}
		// The check order sets priority: element gimmicks first, then guard, power up, lock, enemy
		// heal, enemy attack and item. A block with several flags gets the first match.
		ELEMENT element = block.getElement();
		if (element.IsWitchBreathe())
		{
			return TRAP_TYPE.WITCH_BREATHE;
		}
		if (element.IsMeteo())
		{
			return TRAP_TYPE.METEO;
		}
		if (ElementUtil.IsHeavy(element))
		{
			return TRAP_TYPE.HEAVY;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))
		{
			return TRAP_TYPE.GUARD;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
		{
			return TRAP_TYPE.POWER_UP;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
		{
			return TRAP_TYPE.LOCK;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))
		{
			return TRAP_TYPE.ENEMY_HEAL;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK))
		{
			return TRAP_TYPE.ENEMY_ATTACK;
		}
		if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
		{
			return TRAP_TYPE.ITEM;
		}
		return TRAP_TYPE.NONE;
	}
}
