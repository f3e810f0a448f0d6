// Stand-in for the game engine's Instantiate: copies a hierarchy and re-points references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Cloner).Assembly;
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate (Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object asset = (Object)memberwise.Invoke(original, null);
				asset.NewId();
				CopyFields(asset, original.GetType(), original, new Dictionary<Object, Object>(), true);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(go.transform, map);
			copy.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is GameObject || pair.Key is Transform) continue;
				bool script = pair.Key is MonoBehaviour;
				CopyFields(pair.Value, pair.Key.GetType(), pair.Key, map, !script);
				((Component)pair.Value).OnCloned();
			}
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			// Each copy was registered once, by the GameObject constructor in CopyTree.
			foreach (GameObject g in copy.Hierarchy())
				foreach (Component c in g.components.ToList()) Engine.ComponentAdded(c);
			return map[original];
		}

		static GameObject CopyTree (Transform source, Dictionary<Object, Object> map)
		{
			Transform t = (Transform)memberwise.Invoke(source, null);
			t.NewId();
			t.parentValue = null;
			t.children = new List<Transform>();
			t.awoken = t.started = false;
			GameObject src = source.gameObject;
			GameObject go = new GameObject(src.name, t);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[source] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType(), true) : (Component)memberwise.Invoke(c, null);
				n.NewId();
				n.awoken = n.started = false;
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.children)
			{
				GameObject childCopy = CopyTree(child, map);
				childCopy.transform.parentValue = t;
				t.children.Add(childCopy.transform);
			}
			return go;
		}

		static bool Serialized (FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.Name.Contains("k__BackingField") || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		/// <summary>Copies fields from source to target: all of them for engine types, the serialized ones for scripts.</summary>
		static void CopyFields (object target, Type type, object source, Dictionary<Object, Object> map, bool all)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Object)) continue;
					// Unlike Unity, this stub checks only that a script field is public or marked
					// SerializeField, not that its type is one Unity serializes. So a public
					// dictionary is copied, and a public HashSet or other plain object is shared
					// by reference, where Unity would leave the clone's field at its initializer
					// value.
					if (!all && !Serialized(f)) continue;
					f.SetValue(target, Copy(f.GetValue(source), map));
				}
		}

		/// <summary>A script's serialized arrays and lists start empty, not null, as the engine's serializer leaves them.</summary>
		internal static void EmptyCollections (Component script)
		{
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (Serialized(f) && f.GetValue(script) == null && (f.FieldType.IsArray || IsCollection(f.FieldType)))
						f.SetValue(script, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		static bool IsCollection (Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool DeepType (Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsPointer) return false;
			return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.FullName.StartsWith("System");
		}

		internal static object Copy (object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
			if (value is Array array)
			{
				Type element = type.GetElementType();
				if (element.IsPrimitive || element.IsValueType && !HasReferences(element)) return array.Clone();
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Copy(item, map));
				return list;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in (IDictionary)value) dict[e.Key] = Copy(e.Value, map);
				return dict;
			}
			if (!DeepType(type) || type.IsValueType && !HasReferences(type)) return value;
			object clone = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
			// Here every instance field of a Serializable class is copied, private ones included,
			// whereas Unity's serializer carries over only its public and SerializeField fields.
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					f.SetValue(clone, Copy(f.GetValue(value), map));
			return clone;
		}

		static readonly Dictionary<Type, bool> references = new Dictionary<Type, bool>();

		static bool HasReferences (Type type)
		{
			bool has;
			if (references.TryGetValue(type, out has)) return has;
			references[type] = false;
			has = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType)));
			references[type] = has;
			return has;
		}
	}
}
