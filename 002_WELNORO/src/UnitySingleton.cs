using UnityEngine;

namespace Gallerex.Sdk.Util
{
	/// <summary>
	/// MonoBehaviour singleton that makes itself when first asked for: an object already in the
	/// scene is used, otherwise a new object carrying the component is created and kept across
	/// scene loads.
	/// </summary>
	public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = (T)Object.FindObjectOfType(typeof(T));
					if (instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						Object.DontDestroyOnLoad(go);
						instance = go.AddComponent<T>();
					}
				}
				return instance;
			}
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
