using UnityEngine;

namespace RailMap
{
	/// <summary>
	/// Root of one area's map prefab: its size, its background textures (one, or two halves for the
	/// last area) with their unlock overlays, the goddess anchor and the stage markers in stage
	/// order.
	/// </summary>
	public class MapRoot : MonoBehaviour
	{
		[SerializeField] UIWidget m_area;
		[SerializeField] UITexture[] m_backgrounds;
		[SerializeField] UITexture[] m_backgroundUnlocks;
		[SerializeField] GameObject m_goddess;
		[SerializeField] GameObject[] m_stagePositions;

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
			return m_goddess;
		}

		/// <summary>
		/// The marker of the index-th stage of the area, or null past the last marker.
		/// </summary>
		public GameObject GetObjects(int index)
		{
			return (index >= 0 && index < m_stagePositions.Length) ? m_stagePositions[index] : null;
		}

		public UITexture GetBackgroundTexture(int index)
		{
			return m_backgrounds[index];
		}

		/// <summary>
		/// The unlock overlay over the index-th background, or null where the area has none.
		/// </summary>
		public UITexture GetBackgroundUnlockTexture(int index)
		{
			return (m_backgroundUnlocks != null && index < m_backgroundUnlocks.Length) ? m_backgroundUnlocks[index] : null;
		}
	}
}
