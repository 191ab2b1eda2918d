/*
 * Client call for a high-score detail lookup on a ranking stage. Open posts to a path built from
 * the session ID, the access token and the client's currentStringParam, and clears RESULT to 0.
 * Done replaces the static Data with the parsed JSON reply, passes on the server time, token and
 * result code, and reports success only for RESULT 1. The nested classes mirror the reply's JSON
 * shape.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_DreamMasterSearch : SCAPI_Base
{
	/// <summary>
	/// Shared reply holder. Done assigns a new object, so code that kept the old reference does not
	/// see later replies.
	/// </summary>
	public static SCAPI_DreamMasterSearch.DreamMasterSearch Data = new SCAPI_DreamMasterSearch.DreamMasterSearch ();

	override public void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/rankingstage/detail/get/highscore/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
		
		// With RESULT cleared, readers see a failure value until Done parses a reply.
		Data.RESULT = 0;
	}
	
	override public bool  Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SCAPI_DreamMasterSearch.DreamMasterSearch>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		return (Data.RESULT == 1);
	}

	/// <summary>
	/// Field names must match the reply's JSON keys for LitJson to map them. Leader slots run from
	/// diver0 to diver4, while party slots run from diver1 to diver5.
	/// </summary>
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
	public class DreamMasterSearch
	{
		public int RESULT;
		public _USER_DATA USER_DATA;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public _RANK_PARTY_INFO HIGH_SCORE_INFO;
		public bool IS_FRIEND_POSSIBLE;		//<T值、U値がフレンド追加可能な値の場合true
		public string ACCESS_TOKEN_REGEN;	//<再抽選の必要が生じた場合、再抽選した新トークンを返す
		public long CURRENT_TIME;			//<サーバ時間
	
	}

}
