/*
 * A plain serializable record of one diver's level, stats, promotion values and over-dive skills.
 * It has no behaviour, and both skill fields start as empty objects rather than null.
 */
using System.Collections.Generic;

/// <summary>
/// Another player's diver as the profile and ranking searches send it.
/// </summary>
[System.Serializable]
public class DIVER_PARAM
{
	public int		diver_id;
	public int		diver_level;
	public int		diver_skill_level;
	public int		diver_life;
	public int		diver_attack;
	public int		diver_heal;
	public int		diver_overlap_reinforce_count;
	public int		diver_life_promote;
	public int		diver_attack_promote;
	public int		diver_heal_promote;
	public int		custom_od_skill_release_count;
	public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
	public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
}
