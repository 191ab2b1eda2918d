/*
 * Response shapes for special ranking prizes. SpecialRankingRewardData describes one prize for a
 * ranking band, and for item or diver rewards it may carry the matching RewardItem or RewardDiver
 * details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ServerClientAPI
{
    namespace ResponseData
    {
        [System.Serializable]
        public class RewardDiver
        {
            public int id = 0;
            public int category_id = 0;
            public string name;
            public int rarity = 0;
            public int cost = 0;
            public int grow_type = 0;
            public int attribution = 0;
            public int base_life = 0;
            public int base_attack = 0;
            public int base_heal = 0;
            public int max_level = 0;
            public int diver_skill_level = 0;
            public int diver_overdive = 0;
            /// <summary>
            /// Defaults to -1, not 0, so a reply without this key can be told apart from a real
            /// count of 0.
            /// </summary>
            public int custom_od_skill_release_count = -1;
            public int diver_param_promote_atk = 0;
            public int diver_param_promote_life = 0;
            public int diver_param_promote_heal = 0;
            /// <summary>
            /// Both skill fields start non-null, so readers need no null check when the server
            /// omits them.
            /// </summary>
            public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
			public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
		}

        [System.Serializable]
        public class RewardItem
        {
            public int id = 0;
            public string item_name;
            public int item_type = 0;
            public int item_effect = 0;
            public int item_icon = 0;
            public string item_description;
        }

		[System.Serializable]
		public class SpecialRankingRewardData : IReward
		{
			public int	id                   = 0;
			public int	schedule_master_id   = 0;
			public int	stage_master_id      = 0;
			public int	stage_id             = 0;
			public int	ranking_start        = 0;
			public int	ranking_end          = 0;
			public int	reward_category      = 0;
			public int	reward_item_icon     = 0;
			public int	reward_item_id       = 0;
			public int	reward_item_level    = 0;
			public int	reward_item_amount   = 0;
			public string	subject;
			/// <summary>
			/// Stay null unless the server sends the details, so callers must check them before
			/// use.
			/// </summary>
			public RewardItem item_info = null;
			public RewardDiver diver_info = null;


			public int		ID			{get{ return id;}}

			public int		Category	{get{ return reward_category;}}
			public int		ItemIcon	{get{ return reward_item_icon;}}
			public int		ItemId		{get{ return reward_item_id;}}
			public int		ItemLevel	{get{ return reward_item_level;}}
			public int		ItemAmount	{get{ return reward_item_amount;}}
			public string	Subject		{get{ return subject;}}

			public RewardItem	ItemInfo	{get{ return item_info;}}
			public RewardDiver	DiverInfo	{get{ return diver_info;}}
		}
	}
}
