using UnityEngine;

namespace ValraLix
{
	/// <summary>
	/// Puts one instance of its prefab under its own object when asked; later calls keep that
	/// instance. The instance is reached through PrefabInstance.
	/// </summary>
	public class PrefabInstantiateHelper : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_prefab;

		private GameObject m_instance;

		public GameObject PrefabInstance
		{
			get { return m_instance; }
		}

		public void Instantiate()
		{
			if (m_instance == null)
			{
				m_instance = NGUITools.AddChild(gameObject, m_prefab);
			}
		}
	}
}
