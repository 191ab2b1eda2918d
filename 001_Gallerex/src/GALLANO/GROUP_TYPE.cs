namespace Gallerex.GALLANO
{
/// <summary>
/// 商品グループタイプの定義。
/// </summary>
public enum GROUP_TYPE
{
	/// <summary>
	/// 期間指定なしのグループ。<br/>
	/// いつでも回数無制限に購入可能。
	/// </summary>
	DEFAULT = 0,

	/// <summary>
	/// 期間指定ありのグループ。<br/>
	/// 期間内のみ指定回数購入可能。
	/// </summary>
	TARGET_TIME = 1,

	/// <summary>
	/// 購入日から指定日数のみ購入できるグループ。
	/// </summary>
	PERIOD = 2,

	/// <summary>
	/// DEFAULTの別名（期間指定なし）。
	/// </summary>
	NORMAL = DEFAULT,
	PRODUCT_GROUP_TYPE_ZERO = DEFAULT,

	/// <summary>
	/// TARGET_TIMEの別名（期間指定ありのイベント商品）。
	/// </summary>
	EVENT = TARGET_TIME,

	/// <summary>
	/// PERIODの別名。
	/// </summary>
	PRODUCT_GROUP_TYPE_PERIOD = PERIOD
}
}
