/*
 * Logs the user in with a POST that has no body; the session ID and access token in the path are
 * all it sends. The parsed reply is kept in the static Data for later screens. It holds the
 * consecutive and total login day counts, cooperation counts and points, and whether the season
 * changed. It also holds the current season's grade change with its level-up rewards, and the
 * ranking stages taken part in with their placings and prize lists. Done replaces Data on every
 * reply, failed ones included, and forwards the server time, regenerated token and result code to
 * the base class. It returns true only for RESULT 1.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ログインAPIアクセスクラス.
/// ログイン日数、連携ボーナス、グレード・シーズンの変化、結果の出たランキングステージを受け取る。
/// ログインボーナスの付与済み日数 (SaveData.LoginBonusCount) はログインボーナス画面が更新する。
/// </summary>
public class SCAPI_Login : SCAPI_Base
{
	[System.Serializable]
	public class _LOGIN_COUNT
	{
		public int cons;		// 連続ログイン日数
		public int accu;		// 累計ログイン日数
	}

	[System.Serializable]
	public class _COOPERATE_INFO
	{
		public int cooperate_friend;		// フレンドとして協力した回数
		public int cooperate_guest;			// ゲストとして協力した回数
		public int cooperate_reward_point;	// 協力ポイント
	}

	[System.Serializable]
	public class _diver_info
	{
		public int		id;
		public string	name;
	}

	[System.Serializable]
	public class _item_info
	{
		public string	item_name;
	}

	[System.Serializable]
	public class _gradeLevelUpRewardInfo
	{
		public int			item_category;
		public int			item_icon;
		public int			item_amount;
		public int			game_gem;
		public int			game_coin;
		public int			gacha_point;
		public _diver_info	diver_info;
		public _item_info	item_info;
	}

	[System.Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		public int								seasonId;
		public int								gradeLevelBefore;
		public int								gradeLevelAfter;
		/// <summary>
		/// Starts empty, so a reply that leaves this key out still yields an empty list instead of
		/// null.
		/// </summary>
		public List<_gradeLevelUpRewardInfo>	gradeLevelUpRewardInfo = new List<_gradeLevelUpRewardInfo>();
	}

	[System.Serializable]
	public class _prizeData
	{
		public int			reward_category;
		public int			reward_item_icon;
		public int			reward_item_id;
		public string		subject;
		public _diver_info	diver_info;
	}

	[System.Serializable]
	public class _RANKING_STAGE_PARTICIPATE_LIST_DATA
	{
		public int					ranking_number;
		public string				stage_name;
		public string				banner_url;
		public long					ranking_start_at;
		public long					ranking_end_at;
		public int					ranking;
		public int					group_id;
		public int					group_ranking;
		public long					high_score;
		public int					master_title_id;
		public string				master_title_name;
		public List<_prizeData>		prizeData = new List<_prizeData>();
		public List<_prizeData>		prizeDataGroup = new List<_prizeData>();
	}

	[System.Serializable]
	public class Login
	{
		public int											RESULT;
		public _LOGIN_COUNT									LOGIN_COUNT;
		public _COOPERATE_INFO								COOPERATE_INFO;
		public int											IS_SEASON_CHANGED;
		public _CURRENT_SEASON_GRADE_CHANGE_DATA			CURRENT_SEASON_GRADE_CHANGE_DATA;
		/// <summary>
		/// Also starts empty, so a reply without ranking stage results gives no entries rather than
		/// null.
		/// </summary>
		public List<_RANKING_STAGE_PARTICIPATE_LIST_DATA>	RANKING_STAGE_PARTICIPATE_LIST_DATA = new List<_RANKING_STAGE_PARTICIPATE_LIST_DATA>();
		public string										ACCESS_TOKEN_REGEN;
		public long											CURRENT_TIME;
	}

	/// <summary>
	/// Null until the first reply is parsed, so anything reading it before login has to check for
	/// null.
	/// </summary>
	public static Login Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/login/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Login>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
