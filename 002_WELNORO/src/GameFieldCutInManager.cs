using UnityEngine;

/// <summary>
/// Plays the skill cut-ins over the field through the cut-in prefab, which it places under the
/// centre panel when the field starts.
/// </summary>
public class GameFieldCutInManager : SingletonMonoBehaviour<GameFieldCutInManager>
{
	prd_Skill_CutIn cutIn;

	void Start()
	{
		GameObject prefab = Resources.Load("INGame/prd_skill_cutin") as GameObject;
		GameObject obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
		MenuUtil.SetLayer(obj, prefab.layer);
		cutIn = obj.GetComponent<prd_Skill_CutIn>();
	}

	/// <summary>
	/// 敵のスキル名のカットイン.
	/// </summary>
	public void StartEnemySkillCutIn(string skillName)
	{
		cutIn.StartEnemySkillCutIn(skillName);
	}

	/// <summary>
	/// コンボボーナスのカットイン. comboValue はダメージ倍率.
	/// </summary>
	public void StartComboCutIn(float comboValue)
	{
		cutIn.StartComboCutIn(comboValue);
	}

	/// <summary>
	/// ODスキル名のカットイン.
	/// </summary>
	public void StartOverDiveSkillCutIn(string skillName)
	{
		cutIn.StartOverDiveSkillCutIn(skillName);
	}
}
