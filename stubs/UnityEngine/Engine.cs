// UnityEngine.Engine has NO Unity counterpart: it is the host's handle on this stand-in engine.
// The host (or a test) registers scene builders, loads a level through Application.LoadLevel and
// drives the frame loop with Frame/RunFrames/RunUntil. Everything Unity does between frames
// (Awake/OnEnable/Start, Update, coroutines, Invoke, LateUpdate, deferred Destroy, level loading)
// is done here, on the thread that calls Frame.
//
// One Frame(dt):
//   1. Time advances by dt.
//   2. Pending Start calls (an IEnumerator Start runs as a coroutine).
//   3. Update on every enabled MonoBehaviour of an active GameObject.
//   4. Due Invoke/InvokeRepeating calls.
//   5. Coroutines whose wait is over (null or any other value: next frame; WaitForSeconds: game
//      time; a Coroutine: until it ends; AsyncOperation: until isDone; a nested IEnumerator runs
//      in place, like Unity 5.3 and later).
//   6. LateUpdate, then OnGUI (once: there is one GUI event a frame); 7. coroutines waiting on WaitForEndOfFrame; 8. due Destroy calls;
//   9. a level requested with Application.LoadLevel(Async): every root object not marked with
//      DontDestroyOnLoad is destroyed, then the scene's builder runs. Awake/OnEnable of the objects
//      a builder makes run after the builder returns (as Unity wakes a scene once it is loaded), so
//      a builder can set fields first; their Start runs in the next frame.
// An exception thrown by a message or coroutine is logged with Debug.LogException and the loop
// goes on (that coroutine ends).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> s_GameObjects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<Invocation> s_Invokes = new List<Invocation>();
		static List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingLevel;
		static AsyncOperation s_PendingLevelOp;
		static bool s_Loading;
		static bool s_InEndOfFrame;
		static string s_PersistentDataPath;
		static ConcurrentDictionary<string, MethodInfo[]> s_MethodCache = new ConcurrentDictionary<string, MethodInfo[]>();

		internal static string s_LoadedLevelName = "";
		internal static bool s_QuitRequested;

		class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
			public bool cancelled;
		}

		class PendingDestroy
		{
			public Object obj;
			public float time;
		}

		// ================= host API =================

		/// <summary>Registers the code that builds the scene loaded by Application.LoadLevel(name).</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes[name] = build;
		}

		/// <summary>Set by Application.Quit().</summary>
		/// <summary>Blank placeholders of the assets in the game's Resources folders, by path
		/// (Unity reads them from the project; the art is missing here).</summary>
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		public static bool QuitRequested { get { return s_QuitRequested; } }

		/// <summary>Application.persistentDataPath (also where PlayerPrefs are kept). Setting it
		/// overrides the default (env ZENRILIN_DATA, else ~/.zenrilin); null restores the default.
		/// Setting it drops the PlayerPrefs held in memory, so they are read again from the new place.</summary>
		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { s_PersistentDataPath = value; PlayerPrefs.Drop(); }
		}
		internal static string PersistentDataPathOverride { get { return s_PersistentDataPath; } }

		/// <summary>The platform Application.platform reports, as on a device of that kind; null (the
		/// default, and after Reset) reports the system the host runs on.</summary>
		public static RuntimePlatform? Platform { get; set; }

		/// <summary>Runs one frame; Time advances by deltaTime first.</summary>
		public static void Frame(float deltaTime = 1f / 30f)
		{
			Time.Advance(deltaTime);

			RunPendingStarts();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsRunning(mb)) CallMessage(mb, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsRunning(mb)) CallMessage(mb, "LateUpdate");
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsRunning(mb)) CallMessage(mb, "OnGUI");
			RunEndOfFrame();
			RunDestroys();
			if (s_PendingLevel != null) LoadPendingLevel();
		}

		/// <summary>Runs n frames of deltaTime each.</summary>
		public static void RunFrames(int n, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < n; i++) Frame(deltaTime);
		}

		/// <summary>Runs frames of 1/30 s game time until done() is true (checked before each frame);
		/// gives up after timeoutSeconds of wall-clock time. Sleeps 1 ms between frames so work on
		/// other threads can finish. Returns whether done() became true.</summary>
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (true)
			{
				if (done()) return true;
				if (clock.Elapsed.TotalSeconds >= timeoutSeconds) return false;
				Frame();
				Thread.Sleep(1);
			}
		}

		/// <summary>The player clicks (or taps) at a screen position: Input reports the mouse button
		/// down there in the next frame and up in the frame after.</summary>
		public static void Click(Vector3 position)
		{
			Input.Click(position);
		}

		/// <summary>Sends OnApplicationPause(paused) to every MonoBehaviour of an active GameObject,
		/// as Unity does when the app goes to or comes back from the background.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
				MethodInfo m = PickMethod(mb.GetType(), "OnApplicationPause", paused);
				if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { paused });
			}
		}

		/// <summary>Drops every object, scene, coroutine, pending call and the PlayerPrefs held
		/// in memory (the file stays), and resets Time, loadedLevelName and QuitRequested. The
		/// PersistentDataPath override is kept. No OnDisable/OnDestroy is sent.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_PendingStarts.Clear();
			foreach (Coroutine co in s_Coroutines) co.m_Done = true;
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroys.Clear();
			s_Scenes.Clear();
			s_PendingLevel = null;
			s_PendingLevelOp = null;
			s_Loading = false;
			s_InEndOfFrame = false;
			s_LoadedLevelName = "";
			s_QuitRequested = false;
			Platform = null;
			Time.ResetClock();
			Input.Reset();
			PlayerPrefs.Drop();
		}

		// ================= lifecycle =================

		static bool IsRunning(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_StartState == 2 && mb.m_GameObject.activeInHierarchy;
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (s_Loading) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy || !mb.m_Enabled) return;
			if (!mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
			if (!mb.m_Destroyed && mb.m_StartState == 0)
			{
				mb.m_StartState = 1;
				s_PendingStarts.Add(mb);
			}
		}

		// The GameObject has just become active in the hierarchy.
		internal static void Activate(GameObject go)
		{
			if (s_Loading) return;
			ActivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				AwakeAndEnable(mb);
				if (!go.activeInHierarchy) return;
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
		}

		// The GameObject has just become inactive in the hierarchy: its coroutines stop, OnDisable.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				StopCoroutines(mb, null);
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					CallMessage(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && !child.m_Destroyed) Deactivate(child.m_GameObject);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Enabled)
			{
				if (s_Loading || !mb.m_Awoken || (object)mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
				AwakeAndEnable(mb);
			}
			else if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		static void RunPendingStarts()
		{
			List<MonoBehaviour> later = new List<MonoBehaviour>();
			while (s_PendingStarts.Count > 0)
			{
				MonoBehaviour[] batch = s_PendingStarts.ToArray();
				s_PendingStarts.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_Destroyed || mb.m_StartState != 1) continue;
					if (!mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)
					{
						later.Add(mb);
						continue;
					}
					mb.m_StartState = 2;
					IEnumerator routine = CallMessage(mb, "Start") as IEnumerator;
					if (routine != null && !mb.m_Destroyed) StartCoroutine(mb, routine, "Start");
				}
			}
			s_PendingStarts.AddRange(later);
		}

		// ================= reflection =================

		static MethodInfo[] FindMethods(Type type, string name)
		{
			return s_MethodCache.GetOrAdd(type.AssemblyQualifiedName + ":" + name, key =>
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.ContainsGenericParameters) continue;
						if (!found.Exists(x => SameParameters(x, m))) found.Add(m);
					}
				}
				return found.ToArray();
			});
		}

		static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++)
				if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		// A one-parameter method that takes the value, else one without parameters (with a null value
		// the parameterless one comes first).
		static MethodInfo PickMethod(Type type, string name, object value)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in FindMethods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; }
				else if (ps.Length == 1 && one == null)
				{
					Type pt = ps[0].ParameterType;
					if (value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value)) one = m;
				}
			}
			if (value == null) return none ?? one;
			return one ?? none;
		}

		static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
				return null;
			}
		}

		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in FindMethods(mb.GetType(), name))
				if (m.GetParameters().Length == 0) return Call(mb, m, null);
			return null;
		}

		// SendMessage to one GameObject: every MonoBehaviour with a matching method (enabled or not);
		// nothing is delivered to an inactive object. A receiver returning IEnumerator runs as a coroutine.
		internal static bool DeliverMessage(GameObject go, string methodName, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				MethodInfo m = PickMethod(mb.GetType(), methodName, value);
				if (m == null) continue;
				received = true;
				IEnumerator routine = Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
				if (routine != null && !mb.m_Destroyed) StartCoroutine(mb, routine, null);
			}
			return received;
		}

		internal static IEnumerator CallForCoroutine(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo m = PickMethod(mb.GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
		}

		// ================= coroutines =================

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null || owner.m_Destroyed || (object)owner.m_GameObject == null) return null;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_MethodName = methodName;
			co.m_Routine = routine;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine up to its next wait.
		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.m_Done) return;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}

				object y = top.Current;
				co.m_WaitFor = null;
				co.m_WaitOp = null;
				co.m_EndOfFrame = -1;
				co.m_WaitUntil = 0f;
				co.m_ReadyFrame = Time.frameCount + 1;

				if (y is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
				{
					co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					co.m_EndOfFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
					return;
				}
				if (y is Coroutine)
				{
					Coroutine other = (Coroutine)y;
					if (other.m_Done) continue;
					co.m_WaitFor = other;
					return;
				}
				if (y is AsyncOperation && !((AsyncOperation)y).m_IsDone)
				{
					co.m_WaitOp = (AsyncOperation)y;
					return;
				}
				return;
			}
		}

		// Natural end: coroutines waiting on this one go on at once.
		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			foreach (Coroutine waiter in s_Coroutines.ToArray())
				if (!waiter.m_Done && waiter.m_WaitFor == co) Step(waiter);
		}

		static void RunCoroutines()
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_EndOfFrame >= 0) continue;
				bool ready;
				if (co.m_WaitFor != null) ready = co.m_WaitFor.m_Done;
				else if (co.m_WaitOp != null) ready = co.m_WaitOp.m_IsDone;
				else ready = frame >= co.m_ReadyFrame && Time.time >= co.m_WaitUntil;
				if (ready) Step(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void RunEndOfFrame()
		{
			int frame = Time.frameCount;
			s_InEndOfFrame = true;
			try
			{
				foreach (Coroutine co in s_Coroutines.ToArray())
					if (!co.m_Done && co.m_EndOfFrame >= 0 && co.m_EndOfFrame <= frame) Step(co);
			}
			finally
			{
				s_InEndOfFrame = false;
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// methodName null: all of the owner's coroutines.
		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
				if ((object)co.m_Owner == (object)owner && (methodName == null || co.m_MethodName == methodName))
					co.m_Done = true;
		}

		// ================= Invoke =================

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.methodName = methodName;
			inv.time = Time.time + time;
			inv.repeatRate = repeatRate;
			s_Invokes.Add(inv);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation inv in s_Invokes)
				if ((object)inv.owner == (object)owner && (methodName == null || inv.methodName == methodName))
					inv.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.cancelled) continue;
				if (inv.owner.m_Destroyed) { inv.cancelled = true; continue; }
				if (Time.time < inv.time) continue;
				if (inv.repeatRate > 0f) inv.time += inv.repeatRate;
				else inv.cancelled = true;
				MethodInfo m = PickMethod(inv.owner.GetType(), inv.methodName, null);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
					inv.cancelled = true;
					continue;
				}
				Call(inv.owner, m, null);
			}
			s_Invokes.RemoveAll(i => i.cancelled);
		}

		// ================= Destroy =================

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			PendingDestroy d = new PendingDestroy();
			d.obj = obj;
			d.time = Time.time + delay;
			s_PendingDestroys.Add(d);
		}

		static void RunDestroys()
		{
			while (true)
			{
				List<PendingDestroy> due = s_PendingDestroys.FindAll(d => d.time <= Time.time);
				if (due.Count == 0) return;
				s_PendingDestroys.RemoveAll(d => d.time <= Time.time);
				foreach (PendingDestroy d in due) DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					CallMessage(mb, "OnDisable");
				}
				DestroyComponent(c);
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed && mb.m_OnEnableCalled)
					{
						mb.m_OnEnableCalled = false;
						CallMessage(mb, "OnDisable");
					}
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
					if (!c.m_Destroyed) DestroyComponent(c);
				g.m_Destroyed = true;
			}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null)
			{
				parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			if (go.m_Destroyed) return;
			all.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, all);
		}

		// ================= Instantiate =================

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).m_GameObject;
			if ((object)source == null)
			{
				Object copy = original.InstantiateCopy();
				copy.ResetObjectState();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = CloneTree(source, null, map, made);
			root.m_Name = source.m_Name + "(Clone)";
			root.m_Transform.position = placed ? position : source.m_Transform.position;
			root.m_Transform.rotation = placed ? rotation : source.m_Transform.rotation;
			foreach (GameObject g in made)
			{
				foreach (Component c in g.m_Components)
				{
					if (c is Transform) continue;
					Remap(c, map);
					if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
				}
			}
			s_GameObjects.AddRange(made);
			if (root.activeInHierarchy) Activate(root);
			return (object)source == (object)original ? root : map[original];
		}

		static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject g = new GameObject(source);
			map[source] = g;
			map[source.m_Transform] = g.m_Transform;
			made.Add(g);
			g.m_Transform.CopyLocalFrom(source.m_Transform);
			if ((object)parent != null)
			{
				g.m_Transform.m_Parent = parent.m_Transform;
				parent.m_Transform.m_Children.Add(g.m_Transform);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)c.ShallowCopy();
				copy.ResetObjectState();
				copy.m_GameObject = g;
				MonoBehaviour mb = copy as MonoBehaviour;
				if ((object)mb != null)
				{
					mb.m_Awoken = false;
					mb.m_OnEnableCalled = false;
					mb.m_StartState = 0;
				}
				g.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.m_Transform.m_Children)
				if (!child.m_Destroyed) CloneTree(child.m_GameObject, g, map, made);
			return g;
		}

		// References to objects inside the copied hierarchy are pointed at their copies (also inside
		// arrays and List<T> of Unity objects, which get their own copy). An object of a
		// [Serializable] class of the game's, or an array or List<T> of them, is copied by value
		// as Unity's serializer copies it, and remapped in turn.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			Remap(c, typeof(Component), map, 0);
		}

		static void Remap(object c, Type stop, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = c.GetType(); t != null && t != stop; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					Object replacement;
					if (value != null && depth < 7 && ByValue(value.GetType()))
					{
						object copy = CopyByValue(value);
						Remap(copy, typeof(object), map, depth + 1);
						f.SetValue(c, copy);
					}
					else if (value is Array && depth < 7 && ByValue(value.GetType().GetElementType()))
					{
						Array copy = (Array)((Array)value).Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							if (copy.GetValue(i) == null) continue;
							copy.SetValue(CopyByValue(copy.GetValue(i)), i);
							Remap(copy.GetValue(i), typeof(object), map, depth + 1);
						}
						f.SetValue(c, copy);
					}
					else if (value is IList && depth < 7 && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
						&& ByValue(value.GetType().GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							object element = item == null ? null : CopyByValue(item);
							if (element != null) Remap(element, typeof(object), map, depth + 1);
							copy.Add(element);
						}
						f.SetValue(c, copy);
					}
					else if (value is Object)
					{
						if (map.TryGetValue((Object)value, out replacement)) f.SetValue(c, replacement);
					}
					else if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
					{
						Array copy = (Array)((Array)value).Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object e = copy.GetValue(i) as Object;
							if ((object)e != null && map.TryGetValue(e, out replacement)) copy.SetValue(replacement, i);
						}
						f.SetValue(c, copy);
					}
					else if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							Object e = item as Object;
							copy.Add((object)e != null && map.TryGetValue(e, out replacement) ? replacement : item);
						}
						f.SetValue(c, copy);
					}
				}
			}
		}

		static bool ByValue(Type type)
		{
			return type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray && type != typeof(string)
				&& type.Assembly != typeof(object).Assembly && !type.Assembly.GetName().Name.StartsWith("System");
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CopyByValue(object value)
		{
			return s_MemberwiseClone.Invoke(value, null);
		}

		// ================= levels =================

		internal static AsyncOperation RequestLevel(string name, bool async)
		{
			if (name == null || !s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			s_PendingLevel = name;
			s_PendingLevelOp = async ? new AsyncOperation() : null;
			return s_PendingLevelOp;
		}

		static void LoadPendingLevel()
		{
			AsyncOperation op = s_PendingLevelOp;
			if (op != null && !op.allowSceneActivation)
			{
				op.m_Progress = 0.9f;
				return;
			}
			string name = s_PendingLevel;
			s_PendingLevel = null;
			s_PendingLevelOp = null;

			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyGameObject(go);

			s_LoadedLevelName = name;
			s_Loading = true;
			try
			{
				s_Scenes[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_Loading = false;
			}
			// Wake what the builder made (already awake behaviours are left as they are).
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
				}
			}
			if (op != null)
			{
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
		}
	}
}
