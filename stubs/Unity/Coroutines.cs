// Stand-in for Unity's coroutines (Coroutine, WaitForSeconds): Host resumes them each frame after
// Update. Holds only what the scripts call; runs headless.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		double until;
		int frame;
		Coroutine inner, waiter;
		bool done;

		Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine);
			running.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner) { running.RemoveAll(c => c.owner == owner); }

		internal static void ResumeAll()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && running.Contains(c) && c.frame < Time.frameCount && Time.timeD >= c.until - 1e-6 && (c.inner == null || c.inner.done)) c.Step();
		}

		void Step()
		{
			inner = null;
			if (!routine.MoveNext())
			{
				done = true;
				running.Remove(this);
				if (waiter != null && running.Contains(waiter)) waiter.Step();
				return;
			}
			frame = Time.frameCount;
			object y = routine.Current;
			until = y is WaitForSeconds w ? Time.timeD + w.seconds : 0;
			if (y is IEnumerator e) y = owner.StartCoroutine(e);
			if (y is Coroutine c && !c.done) { inner = c; c.waiter = this; }
		}
	}
}
