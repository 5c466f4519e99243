// Stand-in for the engine's coroutines and yield instructions: a body runs to its first yield at
// once, then resumes in the frame loop when what it yielded is done.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	/// <summary>Waits in scaled time, so it stands still while timeScale is 0.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;

		public WaitForSecondsRealtime(float seconds) { until = Time.realtimeSinceStartup + seconds; }

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until - 1e-4f; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal readonly string methodName;
		object waitingOn;
		int yieldFrame;
		float resumeTime;
		Coroutine parent;
		bool stopped;
		internal bool done;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			// Compiler-made iterators are named <Method>d__N.
			string n = routine.GetType().Name;
			int close = n.IndexOf('>');
			methodName = n.StartsWith("<") && close > 1 ? n.Substring(1, close - 1) : n;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			if (owner.go == null || !owner.go.activeInHierarchy) {
				// Unity prints this message as an error; this stub writes it with Debug.Log as an
				// ordinary log line and returns a Coroutine already marked done.
				Debug.Log("Coroutine '" + c.methodName + "' couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			owner.coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal void Stop()
		{
			stopped = true;
		}

		/// <summary>Resumes the body if what it waits on is over.</summary>
		internal void Tick()
		{
			if (stopped || done || Time.frameCount <= yieldFrame) {
				return;
			}
			if (waitingOn is WaitForSeconds) {
				if (Time.time < resumeTime - 1e-4f) {
					return;
				}
			}
			else if (waitingOn is CustomYieldInstruction) {
				if (((CustomYieldInstruction)waitingOn).keepWaiting) {
					return;
				}
			}
			else if (waitingOn is Coroutine) {
				if (!((Coroutine)waitingOn).done) {
					return;
				}
			}
			Advance();
		}

		void Advance()
		{
			while (true) {
				bool more;
				try {
					more = routine.MoveNext();
				}
				catch (Exception e) {
					Engine.Error(e);
					more = false;
				}
				if (stopped) {
					return;
				}
				if (!more) {
					Finish();
					return;
				}
				object y = routine.Current;
				yieldFrame = Time.frameCount;
				waitingOn = y;
				if (y is WaitForSeconds) {
					resumeTime = Time.time + ((WaitForSeconds)y).seconds;
					return;
				}
				if (y is IEnumerator && !(y is CustomYieldInstruction)) {
					Coroutine child = Start(owner, (IEnumerator)y);
					waitingOn = child;
					y = child;
				}
				Coroutine other = y as Coroutine;
				if (other != null) {
					if (!other.done) {
						other.parent = this;
						return;
					}
					continue;
				}
				return;
			}
		}

		void Finish()
		{
			done = true;
			owner.coroutines.Remove(this);
			if (parent != null && parent.waitingOn == this && !parent.stopped && !parent.done) {
				parent.Advance();
			}
		}
	}
}
