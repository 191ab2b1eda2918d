/*
 * Requests a score ranking selected by the current parameter string. The top list and the player's
 * own entry are parsed into the static Data. Done returns true only for RESULT 1 and writes
 * nothing to save data.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_Ranking : SCAPI_Base
{
	[System.Serializable]
	public class _diver_info
	{
		public int 		diverId;
		public int 		diverLevel;
		public int 		diverSkillLevel;
	}
	
	public class _partyInfo
	{
		public _diver_info		diver1;
		public _diver_info		diver2;
		public _diver_info		diver3;
		public _diver_info		diver4;
		public _diver_info		diver5;
	}
	
	public class _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST
	{		
		public int		ranking;						// 順位
		public int		userId;							// ユーザID
		public string	userName;						// ユーザ名
		public int		score;							// スコア
		public int		rank;							// ユーザランク
		public _partyInfo	partyInfo;					// ダイバー情報
		public long		date;			// 日付
	}
	
	public class Ranking
	{
		public int			RESULT;
		public long 		SCORE_RANKING_ID;
		public int 			SCORE_RANKING_STATUS;
		public int 			TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT;
		public List<_TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST> TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST;
		public _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST GLOBAL_STAGE_SCORE_USER_RANKING;		// 自身のランキング情報
		public string 			ACCESS_TOKEN_REGEN;
		public long				CURRENT_TIME;
	}
	public static SCAPI_Ranking.Ranking Data;
	
	public SCAPI_Ranking ()
	{
		
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;
		
		sc.createConnectGet_SID ("/ranking/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam );
	}
	
	private static ImporterFunc<int, long> asn;

	public override bool Done (string res)
	{
		// Registers a LitJson importer that turns JSON integers into long, so long fields such as
		// date, SCORE_RANKING_ID and CURRENT_TIME accept small numbers. The registration is global
		// to JsonMapper and is repeated on every Done call.
		JsonMapper.RegisterImporter<int,long> (delegate(int input){
			return System.Convert.ToInt64(input);
		}); 
		Data = JsonMapper.ToObject<SCAPI_Ranking.Ranking> (res);

		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		if (Data.RESULT == 1) {
			return true;
		}
		return false;
	}
}
