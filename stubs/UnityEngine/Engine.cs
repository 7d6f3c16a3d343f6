// A plain stand-in for the Unity engine (written from the game's callers and DESIGN.md): the frame loop, messages,
// coroutines, invokes, destroy and scene switching. Engine itself is not a Unity API: it is the control surface the host and tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances time by this fixed step, unlike Unity, where Time.deltaTime follows
		/// the real time each frame took.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		internal const float Eps = 1e-4f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Inv> invokes = new List<Inv>();
		static readonly List<(Object obj, float due)> toDestroy = new List<(Object, float)>();
		static int quiet, buildingAsset;
		static string pendingScene;
		static GameObject hover;
		internal static string activeScene = "";
		internal static int activeSceneIndex = -1;

		class Inv { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }

		/// <summary>Registers a scene builder: it creates the scene's objects; no messages are sent while it runs.</summary>
		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
		}

		/// <summary>Registers a prefab asset, built on first use; Resources.Load(path) returns it.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

		/// <summary>The prefab asset registered under path (null if none).</summary>
		public static GameObject Prefab(string path)
		{
			if (prefabs.TryGetValue(path, out GameObject p) && p) return p;
			if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
			buildingAsset++;
			try { p = build(); } finally { buildingAsset--; }
			foreach (GameObject g in p.Tree(true)) g.isAsset = true;
			return prefabs[path] = p;
		}

		public static void LoadFirstScene(string name) { pendingScene = null; LoadNow(name); }

		/// <summary>Root objects of the active scene and of DontDestroyOnLoad, in creation order.</summary>
		public static IEnumerable<GameObject> Roots() => SceneObjects().Where(g => g.transform.parent == null);

		public static void Run(float seconds) { int n = (int)Math.Round(seconds / FrameTime); for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			MouseMessages();
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed)
				{
					mb.started = true;
					if (Call(mb, "Start", null) is IEnumerator e) StartCoroutine(mb, e, null);
				}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update", null);
			// Invokes and timed destroys come due in time order, as Unity's delayed calls do.
			foreach (Inv inv in invokes.OrderBy(i => i.due).ToArray())
			{
				if (inv.dead || Time.time + Eps < inv.due) continue;
				foreach (var d in toDestroy.Where(d => d.due < inv.due).ToArray()) { toDestroy.Remove(d); DestroyNow(d.obj); }
				if (inv.mb.destroyed) { inv.dead = true; continue; }
				if (inv.rate < 0) inv.dead = true; else inv.due += Math.Max(inv.rate, FrameTime);
				Call(inv.mb, inv.name, null);
			}
			invokes.RemoveAll(i => i.dead);
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Due(false)) Step(c);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate", null);
			GUI.drawn.Clear();
			// OnGUI runs once per frame here, after LateUpdate; Unity calls it several times per
			// frame, once for each GUI event such as layout, repaint and input.
			foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "OnGUI", null);
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Due(true)) Step(c);
			coroutines.RemoveAll(c => c.done);
			// Destroys due this frame happen here, after OnGUI and end-of-frame coroutines, so
			// those still see the object; Unity's docs say the destruction is finished after the
			// current Update loop and before rendering.
			foreach (var d in toDestroy.ToArray()) if (d.due <= Time.time + Eps) { toDestroy.Remove(d); DestroyNow(d.obj); }
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
		}

		/// <summary>Destroys every object (DontDestroyOnLoad too) without messages; clears coroutines, invokes, time, input, screen,
		/// the active scene, built prefabs and Application.logMessageReceived. Registrations stay.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			foreach (GameObject p in prefabs.Values) foreach (GameObject g in p.Tree(true)) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); prefabs.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
			quiet = buildingAsset = 0; pendingScene = null; hover = null;
			activeScene = ""; activeSceneIndex = -1;
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); Resources.Reset(); GUI.drawn.Clear(); EventSystems.EventSystem.pointerOverUI = false;
		}

		// ---- objects and messages ----
		internal static void Register(GameObject g) { if (buildingAsset > 0) g.isAsset = true; else objects.Add(g); }
		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isAsset).ToArray();
		internal static int RootIndex(GameObject g) => Roots().ToList().IndexOf(g);
		static List<MonoBehaviour> Behaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (GameObject g in objects) if (!g.destroyed && g.Live) foreach (Component c in g.components) if (c is MonoBehaviour mb) l.Add(mb);
			return l;
		}

		internal static void ComponentAdded(Component c) { if (quiet == 0 && c is MonoBehaviour && c.go.Live) Wake(c.go); }
		internal static void ActivationChanged(GameObject g, bool live)
		{
			if (quiet > 0) return;
			if (live) { foreach (GameObject x in g.Tree(false).ToArray()) Wake(x); return; }
			foreach (GameObject x in g.Tree(true).ToArray())
				foreach (Component c in x.components.ToArray())
					if (c is MonoBehaviour mb)
					{
						StopCoroutines(mb, co => true);
						if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
					}
		}
		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (quiet > 0 || mb.go == null || !mb.go.Live || !mb.awoken) return;
			if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable", null); }
			else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
		}
		static void Wake(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!g.Live) return;
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
				if (mb.enabled && !mb.onEnabled && g.Live && !mb.destroyed) { mb.onEnabled = true; Call(mb, "OnEnable", null); }
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Find(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
					.OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
			return methods[(t, name)] = m;
		}
		/// <summary>Calls a message by name; an exception is logged as Unity logs it.</summary>
		internal static object Call(MonoBehaviour mb, string name, object arg) => CallByName(mb, name, arg, out _);
		internal static object CallByName(MonoBehaviour mb, string name, object arg, out bool found)
		{
			MethodInfo m = Find(mb.GetType(), name);
			found = m != null;
			if (m == null) return null;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(m.IsStatic ? null : mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		static void MouseMessages()
		{
			Camera cam = Camera.main;
			// Only a 2D collider at the mouse point counts as a hit here; Unity's mouse messages
			// also hit 3D colliders through physics raycasts.
			GameObject hit = cam == null ? null : Physics2D.OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition))?.gameObject;
			if (hover != hit) { if (hover) SendAll(hover, "OnMouseExit"); hover = hit; if (hit) SendAll(hit, "OnMouseEnter"); }
			// Only OnMouseEnter, OnMouseExit and OnMouseDown are sent here; Unity also sends
			// OnMouseOver, OnMouseUp, OnMouseUpAsButton and OnMouseDrag.
			if (Input.GetMouseButtonDown(0) && hit) SendAll(hit, "OnMouseDown");
		}
		internal static void SendAll(GameObject g, string name) { foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb && g.Live && !mb.destroyed) Call(mb, name, null); }

		// ---- invokes ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate)
		{
			if (Find(mb.GetType(), name) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new Inv { mb = mb, name = name, due = Time.time + delay, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) { foreach (Inv i in invokes) if (i.mb == (object)mb && (name == null || i.name == name)) i.dead = true; }
		internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => !i.dead && i.mb == (object)mb && (name == null || i.name == name));

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.go == null || !mb.go.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(mb, routine, methodName);
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)mb && which(c)) c.done = true;
		}
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { c.done = true; Debug.LogException(e); return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.Wait(y);
				return;
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) => toDestroy.Add((o, Time.time + t));
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				var tree = g.Tree(true).ToArray();
				if (!g.isAsset)
				{
					foreach (GameObject x in tree) foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
					foreach (GameObject x in tree) foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
				}
				if (g.destroyed) return;
				g.transform.parentT?.children.Remove(g.transform);
				g.transform.parentT = null;
				foreach (GameObject x in tree) { objects.RemoveAll(y => ReferenceEquals(x, y)); x.destroyed = true; foreach (Component c in x.components) Kill(c); }
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				if (c is MonoBehaviour mb && c.go != null && !c.go.isAsset)
				{
					if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
					if (mb.awoken) Call(mb, "OnDestroy", null);
				}
				c.go?.components.Remove(c);
				Kill(c);
			}
			else o.destroyed = true;
		}
		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
		}

		// ---- scenes ----
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;
		internal static void RequestScene(string name)
		{
			if (SceneIndex(name) < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pendingScene = name;
		}
		static void LoadNow(string name)
		{
			int index = SceneIndex(name);
			if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject g in Roots().ToArray()) if (!g.dontDestroy) DestroyNow(g);
			toDestroy.RemoveAll(d => d.obj.destroyed);
			activeScene = name; activeSceneIndex = index;
			Time.LevelLoaded();
			quiet++;
			try { scenes[index].build(); } finally { quiet--; }
			foreach (GameObject g in SceneObjects()) if (g.Live) Wake(g);
			foreach (MonoBehaviour mb in Behaviours()) if (!mb.destroyed) Call(mb, "OnLevelWasLoaded", index);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return CloneAsset(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			quiet++;
			GameObject copy;
			try
			{
				copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				Transform t = copy.transform, st = src.transform;
				if (pos.HasValue) { t.SetParent(parent, false); t.position = pos.Value; t.rotation = rot.Value; }
				else if (parent != null && !worldStays) t.SetParent(parent, false);
				else { t.localPosition = st.position; t.localRotation = st.rotation; t.SetParent(parent, true); }
				foreach (var kv in map.ToArray()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map);
			}
			finally { quiet--; }
			if (quiet == 0 && copy.Live) foreach (GameObject g in copy.Tree(false).ToArray()) Wake(g);
			return original is GameObject ? copy : (Object)map[original];
		}
		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, active = src.active };
			map[src] = g;
			Transform st = src.transform;
			if (st is RectTransform) g.AddComponent<RectTransform>();
			Transform t = g.transform;
			if (st is RectTransform sr && t is RectTransform rt) { rt.pivot = sr.pivot; rt.sizeDelta = sr.sizeDelta; rt.anchorMin = sr.anchorMin; rt.anchorMax = sr.anchorMax; }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[st] = t;
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.gameObject = g; g.components.Add(nc); map[c] = nc;
				}
			foreach (Transform child in st.children) CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return g;
		}
		static Object CloneAsset(Object o)
		{
			var n = (Object)Activator.CreateInstance(o.GetType(), true);
			CopyFields(o, n, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
			n.name = o.name + "(Clone)";
			return n;
		}
		static bool BuiltIn(Type t) => t.Assembly == typeof(Engine).Assembly;
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!BuiltIn(t) && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || (!BuiltIn(t) && !Serializable(f.FieldType))) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || BuiltIn(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && !t.IsValueType);
		}
		internal static object Map(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate one in d.GetInvocationList())
				{
					object target = one.Target;
					// Each delegate is copied with its object or closure target remapped to the
					// clone, so listeners that were added with AddListener to a UnityEvent come
					// over to the copy; Unity does not copy such runtime listeners when
					// instantiating.
					if (target != null && (target is Object || target.GetType().Name.Contains('<'))) target = MapTarget(target, map);
					r = Delegate.Combine(r, target == null ? one : Delegate.CreateDelegate(one.GetType(), target, one.Method));
				}
				return r;
			}
			if (t.IsArray)
			{
				var a = (Array)v; var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) n.Add(Map(x, map));
				return n;
			}
			if (t.IsValueType && t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
			if (Serializable(t))
			{
				object n = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsDefined(typeof(NonSerializedAttribute)) || BuiltIn(x)) f.SetValue(n, Map(f.GetValue(v), map));
				return n;
			}
			return v;
		}
		static object MapTarget(object target, Dictionary<object, object> map)
		{
			if (map.TryGetValue(target, out object m)) return m;
			if (target is Object) return target;
			object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(target.GetType());
			map[target] = n;
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object fv = f.GetValue(target);
				f.SetValue(n, fv != null && fv.GetType().Name.Contains('<') ? MapTarget(fv, map) : fv is Object ? Map(fv, map) : fv);
			}
			return n;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		internal bool done, endOfFrame;
		float until; int frame; Coroutine waitFor;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { this.owner = owner; Root = routine; MethodName = methodName; stack.Push(routine); }
		internal void Wait(object y)
		{
			endOfFrame = false; waitFor = null; until = 0; frame = Time.frameCount + 1;
			if (y is WaitForSeconds w) { until = Time.time + w.seconds; frame = 0; }
			else if (y is WaitForEndOfFrame) { endOfFrame = true; frame = Time.frameCount; }
			else if (y is Coroutine c && !c.done) waitFor = c;
		}
		internal bool Due(bool atEndOfFrame)
		{
			if (endOfFrame != atEndOfFrame) return false;
			if (waitFor != null) return waitFor.done;
			return Time.frameCount >= frame && Time.time + Engine.Eps >= until;
		}
	}
}
