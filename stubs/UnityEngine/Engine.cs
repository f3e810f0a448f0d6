// Stand-in for the game engine's runtime: object registry, script messages, activation, destroys and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public string method; public float time; public float repeat; }

		internal static int buildingPrefab;
		internal static bool buildingScene;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static string sceneName = "";
		internal static string pendingScene;
		internal static float fixedAccumulator;
		internal static readonly List<string> log = new List<string>();
		internal static readonly List<Exception> exceptions = new List<Exception>();
		internal static event Action<string> Logged;

		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static void Reset ()
		{
			foreach (GameObject go in objects.ToList()) if (!go.destroyed) DestroyNow(go);
			objects.Clear(); components.Clear(); coroutines.Clear(); pendingAwake.Clear(); pendingDestroys.Clear();
			scenes.Clear(); resources.Clear(); log.Clear(); exceptions.Clear();
			sceneName = ""; pendingScene = null; fixedAccumulator = 0; buildingPrefab = 0; buildingScene = false;
			Time.Reset();
			Input.Reset();
		}

		internal static void Register (GameObject go) { if (!go.isPrefab) objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects () { return objects.Where(g => !g.destroyed).ToList(); }

		internal static void Log (string line)
		{
			log.Add(line);
			Logged?.Invoke(line);
		}

		static MethodInfo Method (Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			if (m != null && m.DeclaringType.Assembly == typeof(Engine).Assembly && !typeof(MonoBehaviour).IsAssignableFrom(m.DeclaringType)) m = null;
			methodCache[key] = m;
			return m;
		}

		internal static bool Has (Component c, string name) { return Method(c.GetType(), name) != null; }

		/// <summary>Sends a script message; a coroutine message is started, an exception is logged.</summary>
		internal static void Call (Component c, string name, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report (Exception e)
		{
			exceptions.Add(e);
			Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		internal static void ComponentAdded (Component c)
		{
			if (c.gameObject.isPrefab) return;
			components.Add(c);
			if (buildingScene) { pendingAwake.Add(c); return; }
			if (c.gameObject.activeInHierarchy) { Awaken(c); Enable(c); }
		}

		internal static void FinishSceneBuild ()
		{
			buildingScene = false;
			List<Component> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (Component c in list)
				if (!c.destroyed && c.gameObject.activeInHierarchy) { Awaken(c); Enable(c); }
		}

		static void Awaken (Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour) Call(c, "Awake"); else c.OnEngineAwake();
		}

		static void Enable (Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (c is Behaviour b && !b.enabled) return;
			if (c is MonoBehaviour) Call(c, "OnEnable"); else c.OnEngineEnable();
		}

		static void Disable (Component c, bool stopRoutines)
		{
			if (c is Behaviour b && !b.enabled) { if (stopRoutines && c is MonoBehaviour m0) m0.StopAllCoroutines(); return; }
			if (c is MonoBehaviour mb) { Call(c, "OnDisable"); if (stopRoutines) mb.StopAllCoroutines(); }
			else c.OnEngineDisable();
		}

		internal static void EnabledChanged (Behaviour b, bool value)
		{
			if (value) { Awaken(b); Enable(b); }
			else if (b.awoken) { if (b is MonoBehaviour) Call(b, "OnDisable"); else b.OnEngineDisable(); }
		}

		internal static void ActivationChanged (List<GameObject> tree, Dictionary<GameObject, bool> before)
		{
			foreach (GameObject go in tree)
			{
				if (!go.live || buildingScene) continue;
				bool now = go.activeInHierarchy;
				if (now == before[go]) continue;
				foreach (Component c in go.components.ToList())
				{
					if (c.destroyed) continue;
					if (now) { Awaken(c); Enable(c); }
					else if (c.awoken) Disable(c, true);
				}
			}
		}

		internal static void ScheduleDestroy (Object obj, float t)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = go.Hierarchy();
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToList())
					{
						if (g.live && c.awoken && g.activeInHierarchy) Disable(c, true);
					}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToList())
						if (g.live && c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
					g.destroyed = true;
					g.OnDestroyed();
				}
				Transform p = go.transform.parentValue;
				if (p != null) { p.children.Remove(go.transform); go.transform.parentValue = null; }
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) return;
				GameObject owner = comp.gameObject;
				if (owner.live && comp.awoken && owner.activeInHierarchy) Disable(comp, true);
				if (owner.live && comp.awoken && comp is MonoBehaviour) Call(comp, "OnDestroy");
				comp.destroyed = true;
				owner.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static IEnumerable<Component> Live () { return components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).ToList(); }

		static void Send (string message)
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour && !c.destroyed && c.awoken && c.started && (c as Behaviour).isActiveAndEnabled && Has(c, message)) Call(c, message);
		}

		static void StartPending ()
		{
			foreach (Component c in Live())
			{
				if (c.started || !c.awoken || c.destroyed || !(c as Behaviour)?.isActiveAndEnabled == true) continue;
				c.started = true;
				if (c is MonoBehaviour) Call(c, "Start");
			}
		}

		static void Resume (Coroutine.Phase phase)
		{
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && c.Ready(phase)) c.Advance();
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>One frame of dt seconds of real time.</summary>
		internal static void Frame (float dt)
		{
			Input.BeginFrame();
			Time.frameCount++;
			StartPending();
			fixedAccumulator += dt * Time.timeScale;
			float step = Time.fixedDeltaTime;
			while (Time.timeScale > 0 && fixedAccumulator >= step - 1e-6f)
			{
				fixedAccumulator -= step;
				Time.inFixedStep = true;
				Time.fixedTime += step;
				Send("FixedUpdate");
				Physics2D.Step(step);
				Resume(Coroutine.Phase.Fixed);
				Time.inFixedStep = false;
			}
			Time.Advance(dt);
			Send("Update");
			foreach (Component c in Live()) if (c.started || !(c is MonoBehaviour)) c.EngineUpdate();
			Resume(Coroutine.Phase.Update);
			// Here Invoke calls run only for enabled behaviours on active objects; Unity still
			// runs them on a MonoBehaviour that has been disabled.
			foreach (MonoBehaviour mb in Live().OfType<MonoBehaviour>()) RunInvocations(mb);
			Send("LateUpdate");
			// Routines waiting for the end of the frame resume before OnGUI in this stub; Unity
			// resumes them after the GUI pass and rendering.
			Resume(Coroutine.Phase.EndOfFrame);
			GUI.BeginFrame();
			// OnGUI runs once per frame here; Unity calls it once for each GUI event, which means
			// at least a layout pass and a repaint pass per frame.
			Send("OnGUI");
			GUI.EndFrame();
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToList())
				if (d.Value <= Time.time + 1e-6f) { pendingDestroys.Remove(d); DestroyNow(d.Key); }
			components.RemoveAll(c => c.destroyed);
			objects.RemoveAll(g => g.destroyed);
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
			Input.EndFrame();
		}

		static void RunInvocations (MonoBehaviour mb)
		{
			foreach (Invocation i in mb.invocations.ToList())
			{
				if (Time.time + 1e-6f < i.time) continue;
				if (i.repeat > 0) i.time += i.repeat; else mb.invocations.Remove(i);
				Call(mb, i.method);
			}
		}

		internal static void LoadNow (string name)
		{
			Action build;
			// An unregistered scene throws here; Unity's SceneManager.LoadScene logs an error and
			// keeps the current scene.
			if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			pendingDestroys.RemoveAll(d => d.Key.destroyed);
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			sceneName = name;
			buildingScene = true;
			try { build(); }
			finally { FinishSceneBuild(); }
		}
	}
}
