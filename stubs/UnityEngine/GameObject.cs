// Stand-in for UnityEngine.GameObject (Unity 4.x): the component bag, active flags, tag and
// layer, lookup by name and tag, and SendMessage/SendMessageUpwards.
// A new GameObject is a root object of the current scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.s_GameObjects.Add(this);
		}

		// Used by Instantiate: the clone is registered by Engine once its hierarchy is complete.
		internal GameObject(GameObject original)
		{
			m_Name = original.m_Name;
			m_Tag = original.m_Tag;
			layer = original.layer;
			m_ActiveSelf = original.m_ActiveSelf;
			hideFlags = original.hideFlags;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			bool nowActive = activeInHierarchy;
			if (!wasActive && nowActive) Engine.Activate(this);
			else if (wasActive && !nowActive) Engine.Deactivate(this);
		}

		// Shortcuts of Unity 4.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Engine.s_Behaviours.Add(mb);
				if (activeInHierarchy) Engine.AwakeAndEnable(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			return found.ToArray();
		}

		public T[] GetComponents<T>() where T : Component { return Cast<T>(GetComponents(typeof(T))); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(this, type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, type, includeInactive, found);
		}

		internal static T[] Cast<T>(Component[] all)
		{
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)(object)all[i];
			return result;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.DeliverMessage(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				received |= Engine.DeliverMessage(t.m_GameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- lookup ----

		// By name among active objects; a name with '/' is a path ("/Root/Child" must start at a root).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.s_GameObjects)
					if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in Engine.s_GameObjects)
			{
				if (go.m_Destroyed || go.m_Name != first || !go.activeInHierarchy) continue;
				if (fromRoot && (object)go.m_Transform.m_Parent != null) continue;
				Transform found = rest == null ? go.m_Transform : go.m_Transform.Find(rest);
				if ((object)found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// Any tag string is accepted in this stub and just gives a match or null; Unity throws a
		/// UnityException when the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.s_GameObjects)
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array in this stub, where Unity throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.s_GameObjects)
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}
	}
}
