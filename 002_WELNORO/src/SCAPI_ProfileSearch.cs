/*
 * Client call for a user profile search. Open posts to /user/profile/search/ with the session ID,
 * the access token and currentStringParam, and resets RESULT to 0. Done parses the JSON into a new
 * static Data, updates the server time and result code, and returns true only when RESULT is 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SCAPI_ProfileSearch : SCAPI_Base
{
	/// <summary>
	/// Done replaces this object on every reply, so a reference kept from earlier goes stale.
	/// </summary>
	public static SCAPI_ProfileSearch.ProfileSearch Data = new SCAPI_ProfileSearch.ProfileSearch ();

	override public void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/profile/search/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
		
		Data.RESULT = 0;
	}
	
	override public bool  Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SCAPI_ProfileSearch.ProfileSearch>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		// The stored token is replaced only when the reply carries a non-empty regenerated token;
		// otherwise the current one stays.
		if (!string.IsNullOrEmpty(Data.ACCESS_TOKEN_REGEN))
		{
			sc.ACCESS_TOKEN = Data.ACCESS_TOKEN_REGEN;
		}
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
		public int goddess_id;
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
	public class _USER_PARTY_DATA
	{
		public DIVER_PARAM diver0;
		public DIVER_PARAM diver1;
		public DIVER_PARAM diver2;
		public DIVER_PARAM diver3;
	}

	[System.Serializable]
	public class ProfileSearch
	{
		public int RESULT;
		public _USER_DATA USER_DATA;
		public _USER_PARTY_DATA USER_PARTY_DATA;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public bool IS_FRIEND_POSSIBLE;		//<T值、U値がフレンド追加可能な値の場合true
		public string ACCESS_TOKEN_REGEN;	//<再抽選の必要が生じた場合、再抽選した新トークンを返す
		public long CURRENT_TIME;			//<サーバ時間
	}
}
