using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates old-GUI sprites on the frame loop: a sprite's alpha or scale (the .x of from/to) or its
/// position (from/to are offsets added to where the sprite stands when the animation starts),
/// eased as the type says, over a duration in real (unscaled) seconds so it also runs while the
/// game is paused. A new alpha or scale animation of a sprite replaces the running one of that kind.
/// </summary>
public static class SelrolinGUIInterpolation
{
	public enum ModTypes { SCALE, POSITION, ALPHA }
	public enum InterpolationTypes { THUMP, SHORTTHUMP, EASEOUT, EASEIN, ELASTIC }

	class Interpolation
	{
		public Sprite Sprite;
		public ModTypes Mod;
		public InterpolationTypes Type;
		public Vector3 From, To, Applied;
		public float Duration, Elapsed;
	}

	class Runner : MonoBehaviour
	{
		public readonly List<Interpolation> Active = new List<Interpolation>();

		void Update()
		{
			for (int i = Active.Count - 1; i >= 0; i--)
			{
				Interpolation a = Active[i];
				a.Elapsed += Time.unscaledDeltaTime;
				bool done = a.Duration <= 0f || a.Elapsed >= a.Duration;
				Apply(a, done ? 1f : a.Elapsed / a.Duration);
				if (done && i < Active.Count) Active.RemoveAt(i);
			}
		}
	}

	static Runner runner;

	public static void InterpolateGUI(Sprite sprite, ModTypes mod, InterpolationTypes type, Vector3 from, Vector3 to, float duration)
	{
		if (sprite == null) return;
		if (runner == null)
		{
			GameObject go = new GameObject("SelrolinGUIInterpolation");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		if (mod != ModTypes.POSITION)
			runner.Active.RemoveAll(a => a.Sprite == sprite && a.Mod == mod);
		Interpolation n = new Interpolation { Sprite = sprite, Mod = mod, Type = type, From = from, To = to, Duration = duration };
		Apply(n, 0f);
		runner.Active.Add(n);
	}

	static void Apply(Interpolation a, float t)
	{
		float e = Ease(a.Type, t);
		Vector3 v = a.From + (a.To - a.From) * e;
		switch (a.Mod)
		{
			case ModTypes.ALPHA:
				a.Sprite.Alpha = v.x;
				break;
			case ModTypes.SCALE:
				a.Sprite.Scale = v.x + Thump(a.Type, t);
				break;
			case ModTypes.POSITION:
				Vector3 step = v - a.Applied;
				a.Applied = v;
				Rect r = a.Sprite.ScreenPosition;
				a.Sprite.ScreenPosition = new Rect(r.x + step.x, r.y + step.y, r.width, r.height);
				break;
		}
	}

	// Share of the way from 'from' to 'to' at time t (0..1).
	static float Ease(InterpolationTypes type, float t)
	{
		switch (type)
		{
			case InterpolationTypes.EASEIN: return t * t;
			case InterpolationTypes.EASEOUT: return 1f - (1f - t) * (1f - t);
			case InterpolationTypes.ELASTIC:
				if (t <= 0f || t >= 1f) return t;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			default: return t;
		}
	}

	// The extra scale of a thump: a swell that comes back to nothing (the short one in the first fifth).
	static float Thump(InterpolationTypes type, float t)
	{
		if (type == InterpolationTypes.THUMP) return 0.2f * Mathf.Sin(Mathf.PI * t);
		if (type == InterpolationTypes.SHORTTHUMP && t < 0.2f) return 0.15f * Mathf.Sin(Mathf.PI * t / 0.2f);
		return 0f;
	}
}
