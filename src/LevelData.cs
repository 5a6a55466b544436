/*
 * Holds one level's index, name, challenge type, optional first-time display text and speedy time.
 * The four constructors differ only in which optional values they take: an omitted
 * FirstTimeDisplay is null and an omitted SpeedyTime is 0.
 */
using UnityEngine;
using System;

public partial class LevelData
{
	public int Index;
	public string Name;
	public CritterEscape.ChallengeTypes Challenge;
	public string FirstTimeDisplay;
	public float SpeedyTime;
    
    public LevelData(int index, string name, CritterEscape.ChallengeTypes challenge)
    {
		Index = index;
		Name = name;
		Challenge = challenge;
		FirstTimeDisplay = null;
        SpeedyTime = 0;
	}

	public LevelData(int index, string name, CritterEscape.ChallengeTypes challenge, string firstTimeDisplay)
    {
        Index = index;
        Name = name;
        Challenge = challenge;
        FirstTimeDisplay = firstTimeDisplay;
        SpeedyTime = 0;
    }

	public LevelData(int index, string name, CritterEscape.ChallengeTypes challenge, string firstTimeDisplay, float speedyTime)
	{
		Index = index;
		Name = name;
		Challenge = challenge;
		FirstTimeDisplay = firstTimeDisplay;
		SpeedyTime = speedyTime;
	}

	/// <summary>
	/// A null fourth argument selects the string overload, because null cannot convert to float.
	/// </summary>
	public LevelData(int index, string name, CritterEscape.ChallengeTypes challenge, float speedyTime)
	{
		Index = index;
		Name = name;
		Challenge = challenge;
		FirstTimeDisplay = null;
		SpeedyTime = speedyTime;
	}
}
