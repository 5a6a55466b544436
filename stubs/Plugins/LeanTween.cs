// Stands in for LeanTween (the tweening plug-in the game's uGUI screens use): a small working
// replacement of only the members the game calls (scale, scaleX, moveLocal/X/Y, punchScale,
// shakePosition, alpha on uGUI graphics, value; ease, from, delay, loop count, ping-pong,
// estimated (unscaled) time, on-complete). Tweens advance on the engine's frame loop through a
// hidden runner object created on first use and kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInQuad,
	easeInOutQuad,
	easeOutQuint,
	easeOutBounce,
	easeInBack,
	easeOutBack,
	easeOutElastic,
	easeInOutElastic
}

/// <summary>One running tween; every set* returns the same object so calls chain.</summary>
public class LTDescr
{
	internal enum Kinds { Scale, ScaleX, MoveLocal, MoveLocalX, MoveLocalY, Alpha, Value, Punch, Shake }

	internal Kinds kind;
	internal GameObject target;
	internal Vector3 from, to;
	internal bool hasFrom, started;
	internal float time, delay, passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool useEstimatedTime;
	internal int loopCount;
	internal bool pingPong;
	internal float direction = 1f;
	internal Action onComplete;
	internal Action<float> onValue;
	internal Vector3 shakeOffset;
	internal bool done;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setOnComplete(Action onCompleteHandler) { onComplete = onCompleteHandler; return this; }
	public LTDescr setFrom(Vector3 fromValue) { from = fromValue; hasFrom = true; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimated) { useEstimatedTime = useEstimated; return this; }
	public LTDescr setDelay(float seconds) { delay = seconds; return this; }
	public LTDescr setLoopCount(int count) { loopCount = count; return this; }

	/// <summary>Plays forth and back; without a loop count it repeats for good.</summary>
	public LTDescr setLoopPingPong()
	{
		pingPong = true;
		if (loopCount == 0) loopCount = -1;
		return this;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Push(LTDescr.Kinds.Scale, gameObject, to, time); }
	public static LTDescr scaleX(GameObject gameObject, float to, float time) { return Push(LTDescr.Kinds.ScaleX, gameObject, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Push(LTDescr.Kinds.MoveLocal, gameObject, to, time); }
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Push(LTDescr.Kinds.MoveLocalX, gameObject, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Push(LTDescr.Kinds.MoveLocalY, gameObject, new Vector3(to, 0f, 0f), time); }

	/// <summary>Fades the colour alpha of the uGUI graphic on the object.</summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time) { return Push(LTDescr.Kinds.Alpha, gameObject, new Vector3(to, 0f, 0f), time); }

	/// <summary>Calls back with a value going from "from" to "to".</summary>
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr d = Push(LTDescr.Kinds.Value, gameObject, new Vector3(to, 0f, 0f), time);
		d.onValue = callOnUpdate;
		return d.setFrom(new Vector3(from, 0f, 0f));
	}

	/// <summary>
	/// Swells the scale by "amount" and springs back to the scale it had, in "time" seconds. A punch
	/// on an object that is still punching takes over the same resting scale.
	/// </summary>
	public static LTDescr punchScale(GameObject gameObject, float amount, float time)
	{
		LTDescr running = tweens.Find(t => !t.done && t.started && t.kind == LTDescr.Kinds.Punch && t.target == gameObject);
		LTDescr d = Push(LTDescr.Kinds.Punch, gameObject, new Vector3(amount, 0f, 0f), time);
		if (running != null)
		{
			running.done = true;
			d.setFrom(running.from);
		}
		return d;
	}

	/// <summary>
	/// Shakes the local position by up to "amount" units, dying down over "time" seconds; the offset
	/// is added on top of any move, and removed at the end.
	/// </summary>
	public static LTDescr shakePosition(GameObject gameObject, float amount, float time, bool useEstimatedTime = false)
	{
		return Push(LTDescr.Kinds.Shake, gameObject, new Vector3(amount, 0f, 0f), time).setUseEstimatedTime(useEstimatedTime);
	}

	static LTDescr Push(LTDescr.Kinds kind, GameObject target, Vector3 to, float time)
	{
		if (runner == null)
		{
			// A fresh runner (first use, or after everything was destroyed) starts with no tweens.
			tweens.Clear();
			GameObject obj = new GameObject("~LeanTween");
			obj.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(obj);
			runner = obj.AddComponent<LeanTweenRunner>();
		}
		LTDescr d = new LTDescr { kind = kind, target = target, to = to, time = Math.Max(time, 0f) };
		tweens.Add(d);
		return d;
	}

