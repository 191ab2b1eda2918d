/*
 * Fetches the banner lists for this device and language with a GET that carries no session or
 * token. Done replaces the static Data with the parsed reply, updates the server time and reports
 * success only on RESULT 1.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class SCAPI_BannerList : SCAPI_Base
{
	[System.Serializable]
	public class _BANNER_LISTS
	{
		public int			id				= 0;
		public string		language_code;
		public int			app_market_id	= 0;
		public string		banner_image;
		public int			banner_link_type= 0;
		public string		banner_link_url;
		public long			enabled_at		= 0;
		public long			edisabled_at	= 0;
		public string		comment;
	}
	[System.Serializable]
	public class BannerListResult
	{
		public int			RESULT 						= 0;
		public List<_BANNER_LISTS>	BANNER_LISTS		= new List<_BANNER_LISTS>();
		public List<_BANNER_LISTS>	FRIEND_INVITE_SCENE_BANNER_LISTS	= new List<_BANNER_LISTS>();
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME				= 0;
	}
	/// <summary>
	/// Starts out with empty lists, so readers see no banners rather than null before the first
	/// reply arrives.
	/// </summary>
	public static BannerListResult Data = new BannerListResult();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/event/banner/get/list/" + DeviceID().ToString() + "/" + LanguageID(), null);
	}

	public override bool Done(string res)
	{
		// Data is replaced even when RESULT is not 1, so a failed reply overwrites the previous
		// banners.
		Data = JsonMapper.ToObject<BannerListResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			return true;
		}

		return false;
	}
}
