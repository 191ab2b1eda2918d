/*
 * Finds a scene object of type T on first access, caches it, and clears the cache when that object
 * is destroyed; returns null if none exists.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)(object)Object.FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}

	/// <summary>
	/// Clearing lets the next Instance access search the scene again.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
