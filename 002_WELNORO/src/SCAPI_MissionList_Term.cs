using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// 期間・デイリーミッション一覧取得APIアクセスクラス.
/// 行の形は通常ミッションと同じ. mission_day のある行はデイリー.
/// </summary>
public class SCAPI_MissionList_Term : SCAPI_Base
{
	[System.Serializable]
	public class MissionList
	{
		public int RESULT;
		public List<SCAPI_MissionList_Normal._USER_MISSION> USER_TERM_MISSION_LIST = new List<SCAPI_MissionList_Normal._USER_MISSION>();
		public List<SCAPI_MissionList_Normal._USER_MISSION> RECEIVED_USER_TERM_MISSION_LIST = new List<SCAPI_MissionList_Normal._USER_MISSION>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public class MissionData
	{
		public List<MissionInfo> USER_TERM_MISSION_LIST = new List<MissionInfo>();
		public List<MissionInfo> RECEIVED_USER_TERM_MISSION_LIST = new List<MissionInfo>();
	}

	/// <summary>
	/// Empty lists until the first reply.
	/// </summary>
	public static MissionData Data = new MissionData();

	public static bool IsShowBadge()
	{
		return Data.USER_TERM_MISSION_LIST.Any(x => x.status == MissionInfo.Status.Cleared);
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/mission/list/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		MissionList list = JsonMapper.ToObject<MissionList>(res);
		UpdateTime(list.CURRENT_TIME);
		UpdateToken(list.ACCESS_TOKEN_REGEN);
		ResultCode(list.RESULT);
		if (list.RESULT != 1)
		{
			return false;
		}
		Data = new MissionData();
		Data.USER_TERM_MISSION_LIST = Split(list.USER_TERM_MISSION_LIST, false);
		Data.RECEIVED_USER_TERM_MISSION_LIST = Split(list.RECEIVED_USER_TERM_MISSION_LIST, true);
		return true;
	}

	private static List<MissionInfo> Split(List<SCAPI_MissionList_Normal._USER_MISSION> rows, bool received)
	{
		List<MissionInfo> list = new List<MissionInfo>();
		foreach (SCAPI_MissionList_Normal._USER_MISSION row in rows ?? new List<SCAPI_MissionList_Normal._USER_MISSION>())
		{
			MissionInfo.Type type = row.mission_day > 0 ? MissionInfo.Type.Daily : MissionInfo.Type.Term;
			list.AddRange(SCAPI_MissionList_Normal.ToInfo(new List<SCAPI_MissionList_Normal._USER_MISSION> { row }, type, received));
		}
		return list;
	}
}
