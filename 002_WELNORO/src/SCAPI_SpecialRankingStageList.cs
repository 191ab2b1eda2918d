/*
 * Fetches the list of open ranking stages, split into MASTERS and MINOR lists plus one banner per
 * category, and keeps the reply in the static Data. Open posts to a path built only from the
 * session id, '@' and the access token. Done registers the int-to-long importer, parses the reply,
 * applies time, token and result code, and runs OnSuccess when RESULT is 1, otherwise OnError.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_SpecialRankingStageList : SCAPI_SpecialRankingStageBase
{
	public static SCAPI_SpecialRankingStageList.RankingList Data;

	public SCAPI_SpecialRankingStageList()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost_SID(string.Concat("/rankingstage/list/get/open/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN), null);
	}

	public override bool Done(string res)
	{
		JsonMapper.RegisterImporter<int, long>((int input) => Convert.ToInt64(input));
		SCAPI_SpecialRankingStageList.Data = JsonMapper.ToObject<SCAPI_SpecialRankingStageList.RankingList>(res);
		this.UpdateTime(SCAPI_SpecialRankingStageList.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_SpecialRankingStageList.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_SpecialRankingStageList.Data.RESULT);
		if (SCAPI_SpecialRankingStageList.Data.RESULT == 1)
		{
			DelegateExtension.Exec(OnSuccess);
			return true;
		}
		DelegateExtension.Exec(OnError);
		return false;
	}

	public class RankingList
	{
		public int RESULT;

		public string ERROR_MESSAGE;

		public long CURRENT_TIME;

		public string ACCESS_TOKEN_REGEN;

		public List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList> RANKING_STAGE_MASTERS_LIST_DATA;

		public List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList> RANKING_STAGE_MINOR_LIST_DATA;

		public SCAPI_SpecialRankingStageBase.RankingStageCategoryBanner RANKING_STAGE_CATEGORY_BANNER;

		public RankingList()
		{
		}

		/// <summary>
		/// Builds the copy from the argument, not from this instance. Both lists get new List
		/// objects holding the same entries, so adding or removing in the copy leaves the source
		/// lists alone. ERROR_MESSAGE and RANKING_STAGE_CATEGORY_BANNER are not copied and stay
		/// null. A null list in the argument makes the List constructor throw.
		/// </summary>
		public SCAPI_SpecialRankingStageList.RankingList Clone(SCAPI_SpecialRankingStageList.RankingList list)
		{
			return new SCAPI_SpecialRankingStageList.RankingList()
			{
				RESULT = list.RESULT,
				RANKING_STAGE_MASTERS_LIST_DATA = new List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList>(list.RANKING_STAGE_MASTERS_LIST_DATA),
				RANKING_STAGE_MINOR_LIST_DATA = new List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList>(list.RANKING_STAGE_MINOR_LIST_DATA),
				ACCESS_TOKEN_REGEN = list.ACCESS_TOKEN_REGEN,
				CURRENT_TIME = list.CURRENT_TIME
			};
		}
	}
}
