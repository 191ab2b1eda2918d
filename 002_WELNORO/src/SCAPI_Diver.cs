/*
 * Each class wraps one diver-related server call and copies its reply into local save data. Open
 * builds a path from a route, SESSION_ID, "@" and ACCESS_TOKEN, and for every call except the
 * history and list reads it also appends "/" plus sc.currentStringParam. It sends the path through
 * ServerClient, either as a POST with no body or as a GET. Done parses the reply with LitJson into
 * that class's response type, keeps it in the static Data field, and passes CURRENT_TIME,
 * ACCESS_TOKEN_REGEN and RESULT to the base class. It writes values into SaveData only when RESULT
 * is 1 and ConnectActive is true, and SCAPI_DiverAdd reads currentStringParam again in Done, so
 * that value must not change between Open and the reply.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Adds one diver; the local record is built from the request parameters plus the inventory id the
/// server assigns.
/// </summary>
public class SCAPI_DiverAdd : SCAPI_Base {
    //成功時：
    [Serializable]
    public class DiverAdd
    {
        public int RESULT;
        /// <summary>
        /// diver_inventory_id becomes the new record's InventoryDID, the key that later reinforce,
        /// evolve and reset calls use to find this record.
        /// </summary>
        public _ADDED_DIVER_DATA ADDED_DIVER_DATA;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    [Serializable]
    public class _ADDED_DIVER_DATA
    {
        public int diver_inventory_id;
    }

    /// <summary>
    /// Holds the most recently parsed reply; being static it is shared by every instance and
    /// replaced on each Done, failed replies included.
    /// </summary>
    public static DiverAdd Data;

    public override void Open() {
		sc = ServerClient.Instance;
		// currentStringParam is appended as is, so it carries the diver id and an optional level
		// separated by "/", the same text Done splits later.
		sc.createConnectPost_SID("/user/diver/add/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam,null);
	}

	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverAdd>(res);
		// Time and token are updated before RESULT is checked, so a failed call still refreshes
		// them.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// Only RESULT 1 counts as success; any other code returns false and leaves SaveData
		// untouched.
		if (Data.RESULT == 1)
		{
			// When ConnectActive is false the reply is still accepted and true is returned, but no
			// local record is created.
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.DiverInfo d = new SaveData.DiverInfo();
				// The parameter is split on '/': the first part is the diver id and the optional
				// second part is the level. For "105/20" the record gets DiverID 105 and Level 20;
				// for "105" it gets Level 1. A non-numeric part makes int.Parse throw.
				string[] param = sc.currentStringParam.Split('/');
				d.DiverID = int.Parse(param[0]);
				d.Level = param.Length >= 2 ? int.Parse(param[1]) : 1;
				// A freshly added diver starts with zero experience, skill level, flag and stats
				// before the record is passed to GetDiverInfo below.
				d.Exp = 0;
				d.SkillLevel = 0;
				d.Flag = 0;
				d.InventoryDID = Data.ADDED_DIVER_DATA.diver_inventory_id;
				d.hp = 0;
				d.atk = 0;
				d.heal = 0;
				// Called after every field is set and before AddDiver, so it receives the complete
				// record including the server-assigned inventory id.
				ServerClientDB.Instance.GetDiverInfo(d);
				SaveData.AddDiver(d);
			}
			return true;
		}

		return false;
	}
}

/// <summary>
/// Reads the ids of every diver the player has acquired.
/// </summary>
public class SCAPI_DiverHistory : SCAPI_Base {
	//成功時：
	[Serializable]
	public class DiverHistory
	{
		public int RESULT;
		/// <summary>
		/// The initializer keeps the list non-null when the reply omits the key, so the loop in
		/// Done can still run.
		/// </summary>
		public List<int> ACQUIRE_DIVER_IDS = new List<int>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public static DiverHistory Data;

	public override void Open() {
		sc = ServerClient.Instance;
		sc.createConnectGet_SID("/user/diver/history/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}

	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverHistory>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				// The saved list is cleared and refilled rather than merged, so afterwards it
				// matches the server's list in the server's order; an empty reply empties it.
				s.get_diver_list.Clear();
				foreach(int v in Data.ACQUIRE_DIVER_IDS)
				{
					s.get_diver_list.Add(v);
				}
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Rebuilds the whole local diver list from the server while carrying over two client-side flags,
/// lock and new, from the old entries.
/// </summary>
public class SCAPI_DiverList : SCAPI_Base {
	//成功時：
	[Serializable]
	public class UserDiverList
	{
		public int RESULT;
		/// <summary>
		/// Each _USER_DIVER becomes one SaveData.DiverInfo; Done lists which fields are copied.
		/// </summary>
		public List<_USER_DIVER> USER_DIVER_LIST = new List<_USER_DIVER>();
		/// <summary>
		/// Custom skill entries are stored in the same diver list, as DiverInfo records that set
		/// only scitem_id and scitem_sid.
		/// </summary>
		public List<_USER_CUSTOM_SKILL> USER_CUSTOM_SKILL_LIST = new List<_USER_CUSTOM_SKILL>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	[Serializable]
	public class _USER_DIVER
	{
		public int id;
		public int user_id;
		public int diver_id;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public long created_at;
		public long update_at;
		public string name;
		public int category_id;
		public int rarity;
		public int cost;
		public int attribution;
		public int skill_id;
		public int skill_id_auto;
		public int evolve;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public bool diver_overlap_reinforce_enable_flag;
		public bool diver_overlap_reinforce_rate_up_flag;
		public int diver_overlap_reinforce_count;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int param_promote_limit_count;
		public int param_promote_reset_cost;
        public int custom_od_skill_release_count;
        public List<DiversData.JSON_OverDiveSkill> overdiveSkill;
        public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill;
    }

    [Serializable]
    public class _USER_CUSTOM_SKILL
    {
        public int id;
        public int skill_id;
        public string skill_icon;
        public string skill_name;
        public int sell_get_coin;
        public int sell_exchange_point;
    }

    public static UserDiverList Data;

    public override void Open() {
		sc = ServerClient.Instance;
		// A GET with no currentStringParam; the full list is requested every time.
		sc.createConnectGet_SID("/user/diver/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}

	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<UserDiverList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				// Lock flags are keyed by inventory id, so they follow one specific copy of a
				// diver; new flags are keyed by diver id, so they apply to every copy sharing that
				// id.
				Dictionary<int,bool> lockFlg = new Dictionary<int, bool>();
				Dictionary<int,bool> newFlg = new Dictionary<int, bool>();
				int n = 0;
				for(int i = 0;i < SaveData.Data.diverList.Count;i++)
				{
					SaveData.DiverInfo d = SaveData.Data.diverList[i];
					// Entries whose InventoryDID is zero or below contribute no lock flag. Two
					// entries with the same positive InventoryDID would make Dictionary.Add throw,
					// so those ids must be unique in the saved list.
					if(0 < d.InventoryDID)
					{
						lockFlg.Add( d.InventoryDID, d.bLock );
						n++;
					}
					// ContainsKey is needed here because several copies can share one DiverID;
					// only true values are stored, so a missing key means the diver is not new.
					if(d.bNew && !newFlg.ContainsKey(d.DiverID))
					{
						newFlg.Add(d.DiverID,d.bNew);
					}
				}
				
				// The flags are captured before InitDiverList runs, and the rebuilt entries below
				// take their lock and new state only from these two dictionaries.
				SaveData.InitDiverList();
				for(int n1 = 0;n1 < Data.USER_DIVER_LIST.Count;n1++)
				{
					_USER_DIVER u = Data.USER_DIVER_LIST[n1];
					SaveData.DiverInfo d = new SaveData.DiverInfo();
					d.DiverID = u.diver_id;
					d.Level = u.diver_level;
					d.Exp = u.diver_exp;
					d.SkillLevel = u.diver_skill_level;
					d.Flag = 0;
					d.InventoryDID = u.id;
					d.hp = u.diver_life;
					d.atk = u.diver_attack;
					d.heal = u.diver_heal;
					d.CreatedAt = u.created_at;
					// Example: the old list has inventory 12 locked and diver 300 marked new, and
					// the server returns inventories 12 and 15, both with diver 300. Entry 12
					// comes back locked and new; entry 15 comes back unlocked but new.
					d.bNew = newFlg.ContainsKey(d.DiverID);
					d.bLock = lockFlg.ContainsKey(d.InventoryDID) ? lockFlg[d.InventoryDID] : false;
					d.overlap_count = u.diver_overlap_reinforce_count;
					d.diver_life_promote = u.diver_life_promote;
					d.diver_attack_promote = u.diver_attack_promote;
					d.diver_heal_promote = u.diver_heal_promote;
					d.diver_param_promote_count = u.diver_param_promote_count;
					d.diver_param_promote_reset_count = u.diver_param_promote_reset_count;
					d.param_promote_limit_count = u.param_promote_limit_count;
					d.diver_param_promote_reset_count = u.param_promote_reset_cost;
					d.diver_max_level = u.diver_max_level;
					d.diver_max_level_over = u.diver_max_level_over;
					d.diver_max_level_over_limit = u.diver_max_level_over_limit;
					d.custom_od_skill_release_count = u.custom_od_skill_release_count;
					// The over-dive skill list is taken only when it is present and non-empty;
					// otherwise the record keeps whatever value a new DiverInfo starts with.
					if (null != u.overdiveSkill && 0 < u.overdiveSkill.Count)
					{
						d.overDiveSkill = u.overdiveSkill;
					}
					if (null != u.customOverdiveSkill)
					{
						d.customOverDiveSkill = u.customOverdiveSkill;
					}
					SaveData.AddDiver(d);
				}
                // Custom skill records go through AddDiver only after every diver record has been
                // added.
                for (int i = 0; i < Data.USER_CUSTOM_SKILL_LIST.Count; i++)
                {
                    _USER_CUSTOM_SKILL data = Data.USER_CUSTOM_SKILL_LIST[i];
                    Dictionary<int, OverDiveSkillData> dict = RootController.Instance.overDiveSkillDictionary;
                    SaveData.AddDiver(new SaveData.DiverInfo()
                    {
                        scitem_id = data.id,
                        scitem_sid = data.skill_id
                    });
                }
                lockFlg.Clear();
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Resets a diver's promoted parameters and updates the currency balances the reply carries.
/// </summary>
public class SCAPI_DiverParameterReset : SCAPI_Base
{
	//成功時：
	[Serializable]
	public class DiverParameterReset
	{
		public int RESULT;
		/// <summary>
		/// id is the inventory id used to find the local record; Done also copies diver_id over the
		/// stored DiverID.
		/// </summary>
		public _BASE_DIVER_DATA BASE_DIVER_DATA;
		public int GEM_BALANCE;
		/// <summary>
		/// Balances arrive as currency_id and currency_balance pairs, and Done maps only two of the
		/// ids.
		/// </summary>
		public List<_GEM_BALANCE_LISTS> GEM_BALANCE_LISTS = new List<_GEM_BALANCE_LISTS>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	[Serializable]
	public class _BASE_DIVER_DATA
	{
		public int id;
		public int user_id;
		public int diver_id;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_life_promote;
		public int diver_attack;
		public int diver_attack_promote;
		public int diver_heal;
		public int diver_heal_promote;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public long created_at;
	}

	[Serializable]
	public class _GEM_BALANCE_LISTS
	{
		public int currency_id;
		public int currency_balance;
	}

	public static DiverParameterReset Data;

	public override void Open() {
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/diver/reinforce/parameter/reset/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverParameterReset>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				// The record is found by inventory id rather than diver id, so the correct copy is
				// updated when several copies share a diver id; the resulting index goes straight
				// to GetDiverInfoIndex.
				int i = SaveData.DiverInventoryIDToIndex(Data.BASE_DIVER_DATA.id);
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(i);
				d.DiverID = Data.BASE_DIVER_DATA.diver_id;
				d.Level = Data.BASE_DIVER_DATA.diver_level;
				d.Exp = Data.BASE_DIVER_DATA.diver_exp;
				d.SkillLevel = Data.BASE_DIVER_DATA.diver_skill_level;
				d.Flag = 0;
				d.hp = Data.BASE_DIVER_DATA.diver_life;
				d.atk = Data.BASE_DIVER_DATA.diver_attack;
				d.heal = Data.BASE_DIVER_DATA.diver_heal;
				d.overlap_count = Data.BASE_DIVER_DATA.diver_overlap_reinforce_count;
				d.diver_life_promote = Data.BASE_DIVER_DATA.diver_life_promote;
				d.diver_attack_promote = Data.BASE_DIVER_DATA.diver_attack_promote;
				d.diver_heal_promote = Data.BASE_DIVER_DATA.diver_heal_promote;
				d.diver_param_promote_count = Data.BASE_DIVER_DATA.diver_param_promote_count;
				d.diver_max_level = Data.BASE_DIVER_DATA.diver_max_level;
				d.diver_max_level_over = Data.BASE_DIVER_DATA.diver_max_level_over;
				d.diver_max_level_over_limit = Data.BASE_DIVER_DATA.diver_max_level_over_limit;
				// currency_id 1 sets GiftPoint and 3 sets BuyPoint; any other id is ignored, and
				// balances missing from the reply keep their old values.
				foreach(_GEM_BALANCE_LISTS gem in Data.GEM_BALANCE_LISTS)
				{
					switch(gem.currency_id)
					{
					case 1:
						s.GiftPoint = gem.currency_balance;
						break;
					case 3:
						s.BuyPoint = gem.currency_balance;
						break;
					}
				}
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Applies the outcome of reinforcing a base diver. The reply's "After" values replace the stored
/// level, experience and stats, and the skill level, overlap count and coin balance are also set.
/// </summary>
public class SCAPI_DiverReinforce : SCAPI_Base {
	//成功時：
	[Serializable]
	public class DiverReinforce
	{
		public int RESULT;
		public string RESULT_TYPE;
		public double REINFORCE_RATE;
		public int GET_EXP;
		public int GAME_COIN;
		public int USE_GAME_COIN;
		public int SKILL_LEVEL_UP_RATE;
        public List<int> RELEASE_OD_SKILL_ID;
        public bool IS_CUSTOM_SKILL_RELEASE;
        /// <summary>
        /// Carries paired Before and After values; Done uses only the After side plus skillLevel.
        /// </summary>
        public _BASE_DIVER BASE_DIVER;
        public _OVERLAP_REINFORCE_DATA OVERLAP_REINFORCE_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	[Serializable]
	public class _BASE_DIVER
	{
		public int diverAttackAfter;
		public int diverExpAfter;
		public int diverExpBefore;
		public int diverHealAfter;
		public int diverHealBefore;
		public int diverInventoryId;
		public int diverLevelAfter;
		public int diverLevelBefore;
		public int diverLifeAfter;
		public int diverLifeBefore;
		public int skillLevel;
	}

	[Serializable]
	public class _OVERLAP_REINFORCE_DATA
	{
		public int equalCardIdCount;
		public int baseDiverOverlapReinforceCountBefore;
		public int baseDiverOverlapReinforceCountAfter;
		public int diverOverlapReinforceCountChangeAmount;
	}

	public static DiverReinforce Data;

	public override void Open() {
		sc = ServerClient.Instance;
        sc.createConnectPost_SID(("/diver/reinforce/" + sc.SESSION_ID) + "@" + sc.ACCESS_TOKEN + "/"+ sc.currentStringParam, null);
        }

    public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverReinforce>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				// Same inventory id lookup as the other update handlers; the reply's
				// diverInventoryId must match an entry already in the saved list.
				int i = SaveData.DiverInventoryIDToIndex(Data.BASE_DIVER.diverInventoryId);
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(i); 
				d.Level = Data.BASE_DIVER.diverLevelAfter;
				d.Exp = Data.BASE_DIVER.diverExpAfter;
				d.hp = Data.BASE_DIVER.diverLifeAfter;
				d.atk = Data.BASE_DIVER.diverAttackAfter;
				d.heal = Data.BASE_DIVER.diverHealAfter;
				d.SkillLevel = Data.BASE_DIVER.skillLevel;
				// The overlap count comes from the After field of OVERLAP_REINFORCE_DATA, so that
				// object has to be present in a successful reply.
				d.overlap_count = Data.OVERLAP_REINFORCE_DATA.baseDiverOverlapReinforceCountAfter;
				// Money is set to GAME_COIN directly; USE_GAME_COIN stays only in Data and is not
				// subtracted here.
				s.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}


/// <summary>
/// Applies a parameter promotion to a base diver. Unlike plain reinforcement it also copies the
/// three promote values, the promote counts and the level caps, but it leaves the overlap count
/// alone.
/// </summary>
public class SCAPI_DiverReinforcePrameter : SCAPI_Base
{
	//成功時：
	[Serializable]
	public class DiverReinforceParameter
	{
		public int RESULT;
		public int GAME_COIN;
		public int USE_GAME_COIN;
		/// <summary>
		/// id is the inventory id Done uses to find the local record.
		/// </summary>
		public _REINFORCED_BASE_DIVER_DATA REINFORCED_BASE_DIVER_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	[Serializable]
	public class _REINFORCED_BASE_DIVER_DATA
	{
		public int id;
		public int diver_id;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_life_promote;
		public int diver_attack;
		public int diver_attack_promote;
		public int diver_heal;
		public int diver_heal_promote;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public int sell_flag;
		public int evolve_num;
		public int evolve_num_status;
		public int param_promote_grade;
		public int param_promote_evolve_flag;
		public int param_promote_evolve_id;
		public int param_promote_limit_count;
		public int param_promote_reset_cost;
		public long created_at;
	}
	
	public static DiverReinforceParameter Data;
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(("/diver/reinforce/parameter/" + sc.SESSION_ID) + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<DiverReinforceParameter>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				int i = SaveData.DiverInventoryIDToIndex(Data.REINFORCED_BASE_DIVER_DATA.id);
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(i); 
				d.Level = Data.REINFORCED_BASE_DIVER_DATA.diver_level;
				d.Exp = Data.REINFORCED_BASE_DIVER_DATA.diver_exp;
				d.hp = Data.REINFORCED_BASE_DIVER_DATA.diver_life;
				d.atk = Data.REINFORCED_BASE_DIVER_DATA.diver_attack;
				d.heal = Data.REINFORCED_BASE_DIVER_DATA.diver_heal;
				d.SkillLevel = Data.REINFORCED_BASE_DIVER_DATA.diver_skill_level;
				d.diver_life_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote;
				d.diver_attack_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote;
				d.diver_heal_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote;
				d.diver_param_promote_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_count;
				d.diver_param_promote_reset_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_reset_count;
				d.diver_max_level = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level;
				d.diver_max_level_over = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over;
				d.diver_max_level_over_limit = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over_limit;
				s.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Evolves a diver while keeping its inventory id; the stored record takes the evolved diver id,
/// level, stats, skill level and over-dive skill data.
/// </summary>
public class SCAPI_DiverEvolve : SCAPI_Base
{
	//成功時：
	[Serializable]
	public class DiverEvolve
	{
		public int RESULT;
		public _NEW_DIVER NEW_DIVER;
        public List<int> RELEASE_OD_SKILL_ID;
        public bool IS_CUSTOM_SKILL_RELEASE;
        public int DIVER_FIRST_ACQUIRE;
		public int GAME_COIN;
		public int USE_GAME_COIN;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	[Serializable]
	public class _NEW_DIVER
	{
		public int id;
		public int user_id;
		public int diver_id;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int param_promote_limit_count;
		/// <summary>
		/// These initializers leave both skill fields non-null when the reply omits those keys.
		/// That matters because Done assigns them to the record without the checks SCAPI_DiverList
		/// applies.
		/// </summary>
		public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
        public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public long created_at;
        public int custom_od_skill_release_count;
    }
	
	public static DiverEvolve Data;
	
	public override void Open() {
		sc = ServerClient.Instance;
        sc.createConnectPost_SID("/diver/evolve/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverEvolve>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				// The lookup uses NEW_DIVER.id, so the record found under that inventory id
				// receives the evolved diver's DiverID instead of a new entry being added.
				int i = SaveData.DiverInventoryIDToIndex(Data.NEW_DIVER.id);
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(i); 
				d.DiverID = Data.NEW_DIVER.diver_id;
				d.Level = Data.NEW_DIVER.diver_level;
				d.Exp = Data.NEW_DIVER.diver_exp;
				d.SkillLevel = Data.NEW_DIVER.diver_skill_level;
				d.Flag = 0;
				// hp, atk and heal come from the diver_base_ fields here, not from diver_life,
				// diver_attack and diver_heal as in the list and reinforce handlers.
				d.hp = Data.NEW_DIVER.diver_base_life;
				d.atk = Data.NEW_DIVER.diver_base_attack;
				d.heal = Data.NEW_DIVER.diver_base_heal;
				d.overlap_count = Data.NEW_DIVER.diver_overlap_reinforce_count;
				d.diver_max_level = Data.NEW_DIVER.diver_max_level;
				d.diver_max_level_over = Data.NEW_DIVER.diver_max_level_over;
				d.diver_max_level_over_limit = Data.NEW_DIVER.diver_max_level_over_limit;
				d.custom_od_skill_release_count = Data.NEW_DIVER.custom_od_skill_release_count;
				// Assigned unconditionally, so an empty list in the reply replaces any over-dive
				// skills stored before.
				d.overDiveSkill = Data.NEW_DIVER.overdiveSkill;
				d.customOverDiveSkill = Data.NEW_DIVER.customOverdiveSkill;
				s.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Performs the same update as SCAPI_DiverEvolve on the parameter route, without over-dive skill
/// data or the custom release count.
/// </summary>
public class SCAPI_DiverEvolveParameter : SCAPI_Base
{
	//成功時：
	[Serializable]
	public class DiverEvolveParameter
	{
		public int RESULT;
		public _NEW_DIVER NEW_DIVER;
		public int DIVER_FIRST_ACQUIRE;
		public int GAME_COIN;
		public int USE_GAME_COIN;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	[Serializable]
	public class _NEW_DIVER
	{
		public int id;
		public int user_id;
		public int diver_id;
		public string diver_name;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		
		public int diver_category_id;
		public int diver_attribution;
		public int diver_attribution_sub;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_evolve;
		public int diver_evolve_id;
		public int diver_evolve_cost;
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;
		public long created_at;
	}
	
	public static DiverEvolveParameter Data;
	
	public override void Open() {
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/diver/evolve/parameter/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverEvolveParameter>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				int i = SaveData.DiverInventoryIDToIndex(Data.NEW_DIVER.id);
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(i); 
				d.DiverID = Data.NEW_DIVER.diver_id;
				d.Level = Data.NEW_DIVER.diver_level;
				d.Exp = Data.NEW_DIVER.diver_exp;
				d.SkillLevel = Data.NEW_DIVER.diver_skill_level;
				d.Flag = 0;
				// As in SCAPI_DiverEvolve, the stats come from the diver_base_ fields.
				d.hp = Data.NEW_DIVER.diver_base_life;
				d.atk = Data.NEW_DIVER.diver_base_attack;
				d.heal = Data.NEW_DIVER.diver_base_heal;
				d.overlap_count = Data.NEW_DIVER.diver_overlap_reinforce_count;
				d.diver_max_level = Data.NEW_DIVER.diver_max_level;
				d.diver_max_level_over = Data.NEW_DIVER.diver_max_level_over;
				d.diver_max_level_over_limit = Data.NEW_DIVER.diver_max_level_over_limit;
				s.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}

/// <summary>
/// Sells divers and updates the coin and exchange point balances.
/// </summary>
public class SCAPI_DiverSell : SCAPI_Base
{
	//成功時：
	[Serializable]
	public class DiverSell
	{
		public int RESULT;
		/// <summary>
		/// DIVER_SELL_AMOUNT stays only in Data; Done does not use it.
		/// </summary>
		public int DIVER_SELL_AMOUNT;
		public int EXCHANGE_POINT_BALANCE;
		public int GAME_COIN_BALANCE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static DiverSell Data;
	
	public override void Open() {
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/user/diver/sell/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res) {
		Data = LitJson.JsonMapper.ToObject<DiverSell>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if(ServerClient.Instance.ConnectActive)
			{
				SaveData.GameData s = SaveData.Data;
				// Both values are balances from the reply and replace the stored ones; this Done
				// removes no entries from the saved diver list.
				s.Money = Data.GAME_COIN_BALANCE;
				s.ExChangePoint = Data.EXCHANGE_POINT_BALANCE;
			}
			return true;
		}
		return false;
	}
}
