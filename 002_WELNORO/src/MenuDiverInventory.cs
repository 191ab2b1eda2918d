/*
 * Builds the diver lists for the diver screens as lists of save-data indexes. Each update clears
 * the caller's list, keeps the indexes that pass isCategory (and isFilter for filtered lists),
 * then orders them with one comparator. The filter strings, sort type, order flag and SortCategory
 * are public fields on the singleton, so whichever screen or sort popup last set them decides the
 * next build. Filtering reads only master data through MenuUtil.GetDiverData, while sorting also
 * reads per-diver save info.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダイバー一覧の絞り込みと並び替え.
/// 強化, 進化, 編成, ダイバー一覧の各画面と並び替えポップアップ (MenuDiverSort) が共有し, 条件は画面をまたいで残る.
/// 一覧の中身は SaveData のダイバーリストのインデックス (0 と空き枠, カスタムスキルは入らない).
/// 絞り込みは押されているボタンの番号 (1 から) を並べた文字列で "1" は全て.
/// 属性は 2 から 白,赤,青,緑,紫 (サブ属性も見る), レア度は 2 から ★1,★2..., カテゴリは 2 から categoryNames の順.
/// </summary>
public class MenuDiverInventory : SingletonMonoBehaviour<MenuDiverInventory>
{
	/// <summary>
	/// A filter string holding this value passes every diver for that filter, whatever other
	/// buttons it also lists.
	/// </summary>
	const string StrFilterAll = "1";

	/// <summary>
	/// カテゴリの絞り込みボタンの順 (番号 2 から). 並べる時もこの順 (ダイバーが先).
	/// </summary>
	static readonly string[] categoryNames = { "diver", "grow_exp", "grow_skill", "grow_evolve", "grow_param" };

	// 絞り込み
	[HideInInspector] public string ElementSortFilter = StrFilterAll;
	[HideInInspector] public string RaritySortFilter = StrFilterAll;
	[HideInInspector] public string CategorySortFilter = StrFilterAll;

	// 並び替え (bSortOrder が true なら昇順)
	[HideInInspector] public SORT_TYPE SortType = SORT_TYPE.GETORDER;
	/// <summary>
	/// False, the default, puts larger sort values first; ties fall back to newest first whatever
	/// this flag says.
	/// </summary>
	[HideInInspector] public bool bSortOrder = false;

	/// <summary>
	/// どの画面の一覧か. DIVER (編成, 強化のベース), EVOLVE (進化のベース), RAINFORCE (強化の素材) は
	/// パラメータ強化素材 (grow_param) を除き, ALL (ダイバー一覧) は全て.
	/// </summary>
	[HideInInspector] public SORT_CATEGORY SortCategory = SORT_CATEGORY.ALL;

	/// <summary>
	/// 開いている並び替えポップアップ.
	/// </summary>
	[HideInInspector] public MenuDiverSort mDiverSort;

	/// <summary>
	/// Only the three filters are reset; sort type, order and SortCategory are left as they are.
	/// </summary>
	public void restoreDiverFilterALL()
	{
		ElementSortFilter = StrFilterAll;
		RaritySortFilter = StrFilterAll;
		CategorySortFilter = StrFilterAll;
	}

	public void restoreDiverCategoryFilter()
	{
		CategorySortFilter = StrFilterAll;
	}

	public void restoreDiverRarityFilter()
	{
		RaritySortFilter = StrFilterAll;
	}

	/// <summary>
	/// 絞り込みも並び替えもしない一覧 (SortCategory のダイバーを入手順に).
	/// </summary>
	public void setDefaultDiverList(ref List<int> list)
	{
		list.Clear();
		for (int i = 0; i < SaveData.Data.diverList.Count; i++)
		{
			// The list stays in ascending index order, since no sort is applied here.
			if (isCategory(i))
			{
				list.Add(i);
			}
		}
	}

	/// <summary>
	/// Forwards to the plain overload; the list is filled in place either way.
	/// </summary>
	public void updateDiverInventory(ref List<int> list)
	{
		updateDiverInventory(list);
	}

	/// <summary>
	/// list を SortCategory のダイバーから絞り込みに合うものにして並べる.
	/// </summary>
	public void updateDiverInventory(List<int> list)
	{
		list.Clear();
		for (int i = 0; i < SaveData.Data.diverList.Count; i++)
		{
			// isCategory runs first, so isFilter, which does not null-check the master data, only
			// sees indexes that have it.
			if (isCategory(i) && isFilter(i))
			{
				list.Add(i);
			}
		}
		sort(list);
	}

	/// <summary>
	/// パラメータ強化素材 (grow_param) だけの一覧. 絞り込みはせず並び替えだけする.
	/// </summary>
	public void updateDiverInventoryParameter(List<int> list)
	{
		list.Clear();
		for (int i = 0; i < SaveData.Data.diverList.Count; i++)
		{
			DiversData.DiverData data = MenuUtil.GetDiverData(i);
			if (data != null && data.category == "grow_param")
			{
				list.Add(i);
			}
		}
		// Every entry here is grow_param, so the category step of sort never separates them and
		// only SortType and acquisition order decide.
		sort(list);
	}

	//-------------------------------------------------------.

	private bool isCategory(int index)
	{
		DiversData.DiverData data = MenuUtil.GetDiverData(index);
		// Index 0 and slots without master data are never listed.
		if (index <= 0 || data == null)
		{
			return false;
		}
		// Only the ALL screen keeps grow_param entries; any other SortCategory drops them.
		return SortCategory == SORT_CATEGORY.ALL || data.category != "grow_param";
	}

	private bool isFilter(int index)
	{
		DiversData.DiverData data = MenuUtil.GetDiverData(index);
		// A diver passes the element filter if it is all, lists main attribute + 2, or lists sub
		// attribute + 2 when the sub attribute is 0 or more. Example: filter "35" with main 1 and
		// sub 3 tests "3" and "5", so it passes on either.
		if (!ElementSortFilter.Contains(StrFilterAll)
			&& !ElementSortFilter.Contains((data.attribution + 2).ToString())
			&& !(0 <= data.attribution_sub && ElementSortFilter.Contains((data.attribution_sub + 2).ToString())))
		{
			return false;
		}
		// Rarity is zero-based here, so ★1 (rarity 0) is button 2.
		if (!RaritySortFilter.Contains(StrFilterAll) && !RaritySortFilter.Contains((data.rarity + 2).ToString()))
		{
			return false;
		}
		if (!CategorySortFilter.Contains(StrFilterAll) && !CategorySortFilter.Contains((categoryRank(data) + 2).ToString()))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// categoryNames の何番目か (知らないカテゴリは最後).
	/// </summary>
	private static int categoryRank(DiversData.DiverData data)
	{
		int rank = System.Array.IndexOf(categoryNames, data.category);
		// Example: "grow_skill" gives 2; a category not in the array gives 5, after every listed
		// one.
		return (rank < 0) ? categoryNames.Length : rank;
	}

	/// <summary>
	/// カテゴリの順 (強化の素材選びでは素材が先) に並べ, 同じカテゴリの中を SortType で並べる.
	/// 値が同じなら新しく入手したものが先.
	/// </summary>
	private void sort(List<int> list)
	{
		list.Sort((a, b) =>
		{
			DiversData.DiverData ad = MenuUtil.GetDiverData(a);
			DiversData.DiverData bd = MenuUtil.GetDiverData(b);
			int ac = categoryRank(ad);
			int bc = categoryRank(bd);
			if (ac != bc)
			{
				// On the reinforcement material screen plain divers (rank 0) go after every
				// material category; other categories keep array order.
				if (SortCategory == SORT_CATEGORY.RAINFORCE && (ac == 0 || bc == 0))
				{
					return (ac == 0) ? 1 : -1;
				}
				return ac - bc;
			}

			// TYPE compares type names ordinally; every other SortType compares the number from
			// sortValue.
			int res = (SortType == SORT_TYPE.TYPE) ? string.CompareOrdinal(ad.type_name, bd.type_name) : sortValue(a, ad).CompareTo(sortValue(b, bd));
			if (res == 0)
			{
				// For equal values, acquisition order is compared and negated, so the newer diver
				// comes first regardless of bSortOrder.
				res = getOrder(a).CompareTo(getOrder(b));
				return -res;
			}
			// Example: LEVEL 10 against 20 gives res -1; with bSortOrder false this returns 1, so
			// the level-20 diver is placed first.
			return bSortOrder ? res : -res;
		});
	}

	private long getOrder(int index)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		// CreatedAt is shifted 20 bits so it dominates; InventoryDID only orders divers with equal
		// CreatedAt, and keeps that order while below 2^20.
		return (info.CreatedAt << 20) + info.InventoryDID;
	}

	private long sortValue(int index, DiversData.DiverData data)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		switch (SortType)
		{
			case SORT_TYPE.USE:
				// 1 for a diver in any party or set as an element leader, so the default
				// descending order lists those first.
				return (MenuUtil.CheckPartyAll(index) || MenuUtil.IsLeaderDiver(index)) ? 1 : 0;
			case SORT_TYPE.ATTRIBUTE:
				// Negated so the default descending order lists attribute 0 first, then 1, and so
				// on.
				return -data.attribution;
			case SORT_TYPE.LEVEL:
				return info.Level;
			case SORT_TYPE.RARITY:
				return data.rarity;
			case SORT_TYPE.OVERDIVE:
				return info.overlap_count;
			case SORT_TYPE.ATK:
				return info.atk;
			case SORT_TYPE.HEAL:
				return info.heal;
			case SORT_TYPE.HP:
				return info.hp;
			case SORT_TYPE.EXPT:
				return data.exchange_point;
		}
		// GETORDER and any type not listed sort by acquisition order.
		return getOrder(index);
	}
}
