/*
 * Keeps platform sign-in state in static flags and one persistent instance, which
 * GameCenterControllerSingleton creates on demand and Awake keeps across scene loads. Awake
 * creates the achievement and score queues. On the first successful authentication callback, each
 * queued entry is passed to PostAchievement or PostScore. A failure callback sets its flag once.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameCenterController : MonoBehaviour
{
    public static bool PlayerAuthenticated = false;
    public static bool HasNotifiedOfAuthenticationFailure = false;
    
	public List<KeyValuePair<string, float>> UploadAchievementQueue;
	public List<KeyValuePair<string, int>> UploadScoreQueue;

	public static GameCenterController instance = null;

    #region GameCenter Methods

    public static void PostAchievement(string id, float percentageComplete)
	{
	}

    public static void ShowLeaderboard(string boardId)
    {
    }

    public static void PostScore(string boardId, int score)
    {
	}

    /// <summary>
    /// Creates the persistent instance while the player is not authenticated; once
    /// PlayerAuthenticated is true, the short-circuit skips the singleton call.
    /// </summary>
    public static void Init()
	{
        if(!PlayerAuthenticated && GameCenterControllerSingleton())
        {
            return;
        }
    }

    public void OnPlayerAuthenticationSuccess()
	{
        // This flag limits the queued uploads to the first success; later success callbacks do
        // nothing.
        if (!PlayerAuthenticated)
        {
            PlayerAuthenticated = true;

            // Upload everything that was queued while signed out
            foreach (KeyValuePair<string, float> achievement in UploadAchievementQueue)
            {
                PostAchievement(achievement.Key, achievement.Value);
            }

            foreach (KeyValuePair<string, int> score in UploadScoreQueue)
            {
                PostScore(score.Key, score.Value);
            }
        }
	}

    public void OnPlayerAuthenticationFail(string error)
    {
        if (!HasNotifiedOfAuthenticationFailure)
        {
            HasNotifiedOfAuthenticationFailure = true;
        }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// AddComponent runs Awake at once, so an object created by GameCenterControllerSingleton
    /// registers itself here. DontDestroyOnLoad keeps it and its queues across scene loads.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
        
		UploadAchievementQueue = new List<KeyValuePair<string, float>>();
		UploadScoreQueue = new List<KeyValuePair<string, int>>();
    }

	void Start()
	{
    }

	void OnDestroy()
	{
	}

	/// <summary>
	/// Creates a GameCenterController object on demand; returns true once an instance exists.
	/// </summary>
	public static bool GameCenterControllerSingleton()
    {
        // When an instance already exists, this returns true without creating anything.
        if (instance == null)
        {
            GameObject obj = new GameObject("GameCenterController");
            instance = obj.AddComponent<GameCenterController>();

            if (instance == null)
            {
                return false;
            }

            return true;
        }

        return true;
    }

	void AlertButtonClicked(string text)
    {
    }

    #endregion
}
