/*
 * Holds the data shapes for entries of the ranking stage list and declares no request of its own.
 * SCAPI_SpecialRankingStageList derives from it and parses its reply into these types. Each
 * SpecialRankingMasterDataList is one stage with names, timing, banners, unlock keys, costs and a
 * set of Campaign effects. RankingStageCategoryBanner holds one BannerInfo for each of the MASTERS
 * and MINOR categories.
 */
using System;

public class SCAPI_SpecialRankingStageBase : SCAPI_Base
{
	public SCAPI_SpecialRankingStageBase()
	{
	}

	[Serializable]
	public class SpecialRankingMasterDataList
	{
		public int ranking_master_id;

		public int ranking_category;

		public int ranking_number;

		public int ranking_type;

		public int ranking_type_attribution;

		public int group_flag;

		public int set_effect_id;

		public string stage_name;

		public string stage_name_ko;

		public string stage_name_en;

		public string stage_name_short;

		public string chapter_title;

		public string chapter_title_ko;

		public string chapter_title_en;

		/// <summary>
		/// Declared as long; the reply's integers reach these fields through the int-to-long
		/// importer that SCAPI_SpecialRankingStageList.Done registers before parsing.
		/// </summary>
		public long ranking_start_at;

		public long ranking_end_at;

		public int ip_flag;

		public string banner_url;

		public int banner_info_enable;

		public string banner_info_url;

		public string banner_info_link_url;

		public string banner_url_fix;

		public int unlock_key_flag;

		public int unlock_key_id;

		public int unlock_key_shop_item_flag;

		public int unlock_key_shop_item_id;

		public int unlock_key_shop_item_price;

		public int key_item_amount;

		public bool isKeyHold;

		public int use_ap;

		public int continue_flag;

		public int continue_cost;

		public int skill_charge_ticket_enable_flag;

		public int skill_charge_ticket_limit_count;

		public int skill_all_charge_ticket_limit_count;

		public int playCount;

		public int clearCount;

		public int stage_attribution;

		/// <summary>
		/// Each of these seven Campaign fields is a separate object that pairs event_on with
		/// effective_amount.
		/// </summary>
		public SCAPI_SpecialRankingStageBase.Campaign event_ap;

		public SCAPI_SpecialRankingStageBase.Campaign event_exp;

		public SCAPI_SpecialRankingStageBase.Campaign event_coin;

		public SCAPI_SpecialRankingStageBase.Campaign event_reward_rate_mid;

		public SCAPI_SpecialRankingStageBase.Campaign event_reward_rate_big;

		public SCAPI_SpecialRankingStageBase.Campaign event_treasurebox_drop_rate;

		public SCAPI_SpecialRankingStageBase.Campaign event_treasurebox_drop_rate_big;

		public SpecialRankingMasterDataList()
		{
		}
	}

	[Serializable]
	public class RankingStageCategoryBanner
	{
		public SCAPI_SpecialRankingStageBase.BannerInfo MASTERS;

		public SCAPI_SpecialRankingStageBase.BannerInfo MINOR;

		public RankingStageCategoryBanner()
		{
		}
	}

	[Serializable]
	public class BannerInfo
	{
		public string banner_url;

		public string banner_link_url;

		public BannerInfo()
		{
		}
	}

	[Serializable]
	public class Campaign
	{
		public bool event_on;

		public int effective_amount;

		public Campaign()
		{
		}
	}
}
