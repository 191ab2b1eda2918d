/*
 * Fetches the friends' stage data with a GET built from the session id and access token, and keeps
 * the parsed reply in the static Data. Done applies time, token and result code and returns
 * whether RESULT is 1. Unlike SCAPI_StageInfo, it writes nothing into SaveData, so
 * FRIEND_STAGE_DATA is available only through Data.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_StageInfoFriend : SCAPI_Base
{
	public static SCAPI_StageInfoFriend.StageInfoFriend Data;

	public SCAPI_StageInfoFriend()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet_SID(string.Concat("/game/stage/get/friend/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN));
	}

	public override bool Done(string res)
	{
		SCAPI_StageInfoFriend.Data = JsonMapper.ToObject<SCAPI_StageInfoFriend.StageInfoFriend>(res);
		this.UpdateTime(SCAPI_StageInfoFriend.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_StageInfoFriend.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_StageInfoFriend.Data.RESULT);
		if (SCAPI_StageInfoFriend.Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}

	[Serializable]
	public class _FRIEND_STAGE_DATA
	{
		/// <summary>
		/// Same fields and defaults as SCAPI_StageInfo._GAME_FRIEND_STAGE_DATA; the defaults remain
		/// only when the reply omits those keys.
		/// </summary>
		public int friend_list_id = 2;

		public int friend_user_id = 2;

		public string friend_fb_id = string.Empty;

		public string user_name = string.Empty;

		public int user_rank;

		public int user_exp;

		public int user_stage_clear;

		public long last_login_at;

		public long last_play_at;

		public int diver_inventory_id;

		public int diver_id;

		public int diver_attribution;

		public int diver_cost;

		public int diver_rarity;

		public string diver_name;

		public int diver_level;

		public int diver_exp;

		public int diver_attack;

		public int diver_life;

		public int diver_heal;

		public long friend_list_created_at;

		public _FRIEND_STAGE_DATA()
		{
		}
	}

	[Serializable]
	public class StageInfoFriend
	{
		public int RESULT;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;

		/// <summary>
		/// Starts empty so that a reply without this key still yields a list.
		/// </summary>
		public List<SCAPI_StageInfoFriend._FRIEND_STAGE_DATA> FRIEND_STAGE_DATA = new List<SCAPI_StageInfoFriend._FRIEND_STAGE_DATA>();

		public StageInfoFriend()
		{
		}
	}
}
