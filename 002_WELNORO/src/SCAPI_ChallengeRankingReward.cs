/*
 * Requests the challenge ranking prize list for the stage or event named by sc.currentStringParam.
 * Done parses the reply into the static Data, updates the time and token, and returns true only
 * when RESULT is 1.
 */
using System.Collections.Generic;
using LitJson;
using ServerClientAPI;
using ServerClientAPI.ResponseData;

public class SCAPI_ChallengeRankingReward : SCAPI_Base
{
	public static ChallengeRankingRewardResult Data = new ChallengeRankingRewardResult();

	[System.Serializable]
	public class ChallengeRankingRewardResult
	{
		public int					RESULT					= 0;
		public List<SpecialRankingRewardData>	PRIZE_LIST		= null;
		public string				ACCESS_TOKEN_REGEN;
		public long							CURRENT_TIME	= 0;
	}
	

	public override void Open()
	{
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/reward/challenge/"+
 								 sc.SESSION_ID+"@"+ sc.ACCESS_TOKEN+
 								 "/"+sc.currentStringParam, null); 
		// Resetting RESULT right after sending means old Data cannot be read as a success while
		// the request is still pending.
		Data.RESULT = 0;
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ChallengeRankingRewardResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
