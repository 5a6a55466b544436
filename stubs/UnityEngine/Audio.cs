// Part of the engine stand-in: audio (AudioClip, AudioSource, AudioListener); nothing is heard, play state and timing are kept.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
		/// <summary>Length in seconds; a blank placeholder clip has none.</summary>
		public float length { get; internal set; }
	}

	public sealed class AudioListener : Behaviour
	{
		static float listenerVolume = 1f;
		public static float volume { get { return listenerVolume; } set { listenerVolume = Mathf.Clamp01(value); } }
		public static bool pause { get; set; }

		internal static void ResetState() { listenerVolume = 1f; pause = false; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip currentClip;
		float sourceVolume = 1f;
		bool playing;
		float startedAt;

		public AudioClip clip { get { return currentClip; } set { currentClip = value; } }
		public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		/// <summary>True from Play until Stop, or until a non-looping clip's length has run out.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || currentClip == null || !isActiveAndEnabled) return false;
				if (!loop && Time.unscaledTime - startedAt >= currentClip.length) playing = false;
				return playing;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (currentClip == null) return;
			playing = true;
			startedAt = Time.unscaledTime;
		}

		public void Stop() { playing = false; }

		/// <summary>Fire-and-forget: does not change clip or isPlaying.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
		}
	}
}
