// Stand-in for the Unity engine's Transform: the hierarchy, lookup by path, and local and world
// position, rotation and scale. Not a rebuild.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Adds to localPosition as given, unlike Unity, whose Translate moves along the object's own
	/// axes by default.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			List<Behaviour> before = Engine.ActiveBehaviours(m_gameObject);
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.ActivationChanged(m_gameObject, before);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform t = m_parent; t != null; t = t.m_parent)
				{
					s = Vector3.Scale(s, t.localScale);
				}
				return s;
			}
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localRotation * Vector3.Scale(p, localScale) + localPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Translate(Vector3 translation)
		{
			localPosition += translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float x, float y, float z)
		{
			Rotate(new Vector3(x, y, z));
		}

		public Transform Find(string path)
		{
			return Find(path, true);
		}

		/// <summary>A missing child of placeholder content is made blank, unless make is false (GameObject.Find only looks).</summary>
		internal Transform Find(string path, bool make)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				// ".." is the parent, as Unity's Find takes it (the game finds sibling popups so).
				if (part == "..")
				{
					t = t.m_parent;
					if (t == null)
					{
						return null;
					}
					continue;
				}
				Transform next = null;
				foreach (Transform c in t.m_children)
				{
					if (c.m_gameObject.name == part && !c.m_gameObject.m_destroyed)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					if (!t.m_gameObject.m_placeholder || !make)
					{
						return null;
					}
					next = Engine.CreatePlaceholder(part, t).transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public Transform GetChild(int index)
		{
			// A child asked of missing content by number is a blank placeholder, as one asked by name.
			while (index >= m_children.Count && m_gameObject.m_placeholder)
			{
				Engine.CreatePlaceholder(m_gameObject.name + "_" + m_children.Count, this);
			}
			return m_children[index];
		}

		public int GetSiblingIndex()
		{
			// A root always gives 0 in this stub, unlike Unity, where a root's index is its place
			// among the scene's roots.
			return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				return;
			}
			m_parent.m_children.Remove(this);
			m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_parent)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform c in m_children.ToArray())
			{
				c.SetParent(null);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}
	}
}
