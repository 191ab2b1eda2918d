using UnityEngine;

namespace RailMap
{
	/// <summary>
	/// Root of one area's map prefab. The area's size comes from its widget; its children are
	/// found by name: the stage markers "pos_01", "pos_02", ... in stage order, the goddess anchor
	/// "pos_witch", the backgrounds "bg_01" (and "bg_02" for the second half of the last area) with
	/// their unlock overlays "bg_01_unlock", ...
	/// </summary>
	public class MapRoot : MonoBehaviour
	{
		[SerializeField] UIWidget m_area;

		float m_scale = 1.0f;

		/// <summary>
		/// Height of the area as laid out, scale included.
		/// </summary>
		public float GetHeight()
		{
			return m_area.height * m_scale;
		}

		public void SetPosition(Vector2 position)
		{
			transform.localPosition = position;
		}

		public void SetResize(float scale)
		{
			m_scale = scale;
			transform.localScale = new Vector3(scale, scale, 1.0f);
		}

		public GameObject GetGoddess()
		{
			return transform.Find("pos_witch").gameObject;
		}

		/// <summary>
		/// The marker of the index-th stage of the area (from 0), or null where the area has none.
		/// </summary>
		public GameObject GetObjects(int index)
		{
			Transform pos = transform.Find(string.Format("pos_{0:D2}", index + 1));
			return (pos != null) ? pos.gameObject : null;
		}

		public UITexture GetBackgroundTexture(int index)
		{
			return transform.Find(string.Format("bg_{0:D2}", index + 1)).GetComponent<UITexture>();
		}

		/// <summary>
		/// The unlock overlay over the index-th background, or null where the area has none.
		/// </summary>
		public UITexture GetBackgroundUnlockTexture(int index)
		{
			Transform bg = transform.Find(string.Format("bg_{0:D2}_unlock", index + 1));
			return (bg != null) ? bg.GetComponent<UITexture>() : null;
		}
	}
}
