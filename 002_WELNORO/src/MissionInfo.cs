using System;
using System.Collections.Generic;

/// <summary>
/// ミッション 1 件 (通常・デイリー・期間). ミッション一覧APIの返信から作る.
/// </summary>
public class MissionInfo
{
	public enum Type
	{
		Normal = 0,
		Daily,
		Term,
	}

	// 未達成, 達成 (報酬未受取), 報酬受取済み
	public enum Status
	{
		None = 0,
		Cleared,
		Recieved,
	}

	// 一覧の表示状態 (Status の値に「未読の未達成」を加えたもの)
	public enum StatusType
	{
		None = 0,
		Cleared,
		Recieved,
		NewNone,
	}

	public enum Kind
	{
		StageCleared = 1,
		MastersStageCleared,
		ChallengersStageCleared,
		BrowseLobi,
	}

	public enum StageType
	{
		Normal = 0,
		Special,
		Weekly,
		DreamMasters,
	}

	public class Progress
	{
		public int comp;
		public int total;
	}

	public int			missionId;
	public int			missionDay;
	public Type			missionType;
	public Kind			missionKind;
	public int			missionParam1;
	public StageType	stageIdType;
	public string		missionTitle;
	public string		rewardTitle;
	public Status		status;
	public Progress		progress = new Progress();
	public List<MissionReward> rewardList = new List<MissionReward>();
	public DateTime		endAt;
	public bool			canDisplay = true;
	public string		browseUrl;
	public bool			isBrowseMission;
}
