using System.Collections.Generic;

/// <summary>
/// What the diver profile window shows for one diver: the owned copy's state joined with its
/// master data. DiverProfileWindow.makeDiverProfileWithDiverInfoData fills it and
/// initWithDiverProfile draws it.
/// </summary>
public class DiverProfile
{
	// Diver
	public int diver_id;
	public int diver_inventoryid;
	public string name;
	public string comment;
	public string type_txt;
	public int image_id;
	public int cost;
	public bool isLock;

	// Attribute, rarity
	public int attr_main;
	public int attr_sub;
	public int cur_rarity;
	public int max_rarity;

	// Level, over-dive
	public int cur_lv;
	public int max_lv;
	public int add_lv;
	public int cur_od;
	public int max_od;

	// Parameters: the base value and the bought boost on top of it
	public int cur_hp;
	public int add_hp;
	public int cur_atk;
	public int add_atk;
	public int cur_heal;
	public int add_heal;
	public int param_promote_count;
	public int param_promote_limit_count;
	public int param_promote_reset_count;

	// Skills
	public int auto_skill;
	public int use_skill;
	public int skill_level;
	public int custom_od_skill_release_count;
	public List<DiversData.JSON_OverDiveSkill> overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
	public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();

	// Profile, sound
	public string profile_info;
	public string profile_voice;
	public string profile_illust;
	public List<string> voice_list = new List<string>();
	public string bgm;
}
