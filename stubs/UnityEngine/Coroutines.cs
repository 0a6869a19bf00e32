// Stand-in for the Unity engine's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation and the scheduler that steps them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string MethodName;
		internal bool Done;
		internal object Waiting;
		internal int ReadyFrame;
		internal float ReadyTime;
		internal bool EndOfFrame;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Something that finishes later: a level load, an asset bundle request.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;
		internal float _progress;
		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : _progress; } }
		internal void Finish() { _isDone = true; _progress = 1f; }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> _running = new List<Coroutine>();
		static bool _inEndOfFrame;

		internal static void Clear() { _running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.IsAlive || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
			_running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in _running.ToArray())
				if (ReferenceEquals(c.Owner, owner) && match(c)) { c.Done = true; _running.Remove(c); }
		}

		internal static bool Any(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			return _running.Exists(c => ReferenceEquals(c.Owner, owner) && !c.Done && match(c));
		}

		internal static void StopObject(GameObject go)
		{
			foreach (Coroutine c in _running.ToArray())
				if (ReferenceEquals(c.Owner.gameObject, go)) { c.Done = true; _running.Remove(c); }
		}

		/// <summary>Advances the routine until it yields something to wait for, or ends.</summary>
		static void Step(Coroutine c)
		{
			while (!c.Done)
			{
				bool more;
				try
				{
					more = c.Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (c.Done) return;
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.Routine.Current;
				c.Waiting = y;
				c.EndOfFrame = false;
				c.ReadyFrame = Time.frameCount + 1;
				c.ReadyTime = 0;
				if (y is WaitForSeconds w) c.ReadyTime = Time.time + w.Seconds;
				else if (y is WaitForEndOfFrame) { c.EndOfFrame = true; c.ReadyFrame = _inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
				else if (y is IEnumerator nested)
				{
					Coroutine inner = Start(c.Owner, nested, null);
					if (inner == null || inner.Done) continue;
					c.Waiting = inner;
				}
				else if (y is Coroutine inner && inner.Done) continue;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.Done = true;
			_running.Remove(c);
			foreach (Coroutine w in _running.ToArray())
				if (ReferenceEquals(w.Waiting, c) && !w.Done && w.Owner.IsAlive) Step(w);
		}

		static bool Ready(Coroutine c)
		{
			if (c.Done || !c.Owner.IsAlive) return false;
			if (c.EndOfFrame != _inEndOfFrame) return false;
			object y = c.Waiting;
			if (y is Coroutine) return false;
			if (y is WWW www) return www.isDone;
			if (y is AsyncOperation op) return op.isDone;
			if (Time.frameCount < c.ReadyFrame) return false;
			return !(y is WaitForSeconds) || Time.time >= c.ReadyTime;
		}

		/// <summary>Runs the coroutines due after Update (endOfFrame false) or at the end of the frame.</summary>
		internal static void Run(bool endOfFrame)
		{
			_inEndOfFrame = endOfFrame;
			foreach (Coroutine c in _running.ToArray())
				if (Ready(c)) Step(c);
			_inEndOfFrame = false;
			_running.RemoveAll(c => c.Done || !c.Owner.IsAlive);
		}
	}
}
