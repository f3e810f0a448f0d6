// Stand-in for the game engine's platform and data API: Application, Screen, QualitySettings, Cursor, PlayerPrefs, JsonUtility.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		internal static bool mobile;
		internal static RuntimePlatform platformValue = RuntimePlatform.LinuxPlayer;
		internal static string dataPath;
		internal static bool quitRequested;

		public static bool isMobilePlatform { get { return mobile; } }
		public static RuntimePlatform platform { get { return platformValue; } }
		/// <summary>The stand-in has no editor: the game is always playing.</summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The folder the host set (a temp folder otherwise), created on use, without a trailing separator.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dataPath ?? Path.Combine(Path.GetTempPath(), "engine-standin-data")));
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Quit only raises a flag for the host to read, while Unity's Quit ends the player.
		/// </summary>
		public static void Quit () { quitRequested = true; }

		/// <summary>Back to the defaults for a new run in the same process (the host's platform and data folder stay).</summary>
		internal static void ResetPlatform ()
		{
			quitRequested = false;
			targetFrameRate = -1;
			Screen.Reset();
			QualitySettings.Reset();
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			PlayerPrefs.Reset();
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		/// <summary>
		/// The offered resolutions are this fixed table, whereas Unity lists the modes the display
		/// supports.
		/// </summary>
		static readonly int[] sizes = { 1280, 720, 1366, 768, 1600, 900, 1920, 1080 };
		static Resolution current;

		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return current; } }
		public static int width { get { return current.width; } }
		public static int height { get { return current.height; } }

		static Screen () { Reset(); }

		internal static void Reset ()
		{
			current = new Resolution { width = 1920, height = 1080 };
			fullScreen = true;
			sleepTimeout = -2;
		}

		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] list = new Resolution[sizes.Length / 2];
				for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[2 * i], height = sizes[2 * i + 1] };
				return list;
			}
		}

		public static void SetResolution (int width, int height, bool fullscreen)
		{
			// The new size shows at once here, while Unity applies it at the end of the current
			// frame.
			current = new Resolution { width = width, height = height };
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		static int level = -1;

		public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
		public static int vSyncCount { get; set; } = 1;

		internal static void Reset () { level = -1; vSyncCount = 1; }

		/// <summary>Until set: "Ultra" on desktop, "Medium" on mobile.</summary>
		public static int GetQualityLevel () { return level >= 0 ? level : Application.mobile ? 2 : 5; }

		/// <summary>Like the engine's default levels, a level brings its own vSync (off for the two lowest); out of range is ignored.</summary>
		public static void SetQualityLevel (int index, bool applyExpensiveChanges = true)
		{
			if (index < 0 || index >= names.Length) return;
			level = index;
			vSyncCount = index < 2 ? 0 : 1;
		}
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	/// <summary>Kept in persistentDataPath/playerprefs.json as {"i:key": 1, "f:key": 0.5, "s:key": "text"}, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		internal static void Reset () { values = null; loadedFrom = null; }

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (values != null && file == loadedFrom) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (!File.Exists(file)) return values;
				try
				{
					foreach (KeyValuePair<string, JsonNode> p in JsonNode.Parse(File.ReadAllText(file)).AsObject())
					{
						string key = p.Key.Substring(2);
						if (p.Key.StartsWith("i:")) values[key] = p.Value.GetValue<int>();
						else if (p.Key.StartsWith("f:")) values[key] = p.Value.GetValue<float>();
						else if (p.Key.StartsWith("s:")) values[key] = p.Value.GetValue<string>();
					}
				}
				catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is ArgumentException)
				{
					values.Clear();
				}
				return values;
			}
		}

		public static bool HasKey (string key) { return Values.ContainsKey(key); }

		public static int GetInt (string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		/// <summary>
		/// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		public static void SetInt (string key, int value) { Values[key] = value; Save(); }

		public static void Save ()
		{
			using (FileStream file = File.Create(FilePath))
			using (Utf8JsonWriter w = new Utf8JsonWriter(file, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> p in Values)
				{
					if (p.Value is int i) w.WriteNumber("i:" + p.Key, i);
					else if (p.Value is float f) w.WriteNumber("f:" + p.Key, f);
					else w.WriteString("s:" + p.Key, (string)p.Value);
				}
				w.WriteEndObject();
			}
		}
	}

	/// <summary>
	/// Public and [SerializeField] instance fields (not [NonSerialized], readonly or static) of primitives, strings, enums (as numbers),
	/// [Serializable] classes and structs, the engine's structs (Vector3, Color ...), 1-D arrays and List of those. Object references are left out.
	/// </summary>
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

		public static string ToJson (object obj) { return ToJson(obj, false); }

		public static string ToJson (object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			MemoryStream stream = new MemoryStream();
			JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) Write(writer, obj.GetType(), obj, 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T> (string json)
		{
			if (typeof(Object).IsAssignableFrom(typeof(T))) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
			if (string.IsNullOrWhiteSpace(json)) return default(T);
			JsonNode node;
			try { node = JsonNode.Parse(json); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			if (!(node is JsonObject)) throw new ArgumentException("JSON must represent an object type.");
			return (T)Read(node, typeof(T), New(typeof(T)), 0);
		}

		static bool IsList (Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static Type Element (Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		static bool Supported (Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (t.IsArray || IsList(t))
			{
				Type e = Element(t);
				return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && Supported(e);
			}
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		static FieldInfo[] Fields (Type type)
		{
			return fieldCache.GetOrAdd(type, ty =>
			{
				List<Type> chain = new List<Type>();
				for (Type t = ty; t != null && t != typeof(object) && t != typeof(ValueType) && !(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType) chain.Insert(0, t);
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (Type t in chain)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Supported(f.FieldType))
							fields.Add(f);
				return fields.ToArray();
			});
		}

		static object New (Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static void Write (Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float) || t == typeof(double))
			{
				double d = Convert.ToDouble(v);
				if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
				else if (t == typeof(float)) w.WriteNumberValue((float)v);
				else w.WriteNumberValue(d);
			}
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else if (t.IsArray || IsList(t))
			{
				w.WriteStartArray();
				if (v != null) foreach (object item in (IList)v) Write(w, Element(t), item, depth + 1);
				w.WriteEndArray();
			}
			else
			{
				w.WriteStartObject();
				if (depth <= MaxDepth)
				{
					if (v == null) v = New(t);
					foreach (FieldInfo f in Fields(t))
					{
						w.WritePropertyName(f.Name);
						Write(w, f.FieldType, f.GetValue(v), depth + 1);
					}
				}
				w.WriteEndObject();
			}
		}

		/// <summary>Reads a node into type t; a node of the wrong kind keeps the current value.</summary>
		static object Read (JsonNode n, Type t, object current, int depth)
		{
			JsonValueKind kind = n == null ? JsonValueKind.Null : n.GetValueKind();
			if (t == typeof(string)) return kind == JsonValueKind.String ? n.GetValue<string>() : current;
			if (t == typeof(bool)) return kind == JsonValueKind.True || kind == JsonValueKind.False ? n.GetValue<bool>() : current;
			if (t.IsPrimitive || t.IsEnum)
			{
				if (kind == JsonValueKind.String && (t == typeof(float) || t == typeof(double)) && double.TryParse(n.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out double special))
					return t == typeof(float) ? (object)(float)special : special;
				if (kind != JsonValueKind.Number) return current;
				JsonElement e = n.GetValue<JsonElement>();
				if (t == typeof(float)) return (float)e.GetDouble();
				if (t == typeof(double)) return e.GetDouble();
				object number = e.TryGetInt64(out long l) ? l : t == typeof(ulong) && e.TryGetUInt64(out ulong u) ? u : (object)Math.Truncate(e.GetDouble());
				try { return t.IsEnum ? Enum.ToObject(t, Convert.ToInt64(number)) : Convert.ChangeType(number, t, CultureInfo.InvariantCulture); }
				catch (OverflowException) { return current; }
			}
			if (t.IsArray || IsList(t))
			{
				if (kind != JsonValueKind.Array) return current;
				Type et = Element(t);
				JsonArray a = n.AsArray();
				IList list = t.IsArray ? Array.CreateInstance(et, a.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < a.Count; i++)
				{
					object item = Read(a[i], et, et == typeof(string) ? "" : et.IsPrimitive || et.IsEnum ? Activator.CreateInstance(et) : New(et), depth + 1);
					if (t.IsArray) list[i] = item;
					else list.Add(item);
				}
				return list;
			}
			if (kind != JsonValueKind.Object || depth > MaxDepth) return current;
			object o = current ?? New(t);
			JsonObject jo = n.AsObject();
			foreach (FieldInfo f in Fields(t))
				if (jo.TryGetPropertyValue(f.Name, out JsonNode v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o), depth + 1));
			return o;
		}
	}
}
