using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A test that plays a level.</summary>
	public abstract class LevelFixture : SdkFixture
	{
		/// <summary>The game's per-run flags, back to a first start for the tests that follow.</summary>
		public override void Dispose()
		{
			CritterEscape.HasShownControlSelection = false;
			CritterEscape.LevelFailCount = 0;
			CritterEscape.HasDisplayedPromoAd = false;
			base.Dispose();
		}

		/// <summary>Opens level id as the game does and runs its first frames (the critter spawns on the first).</summary>
		protected static void Load(int id)
		{
			CritterEscape.LoadLevel(id);
			EngineHost.RunFrames(2);
		}
	}

	public class LevelTests : LevelFixture
	{
		[Fact]
		public void LoadLevelSpawnsTheCritterAtTheStartAndShowsTheHudOrFirstThePrologueControlChoice()
		{
			Load(1);
			Assert.Equal("Level_1", EngineHost.ActiveSceneName);
			Assert.NotNull(CritterEscape.Player);
			Assert.Equal(new Vector3(0f, 1f, 0f), CritterEscape.Player.transform.position);
			Assert.True(CritterEscape.GameplayActive);
			Assert.NotNull(Object.FindObjectOfType<HUD>());

			// The prologue asks for the controls first; the critter spawns once they are chosen, without the HUD.
			CritterEscape.HasShownControlSelection = false;
			Load(0);
			Assert.Equal("Level_0", EngineHost.ActiveSceneName);
			Assert.True(Object.FindObjectOfType<CEPlayer>() == null);
			Assert.True(Object.FindObjectOfType<HUD>() == null);
			RunUntil(() => { EngineHost.Tap("Button_DPad"); return Object.FindObjectOfType<CEPlayer>() != null; }, 200);
			Assert.Equal(CritterEscape.ControlSchemes.Joystick, CritterEscape.ControlScheme);
			Assert.True(CritterEscape.GameplayActive);
			Assert.True(Object.FindObjectOfType<HUD>() == null);

			// Chosen once: the next prologue start spawns the critter at once.
			Load(0);
			Assert.NotNull(Object.FindObjectOfType<CEPlayer>());
			Assert.True(Object.FindObjectOfType<Modal_Prologue_ControlSelect>() == null);
		}

		static Vector3 CritterAt { get { return CritterEscape.Player.transform.position; } }

		/// <summary>Holds the mouse (the finger) down at a screen point (origin bottom-left) for n frames.</summary>
		static void Hold(float x, float y, int frames)
		{
			EngineHost.SetMousePosition(new Vector3(x, y, 0f));
			EngineHost.KeyDown(KeyCode.Mouse0);
			EngineHost.RunFrames(frames);
		}

		static void Release(int frames)
		{
			EngineHost.KeyUp(KeyCode.Mouse0);
			EngineHost.RunFrames(frames);
		}

		[Fact]
		public void EachControlSchemeMovesTheCritter()
		{
			// Keys: W runs ahead (+z), D to the right (+x); released, the critter stops.
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
			Load(1);
			EngineHost.KeyDown(KeyCode.W);
			EngineHost.RunFrames(15);
			EngineHost.KeyUp(KeyCode.W);
			EngineHost.RunFrames(2);
			Vector3 afterW = CritterAt;
			Assert.True(afterW.z > 3f && Mathf.Abs(afterW.x) < 0.01f, "W: " + afterW);
			EngineHost.RunFrames(10);
			Assert.Equal(afterW, CritterAt);
			EngineHost.KeyDown(KeyCode.D);
			EngineHost.RunFrames(10);
			EngineHost.KeyUp(KeyCode.D);
			EngineHost.RunFrames(2);
			Assert.True(CritterAt.x > 2f, "D: " + CritterAt);

			// Floating joystick: the stick centres where the finger lands; held past the swipe time and dragged a
			// little to the right, the critter walks right at the share of full speed the drag gives (0.3 here).
			Load(1);
			Hold(640f, 360f, 20);
			Vector3 before = CritterAt;
			Hold(680f, 360f, 15);
			float step = CritterAt.x - before.x;
			Assert.True(step > 1f && step < 2f && Mathf.Abs(CritterAt.z - before.z) < 0.01f, "joystick: " + (CritterAt - before));
			Release(2);
			before = CritterAt;
			EngineHost.RunFrames(5);
			Assert.Equal(before, CritterAt);

			// Fixed joystick: dragged down past the ring, full deflection: full speed toward the camera (-z).
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.JoystickFixed;
			Load(1);
			Hold(640f, 360f, 20);
			before = CritterAt;
			Hold(640f, 200f, 15);
			step = before.z - CritterAt.z;
			Assert.True(step > 4.5f, "fixed joystick: " + (CritterAt - before));
			Release(2);

			// D-pad: the pad stays where it is (DFocus); a press above its centre runs ahead at once.
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.DPadLeft;
			Load(1);
			CritterEscape.DFocus = new Vector2(150f, 570f);
			Hold(150f, 230f, 1);
			before = CritterAt;
			Hold(150f, 230f, 9);
			Assert.True(CritterAt.z - before.z > 2f && Mathf.Abs(CritterAt.x - before.x) < 0.01f, "d-pad: " + (CritterAt - before));
			Release(2);

			// Swipe: a quick flick up and off the screen keeps the critter running ahead after the release,
			// snapped to the main axis; the next touch stops it.
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
			Load(1);
			Hold(640f, 300f, 1);
			Hold(650f, 400f, 1);
			Release(1);
			before = CritterAt;
			EngineHost.RunFrames(15);
			Assert.True(CritterAt.z - before.z > 4.5f && Mathf.Abs(CritterAt.x - before.x) < 0.01f, "swipe: " + (CritterAt - before));
			Hold(650f, 400f, 1);
			Release(2);
			before = CritterAt;
			EngineHost.RunFrames(5);
			Assert.Equal(before, CritterAt);

			// Path drawing: a line drawn from the critter to a point on the ground; the critter walks it to its end.
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.PathDrawing;
			Load(1);
			Vector3 goal = new Vector3(6f, 1f, 8f);
			Vector3 from = Camera.main.WorldToScreenPoint(CritterAt);
			Vector3 mid = Camera.main.WorldToScreenPoint(new Vector3(0f, 1f, 8f));
			Vector3 to = Camera.main.WorldToScreenPoint(goal);
			Hold(from.x, from.y, 1);
			Hold(mid.x, mid.y, 1);
			Hold(to.x, to.y, 1);
			Release(60);
			Assert.True((CritterAt - goal).magnitude < 1f, "path: " + CritterAt);
			Assert.Empty(CritterEscape.ActiveLineDrawer.Path);
		}

		/// <summary>Runs the critter ahead (W) onto the finish pad.</summary>
		static void RunOntoFinishPad()
		{
			EngineHost.KeyDown(KeyCode.W);
			EngineHost.RunFrames(60);
			EngineHost.KeyUp(KeyCode.W);
		}

		static LevelData SavedLevel(int id)
		{
			LevelDataContainer saved = Wait<LevelDataContainer>(h => Norvelia.Data.Utils.LoadLocal<LevelDataContainer>("levels", (c, d) => h(d)));
			return saved.Levels.SingleOrDefault(l => l.Id == id);
		}

		[Fact]
		public void FinishPadCompletesTheLevelSavesItsProgressAndOpensTheResults()
		{
			List<string> logs = new List<string>();
			System.Action<LogType, string> onLog = (type, message) => { lock (logs) logs.Add(message); };
			EngineHost.Logged += onLog;
			try
			{
				InitSdk(); // started by the loading scene: the progress is saved through it
				// Level 5 is "Greedy": with no pickups left to take, the HUD marks its challenge completed.
				CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
				Load(5);
				RunOntoFinishPad();
				Assert.True(CritterEscape.GameplayEnded);
				Assert.False(CritterEscape.GameplayActive);
				Assert.NotNull(CritterEscape.Player.GetComponent<MoveObjectForward>());
				LevelData saved = SavedLevel(5);
				Assert.True(saved.Completed && saved.ChallengeCompleted && !saved.CrystalFound, "progress " + saved.Progress);
				Assert.Equal("Level_5", EngineHost.ActiveSceneName);
				EngineHost.RunFrames(31);
				Assert.Equal("InterLevel", EngineHost.ActiveSceneName);
				lock (logs) Assert.Contains(logs, m => m.Contains("[PostLevelMenu]"));

				// A bonus-chapter level ends on the bonus results; the crystal taken is saved with it.
				Load(133);
				Pickup_TacoG hidden = Object.FindObjectOfType<Pickup_TacoG>();
				hidden.transform.position = CritterEscape.Player.transform.position;
				EngineHost.RunFrames(2);
				Assert.True(CritterEscape.FoundCrystal && hidden == null);
				Assert.Equal(1f, HUD.Crystal.Alpha);
				RunOntoFinishPad();
				Assert.True(SavedLevel(133).CrystalFound);
				EngineHost.RunFrames(31);
				Assert.Equal("InterLevel", EngineHost.ActiveSceneName);
				Assert.True(PostBonusMenu.Instance != null);
			}
			finally { EngineHost.Logged -= onLog; }
		}

		[Fact]
		public void ARiskyLevelFinishedWithoutAPickupSavesItsChallengeStarAndOneWithAPickupDoesNot()
		{
			InitSdk();
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
			Load(3);
			RunOntoFinishPad();
			Assert.True(SavedLevel(3).ChallengeCompleted);
			EngineHost.RunFrames(31);

			Load(11);
			GameObject ghost = new GameObject("Pickup_Ghost");
			ghost.transform.position = CritterEscape.Player.transform.position;
			ghost.AddComponent<SphereCollider>().isTrigger = true;
			ghost.AddComponent<Pickup_Ghost>();
			EngineHost.RunFrames(20);
			Assert.True(CritterEscape.HasFailedChallenge);
			RunOntoFinishPad();
			LevelData saved = SavedLevel(11);
			Assert.True(saved.Completed && !saved.ChallengeCompleted, "progress " + saved.Progress);
		}

		static Animation CritterClips { get { return CritterEscape.Player.transform.Find("Critter").GetComponent<Animation>(); } }

		[Fact]
		public void EachDeathPlaysAndFailsTheLevel()
		{
			var deaths = new (System.Action<CEPlayer> kill, string clip)[]
			{
				(p => p.SetCaught(), "death"),
				(p => p.SetBurned(), "burned"),
				(p => p.SetMelted(), "sink"),
				(p => p.SetSliced(), "zapped"),
				(p => p.SetSplattered(), null),
			};
			List<string> logs = new List<string>();
			System.Action<LogType, string> onLog = (type, message) => { lock (logs) logs.Add(message); };
			EngineHost.Logged += onLog;
			CritterEscape.ControlScheme = CritterEscape.ControlSchemes.Joystick;
			foreach (var death in deaths)
			{
				Load(1);
				CEPlayer critter = CritterEscape.Player;
				EngineHost.KeyDown(KeyCode.W);
				EngineHost.RunFrames(3);
				death.kill(critter);
				EngineHost.RunFrames(1);
				Vector3 at = critter.transform.position;
				Assert.True(critter.HasDied);
				Assert.False(CritterEscape.GameplayActive);
				if (death.clip != null) Assert.True(CritterClips.IsPlaying(death.clip), death.clip);
				else
				{
					// Splattered: no clip; the critter's renderers hide and the splat lies where it was.
					Assert.All(critter.CachedCritterRenderers, r => Assert.False(r.enabled));
					Assert.NotNull(critter.transform.Find("Critter_Splat(Clone)"));
				}
				// A second death while the first plays is ignored.
				critter.SetCaught();
				EngineHost.RunFrames(20);
				Assert.Equal(at, critter.transform.position); // held keys no longer move it
				Assert.Equal("Level_1", EngineHost.ActiveSceneName);
				Assert.False(CritterEscape.GameplayEnded);
				EngineHost.KeyUp(KeyCode.W);
				EngineHost.RunFrames(30);
				// The level failed and started again: a new critter at the start point, play on.
				Assert.True(critter == null, "the dead critter went with the level");
				Assert.False(CritterEscape.Player.HasDied);
				Assert.True(CritterEscape.GameplayActive);
				Assert.Equal(new Vector3(0f, 1f, 0f), CritterEscape.Player.transform.position);
				Assert.Equal(1, CritterEscape.TotalEnemies); // the level's one captor, counted afresh
			}
			EngineHost.Logged -= onLog;
			// Each failure is logged as played and failed, never as completed.
			lock (logs)
			{
				Assert.Equal(deaths.Length, logs.Count(m => m == "[Apmetrix] event (2): Failed, 1-0"));
				Assert.DoesNotContain(logs, m => m.Contains("Completed"));
			}
		}
	}
}
