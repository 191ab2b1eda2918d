/*
 * Fetches the week event stage master list and keeps it in the static Data. Open posts the request
 * with the session id and access token, then zeroes Data.RESULT. Done parses the reply, hands the
 * server time, any regenerated token and the result code to the base handlers, and succeeds only
 * when RESULT is 1.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_WeekEventStageMaster : SCAPI_Base
{
	public SCAPI_WeekEventStageMaster()
	{
	}

	/// <summary>
	/// Every field, including isAllStageClear and playCountTotal, is filled only from a matching
	/// JSON key; when a key is absent the field stays false, 0 or null.
	/// </summary>
	[System.Serializable]
	public class _WEEK_EVENT_STAGE_MASTER_DATA
	{
		public int id						;
		public int enable_weekday 			;
		public string stage_name			;
		public string chapter_title 		;
		public long event_start_at 		;
		public long event_end_at 			;
		public int    enable_flag			;
		public int ip_flag 				;
		public string banner_url 			;
		public int banner_info_enable 		;
		public string banner_info_url 		;
		public string banner_info_link_url	;
		public List<int> sp_auto_skill_diver_ids 	;
		public int overlap_reinforce_lucky_flag	;
		public long event_close_at 			;
		
		public bool isAllStageClear			;
		public int playCountTotal			;
		
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_ap				;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_exp				;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_coin				;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_drop_rate_mid		;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_drop_rate_big		;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_treasurebox_drop_rate;
	}

	[System.Serializable]
	public class WeekEventStageMasterListResult 
	{
		public int				RESULT;
		public List<_WEEK_EVENT_STAGE_MASTER_DATA> WEEK_EVENT_STAGE_MASTER_LIST;
		public string 			ACCESS_TOKEN_REGEN;
		public long				CURRENT_TIME;
	}
	
	public static WeekEventStageMasterListResult Data = new WeekEventStageMasterListResult();
	
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/game/weekstage/list/get/master/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN );
		// RESULT 0 means not done yet; only a reply carrying 1 makes Done succeed.
		Data.RESULT = 0;
	}
	
	public override bool Done( string res )
	{
		// Replaces Data entirely, so references kept to the old object still see the old list.
		Data = JsonMapper.ToObject<WeekEventStageMasterListResult>( res );
		UpdateTime( Data.CURRENT_TIME);
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode( Data.RESULT );
		return Data.RESULT == 1;
	}
}
