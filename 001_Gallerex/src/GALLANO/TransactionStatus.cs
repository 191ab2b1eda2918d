namespace Gallerex.GALLANO
{

/// <summary>
/// 商品購入状態.
/// </summary>
public enum TransactionStatus
{
	/// <summary>
	/// RESTART購入中.
	/// </summary>
	NONE = 0,

	/// <summary>
	///RESTART購入が完了.
	/// </summary>
	PURCHASED = 1,

	/// <summary>
	/// NONEの別名：購入処理中（ContinuePurchaseで再開できる）.
	/// </summary>
	Proceeded = NONE,
}
}
