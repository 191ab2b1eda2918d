// Stand-in for the rest of the Unity engine surface the scripts name: attributes, UnityEvent,
// immediate-mode GUI (nothing is drawn), and the Android bridge (no Java here). Not a rebuild.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute() { }
		public SpaceAttribute(float height) { }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		/// <summary>
		/// The min and max are dropped in this stub, whereas Unity's RangeAttribute keeps them in
		/// public min and max fields that the Inspector reads to clamp the value.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute() { }
		public MultilineAttribute(int lines) { }
	}

	public sealed class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute() { }
		public TextAreaAttribute(int minLines, int maxLines) { }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other != null ? other.fontSize : 0; }
	}

	public class GUISkin : Object
	{
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	/// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Box(Texture image) { }
		public static void Label(string text) { }
		/// <summary>
		/// Both GUILayout.Button overloads always give false, so code behind a layout button never
		/// runs here, unlike Unity, where a click makes the call give true for that frame.
		/// </summary>
		public static bool Button(string text) { return false; }
		public static bool Button(string text, GUIStyle style) { return false; }
		public static string TextField(string text) { return text; }
	}

	/// <summary>The Android bridge: there is no Java runtime here, so calls answer default values (a Java object: a blank one).</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(); }
		public T Get<T>(string fieldName) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		public void Dispose() { }
		static T Blank<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> m_calls = new List<Delegate>();

		public void RemoveAllListeners()
		{
			m_calls.Clear();
		}

		public int GetPersistentEventCount()
		{
			// This stub always gives 0, since it has no listeners set in the Inspector; Unity
			// counts those persistent listeners, and its Invoke calls them along with the ones
			// added by AddListener.
			return 0;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction a in m_calls.ToArray())
			{
				a();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in m_calls.ToArray())
			{
				a(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_calls.Remove(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (UnityAction<T0, T1> a in m_calls.ToArray())
			{
				a(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { m_calls.Remove(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (UnityAction<T0, T1, T2> a in m_calls.ToArray())
			{
				a(arg0, arg1, arg2);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { m_calls.Remove(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (UnityAction<T0, T1, T2, T3> a in m_calls.ToArray())
			{
				a(arg0, arg1, arg2, arg3);
			}
		}
	}
}
