using System.Collections.Generic;

/// <summary>
/// One zone of the older screens' content tables (CritterEscape.Zones): its chapters, in chapter
/// order, so Chapters[n] is chapter n.
/// </summary>
public class ZoneData
{
	public int Index;
	public List<ChapterData> Chapters = new List<ChapterData>();
}

/// <summary>
/// One chapter of the older screens' tables: its number (Index) and its levels in play order, so
/// Levels[CritterEscape.GetAdjustedIndex(id)] is level id.
/// </summary>
public class ChapterData
{
	public int Index;
	public List<LevelData> Levels = new List<LevelData>();
}
