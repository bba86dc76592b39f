// Engine stand-in: objects, the GameObject/Transform hierarchy and components, with Unity 3's
// per-object `active` flag. Messages are found by name through reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextID = 1;
		int m_InstanceID = s_NextID++;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public int GetInstanceID() { return m_InstanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_Destroyed); }
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name; }

		/// <summary>
		/// This stub destroys at once, so the object reads as null and a component leaves its
		/// object straight after the call. Unity waits until the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null) { go.DestroyAll(); return; }
			Component c = obj as Component;
			if (c != null && !(c is Transform))
			{
				c.gameObject.m_Components.Remove(c);
				Engine.Call(c, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// A component is copied alone as a shallow clone, and its copy still points at the
			// same GameObject. Unity copies the whole GameObject and returns the matching
			// component on the copy.
			if (go == null) return (Object)original.MemberwiseClone();
			return Engine.Clone(go);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.active) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_KeepOnLoad;
		internal bool m_IsAsset;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			Engine.s_Objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public NetworkView networkView { get { return GetComponent(typeof(NetworkView)) as NetworkView; } }

		public bool active
		{
			get { return m_Active && !m_Destroyed; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				if (value) Engine.Activated(this);
				else Engine.Deactivated(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.Children()) child.gameObject.SetActiveRecursively(state);
			active = state;
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (active) Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }

		void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			if (!active) return;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && Engine.Call(c, methodName, value, hasValue)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			IEnumerable<GameObject> start = Engine.SceneObjects();
			int first = 0;
			if (name.StartsWith("/")) { first = 1; start = Engine.Roots(); }
			foreach (GameObject go in start)
			{
				if (!go.active || go.name != path[first]) continue;
				Transform t = go.transform;
				for (int i = first + 1; i < path.Length && t != null; i++) t = t.FindChild(path[i]);
				if (t != null && t.gameObject.active) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects()) if (go.active && go.tag == tag) return go;
			return null;
		}

		internal void DestroyAll()
		{
			foreach (Transform child in transform.Children()) child.gameObject.DestroyAll();
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour) Engine.Call(c, "OnDestroy");
				c.m_Destroyed = true;
			}
			// Like Unity, it leaves its parent's children only at the end of the frame.
			if (transform.m_Parent != null) Engine.s_Detach.Add(transform);
			m_Destroyed = true;
			Engine.s_Objects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public bool CompareTag(string t) { return m_GameObject.tag == t; }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

		// On active objects, this one first, then its children depth first.
		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			if (gameObject.active) foreach (Component c in m_GameObject.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in transform.Children()) found.AddRange(child.GetComponentsInChildren(type));
			return found.ToArray();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform[] Children() { return m_Children.ToArray(); }

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null) value.m_Children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		public int childCount { get { return m_Children.Count; } }
		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_Children) if (c.name == part && !c.m_Destroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				// This stub calls OnEnable when a script is enabled but never calls OnDisable when
				// it is disabled, unlike Unity, which calls both.
				if (value && gameObject.active && this is MonoBehaviour) Engine.Call(this, "OnEnable");
			}
		}
	}

	public class Coroutine
	{
		internal IEnumerator m_Routine;
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal object m_Wait;
		internal float m_WaitUntil;
		internal bool m_Done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.s_Coroutines)
				if (c.m_Owner == this && c.m_Name == methodName) c.m_Done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.s_Coroutines) if (c.m_Owner == this) c.m_Done = true;
		}
	}

	// A box collider: center and size in the object's space, without rotation.
	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal bool Raycast(Ray ray, out float distance)
		{
			Vector3 c = transform.position + center;
			Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
			float[] hi = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < Math.Max(tmin, 0)) return false;
			distance = Math.Max(tmin, 0);
			return true;
		}
	}

	public class WheelCollider : Collider { }

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.active) continue;
				foreach (Component c in go.m_Components)
				{
					float d;
					Collider col = c as Collider;
					if (col != null && col.enabled && col.Raycast(ray, out d) && d < best)
					{
						best = d;
						hitInfo.collider = col;
						hitInfo.distance = d;
						hitInfo.point = ray.origin + ray.direction * d;
					}
				}
			}
			return hitInfo.collider != null;
		}
	}

	// An orthographic camera looking along its forward axis.
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		Rect m_PixelRect = new Rect(0, 0, Screen.width, Screen.height);
		public Rect pixelRect { get { return m_PixelRect; } set { m_PixelRect = value; } }
		public float pixelHeight { get { return m_PixelRect.height; } }
		public float pixelWidth { get { return m_PixelRect.width; } }

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go != null ? go.GetComponent(typeof(Camera)) as Camera : null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float unit = orthographicSize / (pixelHeight * 0.5f);
			Vector3 local = new Vector3((pos.x - m_PixelRect.x - pixelWidth * 0.5f) * unit, (pos.y - m_PixelRect.y - pixelHeight * 0.5f) * unit, 0);
			return new Ray(transform.position + transform.rotation * local, transform.forward);
		}
	}

	public class AudioClip : Object { }
	public class Material : Object { }
	public class Texture : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// This stub plays no sound and only sets the flag, so isPlaying stays true until Stop is
		/// called, unlike Unity, where it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
