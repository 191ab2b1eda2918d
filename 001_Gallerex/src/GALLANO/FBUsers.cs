namespace Gallerex.GALLANO
{
/// <summary>
///使用者情報。
/// </summary>
public struct FBUsers
{
	/// <summary>
	/// 共通使用者ID。
	///</summary>
	public string pfuid;
	
	/// <summary>
	/// アプリ使用者ID。
	///</summary>
	public string fbappuid;
}
}
