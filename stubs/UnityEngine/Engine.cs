// Stand-in for the Unity engine (UnityEngine): Engine, the frame loop, object lifetime, messages, coroutines, cloning and scenes (for the host and tests). Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Set by Application.Quit.</summary>
		public static bool quit;
		/// <summary>Receives every Debug.Log* line.</summary>
		public static Action<string> log;
		/// <summary>Exceptions thrown by scripts (logged, the loop goes on as in Unity).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		public const float frameTime = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> buildList = new List<MonoBehaviour>(), builtNew = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int building, prefabbing;
		static bool inFrame, loading;
		internal static bool inFixed;
		internal static int loadedLevel = -1;
		internal static string loadedLevelName = "";

		internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal double time; internal float repeat; }

		// ---- Host and test API ----

		/// <summary>Destroys every object (no messages), forgets the scenes and resets time, input, GUI, PlayerPrefs cache and Random.</summary>
		public static void Reset()
		{
			foreach (var list in new[] { objects, prefabs })
				foreach (var g in list) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects.Clear(); prefabs.Clear(); scripts.Clear(); pendingStart.Clear(); buildList.Clear(); builtNew.Clear(); coroutines.Clear();
			invokes.Clear(); destroyQueue.Clear(); scenes.Clear(); loads.Clear(); exceptions.Clear();
			building = prefabbing = 0; inFrame = loading = inFixed = quit = false;
			loadedLevel = -1; loadedLevelName = "";
			Time.Reset();
			Application.platform = RuntimePlatform.WindowsPlayer; Application.absoluteURL = "";
			Input.Reset(); GUI.Reset(); Physics.Reset(); PlayerPrefs.Drop(); Random.InitState(0);
			AudioListener.volume = 1f; AudioListener.pause = false; AudioSource.played.Clear();
		}

		/// <summary>Registers a scene; its index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
		internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }
		internal static int sceneCount { get { return scenes.Count; } }

		/// <summary>Runs build; Awake/OnEnable of what it creates are sent after it returns, as when a scene loads.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building > 0) return;
			foreach (var m in builtNew) Normalize(m);
			builtNew.Clear();
			var list = buildList.ToArray();
			buildList.Clear();
			var seen = new HashSet<MonoBehaviour>();
			foreach (var m in list) if (seen.Add(m)) Refresh(m);
		}

		/// <summary>Objects created while make runs are assets (prefabs): no messages, not found, kept across scenes.</summary>
		public static GameObject BuildPrefab(Func<GameObject> make)
		{
			int first = prefabs.Count;
			prefabbing++;
			GameObject g;
			try { g = make(); }
			finally { prefabbing--; }
			for (int i = first; i < prefabs.Count; i++)
				foreach (var c in prefabs[i].components) if (c is MonoBehaviour m) Normalize(m);
			return g;
		}

		public static void Step(int frames) { for (int i = 0; i < frames && !quit; i++) Step(); }
		/// <summary>Runs frames until that much unscaled time has passed (or the application quit).</summary>
		public static void Run(float seconds) { double end = Time.unscaled + seconds - 1e-6; while (Time.unscaled < end && !quit) Step(); }

		/// <summary>One frame of the loop.</summary>
		public static void Step()
		{
			inFrame = true;
			try
			{
				Time.NextFrame();
				Input.NextFrame();
				RunStarts();
				while (Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-7)
				{
					Time.fixedT += Time.fixedDeltaTime;
					inFixed = true;
					try
					{
						foreach (var b in scripts.ToArray()) if (Ready(b)) Call(b, "FixedUpdate");
						Physics.Simulate(Time.fixedDeltaTime);
						RunCoroutines(2);
					}
					finally { inFixed = false; }
				}
				RunStarts();
				foreach (var b in scripts.ToArray()) if (Ready(b)) Call(b, "Update");
				RunInvokes();
				RunCoroutines(0);
				foreach (var g in objects.ToArray())
					if (!g.destroyed && g.activeInHierarchy)
						foreach (var c in g.components.ToArray()) if (!c.destroyed && !(c is Behaviour bh && !bh.on)) c.EngineUpdate();
				foreach (var b in scripts.ToArray()) if (Ready(b)) Call(b, "LateUpdate");
				GUI.BeginFrame();
				// In this stub each behaviour's OnGUI runs once a frame. Unity calls it at least
				// twice a frame (layout and repaint) and again for each input event.
				try { foreach (var b in scripts.ToArray()) if (Ready(b)) { GUI.BeginOnGUI(); Call(b, "OnGUI"); } }
				finally { GUI.EndFrame(); }
				for (int pass = 0; pass < 10; pass++)
				{
					var due = destroyQueue.FindAll(d => d.Value <= Time.t + 1e-7);
					if (due.Count == 0) break;
					destroyQueue.RemoveAll(d => d.Value <= Time.t + 1e-7);
					foreach (var d in due) DestroyNow(d.Key);
				}
				objects.RemoveAll(g => g.destroyed);
				scripts.RemoveAll(b => b.destroyed);
			}
			finally { inFrame = false; }
			ProcessLoads();
		}

		/// <summary>Sends OnApplicationPause(paused) to the enabled behaviours.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
		/// <summary>Sends OnApplicationFocus(focus) to the enabled behaviours.</summary>
		public static void Focus(bool focus) { Broadcast("OnApplicationFocus", focus); }

		internal static void Broadcast(string message, object arg)
		{
			foreach (var b in scripts.ToArray()) if (!b.destroyed && b.enabledSent) Call(b, message, arg);
		}

		// ---- Lifetime ----

		internal static void Register(GameObject g)
		{
			if (prefabbing > 0) { g.isPrefab = true; prefabs.Add(g); }
			else objects.Add(g);
		}

		/// <summary>A component just attached by AddComponent.</summary>
		internal static void Added(Component c)
		{
			if (c.go.isPrefab || !(c is MonoBehaviour m)) return;
			scripts.Add(m);
			if (building > 0) builtNew.Add(m);
			Refresh(m);
		}

		static bool Ready(MonoBehaviour b) { return !b.destroyed && b.enabledSent && b.started; }

		/// <summary>Brings a behaviour's messages in line with its state: Awake once its object is active, OnEnable/OnDisable as it turns on or off.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed || b.go.isPrefab) return;
			if (building > 0) { buildList.Add(b); return; }
			bool live = !b.go.destroyed && b.go.activeInHierarchy;
			if (!live) StopCoroutines(b, c => true);
			if (live && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
			bool want = b.awoken && b.on && !b.destroyed && !b.go.destroyed && b.go.activeInHierarchy;
			if (want && !b.enabledSent)
			{
				b.enabledSent = true;
				if (!b.started) pendingStart.Add(b);
				Call(b, "OnEnable");
			}
			else if (!want && b.enabledSent) { b.enabledSent = false; Call(b, "OnDisable"); }
		}

		internal static void RefreshTree(Transform root)
		{
			foreach (var t in root.Descendants())
				foreach (var c in t.gameObject.components.ToArray())
					if (c is MonoBehaviour m) Refresh(m);
					else if (c is AudioSource a && !t.gameObject.activeInHierarchy) a.Off();
		}

		static void RunStarts()
		{
			for (int guard = 0; pendingStart.Count > 0 && guard < 100; guard++)
			{
				var list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var b in list)
					if (!b.destroyed && b.enabledSent && !b.started) { b.started = true; Call(b, "Start"); }
			}
		}

		internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.t + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if ((obj as GameObject ?? (obj as Component)?.go)?.isPrefab == true) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
			if (obj is GameObject g)
			{
				var tree = g.transform.Descendants();
				foreach (var t in tree) foreach (var c in t.gameObject.components.ToArray()) Teardown(c);
				foreach (var t in tree) { t.gameObject.destroyed = true; foreach (var c in t.gameObject.components) c.destroyed = true; }
				g.transform.Unlink();
			}
			else if (obj is Component c) { Teardown(c); c.destroyed = true; c.go.components.RemoveAll(x => ReferenceEquals(x, c)); }
			else obj.destroyed = true;
		}

		static void Teardown(Component c)
		{
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			if (b.enabledSent) { b.enabledSent = false; Call(b, "OnDisable"); }
			if (b.awoken) Call(b, "OnDestroy");
			StopCoroutines(b, x => true);
			invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
		}

		// ---- Scenes ----

		internal static AsyncOperation Load(string name, int index, bool additive)
		{
			if (index < 0) index = SceneIndex(name);
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation { isDone = true, progress = 1 };
			}
			var op = new AsyncOperation { index = index, additive = additive };
			loads.Add(op);
			if (!inFrame) ProcessLoads();
			return op;
		}
		internal static bool isLoading { get { return loads.Count > 0 || loading; } }

		static void ProcessLoads()
		{
			if (loading) return;
			loading = true;
			try
			{
				while (loads.Count > 0)
				{
					var op = loads[0];
					loads.RemoveAt(0);
					if (!op.additive)
					{
						foreach (var g in objects.ToArray())
							if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
						objects.RemoveAll(g => g.destroyed);
						scripts.RemoveAll(b => b.destroyed);
						loadedLevel = op.index; loadedLevelName = scenes[op.index].Key;
						Time.levelLoadT = Time.t; Time.levelLoaded = true;
					}
					Build(scenes[op.index].Value);
					op.isDone = true; op.progress = 1;
					if (!op.additive) Broadcast("OnLevelWasLoaded", op.index);
				}
			}
			finally { loading = false; }
		}

		// ---- Messages ----

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>Methods named name with no or one parameter, the most derived first (public or not, base classes included).</summary>
		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			if (methodCache.TryGetValue(key, out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
			return methodCache[key] = list.ToArray();
		}

		/// <summary>The method a message with this argument goes to: one parameter that takes the value, else none.</summary>
		static MethodInfo Pick(Type type, string name, object value, out object arg)
		{
			arg = null;
			MethodInfo none = null, one = null;
			foreach (var m in Methods(type, name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				if (one != null) continue;
				var pt = ps[0].ParameterType;
				if (value == null) { if (!pt.IsValueType) one = m; }
				else if (pt.IsInstanceOfType(value)) { one = m; arg = value; }
				else if (pt.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive)
					try { arg = Convert.ChangeType(value, pt); one = m; } catch (Exception) { }
			}
			if (value != null && one != null) return one;
			if (none != null) { arg = null; return none; }
			return one;
		}

		static object Invoke(MonoBehaviour b, MethodInfo m, object arg, bool startRoutine)
		{
			try
			{
				var r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (startRoutine && r is IEnumerator e) StartCoroutine(b, e, m.Name);
				return r;
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); return null; }
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			log?.Invoke("Exception: " + e);
		}

		/// <summary>Calls a message method on b if it has one; a returned IEnumerator runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			var m = Pick(b.GetType(), name, value, out var arg);
			if (m == null) return false;
			Invoke(b, m, arg, true);
			return true;
		}

		/// <summary>Calls the method by name (for Invoke and StartCoroutine(string)); logs when it is missing.</summary>
		internal static object CallMethod(MonoBehaviour b, string name, object value, bool forRoutine)
		{
			var m = Pick(b.GetType(), name, value, out var arg);
			if (m == null) { Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " that couldn't be found."); return null; }
			return Invoke(b, m, arg, !forRoutine);
		}

		/// <summary>SendMessage and the like: every MonoBehaviour of the given active objects that has the method.</summary>
		internal static void Deliver(List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in targets)
			{
				if (g.destroyed || g.isPrefab || !g.activeInHierarchy) continue;
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && Call(b, name, value)) any = true;
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		/// <summary>A component type by its class name, from the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var found)) return found;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types)
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				if (found != null) break;
			}
			return typeCache[name] = found;
		}

		// ---- Coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (b.destroyed || b.go.isPrefab || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = b, method = method };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Report(e); more = false; }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				var y = c.routine.Current;
				if (y is IEnumerator e2)
				{
					var child = StartCoroutine(c.owner, e2, null);
					if (child == null || child.done) continue;
					c.wait = 4; c.on = child; return;
				}
				if (y is Coroutine w) { if (w.done) continue; c.wait = 4; c.on = w; return; }
				if (y is AsyncOperation op) { if (op.isDone) continue; c.wait = 4; c.on = op; return; }
				// Any other yielded value is treated like null here and resumes at the next
				// frame's phase-0 pass. So a value such as Unity's WaitForEndOfFrame, which in
				// Unity resumes at the end of the same frame, comes back one frame later in this
				// stub.
				c.frame = Time.frameCount + 1;
				if (y is WaitForSeconds s) { c.wait = 1; c.until = Time.t + s.seconds; }
				else if (y is WaitForFixedUpdate) c.wait = 2;
				else c.wait = 0;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (var x in coroutines.ToArray())
				if (!x.done && x.wait == 4 && ReferenceEquals(x.on, c)) { x.wait = -1; Advance(x); }
		}

		static bool Waited(object on) { return on is Coroutine w ? w.done : ((AsyncOperation)on).isDone; }

		/// <summary>Resumes the coroutines waiting in this phase: 0 frame (null, seconds, others), 2 fixed update.</summary>
		static void RunCoroutines(int phase)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				bool go = phase == 0 ? (c.wait == 0 && Time.frameCount >= c.frame) || (c.wait == 1 && Time.frameCount >= c.frame && Time.t + 1e-7 >= c.until) || (c.wait == 4 && Waited(c.on))
					: c.wait == phase;
				if (go) { c.wait = -1; Advance(c); }
			}
		}

		internal static void StopCoroutines(MonoBehaviour b, Predicate<Coroutine> which)
		{
			foreach (var c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, b) && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = b, method = method, time = Time.t + time, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.t + 1e-7 < i.time) continue;
				if (i.repeat < 0) invokes.Remove(i);
				else i.time += i.repeat;
				CallMethod(i.owner, i.method, null, false);
			}
		}

		// ---- Instantiate ----

		static Dictionary<object, object> cloneMap;
		/// <summary>While AfterClone runs: the clone of an object of the original hierarchy, else the object itself.</summary>
		internal static T CloneOf<T>(T o) where T : Object { return cloneMap != null && o != null && cloneMap.TryGetValue(o, out var c) ? (T)c : o; }

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var src = original is Component oc ? oc.go : (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var root = CloneTree(src.transform, null, map, pairs);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = position.HasValue ? rotation : src.transform.rotation;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			cloneMap = map;
			try { foreach (var p in pairs) p.Value.AfterClone(); }
			finally { cloneMap = null; }
			foreach (var p in pairs)
			{
				if (!p.Value.go.isPrefab && p.Value is MonoBehaviour m) { scripts.Add(m); Refresh(m); }
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform t, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var s = t.gameObject;
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, selfActive = s.selfActive };
			map[s] = g;
			var nt = g.transform;
			map[t] = nt;
			nt.localPosition = t.localPosition; nt.localRotation = t.localRotation; nt.localScale = t.localScale;
			if (parent != null) nt.LinkTo(parent);
			foreach (var c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (var child in t.children) CloneTree(child, nt, map, pairs);
			return g;
		}

		static bool StandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).on = fb.on;
			var type = from.GetType();
			if (StandIn(type))
			{
				for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var v = f.GetValue(from);
						f.SetValue(to, v is Object o && map.TryGetValue(o, out var m) ? m : v);
					}
			}
			else foreach (var f in SerializedFields(type)) f.SetValue(to, Serial(f.GetValue(from), f.FieldType, map, 0));
		}

		// ---- Serialization rules (what a scene or a clone carries) ----

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		/// <summary>Public instance fields of a serializable type, not [NonSerialized], readonly or static.</summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var found)) return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType, true))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool Serializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
			if (IsList(t)) return allowCollection && Serializable(t.GetGenericArguments()[0], false);
			// Any non-generic struct passes here, while Unity requires [Serializable] on a
			// user-defined struct. Serial also returns a struct whole, so an Object reference
			// inside one still points into the original rather than into the clone, unlike Unity's
			// remapping of serialized references.
			if (t.IsValueType) return !t.IsGenericType;
			return SerialClass(t);
		}
		static bool SerialClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(YieldInstruction).IsAssignableFrom(t);
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>A field's value as Unity's serialization leaves it: with a map, a deep copy whose references into the original hierarchy point into the clone;
		/// without, the value itself with nulls filled in (strings "", empty arrays and lists, new [Serializable] instances).</summary>
		static object Serial(object v, Type t, Dictionary<object, object> map, int depth)
		{
			if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : v;
			bool fresh = false;
			if (v == null)
			{
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				// Null [Serializable] objects and lists are filled in only down to depth 7 here,
				// and anything deeper stays null. Unity's serializer stops nesting at a depth
				// limit of 10.
				if (depth > 7 || !(IsList(t) || SerialClass(t))) return null;
				v = New(t); fresh = true;
			}
			else if (t.IsValueType || v is string) return v;
			bool copy = map != null && !fresh;
			if (v is Array a)
			{
				var et = t.GetElementType();
				var r = copy ? Array.CreateInstance(et, a.Length) : a;
				for (int i = 0; i < a.Length; i++) r.SetValue(Serial(a.GetValue(i), et, map, depth + 1), i);
				return r;
			}
			if (v is IList l && IsList(t))
			{
				var et = t.GetGenericArguments()[0];
				var r = copy ? (IList)Activator.CreateInstance(t) : l;
				for (int i = 0; i < l.Count; i++)
				{
					var x = Serial(l[i], et, map, depth + 1);
					if (copy) r.Add(x); else r[i] = x;
				}
				return r;
			}
			if (depth > 7) return copy ? null : v;
			if (StandIn(v.GetType())) return copy ? memberwise.Invoke(v, null) : v;
			var n = copy ? New(v.GetType()) : v;
			foreach (var f in SerializedFields(v.GetType())) f.SetValue(n, Serial(f.GetValue(v), f.FieldType, map, depth + 1));
			return n;
		}

		/// <summary>Fills a new script's serialized fields as a loaded scene would have them.</summary>
		static void Normalize(MonoBehaviour b)
		{
			if (StandIn(b.GetType())) return;
			foreach (var f in SerializedFields(b.GetType())) f.SetValue(b, Serial(f.GetValue(b), f.FieldType, null, 0));
		}
	}
}
