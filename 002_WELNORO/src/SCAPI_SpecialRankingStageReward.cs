/*
 * Fetches the prize lists for one ranking stage. Open posts to a path of session id, '@', access
 * token, '/' and ServerClient.currentStringParam. Done registers the int-to-long importer, parses
 * into the static Data, applies time, token and result code, then runs OnSuccess or OnError
 * depending on whether RESULT is 1. Both prize lists reuse
 * SCAPI_SpecialRankingStageDetail.StagePrizeList.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_SpecialRankingStageReward : SCAPI_Base
{
	public static SCAPI_SpecialRankingStageReward.RewardList Data;

	public SCAPI_SpecialRankingStageReward()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost_SID(string.Concat("/rankingstage/detail/get/reward/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN, "/", this.sc.currentStringParam), null);
	}

	public override bool Done(string res)
	{
		JsonMapper.RegisterImporter<int, long>((int input) => Convert.ToInt64(input));
		SCAPI_SpecialRankingStageReward.Data = JsonMapper.ToObject<SCAPI_SpecialRankingStageReward.RewardList>(res);
		this.UpdateTime(SCAPI_SpecialRankingStageReward.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_SpecialRankingStageReward.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_SpecialRankingStageReward.Data.RESULT);
		if (SCAPI_SpecialRankingStageReward.Data.RESULT == 1)
		{
			DelegateExtension.Exec(OnSuccess);
			return true;
		}
		DelegateExtension.Exec(OnError);
		return false;
	}

	[Serializable]
	public class RewardList
	{
		public int RESULT;

		public string ERROR_MESSAGE;

		public long CURRENT_TIME;

		public string ACCESS_TOKEN_REGEN;

		public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_ALL;

		public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_GROUP;

		public RewardList()
		{
		}

		/// <summary>
		/// Shallow copy: the two prize lists and their entries are shared with the source.
		/// </summary>
		public SCAPI_SpecialRankingStageReward.RewardList Clone()
		{
			return (SCAPI_SpecialRankingStageReward.RewardList)base.MemberwiseClone();
		}
	}
}
