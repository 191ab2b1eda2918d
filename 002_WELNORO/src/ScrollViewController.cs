/*
 * Builds a list of child objects through a factory the caller supplies, spread over several
 * frames. CreateListStart resets state, stores the parent, count, factory and optional position
 * function, then makes the first batch. Update makes another batch each frame while the factory is
 * set, then clears the factory and calls OnCreateFinished once every index is made. The items
 * returned are kept so ReleaseList can destroy them, while Initialize only forgets them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スクロールビューのリストを作る. 最初に firstSetNum 個を作り, 残りは毎フレーム
/// firstSetNum 個ずつ作る (0 以下なら一度に全部). 全部できたら OnCreateFinished を呼ぶ.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
	/// <summary>
	/// parent の下に index 番の項目を作って返す.
	/// </summary>
	public delegate GameObject callbackCreateObject(GameObject parent, int index);

	/// <summary>
	/// 1 フレームに作る数.
	/// </summary>
	[HideInInspector]
	public int firstSetNum = 0;

	/// <summary>
	/// リストが全部できた時に呼ぶ.
	/// </summary>
	public Action OnCreateFinished;

	private GameObject listParent;
	private int listCount = 0;
	private int madeCount = 0;
	private callbackCreateObject createObject;
	private Func<int, Vector3> listPosition;
	private readonly List<GameObject> items = new List<GameObject>();

	/// <summary>
	/// count 個のリストを作り始める. position があれば項目をその位置に置く.
	/// </summary>
	public void CreateListStart(GameObject parent, int count, callbackCreateObject create, Func<int, Vector3> position = null)
	{
		Initialize();
		listParent = parent;
		listCount = count;
		createObject = create;
		listPosition = position;
		MakeList();
	}

	private void Update()
	{
		if (createObject == null)
		{
			return;
		}
		MakeList();
		if (madeCount >= listCount)
		{
			// Clearing the factory stops later Updates, so OnCreateFinished fires once. A list
			// that is empty, or that is finished in the first batch, still finishes on the next
			// Update.
			createObject = null;
			if (OnCreateFinished != null)
			{
				OnCreateFinished();
			}
		}
	}

	private void MakeList()
	{
		int num = (firstSetNum > 0) ? firstSetNum : listCount;
		// With firstSetNum 5 and count 12, the start makes 0-4, the next frame makes 5-9, and the
		// frame after makes 10-11.
		for (int i = 0; i < num && madeCount < listCount; i++)
		{
			GameObject item = createObject(listParent, madeCount);
			if (item != null)
			{
				if (listPosition != null)
				{
					item.transform.localPosition = listPosition(madeCount);
				}
				items.Add(item);
			}
			// The count goes up even when the factory returns null, so indexes stay in step with
			// the data.
			madeCount++;
		}
	}

	/// <summary>
	/// 全部作り終わっていれば true.
	/// </summary>
	public bool IsMakeListComplete()
	{
		return madeCount >= listCount;
	}

	/// <summary>
	/// 作りかけのリストを止めて最初の状態に戻す (作った項目はそのまま).
	/// </summary>
	public void Initialize()
	{
		createObject = null;
		listParent = null;
		listPosition = null;
		listCount = 0;
		madeCount = 0;
		items.Clear();
	}

	/// <summary>
	/// 作った項目を捨てる.
	/// </summary>
	public void ReleaseList()
	{
		foreach (GameObject item in items)
		{
			if (item != null)
			{
				Destroy(item);
			}
		}
		Initialize();
	}

	/// <summary>
	/// スクロール位置を先頭に戻す.
	/// </summary>
	public void ResetScroll()
	{
		UIScrollView scrollView = GetComponent<UIScrollView>();
		if (scrollView != null)
		{
			scrollView.ResetPosition();
		}
	}
}
