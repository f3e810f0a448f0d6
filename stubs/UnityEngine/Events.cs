// Stand-in for the game engine's events: runtime listeners plus persistent (scene-wired) calls made by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	/// <summary>
	/// This stub has only the zero- and one-argument forms; Unity also has UnityAction and
	/// UnityEvent with two, three and four type arguments.
	/// </summary>
	public delegate void UnityAction<T0> (T0 arg0);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public object argument;
	}

	public abstract class UnityEventBase
	{
		List<PersistentCall> persistentCalls = new List<PersistentCall>();
		internal List<Delegate> listeners = new List<Delegate>();

		/// <summary>Wires a call as the editor does: the method gets the event's value (UnityEvent&lt;T&gt;) or nothing.</summary>
		public void AddPersistentListener (Object target, string methodName)
		{
			// This stub puts persistent listeners on the event itself; in Unity they are added
			// through the editor-only UnityEventTools class.
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		/// <summary>Wires a call with a fixed argument (a number, string, bool or Object).</summary>
		public void AddPersistentListener (Object target, string methodName, object argument)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
		}

		public int GetPersistentEventCount () { return persistentCalls.Count; }
		public Object GetPersistentTarget (int index) { return persistentCalls[index].target; }
		public string GetPersistentMethodName (int index) { return persistentCalls[index].methodName; }

		public void RemoveAllListeners () { listeners.Clear(); }

		protected void Add (Delegate call) { listeners.Add(call); }
		protected void Remove (Delegate call) { listeners.RemoveAll(d => d.Equals(call)); }

		/// <summary>Calls the persistent entries, then the runtime listeners; exceptions reach the caller as in the engine.</summary>
		protected void Fire (Type dynamicType, object value, Action<Delegate> runtime)
		{
			foreach (PersistentCall c in persistentCalls.ToList())
			{
				if (c.target == null || string.IsNullOrEmpty(c.methodName)) continue;
				object[] args;
				MethodInfo m = Find(c, dynamicType, value, out args);
				if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
				try { m.Invoke(c.target, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
			foreach (Delegate d in listeners.ToList()) runtime(d);
		}

		static MethodInfo Find (PersistentCall c, Type dynamicType, object value, out object[] args)
		{
			List<MethodInfo> methods = new List<MethodInfo>();
			for (Type t = c.target.GetType(); t != null; t = t.BaseType)
				methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == c.methodName && !x.IsGenericMethod));
			args = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (c.hasArgument)
				{
					if (ps.Length != 1) continue;
					Type p = ps[0].ParameterType;
					object a = c.argument;
					if (a == null ? p.IsValueType : !p.IsInstanceOfType(a))
					{
						if (!(a is IConvertible) || !(p.IsPrimitive || p == typeof(string))) continue;
						a = Convert.ChangeType(a, p, System.Globalization.CultureInfo.InvariantCulture);
					}
					args = new[] { a };
					return m;
				}
				if (dynamicType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(dynamicType)) { args = new[] { value }; return m; }
			}
			return methods.FirstOrDefault(m => m.GetParameters().Length == 0 && !c.hasArgument);
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { Add(call); }
		public void RemoveListener (UnityAction call) { Remove(call); }
		public void Invoke () { Fire(null, null, d => ((UnityAction)d)()); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener (UnityAction<T0> call) { Add(call); }
		public void RemoveListener (UnityAction<T0> call) { Remove(call); }
		public void Invoke (T0 arg0) { Fire(typeof(T0), arg0, d => ((UnityAction<T0>)d)(arg0)); }
	}
}
