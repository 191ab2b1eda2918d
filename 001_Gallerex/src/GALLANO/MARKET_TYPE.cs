namespace Gallerex.GALLANO
{

/// <summary>
/// 対応マーケット。
/// </summary>
public enum MARKET_TYPE
{
	/// <summary>
	/// App Store。
	/// </summary>
	APP_STORE = 1,

	/// <summary>
	/// Google Play。
	/// </summary>
	GOOGLE_PLAY = 2
}
}
