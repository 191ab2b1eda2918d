// Stands in for NGUI's UIProgressBar and UISlider. A small replacement written from the game's calls
// and NGUI's public API shape, not NGUI's source: the bar keeps its value (0 to 1) and shows it as the
// fill amount of its foreground sprite. There is no dragging of the thumb here.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField]
	protected UIWidget mFG;

	[SerializeField]
	protected float mValue = 1f;

	/// <summary>
	/// The widget that shows the value. When none was set (by the prefab that isn't here), the bar's
	/// own widget, or a sprite added to the bar's object.
	/// </summary>
	public UIWidget foregroundWidget
	{
		get
		{
			if (mFG == null)
			{
				mFG = GetComponent<UIWidget>();
				if (mFG == null)
				{
					mFG = gameObject.AddComponent<UISprite>();
				}
			}
			return mFG;
		}
		set
		{
			mFG = value;
			ShowValue();
		}
	}

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			ShowValue();
		}
	}

	private void ShowValue()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null)
		{
			sprite.fillAmount = mValue;
		}
	}
}

public class UISlider : UIProgressBar
{
}
