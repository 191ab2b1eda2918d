/*
 * Fetches ranking-stage detail with sc.currentStringParam as the path tail and stores the parsed
 * reply in GroupData rather than Data. Done then runs OnSuccess on RESULT 1 and OnError otherwise.
 */
using System;
using LitJson;

public class SCAPI_SpecialRankingGroupStageDetail : SCAPI_SpecialRankingStageDetail
{
	public static RankingList GroupData;
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/rankingstage/detail/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" 
				+ sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		//int -> long への強制型変換
		JsonMapper.RegisterImporter<int,long> (input => Convert.ToInt64(input));
		
		// The importer registered just above lets integer JSON values fill long fields such as
		// CURRENT_TIME.
		GroupData = JsonMapper.ToObject<RankingList>(res);

		//現在時刻
		UpdateTime(GroupData.CURRENT_TIME);
		//アクセストークン
		UpdateToken(GroupData.ACCESS_TOKEN_REGEN);
		
		ResultCode(GroupData.RESULT);
		
		if( GroupData.RESULT == 1 )
		{
			OnSuccess.Exec();
			return true;
		}

		OnError.Exec();
		return false;
	}
}
