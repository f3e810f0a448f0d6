// Stand-in for the game engine's coroutines and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// In Unity, WaitForSecondsRealtime is a CustomYieldInstruction with a keepWaiting property.
	/// Here it derives from YieldInstruction and holds only the seconds, which Coroutine times
	/// against unscaled time.
	/// </summary>
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal float seconds;
		public WaitForSecondsRealtime (float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate : YieldInstruction { }

	public class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public void Reset () { }
	}

	public class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitUntil (System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public class WaitWhile : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;
		public WaitWhile (System.Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly IEnumerator first;
		internal bool done;
		internal string methodName;
		object waitingOn;
		float until;
		int frame;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			first = routine;
			stack.Push(routine);
			methodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
		}

		internal bool Runs (IEnumerator routine) { return first == routine; }

		internal void Stop ()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool Ready (Phase phase)
		{
			if (owner.destroyed) { Stop(); return false; }
			switch (waitingOn)
			{
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
				case WaitForSeconds _: return phase == Phase.Update && Time.time + 1e-5f >= until && Time.frameCount > frame;
				case WaitForSecondsRealtime _: return phase == Phase.Update && Time.unscaledTime + 1e-5f >= until && Time.frameCount > frame;
				case Coroutine c: return phase == Phase.Update && c.done;
				case CustomYieldInstruction y: return phase == Phase.Update && !y.keepWaiting;
				default: return phase == Phase.Update && Time.frameCount > frame;
			}
		}

		internal void Advance ()
		{
			while (!done)
			{
				if (stack.Count == 0) { Stop(); return; }
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (System.Exception e) { Engine.Report(e); Stop(); return; }
				if (!moved) { stack.Pop(); continue; }
				object current = top.Current;
				frame = Time.frameCount;
				waitingOn = current;
				switch (current)
				{
					case WaitForSeconds w: until = Time.time + w.seconds; return;
					case WaitForSecondsRealtime r: until = Time.unscaledTime + r.seconds; return;
					case Coroutine c: if (c.done) continue; return;
					case CustomYieldInstruction y: if (!y.keepWaiting) continue; return;
					case IEnumerator nested: stack.Push(nested); continue;
					default: return;
				}
			}
		}
	}
}
