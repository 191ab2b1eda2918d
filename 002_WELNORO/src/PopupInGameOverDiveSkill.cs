using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of the party's over-dive skills: one row per skill with its name and description (the diver's name and figures filled in).
/// </summary>
public class PopupInGameOverDiveSkill : PopupInGame2Btn
{
	public void Setup(List<OverDiveSkillData> skills)
	{
		GameObject grid = transform.Find("pos/scroll/grid").gameObject;
		GameObject prefab = Resources.Load("popup/PopupInGameOverDiveSKillItem") as GameObject;
		foreach (OverDiveSkillData skill in skills)
		{
			GameObject item = NGUITools.AddChild(grid, prefab);
			MenuUtil.SetLayer(item, prefab.layer);
			MenuUtil.LabelText(item, "name", skill.skill_name, false);
			MenuUtil.LabelText(item, "description", skill.ToString(), false);
		}
		UIGrid uiGrid = grid.GetComponent<UIGrid>();
		uiGrid.Reposition();
	}
}
