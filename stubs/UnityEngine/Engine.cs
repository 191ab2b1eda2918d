// Stand-in for the Unity engine's player loop. Not a Unity API: this is the hook that the host
// example and the tests drive. Each Step() is one frame: the destroys asked between frames (in a
// scene's Awake, by a tap), Start, Update, Invoke, coroutines, LateUpdate, end-of-frame
// coroutines, deferred destroys, then a pending scene change, which hands the scene name to
// SceneLoader (the host builds that scene's root scripts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation
		{
			public string method;
			public float due;
			public float repeat;
		}

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static string s_pendingScene;

		/// <summary>Called with the scene name when the code changes scene, after the old scene is gone.</summary>
		public static Action<string> SceneLoader;
		/// <summary>
		/// Called with the path and the blank object that stands for a prefab that isn't there: the
		/// host puts on it the root scripts that the prefab holds, and answers whether it knows them
		/// (then the root hands out no other script of the game).
		/// </summary>
		public static Func<string, GameObject, bool> PrefabLoader;
		/// <summary>Exceptions thrown by scripts during messages and coroutines (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>URLs the code asked the device to open.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>The keyboard the code opened last (TouchScreenKeyboard.Open), for the host or a test to type into.</summary>
		public static TouchScreenKeyboard Keyboard { get { return TouchScreenKeyboard.s_open; } }
		public static bool QuitRequested;
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		/// <summary>The game's Resources folder, where Resources.Load looks for files.</summary>
		public static string ResourcesPath = "Resources";
		static string s_dataPath;

		public static string PersistentDataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					s_dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
				}
				Directory.CreateDirectory(s_dataPath);
				return s_dataPath;
			}
			set { s_dataPath = value; }
		}

		public static string LoadedScene { get; internal set; } = "";

		// ---------------------------------------------------------------- the frame loop

		public static void Step()
		{
			WWW.WaitPending();
			// what was destroyed since the last frame (an object destroyed in its Awake) gets no Start or Update
			FlushDestroys();
			Input.BeginFrame();
			Time.Advance();
			int frame = Time.frameCount;
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_awoken && !mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed)
				{
					mb.m_started = true;
					Call(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed)
				{
					Call(mb, "Update", null);
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				RunInvokes(mb);
			}
			foreach (Coroutine c in AllCoroutines())
			{
				if (c.m_done || c.m_wait is WaitForEndOfFrame || c.m_stepFrame == frame && !(c.m_wait is Coroutine) && !(c.m_wait is CustomYieldInstruction))
				{
					continue;
				}
				if (Ready(c))
				{
					Advance(c);
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed)
				{
					Call(mb, "LateUpdate", null);
				}
			}
			foreach (Coroutine c in AllCoroutines())
			{
				if (!c.m_done && c.m_wait is WaitForEndOfFrame)
				{
					Advance(c);
				}
			}
			FlushDestroys();
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				foreach (GameObject go in s_objects.Where(g => g.transform.parent == null && !g.m_dontDestroy).ToList())
				{
					DestroyNow(go);
				}
				LoadedScene = scene;
				Time.timeSinceLevelLoad = 0f;
				SceneLoader?.Invoke(scene);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>Runs frames until the condition holds; false when it still doesn't after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Step();
			}
			return condition();
		}

		/// <summary>
		/// The app goes to the background (true) or comes back (false): OnApplicationPause to every
		/// active behaviour, as Unity sends it (a coroutine when the method returns one).
		/// </summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.isActiveAndEnabled && !mb.m_destroyed)
				{
					Call(mb, "OnApplicationPause", paused, true);
				}
			}
		}

		/// <summary>Asks for a scene change at the end of this frame, as Unity does.</summary>
		public static void LoadScene(string name)
		{
			s_pendingScene = name;
		}

		/// <summary>Destroys every object and clears the loop's state (between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToList())
			{
				foreach (Component c in go.m_components)
				{
					c.m_destroyed = true;
					(c as MonoBehaviour)?.m_coroutines.Clear();
				}
				go.m_destroyed = true;
			}
			s_objects.Clear();
			s_destroyQueue.Clear();
			s_pendingScene = null;
			Exceptions.Clear();
			OpenedURLs.Clear();
			TouchScreenKeyboard.s_open = null;
			QuitRequested = false;
			LoadedScene = "";
			Time.Reset();
		}

		// ---------------------------------------------------------------- objects

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return s_objects.Where(g => !g.m_destroyed).ToList();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToList())
			{
				foreach (Component c in go.m_components)
				{
					if (c is MonoBehaviour mb)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		static List<Coroutine> AllCoroutines()
		{
			return Behaviours().SelectMany(b => b.m_coroutines).ToList();
		}

		internal static IEnumerable<GameObject> Hierarchy(GameObject root)
		{
			yield return root;
			foreach (Transform c in root.transform.m_children.ToList())
			{
				foreach (GameObject g in Hierarchy(c.gameObject))
				{
					yield return g;
				}
			}
		}

		/// <summary>
		/// GameObject.Find: a name, or a path whose first part is any object ("A/B") or a root
		/// object ("/A/B"); active objects only.
		/// </summary>
		internal static GameObject FindByPath(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject start in LiveObjects().Where(g => g.name == first && g.activeInHierarchy && (!rooted || g.transform.parent == null)))
				{
					Transform t = slash < 0 ? start.transform : start.transform.Find(path.Substring(slash + 1), false);
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
				return null;
			}
			return LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// Types that missing content hands out blank. Asked of a placeholder object, any concrete
		/// component (the prefab or scene would have held it); for a serialized reference, only the
		/// engine's and plug-ins' own types, since a reference to one of the game's objects names an
		/// object of the scene that is not rebuilt.
		/// </summary>
		internal static bool IsBlankable(Type type, bool gameTypes = true)
		{
			if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || !typeof(Object).IsAssignableFrom(type))
			{
				return false;
			}
			string asm = type.Assembly.GetName().Name;
			return gameTypes && typeof(Component).IsAssignableFrom(type) || asm == "UnityEngine" || asm == "Plugins";
		}

		/// <summary>A blank stand-in for a missing child of scene or prefab content.</summary>
		public static GameObject CreatePlaceholder(string name, Transform parent)
		{
			GameObject go = new GameObject(name, parent != null && parent.m_gameObject.m_asset);
			go.m_placeholder = true;
			if (parent != null)
			{
				go.m_prefab = parent.m_gameObject.m_prefab;
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			return go;
		}

		/// <summary>A root object of a scene built by the host: its missing scene content is handed out blank.</summary>
		public static GameObject CreateSceneObject(string name)
		{
			return CreatePlaceholder(name, null);
		}

		internal static GameObject CreateAssetPlaceholder(string name, string path = null)
		{
			GameObject go = new GameObject(name, true);
			go.m_placeholder = true;
			if (path != null && PrefabLoader != null)
			{
				go.m_prefab = true;
				s_dressing++;
				go.m_dressed = PrefabLoader(path, go);
				s_dressing--;
				// its references are linked also when another prefab that names it is being dressed
				int outer = s_dressing;
				s_dressing = 0;
				foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
				{
					LinkPrefabReferences(mb);
				}
				s_dressing = outer;
			}
			return go;
		}

		static int s_dressing;
		static int s_linkDepth;

		/// <summary>A type of which a scene holds one: a SingletonMonoBehaviour, or one with a static Instance of its own type.</summary>
		static bool IsSingleton(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("SingletonMonoBehaviour"))
				{
					return true;
				}
			}
			MemberInfo instance = type.GetMember("Instance", BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
			return (instance as FieldInfo)?.FieldType == type || (instance as PropertyInfo)?.PropertyType == type;
		}

		/// <summary>
		/// On a prefab's stand-in, a serialized reference to one of the game's components that the
		/// prefab would have set: the prefab root's component of that type, else the scene's where
		/// the type is a singleton, else a blank one on a placeholder child.
		/// </summary>
		static void LinkPrefabReferences(MonoBehaviour mb)
		{
			GameObject root = mb.gameObject;
			while (root.transform.m_parent != null && root.transform.m_parent.m_gameObject.m_prefab)
			{
				root = root.transform.m_parent.m_gameObject;
			}
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || HiddenReference(f, mb))
					{
						continue;
					}
					// the entries of an array that the script sized are set one by one
					if (f.FieldType.IsArray && f.GetValue(mb) is Array array && IsGameComponent(f.FieldType.GetElementType()))
					{
						for (int i = 0; i < array.Length; i++)
						{
							array.SetValue(array.GetValue(i) ?? PrefabReference(root, mb, f.FieldType.GetElementType(), f.Name + i), i);
						}
					}
					else if (IsGameComponent(f.FieldType) && f.GetValue(mb) == null)
					{
						f.SetValue(mb, PrefabReference(root, mb, f.FieldType, f.Name));
					}
				}
			}
		}

		/// <summary>A field that Unity serializes: a public or [SerializeField] one that is neither readonly nor [NonSerialized].</summary>
		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		/// <summary>A prefab's reference that the inspector doesn't show: the prefab never set it.</summary>
		static bool HiddenReference(FieldInfo f, Component owner)
		{
			return owner != null && owner.gameObject.m_prefab && typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), true);
		}

		static bool IsGameComponent(Type type)
		{
			return IsBlankable(type) && !IsBlankable(type, false);
		}

		static Component PrefabReference(GameObject root, MonoBehaviour owner, Type type, string name)
		{
			Component found = root.m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed)
				?? (IsSingleton(type) ? Object.FindObjectOfType(type) as Component : null);
			if (found == null && s_linkDepth < 3)
			{
				s_linkDepth++;
				found = CreatePlaceholder(name, owner.transform).AddComponent(type);
				s_linkDepth--;
			}
			return found;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				FillSerializedFields(mb, c.gameObject.m_placeholder, 0);
				if (c.gameObject.m_prefab && s_dressing == 0)
				{
					LinkPrefabReferences(mb);
				}
				if (c.gameObject.activeInHierarchy)
				{
					Awake(mb);
				}
			}
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.m_awoken = true;
			Call(mb, "Awake", null);
			if (mb.enabled && mb.isActiveAndEnabled && !mb.m_destroyed)
			{
				Call(mb, "OnEnable", null);
			}
		}

		internal static List<Behaviour> ActiveBehaviours(GameObject go)
		{
			return Hierarchy(go).SelectMany(g => g.m_components).OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();
		}

		internal static void ActivationChanged(GameObject go, List<Behaviour> before)
		{
			HashSet<Behaviour> was = new HashSet<Behaviour>(before);
			foreach (GameObject g in Hierarchy(go).ToList())
			{
				foreach (Component c in g.m_components.ToList())
				{
					if (!(c is MonoBehaviour mb) || mb.m_destroyed)
					{
						continue;
					}
					bool active = g.activeInHierarchy;
					if (active && !mb.m_awoken)
					{
						Awake(mb);
					}
					else if (active && mb.enabled && !was.Contains(mb))
					{
						Call(mb, "OnEnable", null);
					}
					else if (!active && was.Contains(mb))
					{
						Call(mb, "OnDisable", null);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && b.gameObject != null && b.gameObject.activeInHierarchy)
			{
				if (!mb.m_awoken)
				{
					Awake(mb);
				}
				else
				{
					Call(mb, b.enabled ? "OnEnable" : "OnDisable", null);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void FlushDestroys()
		{
			foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToList())
			{
				if (d.Value <= Time.time)
				{
					s_destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				// Out of its parent first: a destroyed transform no longer equals itself to the list.
				if (go.transform.m_parent != null)
				{
					go.transform.m_parent.m_children.Remove(go.transform);
				}
				List<GameObject> all = Hierarchy(go).ToList();
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToList())
					{
						DestroyComponent(c);
					}
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject?.m_components.Remove(c);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (c is MonoBehaviour mb)
			{
				if (mb.isActiveAndEnabled)
				{
					Call(mb, "OnDisable", null);
				}
				if (mb.m_awoken)
				{
					Call(mb, "OnDestroy", null);
				}
				foreach (Coroutine co in mb.m_coroutines.ToList())
				{
					co.Stop();
				}
				mb.m_invokes.Clear();
			}
			c.m_destroyed = true;
		}

		// ---------------------------------------------------------------- serialized fields

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
			{
				return true;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && !typeof(IDictionary).IsAssignableFrom(t);
		}

		/// <summary>
		/// Gives the fields that Unity would have deserialized their values: empty strings, arrays and
		/// lists, serializable classes, and on placeholder content blank references for engine and
		/// plug-in objects that a scene or prefab would have set. The serializable objects of a
		/// game script (also those the script made, and the entries of its arrays and lists of
		/// them) are the script's content: their references are set the same way, under the script
		/// (only the references, in those the script made).
		/// </summary>
		internal static void FillSerializedFields(object target, bool placeholderRefs, int depth, Component owner = null, bool refsOnly = false)
		{
			owner = owner ?? target as Component;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || HiddenReference(f, owner))
					{
						continue;
					}
					// the empty entries of an array of engine objects that the script sized: the content's objects
					if (f.GetValue(target) is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						for (int i = 0; i < a.Length; i++)
						{
							a.SetValue(a.GetValue(i) ?? BlankValue(a.GetType().GetElementType(), f.Name + i, owner, placeholderRefs, depth), i);
						}
					}
					object value = f.GetValue(target);
					if (value != null)
					{
						foreach (object o in value as IList ?? new[] { value })
						{
							if (o != null && depth < 4 && !(o is Object) && !(o is string) && o.GetType().IsClass && IsSerializable(o.GetType()) && owner != null && !IsBlankable(owner.GetType(), false))
							{
								FillSerializedFields(o, placeholderRefs, depth + 1, owner, true);
							}
						}
						continue;
					}
					if (refsOnly && !typeof(Object).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					object v = BlankValue(f.FieldType, f.Name, owner, placeholderRefs, depth);
					if (v != null)
					{
						f.SetValue(target, v);
					}
				}
			}
		}

		static object BlankValue(Type ft, string name, Component owner, bool placeholderRefs, int depth)
		{
			if (ft == typeof(string))
			{
				return "";
			}
			if (ft.IsArray && ft.GetArrayRank() == 1 && IsSerializable(ft.GetElementType()))
			{
				return Array.CreateInstance(ft.GetElementType(), 0);
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(ft.GetGenericArguments()[0]))
			{
				return Activator.CreateInstance(ft);
			}
			if (typeof(Object).IsAssignableFrom(ft))
			{
				if (!placeholderRefs || owner == null || depth > 4 || !(ft == typeof(GameObject) || ft == typeof(Transform) || IsBlankable(ft, false)))
				{
					return null;
				}
				if (!typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject))
				{
					return Activator.CreateInstance(ft, true);
				}
				if (ft == typeof(GameObject) && owner is MonoBehaviour && PrefabLoader != null)
				{
					// a prefab that the script instantiates: the asset, when the host's table names its root scripts under SCRIPT.FIELD
					GameObject asset = CreateAssetPlaceholder(name, owner.GetType().Name + "." + name);
					if (asset.m_dressed)
					{
						return asset;
					}
					Object.DestroyImmediate(asset);
				}
				GameObject go = CreatePlaceholder(name, owner.transform);
				if (ft == typeof(GameObject))
				{
					return go;
				}
				return go.GetComponent(ft);
			}
			if (ft.IsClass && !ft.IsAbstract && IsSerializable(ft) && depth < 4 && ft.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(ft);
				FillSerializedFields(o, placeholderRefs && owner != null && !IsBlankable(owner.GetType(), false), depth + 1, owner);
				return o;
			}
			return null;
		}

		// ---------------------------------------------------------------- Instantiate

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is GameObject go)
			{
				return CloneObject(go, parent);
			}
			if (original is Component c)
			{
				GameObject copy = CloneObject(c.gameObject, parent);
				int index = c.gameObject.m_components.IndexOf(c);
				return copy.m_components[index];
			}
			Object o = (Object)MemberwiseCopy(original);
			o.m_id = new Object().GetInstanceID();
			o.m_destroyed = false;
			return o;
		}

		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object MemberwiseCopy(object o)
		{
			return s_memberwiseClone.Invoke(o, null);
		}

		static GameObject CloneObject(GameObject src, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneNode(src, map);
			root.name = src.name + "(Clone)";
			foreach (Object copy in map.Values)
			{
				if (copy is Component comp && !(copy is Transform))
				{
					Remap(comp, map);
				}
			}
			if (parent != null)
			{
				root.transform.m_parent = parent;
				parent.m_children.Add(root.transform);
			}
			foreach (GameObject g in Hierarchy(root).ToList())
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
				{
					if (!mb.m_awoken && !mb.m_destroyed)
					{
						Awake(mb);
					}
				}
			}
			return root;
		}

		static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.m_placeholder = src.m_placeholder;
			go.m_prefab = src.m_prefab;
			go.m_dressed = src.m_dressed;
			go.layer = src.layer;
			go.tag = src.tag;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)MemberwiseCopy(c);
				copy.m_id = new Object().GetInstanceID();
				copy.m_gameObject = go;
				if (copy is MonoBehaviour mb)
				{
					mb.m_awoken = false;
					mb.m_started = false;
					mb.m_coroutines = new List<Coroutine>();
					mb.m_invokes = new List<Invocation>();
				}
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CloneNode(child.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		static void Remap(Component comp, Dictionary<Object, Object> map)
		{
			RemapFields(comp, map, 0);
		}

		// Points references into the copied hierarchy at their copies, as Unity's Instantiate does,
		// through lists, arrays and serializable classes.
		static void RemapFields(object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(target);
					object mapped = RemapValue(v, map, depth);
					if (!ReferenceEquals(mapped, v))
					{
						f.SetValue(target, mapped);
					}
				}
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v is Object o)
			{
				return map.TryGetValue(o, out Object m) ? m : v;
			}
			if (depth > 3 || v == null)
			{
				return v;
			}
			if (v is Array arr && arr.Rank == 1)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(RemapValue(copy.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			Type vt = v.GetType();
			if (v is IList list && vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object e in list)
				{
					copy.Add(RemapValue(e, map, depth + 1));
				}
				return copy;
			}
			if (vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate))
			{
				object copy = MemberwiseCopy(v);
				RemapFields(copy, map, depth + 1);
				return copy;
			}
			return v;
		}

		// ---------------------------------------------------------------- messages

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			string key = type.FullName + "." + name + "/" + argc;
			if (s_methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == argc) ?? ms.FirstOrDefault();
			}
			s_methods[key] = found;
			return found;
		}

		/// <summary>Calls a message method if the behaviour has one; a method returning IEnumerator runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0);
			if (m == null)
			{
				return false;
			}
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { ConvertArg(arg, m.GetParameters()[0].ParameterType) };
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine && mb.gameObject.activeInHierarchy)
				{
					StartCoroutine(mb, routine, name);
				}
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			return true;
		}

		static object ConvertArg(object arg, Type type)
		{
			if (arg == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(arg))
			{
				return arg;
			}
			return Convert.ChangeType(arg, type);
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool unused)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
			{
				if (!mb.m_destroyed)
				{
					received |= Call(mb, name, value, value != null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb.m_destroyed)
			{
				return;
			}
			foreach (Invocation inv in mb.m_invokes.ToList())
			{
				if (inv.due > Time.time || !mb.m_invokes.Contains(inv))
				{
					continue;
				}
				if (inv.repeat >= 0f)
				{
					inv.due += Math.Max(inv.repeat, Time.deltaTime);
				}
				else
				{
					mb.m_invokes.Remove(inv);
				}
				Call(mb, inv.method, null);
			}
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			owner.m_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.m_wait)
			{
				case Coroutine other:
					return other.m_done;
				case CustomYieldInstruction cy:
					return !cy.keepWaiting;
				case WaitForSeconds _:
					return Time.time >= c.m_resumeAt;
				default:
					return true;
			}
		}

		static void Advance(Coroutine c)
		{
			c.m_wait = null;
			c.m_stepFrame = Time.frameCount;
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0)
				{
					c.Stop();
					return;
				}
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					c.Stop();
					return;
				}
				if (c.m_done)
				{
					return;
				}
				if (!more)
				{
					c.m_stack.Pop();
					continue;
				}
				object cur = top.Current;
				switch (cur)
				{
					case WaitForSeconds ws:
						c.m_wait = ws;
						c.m_resumeAt = Time.time + ws.m_seconds;
						return;
					case Coroutine other:
						if (other.m_done)
						{
							continue;
						}
						c.m_wait = other;
						return;
					case CustomYieldInstruction cy:
						if (!cy.keepWaiting)
						{
							continue;
						}
						c.m_wait = cy;
						return;
					case IEnumerator nested:
						c.m_stack.Push(nested);
						continue;
					default:
						c.m_wait = cur as YieldInstruction;
						return;
				}
			}
		}
	}
}
