// Replacement for DOTween: linear DOMoveX tweens with an unscaled-time option, a completion callback and pause/play of all, stepped by the engine stand-in's frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>The one ease the game names.</summary>
	public enum Ease { Linear }

	/// <summary>Tweens being played; each steps once a frame until it completes or its target is destroyed.</summary>
	public static class DOTween
	{
		static List<Tween> tweens_ = new List<Tween>();

		static DOTween()
		{
			Engine.OnStep += Step;
			Engine.OnReset += () =>
			{
				foreach (Tween tween in tweens_)
					tween.killed_ = true;
				tweens_.Clear();
			};
		}

		/// <summary>Pauses every tween; returns how many were playing.</summary>
		public static int PauseAll() { return SetPaused(true); }

		/// <summary>Resumes every paused tween; returns how many were paused.</summary>
		public static int PlayAll() { return SetPaused(false); }

		static int SetPaused(bool paused)
		{
			int changed = 0;
			foreach (Tween tween in tweens_)
				if (tween.paused_ != paused)
				{
					tween.paused_ = paused;
					changed++;
				}
			return changed;
		}

		internal static void Add(Tween tween) { tweens_.Add(tween); }

		static void Step(float scaled, float unscaled)
		{
			foreach (Tween tween in tweens_.ToArray())
				if (!tween.killed_ && !tween.paused_)
				{
					if (tween.target_ == null)
						Kill(tween);
					else if (tween.Advance(tween.independent_ ? unscaled : scaled))
					{
						Kill(tween);
						try
						{
							tween.onComplete_?.Invoke();
						}
						catch (Exception e)
						{
							Engine.Report(e);
						}
					}
				}
		}

		static void Kill(Tween tween)
		{
			tween.killed_ = true;
			tweens_.Remove(tween);
		}
	}

	/// <summary>A tween of one float of a target, from the value read on its first step to an end value.</summary>
	public abstract class Tween
	{
		internal UnityEngine.Object target_;
		internal Func<float> getter_;
		internal Action<float> setter_;
		internal float to_, duration_, from_, elapsed_;
		internal bool snapping_, started_, paused_, killed_, independent_;
		internal TweenCallback onComplete_;

		/// <summary>Moves time on by dt; returns true once the end value is reached.</summary>
		internal bool Advance(float dt)
		{
			if (!started_)
			{
				started_ = true;
				from_ = getter_();
			}
			elapsed_ += dt;
			float t = duration_ > 0f ? Mathf.Clamp01(elapsed_ / duration_) : 1f;
			float value = from_ + (to_ - from_) * t;
			setter_(snapping_ ? Mathf.Round(value) : value);
			return t >= 1f;
		}
	}

	public class Tweener : Tween { }

	public static class TweenSettingsExtensions
	{
		/// <summary>Linear, the only ease there is here.</summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }

		/// <summary>True: the tween runs on unscaled time, ignoring Time.timeScale.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.independent_ = isIndependentUpdate;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete_ = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>Moves the world x of the transform to endValue; snapping rounds to whole units.</summary>
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Tweener tween = new Tweener
			{
				target_ = target,
				getter_ = () => target.position.x,
				setter_ = x =>
				{
					Vector3 p = target.position;
					p.x = x;
					target.position = p;
				},
				to_ = endValue,
				duration_ = duration,
				snapping_ = snapping
			};
			DOTween.Add(tween);
			return tween;
		}
	}
}
