/*
 * Client call for a special-stage detail search. Open posts with the session ID, the access token
 * and currentStringParam, and sets RESULT to 0 until a reply arrives. Done parses the reply into a
 * new static Data, updates the time and result code, and returns true only for RESULT 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_SpecialRankingSearch : SCAPI_Base
{
	/// <summary>
	/// Done replaces this object wholesale, so a reference held from before the request goes stale
	/// after the next reply.
	/// </summary>
	public static SCAPI_SpecialRankingSearch.SpecialRankingSearch Data = new SCAPI_SpecialRankingSearch.SpecialRankingSearch ();

	override public void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/detail/search/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
		
		Data.RESULT = 0;
	}
	
	override public bool  Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SCAPI_SpecialRankingSearch.SpecialRankingSearch>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		// A missing or empty regenerated token leaves sc.ACCESS_TOKEN unchanged.
		if (!string.IsNullOrEmpty(Data.ACCESS_TOKEN_REGEN)) sc.ACCESS_TOKEN = Data.ACCESS_TOKEN_REGEN;
		ResultCode(Data.RESULT);
		
		return (Data.RESULT == 1);
	}

	[System.Serializable]
	public class _USER_DATA
	{
		public int user_id;
		public string user_name;
		public int rank;
		public int total_stars;
		public int grade_level;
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
		public int user_rank;
		public int user_grade_level;
		public _party_info party_info;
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

	[System.Serializable]
	public class SpecialRankingSearch
	{
		public int RESULT;
		public _USER_DATA USER_DATA;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		/// <summary>
		/// Two party snapshots share one shape, and each is filled from its own JSON key by field
		/// name.
		/// </summary>
		public _RANK_PARTY_INFO HIGH_SCORE_PARTY_DIVER_INFO;
		public _RANK_PARTY_INFO HIGH_ACCU_POINT_PARTY_DIVER_INFO;
		public bool IS_FRIEND_POSSIBLE;
		public string ACCESS_TOKEN_REGEN;	//<再抽選の必要が生じた場合、再抽選した新トークンを返す
		public long CURRENT_TIME;			//<サーバ時間
	}
}
