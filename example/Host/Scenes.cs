// Host example: builds each scene the code loads, as the scene file would hold it: objects,
// components, field values and button wiring, and nothing more. What a scene does is done by src/.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Scenes
	{
		/// <summary>The first scene of the build: the one holding LoadingScreen.</summary>
		public const string First = "Loading";

		public static void RegisterAll()
		{
			Prefabs.RegisterAll();
			EngineHost.RegisterScene(First, Loading);
			EngineHost.RegisterScene("UI_Main", UIMain);
			EngineHost.RegisterScene("SDK_Sample", () => new GameObject("Initializer").AddComponent<Initializer>());
			EngineHost.RegisterScene("JsonClient", () => new GameObject("JsonClientTest").AddComponent<JsonClientTest>());
			AboutScenes.Register();
			CostumeScenes.Register();
			MediaScenes.Register();
			SelectScenes.Register();
			ModalPrefabs.Register();
			OldScenes.Register();
			LevelScenes.Register();
			PickupScenes.Register();
		}

		static void Loading()
		{
			GameObject root = new GameObject("LoadingScreen");
			LoadingScreen screen = root.AddComponent<LoadingScreen>();
			screen.Label_Static_Loading = Child<Text>(root, "Label_Static_Loading");
			screen.Label_Static_Loading.text = "Loading";
			screen.LoadingBar = Child<Slider>(root, "LoadingBar");
			screen.LoadingBar_Background = Child<Image>(screen.LoadingBar.gameObject, "LoadingBar_Background");
			screen.LoadingBar_Fill = Child<Image>(screen.LoadingBar.gameObject, "LoadingBar_Fill");
		}

		static void UIMain()
		{
			GameObject root = new GameObject("UI_Main");
			MainMenu menu = root.AddComponent<MainMenu>();
			Button(root, "Background", menu.OnButtonTapped_Background);
			menu.Button_Play = Button(root, "Button_Play", menu.OnButtonTapped_Play);
			menu.Button_Costumes = Button(root, "Button_Costumes", menu.OnButtonTapped_Costumes);
			menu.Button_Selrolin = Button(root, "Button_Selrolin", menu.OnButtonTapped_Selrolin);
			menu.Button_Info = Button(root, "Button_Info", menu.OnButtonTapped_Info);
			menu.Button_Media = Button(root, "Button_Media", menu.OnButtonTapped_Media);
			menu.Button_Settings = Button(root, "Button_Settings", menu.OnButtonTapped_Settings);
			menu.Button_Gear = Button(root, "Button_Gear", menu.OnButtonTapped_Gear);
			menu.Image_Exclamation = Child<Image>(menu.Button_Gear.gameObject, "Image_Exclamation").transform;
		}

		/// <summary>A child object holding one component.</summary>
		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		/// <summary>A child button whose onClick calls the given handler, as the scene's wiring would.</summary>
		public static Transform Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			Image image = Child<Image>(parent, name);
			image.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
			return image.transform;
		}
	}
}
