// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour):
// not a rebuild, only what lets the game's scripts run headless. See Engine.cs for the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_id;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		// Unity's "fake null": a destroyed object compares equal to null.
		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				Engine.QueueDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.DestroyNow(obj);
			}
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				// The root of a child's hierarchy gets marked as kept in this stub, whereas Unity
				// applies DontDestroyOnLoad only to root GameObjects and only warns when given
				// anything else.
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Engine.Clone(original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Engine.Clone(original, null);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate<Object>(original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroy;
		// A stand-in for scene or prefab content that isn't there: looking up a missing child or an
		// engine or plug-in component on it hands a blank one instead of null.
		internal bool m_placeholder;
		internal bool m_asset;
		// Content of a prefab that the host put scripts on: its blank components get the game's
		// references that the prefab would have set.
		internal bool m_prefab;
		// The root of such a prefab: it holds the scripts the host named, and no other of the game.
		internal bool m_dressed;
		internal Transform m_transform;

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_asset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_asset)
				{
					return false;
				}
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		[Obsolete]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			List<Behaviour> before = Engine.ActiveBehaviours(this);
			m_activeSelf = value;
			Engine.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
			{
				return m_transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			if (m_placeholder && Engine.IsBlankable(type, !m_dressed))
			{
				return AddComponent(type);
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			return m_components.FirstOrDefault(c => c.GetType().Name == type && !c.m_destroyed);
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject go in Engine.Hierarchy(this))
			{
				if (includeInactive || go.activeInHierarchy || go == this)
				{
					foreach (Component c in go.m_components)
					{
						if (c is T t && !c.m_destroyed)
						{
							return t;
						}
					}
				}
			}
			if (m_placeholder && Engine.IsBlankable(typeof(T), !m_dressed))
			{
				return (T)(object)AddComponent(typeof(T));
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.Hierarchy(this))
			{
				if (includeInactive || go.activeInHierarchy || go == this)
				{
					found.AddRange(go.m_components.Where(c => c is T && !c.m_destroyed).Cast<T>());
				}
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			// Inactive parents are searched too in this stub, whereas Unity's GetComponentInParent
			// without includeInactive skips components on inactive GameObjects.
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				foreach (Component c in t.m_gameObject.m_components)
				{
					if (c is T found && !c.m_destroyed)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, options, false);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				// The options argument is ignored, and every object is sent the message as
				// DontRequireReceiver, so a missing receiver is never reported, unlike Unity,
				// which logs an error under RequireReceiver.
				Engine.SendMessage(t.m_gameObject, methodName, value, SendMessageOptions.DontRequireReceiver, false);
			}
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (GameObject go in Engine.Hierarchy(this).ToList())
			{
				// As in SendMessageUpwards, options is ignored, so RequireReceiver never reports a
				// missing receiver here.
				Engine.SendMessage(go, methodName, value, SendMessageOptions.DontRequireReceiver, false);
			}
		}

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public static GameObject Find(string name)
		{
			return Engine.FindByPath(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined simply matches nothing here and gives null, unlike Unity,
			// which throws for an undefined tag.
			return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject?.transform; }
		}

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set
			{
				if (m_gameObject != null)
				{
					m_gameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_gameObject.GetComponent(type);
		}

		public bool TryGetComponent<T>(out T component)
		{
			return m_gameObject.TryGetComponent(out component);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.BroadcastMessage(methodName, value, options);
		}

		public bool CompareTag(string t)
		{
			return m_gameObject.CompareTag(t);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
