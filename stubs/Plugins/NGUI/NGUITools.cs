// Stands in for NGUI's helper classes NGUITools and NGUIMath (global namespace, as NGUI has them).
// A small replacement written from the game's calls and NGUI's public API shape, not NGUI's source:
// adding, destroying and re-layering children, and measuring the widgets under a transform.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates prefab under parent (a new empty child when prefab is null) with a zero local
	/// position, no rotation, unit scale and the parent's layer.
	/// </summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Takes obj out of its parent at once (so child counts drop now) and destroys it at the end of
	/// the frame.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	/// <summary>
	/// Outside the editor NGUI destroys the object the ordinary (end of frame) way, as the game on
	/// a device did.
	/// </summary>
	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Takes every child out of t at once and destroys them.
	/// </summary>
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Puts go and all its descendants on layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// The first T on go or on one of its ancestors, or null.
	/// </summary>
	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		// the components there are, not blank ones that a placeholder would hand out
		return go.GetComponentInParent<T>();
	}

	/// <summary>
	/// The T on go's topmost ancestor, added there when missing: where a scene's UI root would hold
	/// it, for objects built without their scene.
	/// </summary>
	internal static T FindOrAddOnTop<T>(GameObject go) where T : Component
	{
		T found = FindInParents<T>(go);
		if (found != null)
		{
			return found;
		}
		Transform top = go.transform;
		while (top.parent != null)
		{
			top = top.parent;
		}
		return top.gameObject.AddComponent<T>();
	}
}

public static class NGUIMath
{
	/// <summary>
	/// The bounds of the widgets under trans (trans included), in trans's local space; empty bounds
	/// at the origin when there are none. considerInactive counts widgets of inactive objects too.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(considerInactive);
		bool found = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && !w.enabled)
			{
				continue;
			}
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				if (!found)
				{
					min = p;
					max = p;
					found = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		if (!found)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>
	/// Where the pivot sits in a rectangle, from (0,0) bottom-left to (1,1) top-right.
	/// </summary>
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		Vector2 v = Vector2.zero;
		switch (pivot)
		{
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			v.x = 0.5f;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			v.x = 1f;
			break;
		}
		switch (pivot)
		{
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Right:
			v.y = 0.5f;
			break;
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.TopRight:
			v.y = 1f;
			break;
		}
		return v;
	}

	/// <summary>
	/// The share of the remaining distance a spring of the given strength covers in deltaTime
	/// seconds (frame-rate independent: the same as stepping one millisecond at a time).
	/// </summary>
	internal static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}
}
