using UnityEngine;

namespace ValraLix
{
	/// <summary>
	/// An item icon: the item's sprite and colour on its background, under its frame, on a base
	/// widget that sizes the whole icon.
	/// </summary>
	public class ItemIcon : MonoBehaviour
	{
		[SerializeField]
		private UISprite m_icon;
		[SerializeField]
		private UISprite m_frame;
		[SerializeField]
		private UISprite m_bg;
		[SerializeField]
		private UIWidget m_base;

		public void SetIcon(string icon, string frame, string bg, Color color)
		{
			m_icon.spriteName = icon;
			m_icon.color = color;
			m_frame.spriteName = frame;
			m_bg.spriteName = bg;
		}

		/// <summary>
		/// Depths from the top layer down: frame, icon, background, base.
		/// </summary>
		public void SetDepth(int frame, int icon, int bg, int baseDepth)
		{
			m_frame.depth = frame;
			m_icon.depth = icon;
			m_bg.depth = bg;
			m_base.depth = baseDepth;
		}

		public void SetDimensions(int width, int height)
		{
			m_base.SetDimensions(width, height);
			m_bg.SetDimensions(width, height);
			m_icon.SetDimensions(width, height);
			m_frame.SetDimensions(width, height);
		}
	}
}
