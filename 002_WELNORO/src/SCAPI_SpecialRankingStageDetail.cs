/*
 * Fetches the detail of one ranking stage and keeps the parsed reply in the static Data. Open
 * posts to a path built from the session id, '@', the access token, '/' and
 * ServerClient.currentStringParam. Done registers an int-to-long importer, parses the JSON into
 * RankingList, and applies time, regenerated token and result code. It then runs OnSuccess when
 * RESULT is 1 and OnError otherwise. The nested types mirror the reply: stage settings, the
 * player's own rank, user data, play conditions, the top ranking list with parties, the prize list
 * and group info.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_SpecialRankingStageDetail : SCAPI_Base
{
	public static SCAPI_SpecialRankingStageDetail.RankingList Data;

	public SCAPI_SpecialRankingStageDetail()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost_SID(string.Concat("/rankingstage/detail/get/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN, "/", this.sc.currentStringParam), null);
	}

	public override bool Done(string res)
	{
		// Registered before parsing so that JSON integer values can fill long fields such as
		// CURRENT_TIME, entry_end_at and OWN_RANKING.score.
		JsonMapper.RegisterImporter<int, long>((int input) => Convert.ToInt64(input));
		// Data is replaced before RESULT is checked, so after a failed call it holds the error
		// reply, including ERROR_MESSAGE.
		SCAPI_SpecialRankingStageDetail.Data = JsonMapper.ToObject<SCAPI_SpecialRankingStageDetail.RankingList>(res);
		this.UpdateTime(SCAPI_SpecialRankingStageDetail.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_SpecialRankingStageDetail.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_SpecialRankingStageDetail.Data.RESULT);
		// Time, token and result code are applied before either callback runs, so OnSuccess and
		// OnError both see the updated client state.
		if (SCAPI_SpecialRankingStageDetail.Data.RESULT == 1)
		{
			DelegateExtension.Exec(OnSuccess);
			return true;
		}
		DelegateExtension.Exec(OnError);
		return false;
	}

	/// <summary>
	/// Settings of the stage itself; ranking_start_at, ranking_end_at and entry_end_at are long and
	/// rely on the importer registered in Done.
	/// </summary>
	[Serializable]
	public class RankingStageData
	{
		public int ranking_master_id;

		public int ranking_category;

		public int ranking_number;

		public int ranking_type;

		public int group_flag;

		public int ranking_type_attribution;

		public long ranking_start_at;

		public long ranking_end_at;

		public long entry_end_at;

		public string banner_url;

		public string stage_name;

		public int playCount;

		public int clearCount;

		public int continue_flag;

		public int ip_flag;

		public int use_ap;

		public int continue_cost;

		public bool ranking_fix_flag;

		public int ranking_turn_limit;

		public string client_ai_file_name;

		public int stage_attribution;

		public int cooperator_enable_flag;

		public int coop_type;

		public SCAPI_SpecialRankingStageDetail.Campaign event_ap;

		public SCAPI_SpecialRankingStageDetail.Campaign event_exp;

		public SCAPI_SpecialRankingStageDetail.Campaign event_coin;

		public SCAPI_SpecialRankingStageDetail.Campaign event_reward_rate_mid;

		public SCAPI_SpecialRankingStageDetail.Campaign event_reward_rate_big;

		public SCAPI_SpecialRankingStageDetail.Campaign event_treasurebox_drop_rate;

		public SCAPI_SpecialRankingStageDetail.Campaign event_treasurebox_drop_rate_big;

		public SCAPI_SpecialRankingStageDetail.SetEffect set_effect;

		public RankingStageData()
		{
		}
	}

	[Serializable]
	public class OwnRanking
	{
		public int ranking;

		public long score;

		public OwnRanking()
		{
		}
	}

	[Serializable]
	public class UserData
	{
		public int user_id;

		public string user_name;

		public int user_rank;

		public int diver_id;

		public int diver_inventory_id;

		public int diver_attribution;

		public int diver_rarity;

		public int grade_point;

		public int grade_level;

		public int grade_rank;

		public UserData()
		{
		}
	}

	/// <summary>
	/// Entry limits for the stage, given mostly as min and max pairs for user rank, grade level,
	/// diver levels, rarity, party size and per-attribution counts, plus lists of diver ids and
	/// attributions.
	/// </summary>
	[Serializable]
	public class StagePlayCondition
	{
		public int condition_id;

		public int cond_user_rank_min;

		public int cond_user_rank_max;

		public int cond_score_grade_level_min;

		public int cond_score_grade_level_max;

		public List<int> cond_diver_ids;

		public List<int> cond_diver_attributions;

		public int cond_diver_level_sum_min;

		public int cond_diver_level_sum_max;

		public int cond_diver_level_min;

		public int cond_diver_level_max;

		public int cond_diver_rarity_fix;

		public int cond_diver_rarity_min;

		public int cond_diver_rarity_max;

		public int cond_party_member_min;

		public int cond_party_member_max;

		public int cond_master_18_min;

		public int cond_master_18_max;

		public int cond_master_attr0_min;

		public int cond_master_attr0_max;

		public int cond_master_attr1_min;

		public int cond_master_attr1_max;

		public int cond_master_attr2_min;

		public int cond_master_attr2_max;

		public int cond_master_attr3_min;

		public int cond_master_attr3_max;

		public int cond_master_attr4_min;

		public int cond_master_attr4_max;

		public StagePlayCondition()
		{
		}
	}

	/// <summary>
	/// One row of the top ranking: the user, their placing and grade, high_score as a long, and the
	/// party they used in PartyInfo.
	/// </summary>
	[Serializable]
	public class TopRankingList
	{
		public int user_id;

		public int ranking;

		public string user_name;

		public int user_rank;

		public int user_grade_point;

		public int user_grade_level;

		public int user_grade_rank;

		public long high_score;

		public SCAPI_SpecialRankingStageDetail.PartyInfo party_info;

		public int goddess_id;

		public TopRankingList()
		{
		}
	}

	/// <summary>
	/// Five fixed slots, diver1 to diver5; a slot missing from the reply stays null.
	/// </summary>
	[Serializable]
	public class PartyInfo
	{
		public SCAPI_SpecialRankingStageDetail.DiverInfo diver1;

		public SCAPI_SpecialRankingStageDetail.DiverInfo diver2;

		public SCAPI_SpecialRankingStageDetail.DiverInfo diver3;

		public SCAPI_SpecialRankingStageDetail.DiverInfo diver4;

		public SCAPI_SpecialRankingStageDetail.DiverInfo diver5;

		public PartyInfo()
		{
		}
	}

	/// <summary>
	/// Lighter than SCAPI_SpecialRankingHighScore.diver_info: it adds diverName but has no heal or
	/// skill level fields.
	/// </summary>
	[Serializable]
	public class DiverInfo
	{
		public int diverId;

		public string diverName;

		public int diverLevel;

		public int diverLife;

		public int diverAttack;

		public int diverOverdiveCount;

		public DiverInfo()
		{
		}
	}

	/// <summary>
	/// One prize entry with its placing range and reward data, plus item_info and diver_info
	/// details. SCAPI_SpecialRankingStageReward reuses this type for both of its prize lists.
	/// </summary>
	[Serializable]
	public class StagePrizeList
	{
		public int ranking_start;

		public int ranking_end;

		public int reward_category;

		public int reward_item_icon;

		public int reward_item_id;

		public int reward_item_level;

		public int reward_item_amount;

		public string subject;

		public int enable_flag;

		public SCAPI_SpecialRankingStageDetail.ItemInfo item_info;

		public SCAPI_SpecialRankingStageDetail.RewardDiverInfo diver_info;

		public StagePrizeList()
		{
		}
	}

	[Serializable]
	public class ItemInfo
	{
		public int id;

		public string item_name;

		public int item_type;

		public int item_effect;

		public int item_icon;

		public string item_description;

		public ItemInfo()
		{
		}
	}

	[Serializable]
	public class RewardDiverInfo
	{
		public int id;

		public string name;

		public RewardDiverInfo()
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

	[Serializable]
	public class SetEffect
	{
		public List<int> set_diver_ids;

		public List<int> set_effect_values;

		public SetEffect()
		{
		}
	}

	[Serializable]
	public class _GROUP_INFO
	{
		public int groupId;

		public string groupName;

		public int entryCount;

		public _GROUP_INFO()
		{
		}
	}

	/// <summary>
	/// Root of the reply; IS_GROUP_RANK_UNLOCKED, IS_GROUP_ENTRY and GROUP_INFO carry the group
	/// ranking state next to the overall TOP_RANKING_LIST.
	/// </summary>
	[Serializable]
	public class RankingList
	{
		public int RESULT;

		public string ERROR_MESSAGE;

		public long CURRENT_TIME;

		public string ACCESS_TOKEN_REGEN;

		public bool IS_OPEN;

		public int STATUS_CODE;

		public SCAPI_SpecialRankingStageDetail.RankingStageData RANKING_STAGE_DATA;

		public SCAPI_SpecialRankingStageDetail.OwnRanking OWN_RANKING;

		public SCAPI_SpecialRankingStageDetail.UserData USER_DATA;

		public SCAPI_SpecialRankingStageDetail.StagePlayCondition STAGE_PLAY_CONDITION;

		public List<SCAPI_SpecialRankingStageDetail.TopRankingList> TOP_RANKING_LIST;

		public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> STAGE_PRIZE_LIST;

		public bool IS_GROUP_RANK_UNLOCKED;

		public bool IS_GROUP_ENTRY;

		public SCAPI_SpecialRankingStageDetail._GROUP_INFO GROUP_INFO;

		public RankingList()
		{
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: value fields are copied, but lists and nested
		/// objects are shared with the source. Changing TOP_RANKING_LIST in the clone therefore
		/// also changes it in the original.
		/// </summary>
		public SCAPI_SpecialRankingStageDetail.RankingList Clone()
		{
			return (SCAPI_SpecialRankingStageDetail.RankingList)base.MemberwiseClone();
		}
	}
}
