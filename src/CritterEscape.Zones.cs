using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The older screens' content tables (zone, chapter, level definitions), built once from the same
/// metadata file as Levels and Chapters, so both generations see the same content.
/// </summary>
public static partial class CritterEscape
{
	static List<ZoneData> zones;

	/// <summary>The game has one zone; Zones[0].Chapters[n] is chapter n, its Levels in level order.</summary>
	public static List<ZoneData> Zones
	{
		get
		{
			if (zones != null) return zones;
			ZoneData zone = new ZoneData { Index = 0 };
			foreach (ChapterMetadata chapter in Chapters.Values.OrderBy(c => c.Id))
			{
				ChapterData data = new ChapterData { Index = chapter.Id };
				foreach (LevelMetadata level in Levels.Values.Where(l => l.ChapterId == chapter.Id).OrderBy(l => l.Index))
				{
					// The older code's level Index is the level id less one (it loads and keys level Index + 1).
					data.Levels.Add(new LevelData(level.LevelId - 1, level.Name, level.Challenge, level.SpeedyTime));
				}
				zone.Chapters.Add(data);
			}
			zones = new List<ZoneData> { zone };
			return zones;
		}
	}
}
