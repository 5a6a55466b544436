// Part of the engine stand-in (stands in for UnityEngine.Time): a fixed step of 1/30 s per frame.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		static float scale = 1f;
		internal static double scaledTime, unscaledTimeValue;
		internal static float scaledDelta, unscaledDelta;
		internal static int frames;

		public static float deltaTime { get { return scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)scaledTime; } }
		public static float unscaledTime { get { return (float)unscaledTimeValue; } }
		/// <summary>
		/// Unlike Unity, which reads the real clock even mid-frame, this stub returns the simulated
		/// unscaled time that only Advance moves.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledTimeValue; } }
		public static int frameCount { get { return frames; } }
		public static float timeScale
		{
			get { return scale; }
			set { if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; } scale = value; }
		}

		internal static void Advance()
		{
			frames++;
			unscaledDelta = Step;
			scaledDelta = Step * scale;
			unscaledTimeValue += 1.0 / 30.0;
			scaledTime += 1.0 / 30.0 * scale;
		}
		internal static void ResetAll()
		{
			scale = 1f; scaledTime = unscaledTimeValue = 0; scaledDelta = unscaledDelta = 0f; frames = 0;
		}
	}
}
