// Stand-in for the Unity engine's MonoBehaviour and coroutine types: message methods are found by
// reflection and called by the frame loop in Engine.cs. Not a rebuild.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal List<Coroutine> m_coroutines = new List<Coroutine>();
		internal List<Engine.Invocation> m_invokes = new List<Engine.Invocation>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, value == null ? null : new object[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (c.m_methodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (c.m_root == routine)
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			m_invokes.Add(new Engine.Invocation { method = methodName, due = Time.time + time, repeat = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			m_invokes.Add(new Engine.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke()
		{
			m_invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			m_invokes.RemoveAll(i => i.method == methodName);
		}

		public bool IsInvoking()
		{
			return m_invokes.Count > 0;
		}

		public bool IsInvoking(string methodName)
		{
			return m_invokes.Exists(i => i.method == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_predicate(); }
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_until;

		public WaitForSecondsRealtime(float time)
		{
			m_until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_until; }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// The operation counts as finished at once, with isDone always true and progress always 1,
		/// whereas Unity reports false and a rising progress until the load ends.
		/// </summary>
		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}
	}

	/// <summary>A running coroutine: a stack of nested enumerators, stepped by the frame loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeAt;
		internal int m_stepFrame;
		internal bool m_done;

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}
	}
}
