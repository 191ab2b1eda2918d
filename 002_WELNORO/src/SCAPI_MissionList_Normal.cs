using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// 通常ミッション一覧取得APIアクセスクラス.
/// 未受取 (USER_MISSION_LIST) と受取済み (RECEIVED_USER_MISSION_LIST) の一覧を MissionInfo にする.
/// </summary>
public class SCAPI_MissionList_Normal : SCAPI_Base
{
	[System.Serializable]
	public class _USER_MISSION
	{
		public int		mission_id;
		public int		mission_day;
		public int		mission_kind;
		public int		mission_param1;
		public int		stage_id_type;
		public string	title;
		public string	reward_title;
		public int		target;
		public int		progress;
		public int		status;
		public int		reward_category;
		public int		reward_item_id;
		public int		reward_item_icon;
		public int		reward_amount;
		public long		end_at;
		public string	browse_url;
	}

	[System.Serializable]
	public class MissionList
	{
		public int					RESULT;
		public List<_USER_MISSION>	USER_MISSION_LIST = new List<_USER_MISSION>();
		public List<_USER_MISSION>	RECEIVED_USER_MISSION_LIST = new List<_USER_MISSION>();
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;
	}

	public class MissionData
	{
		public List<MissionInfo> USER_MISSION_LIST = new List<MissionInfo>();
		public List<MissionInfo> RECEIVED_USER_MISSION_LIST = new List<MissionInfo>();
	}

	/// <summary>
	/// Empty lists until the first reply.
	/// </summary>
	public static MissionData Data = new MissionData();

	/// <summary>
	/// 受け取れる報酬がある (達成して未受取のミッションがある) か.
	/// </summary>
	public static bool IsShowBadge()
	{
		return Data.USER_MISSION_LIST.Any(x => x.status == MissionInfo.Status.Cleared);
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/mission/list/normal/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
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
		Data.USER_MISSION_LIST = ToInfo(list.USER_MISSION_LIST, MissionInfo.Type.Normal, false);
		Data.RECEIVED_USER_MISSION_LIST = ToInfo(list.RECEIVED_USER_MISSION_LIST, MissionInfo.Type.Normal, true);
		return true;
	}

	/// <summary>
	/// 返信の行を MissionInfo にする. received の一覧は報酬受取済み.
	/// </summary>
	public static List<MissionInfo> ToInfo(List<_USER_MISSION> rows, MissionInfo.Type type, bool received)
	{
		ServerClient server = SingletonMonoBehaviour<ServerClient>.Instance;
		List<MissionInfo> list = new List<MissionInfo>();
		foreach (_USER_MISSION row in rows ?? new List<_USER_MISSION>())
		{
			MissionInfo info = new MissionInfo();
			info.missionId = row.mission_id;
			info.missionDay = row.mission_day;
			info.missionType = type;
			info.missionKind = (MissionInfo.Kind)row.mission_kind;
			info.missionParam1 = row.mission_param1;
			info.stageIdType = (MissionInfo.StageType)row.stage_id_type;
			info.missionTitle = row.title;
			info.rewardTitle = row.reward_title;
			info.status = received ? MissionInfo.Status.Recieved : (MissionInfo.Status)row.status;
			info.progress.comp = row.progress;
			info.progress.total = row.target;
			info.endAt = row.end_at > 0 ? server.GetDateTime(row.end_at) : DateTime.MaxValue;
			info.browseUrl = row.browse_url;
			info.isBrowseMission = !string.IsNullOrEmpty(row.browse_url) || info.missionKind == MissionInfo.Kind.BrowseLobi;
			MissionReward reward = new MissionReward();
			reward.reward_category = (SaveData.ITEM_CATEGORY)row.reward_category;
			reward.reward_item_id = row.reward_item_id;
			reward.reward_item_icon = row.reward_item_icon;
			reward.reward_item_amount = row.reward_amount;
			info.rewardList.Add(reward);
			list.Add(info);
		}
		return list;
	}
}
