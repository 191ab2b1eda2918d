/*
 * Fetches the friend score ranking for one stage. Open sends a GET whose path ends with '/' and
 * ServerClient.currentStringParam after the session id and token. Done parses the reply into the
 * static Data, applies time, token and result code, and returns whether RESULT is 1. The reply
 * holds one FRIEND_SCORE_RANKING_LIST with a stage_id and a list of _ranking entries. Each entry
 * carries a user_id, play and clear counts, high score, stars and a five-slot party.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_StageInfoRanking : SCAPI_Base
{
	public static SCAPI_StageInfoRanking.StageInfoRanking Data;

	public SCAPI_StageInfoRanking()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet_SID(string.Concat("/game/stage/get/ranking/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN, "/", this.sc.currentStringParam));
	}

	public override bool Done(string res)
	{
		SCAPI_StageInfoRanking.Data = JsonMapper.ToObject<SCAPI_StageInfoRanking.StageInfoRanking>(res);
		this.UpdateTime(SCAPI_StageInfoRanking.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_StageInfoRanking.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_StageInfoRanking.Data.RESULT);
		if (SCAPI_StageInfoRanking.Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only id, level and skill level are kept for each diver here, fewer fields than in the
	/// special ranking replies.
	/// </summary>
	[Serializable]
	public class _diver_info
	{
		public int diverId;

		public int diverLevel;

		public int diverSkillLevel;

		public _diver_info()
		{
		}
	}

	public class _party_info
	{
		public SCAPI_StageInfoRanking._diver_info diver1;

		public SCAPI_StageInfoRanking._diver_info diver2;

		public SCAPI_StageInfoRanking._diver_info diver3;

		public SCAPI_StageInfoRanking._diver_info diver4;

		public SCAPI_StageInfoRanking._diver_info diver5;

		public _party_info()
		{
		}
	}

	public class _ranking
	{
		public int user_id;

		public int stage_id;

		public int play_count;

		public int no_continue_clear_count;

		public int continue_clear_count;

		public long high_score;

		public int min_clear_turn;

		public int total_clear_turn;

		public int stars;

		public SCAPI_StageInfoRanking._party_info party_info;

		public _ranking()
		{
		}
	}

	public class _FRIEND_SCORE_RANKING_LIST
	{
		public int stage_id;

		public List<SCAPI_StageInfoRanking._ranking> ranking;

		public _FRIEND_SCORE_RANKING_LIST()
		{
		}
	}

	public class StageInfoRanking
	{
		public int RESULT;

		public SCAPI_StageInfoRanking._FRIEND_SCORE_RANKING_LIST FRIEND_SCORE_RANKING_LIST;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;

		public StageInfoRanking()
		{
		}
	}
}
