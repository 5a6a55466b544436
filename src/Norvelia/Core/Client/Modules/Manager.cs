using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Client.Utilities.Web;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules
{
    /// <summary>
    /// The SDK's engine behind the Norvelia.* facades: settings, modules, session, JSON and web
    /// ops. Init creates the one instance (a game object kept across scene loads) whose Update runs
    /// the SDK's callbacks on the frame loop. The socket side (Connect, Disconnect, client,
    /// connected, SendSocketOp, CurrentGroups) is in Manager.Socket.cs.
    /// </summary>
    public partial class Manager : MonoBehaviour
    {
        /// <summary>The SDK's object; null before Init and after Shutdown.</summary>
        public static Manager instance { get; private set; }

        /// <summary>True from Init until the start-up check has answered.</summary>
        public static bool initializing { get; private set; }

        /// <summary>True once Init has finished, online or not.</summary>
        public static bool initialized { get; private set; }

        /// <summary>True when the start-up check reached the server and it reported itself online.</summary>
        public static bool online { get; private set; }

        /// <summary>The signed-in session, set by the account modules; null when signed out.</summary>
        public static SessionModel activeSession { get; set; }

        /// <summary>Last known position of the player, sent with account ops (0 when unknown).</summary>
        public static float User_Location_Latitude;
        public static float User_Location_Longitude;

        /// <summary>
        /// The core settings (Resources "Settings/Core"). Loaded again by Init, and on first use
        /// when read before Init.
        /// </summary>
        public static CoreSettings Settings
        {
            get
            {
                if (settings == null) settings = LoadSettings();
                return settings;
            }
        }

        static CoreSettings settings;
        static Dictionary<Modules, List<IModule>> modules;
        /// <summary>Bumped by every Init and Shutdown, so a late start-up answer of an earlier Init is dropped.</summary>
        static int generation;

        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Starts the SDK: loads the settings, creates the SDK's object, loads every module, then
        /// asks the server (op "Application_Check", Data = ApplicationVersion) whether it is online
        /// and which app version it needs at least. When the answer comes (on the frame loop):
        /// online is set, requiresUpdateHandler is called if ApplicationVersion is older than the
        /// server's MinimumVersion, initialized is set and readyHandler is called. With no answer the
        /// SDK is initialized offline (online false) and readyHandler is still called.
        /// A call while initializing is ignored.
        /// </summary>
        public static void Init(Action readyHandler, Action requiresUpdateHandler)
        {
            if (initializing) return;

            initializing = true;
            int thisInit = ++generation;

            settings = LoadSettings();

            if (instance == null)
            {
                GameObject go = new GameObject("Norvelia.Manager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Manager>();
            }

            LoadModules();

            Debug.LogFormat("Norvelia: checking in with the [{0}] server at [{1}]", settings.ServerHost, settings.ServerAddress);

            OpModel check = new OpModel
            {
                Action = "Application_Check",
                ApplicationId = settings.ApplicationId,
                OrganizationId = settings.OrganizationId,
                Data = settings.ApplicationVersion
            };

            SendWebOp(check, (success, response) =>
            {
                if (thisInit != generation) return;

                bool requiresUpdate = false;
                if (success)
                {
                    ApplicationCheckModel answer = Deserialize<ApplicationCheckModel>(response);
                    online = answer != null && answer.Online;
                    requiresUpdate = answer != null && IsOlder(settings.ApplicationVersion, answer.MinimumVersion);
                }
                else
                {
                    online = false;
                    Debug.LogWarningFormat("Norvelia: server not reached, running offline. [{0}]", response);
                }

                initialized = true;
                initializing = false;
                global::Norvelia.Manager.Internal.StatusUpdated();

                if (requiresUpdate)
                {
                    Debug.LogWarningFormat("Norvelia: application version [{0}] is older than the server's minimum.", settings.ApplicationVersion);
                    if (requiresUpdateHandler != null) requiresUpdateHandler();
                }

                if (readyHandler != null) readyHandler();
            });
        }

        /// <summary>
        /// The loaded modules of one kind, or null when there are none (before Init).
        /// </summary>
        public static List<IModule> GetModules(Modules type)
        {
            if (modules == null) return null;
            List<IModule> list;
            return modules.TryGetValue(type, out list) ? list : null;
        }

        /// <summary>
        /// The platform the game runs on (Application.platform): iOS, Android, else Standalone.
        /// </summary>
        public static Platforms GetPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: return Platforms.iOS;
                case RuntimePlatform.Android: return Platforms.Android;
                default: return Platforms.Standalone;
            }
        }

        /// <summary>
        /// JSON of obj ("null" for null); null when it cannot be written.
        /// </summary>
        public static string Serialize(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, jsonSettings);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Norvelia: unable to serialize [{0}]: {1}", obj.GetType().Name, e.Message);
                return null;
            }
        }

        /// <summary>
        /// The object read from JSON; default (null for classes) for null, empty or bad input.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(json, jsonSettings);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Norvelia: unable to read [{0}] from the text given: {1}", typeof(T).Name, e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Posts the op as JSON to Settings.ServerAddress. responseHandler gets (true, answer body)
        /// or (false, "&lt;code&gt; &lt;reason&gt;: &lt;body&gt;", e.g. "417 Expectation Failed: email taken";
        /// "0 ..." when no answer came), always on the frame loop, never on the HTTP thread.
        /// </summary>
        public static void SendWebOp(OpModel op, Action<bool, string> responseHandler)
        {
            ThreadedDelegate.EnsureRunner();

            WebOpClient.Post(Settings.ServerAddress, Serialize(op), (success, response) =>
            {
                if (responseHandler == null) return;
                ThreadedDelegate.ExecuteOnMainThread(() => responseHandler(success, response));
            });
        }

        /// <summary>
        /// Disconnects, unloads every module, clears the session and state, destroys the SDK's
        /// object and then calls completionHandler. Init may be called again afterwards.
        /// </summary>
        public void Shutdown(Action completionHandler)
        {
            Disconnect();
            instance = null;
            ResetState();
            Destroy(gameObject);

            global::Norvelia.Manager.Internal.StatusUpdated();
            if (completionHandler != null) completionHandler();
        }

        void Update()
        {
            ThreadedDelegate.Pump();
            UpdateSocket();
        }

        /// <summary>
        /// Runs each frame after the SDK's callbacks; the socket side pumps its client here.
        /// </summary>
        partial void UpdateSocket();

        void OnDestroy()
        {
            // Destroyed without Shutdown (e.g. everything unloaded): the SDK's state goes with it.
            if (!ReferenceEquals(instance, this)) return;
            Disconnect();
            instance = null;
            ResetState();
        }

        static CoreSettings LoadSettings()
        {
            CoreSettings loaded = Resources.Load("Settings/Core", typeof(CoreSettings)) as CoreSettings;
            if (loaded == null)
            {
                Debug.LogError("Norvelia: core settings (Resources Settings/Core) not found, using defaults.");
                loaded = ScriptableObject.CreateInstance<CoreSettings>();
            }
            return loaded;
        }

        /// <summary>
        /// Creates the modules of every kind through the facades, then calls OnLoad on each (a
        /// module whose OnLoad throws is logged and kept).
        /// </summary>
        static void LoadModules()
        {
            UnloadModules();
            modules = new Dictionary<Modules, List<IModule>>();

            modules[Modules.Data] = global::Norvelia.Data.Utils.LoadModules();
            modules[Modules.Accounts] = global::Norvelia.Accounts.Utils.LoadModules();

            modules[Modules.Ads] = global::Norvelia.Ads.Utils.LoadModules();
            modules[Modules.Analytics] = global::Norvelia.Analytics.Utils.LoadModules();
            modules[Modules.Events] = global::Norvelia.Events.Utils.LoadModules();

            foreach (List<IModule> list in modules.Values)
            {
                foreach (IModule module in list)
                {
                    try { module.OnLoad(); }
                    catch (Exception e) { Debug.LogErrorFormat("Norvelia: module [{0}] failed to load: {1}", module.GetType().Name, e.Message); }
                }
            }
        }

        static void UnloadModules()
        {
            if (modules == null) return;
            foreach (List<IModule> list in modules.Values)
            {
                foreach (IModule module in list)
                {
                    try { module.OnUnload(); }
                    catch (Exception e) { Debug.LogErrorFormat("Norvelia: module [{0}] failed to unload: {1}", module.GetType().Name, e.Message); }
                }
            }
            modules = null;
        }

        static void ResetState()
        {
            generation++;
            UnloadModules();
            activeSession = null;
            online = false;
            initialized = false;
            initializing = false;
        }

        /// <summary>
        /// True when version is older than minimum, comparing dot-separated parts as numbers
        /// ("1.10" is newer than "1.9"; a missing part counts as 0). No minimum means not older.
        /// </summary>
        static bool IsOlder(string version, string minimum)
        {
            if (string.IsNullOrEmpty(minimum)) return false;
            string[] a = (version ?? "0").Split('.');
            string[] b = minimum.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                string x = i < a.Length ? a[i].Trim() : "0";
                string y = i < b.Length ? b[i].Trim() : "0";
                long nx, ny;
                int order = (long.TryParse(x, out nx) && long.TryParse(y, out ny)) ? nx.CompareTo(ny) : string.CompareOrdinal(x, y);
                if (order != 0) return order < 0;
            }
            return false;
        }
    }
}
