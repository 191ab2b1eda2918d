/*
 * Requests the grade-level stage list for one week event stage and keeps the parsed reply in the
 * static Data. Open posts the request with the session id, the access token and the caller-set
 * sc.currentStringParam, then zeroes Data.RESULT. Done later parses the reply, passes its time,
 * token and result code to the shared handlers, and reports success only for RESULT 1.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_WeekEventStageGrade : SCAPI_Base
{
	public SCAPI_WeekEventStageGrade()
	{
	}

	/// <summary>
	/// One stage entry as LitJson fills it; a field gets a value only when the reply has a JSON key
	/// with the same name.
	/// </summary>
	[System.Serializable]
	public class _WEEK_EVENT_STAGE_GRADE_DATA
	{
		public int		stage_id						;
		public int		stage_master_id					;
		public int		grade_type			 			;
		public int 		use_ap							;
		public int		stage_attribution   			;
		public int 		get_coin            			;
		public int 		get_rank_exp        			;
		public int 		get_diver_exp       			;
		public int 		reward_rate_id      			;
		public int 		reward_rate_id_event_mid		;
		public int 		reward_rate_id_event_big		;
		public List<int> 	reward_diver_id_list		;
		public int 		treasure_box_drop_rate_id		;
		public int 		treasure_box_drop_rate_id_event	;
		public string 	client_ai_file_name 			;
		public string 	banner_url          			;
		public int 		continue_flag       			;
		public int 		continue_cost       			;
		public int		use_ap_default					;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_ap						;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_coin						;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_exp						;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_reward_rate_mid			;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_reward_rate_big			;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_treasurebox_drop_rate_mid	;
		public SCAPI_EventStageLevelList_Base._EVENT_DATA 	event_treasurebox_drop_rate_big	;
		public int		playCount						;
		public int		clearCount						;
		public string	stage_name						;
		public string 	stage_name_ko					;
		public string 	stage_name_en       			;
		public string	chapter_title					;
		public string 	chapter_title_ko				;
		public string 	chapter_title_en    			;
		public string 	scenario_title      			;
		public string 	scenario_desc       			;
	}

	/// <summary>
	/// This class is nested here, so it is a separate type from the class with the same name in
	/// SCAPI_WeekEventStageMaster.
	/// </summary>
	[System.Serializable]
	public class WeekEventStageMasterListResult 
	{
		public int				RESULT;
		public List<_WEEK_EVENT_STAGE_GRADE_DATA> WEEK_EVENT_STAGE_GRADE_DATA;
		public string 			ACCESS_TOKEN_REGEN;
		public long				CURRENT_TIME;
	}
	
	public static WeekEventStageMasterListResult Data = new WeekEventStageMasterListResult();
	
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is read at call time and appended as the last path segment, so it
		// must be set before Open runs.
		sc.createConnectPost_SID( "/game/weekstage/list/get/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam );
		// Until Done replaces Data, readers see RESULT 0, which counts as not successful.
		Data.RESULT = 0;
	}
	
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<WeekEventStageMasterListResult>( res );
		UpdateTime( Data.CURRENT_TIME);
		// The access token is refreshed from this response when the server sends a new one.
		if( !string.IsNullOrEmpty( Data.ACCESS_TOKEN_REGEN ) )
		{
			sc.ACCESS_TOKEN = Data.ACCESS_TOKEN_REGEN;
		}
		ResultCode( Data.RESULT );
		// Any result other than 1 makes Done report failure, including the 0 left when the key is
		// missing.
		return Data.RESULT == 1;
	}
}
