/*
 * Fetches the list of grade seasons with a GET whose path carries the session ID and access token,
 * and keeps the parsed reply in the static Data. Done replaces Data with the parsed JSON on every
 * reply, failed ones included. It passes the server time, the regenerated token and the result
 * code to the base class, and succeeds only when RESULT is 1.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// グレードのシーズン一覧 (ゲームデータ) 取得APIアクセスクラス.
/// </summary>
public class SCAPI_GameDataGradeSeason : SCAPI_Base
{
	[System.Serializable]
	public class _gameDataGradeSeason
	{
		public int		season_id;
		public string	season_name;
		public long		season_start_at;
		public long		season_end_at;
		public int		change_base_season_id;	// グレードを引き継ぐ元のシーズン
	}

	[System.Serializable]
	public class _GAME_DATA
	{
		public List<_gameDataGradeSeason> gameDataGradeSeason = new List<_gameDataGradeSeason>();
	}

	[System.Serializable]
	public class GradeSeason
	{
		public int			RESULT;
		public _GAME_DATA	GAME_DATA = new _GAME_DATA();
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}

	/// <summary>
	/// Created up front with an empty list, so lookups before the first reply find nothing.
	/// </summary>
	public static GradeSeason Data = new GradeSeason();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/gamedata/gradeseason/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<GradeSeason>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
