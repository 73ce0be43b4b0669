// Stand-in for More Effective Coroutines (MEC, namespace MovementEffects): float-yielding coroutines
// run on the Update and FixedUpdate segments, stepped by the engine loop. A coroutine yields the
// segment time to wait until (LocalTime + seconds), negative infinity for one frame, or NaN from
// WaitUntilDone to wait for another coroutine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public enum Segment { Update, FixedUpdate }

	public struct CoroutineHandle
	{
		internal readonly int id;
		internal CoroutineHandle(int id) { this.id = id; }
	}

	public static class Timing
	{
		private class Routine { public IEnumerator<float> body; public Segment segment; public int id, waitFor; public float until = float.NegativeInfinity; public bool done; }

		private static readonly List<Routine> routines = new List<Routine>();
		private static int nextId = 1, waitFor, lastUpdateFrame = -1;
		private static float updateTime, fixedTime;

		public const float WaitForOneFrame = float.NegativeInfinity;
		public static float LocalTime { get; private set; }

		public static float WaitForSeconds(float waitTime) { return LocalTime + waitTime; }

		// Marks the running coroutine as waiting until the other one has ended.
		public static float WaitUntilDone(CoroutineHandle otherCoroutine) { waitFor = otherCoroutine.id; return float.NaN; }

		// Runs the body at once up to its first yield, on the segment's clock.
		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment = Segment.Update)
		{
			Routine routine = new Routine { body = coroutine, segment = segment, id = nextId++ };
			routines.Add(routine);
			float localTime = LocalTime;
			LocalTime = Clock(segment, false);
			Step(routine);
			LocalTime = localTime;
			return new CoroutineHandle(routine.id);
		}

		public static int KillCoroutines(CoroutineHandle handle)
		{
			Routine routine = routines.Find(r => r.id == handle.id);
			if(routine == null) return 0;
			routine.done = true;
			routines.Remove(routine);
			return 1;
		}

		public static void RunSegmentInternal(Segment segment)
		{
			LocalTime = Clock(segment, true);
			foreach(Routine routine in routines.ToArray())
				if(!routine.done && routine.segment == segment && LocalTime >= routine.until && !routines.Exists(r => r.id == routine.waitFor))
					Step(routine);
		}

		public static void ResetInternal()
		{
			routines.Clear();
			nextId = 1;
			waitFor = 0;
			lastUpdateFrame = -1;
			updateTime = fixedTime = LocalTime = 0;
		}

		// The Update clock advances by deltaTime once a frame; the FixedUpdate clock by fixedDeltaTime each fixed step.
		private static float Clock(Segment segment, bool step)
		{
			if(segment == Segment.FixedUpdate) return step ? fixedTime += Time.fixedDeltaTime : fixedTime;
			if(lastUpdateFrame != Time.frameCount) { lastUpdateFrame = Time.frameCount; updateTime += Time.deltaTime; }
			return updateTime;
		}

		private static void Step(Routine routine)
		{
			int outerWaitFor = waitFor;
			waitFor = 0;
			bool alive;
			try { alive = routine.body.MoveNext(); }
			catch(Exception e) { Debug.LogException(e); alive = false; }
			if(!alive) { routine.done = true; routines.Remove(routine); }
			else { float until = routine.body.Current; routine.waitFor = float.IsNaN(until) ? waitFor : 0; routine.until = float.IsNaN(until) ? float.NegativeInfinity : until; }
			waitFor = outerWaitFor;
		}
	}

	public static class MECExtensionMethods
	{
		// Ends the coroutine once the GameObject is destroyed or inactive.
		public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
		{
			while(gameObject && gameObject.activeInHierarchy && coroutine.MoveNext()) yield return coroutine.Current;
		}
	}
}
