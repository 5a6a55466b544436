// Host example: builds UI_Media and the ComicMenu prefab as the scene and prefab files would hold them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Registers the media gallery scene, the comic overlay prefab and an asset-type rule for
	/// sounds, then builds the objects as trees wired to MediaMenu and ComicMenu. UIMedia lays out
	/// four gallery tiles through Tile. Each tile carries whether it is a video, its media id, and
	/// the level requirement that unlocks it. Comic builds the overlay whose full-screen background
	/// takes the tap.
	/// </summary>
	public static class MediaScenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene("UI_Media", UIMedia);
			EngineHost.RegisterPrefab("UI/ComicMenu", Comic);
			// The comic scripts load their sound effects with an untyped Resources.Load.
			EngineHost.RegisterAssetType("Sounds/", typeof(AudioClip));
		}

		static void UIMedia()
		{
			GameObject root = new GameObject("UI_Media");
			MediaMenu menu = root.AddComponent<MediaMenu>();
			GameObject grid = Scenes.Child<RectTransform>(root, "Grid").gameObject;
			// Arguments are object name, shown title, video flag, media id, required level and
			// locked text, so the intro needs level 0 while the finale needs 120.
			Tile(menu, grid, "Media_Intro", "Intro", true, "intro", 0, "Play the prologue");
			Tile(menu, grid, "Media_Comic1", "Comic 1", false, "1", 1, "Complete level 1");
			Tile(menu, grid, "Media_Comic2", "Comic 2", false, "2", 33, "Complete chapter 1");
			Tile(menu, grid, "Media_Outro", "Finale", true, "outro", 120, "Complete chapter 4 and every bonus level");
			Scenes.Button(root, "Button_Back", menu.OnButtonTapped_Back);
		}

		/// <summary>One gallery tile: its button first turns the gallery's taps off, then hands the tap to the tile.</summary>
		static void Tile(MediaMenu menu, GameObject parent, string name, string title, bool isVideo, string mediaId, int requirement, string requirementText)
		{
			GameObject tile = Scenes.Child<Image>(parent, name).gameObject;
			MediaMenuItem item = tile.AddComponent<MediaMenuItem>();
			item.IsVideo = isVideo;
			item.MediaId = mediaId;
			item.LevelRequirement = requirement;
			Button button = tile.AddComponent<Button>();
			button.onClick.AddListener(menu.DisableTaps);
			button.onClick.AddListener(item.OnTapped);
			// The title is filled once here and the tile never changes it.
			Scenes.Child<Text>(tile, "Title").text = title;
			item.LockedPanel = Scenes.Child<Image>(tile, "LockedPanel").gameObject;
			Text req = Scenes.Child<Text>(item.LockedPanel, "ReqText");
			req.text = requirementText;
			// ReqText keeps the object rather than the Text, while its string is set once above.
			item.ReqText = req.gameObject;
		}

		static GameObject Comic()
		{
			GameObject root = new GameObject("ComicMenu");
			ComicMenu comic = root.AddComponent<ComicMenu>();
			comic.Background = Scenes.Child<Image>(root, "Background");
			// Taps on the background reach comic.OnTapped; the background is the only clickable
			// part of this prefab.
			comic.Background.gameObject.AddComponent<Button>().onClick.AddListener(comic.OnTapped);
			comic.Container = Scenes.Child<RectTransform>(root, "Container");
			comic.Comic = Scenes.Child<RawImage>(comic.Container.gameObject, "Comic");
			comic.Bar_Top = Scenes.Child<Image>(root, "Bar_Top");
			comic.Bar_Bottom = Scenes.Child<Image>(root, "Bar_Bottom");
			comic.TapToContinue = Scenes.Child<Text>(root, "TapToContinue");
			comic.TapToContinue.text = "Tap to continue";
			return root;
		}
	}
}
