// Stand-in only (no such class in Unity): the player loop of the Unity engine stand-in, run by the host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// every Debug message, "Error: ...", "Warning: ..." or "Log: ..."
		public static readonly List<string> log = new List<string>();
		public static string playerPrefsPath;
		public static string resourcesPath;
		public static Vector3 mousePosition { get { return Input.mouse; } set { Input.mouse = value; } }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public float time, repeat;
		}

		// One frame.
		public static void Step(float deltaTime)
		{
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.frameCount++;
			Input.NextFrame();
			StartAll();
			if (Time.deltaTime > 0f)
			{
				// Unlike Unity, where FixedUpdate runs at the fixed step Time.fixedDeltaTime (0.02
				// s unless set) as many times as scaled time has covered, this stub runs it
				// exactly once per frame and overwrites fixedDeltaTime with the frame's scaled
				// deltaTime, so a 0.1 s frame gives one FixedUpdate with a 0.1 s step instead of
				// five of 0.02 s.
				Time.fixedDeltaTime = Time.deltaTime;
				SendAll("FixedUpdate");
				Physics.Simulate(Time.deltaTime);
				ParticleSystem.Simulate(Time.deltaTime);
				Physics.DetectTriggers();
			}
			StartAll();
			SendAll("Update");
			RunCoroutines();
			RunInvokes();
			SendAll("LateUpdate");
			Camera.SendVisibility();
			RunDestroyQueue();
		}

		// Destroys every object at once, without messages, and starts time, input and the caches afresh.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			foreach (Coroutine c in coroutines) c.done = true;
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			Physics.touching.Clear();
			Time.Reset();
			Input.Reset();
			LayerMask.ResetNames();
			Camera.cached = null;
			PlayerPrefs.cache = null;
			log.Clear();
		}

		// Keeps the object and its children out of the frame loop; Instantiate copies it.
		// Objects parented under a prefab become part of it.
		public static void MakePrefab(GameObject prefab)
		{
			foreach (GameObject go in GameObject.Tree(prefab))
			{
				go.isPrefab = true;
				foreach (Component c in go.components)
				{
					if (c is Renderer r) r.isVisible = false;
					if (c is MonoBehaviour mb)
					{
						mb.isOn = false;
						StopCoroutines(k => ReferenceEquals(k.owner, mb));
					}
				}
			}
		}

		public static void SetLayerName(int layer, string name) { LayerMask.names[layer] = name; }
		public static void SetTouches(params Touch[] touches) { Input.current = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		internal static List<T> Live<T>() where T : Component
		{
			var found = new List<T>();
			foreach (GameObject go in objects)
				if (!go.isPrefab && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t) found.Add(t);
			return found;
		}

		static void StartAll()
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.isOn && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.isOn && mb.started) Call(mb, message);
		}

		// activation: Awake once, OnEnable when enabled; OnDisable and the end of coroutines on deactivation
		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.isPrefab || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now && !was) Activate(go);
			if (was && !now)
				foreach (GameObject g in GameObject.Tree(go))
				{
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb) Refresh(mb);
					StopCoroutines(k => ReferenceEquals(k.owner.gameObject, g));
				}
		}

		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in GameObject.Tree(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && !go.isPrefab && go.activeInHierarchy) Awaken(mb);
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			Refresh(mb);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			bool on = mb.enabled && mb.awoken && !mb.destroyed && !go.isPrefab && go.activeInHierarchy;
			if (on == mb.isOn) return;
			mb.isOn = on;
			Call(mb, on ? "OnEnable" : "OnDisable");
		}

		// messages: methods found by name on every MonoBehaviour of the object, private ones too
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> countCache = new Dictionary<(Type, string, int), MethodInfo>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
			return methodCache[(type, name)] = list.ToArray();
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			if (countCache.TryGetValue((type, name, parameterCount), out MethodInfo found)) return found;
			foreach (MethodInfo m in Methods(type, name))
				if (m.GetParameters().Length == parameterCount) { found = m; break; }
			return countCache[(type, name, parameterCount)] = found;
		}

		internal static bool Deliver(GameObject go, string name, object arg)
		{
			bool got = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo zero = null, one = null;
				foreach (MethodInfo m in Methods(mb.GetType(), name))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) zero ??= m;
					else if (ps.Length == 1 && one == null && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
				}
				MethodInfo pick = arg != null ? one ?? zero : zero ?? one;
				if (pick == null) continue;
				got = true;
				Call(mb, pick, pick == one ? new[] { arg } : null);
			}
			return got;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m != null) Call(mb, m, null);
		}

		// an exception is logged and the frame goes on, as in Unity
		internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (Exception e) { Debug.LogException(e, mb); }
		}

		// coroutines: run to the next yield, then wait for what it yielded
		internal static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, c.owner); more = false; }
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (Coroutine waiting in coroutines.ToArray())
					if (!waiting.done && ReferenceEquals(waiting.waitFor, c)) Advance(waiting);
				return;
			}
			c.waitFor = c.routine.Current;
			c.frame = Time.frameCount;
			if (c.waitFor is WaitForSeconds w) c.until = Time.time + w.seconds;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines)
				if (which(c)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.frame >= Time.frameCount) continue;
				if (c.waitFor is WaitForSeconds && Time.time < c.until) continue;
				if (c.waitFor is Coroutine k && !k.done) continue;
				if (c.waitFor is WWW www) www.Wait();
				Advance(c);
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0f) i.time += i.repeat;
				else invokes.Remove(i);
				if (!i.owner.destroyed) Call(i.owner, i.name);
			}
		}

		static void RunDestroyQueue()
		{
			while (true)
			{
				var due = destroyQueue.FindAll(d => d.time <= Time.time);
				if (due.Count == 0) return;
				destroyQueue.RemoveAll(d => d.time <= Time.time);
				foreach (var d in due) DestroyNow(d.obj);
			}
		}

		// OnDisable, OnDestroy, then removal; children too
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			if (obj is Component component)
			{
				if (component is MonoBehaviour mb)
				{
					if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
					Forget(mb);
				}
				component.gameObject.components.RemoveAll(c => ReferenceEquals(c, component));
				component.destroyed = true;
				return;
			}
			if (obj is GameObject root)
			{
				List<GameObject> tree = GameObject.Tree(root);
				foreach (GameObject go in tree)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
				foreach (GameObject go in tree)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				root.transform.Detach();
				foreach (GameObject go in tree)
				{
					objects.RemoveAll(o => ReferenceEquals(o, go));
					go.destroyed = true;
					foreach (Component c in go.components)
					{
						c.destroyed = true;
						if (c is MonoBehaviour mb) Forget(mb);
					}
				}
				return;
			}
			obj.destroyed = true;
		}

		static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(k => ReferenceEquals(k.owner, mb));
			invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
		}
	}
}
