/*
 * Shows one reward's icon and its "name×amount" label. Setup clears the old icon, then picks the
 * icon and the name by the reward's category. OnClick opens the diver profile, and only for diver
 * rewards that carry diver_info.
 */
using UnityEngine;

/// <summary>
/// 報酬一件の表示 (アイコンと名前×数). ダイバーの報酬はタップでプロフィールを開く.
/// ミッションの一覧・詳細とポイント報酬で使う
/// </summary>
public class UIViewReward : MonoBehaviour
{
	[SerializeField]
	GameObject goIcon;				// アイコンを置く場所
	[SerializeField]
	GameObject prefabFaceIcon;		// ダイバー・カスタムスキルのアイコン (MenuFaceIcon)
	[SerializeField]
	UILabel labelReward;			// 名前×数

	MissionReward reward;

	/// <summary>
	/// 報酬を表示する. null なら何も出さない
	/// </summary>
	public void Setup(MissionReward reward)
	{
		this.reward = reward;
		// Old icons are destroyed first, so calling Setup again on a reused row never stacks
		// icons; this also happens when reward is null.
		NGUITools.DestroyChildren(goIcon.transform);
		if (reward == null)
		{
			labelReward.text = string.Empty;
			return;
		}

		// The category name is the fallback; diver rewards and item rewards replace it with their
		// own name when one is found.
		string name = SaveData.GetItemCategoryName((int)reward.reward_category);
		switch (reward.reward_category)
		{
		case MISSON_REWARD_CATEGORY.MISSION_DIVER:
			{
				MenuFaceIcon icon = NGUITools.AddChild(goIcon, prefabFaceIcon).GetComponent<MenuFaceIcon>();
				icon.SetFaceIcon(reward.reward_item_id, reward.reward_item_level);
				icon.DisableSubject();
				icon.DisableOverDive();
				icon.HideTouch();
				if (reward.diver_info != null)
				{
					name = reward.diver_info.name;
				}
			}
			break;
		case MISSON_REWARD_CATEGORY.MISSION_DIVER_CS:
			{
				var skillDic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
				// A custom-skill reward whose id is missing from the dictionary gets no icon but
				// still gets its label.
				if (skillDic.ContainsKey(reward.reward_item_id))
				{
					MenuFaceIcon icon = NGUITools.AddChild(goIcon, prefabFaceIcon).GetComponent<MenuFaceIcon>();
					icon.SetCSIcon(skillDic[reward.reward_item_id].skill_icon);
					icon.DisableSubject();
					icon.DisableOverDive();
					icon.HideTouch();
				}
			}
			break;
		default:
			MenuUtil.SetItemIcon(goIcon, null,
				SaveData.GetIconSpriteName(reward.reward_item_icon),
				SaveData.GetIconFrameSpriteName(reward.reward_item_icon),
				SaveData.GetIconBGSpriteName(reward.reward_item_icon),
				SaveData.GetIconSpriteColor(reward.reward_item_icon), -1, -1);
			ServerClientDB.ItemInfo item;
			// Only MISSION_ITEM rewards take their name from the item table; an id missing from
			// the table keeps the category name.
			if (reward.reward_category == MISSON_REWARD_CATEGORY.MISSION_ITEM
				&& SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable.TryGetValue(reward.reward_item_id, out item))
			{
				name = item.item_name;
			}
			break;
		}
		labelReward.text = string.Format("{0}×{1}", name, reward.reward_item_amount);
	}

	/// <summary>
	/// ダイバーの報酬ならプロフィールを開く
	/// </summary>
	void OnClick()
	{
		// Rewards that are not divers, and divers without diver_info, ignore the tap.
		if (reward == null || reward.reward_category != MISSON_REWARD_CATEGORY.MISSION_DIVER || reward.diver_info == null)
		{
			return;
		}
		// Taps are ignored while the menu is moving or a popup is shown.
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}
		// The OK sound plays only when the profile actually opened.
		if (Menu.MenuSubRoot.OpenProfileMissionReward(reward))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}
}
