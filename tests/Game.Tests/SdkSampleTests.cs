/*
 * Exercises SDK modules end to end: groups, ads, analytics, local notifications, IPv6 probing, a
 * TCP JSON scene, localized UI text and the sample GUI scene. The SDK's events are static, so each
 * test adds its handlers before the calls and removes them in finally. Waiting goes through
 * RunUntil and the fixture's Wait, which step engine frames until a condition or callback holds.
 * Tests that start their own server reset EngineHost and stop that server in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Norvelia;
using Norvelia.Core.Client;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Client.Modules.Analytics;
using Norvelia.Core.Shared.Models.Client;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SdkSampleTests : SdkFixture
	{
		[Fact]
		public void GroupsJoinAQueueGetGroupedMessageAndLeaveWithTheEvents()
		{
			var seen = new List<string>();
			// Each handler records a tagged line, so the order of events can be compared as a
			// plain list.
			Action<string> queued = g => seen.Add("queued " + g), joined = g => seen.Add("joined " + g), closed = g => seen.Add("closed " + g);
			Action<string, string, string> message = (g, from, text) => seen.Add("message " + g + " " + from + " " + text);
			Action updated = () => seen.Add("updated");
			Norvelia.Manager.OnClientUpdated += updated;
			Groups.OnGroupQueued += queued; Groups.OnGroupJoined += joined; Groups.OnGroupClosed += closed; Groups.OnGroupMessageReceived += message;
			try
			{
				InitSdk();
				string me = SignIn().Id;
				Norvelia.Manager.Connect();
				// A random type with capacity 1 to 1 keeps other tests' clients out of this queue,
				// and one member is enough to form the group.
				Groups.Join(new JoinGroupModel { Type = "solo-" + Guid.NewGuid().ToString("N"), Capacity_Minimum = 1, Capacity_Maximum = 1 });
				RunUntil(() => seen.Any(s => s.StartsWith("joined ")));
				// The group id is the tail of the last recorded line after the "joined " prefix.
				string group = seen.Last().Substring("joined ".Length);
				// The expected order is a client update, the queue event, then a second update
				// before the join.
				Assert.Equal(new[] { "updated", "queued " + group, "updated" }, seen.Take(3));
				Assert.Contains(me, Groups.Utils.GetGroup(group).Members);

				// includeSelf lets the sender receive its own message, which is what the wait
				// checks for.
				Groups.SendMessage(group, "hello", includeSelf: true);
				RunUntil(() => seen.Contains("message " + group + " " + me + " hello"));
				Groups.Leave(group);
				RunUntil(() => seen.Contains("closed " + group));
				Assert.Null(Groups.Utils.GetGroup(group));
			}
			finally
			{
				Norvelia.Manager.OnClientUpdated -= updated;
				Groups.OnGroupQueued -= queued; Groups.OnGroupJoined -= joined; Groups.OnGroupClosed -= closed; Groups.OnGroupMessageReceived -= message;
			}
		}

		[Fact]
		public void UnityAdsReportsUnsupported()
		{
			InitSdk();
			var states = new List<Ads.AdState>();
			// Both callbacks add to one list, so in total exactly one state must be reported, and
			// it must be Unsupported.
			Ads.ShowAd(Ads.AdTypes.Unity, s => states.Add(s), s => states.Add(s));
			Assert.Equal(new[] { Ads.AdState.Unsupported }, states);
			Assert.False(Ads.Utils.IsSupported(Ads.AdTypes.Unity));
		}

		[Fact]
		public void ShowAdReportsDisabledForADisabledModule()
		{
			InitSdk();
			var modules = Norvelia.Manager.GetModules(Norvelia.Core.Client.Modules.Modules.Ads);
			// A null placed first in the Ads module list makes ShowAd report Disabled; finally
			// removes it so the list is as before for other tests.
			modules.Insert(0, null);
			try
			{
				var states = new List<Ads.AdState>();
				Ads.ShowAd(Ads.AdTypes.Unity, s => states.Add(s), s => states.Add(s));
				Assert.Equal(new[] { Ads.AdState.Disabled }, states);
			}
			finally { modules.Remove(null); }
		}

		[Fact]
		public void AnalyticsReachTheUnityAndGoogleModules()
		{
			// The settings asset is changed in memory before InitSdk, sending Google hits to the
			// test server's /collect endpoint.
			var settings = (AnalyticsSettings)Resources.Load("Settings/Analytics", typeof(AnalyticsSettings));
			settings.GoogleCollectAddress = "http://127.0.0.1:" + Server.HttpPort + "/collect";
			InitSdk();
			// A random label and user keep these hits apart from other tests' hits on the shared
			// server.
			string label = "label-" + Guid.NewGuid().ToString("N"), user = "user-" + Guid.NewGuid().ToString("N");
			// Sent records the calls made to Unity Analytics and is locked while the assertions
			// read it.
			var sent = UnityEngine.Analytics.Analytics.Sent;

			Norvelia.Analytics.Utils.SetUserInfo(Norvelia.Analytics.AnalyticsTypes.Unity | Norvelia.Analytics.AnalyticsTypes.Google, user, Norvelia.Analytics.Gender.Female, 1990);
			Norvelia.Analytics.LogEvent(Norvelia.Analytics.AnalyticsTypes.Unity | Norvelia.Analytics.AnalyticsTypes.Google, "menu", "tap", label, 3);
			Norvelia.Analytics.LogTransaction(Norvelia.Analytics.AnalyticsTypes.Unity | Norvelia.Analytics.AnalyticsTypes.Google, "chapter-" + label, 1.5f, "USD");
			lock (sent)
			{
				Assert.Contains("SetUserId " + user, sent);
				Assert.Contains("SetUserGender Female", sent);
				Assert.Contains("CustomEvent " + label + " {category=menu, action=tap, value=3}", sent);
				Assert.Contains("Transaction chapter-" + label + " 1.5 USD", sent);
			}

			// Three hits must carry this uid: the event, the transaction and its item. They reach
			// the server later, hence the wait.
			RunUntil(() => Server.AnalyticsHits.Count(h => h.Parameters.GetValueOrDefault("uid") == user) == 3);
			var hits = Server.AnalyticsHits.Where(h => h.Parameters.GetValueOrDefault("uid") == user).Select(h => h.Parameters).ToList();
			Assert.Contains(hits, p => p["t"] == "event" && p["ec"] == "menu" && p["ea"] == "tap" && p["el"] == label && p["ev"] == "3");
			Assert.Contains(hits, p => p["t"] == "transaction" && p["tr"] == "1.5" && p["cu"] == "USD");
			Assert.Contains(hits, p => p["t"] == "item" && p["ic"] == "chapter-" + label);
		}

		[Fact]
		public void EventsPostAndScheduleNotificationsThatAreReceivedAndClicked()
		{
			InitSdk();
			var received = new List<Events.NotificationData>();
			var clicked = new List<Events.NotificationData>();
			// The receiver and click handler are set before posting so that the first notification
			// is caught.
			Events.SetReceiver(received.Add);
			Events.SetClickHandler(clicked.Add);
			var notifications = UTNotifications.Manager.Instance;

			Events.PostLocalNotification("Now", "posted", new Dictionary<string, string> { { "k", "v" } });
			RunUntil(() => received.Count == 1);
			Assert.Equal("v", received[0].Data["k"]);
			// Click must find the received id, and the click handler then gets the notification
			// with the same text.
			Assert.True(notifications.Click(received[0].Id));
			Assert.Equal("posted", clicked.Single().Text);

			// The notification is due two seconds ahead. After 5 frames it is pending and not yet
			// received, and RunUntil then waits for it to fire.
			Events.ScheduleLocalNotification("Later", "scheduled", DateTime.Now.AddSeconds(2));
			EngineHost.RunFrames(5);
			Assert.Equal(1, notifications.PendingCount);
			Assert.Single(received);
			RunUntil(() => received.Count == 2);
			Assert.Equal("Later", received[1].Title);
			Assert.Contains(notifications.ShownNotifications, n => n.title == "Later");
		}

		[Fact]
		public void IPv6DetectionProbesTheLoopbackAddressesOfTheSettings()
		{
			// IsComplete is reset so that a result left by an earlier probe isn't read as this
			// one's.
			IPv6Detection.IsComplete = false;
			IPv6Detection.GetCurrentIpVersion();
			// The probe's timeout runs on game time: leave the probes real time between frames.
			for (int i = 0; i < 300 && !IPv6Detection.IsComplete; i++)
			{
				EngineHost.Frame();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(IPv6Detection.IsComplete);
			// The expected result follows the OS: both versions when it supports IPv6, otherwise
			// IPv4 only.
			Assert.Equal(Socket.OSSupportsIPv6 ? IPv6SupportType.IPv4and6 : IPv6SupportType.IPv4, IPv6Detection.Result);
		}

		[Fact]
		public void JsonClientTestSendsJsonOverTcpAndLogsTheAnswers()
		{
			// The server's first port is 0, so it picks any free HTTP port, and its TCP port is
			// 11500, the one the JsonClient scene must log connecting to.
			var server = global::Server.StandInServer.Start(0, 11500);
			var logs = new ConcurrentQueue<string>();
			Action<LogType, string> onLog = (t, m) => logs.Enqueue(m);
			EngineHost.Logged += onLog;
			try
			{
				EngineHost.LoadScene("JsonClient");
				// Waits for the server's answer to the op the scene sends; its log line shows that
				// a full round trip happened.
				RunUntil(() => logs.Any(m => m.Contains("unknown op: 123213")));
				Assert.Contains(logs, m => m.StartsWith("Connected to localhost:11500"));
			}
			finally
			{
				EngineHost.Logged -= onLog;
				EngineHost.Reset();
				server.Stop();
			}
		}

		[Fact]
		public void LocalizedTextAndFontFollowTheLoadedLanguage()
		{
			// Default is set first and restored in finally, so each test starts from the same
			// language.
			Localization.CurrentLanguage = Languages.Default;
			try
			{
				var go = new GameObject("Label");
				Text text = go.AddComponent<Text>();
				var localized = go.AddComponent<LocalizedText>();
				// Until a language loads, the label shows CachedString; SetSource gives the string
				// id it follows.
				localized.CachedString = "cached";
				localized.SizeOverrides = new List<LocalizedText.FontSizeOverride> {
					new LocalizedText.FontSizeOverride { Language = Languages.ENGLISH, Size = 20 },
					new LocalizedText.FontSizeOverride { Language = Languages.SPANISH, Size = 16 } };
				localized.SetSource(220);
				Assert.Equal("cached", text.text);

				var fontGo = new GameObject("Font");
				Text fontText = fontGo.AddComponent<Text>();
				var font = fontGo.AddComponent<LocalizedFont>();
				// English has no entry here yet gets 10, the Undefined size, so Undefined serves
				// as the fallback.
				font.SizeOverrides = new List<LocalizedFont.FontSizeOverride> {
					new LocalizedFont.FontSizeOverride { Language = Languages.Undefined, Size = 10 },
					new LocalizedFont.FontSizeOverride { Language = Languages.SPANISH, Size = 12 } };

				InitSdk();
				SignIn();
				// SetLanguage needs a session, so sign-in comes first. Each load must rewrite the
				// text and both font sizes.
				Assert.True(Wait<bool>(h => Localization.SetLanguage(Languages.ENGLISH, h)));
				Assert.Equal("Issue", text.text);
				Assert.Equal(20, text.fontSize);
				Assert.Equal(10, fontText.fontSize);

				Assert.True(Wait<bool>(h => Localization.SetLanguage(Languages.SPANISH, h)));
				Assert.Equal("Problema", text.text);
				Assert.Equal(16, text.fontSize);
				Assert.Equal(12, fontText.fontSize);
			}
			finally { Localization.CurrentLanguage = Languages.Default; }
		}

		[Fact]
		public void SampleScreenInitsCreatesADeviceAccountSavesAndReloadsItThenShutsDown()
		{
			// Device - Create only succeeds on a fresh server.
			var server = OwnServer();
			try
			{
				EngineHost.LoadScene("SDK_Sample");
				RunUntil(() => EngineHost.GuiButtons.Contains("Device - Create"));
				EngineHost.ClickGuiButton("Device - Create");
				RunUntil(() => EngineHost.GuiButtons.Contains("Save Account"));

				// Clearing a number field or typing a letter into it reads as 0 and keeps the panel drawn.
				EngineHost.TypeGuiField(1, "");
				EngineHost.TypeGuiField(3, "4x");
				EngineHost.Frame();
				Assert.Contains("Logout", EngineHost.GuiButtons);
				EngineHost.Frame();
				// After the second frame, the three labels after "New Name" show the number
				// fields: the cleared one, the one typed "4x" and the untouched one, all 0.
				Assert.Equal(new[] { "0", "0", "0" }, EngineHost.GuiLabels.SkipWhile(l => l != "New Name").Skip(1).Take(3));

				EngineHost.TypeGuiField(0, "Tester");
				EngineHost.Frame();
				EngineHost.ClickGuiButton("Save Account");
				RunUntil(() => Log().Split("Account Save [Success]").Length == 3); // the new account's save, then this one
				EngineHost.ClickGuiButton("Reload Account");
				RunUntil(() => Log().Contains("Name [Tester]"));

				EngineHost.ClickGuiButton("Shutdown");
				// Shutdown brings the sample back to its Init button and clears Initialized.
				RunUntil(() => EngineHost.GuiButtons.Contains("Init"));
				Assert.False(Norvelia.Manager.Initialized);
			}
			finally
			{
				EngineHost.Reset();
				server.Stop();
			}
		}

		/// <summary>The sample's on-screen log (one box of all its lines).</summary>
		static string Log() { return string.Join("\n", EngineHost.GuiLabels); }
	}
}
