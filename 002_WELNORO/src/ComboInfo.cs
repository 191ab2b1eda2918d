using System.Collections.Generic;

/// <summary>
/// One combo of a chain: a run of gems of one element, led by the multi gem that opened it, if
/// any.
/// </summary>
public class ComboInfo
{
	public ELEMENT element = ELEMENT.NONE;	//!< 繋げた宝石の属性（マルチ宝石だけなら NONE）
	public int num;							//!< 数える宝石の数（チャージ後は 0）
	public int heal_num;					//!< 数える回復宝石の数（チャージ後は 0）
	public int multi_level;					//!< 先頭のマルチ宝石の強化値
	public List<BlockObject> blocks = new List<BlockObject>();

	/// <summary>
	/// 先頭のマルチ宝石の強化値. 0 より大きいとコンボとして数える.
	/// </summary>
	public int skillPow
	{
		get { return multi_level; }
	}
}
