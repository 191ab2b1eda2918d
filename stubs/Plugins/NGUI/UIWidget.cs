// Stands in for NGUI's widgets: UIWidget, UIBasicSprite, UISprite, UITexture and UILabel. A small
// replacement written from the game's calls and NGUI's public API shape, not NGUI's source: nothing
// is drawn; each widget keeps what it shows (text, sprite name, texture, colour) and its rectangle
// (size and pivot), from which its corners and the bounds of layouts are computed.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField]
	protected Color mColor = Color.white;

	[SerializeField]
	protected Pivot mPivot = Pivot.Center;

	// A blank widget stands for art of a size that isn't here: the game's screen (640x1136).
	[SerializeField]
	protected int mWidth = 640;

	[SerializeField]
	protected int mHeight = 1136;

	[SerializeField]
	protected int mDepth = 0;

	private UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>
	/// The drawn rectangle in local space: (left, bottom, right, top), placed around the pivot.
	/// </summary>
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	/// <summary>
	/// The four corners in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(d.x, d.y, 0f)),
				t.TransformPoint(new Vector3(d.x, d.w, 0f)),
				t.TransformPoint(new Vector3(d.z, d.w, 0f)),
				t.TransformPoint(new Vector3(d.z, d.y, 0f))
			};
		}
	}

	/// <summary>
	/// The panel above this widget; one is made on the topmost ancestor when there is none, as NGUI
	/// makes one for a widget outside any panel.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !IsAncestorOrSelf(mPanel.transform))
			{
				mPanel = NGUITools.FindOrAddOnTop<UIPanel>(gameObject);
			}
			return mPanel;
		}
	}

	private bool IsAncestorOrSelf(Transform candidate)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t == candidate)
			{
				return true;
			}
		}
		return false;
	}

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}

	/// <summary>
	/// Snaps the local position to whole units and the scale to plus or minus one.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
}

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField]
	protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField]
	private string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField]
	private Texture mTexture;

	[SerializeField]
	private Shader mShader;

	[SerializeField]
	private Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField]
	private string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}

	/// <summary>
	/// Colliders are not kept in this stand-in, so there is no collider to fit to the text.
	/// </summary>
	public void ResizeCollider()
	{
	}
}
