/*
 * Requests challenge-stage ranking detail for sc.currentStringParam and resets the shared RESULT
 * to 0; the base class handles the reply.
 */
using UnityEngine;
using LitJson;

public class SCAPI_ChallengeRankingDetail : SCAPI_SpecialRankingDetail_Base
{

	public override void Open()
	{
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/challengestage/detail/get/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam, null);

		SCAPI_SpecialRankingDetail_Base.Data.RESULT = 0;
	}
}
