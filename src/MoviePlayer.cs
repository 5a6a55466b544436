using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a full-screen movie through Handheld.PlayFullScreenMovie and calls back when it has ended.
/// The player lives on its own object kept across scene loads, so the caller may go away at once.
/// </summary>
public class MoviePlayer : MonoBehaviour
{
	string file;
	Action onComplete;
	bool skippable;

	/// <summary>file is the movie's name (e.g. "intro.mp4"); a skippable movie ends on a tap.</summary>
	public static void Play(string file, Action onComplete, bool skippable)
	{
		GameObject obj = new GameObject("MoviePlayer");
		DontDestroyOnLoad(obj);
		MoviePlayer player = obj.AddComponent<MoviePlayer>();
		player.file = file;
		player.onComplete = onComplete;
		player.skippable = skippable;
	}

	IEnumerator Start()
	{
		// The movie starts a frame after the call, once the caller has finished its own work.
		yield return null;
		Handheld.PlayFullScreenMovie(file, Color.black, skippable ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
		// The game resumes the frame after the movie closes.
		yield return new WaitForEndOfFrame();
		yield return null;

		if (onComplete != null) onComplete();
		Destroy(gameObject);
	}
}
