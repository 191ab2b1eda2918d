// Stands in for NGUI's UIRect (the base of widgets and panels) and UIRoot. A small replacement
// written from the game's calls and NGUI's public API shape, not NGUI's source.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor: the transform that side follows (set by a scene or prefab).
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	/// <summary>
	/// The UIRoot above this rect. Built without its scene, an object has none: the topmost
	/// ancestor then gets one, as a scene's "UI Root" object would carry it.
	/// </summary>
	public UIRoot root
	{
		get { return NGUITools.FindOrAddOnTop<UIRoot>(gameObject); }
	}

	/// <summary>
	/// Anchored sides are not followed in this stand-in (no layout of anchors is kept), so there is
	/// nothing to reset or update.
	/// </summary>
	public void ResetAndUpdateAnchors()
	{
	}
}

public class UIRoot : MonoBehaviour
{
	// The game's screens are laid out for a 640-wide portrait screen (its pages are 640 units wide).
	public int manualWidth = 640;

	public int manualHeight = 1136;
}
