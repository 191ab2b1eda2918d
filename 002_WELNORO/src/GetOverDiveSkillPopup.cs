/*
 * Builds a popup that lists over dive skills. Initialize looks up each id in the RootController
 * skill dictionary and clones a hidden template into a UITable once for each id it finds. It then
 * moves a divider, the custom-release title and a message after those clones. Finally it wires the
 * button through SetButtonCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetOverDiveSkillPopup : MonoBehaviour
{
	[SerializeField]
	private GameObject skillPrefab;

	[SerializeField]
	private GameObject releaseODSkillTitleGameObject;

	[SerializeField]
	private GameObject relaseCustomODSkillTitleGameObject;

	[SerializeField]
	private GameObject line;

	[SerializeField]
	private UITable parentUITable;

	[SerializeField]
	private UIButton button;

	[SerializeField]
	private GameObject releaseMessage;

	[SerializeField]
	private UIScrollView scrollView;

	public void Initialize(List<int> odSkillList, bool isCustomSkillRelease, Action callback = null)
	{
		Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// The template stays inactive so that it never shows itself; each clone is activated
		// explicitly after NGUITools.AddChild.
		skillPrefab.SetActive(false);
		foreach (int odSkill in odSkillList)
		{
			// Ids missing from the dictionary are skipped and add neither a row nor an offset.
			if (overDiveSkillDictionary.ContainsKey(odSkill))
			{
				GameObject gameObject = NGUITools.AddChild(parentUITable.gameObject, skillPrefab);
				gameObject.SetActive(true);
				UIViewOverDiveSkill component = gameObject.GetComponent<UIViewOverDiveSkill>();
				component.Setup(overDiveSkillDictionary[odSkill]);
				// Each added row raises the table by 46 units, so three known ids move it up 138.
				parentUITable.transform.localPosition = new Vector3(parentUITable.transform.localPosition.x, parentUITable.transform.localPosition.y + 46f, parentUITable.transform.localPosition.z);
			}
		}
		// The count is of the ids passed in, not of rows actually added, so a list holding only
		// unknown ids still shows the divider.
		line.SetActive(isCustomSkillRelease && odSkillList.Count > 0);
		// These SetAsLastSibling calls place the divider, title and message after the cloned rows,
		// in that order.
		line.transform.SetAsLastSibling();
		relaseCustomODSkillTitleGameObject.SetActive(isCustomSkillRelease);
		relaseCustomODSkillTitleGameObject.transform.SetAsLastSibling();
		releaseMessage.SetActive(isCustomSkillRelease);
		releaseMessage.transform.SetAsLastSibling();
		SetButtonCallback(callback);
	}

	public void SetButtonCallback(Action callback)
	{
		// A null callback leaves the button's existing delegates untouched; otherwise
		// EventDelegate.Set replaces them.
		if (callback != null)
		{
			EventDelegate.Set(button.onClick, delegate
			{
				callback();
			});
		}
	}
}
