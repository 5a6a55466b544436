using System.Collections.Generic;
using UnityEngine;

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
	/// <summary>Where the chapter's name and logo art sit in the old GUI atlases (placeholders: the art is not here).</summary>
	public Rect guiTextRect = new Rect(0f, 0f, 256f, 48f);
	public Rect guiLogoRect = new Rect(0f, 0f, 64f, 64f);
}
