using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	/// <summary>
	/// UnityEventExtetionsクラス
	/// </summary>
	public static class UnityEventExtentions 
	{
		/// <summary>
		/// AddDynamicListenerメソッド
		/// </summary>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void AddDynamicListener(this UnityEvent unityEvent, UnityAction call)
		{
			// The call is added at runtime, so it is not saved with the event or shown in the
			// Inspector.
			unityEvent.AddListener(call);
		}

		/// <summary>
		/// AddDynamicListenerメソッド
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void AddDynamicListener<T0>(this UnityEvent<T0> unityEvent, UnityAction<T0> call)
		{
			unityEvent.AddListener(call);
		}
		/// <summary>
		/// AddDynamicListenerメソッド
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <typeparam name="T1"></typeparam>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void AddDynamicListener<T0, T1>(this UnityEvent<T0, T1> unityEvent, UnityAction<T0, T1> call)
		{
			unityEvent.AddListener(call);
		}
		/// <summary>
		/// AddDynamicListenerメソッド
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <typeparam name="T1"></typeparam>
		/// <typeparam name="T2"></typeparam>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void AddDynamicListener<T0, T1, T2>(this UnityEvent<T0, T1, T2> unityEvent, UnityAction<T0, T1, T2> call)
		{
			unityEvent.AddListener(call);
		}
		/// <summary>
		/// AddDynamicListenerメソッド
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <typeparam name="T1"></typeparam>
		/// <typeparam name="T2"></typeparam>
		/// <typeparam name="T3"></typeparam>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void AddDynamicListener<T0, T1, T2, T3>(this UnityEvent<T0, T1, T2, T3> unityEvent, UnityAction<T0, T1, T2, T3> call)
		{
			unityEvent.AddListener(call);
		}

		/// <summary>
		/// RemoveDynamicListenerメソッド
		/// </summary>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void RemoveDynamicListener(this UnityEvent unityEvent, UnityAction call)
		{
			// Removes only the given listener; a delegate with a different target or method will
			// not match, and listeners set in the Inspector are left in place.
			unityEvent.RemoveListener(call);
		}

		/// <summary>
		/// RemoveDynamicListenerメソッド
		/// </summary>
		/// <typeparam name="T0"></typeparam>
		/// <param name="unityEvent"></param>
		/// <param name="call"></param>
		public static void RemoveDynamicListener<T0>(this UnityEvent<T0> unityEvent, UnityAction<T0> call)
		{
			unityEvent.RemoveListener(call);
		}
	}
}
