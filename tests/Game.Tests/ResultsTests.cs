/*
 * Instantiates the post-level result rigs from Resources and checks which clip their Animation
 * plays as the intro, a swipe and the exit steps run. CritterEscape's ChallengeCompleted and
 * FoundCrystal are set before PlayIntro. When both are true, the Excellent rig plays a
 * Score_Awesome clip. When both are false, the Good rig plays a Score_Bad clip.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ResultsTests : Fixture
	{
		/// <summary>
		/// Loads the prefab Intros/PostLevel_ plus the rating. It returns the Animation found on
		/// the prefab or its children, and hands back the PostLevel_BaseScript on the root through
		/// intro.
		/// </summary>
		static Animation Rig(string rating, out PostLevel_BaseScript intro)
		{
			GameObject rig = (GameObject)Object.Instantiate(Resources.Load("Intros/PostLevel_" + rating));
			intro = rig.GetComponent<PostLevel_BaseScript>();
			return rig.GetComponentInChildren<Animation>();
		}

		/// <summary>
		/// True when the animation plays prefix plus 1, 2 or 3, so any one of the three numbered
		/// clips passes.
		/// </summary>
		static bool PlayingOneOf(Animation animation, string prefix)
		{
			return Enumerable.Range(1, 3).Any(i => animation.IsPlaying(prefix + i));
		}

		[Fact]
		public void ResultsCritterPlaysItsIntroByStarsSpinsOnASwipeAndAnimatesTheExitInItsCostume()
		{
			Player.ActiveCostume = 5;
			CritterEscape.ChallengeCompleted = CritterEscape.FoundCrystal = true;
			PostLevel_BaseScript intro;
			Animation critter = Rig("Excellent", out intro);
			// The helmet is taken before PlayIntro because one frame later that object is
			// destroyed. Unity's == then reports it as null, while Helmet refers to a new object
			// named Helmet.
			GameObject helmet = ((TallyIntro)intro).Helmet;
			intro.PlayIntro();
			Assert.True(PlayingOneOf(critter, "Score_Awesome_"));
			EngineHost.Frame();
			Assert.True(helmet == null);
			Assert.Equal("Helmet", ((TallyIntro)intro).Helmet.name);
			EngineHost.RunFrames(70);
			Assert.True(critter.IsPlaying("idle_awesome_1"));

			// A swipe to the right spins the critter, then it goes back to its idle.
			for (int x = 100; x <= 400; x += 60)
			{
				// Steps x from 100 to 400 in 60s at a fixed height, one frame each, feeding both
				// touch and mouse so either input path sees a rightward swipe.
				EngineHost.SetTouch(0, new Vector2(x, 300), TouchPhase.Moved);
				EngineHost.SetMousePosition(new Vector3(x, 300, 0));
				EngineHost.Frame();
			}
			EngineHost.ClearTouches();
			Assert.True(critter.IsPlaying("spin_right"));
			EngineHost.RunFrames(100);
			Assert.True(critter.IsPlaying("idle_awesome_1"));

			intro.PlayNext();
			Assert.True(critter.IsPlaying("continue"));

			// One star: the bad score and its idle.
			CritterEscape.ChallengeCompleted = CritterEscape.FoundCrystal = false;
			critter = Rig("Good", out intro);
			intro.PlayIntro();
			Assert.True(PlayingOneOf(critter, "Score_Bad_"));
			EngineHost.RunFrames(95);
			Assert.True(critter.IsPlaying("idle_bad_1"));
			intro.PlayMain();
			Assert.True(critter.IsPlaying("wave"));
		}
	}
}
