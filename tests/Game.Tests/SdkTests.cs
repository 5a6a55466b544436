/*
 * Covers the SDK's manager, accounts, data containers, localization, reports, transactions, player
 * saves and encryption. SdkFixture turns the SDK's callback calls into blocking ones by stepping
 * engine frames until the handler fires. It signs in with a fresh custom id, so each test gets its
 * own user. Tests that change shared server flags or settings restore them in finally. Tests that
 * need a clean account space start their own server with OwnServer and stop it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Norvelia;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using UnityEngine;
using Xunit;
using Auth = Norvelia.Accounts.AuthenticationResponseModel;
using RT = Norvelia.Manager.ResponseTypes;

namespace Game.Tests
{
	/// <summary>Waits on the SDK's callbacks, signs in, and can point the SDK at a server of the test's own.</summary>
	public abstract class SdkFixture : Fixture
	{
		/// <summary>
		/// The tests set ServerAddress and SocketPort through this asset, which is how OwnServer
		/// and the offline test redirect the SDK.
		/// </summary>
		protected static CoreSettings Core { get { return (CoreSettings)Resources.Load("Settings/Core", typeof(CoreSettings)); } }

		/// <summary>Makes the call and runs frames until its handler has answered.</summary>
		protected static T Wait<T>(Action<Action<T>> call)
		{
			// result stays default(T) until the handler runs. A handler called synchronously
			// inside call sets done before RunUntil, which then returns at once.
			T result = default(T);
			bool done = false;
			call(r => { result = r; done = true; });
			RunUntil(() => done);
			return result;
		}

		/// <summary>
		/// Init's callback takes no value, so it is wrapped to fit Wait&lt;bool&gt;, and the bool
		/// is discarded.
		/// </summary>
		protected static void InitSdk() { Wait<bool>(done => Norvelia.Manager.Init(() => done(true))); }

		protected static Auth CreateCustom(string id) { return Wait<Auth>(h => Accounts.Create(id, h)); }

		protected static SessionModel SignIn()
		{
			// A GUID-based custom id makes every sign-in a new account, even on the shared server.
			Auth created = CreateCustom("custom-" + Guid.NewGuid().ToString("N"));
			// Fails here rather than later on a null session.
			Assert.Equal(RT.SUCCESS, created.Status);
			return created.Session;
		}

		/// <summary>A fresh server (device and Facebook ids are per machine, so only a fresh server lets them create).</summary>
		protected static global::Server.StandInServer OwnServer()
		{
			var server = global::Server.StandInServer.Start(0, 0);
			// Points the SDK at the new server: HTTP on the port it picked, and its TCP port for
			// the socket.
			Core.ServerAddress = "http://127.0.0.1:" + server.HttpPort + "/";
			Core.SocketPort = server.TcpPort;
			return server;
		}
	}

	public class SdkTests : SdkFixture
	{
		[Fact]
		public void ManagerInitsWithReadyAndNeedsUpdateConnectsAndShutsDown()
		{
			int statusEvents = 0, connected = 0;
			Action onStatus = () => statusEvents++, onConnected = () => connected++;
			Norvelia.Manager.OnStatusUpdated += onStatus;
			Norvelia.Manager.OnClientConnected += onConnected;
			// A minimum version of 2.0 makes Init call the needs-update callback as well as ready;
			// finally resets it to 0.
			Server.MinimumVersion = "2.0";
			try
			{
				bool ready = false, needsUpdate = false;
				Norvelia.Manager.Init(() => ready = true, () => needsUpdate = true);
				RunUntil(() => ready);
				Assert.True(needsUpdate);
				Assert.True(Norvelia.Manager.Initialized && Norvelia.Manager.Online);
				Assert.True(statusEvents > 0);
				Assert.Equal(4, Norvelia.Manager.GetModules(Modules.Accounts).Count);

				SessionModel session = SignIn();
				Assert.Equal(session.Id, Norvelia.Manager.GetSession().Id);
				Assert.Equal(RT.SUCCESS, Norvelia.Manager.Validate(Norvelia.Manager.ValidationOptions.Required, Norvelia.Manager.ValidationOptions.Required));

				Norvelia.Manager.Connect();
				Assert.True(Norvelia.Manager.Connected);
				Assert.Equal(1, connected);
				// With the socket connected, asking for an Unwanted connection fails with
				// FAILED_SOCKET_ACTIVE.
				Assert.Equal(RT.FAILED_SOCKET_ACTIVE, Norvelia.Manager.Validate(connectionStatus: Norvelia.Manager.ValidationOptions.Unwanted));
				Norvelia.Manager.Disconnect();
				Assert.False(Norvelia.Manager.Connected);

				// Shutdown also ends the session, so GetSession is null afterwards.
				Assert.True(Wait<bool>(done => Norvelia.Manager.Shutdown(() => done(true))));
				Assert.False(Norvelia.Manager.Initialized);
				Assert.Null(Norvelia.Manager.GetSession());
			}
			finally
			{
				Server.MinimumVersion = "0";
				Norvelia.Manager.OnStatusUpdated -= onStatus;
				Norvelia.Manager.OnClientConnected -= onConnected;
			}
		}

		[Fact]
		public void CallsAreRefusedBeforeInitAndOfflineButTheSdkStillStartsWithoutAServer()
		{
			// Before InitSdk every call is refused: Validate and account creation report
			// FAILED_REQUIRES_INITIALIZATION, and a local save answers false.
			Assert.Equal(RT.FAILED_REQUIRES_INITIALIZATION, Norvelia.Manager.Validate());
			Assert.Equal(RT.FAILED_REQUIRES_INITIALIZATION, Wait<Auth>(h => Accounts.Create(AuthenticationMethods.Device, h)).Status);
			Assert.False(Wait<bool>(h => Data.Save(Data.DataTypes.Local, "c", new ExampleAccountData(), (c, ok) => h(ok))));

			// Starting a listener on port 0 gets a free loopback port. Stopping it leaves the SDK
			// pointed at a port that refuses connections.
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			Core.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
			closed.Stop();
			// Init still completes offline: Initialized is true but Online is false, and calls
			// that need the server fail.
			InitSdk();
			Assert.True(Norvelia.Manager.Initialized);
			Assert.False(Norvelia.Manager.Online);
			Assert.Equal(RT.FAILED_REQUIRES_ONLINE, CreateCustom("offline").Status);
			Assert.False(Wait<bool>(h => Reports.Submit(ReportType.bug, "offline", "", h)));
		}

		[Fact]
		public void AccountsCreateLogInBindUnbindAndLogOutWithEveryMethod()
		{
			var server = OwnServer();
			try
			{
				InitSdk();
				string email = "player@example.com", custom = "custom-" + Guid.NewGuid().ToString("N");
				Auth created = Wait<Auth>(h => Accounts.Create(email, "secret1", h));
				Assert.Equal(RT.SUCCESS, created.Status);
				string userId = created.Session.Id;

				Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Bind(AuthenticationMethods.Device, h)).Status);
				Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Bind(AuthenticationMethods.Facebook, h)).Status);
				Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Bind(custom, h)).Status);
				// With the email account plus device, Facebook and custom bindings, the bindings
				// are 1 to 4; unbinding Facebook must remove 4.
				Assert.Equal(new[] { 1, 2, 3, 4 }, Norvelia.Manager.GetSession().Bindings.OrderBy(b => b));
				Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Unbind(AuthenticationMethods.Facebook, h)).Status);
				Assert.DoesNotContain(4, Norvelia.Manager.GetSession().Bindings);
				Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
				Assert.Null(Norvelia.Manager.GetSession());

				// Logs in with the given call, checks the status and logs out. It returns the
				// session's user id, so each method can be compared with the first account's.
				Func<Action<Action<Auth>>, string> logInOut = login =>
				{
					Auth r = Wait(login);
					Assert.Equal(RT.SUCCESS, r.Status);
					Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
					return r.Session.Id;
				};
				Assert.Equal(userId, logInOut(h => Accounts.Login(AuthenticationMethods.Device, h)));
				Assert.Equal(userId, logInOut(h => Accounts.Login(custom, h)));
				Assert.Equal(userId, logInOut(h => Accounts.Login(email, "secret1", h)));

				// Facebook was unbound, so it makes an account of its own.
				Auth facebook = Wait<Auth>(h => Accounts.Create(AuthenticationMethods.Facebook, h));
				Assert.Equal(RT.SUCCESS, facebook.Status);
				Assert.NotEqual(userId, facebook.Session.Id);
				Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
				Assert.Equal(facebook.Session.Id, logInOut(h => Accounts.Login(AuthenticationMethods.Facebook, h)));
				// The device is still bound to the first account, so creating an account with it
				// fails with FAILED_USER_EXISTS.
				Assert.Equal(RT.FAILED_USER_EXISTS, Wait<Auth>(h => Accounts.Create(AuthenticationMethods.Device, h)).Status);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void AccountErrorsMapBadPasswordTakenEmailExistingBindingAndMissingSession()
		{
			InitSdk();
			// With no session, logout and bind both answer FAILED_NO_SESSION_EXISTS.
			Assert.Equal(RT.FAILED_NO_SESSION_EXISTS, Wait<RT>(h => Accounts.Logout(h)));
			Assert.Equal(RT.FAILED_NO_SESSION_EXISTS, Wait<Auth>(h => Accounts.Bind(AuthenticationMethods.Device, h)).Status);

			string custom = "custom-" + Guid.NewGuid().ToString("N"), email = Guid.NewGuid().ToString("N") + "@example.com";
			Assert.Equal(RT.SUCCESS, CreateCustom(custom).Status);
			// A second create while signed in fails with FAILED_SESSION_EXISTS, whatever the id.
			Assert.Equal(RT.FAILED_SESSION_EXISTS, CreateCustom("another").Status);
			// Custom is this account's only binding, so it can't be removed.
			Assert.Equal(RT.FAILED_CANNOT_REMOVE_LAST_BINDING, Wait<Auth>(h => Accounts.Unbind(AuthenticationMethods.Custom, h)).Status);
			Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));

			Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Create(email, "right", h)).Status);
			Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
			Assert.Equal(RT.FAILED_INVALID_PASSWORD, Wait<Auth>(h => Accounts.Login(email, "wrong", h)).Status);
			// Creating with an email that is already taken reports FAILED_INVALID_EMAIL.
			Assert.Equal(RT.FAILED_INVALID_EMAIL, Wait<Auth>(h => Accounts.Create(email, "other", h)).Status);
			Assert.Equal(RT.SUCCESS, Wait<Auth>(h => Accounts.Login(email, "right", h)).Status);
			// The custom id already belongs to the first account, so binding it here is refused.
			Assert.Equal(RT.FAILED_BINDING_EXISTS, Wait<Auth>(h => Accounts.Bind(custom, h)).Status);
		}

		[Fact]
		public void LocalContainersSaveLoadAndDeleteAsAnEncryptedFileThatAFreshStartReads()
		{
			InitSdk();
			var saved = new ExampleAccountData { Name = "Plain Name", Level = 7 };
			Assert.True(Wait<bool>(h => Data.Save(Data.DataTypes.Local, "progress", saved, (c, ok) => h(ok))));
			// The save must leave exactly one .kiz file in DataPath, and its text must not show
			// the plain name.
			string file = Directory.GetFiles(DataPath, "*.kiz").Single();
			Assert.DoesNotContain("Plain Name", File.ReadAllText(file));

			// Shutting down and initializing again makes the load below read the file back.
			Assert.True(Wait<bool>(done => Norvelia.Manager.Shutdown(() => done(true))));
			InitSdk();
			ExampleAccountData loaded = Wait<ExampleAccountData>(h => Data.Load<ExampleAccountData>(Data.DataTypes.Local, "progress", (c, d) => h(d)));
			Assert.Equal("Plain Name", loaded.Name);
			Assert.Equal(7, loaded.Level);

			Assert.True(Wait<bool>(h => Data.Delete(Data.DataTypes.Local, "progress", (c, ok) => h(ok))));
			Assert.False(File.Exists(file));
			Assert.Null(Wait<ExampleAccountData>(h => Data.Load<ExampleAccountData>(Data.DataTypes.Local, "progress", (c, d) => h(d))));
		}

		[Fact]
		public void ACorruptedOrTruncatedLocalContainerLoadsAsNull()
		{
			InitSdk();
			Assert.True(Wait<bool>(h => Data.Save(Data.DataTypes.Local, "progress", new ExampleAccountData { Name = "Plain Name" }, (c, ok) => h(ok))));
			string file = Directory.GetFiles(DataPath, "*.kiz").Single();
			// Keeps only the first 20 bytes of the file; loading it must then give null.
			File.WriteAllBytes(file, File.ReadAllBytes(file).Take(20).ToArray());
			Assert.Null(Wait<ExampleAccountData>(h => Data.Load<ExampleAccountData>(Data.DataTypes.Local, "progress", (c, d) => h(d))));
		}

		[Fact]
		public void UpdateMetadataCachesTheMetadataLocallyApartFromTheUsersOwnContainer()
		{
			InitSdk();
			SignIn();
			// LocalUserId is set for this test only and emptied in finally.
			Data.Utils.LocalUserId = "device-1";
			try
			{
				Assert.True(Wait<bool>(h => Data.Utils.SaveLocal("metadata", new ExampleAccountData { Name = "mine" }, (c, ok) => h(ok))));
				// UpdateMetadata answers Version 1, while LoadLocal still gives the user's own
				// "mine" copy, so the two are kept apart.
				Assert.Equal(1, Wait<ExampleAccountData>(h => Data.Utils.UpdateMetadata<ExampleAccountData>("metadata", (c, d) => h(d))).Version);
				Assert.Equal("mine", Wait<ExampleAccountData>(h => Data.Utils.LoadLocal<ExampleAccountData>("metadata", (c, d) => h(d))).Name);
				Assert.Equal(1, Wait<ExampleAccountData>(h => Data.Utils.LoadMetadata<ExampleAccountData>(Data.DataTypes.Local, "metadata", (c, d) => h(d))).Version);
			}
			finally { Data.Utils.LocalUserId = string.Empty; }
		}

		[Fact]
		public void CloudContainersSaveLoadAndDeleteForTheSessionUserAndUpdateKeepsTheNewerCopy()
		{
			InitSdk();
			// Cloud saves need a session, so this one fails before SignIn.
			Assert.False(Wait<bool>(h => Data.Save(Data.DataTypes.Cloud, "account", new ExampleAccountData(), (c, ok) => h(ok))));
			SignIn();
			Func<Data.DataTypes, ExampleAccountData> load = type => Wait<ExampleAccountData>(h => Data.Load<ExampleAccountData>(type, "account", (c, d) => h(d)));
			Func<Data.DataTypes, ExampleAccountData, bool> save = (type, d) => Wait<bool>(h => Data.Save(type, "account", d, (c, ok) => h(ok)));

			Assert.True(save(Data.DataTypes.Cloud, new ExampleAccountData { Name = "cloud", Version = 2 }));
			Assert.Equal("cloud", load(Data.DataTypes.Cloud).Name);

			Assert.True(save(Data.DataTypes.Local, new ExampleAccountData { Name = "old local", Version = 1 }));
			// The cloud copy is Version 2 and the local one 1, so Update returns the cloud copy
			// and also writes it over the local one.
			Assert.Equal("cloud", Wait<ExampleAccountData>(h => Data.Update<ExampleAccountData>("account", (c, d) => h(d))).Name);
			Assert.Equal("cloud", load(Data.DataTypes.Local).Name);

			Assert.True(save(Data.DataTypes.Local, new ExampleAccountData { Name = "new local", Version = 3 }));
			// The local copy is now Version 3, newer than the cloud's 2, so Update keeps it.
			Assert.Equal("new local", Wait<ExampleAccountData>(h => Data.Update<ExampleAccountData>("account", (c, d) => h(d))).Name);

			Assert.True(Wait<bool>(h => Data.Delete(Data.DataTypes.Cloud, "account", (c, ok) => h(ok))));
			Assert.Null(load(Data.DataTypes.Cloud));
		}

		[Fact]
		public void SetLanguageDownloadsAndCachesTheStringsAndGetStringReturnsThem()
		{
			Localization.CurrentLanguage = Languages.Default;
			int loadedEvents = 0;
			Action onLoaded = () => loadedEvents++;
			Localization.OnLanguageLoaded += onLoaded;
			try
			{
				InitSdk();
				// SetLanguage needs a session: it answers false before SignIn, and the loaded
				// event fires only for the successful call.
				Assert.False(Wait<bool>(h => Localization.SetLanguage(Languages.ENGLISH, h)));
				SignIn();
				Assert.True(Wait<bool>(h => Localization.SetLanguage(Languages.ENGLISH, h)));
				Assert.Equal(1, loadedEvents);
				Assert.Equal("Challenge", Localization.Utils.GetString(166));

				// With no callback the strings are still applied and cached.
				Localization.SetLanguage(Languages.SPANISH, null);
				RunUntil(() => Localization.CurrentLanguage == Languages.SPANISH, 500);
				Assert.Equal("Problema", Localization.Utils.GetString(220));

				// Signed out, the cached copy still loads.
				Assert.Equal(RT.SUCCESS, Wait<RT>(h => Accounts.Logout(h)));
				Localization.CurrentLanguage = Languages.Default;
				// LoadLanguage reads the copy cached by the SetLanguage call above, so it succeeds
				// with no session.
				Assert.True(Wait<bool>(h => Localization.Utils.LoadLanguage(Languages.ENGLISH, h)));
				Assert.Equal("Challenge", Localization.Utils.GetString(166));
			}
			finally
			{
				Localization.OnLanguageLoaded -= onLoaded;
				Localization.CurrentLanguage = Languages.Default;
			}
		}

		[Fact]
		public void ReportsSubmitReachesTheServer()
		{
			InitSdk();
			SessionModel session = SignIn();
			string content = "report " + Guid.NewGuid().ToString("N");
			Assert.True(Wait<bool>(h => Reports.Submit(ReportType.bug, content, "me@example.com", h)));
			// The unique content picks this report out of the shared server's list, and the report
			// must carry the session user's id.
			var kept = Server.Reports.Single(r => r.Report.UserContent == content);
			Assert.Equal(session.Id, kept.UserId);
			Assert.Equal((int)ReportType.bug, kept.Report.Type);
		}

		[Fact]
		public void TransactionsValidateIsRefusedByDefaultAndPassesWhenTheServerAllows()
		{
			InitSdk();
			SignIn();
			// While AllowTransactions is false the server refuses validation; finally sets it back
			// to false.
			Assert.False(Wait<bool>(h => Transactions.Validate("t-1", "chapter1", 0.99m, h)));
			Server.AllowTransactions = true;
			try
			{
				string id = Guid.NewGuid().ToString("N");
				// A fresh transaction id lets the server's record be matched to this call.
				Assert.True(Wait<bool>(h => Transactions.Validate(id, "chapter1", 0.99m, h)));
				Assert.Contains(Server.Transactions, t => t.Transaction.TransactionId == id && t.Transaction.ProductId == "chapter1");
			}
			finally { Server.AllowTransactions = false; }
		}

		[Fact]
		public void PlayerSaveWritesLocallyAndToTheCloudWhenSignedIn()
		{
			var logs = new System.Collections.Concurrent.ConcurrentQueue<string>();
			Action<LogType, string> onLog = (t, m) => logs.Enqueue(m);
			EngineHost.Logged += onLog;
			try
			{
				InitSdk();
				SignIn();
				// Player.Save writes locally and, when signed in, to the cloud, logging each
				// outcome; the test waits for the cloud log line.
				Player.SetData(new PlayerData { Version = 1 });
				Player.AddItem(42);
				Player.Save();
				RunUntil(() => logs.Contains("Account Cloud Save [Success]"));
				Assert.Contains("Account Local Save [Success]", logs);

				PlayerData local = Wait<PlayerData>(h => Data.Utils.LoadLocal<PlayerData>("data", (c, d) => h(d)));
				PlayerData cloud = Wait<PlayerData>(h => Data.Load<PlayerData>(Data.DataTypes.Cloud, "data", (c, d) => h(d)));
				Assert.Equal(new[] { 42 }, local.Items);
				Assert.Equal(new[] { 42 }, cloud.Items);
				// SetData gave Version 1, so the cloud copy's 2 shows that the save raised the
				// version by one.
				Assert.Equal(2, cloud.Version);
			}
			finally { EngineHost.Logged -= onLog; }
		}

		[Fact]
		public void EncryptorEncryptsAnObjectThatOnlyTheSameKeyDecrypts()
		{
			byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray(), iv = new byte[16];
			var data = new LoginInfo { Email = "plain@example.com", Method = 2 };
			byte[] sealedBytes = new Encryptor(key, iv).Encrypt(data);
			// The sealed bytes, read as UTF-8, must not contain the email.
			Assert.DoesNotContain("plain@example.com", System.Text.Encoding.UTF8.GetString(sealedBytes));

			LoginInfo opened = new Encryptor(key, iv).Decrypt<LoginInfo>(sealedBytes);
			Assert.Equal("plain@example.com", opened.Email);
			Assert.Equal(2, opened.Method);
			// Flipping every bit of the first key byte gives a different key, and decrypting with
			// it must answer null.
			key[0] ^= 0xFF;
			Assert.Null(new Encryptor(key, iv).Decrypt<LoginInfo>(sealedBytes));
		}

		[Fact]
		public void EncryptorSealsTheSameObjectDifferentlyEachTime()
		{
			var encryptor = new Encryptor(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray(), new byte[16]);
			var data = new LoginInfo { Email = "plain@example.com", Method = 2 };
			byte[] first = encryptor.Encrypt(data), second = encryptor.Encrypt(data);
			// Two encryptions of one object with the same key and IV must differ, yet both must
			// decrypt to it.
			Assert.NotEqual(first, second);
			Assert.Equal("plain@example.com", encryptor.Decrypt<LoginInfo>(first).Email);
			Assert.Equal("plain@example.com", encryptor.Decrypt<LoginInfo>(second).Email);
		}
	}
}
