using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PickupTests : LevelFixture
	{
		public override void Dispose()
		{
			CritterEscape.HasShownControlSelection = false;
			base.Dispose();
		}

		static CEPlayer Critter { get { return CritterEscape.Player; } }

		/// <summary>A pickup as a level scene holds it: the component on an object with a trigger collider, away from the critter.</summary>
		static T Place<T>(string name) where T : Component
		{
			GameObject obj = new GameObject(name);
			obj.transform.position = Critter.transform.position + new Vector3(0, 0, 40);
			obj.AddComponent<SphereCollider>().isTrigger = true;
			return obj.AddComponent<T>();
		}

		/// <summary>The critter runs into the object (it is put where the critter stands).</summary>
		static void Touch(Component item)
		{
			item.transform.position = Critter.transform.position;
			EngineHost.Frame();
		}

		static bool Gone(Object obj) { return obj == null; }

		[Fact]
		public void PickupsGiveTheirPowersAndThePresentBurstsIntoCrystalsOnce()
		{
			Load(1);
			Pickup_Ghost ghost = Place<Pickup_Ghost>("Pickup_Ghost");
			Pickup_Gaseous gas = Place<Pickup_Gaseous>("Pickup_Gaseous");
			Pickup_Lightning lightning = Place<Pickup_Lightning>("Pickup_Lightning");
			Pickup_RedCrystal red = Place<Pickup_RedCrystal>("Pickup_RedCrystal");
			Pickup_Present present = Place<Pickup_Present>("Pickup_Present");
			present.poof = CritterEscape.PoofPrefab;
			present.CrystalPrefab = Resources.Load<GameObject>("Prefabs/Pickup_TacoR");
			EngineHost.Frame();
			Assert.Equal(4, CritterEscape.TotalPickups);

			Touch(ghost);
			Touch(gas);
			Touch(lightning);
			Touch(red);
			Assert.True(Gone(ghost) && Gone(gas) && Gone(lightning) && Gone(red));
			Assert.Equal(4, CritterEscape.PickupsCollected);
			Assert.True(Critter.StealthMode);
			Assert.True(Critter.GaseousMode);
			Assert.Equal(13f, Critter.BonusSpeed);
			Assert.True(Critter.HulkMode);

			// The present is remembered at once, shows its HUD icon and throws out five crystals.
			int earned = CritterEscape.PlayerCrystalsEarned;
			Touch(present);
			Assert.Equal(1, PlayerPrefs.GetInt("PL1C1"));
			Assert.Equal(1f, HUD.Present.Alpha);
			EngineHost.RunFrames(40);
			Assert.True(Gone(present));
			Pickup_TacoR[] crystals = Object.FindObjectsOfType<Pickup_TacoR>();
			Assert.Equal(5, crystals.Length);
			// They can be taken once their short wait is over: the critter steps away and comes back to them.
			Vector3 at = Critter.transform.position;
			foreach (Pickup_TacoR c in crystals) c.transform.position = at + new Vector3(20, 0, 0);
			EngineHost.RunFrames(30);
			foreach (Pickup_TacoR c in crystals) c.transform.position = at;
			EngineHost.Frame();
			Assert.Equal(earned + 5, CritterEscape.PlayerCrystalsEarned);

			// Played again, the level no longer holds the present.
			Load(1);
			Pickup_Present again = Place<Pickup_Present>("Pickup_Present");
			EngineHost.Frame();
			EngineHost.Frame();
			Assert.True(Gone(again));

			// Grassy Hill: a secret item is kept and held up, then goes.
			Load(148);
			SecretItemScript item = Place<SecretItemScript>("SecretItem");
			item.ID = 2;
			EngineHost.Frame();
			// Something other than the critter passing through first leaves it for the critter.
			GameObject stone = new GameObject("Projectile");
			stone.transform.position = item.transform.position;
			stone.AddComponent<SphereCollider>();
			EngineHost.Frame();
			Assert.False(CritterEscape.GHP2);
			Touch(item);
			Assert.True(CritterEscape.GHP2);
			EngineHost.RunFrames(95);
			Assert.True(Gone(item));
		}

		[Fact]
		public void TheLastBonusCrystalAndTheLastPrologueItemEndTheirLevels()
		{
			Load(133);
			BonusTaco first = Place<BonusTaco>("BonusTaco");
			BonusTaco last = Place<BonusTaco>("BonusTaco");
			first.poof = last.poof = CritterEscape.PoofPrefab;
			EngineHost.Frame();
			int earned = CritterEscape.PlayerCrystalsEarned;
			Touch(first);
			Assert.True(Gone(first));
			Assert.True(CritterEscape.GameplayActive);
			Touch(last);
			Assert.True(CritterEscape.LastBonusCrystalCollected);
			Assert.False(CritterEscape.GameplayActive);
			Assert.Equal(earned + 2, CritterEscape.PlayerCrystalsEarned);
			RunUntil(() => EngineHost.ActiveSceneName == "InterLevel", 200);
			Assert.True(Player.LevelCompleted(133));

			// Played again: the crystals count toward the end but are not earned twice.
			Load(133);
			first = Place<BonusTaco>("BonusTaco");
			last = Place<BonusTaco>("BonusTaco");
			first.poof = last.poof = CritterEscape.PoofPrefab;
			EngineHost.Frame();
			Touch(first);
			Touch(last);
			Assert.Equal(earned + 2, CritterEscape.PlayerCrystalsEarned);
			Assert.True(CritterEscape.LastBonusCrystalCollected);
			RunUntil(() => EngineHost.ActiveSceneName == "InterLevel", 200);

			// The prologue: a taco and a prologue crystal; the last one taken ends the level and the next one opens.
			CritterEscape.HasShownControlSelection = true;
			Load(0);
			ProTaco early = Place<ProTaco>("ProTaco");
			ProTaco taco = Place<ProTaco>("ProTaco");
			Pickup_RedCrystal crystal = Place<Pickup_RedCrystal>("Pickup_RedCrystal");
			crystal.isPrologueCrystal = true;
			EngineHost.Frame();
			Assert.Equal(3, CritterEscape.PrologueTacos);
			// A taco that is not the last goes at once and leaves its puff behind.
			Touch(early);
			Assert.True(Gone(early));
			Assert.Contains(EngineHost.AllActiveObjects(), g => g.name == "Poof(Clone)" && g.transform.parent == null);
			Assert.Equal(2, CritterEscape.PrologueTacos);
			Touch(crystal);
			Assert.Equal(1, CritterEscape.PrologueTacos);
			Assert.True(CritterEscape.GameplayActive);
			Touch(taco);
			Assert.Equal(0, CritterEscape.PrologueTacos);
			RunUntil(() => EngineHost.ActiveSceneName == "Level_1", 200);
			Assert.True(Player.LevelCompleted(0));
		}

		[Fact]
		public void PowerUpsRunOutPermanentFormsStayAndTheCostumeGivesTheHat()
		{
			Player.ActiveCostume = 1; // the clown
			Load(5);
			Assert.Equal("clown_theme", CritterEscape.ActiveTheme.clip.name);
			Assert.NotNull(Critter.Helmet.transform.Find("Model"));

			CritterEscape.Alarmed = true;
			Critter.ActivateGhost();
			Critter.ActivateGaseous();
			Critter.ActivateLightning();
			Critter.ActivateWelkUniform();
			Critter.ActivateCrystalPower();
			EngineHost.Frame();
			Assert.True(Critter.StealthMode && Critter.GaseousMode && Critter.DisguiseMode && Critter.HulkMode);
			Assert.False(CritterEscape.Alarmed);
			Assert.Equal(13f, Critter.BonusSpeed);
			Assert.Equal(Critter.gameObject, Object.FindObjectOfType<StealthFootprints>().Owner);
			Assert.True(Critter.transform.Find("Hulk").GetComponentsInChildren<Renderer>(true).All(r => r.enabled));
			Assert.True(Critter.CachedCritterRenderers.All(r => !r.enabled));
			Material body = Critter.CachedCritterRenderers[0].material;
			Assert.Equal("Selrolin/Simple_UnlitColoredTexture_Trans", body.shader.name);
			Assert.Equal(0.15f, body.GetColor("_MyColor").a, 3);

			EngineHost.RunFrames(8 * 30);
			Assert.False(Critter.StealthMode || Critter.GaseousMode || Critter.DisguiseMode || Critter.HulkMode);
			Assert.Equal(0f, Critter.BonusSpeed);
			Assert.Null(Object.FindObjectOfType<StealthFootprints>());
			Assert.True(Critter.CachedCritterRenderers.Where(r => r != Critter.WelkHat).All(r => r.enabled));
			Assert.Equal("Selrolin/UnlitColoredTexture", body.shader.name);

			// MightyMuck: its own model, theme and speed; a timed speed pickup leaves them alone.
			Critter.ActivateMightyMuck();
			Critter.ActivateLightning();
			EngineHost.Frame();
			Assert.Equal("mightymuck_loop", CritterEscape.ActiveTheme.clip.name);
			Assert.True(Critter.transform.Find("MightyMuck").GetComponentsInChildren<Renderer>(true).All(r => r.enabled));
			Assert.True(Critter.CachedCritterRenderers.All(r => !r.enabled));

			// The permanent forms have no end.
			Critter.ActivateInfiniGhost();
			Critter.ActivateInfiniGaseous();
			Critter.ActivateInfiniWelkUniform();
			EngineHost.RunFrames(10 * 30);
			Assert.True(Critter.StealthMode && Critter.GaseousMode && Critter.DisguiseMode && Critter.MightyMuckActive);
			Assert.Equal(17f, Critter.BonusSpeed);
		}

		/// <summary>The HUD lays sprites out from the top left; the mouse counts from the bottom left.</summary>
		static void MouseAt(Vector2 spritePoint) { EngineHost.SetMousePosition(new Vector3(spritePoint.x, Screen.height - spritePoint.y, 0f)); }

		[Fact]
		public void HudShowsChallengeIconsJoystickPauseFaderAndPointersAndAnswersHAndM()
		{
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
			Load(3); // a Risky level: escape without using any item
			Assert.NotNull(HUD.Instance);
			Assert.Single(HUD.EnemyPointers); // the level's one captor
			Assert.Equal(1f, HUD.Fader.Alpha);
			Assert.Equal(1f, HUD.Pause.Alpha);
			Assert.Equal(0f, HUD.Crystal.Alpha);
			EngineHost.RunFrames(30);
			Assert.Equal(0f, HUD.Fader.Alpha);

			// Using an item fails the challenge: the star turns red (once).
			Assert.False(CritterEscape.HasFailedChallenge);
			Touch(Place<Pickup_Ghost>("Pickup_Ghost"));
			EngineHost.RunFrames(16);
			Assert.True(CritterEscape.HasFailedChallenge);
			Assert.False(CritterEscape.HasCompletedChallenge);
			HUD.FoundCrystal();
			Assert.Equal(1f, HUD.Crystal.Alpha);

			// The floating joystick appears under the finger and its knob follows the drag.
			Vector2 press = new Vector2(400f, 300f);
			MouseAt(press);
			EngineHost.KeyDown(KeyCode.Mouse0);
			EngineHost.Frame();
			Assert.True(HUD.DFocused);
			Assert.Equal(press, CritterEscape.DFocus);
			Assert.Equal(press, HUD.Joystick.ScreenPosition.center);
			MouseAt(press + new Vector2(60f, 0f));
			EngineHost.RunFrames(2);
			Assert.Equal(press + new Vector2(60f, 0f), HUD.JoystickToggle.ScreenPosition.center);
			Assert.True(CritterEscape.DMagnitude > 0f);
			EngineHost.KeyUp(KeyCode.Mouse0);
			EngineHost.Frame();
			Assert.False(HUD.DFocused);
			Assert.Equal(new Rect(0, 0, 0, 0), HUD.Joystick.ScreenPosition);

			// H hides the HUD and shows it again; M switches the music.
			EngineHost.PressKey(KeyCode.H);
			EngineHost.Frame();
			Assert.Equal(0f, HUD.Pause.Alpha);
			EngineHost.PressKey(KeyCode.H);
			EngineHost.Frame();
			Assert.Equal(1f, HUD.Pause.Alpha);
			bool music = CritterEscape.Setting_MusicEnabled;
			EngineHost.PressKey(KeyCode.M);
			EngineHost.Frame();
			Assert.Equal(!music, CritterEscape.Setting_MusicEnabled);
			Assert.Equal(music ? 0f : 1f, CritterEscape.ActiveTheme.volume);

			// A tap on the pause button stops the game.
			MouseAt(HUD.Pause.ScreenPosition.center);
			EngineHost.PressKey(KeyCode.Mouse0);
			EngineHost.RunFrames(2);
			Assert.False(CritterEscape.GameplayActive);
			Assert.True(Time.timeScale < 0.001f);

			// Escape asks for the pause menu once a press.
			int asked = 0;
			System.Action<LogType, string> onLog = (type, message) => { if (message.Contains("[PauseMenu]")) asked++; };
			EngineHost.Logged += onLog;
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Frame();
			EngineHost.Logged -= onLog;
			Assert.Equal(1, asked);
		}

		[Fact]
		public void ChangingTheHatUndoesTheOldHatsEffects()
		{
			Player.ActiveCostume = 9; // the ninja: its own critter material
			Load(1);
			Assert.Equal("hat_ninja_mat", Critter.PrimaryCritterRenderer.sharedMaterial.name);
			Assert.Equal(0.8f, CritterEscape.EnemyViewMod);
			float speed = Critter.Speed;

			Critter.ActivateHat("Winged");
			Assert.Same(Critter.BaseCritterMaterial, Critter.PrimaryCritterRenderer.sharedMaterial);
			Assert.Equal(1f, CritterEscape.EnemyViewMod);
			Assert.Equal(speed + 4f, Critter.Speed);
			Assert.Equal(Critter.transform, Critter.Helmet.GetComponent<WingedHatParticleScript>().Owner);

			Critter.ActivateHat("Basic");
			Assert.Equal(speed, Critter.Speed);
			Assert.Equal(0, Player.ActiveCostume);
		}
	}
}
