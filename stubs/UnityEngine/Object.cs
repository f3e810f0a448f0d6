// Stand-in for the game engine's base object: a destroyed object compares equal to null and is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;

		internal void NewId () { id = ++nextId; destroyed = false; }
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID () { return id; }

		/// <summary>
		/// The type is written by its short name, as in "Cube (GameObject)", while Unity writes the
		/// full name with its namespace.
		/// </summary>
		public override string ToString () { return name + " (" + GetType().Name + ")"; }

		public override bool Equals (object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode () { return id; }

		static bool IsNull (Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static implicit operator bool (Object o) { return !IsNull(o); }

		public static void Destroy (Object obj) { Destroy(obj, 0f); }

		public static void Destroy (Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate (Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T> (T original) where T : Object { return (T)Cloner.Instantiate(original, null); }

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, position, rotation);
		}

		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate<Object>(original, position, rotation);
		}

		internal virtual void OnDestroyed () { }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType (Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T> () where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType (Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }
	/// <summary>
	/// Header, Tooltip and Range drop their arguments here; Unity's versions keep them in public
	/// fields (header, tooltip, min and max).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type[] types;
		public RequireComponent (Type type) { types = new[] { type }; }
		public RequireComponent (Type type, Type type2) { types = new[] { type, type2 }; }
	}
}
