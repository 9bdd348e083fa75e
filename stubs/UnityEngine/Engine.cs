// Stand-in for the Unity engine's player loop: a plain replacement written for this project. The
// host program (example/, tests/) registers scene builders and calls Frame; time is simulated, so
// runs repeat exactly. The message order follows the engine's: Awake/OnEnable on creation or
// activation, Start before the first update, FixedUpdate with physics, OnMouseDown, Update,
// coroutines and Invoke, animation, LateUpdate, OnRenderObject, OnGUI, then destruction and scene
// loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static int s_building;
		static int s_assets;
		static string s_levelToLoad;
		static AsyncOperation s_asyncLoad;

		internal static bool BuildingAssets { get { return s_assets > 0; } }

		/// <summary>Host: told the name of each scene once it is built.</summary>
		public static Action<string> onLevelLoaded;

		/// <summary>Registers the code that builds a scene, as the scene file would.</summary>
		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		public static bool HasScene(string name) { return s_scenes.ContainsKey(name); }

		/// <summary>Builds objects the way a scene load does: Awake and OnEnable wait until the
		/// builder has set every field.</summary>
		public static void Build(Action build)
		{
			s_building++;
			try
			{
				build();
			}
			finally
			{
				s_building--;
			}
			if (s_building > 0) return;
			MonoBehaviour[] pending = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (MonoBehaviour mb in pending)
			{
				mb.m_deferred = false;
				Activate(mb);
			}
		}

		/// <summary>Makes a prefab: objects created by make are assets, outside the scene, and get
		/// no messages until they are instantiated.</summary>
		public static T Prefab<T>(Func<T> make)
		{
			s_assets++;
			try
			{
				return make();
			}
			finally
			{
				s_assets--;
			}
		}

		/// <summary>Runs one frame of dt real seconds.</summary>
		public static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			RunStarts();
			int steps = 0;
			while (Time.fixedDeltaTime > 0 && Time.m_fixedTime + Time.fixedDeltaTime <= Time.m_time + 1e-6f)
			{
				if (++steps > 10)
				{
					Time.m_fixedTime = Time.m_time;
					break;
				}
				Time.m_deltaTime = Time.fixedDeltaTime;
				Time.m_fixedTime += Time.fixedDeltaTime;
				RunStarts();
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.m_deltaTime = Time.m_frameDeltaTime;
			RunStarts();
			SendMouseDown();
			Broadcast("Update");
			RunInvokes();
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					s_coroutines.Remove(co);
				else if (co.m_owner.gameObject.m_active && co.Ready)
					co.Step();
			}
			foreach (GameObject go in SceneObjects())
				if (go.m_active)
					foreach (Animation a in go.GetComponents<Animation>())
						if (a.enabled) a.Tick(Time.deltaTime);
			Broadcast("LateUpdate");
			Broadcast("OnRenderObject");
			GUI.BeginFrame();
			Broadcast("OnGUI");
			Input.EndFrame();
			ProcessDestroys();
			if (s_levelToLoad == null && s_asyncLoad != null && s_asyncLoad.progress >= 1)
			{
				s_levelToLoad = s_asyncLoad.m_level;
				s_asyncLoad = null;
			}
			if (s_levelToLoad != null) LoadNow();
		}

		/// <summary>Runs frames of 1/60 s until the given real time has passed.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++) Frame(1.0f / 60);
		}

		/// <summary>Quits: every object is destroyed with its OnDisable, as when the app ends.</summary>
		public static void Shutdown()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null) DestroyNow(go);
			Reset();
		}

		/// <summary>Forgets every object, scene and timer without sending messages.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_objects.Clear();
			s_deferred.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_scenes.Clear();
			s_levelToLoad = null;
			s_asyncLoad = null;
			Time.Reset();
			Random.seed = 1;
			Input.Reset();
			Physics.Reset();
			Application.m_loadedLevelName = "";
		}

		internal static void Register(GameObject go)
		{
			if (!go.m_asset) s_objects.Add(go);
		}

		/// <summary>The live scene objects, in creation order.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>(s_objects.Count);
			foreach (GameObject go in s_objects)
				if (!go.m_destroyed) list.Add(go);
			return list;
		}

		internal static void RequestLoad(string name)
		{
			if (!s_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_levelToLoad = name;
		}

		/// <summary>An asynchronous load runs while the current scene goes on, and ends the scene
		/// once it is done (AsyncOperation.LoadTime of real time).</summary>
		internal static void RequestLoadAsync(AsyncOperation operation)
		{
			if (!s_scenes.ContainsKey(operation.m_level)) RequestLoad(operation.m_level);
			else s_asyncLoad = operation;
		}

		/// <summary>A press sends OnMouseDown to the collider under the mouse, as the front-most
		/// camera that draws its layer sees it.</summary>
		static void SendMouseDown()
		{
			if (!Input.GetMouseButtonDown(0)) return;
			List<Camera> cameras = new List<Camera>(Camera.allCameras);
			cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
			foreach (Camera cam in cameras)
			{
				RaycastHit hit;
				if (!cam.pixelRect.Contains(Input.mousePosition)) continue;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, cam.cullingMask))
				{
					SendToObject(hit.collider.gameObject, "OnMouseDown", null);
					return;
				}
			}
		}

		static void LoadNow()
		{
			string name = s_levelToLoad;
			s_levelToLoad = null;
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_persistent) DestroyNow(go);
			s_objects.RemoveAll(go => go.m_destroyed);
			Application.m_loadedLevelName = name;
			Build(s_scenes[name]);
			if (onLevelLoaded != null) onLevelLoaded(name);
		}

		internal static void Activate(GameObject go, bool recursive)
		{
			if (go.m_active)
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb) Activate(mb);
			if (recursive)
				foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject, true);
		}

		internal static void Activate(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			if (mb.m_destroyed || go.m_asset || !go.m_active) return;
			if (s_building > 0)
			{
				if (!mb.m_deferred)
				{
					mb.m_deferred = true;
					s_deferred.Add(mb);
				}
				return;
			}
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.m_onEnabled && go.m_active && !mb.m_destroyed)
			{
				mb.m_onEnabled = true;
				Call(mb, "OnEnable", null);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				mb.StopAllCoroutines();
				if (mb.m_onEnabled)
				{
					mb.m_onEnabled = false;
					Call(mb, "OnDisable", null);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.m_awoken || !mb.gameObject.m_active || mb.m_destroyed) return;
			if (mb.enabled && !mb.m_onEnabled)
			{
				mb.m_onEnabled = true;
				Call(mb, "OnEnable", null);
			}
			else if (!mb.enabled && mb.m_onEnabled)
			{
				mb.m_onEnabled = false;
				Call(mb, "OnDisable", null);
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (GameObject go in SceneObjects())
				{
					if (!go.m_active) continue;
					foreach (Component c in go.m_components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_started && mb.enabled && !mb.m_destroyed && go.m_active)
						{
							mb.m_started = true;
							any = true;
							Call(mb, "Start", null);
						}
					}
				}
			}
		}

		/// <summary>Sends a message to every started, enabled behaviour of the active objects.</summary>
		static void Broadcast(string message)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.m_active) continue;
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && mb.m_started && mb.enabled && !mb.m_destroyed && go.m_active) Call(mb, message, null);
			}
		}

		/// <summary>Sends a message to every behaviour of one object, enabled or not (physics messages).</summary>
		internal static void SendToObject(GameObject go, string message, object arg)
		{
			if (go.m_destroyed || !go.m_active) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) Call(mb, message, arg);
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			string key = type.FullName + "." + name + "/" + parameterCount;
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		/// <summary>Calls a message by name; a method that returns IEnumerator starts as a coroutine.
		/// Exceptions are logged and the loop goes on, as in the engine.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo method = arg != null ? FindMethod(mb.GetType(), name, 1) : null;
			object[] args = method != null ? new[] { arg } : null;
			if (method == null) method = FindMethod(mb.GetType(), name, 0);
			if (method == null) return;
			try
			{
				object result = method.Invoke(mb, args);
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void AddCoroutine(Coroutine co) { s_coroutines.Add(co); }

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			s_invokes.Add(new Invocation { target = mb, method = method, time = Time.time + time });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.time > Time.time) continue;
				s_invokes.Remove(i);
				if (!i.target.m_destroyed) Call(i.target, i.method, null);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			if (obj is GameObject go && go.m_asset) return;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in s_destroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				s_destroyQueue.Remove(entry);
				if (entry.Key.m_destroyed) continue;
				if (entry.Key is GameObject go) DestroyNow(go);
				else if (entry.Key is Component c && !(c is Transform)) DestroyComponent(c);
				else entry.Key.m_destroyed = true;
			}
			s_objects.RemoveAll(go => go.m_destroyed);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.m_onEnabled)
				{
					mb.m_onEnabled = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.m_awoken) Call(mb, "OnDestroy", null);
			}
			c.m_destroyed = true;
			c.gameObject.m_components.Remove(c);
		}

		static void DestroyNow(GameObject go)
		{
			if (go.m_destroyed) return;
			foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.m_components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			go.m_destroyed = true;
			go.transform.m_destroyed = true;
			if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
		}
	}

	public static class Time
	{
		internal static float m_time, m_deltaTime, m_frameDeltaTime, m_fixedTime, m_realtime, m_smoothDeltaTime;
		static float s_fixedDeltaTime = 0.02f;
		static float s_timeScale = 1;
		static int s_frameCount;

		public static float time { get { return m_time; } }
		public static float deltaTime { get { return m_deltaTime; } }
		public static float smoothDeltaTime { get { return m_smoothDeltaTime; } }
		public static float realtimeSinceStartup { get { return m_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float maximumDeltaTime = 0.3333333f;

		public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }

		/// <summary>Scales game time; real time (realtimeSinceStartup) ignores it.</summary>
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

		internal static void BeginFrame(float dt)
		{
			s_frameCount++;
			m_realtime += dt;
			m_frameDeltaTime = Mathf.Min(dt, maximumDeltaTime) * s_timeScale;
			m_time += m_frameDeltaTime;
			m_deltaTime = m_frameDeltaTime;
			m_smoothDeltaTime = Mathf.Lerp(m_smoothDeltaTime == 0 ? m_frameDeltaTime : m_smoothDeltaTime, m_frameDeltaTime, 0.2f);
		}

		internal static void Reset()
		{
			m_time = m_deltaTime = m_frameDeltaTime = m_fixedTime = m_realtime = m_smoothDeltaTime = 0;
			s_fixedDeltaTime = 0.02f;
			s_timeScale = 1;
			s_frameCount = 0;
		}
	}
}
