/*
 * Collects a party's over dive skills for one shared popup. Callers clear the list, then call
 * AddOverDiveSkill for each diver with that diver's index. Each released skill is cloned from the
 * RootController master dictionary and tagged with the diver. It is then either added or merged
 * into an existing entry with the same hashCode. OnODSkillBtnClick opens the popup and hands it
 * the accumulated list.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MenuPartyListCommon : MonoBehaviour
{
	/// <summary>
	/// Holds one entry per hashCode and grows across AddOverDiveSkill calls until
	/// ClearOverDiveSkillList empties it.
	/// </summary>
	List<OverDiveSkillData> overDiveSkillList = new List<OverDiveSkillData>();

	public void ClearOverDiveSkillList()
	{
		overDiveSkillList.Clear();
	}

	public void AddOverDiveSkill(SaveData.DiverInfo dInfo, int index)
	{
		// Both the regular skill list and the custom skill are optional, and from either one only
		// entries with skill_released set are registered.
		if (dInfo.overDiveSkill != null)
		{
			foreach (var oDSkill in dInfo.overDiveSkill.Where(x => x.skill_released))
			{
				registerOverDiveSkillEx(oDSkill.skill_id, index, dInfo);
			}
		}
		if (dInfo.customOverDiveSkill != null && dInfo.customOverDiveSkill.skill_released)
		{
			registerOverDiveSkillEx(dInfo.customOverDiveSkill.skill_id, index, dInfo);
		}
	}

	public void OnODSkillBtnClick()
	{
		var popup = Resources.Load("popup/PopupInGameOverDiveSKill") as GameObject;
		var obj = NGUITools.AddChild(GameObject.Find("menu_sub_root"), popup).GetComponent<PopupInGameOverDiveSkill>();
		// Passing true also visits inactive children, so every object in the popup gets the
		// prefab's layer.
		foreach (var item in obj.GetComponentsInChildren<Transform>(true))
		{
			item.gameObject.layer = popup.layer; // 親が切り替わったらUIレイヤーもそれに合わせる
		}
		obj.SetText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_popup_title"), string.Empty);
		obj.SetCallback(delegate () { }, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng);
		obj.Setup(overDiveSkillList);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Follows the same register-or-merge path as registerOverDiveSkillEx, but takes the diver ID
	/// directly and does not compute skill_expand.
	/// </summary>
	void registerOverDiveSkill(int skillId, int diverIndex, int diverId)
	{
		var oDicSkill = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if (!oDicSkill.ContainsKey(skillId))
		{
			// An ID missing from the master dictionary is logged and skipped, which leaves the
			// list unchanged.
			Debug.LogErrorFormat(this, "MenuPartyListCommon: no diver skill found. id = {0}", skillId);
			return;
		}

		var odSkillForReg = oDicSkill[skillId].Clone(diverIndex);
		odSkillForReg.diverId = diverId;
		var regAlready = overDiveSkillList.Find(x => x.hashCode == odSkillForReg.hashCode);

		if (regAlready != null)
		{
			regAlready.Overlap(odSkillForReg);
		}
		else
		{
			overDiveSkillList.Add(odSkillForReg);
		}
	}

	void registerOverDiveSkillEx(int skillId, int diverIndex, SaveData.DiverInfo dInfo)
	{
		var oDicSkill = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if (!oDicSkill.ContainsKey(skillId))
		{
			Debug.LogErrorFormat(this, "MenuPartyListCommon: no diver skill found. id = {0}", skillId);
			return;
		}

		var odSkillForReg = oDicSkill[skillId].Clone(diverIndex);
		odSkillForReg.diverId = dInfo.DiverID;
		odSkillForReg.skill_expand = ODSkillExpandTool.GetExpandValueByDiverInfo(dInfo, odSkillForReg);
		// skill_expandは、OverDiveSkillDataインスタンスの状態に依存しているため、GetExpandValueByDiverInfo後でないとリネームしてはならない。

		var regAlready = overDiveSkillList.Find(x => x.hashCode == odSkillForReg.hashCode);

		// An entry already present with the same hashCode absorbs the new clone through Overlap,
		// so the skill is not listed twice.
		if (regAlready != null)
		{
			regAlready.Overlap(odSkillForReg);
		}
		else
		{
			overDiveSkillList.Add(odSkillForReg);
		}
	}
}
