namespace Gallerex.GALLANO
{

/// <summary>
///年齢、限度額制限構造体。
/// </summary>
public struct PurchaseLimit
{
	///<summary>
	/// 年齢。
	/// 0：成人。
	/// 1以上：１ヶ月後の年齢。
	/// 日本における、未成年者として扱われる18歳未満は1から17に当たる。
	///</summary>
	public long Age;
	
	/// <summary>
	/// 限度額。0の場合は無制限。単位は円。
	///</summary>
	public long Limit;
}
}
