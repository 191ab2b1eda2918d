/*
 * Rebuilds one page-indicator dot per active child of a parent object, cloning a template dot into
 * a grid. It then lights the dot of the current page. The returned count lets the caller size its
 * paging to the same number.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャウィンドウのページ位置（ドット）。ページ数だけドットを並べ、表示中のページのドットを点ける。
/// </summary>
public class GachaPageControl : MonoBehaviour
{
	[SerializeField] UIGrid grid;
	[SerializeField] GameObject dot;	//copy from

	List<GameObject> dots = new List<GameObject>();

	/// <summary>
	/// parentの表示中の子1つを1ページとしてドットを作り、ページ数を返す
	/// </summary>
	public int initWithParents(GameObject parent)
	{
		// Dots from an earlier call are destroyed first, so calling this again does not leave
		// extra dots.
		foreach (GameObject go in dots)
		{
			Destroy(go);
		}
		dots.Clear();

		int maxPage = 0;
		foreach (Transform child in parent.transform)
		{
			// Inactive children are not counted, so hidden gacha pages get no dot.
			if (child.gameObject.activeSelf)
			{
				dots.Add(NGUITools.AddChild(grid.gameObject, dot));
				maxPage++;
			}
		}
		// ページが1つならドットは出さない
		gameObject.SetActive(1 < maxPage);
		// The grid is asked to lay out the new dots again.
		grid.repositionNow = true;
		setPage(0);
		return maxPage;
	}

	public void setPage(int page)
	{
		for (int i = 0; i < dots.Count; i++)
		{
			// A page outside 0..Count-1 leaves every dot off.
			MenuUtil.Active(dots[i], "on", i == page);
		}
	}
}
