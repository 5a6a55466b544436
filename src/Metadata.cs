using System.Collections.Generic;

/// <summary>
/// One level of the game, read from Resources/Metadata.json. LevelId is the one-based level number
/// the older screens use in their "L" + n keys (0 is the prologue); Index is the one-based place of
/// the level inside its chapter.
/// </summary>
public class LevelMetadata
{
	public int LevelId;
	public int ChapterId;
	public int Index;
	public string Name;
	public CritterEscape.ChallengeTypes Challenge;
	public float SpeedyTime;
}

/// <summary>
/// One chapter; Name is a localisation string id. NextChapter 0 means no chapter follows.
/// </summary>
public class ChapterMetadata
{
	public int Id;
	public int Name;
	public int NextChapter;
}

public enum CostumeBonusTypes
{
	Music = 1,
	Power = 2
}

/// <summary>
/// One costume; Name, Description and UnlockDescription are localisation string ids, BonusType a
/// CostumeBonusTypes value, UnlockRequirement the progress that unlocks it. Hat is the name the
/// in-level critter knows the costume by (CritterEscape.ActiveHat).
/// </summary>
public class CostumeMetadata
{
	public int Id;
	public string Hat;
	public int Name;
	public int Description;
	public int BonusType;
	public int UnlockDescription;
	public int UnlockRequirement;
}

/// <summary>
/// A one-time preview card (PreviewMenu): Type follows PreviewMenu.PreviewTypes, Graphic is an image
/// under Resources/Images.
/// </summary>
public class PreviewMetadata
{
	public int Id;
	public int Name;
	public int Description;
	public int Type;
	public string Graphic;
}

/// <summary>
/// The shape of Resources/Metadata.json.
/// </summary>
public class GameMetadata
{
	public List<ChapterMetadata> Chapters;
	public List<LevelMetadata> Levels;
	public List<CostumeMetadata> Costumes;
}
