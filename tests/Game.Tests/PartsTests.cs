using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PartsTests : Fixture
	{
		static GameObject At(string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			return go;
		}

		[Fact]
		public void ResourceManagerCachesLoadedAssetsAndLooksMissingOnesUpAgain()
		{
			// The cache is static (lives for the app), so each run uses its own names.
			string id = Guid.NewGuid().ToString("N");
			AudioClip clip = ResourceManager.GetAudioClip("theme" + id);
			Assert.Same(Resources.Load<AudioClip>("Sounds/theme" + id), clip);
			Assert.Same(clip, ResourceManager.GetAudioClip("theme" + id));

			// A failed load is not cached: once the prefab exists it is found, then kept.
			Assert.Null(ResourceManager.GetPrefab("enemy" + id));
			EngineHost.RegisterPrefab("Prefabs/enemy" + id, () => new GameObject("Enemy"));
			GameObject prefab = ResourceManager.GetPrefab("enemy" + id);
			Assert.Equal("Enemy", prefab.name);
			Assert.Same(prefab, ResourceManager.GetPrefab("enemy" + id));
		}

		[Fact]
		public void GameCenterControllerQueuesUntilAuthenticatedAndSurvivesSceneLoads()
		{
			GameCenterController.PlayerAuthenticated = false;
			GameCenterController.Init();
			GameCenterController.Init();
			GameCenterController gc = GameCenterController.instance;
			Assert.Single(Array.FindAll(EngineHost.AllActiveObjects(), g => g.name == "GameCenterController"));
			gc.UploadAchievementQueue.Add(new System.Collections.Generic.KeyValuePair<string, float>("first_escape", 100f));
			gc.UploadScoreQueue.Add(new System.Collections.Generic.KeyValuePair<string, int>("crystals", 42));

			EngineHost.LoadScene("UI_Main");
			EngineHost.Frame();
			Assert.Same(gc, GameCenterController.instance);
			Assert.NotNull(GameObject.Find("GameCenterController"));

			gc.OnPlayerAuthenticationSuccess();
			Assert.True(GameCenterController.PlayerAuthenticated);
			GameCenterController.PlayerAuthenticated = false;
		}

		[Fact]
		public void EnemyPointerSitsAtTheScreenEdgeTowardTheEnemyAndFadesWithDistance()
		{
			new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
			CEPlayer player = At("Player", Vector3.zero).AddComponent<CEPlayer>();
			player.enabled = false; // only its position is read; the level's critter set-up is not part of this job
			Player.Object = player;
			REUnit enemy = At("Enemy", new Vector3(30, 0, 0)).AddComponent<REUnit>();

			GameObject arrow = new GameObject("Pointer", typeof(RectTransform), typeof(Image));
			HUDEnemyPointer pointer = arrow.AddComponent<HUDEnemyPointer>();
			pointer.Image_Arrow = arrow.GetComponent<Image>();
			pointer.Rect_Arrow = (RectTransform)arrow.transform;
			pointer.Init(enemy);
			EngineHost.Frame();

			// Off screen to the right: pinned to the right edge, turned to point right, alpha 1 - 30^2/5400.
			Assert.Equal(Screen.width, pointer.Rect_Arrow.position.x, 1);
			Assert.Equal(Screen.height / 2f, pointer.Rect_Arrow.position.y, 1);
			Assert.Equal(270f, pointer.Rect_Arrow.eulerAngles.z, 1);
			Assert.Equal(1f - 900f / 5400f, pointer.Image_Arrow.color.a, 3);

			enemy.transform.position = new Vector3(60, 0, 0);
			EngineHost.Frame();
			Assert.Equal(1f - 3600f / 5400f, pointer.Image_Arrow.color.a, 3);

			// On screen the arrow is hidden; once the enemy is gone the pointer removes itself.
			enemy.transform.position = new Vector3(0, 0, 5);
			EngineHost.Frame();
			Assert.Equal(0f, pointer.Image_Arrow.color.a);
			UnityEngine.Object.Destroy(enemy.gameObject);
			EngineHost.RunFrames(2);
			Assert.True(arrow == null);
			Player.Object = null;
		}

		[Fact]
		public void MoveToTargetMovesAndTurnsTowardTheTargetThenReachesIt()
		{
			Transform target = At("Target", new Vector3(10, 0, 0)).transform;
			GameObject mover = At("Mover", Vector3.zero);
			MoveToTarget move = mover.AddComponent<MoveToTarget>();
			move.CachedTransform = mover.transform; // an Inspector field on the prefab
			move.Target = target;
			move.Speed = 3f;

			EngineHost.Frame();
			Assert.Equal(0.1f, mover.transform.position.x, 3);
			Assert.Equal(90f, mover.transform.eulerAngles.y, 1);

			EngineHost.RunFrames(100);
			Assert.True(mover == null);

			// With an offset it heads for the point beside the target and arrives there.
			mover = At("Mover", Vector3.zero);
			move = mover.AddComponent<MoveToTarget>();
			move.CachedTransform = mover.transform;
			move.Target = target;
			move.PositionalOffset = new Vector3(0, 2, 0);
			move.Speed = 3f;
			EngineHost.RunFrames(110);
			Assert.True(mover == null);
		}
	}
}
