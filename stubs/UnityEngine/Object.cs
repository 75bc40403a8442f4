// Stand-in for UnityEngine.Object (Unity 4.x): names, Unity's "fake null" (a destroyed object
// compares equal to null and converts to false), Instantiate, Destroy, DontDestroyOnLoad and
// FindObject(s)OfType. The bookkeeping behind them lives in Engine.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		int m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null) return c.m_GameObject.m_Name;
				return m_Name;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		// A fresh identity for a copy made by MemberwiseClone.
		internal void ResetObjectState()
		{
			m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
			m_Destroyed = false;
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		// Copy used by Instantiate for objects that are neither GameObjects nor Components.
		internal virtual Object InstantiateCopy() { return ShallowCopy(); }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if ((object)other == null && o != null) return false;
			return this == other;
		}
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if ((object)go != null) go.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}
	}

	public class UnityException : SystemException
	{
		public UnityException(string message) : base(message) { }
	}
}