	internal static void Tick()
	{
		LTDescr[] current = tweens.ToArray();

		// Shake offsets come off first, so moves and scales see the resting position.
		foreach (LTDescr d in current)
			if (d.kind == LTDescr.Kinds.Shake && d.started && d.target != null)
			{
				d.target.transform.localPosition -= d.shakeOffset;
				d.shakeOffset = Vector3.zero;
			}

		foreach (LTDescr d in current)
		{
			if (d.done) continue;
			if (d.target == null) { d.done = true; continue; }

			float dt = d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d.delay > 0f)
			{
				d.delay -= dt;
				if (d.delay > 0f) continue;
				dt = -d.delay;
				d.delay = 0f;
			}
			if (!d.started) Begin(d);

			d.passed += dt;
			float ratio = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
			Apply(d, d.direction > 0f ? ratio : 1f - ratio);
			if (ratio < 1f) continue;

			if (d.loopCount != 0)
			{
				if (d.loopCount > 0) d.loopCount--;
				if (d.loopCount != 0)
				{
					d.passed = 0f;
					if (d.pingPong) d.direction = -d.direction;
					continue;
				}
			}
			d.done = true;
			if (d.onComplete != null) d.onComplete();
		}

		tweens.RemoveAll(d => d.done);
	}

	static void Begin(LTDescr d)
	{
		d.started = true;
		if (d.hasFrom) return;
		Transform t = d.target.transform;
		switch (d.kind)
		{
			case LTDescr.Kinds.Scale: d.from = t.localScale; break;
			case LTDescr.Kinds.ScaleX: d.from = new Vector3(t.localScale.x, 0f, 0f); break;
			case LTDescr.Kinds.MoveLocal: d.from = t.localPosition; break;
			case LTDescr.Kinds.MoveLocalX: d.from = new Vector3(t.localPosition.x, 0f, 0f); break;
			case LTDescr.Kinds.MoveLocalY: d.from = new Vector3(t.localPosition.y, 0f, 0f); break;
			case LTDescr.Kinds.Punch: d.from = t.localScale; break;
			case LTDescr.Kinds.Alpha:
				Graphic g = d.target.GetComponent<Graphic>();
				d.from = new Vector3(g != null ? g.color.a : 1f, 0f, 0f);
				break;
		}
	}

	static void Apply(LTDescr d, float ratio)
	{
		Transform t = d.target.transform;
		float e = Ease(d.ease, ratio);
		Vector3 v = d.from + (d.to - d.from) * e;
		switch (d.kind)
		{
			case LTDescr.Kinds.Scale: t.localScale = v; break;
			case LTDescr.Kinds.ScaleX: t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z); break;
			case LTDescr.Kinds.MoveLocal: t.localPosition = v; break;
			case LTDescr.Kinds.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
			case LTDescr.Kinds.MoveLocalY: t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z); break;
			case LTDescr.Kinds.Alpha:
				foreach (Graphic g in d.target.GetComponents<Graphic>())
				{
					Color c = g.color;
					c.a = v.x;
					g.color = c;
				}
				break;
			case LTDescr.Kinds.Value:
				if (d.onValue != null) d.onValue(v.x);
				break;
			case LTDescr.Kinds.Punch:
				// A swing that dies down: up, below, up again, ending at the resting scale.
				float swing = Mathf.Sin(ratio * Mathf.PI * 3f) * (1f - ratio);
				t.localScale = d.from * (1f + d.to.x * swing);
				break;
			case LTDescr.Kinds.Shake:
				float strength = d.to.x * (1f - ratio);
				float phase = ratio * d.time * 60f;
				d.shakeOffset = ratio >= 1f ? Vector3.zero : new Vector3(Mathf.Sin(phase * 1.7f) * strength, Mathf.Cos(phase * 2.3f) * strength, 0f);
				t.localPosition += d.shakeOffset;
				break;
		}
	}

	static float Ease(LeanTweenType type, float t)
	{
		const float back = 1.70158f;
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeOutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
			case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
			case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((back + 1f) * u + back) + 1f; }
			case LeanTweenType.easeOutBounce: return BounceOut(t);
			case LeanTweenType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			case LeanTweenType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				{
					float s = t * 2f - 1f;
					float k = Mathf.Sin((s - 0.1125f) * (2f * Mathf.PI) / 0.45f);
					return s < 0f ? -0.5f * Mathf.Pow(2f, 10f * s) * k : Mathf.Pow(2f, -10f * s) * k * 0.5f + 1f;
				}
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}

/// <summary>The hidden object whose Update moves every tween one frame on.</summary>
public class LeanTweenRunner : MonoBehaviour
{
	void Update()
	{
		LeanTween.Tick();
	}
}
