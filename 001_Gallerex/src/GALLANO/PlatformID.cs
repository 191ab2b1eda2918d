namespace Gallerex.GALLANO
{

/// <summary>
/// プラットフォームを表す値のリストです。
/// </summary>
public enum PlatformID
{
	/// <summary>
	/// Gallerex
	/// </summary>
	Gallerex = 1,
	
	/// <summary>
	/// Facebook
	/// </summary>
	Facebook = 2,

	/// <summary>
	/// Facebookの別名
	/// </summary>
	FACEBOOK = Facebook,
}
}
