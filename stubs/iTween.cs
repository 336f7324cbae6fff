// Replacement for iTween: hashtable-driven tweens of position, scale, rotation, values and sprite alpha, stepped by the engine stand-in's frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call copies its arguments, waits out "delay", then reads the start values and runs for "time"
/// seconds (default 1) on the "easetype" curve (default easeOutExpo), scaled time unless
/// "ignoretimescale". Callbacks are sent by name to their "...target" object, the tweened one by default.
/// A tween starting replaces a running one of the same kind on its object (ValueTo excepted); a tween
/// whose object is inactive waits, and one whose object is destroyed is dropped.
/// </summary>
public class iTween
{
	/// <summary>The curves the game names, and easeOutExpo, iTween's default.</summary>
	public enum EaseType { easeOutExpo, easeInBack, easeOutElastic, linear }

	enum Kind { Move, Scale, Rotate, Value, Fade, Shake }

	static List<iTween> tweens_ = new List<iTween>();

	static iTween()
	{
		Engine.OnStep += Step;
		Engine.OnReset += () =>
		{
			foreach (iTween tween in tweens_)
				tween.removed_ = true;
			tweens_.Clear();
		};
	}

	readonly GameObject target_;
	readonly Kind kind_;
	readonly Hashtable args_;
	readonly float time_;
	readonly EaseType ease_;
	readonly bool local_, unscaled_;
	float delay_, elapsed_;
	bool started_, removed_;
	Vector3 from_, to_;
	Color fromColor_, toColor_;
	bool color_;
	SpriteRenderer[] renderers_;
	float[] alphas_;

	iTween(GameObject target, Kind kind, Hashtable args)
	{
		target_ = target;
		kind_ = kind;
		args_ = new Hashtable(args);
		time_ = Float("time", 1f);
		delay_ = Float("delay", 0f);
		local_ = args_["islocal"] is bool local && local;
		unscaled_ = args_["ignoretimescale"] is bool unscaled && unscaled;
		ease_ = args_["easetype"] is EaseType ease ? ease : EaseType.easeOutExpo;
		tweens_.Add(this);
	}

	// ---- The calls the game makes.

	/// <summary>Moves to "x", "y", "z" (those given; the others stay), of localPosition when "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args) { new iTween(target, Kind.Move, args); }

	/// <summary>Scales localScale to "scale" (a Vector3 or a float), then to "x", "y", "z" where given.</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { new iTween(target, Kind.Scale, args); }

	/// <summary>Turns by "amount" (or "x", "y", "z") degrees, of localEulerAngles when "islocal".</summary>
	public static void RotateAdd(GameObject target, Hashtable args) { new iTween(target, Kind.Rotate, args); }

	/// <summary>Runs "from" to "to" (floats or Colors), sending each value to "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args) { new iTween(target, Kind.Value, args); }

	/// <summary>Fades the alpha of the active SpriteRenderers of the object and its children to "alpha".</summary>
	public static void FadeTo(GameObject target, Hashtable args) { new iTween(target, Kind.Fade, args); }

	/// <summary>Shakes the position by random offsets up to "amount" (or "x", "y", "z"), shrinking to the start.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { new iTween(target, Kind.Shake, args); }

	/// <summary>Removes the object's tweens, running or waiting, without their callbacks.</summary>
	public static void Stop(GameObject target) { Stop(target, false); }
	public static void Stop(GameObject target, bool includeChildren)
	{
		if ((object)target == null)
			return;
		List<GameObject> objects = new List<GameObject> { target };
		if (includeChildren)
			foreach (Transform t in target.GetComponentsInChildren<Transform>(true))
				objects.Add(t.gameObject);
		foreach (iTween tween in tweens_.ToArray())
			if (objects.Exists(o => (object)o == tween.target_))
				tween.Remove();
	}

