// Stands in for NGUI's UIPanel. A small replacement written from the game's calls and NGUI's public
// API shape, not NGUI's source: nothing is drawn; the panel keeps its alpha, depth and clip region
// (base region plus offset, which scroll views move), and fits targets inside that region.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField]
	private float mAlpha = 1f;

	[SerializeField]
	private int mDepth = 0;

	[SerializeField]
	private Vector2 mClipOffset = Vector2.zero;

	[SerializeField]
	private Vector4 mClipRange = Vector4.zero;

	[SerializeField]
	private bool mClipSet;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>
	/// The clip region before the offset: centre (x, y) and size (z, w) in the panel's local space.
	/// A panel that was given none clips to the screen of its UIRoot.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get
		{
			if (mClipSet)
			{
				return mClipRange;
			}
			UIRoot r = root;
			return new Vector4(0f, 0f, r.manualWidth, r.manualHeight);
		}
		set
		{
			mClipRange = value;
			mClipSet = true;
		}
	}

	/// <summary>
	/// The region seen through the panel: the base region moved by the clip offset.
	/// </summary>
	internal Vector4 finalClipRegion
	{
		get
		{
			Vector4 r = baseClipRegion;
			return new Vector4(r.x + mClipOffset.x, r.y + mClipOffset.y, r.z, r.w);
		}
	}

	/// <summary>
	/// The corners of the region seen, in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f;
			float y0 = cr.y - cr.w * 0.5f;
			float x1 = x0 + cr.z;
			float y1 = y0 + cr.w;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f))
			};
		}
	}

	public Vector2 GetViewSize()
	{
		Vector4 r = baseClipRegion;
		return new Vector2(r.z, r.w);
	}

	/// <summary>
	/// Nothing is drawn in this stand-in, so there are no draw calls to rebuild.
	/// </summary>
	public void Refresh()
	{
	}

	/// <summary>
	/// Moves target by the least amount that brings its widgets inside the region seen (or, for
	/// content bigger than the region, that keeps the region inside it).
	/// </summary>
	public void ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target, false);
		Vector4 cr = finalClipRegion;
		Vector2 areaMin = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		Vector2 areaMax = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		Vector2 offset = new Vector2(ConstrainAxis(b.min.x, b.max.x, areaMin.x, areaMax.x), ConstrainAxis(b.min.y, b.max.y, areaMin.y, areaMax.y));
		if (offset.x != 0f || offset.y != 0f)
		{
			target.localPosition += new Vector3(offset.x, offset.y, 0f);
		}
	}

	private static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
		{
			// Bigger than the region: keep the region covered.
			if (min > areaMin)
			{
				return areaMin - min;
			}
			if (max < areaMax)
			{
				return areaMax - max;
			}
			return 0f;
		}
		if (min < areaMin)
		{
			return areaMin - min;
		}
		if (max > areaMax)
		{
			return areaMax - max;
		}
		return 0f;
	}
}
