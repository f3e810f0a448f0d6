// Stand-in for the game engine's scene objects and components: hierarchy, activation, component look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab;
		internal bool keepOnLoad;
		internal bool activeSelfValue = true;
		Transform transformValue;

		/// <summary>
		/// Here any string is accepted as a tag and any number as a layer; Unity rejects a tag not
		/// defined in its tag manager and a layer outside 0 to 31.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public Transform transform { get { return transformValue; } }

		public GameObject () : this("New Game Object") { }

		public GameObject (string name, params Type[] componentTypes)
		{
			this.name = name;
			isPrefab = Engine.buildingPrefab > 0;
			bool rect = componentTypes.Contains(typeof(RectTransform));
			transformValue = rect ? new RectTransform() : new Transform();
			Attach(transformValue);
			Engine.Register(this);
			foreach (Type t in componentTypes)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		internal GameObject (string name, Transform transform)
		{
			this.name = name;
			isPrefab = Engine.buildingPrefab > 0;
			transformValue = transform;
			Attach(transform);
			Engine.Register(this);
		}

		internal void Attach (Component c)
		{
			c.gameObjectValue = this;
			c.name = name;
			components.Add(c);
		}

		public GameObject gameObject { get { return this; } }

		public override string name
		{
			get { return base.name; }
			set { base.name = value; if (components != null) foreach (Component c in components) c.name = value; }
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue) return false;
				Transform p = transformValue.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>The object is in the scene (not a prefab template) and live.</summary>
		internal bool live { get { return !isPrefab && !destroyed; } }

		public void SetActive (bool value)
		{
			if (activeSelfValue == value) return;
			List<GameObject> tree = Hierarchy();
			Dictionary<GameObject, bool> before = tree.ToDictionary(g => g, g => g.activeInHierarchy);
			activeSelfValue = value;
			Engine.ActivationChanged(tree, before);
		}

		internal List<GameObject> Hierarchy ()
		{
			List<GameObject> list = new List<GameObject>();
			Collect(transformValue, list);
			return list;
		}

		static void Collect (Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.children.ToList()) Collect(c, list);
		}

		public bool CompareTag (string tag) { return this.tag == tag; }

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent (Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (Type t in req.types)
					if (GetComponent(t) == null) AddComponent(t);
			if (type == typeof(RectTransform) && !(transformValue is RectTransform)) return SwapTransform(new RectTransform());
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is MonoBehaviour) Cloner.EmptyCollections(c);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		/// <summary>A UI object's RectTransform takes the place of its Transform, as in the engine.</summary>
		RectTransform SwapTransform (RectTransform rect)
		{
			Transform old = transformValue;
			rect.localPosition = old.localPosition;
			rect.localRotation = old.localRotation;
			rect.localScale = old.localScale;
			rect.parentValue = old.parentValue;
			rect.children = old.children;
			foreach (Transform child in rect.children) child.parentValue = rect;
			if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rect;
			rect.gameObjectValue = this;
			rect.name = name;
			components[components.IndexOf(old)] = rect;
			transformValue = rect;
			return rect;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent (Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T> () { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T> () { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T> (bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Hierarchy())
				if (includeInactive || go.activeInHierarchy || go.isPrefab && go.activeSelf) found.AddRange(go.GetComponents<T>());
			return found.ToArray();
		}

		public T GetComponentInParent<T> ()
		{
			// Here inactive parents are searched too; Unity's GetComponentInParent skips
			// components on inactive objects by default, and GetComponentsInParent below does the
			// same.
			for (Transform t = transformValue; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T> ()
		{
			List<T> found = new List<T>();
			for (Transform t = transformValue; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public static GameObject Find (string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					string first = path.Split('/')[0];
					if (go.transform.parent != null || go.name != first) continue;
					Transform t = path.Length == first.Length ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindWithTag (string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag (string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		/// <summary>
		/// A message with no receiver is silently dropped here; by default, Unity's SendMessage
		/// logs an error when no component has the method.
		/// </summary>
		public void SendMessage (string methodName) { foreach (Component c in components.ToList()) Engine.Call(c, methodName); }

		internal override void OnDestroyed () { foreach (Component c in components) c.destroyed = true; }
	}

	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken, started;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }
		public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null && gameObjectValue.name != value) gameObjectValue.name = value; else base.name = value; } }

		public bool CompareTag (string tag) { return gameObjectValue.tag == tag; }
		public T GetComponent<T> () { return gameObjectValue.GetComponent<T>(); }
		public Component GetComponent (Type type) { return gameObjectValue.GetComponent(type); }
		public T[] GetComponents<T> () { return gameObjectValue.GetComponents<T>(); }
		public T GetComponentInChildren<T> () { return gameObjectValue.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T> () { return gameObjectValue.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T> () { return gameObjectValue.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T> () { return gameObjectValue.GetComponentsInParent<T>(); }
		public void SendMessage (string methodName) { gameObjectValue.SendMessage(methodName); }

		/// <summary>Called on a copy made by Instantiate, to clear what belongs to the running original.</summary>
		internal virtual void OnCloned () { }

		internal virtual void OnEngineAwake () { }
		internal virtual void OnEngineEnable () { }
		internal virtual void OnEngineDisable () { }
		/// <summary>Per-frame work of an engine component (sound, video, particles), after Update.</summary>
		internal virtual void EngineUpdate () { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (gameObject != null && gameObject.live && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			// This stub starts the routine even on an inactive object; Unity refuses to start a
			// coroutine on an inactive game object and logs an error.
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine (string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A name with no matching method throws a NullReferenceException here, where Unity
			// logs an error that the coroutine couldn't be started.
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopCoroutine (Coroutine routine) { if (routine != null) routine.Stop(); }

		public void StopCoroutine (IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null"); // as the engine does
			foreach (Coroutine c in coroutines.ToList()) if (c.Runs(routine)) c.Stop();
		}

		public void StopCoroutine (string methodName)
		{
			foreach (Coroutine c in coroutines.ToList()) if (c.methodName == methodName) c.Stop();
		}

		public void StopAllCoroutines () { foreach (Coroutine c in coroutines.ToList()) c.Stop(); }

		public void Invoke (string methodName, float time) { invocations.Add(new Engine.Invocation { method = methodName, time = Time.time + time, repeat = -1 }); }

		public void InvokeRepeating (string methodName, float time, float repeatRate) { invocations.Add(new Engine.Invocation { method = methodName, time = Time.time + time, repeat = repeatRate }); }

		public void CancelInvoke () { invocations.Clear(); }

		public void CancelInvoke (string methodName) { invocations.RemoveAll(i => i.method == methodName); }

		public bool IsInvoking (string methodName) { return invocations.Any(i => i.method == methodName); }

		public static void print (object message) { Debug.Log(message); }

		internal override void OnCloned () { coroutines.Clear(); invocations.Clear(); }
	}
}
