// Stands in for NGUI's layout containers: UIWidgetContainer, UIGrid and UITable. A small replacement
// written from the game's calls and NGUI's public API shape, not NGUI's source. Both lay out their
// active children (in sibling order, or by name when sorting is Alphabetic) when they start, when
// Reposition is called, or on the frame after repositionNow is set, then call onReposition.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>
/// Places children in fixed-size cells, left to right (or top to bottom), wrapping after
/// maxPerLine cells when that is above zero.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public enum Sorting
	{
		None,
		Alphabetic
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	public Sorting sorting = Sorting.None;

	public int maxPerLine = 0;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	public bool hideInactive = true;

	public OnReposition onReposition;

	private bool mReposition;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	/// <summary>The children that take part in the layout, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		return UITable.ChildList(transform, hideInactive, sorting == Sorting.Alphabetic);
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	protected void Start()
	{
		Reposition();
		enabled = false;
	}

	protected void Update()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}
}

/// <summary>
/// Places children by their measured widget bounds in rows of up to columns cells (0: one row),
/// each column as wide as its widest child and each row as tall as its tallest, with padding on
/// every side of a cell; rows go down (or up).
/// </summary>
public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up
	}

	public enum Sorting
	{
		None,
		Alphabetic
	}

	public int columns = 0;

	public Direction direction = Direction.Down;

	public Sorting sorting = Sorting.None;

	public bool hideInactive = true;

	public Vector2 padding = Vector2.zero;

	public OnReposition onReposition;

	private bool mReposition;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	public List<Transform> GetChildList()
	{
		return ChildList(transform, hideInactive, sorting == Sorting.Alphabetic);
	}

	internal static List<Transform> ChildList(Transform parent, bool hideInactive, bool byName)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		if (byName)
		{
			list.Sort((a, b) => string.Compare(a.name, b.name));
		}
		return list;
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int count = list.Count;
		Bounds[] measured = new Bounds[count];
		int colCount = columns > 0 ? Mathf.Min(columns, Mathf.Max(count, 1)) : Mathf.Max(count, 1);
		int rowCount = columns > 0 ? (count + columns - 1) / columns : 1;
		Bounds[] colBounds = new Bounds[colCount];
		Bounds[] rowBounds = new Bounds[Mathf.Max(rowCount, 1)];
		bool[] colSet = new bool[colCount];
		bool[] rowSet = new bool[rowBounds.Length];
		for (int i = 0; i < count; i++)
		{
			Transform t = list[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			Vector3 s = t.localScale;
			Vector3 lo = Vector3.Scale(b.min, s);
			Vector3 hi = Vector3.Scale(b.max, s);
			b = new Bounds((lo + hi) * 0.5f, new Vector3(Mathf.Abs(hi.x - lo.x), Mathf.Abs(hi.y - lo.y), Mathf.Abs(hi.z - lo.z)));
			measured[i] = b;
			int c = columns > 0 ? i % columns : i;
			int r = columns > 0 ? i / columns : 0;
			Grow(ref colBounds[c], ref colSet[c], b);
			Grow(ref rowBounds[r], ref rowSet[r], b);
		}
		float cellLeft = 0f;
		float cellTop = 0f;
		for (int i = 0; i < count; i++)
		{
			Transform t = list[i];
			Bounds b = measured[i];
			int c = columns > 0 ? i % columns : i;
			int r = columns > 0 ? i / columns : 0;
			Vector3 pos = t.localPosition;
			pos.x = cellLeft + padding.x - b.min.x;
			pos.y = direction == Direction.Down ? -(cellTop + padding.y) - b.max.y : cellTop + padding.y - b.min.y;
			t.localPosition = pos;
			cellLeft += colBounds[c].size.x + padding.x * 2f;
			if (columns > 0 && c == columns - 1)
			{
				cellLeft = 0f;
				cellTop += rowBounds[r].size.y + padding.y * 2f;
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}

	private static void Grow(ref Bounds total, ref bool set, Bounds b)
	{
		if (!set)
		{
			total = b;
			set = true;
		}
		else
		{
			total.Encapsulate(b.min);
			total.Encapsulate(b.max);
		}
	}

	protected void Start()
	{
		Reposition();
		enabled = false;
	}

	protected void LateUpdate()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}
}
