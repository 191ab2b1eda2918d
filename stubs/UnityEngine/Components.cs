// Stand-in for the Unity engine's built-in components that the scripts touch (Animator, Camera,
// colliders, particles, audio). They keep their state; nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int nameHash;
		public int fullPathHash;
		public int shortNameHash;
		public float normalizedTime;
		public float length;

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == fullPathHash || h == shortNameHash;
		}
	}

	/// <summary>
	/// Keeps its parameters and the last state played; with no animation assets, every state is at
	/// its end. A clip's end event that the host's prefab table names is sent to the object when the
	/// clip that its trigger starts would end.
	/// </summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		int m_state;
		int m_shortState;

		/// <summary>Not a Unity API: by trigger, the end event of the clip it starts and the clip's length in seconds.</summary>
		public readonly Dictionary<string, KeyValuePair<string, float>> EndEvents = new Dictionary<string, KeyValuePair<string, float>>();

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public void Play(string stateName)
		{
			Play(stateName, 0);
		}

		public void Play(string stateName, int layer, float normalizedTime = 0f)
		{
			string full = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			m_state = StringToHash(full);
			m_shortState = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
		}

		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		public void SetInteger(int id, int value) { m_parameters["#" + id] = value; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public void SetTrigger(string name)
		{
			m_parameters[name] = true;
			KeyValuePair<string, float> end;
			MonoBehaviour[] scripts = GetComponents<MonoBehaviour>();
			if (EndEvents.TryGetValue(name, out end) && scripts.Length > 0)
			{
				scripts[0].StartCoroutine(EndEvent(end.Key, end.Value));
			}
		}

		System.Collections.IEnumerator EndEvent(string method, float length)
		{
			yield return new WaitForSeconds(length);
			SendMessage(method);
		}

		public void ResetTrigger(string name) { m_parameters.Remove(name); }
		public bool GetBool(string name) { return m_parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public int GetInteger(string name) { return m_parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public float GetFloat(string name) { return m_parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = m_state, fullPathHash = m_state, shortNameHash = m_shortState, normalizedTime = 1f, length = 0f };
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		public bool orthographic { get; set; } = true;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;

		public static Camera main
		{
			get { return FindObjectOfType<Camera>(); }
		}

		/// <summary>An orthographic camera: the screen's height spans 2 x orthographicSize world units.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform != null ? transform.position : Vector3.zero;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform != null ? transform.position : Vector3.zero;
			return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public Color startColor { get; set; } = Color.white;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
	}
}
