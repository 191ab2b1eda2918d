/*
 * Looks up one player's challenge-stage ranking entry, chosen by sc.currentStringParam, and
 * returns their profile, leader divers, party and whether a friend request is possible. Open posts
 * with the session and token and clears RESULT. Done parses the reply into the static Data,
 * updates the time and token, and succeeds on RESULT 1.
 */
using System.Collections.Generic;
using LitJson;

public class SCAPI_ChallengeRankingSearch : SCAPI_Base
{
	[System.Serializable]
	public class ChallengeRankingSearch
	{
		public int						RESULT				= 0;		//!< ステータスコード
		public _USER_DATA USER_DATA;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public _RANK_PARTY_INFO PARTY_DIVER_INFO;
		public bool						IS_FRIEND_POSSIBLE	=	false;
		public string						ACCESS_TOKEN_REGEN;
		public long							CURRENT_TIME		= 0;
	}
	
	[System.Serializable]
	public class _USER_DATA
	{
		public int user_id =0;
		public string user_name;
		public int rank =0;
		public int total_stars =0;
		public int grade_level =0;
		public List<GRADE_POINT_LIST> gradePointList;
		public MASTER_TITLE_COUNT master_title_count;
	}
	
	[System.Serializable]
	public class _USER_ATTRIBUTE_LEADER
	{
		public DIVER_PARAM diver0;
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
		public DIVER_PARAM diver4;
	}
	
	[System.Serializable]
	public class _RANK_PARTY_INFO
	{
		public string user_name;
		public int user_rank = 0;
		public int user_grade_level = 0;
		public  _party_info party_info;
		public int goddess_id;
	}
	
	[System.Serializable]
	public class _party_info
	{
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
		public DIVER_PARAM diver4;
		public DIVER_PARAM diver5;
		
	}

	/// <summary>
	/// Created up front so callers can read RESULT before the first reply. Done replaces this whole
	/// object.
	/// </summary>
	public static ChallengeRankingSearch Data = new ChallengeRankingSearch();

	public override void Open()
	{
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/challengestage/detail/search/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam,null);
		// Clearing RESULT makes a pending request read as not successful.
		Data.RESULT = 0;
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ChallengeRankingSearch>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		return Data.RESULT == 1;
	}
}
