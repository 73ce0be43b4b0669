// Stand-in for DOTween (DG.Tweening): tweens of Graphic.color and Transform.position over time,
// with delay, ease, OnComplete, DOKill and the fixed-update option, stepped by the engine loop.
// Like DOTween, a tween reads its start value when its delay has passed, and a tween whose target
// was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad }

	public enum UpdateType { Normal, Fixed }

	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal Object target;
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal UpdateType updateType;
		internal TweenCallback onComplete;
		internal Func<Action<float>> startup;
		internal Action<float> setter;
		internal bool killed;
	}

	public sealed class Tweener : Tween { }

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();

		internal static Tweener To(Object target, float duration, Func<Action<float>> startup)
		{
			Tweener tween = new Tweener { target = target, duration = duration, startup = startup };
			tweens.Add(tween);
			return tween;
		}

		internal static int Kill(Object target)
		{
			List<Tween> killed = tweens.FindAll(t => ReferenceEquals(t.target, target));
			foreach(Tween t in killed) { t.killed = true; tweens.Remove(t); }
			return killed.Count;
		}

		// Fixed-update tweens advance by fixedDeltaTime on each fixed step, the others by deltaTime once a frame.
		public static void StepInternal(bool fixedStep)
		{
			foreach(Tween t in tweens.ToArray())
			{
				if(t.killed || (t.updateType == UpdateType.Fixed) != fixedStep) continue;
				if(t.target == null) { t.killed = true; tweens.Remove(t); continue; }
				t.elapsed += fixedStep ? Time.fixedDeltaTime : Time.deltaTime;
				if(t.elapsed < t.delay) continue;
				if(t.setter == null) t.setter = t.startup();
				float p = t.duration > 0 ? Math.Min((t.elapsed - t.delay) / t.duration, 1) : 1;
				t.setter(Evaluate(t.ease, p));
				if(p < 1) continue;
				t.killed = true;
				tweens.Remove(t);
				if(t.onComplete != null) t.onComplete();
			}
		}

		public static void ResetInternal() { tweens.Clear(); }

		// Robert Penner's easing equations on normalized time.
		private static float Evaluate(Ease ease, float t)
		{
			switch(ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -0.5f * ((2 * t - 1) * (2 * t - 3) - 1);
				default: return -t * (t - 2);
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(target, duration, () => { Color from = target.color; return p => target.color = Color.Lerp(from, endValue, p); });
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(target, duration, () => { Vector3 from = target.position; return p => target.position = Vector3.Lerp(from, endValue, p); });
		}

		public static int DOKill(this Component target) { return DOTween.Kill(target); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.updateType = updateType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
