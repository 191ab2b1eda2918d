// Stand-in for the Unity engine's assets: Resources.Load reads files under the game's Resources
// folder as TextAsset, or a ScriptableObject from the JSON of its serialized fields; any other
// asset that isn't there is a blank placeholder. Not a rebuild.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Asset types here hold plain data only; nothing in them decodes, draws or plays an asset.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D() : this(2, 2)
		{
		}

		/// <summary>
		/// Returns true for any non-empty data and leaves width and height as they were, unlike
		/// Unity, which decodes PNG or JPG data and resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			return data != null && data.Length > 0;
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always gives a new shader, unlike Unity, which returns null for an unknown name.
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}

	/// <summary>Geometry data only: vertices and triangle indices; nothing is drawn.</summary>
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
		}
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public static class Resources
	{
		static readonly string[] s_extensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

		static string FindFile(string path)
		{
			string basePath = Path.Combine(Engine.ResourcesPath, path);
			return s_extensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (path == null)
			{
				return null;
			}
			string file = FindFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
			{
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (file != null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// A ScriptableObject asset kept as the JSON of its serialized fields.
				Object asset = (Object)Activator.CreateInstance(type, true);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
				(asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				asset.name = Path.GetFileNameWithoutExtension(file);
				return asset;
			}
			// A missing GameObject, component or other asset yields a blank placeholder here,
			// where Unity's Resources.Load returns null.
			string name = path.Split('/').Last();
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				return Engine.CreateAssetPlaceholder(name, path);
			}
			if (typeof(Component).IsAssignableFrom(type) && Engine.IsBlankable(type))
			{
				return Engine.CreateAssetPlaceholder(name, path).GetComponent(type);
			}
			if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(TextAsset))
			{
				Object blank = (Object)Activator.CreateInstance(type, true);
				blank.name = name;
				return blank;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Always empty, unlike Unity, which returns every matching asset under the path.
			return new T[0];
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		public static void UnloadAsset(Object asset)
		{
		}
	}

	/// <summary>A bundle file as a blank container: its assets are blank placeholders (the art is not here).</summary>
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}

		public Object LoadAsset(string name)
		{
			return Engine.CreateAssetPlaceholder(name);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)Resources.Load(Guid.NewGuid().ToString("N") + "/" + name, typeof(T));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

		/// <summary>
		/// The tangents are dropped and Evaluate interpolates linearly, unlike Unity's curves,
		/// which use them.
		/// </summary>
		public Keyframe(float time, float value, float inTangent, float outTangent) : this(time, value)
		{
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public int length
		{
			get { return keys.Length; }
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
				}
			}
			return keys[keys.Length - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
