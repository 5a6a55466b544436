/*
 * Drives the About screen and its support form with simulated taps and typing, then checks the
 * shown texts, the URLs opened, the active scene and the reports that reached the test server.
 * Shown reads the Text component of an object found by name, and OpenSupport loads UI_About, taps
 * the support button and lets ten frames pass before the form is used. The tests that send a
 * report first go through StartFromLoading, and the signed-out case also logs out through Accounts
 * before it opens the form. Reports are matched in Server.Reports either by a unique message or by
 * their count.
 */
using System;
using System.Linq;
using Norvelia;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using RT = Norvelia.Manager.ResponseTypes;

namespace Game.Tests
{
	public class AboutTests : SdkFixture
	{
		static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

		/// <summary>Opens the support form on UI_About and waits until it takes taps.</summary>
		static void OpenSupport()
		{
			EngineHost.LoadScene("UI_About");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_SupportRequest"));
			EngineHost.RunFrames(10);
		}

		[Fact]
		public void AboutOpensItsLinksAndTheSupportFormAndGoesBackOnlyWithTheFormClosed()
		{
			EngineHost.LoadScene("UI_About");
			EngineHost.Frame();
			Assert.True(EngineHost.Tap("Button_Twitter"));
			Assert.True(EngineHost.Tap("Button_PrivacyPolicy"));
			Assert.Equal(new[] { "http://www.game-site.example/twitter.php", "http://www.studio.example/privacypolicy.html" }, EngineHost.OpenedUrls);

			Assert.True(EngineHost.Tap("Button_SupportRequest"));
			EngineHost.RunFrames(10);
			Assert.NotNull(GameObject.Find("Modal_Support(Clone)"));
			// With the form still open, Back leaves the scene on UI_About; only after Close
			// removes the form does Back reach UI_Main.
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_About", EngineHost.ActiveSceneName);

			Assert.True(EngineHost.Tap("Button_Close"));
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("Modal_Support(Clone)"));
			Assert.True(EngineHost.Tap("Button_Back"));
			EngineHost.Frame();
			Assert.Equal("UI_Main", EngineHost.ActiveSceneName);
		}

		[Fact]
		public void SupportSendsThePickedTypeEmailAndMessageAndShowsItWasSent()
		{
			StartFromLoading();
			OpenSupport();
			Assert.Equal("Other", Shown("SelectedType"));

			Assert.True(EngineHost.Tap("Button_ReportType"));
			Assert.True(EngineHost.Tap("Bug"));
			Assert.Equal("Bug", Shown("SelectedType"));
			// A fresh GUID makes the text unique, so the Single lookup below finds exactly this
			// report.
			string message = "Stuck on level 3 " + Guid.NewGuid().ToString("N");
			Assert.True(EngineHost.TypeInto("RequestEmail", "player@mail.example"));
			Assert.True(EngineHost.TypeInto("RequestContent", message));
			Assert.True(EngineHost.Tap("Button_Submit"));

			// The Find check comes first so that Shown never reads an object that isn't there yet.
			RunUntil(() => GameObject.Find("SubmittedText") != null && Shown("SubmittedText") == "Thank you");
			Assert.Equal("Report sent", Shown("SubmittedSubtext"));
			var kept = Server.Reports.Single(r => r.Report.UserContent == message).Report;
			Assert.Equal((int)ReportType.bug, kept.Type);
			Assert.Equal("player@mail.example", kept.UserEmail);
		}

		[Fact]
		public void SupportRefusesATooShortMessageAndShowsNotSentWithoutASession()
		{
			StartFromLoading();
			Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
			OpenSupport();
			// The count is taken before submitting so the refused report can be shown to add
			// nothing.
			int kept = Server.Reports.Count;

			Assert.True(EngineHost.TypeInto("RequestContent", "x"));
			Assert.True(EngineHost.Tap("Button_Submit"));
			EngineHost.RunFrames(30);
			Assert.NotNull(GameObject.Find("RequestForm"));
			Assert.Null(GameObject.Find("SubmittedText"));

			// Signed out, the SDK refuses the report.
			Assert.True(EngineHost.TypeInto("RequestContent", "ok"));
			Assert.True(EngineHost.Tap("Button_Submit"));
			RunUntil(() => GameObject.Find("SubmittedText") != null && Shown("SubmittedText") == "Sorry");
			Assert.Equal("Report not sent", Shown("SubmittedSubtext"));
			Assert.Equal(kept, Server.Reports.Count);
		}
	}
}
