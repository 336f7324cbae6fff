// Stand-in for Unity's Animator: bool, trigger, float and int parameters, speed, and the clips the scene
// gives it, each started by its parameter's value and sending its animation events by name at their times.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName;
		public float time;
		/// <summary>The event's argument (int, float, string or an object), or null.</summary>
		public object parameter;
	}

	/// <summary>A state and its clip: it starts when parameter takes value (a trigger when value is null);
	/// with no parameter it is the default state, played once the animator first runs.</summary>
	public class AnimationClip
	{
		public string name;
		public string parameter;
		public object value;
		public float length;
		public bool loop;
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	public class Animator : Behaviour
	{
		static List<Animator> animators_ = new List<Animator>();
		static Animator()
		{
			Engine.OnStep += (scaled, unscaled) => { foreach (Animator a in animators_.ToArray()) a.Advance(scaled); };
			Engine.OnReset += () => animators_.Clear();
		}

		public float speed = 1.0f;
		public List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] Dictionary<string, object> parameters_ = new Dictionary<string, object>();
		[NonSerialized] Dictionary<AnimationClip, float> playing_ = new Dictionary<AnimationClip, float>();
		[NonSerialized] HashSet<AnimationClip> held_ = new HashSet<AnimationClip>();
		[NonSerialized] AnimationClip last_;

		/// <summary>The clip that started last while it still plays, for the host's screen.</summary>
		public string state { get { return last_ != null && playing_.ContainsKey(last_) ? last_.name : ""; } }

		public Animator() { animators_.Add(this); }

		public void SetBool(string name, bool value) { parameters_[name] = value; }
		public bool GetBool(string name) { return parameters_.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetTrigger(string name) { parameters_[name] = null; }
		public void SetFloat(string name, float value) { parameters_[name] = value; }
		public float GetFloat(string name) { return parameters_.TryGetValue(name, out object v) && v is float f ? f : 0; }
		public void SetInteger(string name, int value) { parameters_[name] = value; }

		/// <summary>Old Unity member: stops every clip.</summary>
		public void Stop()
		{
			playing_.Clear();
			held_.Clear();
		}

		bool Holds(AnimationClip clip)
		{
			if (clip.parameter == null)
				return true;
			if (!parameters_.TryGetValue(clip.parameter, out object v))
				return false;
			return clip.value == null ? v == null : Equals(v, clip.value);
		}

		void Advance(float dt)
		{
			if (destroyed_)
			{
				animators_.Remove(this);
				return;
			}
			if (!enabled_ || !gameObject_.live)
				return;
			foreach (AnimationClip clip in clips)
			{
				bool holds = Holds(clip);
				if (holds && (!held_.Contains(clip) || (clip.loop && !playing_.ContainsKey(clip))))
				{
					playing_[clip] = 0;
					last_ = clip;
					if (clip.value == null && clip.parameter != null)
						parameters_.Remove(clip.parameter);
					else
						held_.Add(clip);
				}
				else if (!holds)
				{
					held_.Remove(clip);
					if (clip.loop)
						playing_.Remove(clip);
				}
			}
			foreach (AnimationClip clip in new List<AnimationClip>(playing_.Keys))
			{
				if (!playing_.ContainsKey(clip))
					continue;
				float from = playing_[clip], to = from + dt * speed;
				playing_[clip] = to;
				foreach (AnimationEvent e in clip.events)
					if (e.time >= from && (e.time < to || (to >= clip.length && e.time <= clip.length)))
						if (!destroyed_ && gameObject_.live)
							gameObject_.SendMessage(e.functionName, e.parameter, SendMessageOptions.DontRequireReceiver);
				if (to >= clip.length && playing_.ContainsKey(clip))
				{
					if (clip.loop && Holds(clip))
						playing_[clip] = clip.length > 0 ? to % clip.length : 0;
					else
						playing_.Remove(clip);
				}
			}
		}
	}
}
