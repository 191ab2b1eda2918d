/*
 * Fetches the normal mission lists with a GET and keeps them in Data, whose lists start empty.
 * Done replaces Data on every reply, forwards time, token and result code, and succeeds only on
 * SCAPI.RESULT.OK. IsShowBadge ignores these lists and reads the summary API's reward flag
 * instead. It stays false while the summary's Data is null.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 通常ミッション一覧APIアクセスクラス.
/// 報酬未受取 (USER_MISSION_LIST) と受取済み (RECEIVED_USER_MISSION_LIST) のミッションを受け取る。
/// </summary>
public class SCAPI_MissionList_Normal : SCAPI_Base
{
	[System.Serializable]
	public class MissionList
	{
		public int					RESULT;
		public List<MissionInfo>	USER_MISSION_LIST = new List<MissionInfo>();
		public List<MissionInfo>	RECEIVED_USER_MISSION_LIST = new List<MissionInfo>();
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;
	}

	/// <summary>
	/// 最初の返信までは空の一覧
	/// </summary>
	public static MissionList Data = new MissionList();

	/// <summary>
	/// 受け取れる通常ミッション報酬があるか (サマリーの達成数で見る)
	/// </summary>
	public static bool IsShowBadge()
	{
		return SCAPI_SummaryInfomation.Data != null && SCAPI_SummaryInfomation.hasUnrecievedReward_Normal;
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/mission/list/normal/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<MissionList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == (int)SCAPI.RESULT.OK;
	}
}