	/// <summary>Removes the object's tweens of one type ("move", "scale", "rotate", ...), as iTween's Stop(target, type).</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in tweens_.ToArray())
			if ((object)tween.target_ == target && tween.kind_.ToString().StartsWith(type, StringComparison.OrdinalIgnoreCase))
				tween.Remove();
	}

	/// <summary>The object's tweens, running or waiting out their delay.</summary>
	public static int Count(GameObject target)
	{
		return tweens_.FindAll(tween => (object)tween.target_ == target).Count;
	}

	/// <summary>A Hashtable from alternating keys and values.</summary>
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash requires an even number of arguments");
			return null;
		}
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	// ---- The frame step.

	static void Step(float scaled, float unscaled)
	{
		foreach (iTween tween in tweens_.ToArray())
			if (!tween.removed_)
				tween.Advance(tween.unscaled_ ? unscaled : scaled);
	}

	void Advance(float dt)
	{
		if (target_ == null)
		{
			Remove();
			return;
		}
		if (!target_.activeInHierarchy)
			return;
		if (!started_)
		{
			delay_ -= dt;
			if (delay_ > 0f)
				return;
			dt = -delay_;
			Begin();
		}
		elapsed_ += dt;
		if (elapsed_ < time_)
		{
			Apply(elapsed_ / time_);
			return;
		}
		Apply(1f);
		Remove();
		Send("oncomplete", args_["oncompleteparams"]);
	}

	void Remove()
	{
		removed_ = true;
		tweens_.Remove(this);
	}

	/// <summary>Replaces a running tween of the same kind, then reads the start and end values.</summary>
	void Begin()
	{
		started_ = true;
		if (kind_ != Kind.Value)
			foreach (iTween other in tweens_.ToArray())
				if (other != this && other.started_ && other.kind_ == kind_ && other.target_ == target_)
					other.Remove();
		Transform t = target_.transform;
		switch (kind_)
		{
			case Kind.Move:
				from_ = local_ ? t.localPosition : t.position;
				to_ = Components(from_);
				break;
			case Kind.Scale:
				from_ = t.localScale;
				to_ = Components(args_["scale"] is Vector3 scale ? scale : args_.Contains("scale") ? Vector3.one * Float("scale", 1f) : from_);
				break;
			case Kind.Rotate:
				from_ = local_ ? t.localEulerAngles : t.eulerAngles;
				to_ = from_ + Components(args_["amount"] is Vector3 turn ? turn : Vector3.zero);
				break;
			case Kind.Shake:
				from_ = local_ ? t.localPosition : t.position;
				to_ = Components(args_["amount"] is Vector3 amount ? amount : Vector3.zero);
				break;
			case Kind.Value:
				color_ = args_["from"] is Color;
				if (color_)
				{
					fromColor_ = (Color)args_["from"];
					toColor_ = (Color)args_["to"];
				}
				else
				{
					from_.x = Float("from", 0f);
					to_.x = Float("to", 0f);
				}
				break;
			case Kind.Fade:
				renderers_ = target_.GetComponentsInChildren<SpriteRenderer>(false);
				alphas_ = Array.ConvertAll(renderers_, r => r.color.a);
				to_.x = Float("alpha", Float("amount", 0f));
				break;
		}
	}

	/// <summary>Sets the tweened property at fraction p of the time.</summary>
	void Apply(float p)
	{
		Transform t = target_.transform;
		float e = Ease(ease_, p);
		switch (kind_)
		{
			case Kind.Move:
				if (local_)
					t.localPosition = from_ + (to_ - from_) * e;
				else
					t.position = from_ + (to_ - from_) * e;
				break;
			case Kind.Scale:
				t.localScale = from_ + (to_ - from_) * e;
				break;
			case Kind.Rotate:
				if (local_)
					t.localEulerAngles = from_ + (to_ - from_) * e;
				else
					t.eulerAngles = from_ + (to_ - from_) * e;
				break;
			case Kind.Shake:
				Vector3 range = to_ * (1f - p);
				Vector3 shaken = from_ + new Vector3(UnityEngine.Random.Range(-range.x, range.x), UnityEngine.Random.Range(-range.y, range.y), UnityEngine.Random.Range(-range.z, range.z));
				if (local_)
					t.localPosition = shaken;
				else
					t.position = shaken;
				break;
			case Kind.Value:
				if (color_)
					Send("onupdate", new Color(Lerp(fromColor_.r, toColor_.r, e), Lerp(fromColor_.g, toColor_.g, e), Lerp(fromColor_.b, toColor_.b, e), Lerp(fromColor_.a, toColor_.a, e)));
				else
					Send("onupdate", Lerp(from_.x, to_.x, e));
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers_.Length; i++)
					if (renderers_[i] != null)
					{
						Color c = renderers_[i].color;
						c.a = Lerp(alphas_[i], to_.x, e);
						renderers_[i].color = c;
					}
				break;
		}
	}

	/// <summary>Sends the named callback, if one is named, to its target or else to the tweened object.</summary>
	void Send(string callback, object value)
	{
		string method = args_[callback] as string;
		GameObject receiver = args_[callback + "target"] as GameObject ?? target_;
		if (!string.IsNullOrEmpty(method) && receiver != null)
			receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	static float Lerp(float a, float b, float e) { return a + (b - a) * e; }

	float Float(string key, float fallback)
	{
		object value = args_[key];
		return value is IConvertible number && !(value is string) ? number.ToSingle(null) : fallback;
	}

	/// <summary>v with each of "x", "y", "z" that is given put in its place.</summary>
	Vector3 Components(Vector3 v)
	{
		return new Vector3(Float("x", v.x), Float("y", v.y), Float("z", v.z));
	}

	// ---- Easing: fraction of the change at fraction t of the time (overshooting for back and elastic).

	static float Ease(EaseType type, float t)
	{
		if (type == EaseType.linear || t <= 0f || t >= 1f)
			return Mathf.Clamp01(t);
		switch (type)
		{
			case EaseType.easeInBack:
				return t * t * ((1.70158f + 1f) * t - 1.70158f);
			case EaseType.easeOutElastic:
				return 1f + Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.3f / 4f) * 2f * Mathf.PI / 0.3f);
			default:
				return 1f - Mathf.Pow(2f, -10f * t);
		}
	}
}
