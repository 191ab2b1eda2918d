/// <summary>
/// ゲームサーバAPIの返信コード.
/// </summary>
public class SCAPI
{
	/// <summary>
	/// 返信の RESULT
	/// </summary>
	public enum RESULT
	{
		NONE								= 0,		// 未受信
		OK									= 1,		// 成功
		ERROR_DUPLICATE_FRIEND_REQUEST		= -3005,	// 既に申請済み
		ERROR_DUPLICATE_FRIEND_DECISION		= -3017,	// 相手から申請済み
		ERROR_DUPLICATE_FRIEND				= -9991,	// 既にフレンド
	}
}
