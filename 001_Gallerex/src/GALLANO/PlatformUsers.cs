using System.Collections.Generic;

namespace Gallerex.GALLANO
{
/// <summary>
/// 使用者情報。
/// </summary>
public struct PlatformUsers
{
	/// <summary>
	/// 共通使用者ID。
	/// </summary>
	public long cuid;

	/// <summary>
	/// プラットフォーム使用者ID。
	/// </summary>
	public Dictionary<long, string> pfuids;
	
	/// <summary>
	/// アプリ使用者ID。
	/// </summary>
	public string appuid;
}
}
