using System;

namespace WELNORO
{
	/// <summary>
	/// Plain (non-MonoBehaviour) singleton: the one instance is made on first use, through the
	/// derived class's own constructor, which may be protected.
	/// </summary>
	public class Singleton<T> where T : class
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = (T)Activator.CreateInstance(typeof(T), true);
				}
				return instance;
			}
		}
	}
}
