// Stands in for NGUI's scrolling parts: UIScrollView, UIDragScrollView, SpringPanel,
// UICenterOnChild and UIWrapContent. A small replacement written from the game's calls and NGUI's
// public API shape, not NGUI's source. A scroll view keeps its position until the code or a pointer
// drag moves it, and a moved panel shifts its clip offset the opposite way, so the region seen stays
// put on screen while the content moves under it.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted
	}

	public Movement movement = Movement.Horizontal;

	/// <summary>The UICenterOnChild that centres this view's content; it registers itself.</summary>
	public UICenterOnChild centerOnChild = null;

	private UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null)
				{
					mPanel = gameObject.AddComponent<UIPanel>();
				}
			}
			return mPanel;
		}
	}

	private bool mDragging;

	private Vector3 mLastPointer;

	/// <summary>Whether a pointer drag is moving the content.</summary>
	public bool isDragging
	{
		get { return mDragging; }
	}

	/// <summary>
	/// A pointer held and moved (the host's press, move, release) drags the content along the view's
	/// axes, a unit a screen pixel. There is no hit test: each active view takes the drag.
	/// </summary>
	protected void Update()
	{
		Vector3 pointer = Input.mousePosition;
		if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
		{
			Vector3 d = pointer - mLastPointer;
			mDragging = mDragging || d != Vector3.zero;
			MoveRelative(new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f));
		}
		else if (!Input.GetMouseButton(0))
		{
			mDragging = false;
		}
		mLastPointer = pointer;
	}

	internal bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	internal bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	/// <summary>The bounds of the content, in the view's local space.</summary>
	internal Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false); }
	}

	/// <summary>Whether the content is taller than the region seen.</summary>
	public bool shouldMoveVertically
	{
		get { return Mathf.RoundToInt(bounds.size.y - panel.GetViewSize().y) > 0; }
	}

	/// <summary>Scrolls to the top-left of the content.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>
	/// Scrolls to x, y (0 to 1 across the content: 0 the left/top edge, 1 the right/bottom edge) on
	/// the axes the view moves along. With updateScrollbars only the clip region follows (the view
	/// itself is not moved).
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
		{
			return;
		}
		UIPanel p = panel;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally)
			{
				pos.x += clip.x - cx;
			}
			if (canMoveVertically)
			{
				pos.y += clip.y - cy;
			}
			transform.localPosition = pos;
		}
		if (canMoveHorizontally)
		{
			clip.x = cx;
		}
		if (canMoveVertically)
		{
			clip.y = cy;
		}
		Vector4 cr = p.baseClipRegion;
		p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// <summary>Moves the content by relative, keeping the region seen in place.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	/// <summary>
	/// There are no scroll bars in this stand-in, and bounds are measured when asked, so there is
	/// nothing to refresh.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}

/// <summary>Lets drags on its object scroll the view above (here each view takes every drag).</summary>
public class UIDragScrollView : MonoBehaviour
{
}

/// <summary>
/// Moves a panel towards a target position frame by frame, like a spring, then disables itself and
/// calls onFinished.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;

	public float strength = 10f;

	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	protected void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringLerp(strength, Time.deltaTime));
		bool done = false;
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			done = true;
		}
		t.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			p.clipOffset = co;
		}
		if (done && onFinished != null)
		{
			onFinished();
		}
	}
}

/// <summary>
/// Centres the scroll view above it on one of its children: the one nearest the view's centre
/// (Recenter) or the one asked for (CenterOn).
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;

	public SpringPanel.OnFinished onFinished;

	public OnCenterCallback onCenter;

	private UIScrollView mScrollView;

	private GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	protected void Start()
	{
		Recenter();
	}

	protected void OnEnable()
	{
		if (mScrollView != null)
		{
			mScrollView.centerOnChild = this;
			Recenter();
		}
	}

	private bool FindScrollView()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
			{
				return false;
			}
			mScrollView.centerOnChild = this;
		}
		return true;
	}

	private Vector3 PanelCenter()
	{
		Vector3[] corners = mScrollView.panel.worldCorners;
		return (corners[2] + corners[0]) * 0.5f;
	}

	/// <summary>Centres on the active child nearest the centre of the view.</summary>
	public void Recenter()
	{
		if (!FindScrollView())
		{
			enabled = false;
			return;
		}
		Vector3 center = PanelCenter();
		Transform closest = null;
		float best = float.MaxValue;
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			float d = (child.position - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = child;
			}
		}
		if (closest != null)
		{
			CenterOn(closest, center);
		}
	}

	public void CenterOn(Transform target)
	{
		if (FindScrollView())
		{
			CenterOn(target, PanelCenter());
		}
	}

	private void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null)
		{
			Transform panelTrans = mScrollView.panel.transform;
			mCenteredObject = target.gameObject;
			Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
			if (!mScrollView.canMoveHorizontally)
			{
				offset.x = 0f;
			}
			if (!mScrollView.canMoveVertically)
			{
				offset.y = 0f;
			}
			offset.z = 0f;
			SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else
		{
			mCenteredObject = null;
		}
		if (onCenter != null)
		{
			onCenter(mCenteredObject);
		}
	}
}

/// <summary>
/// Lays the children of a scroll view's content out in a row or column of itemSize steps, along the
/// axis the view moves.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>Keeps the children's order along the scroll axis and closes the gaps.</summary>
	public void SortBasedOnScrollMovement()
	{
		bool horizontal;
		if (!ScrollAxis(out horizontal))
		{
			return;
		}
		List<Transform> children = Children();
		if (horizontal)
		{
			children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		}
		else
		{
			children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		}
		Place(children, horizontal);
	}

	/// <summary>Orders the children by name along the scroll axis.</summary>
	public void SortAlphabetically()
	{
		bool horizontal;
		if (!ScrollAxis(out horizontal))
		{
			return;
		}
		List<Transform> children = Children();
		children.Sort((a, b) => string.Compare(a.name, b.name));
		Place(children, horizontal);
	}

	private bool ScrollAxis(out bool horizontal)
	{
		horizontal = false;
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		UIScrollView view = p != null ? p.GetComponent<UIScrollView>() : null;
		if (view == null)
		{
			return false;
		}
		if (view.movement == UIScrollView.Movement.Horizontal)
		{
			horizontal = true;
			return true;
		}
		return view.movement == UIScrollView.Movement.Vertical;
	}

	private List<Transform> Children()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			list.Add(t.GetChild(i));
		}
		return list;
	}

	private void Place(List<Transform> children, bool horizontal)
	{
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}
}
