/*
 * Sends a client score log to the server. Open posts ServerClient.currentDictionaryParam as the
 * request body. Done parses the reply into the static Data, applies its time, regenerated token
 * and result code, and reports success only when RESULT is 1. The reply carries nothing beyond
 * RESULT, the token and the time.
 */
using System;
using LitJson;

public class SCAPI_SpecialRankingScoreLog : SCAPI_Base
{
	public static SCAPI_SpecialRankingScoreLog.SpecialRankingScoreLog Data;

	public SCAPI_SpecialRankingScoreLog()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost_SID("/log/client/score/", this.sc.currentDictionaryParam);
	}

	public override bool Done(string res)
	{
		SCAPI_SpecialRankingScoreLog.Data = JsonMapper.ToObject<SCAPI_SpecialRankingScoreLog.SpecialRankingScoreLog>(res);
		this.UpdateTime(SCAPI_SpecialRankingScoreLog.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_SpecialRankingScoreLog.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_SpecialRankingScoreLog.Data.RESULT);
		if (SCAPI_SpecialRankingScoreLog.Data.RESULT == 1)
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Field layout of one score log record; stage_score_history is kept as a single string rather
	/// than a list.
	/// </summary>
	[Serializable]
	public class _SCORE_LOG_INFO
	{
		public int session_id;

		public int stage_type;

		public int start_log_id;

		public int stage_score;

		public string stage_score_history;

		public _SCORE_LOG_INFO()
		{
		}
	}

	[Serializable]
	public class SpecialRankingScoreLog
	{
		public int RESULT;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;

		public SpecialRankingScoreLog()
		{
		}
	}
}
