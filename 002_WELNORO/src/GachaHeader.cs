/*
 * Marks the selected gacha tab by lighting one tab's "on" child and turning off the others. Each
 * tab handler just selects its own tab. updateGemValues writes the owned dream drops, diver points
 * and ticket count into the header labels.
 */
using UnityEngine;

/// <summary>
/// ガチャ画面のヘッダー：所持ドリームドロップ・ダイバーポイント・チケットの表示と、選択中のタブ。
/// GachaRootからSendMessageで呼ばれる。
/// </summary>
public class GachaHeader : MonoBehaviour
{
	// タブの並び（GachaRoot.Tabsの番号）
	static readonly string[] tabNames = { "tab_premium", "tab_normal", "tab_ticket" };

	/// <summary>
	/// 選択中のタブの表示を切り替える
	/// </summary>
	public void changeTab(GachaRoot.Tabs tab)
	{
		// tabNames must stay in the same order as the GachaRoot.Tabs values, because the loop
		// index is compared with the enum's integer value.
		for (int i = 0; i < tabNames.Length; i++)
		{
			MenuUtil.Active(gameObject, "tabs/pos/" + tabNames[i] + "/on", i == (int)tab);
		}
	}

	void onTabPremium()
	{
		changeTab(GachaRoot.Tabs.Premium);
	}

	void onTabNormal()
	{
		changeTab(GachaRoot.Tabs.Normal);
	}

	void onTabTicket()
	{
		changeTab(GachaRoot.Tabs.Ticket);
	}

	/// <summary>
	/// 所持数の表示を更新する
	/// </summary>
	void updateGemValues()
	{
		// FindItem returns null when the player owns none of this item, and the label then shows
		// 0.
		SaveData.ItemInfo ticket = SaveData.FindItem(1002);
		MenuUtil.LabelText(gameObject, "dc_value/txt/dc_value", SaveData.GetDCNum().ToString(), false);
		MenuUtil.LabelText(gameObject, "dp_value/txt/dp_value", SaveData.Data.GachaPoint.ToString(), false);
		MenuUtil.LabelText(gameObject, "ticket_value/txt/ticket_value", (ticket == null ? 0 : ticket.ItemNum).ToString(), false);
	}
}
