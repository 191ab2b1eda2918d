using System;
using System.Collections.Generic;

/// <summary>
/// ミッション一件 (SCAPI_MissionList_Normal / _Term の一覧の要素).
/// 一覧の返信をそのまま読む。ステータスと種類の値はミッション画面のトグルの番号でもある
/// </summary>
[Serializable]
public class MissionInfo
{
	/// <summary>
	/// ミッションの種別 (toggleMissionType の番号)
	/// </summary>
	public enum Type
	{
		Normal,
		Daily,
		Term,
	}

	/// <summary>
	/// 達成条件の種類. StageCleared は missionParam1 のステージをクリアする
	/// </summary>
	public enum Kind
	{
		StageCleared = 1,
		MastersStageCleared,
		ChallengersStageCleared,
		BrowseLobi,
	}

	/// <summary>
	/// 状態 (toggleMissionStatus の番号)
	/// </summary>
	public enum Status
	{
		None,		// 未達成
		Cleared,	// 達成 (報酬未受取)
		Recieved,	// 報酬受取済み
	}

	/// <summary>
	/// Status のあとに続くトグルの番号. 未達成でまだ見ていないもの
	/// </summary>
	public enum StatusType
	{
		NewNone = Status.Recieved + 1,
	}

	/// <summary>
	/// 対象ステージの種類 (ステージへ移動するときの画面)
	/// </summary>
	public enum StageType
	{
		Normal,
		Special,
		Weekly,
		DreamMasters,
	}

	/// <summary>
	/// 進み具合. total が 0 なら表示しない
	/// </summary>
	[Serializable]
	public class Progress
	{
		public int comp;
		public int total;
	}

	public int missionId;
	public int missionDay;						// 期間・デイリーミッションの日
	public Type missionType;
	public Kind missionKind;
	public int missionParam1;					// StageCleared ならステージID
	public StageType stageIdType;
	public string missionTitle;
	public string rewardTitle;
	public string browseUrl;					// 閲覧ミッションで開くページ
	public Status status;
	public Progress progress = new Progress();
	public List<MissionReward> rewardList = new List<MissionReward>();
	public long endTime;						// 期限 (サーバ時刻, ミリ秒)

	/// <summary>
	/// 表示できるか (期限切れで false)
	/// </summary>
	public bool canDisplay = true;

	/// <summary>
	/// 期限 (UTC)
	/// </summary>
	public DateTime endAt
	{
		get { return DateTimeOffset.FromUnixTimeMilliseconds(endTime).UtcDateTime; }
	}

	/// <summary>
	/// 閲覧ミッション (タップでページを開いて達成する)
	/// </summary>
	public bool isBrowseMission
	{
		get { return missionKind == Kind.BrowseLobi || !string.IsNullOrEmpty(browseUrl); }
	}
}
