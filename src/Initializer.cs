/*
 * Drives a Unity IMGUI test screen for the Norvelia client. Start initializes the Manager, and its
 * callback loads a locally saved LoginInfo; if one exists, the screen signs in again with the same
 * method. A successful sign-in saves that LoginInfo and loads game metadata from the cloud,
 * falling back to a local copy. It then either creates default account data for a new account or
 * loads the cloud "account" record. isInitialized gates the metadata HUD and isReady gates the
 * account panel; each sign-in, logout or account step clears isReady until its callback sets it
 * again, so the panel hides while a request is pending.
 */
using System.Collections.Generic;
using UnityEngine;
using Norvelia;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;

public class Initializer : MonoBehaviour
{
    //------------------------------------------------------------------------
    // PRIVATE                                                                                            
    //------------------------------------------------------------------------

    private bool isInitialized;
    /// <summary>
    /// False while an auth or account request is pending; OnGUI hides the account panel until a
    /// callback sets it back to true, which also happens when a login fails.
    /// </summary>
    private bool isReady;
    /// <summary>
    /// Describes the sign-in attempt in flight and is written by each login button; OnLogin saves
    /// it locally only when the attempt succeeds, so a failed attempt never overwrites the stored
    /// login.
    /// </summary>
    private LoginInfo cachedLogin;
    /// <summary>
    /// Account record shown in the panel; the text boxes edit its fields in place and the Save
    /// button sends it as is; a successful logout sets it back to null.
    /// </summary>
    private ExampleAccountData cachedAccount;
    /// <summary>
    /// Metadata from the cloud or from the local fallback; stays null when both loads return
    /// nothing.
    /// </summary>
    private ExampleGameMetadata cachedGameData;
    /// <summary>
    /// Parsed key/value pairs for each DrawData key, filled the first time a key is drawn and never
    /// refreshed afterwards.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> cachedKeys;

    //------------------------------------------------------------------------
    // PRIVATE PROPERTIES                                                                      
    //------------------------------------------------------------------------

    SessionModel currentSession { get { return Manager.GetSession(); } }

    #region GUI Styles

    /// <summary>
    /// Each style below is built on first use and then kept, so its font size uses the scale ratio
    /// of that moment and does not follow later changes in screen width.
    /// </summary>
    GUIStyle _button;
    GUIStyle style_button
    {
        get
        {
            if (_button == null)
            {
                _button = new GUIStyle("button");
                _button.fontSize = Fitted(18);
                _button.wordWrap = true;
            }
            return _button;
        }
    }

    GUIStyle _style_text;
    GUIStyle style_text
    {
        get
        {
            if (_style_text == null)
            {
                _style_text = new GUIStyle();
                _style_text.fontSize = Fitted(15);
                _style_text.normal.textColor = Color.white;
            }
            return _style_text;
        }
    }

    GUIStyle _box;
    GUIStyle style_box
    {
        get
        {
            if (_box == null)
            {
                _box = new GUIStyle("box");
                _box.fontSize = Fitted(12);
                _box.alignment = TextAnchor.UpperLeft;
                _box.wordWrap = true;
            }
            return _box;
        }
    }

    GUIStyle _header;
    GUIStyle style_header
    {
        get
        {
            if (_header == null)
            {
                _header = new GUIStyle("box");
                _header.fontSize = Fitted(18);
                _header.alignment = TextAnchor.UpperCenter;
                _header.wordWrap = true;
            }
            return _header;
        }
    }

    #endregion

    #region GUI Fields

    /// <summary>
    /// Zero means the ratio has not been computed yet; see cachedRatio.
    /// </summary>
    float _cachedRatio;
    /// <summary>
    /// Keeps every logged line for the life of the component; DrawLog shows them newest first.
    /// </summary>
    List<string> logLines = new List<string>();

    /// <summary>
    /// Shared by the login form and the bind form of the signed-in panel, so text typed in one also
    /// appears in the other.
    /// </summary>
    string login_email = string.Empty;
    string login_password = string.Empty;
    string login_custom = string.Empty;

    /// <summary>
    /// Kept across frames so the log view holds its scroll offset.
    /// </summary>
    Vector2 scrollPosition = Vector2.zero;

    #endregion

    //------------------------------------------------------------------------
    // EVENTS                                                                                            
    //------------------------------------------------------------------------

    void Start()
    {
        Log("Initializing You42SDK");
        // The callback runs once setup completes and starts the auto-login chain.
        Norvelia.Manager.Init(OnYou42Initialized);
    }

    void OnDestroy()
    {
        // A live session is logged out through OnAutoLogout, which leaves the saved "login" entry
        // in place, unlike OnLogout, so the next start can sign in again.
        if (currentSession != null)
        {
            Norvelia.Accounts.Logout(OnAutoLogout);
        }
    }

    void OnGUI()
    {
        GUI.Box(ResizeGUI(10, 10, 1020, 340), string.Empty, new GUIStyle("box") { fontSize = Fitted(30) });

        // The account panel needs both the init callback and no pending request, while the log is
        // drawn even before init so startup messages appear.
        if (isInitialized)
        {
            DrawHUD();
            if (isReady)
            {
                DrawAccount();
            }
        }

        DrawLog();
    }

    #region GUI

    /// <summary>
    /// Scale from a 1040-unit design width to the real screen, computed lazily and cached; a
    /// 1920-pixel-wide screen gives about 1.846. A zero result is computed again on the next
    /// access.
    /// </summary>
    float cachedRatio
    {
        get
        {
            if (_cachedRatio == 0)
            {
                _cachedRatio = Screen.width / 1040f;
            }
            return _cachedRatio;
        }
    }

    Rect ResizeGUI(float x, float y, float width, float height)
    {
        return ResizeGUI(new Rect(x, y, width, height));
    }

    /// <summary>
    /// Multiplies every coordinate by the same ratio so the layout keeps its proportions; at 1.846,
    /// (20, 360, 160, 60) becomes about (36.9, 664.6, 295.4, 110.8).
    /// </summary>
    Rect ResizeGUI(Rect _rect)
    {
        return new Rect(_rect.x * cachedRatio,
            _rect.y * cachedRatio,
            _rect.width * cachedRatio,
            _rect.height * cachedRatio);

    }

    /// <summary>
    /// Scales a font size and truncates toward zero; 18 at a ratio of 1.846 gives (int)33.2 = 33.
    /// </summary>
    int Fitted(int val)
    {
        return (int)(val * cachedRatio);
    }

    /// <summary>
    /// Formats with string.Format rules, so args fill the {0}-style slots; the same text goes to
    /// the Unity console and to the on-screen list.
    /// </summary>
    void Log(string text, params object[] args)
    {
        Debug.LogFormat(text, args);
        logLines.Add(string.Format(text, args));
    }

    /// <summary>
    /// Shows the core settings and the metadata as key/value lists, plus buttons that toggle
    /// Manager init, show an ad and schedule a notification.
    /// </summary>
    void DrawHUD()
    {
        GUI.Box(ResizeGUI(20, 20, 340, 320), "Metadata", style_header);

        if (Norvelia.Core.Client.Modules.Manager.Settings != null)
        {
            // Serialized here, then parsed back into a flat dictionary by DrawData, which only
            // does that once per key.
            DrawData(new Vector2(30, 50), "core", Norvelia.Core.Client.Modules.Manager.Serialize(Norvelia.Core.Client.Modules.Manager.Settings));
        }

        if (cachedGameData != null)
        {
            DrawData(new Vector2(30, 160), "metadata", Norvelia.Core.Client.Modules.Manager.Serialize(cachedGameData));
        }

        if (Norvelia.Manager.Initialized)
        {
            // The button follows Manager.Initialized rather than isInitialized, so it offers Init
            // again after a shutdown.
            if (GUI.Button(ResizeGUI(20, 360, 160, 60), "Shutdown", style_button))
            {
                Norvelia.Manager.Shutdown();
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(20, 360, 160, 60), "Init", style_button))
            {
                Norvelia.Manager.Init(OnYou42Initialized);
            }
        }

        if (GUI.Button(ResizeGUI(190, 360, 160, 60), "Show Ad", style_button))
        {
            Norvelia.Ads.ShowAd(Norvelia.Ads.AdTypes.Unity, OnAdStarted, OnAdCompleted);
        }

        if (GUI.Button(ResizeGUI(360, 360, 160, 60), "Schedule Notification", style_button))
        {
            Log("Notification scheduled to appear in (5) seconds.");
            // Scheduled five seconds from the current local time.
            Norvelia.Events.ScheduleLocalNotification("Scheduled", "Hello World", System.DateTime.Now.AddSeconds(5));
        }
    }

    void DrawAccount()
    {
        // isInitialized stays true after Shutdown, so this check keeps the account panel from
        // calling into a Manager that has been shut down.
        if (Norvelia.Manager.Initialized == false)
        {
            return;
        }

        // SHARED LINES
        GUI.Box(ResizeGUI(370, 20, 650, 320), string.Empty, style_box);

        // A null session means no one is signed in.
        if (currentSession == null)
        {
            DrawAccount_Login();
        }
        else
        {
            DrawAccount_Main();
        }
    }

    /// <summary>
    /// Each button clears isReady and records a LoginInfo before sending its request, so OnLogin
    /// can save exactly how this sign-in was done. Token-free methods store only their method
    /// number, and Custom also stores the typed identifier.
    /// </summary>
    void DrawAccount_Login()
    {
        GUIStyle disabled = new GUIStyle("box");
        disabled.fontSize = Fitted(18);

        // Email Login
        GUI.Label(ResizeGUI(390, 30, 60, 20), "Email:", style_text);
        GUI.Label(ResizeGUI(390, 60, 60, 20), "Pass:", style_text);
        login_email = GUI.TextField(ResizeGUI(450, 30, 240, 20), login_email, style_box);
        login_password = GUI.PasswordField(ResizeGUI(450, 60, 240, 20), login_password, '*', style_box);
        disabled.alignment = TextAnchor.MiddleCenter;

        // The email buttons are enabled only for an address longer than two characters that
        // contains '@' and a password longer than three; "a@b" with "abcd" passes, while "a@b"
        // with "abc" shows the disabled boxes.
        if (login_email.Length > 2 &&
            login_email.Contains("@") &&
            login_password.Length > 3)
        {
            if (GUI.Button(ResizeGUI(390, 90, 300, 40), "Email - Create", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo()
                {
                    Email = login_email,
                    Password = login_password,
                    Method = (int)AuthenticationMethods.Email,
                };
                Norvelia.Accounts.Create(login_email, login_password, OnLogin);
            }

            if (GUI.Button(ResizeGUI(390, 140, 300, 40), "Email - Login", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo()
                {
                    Email = login_email,
                    Password = login_password,
                    Method = (int)AuthenticationMethods.Email,
                };
                Norvelia.Accounts.Login(login_email, login_password, OnLogin);
            }
        }
        else
        {
            // The disabled boxes use the same rects as the buttons, so the layout does not shift
            // when the input becomes valid.
            GUI.Box(ResizeGUI(390, 90, 300, 40), "Email - Create", disabled);
            GUI.Box(ResizeGUI(390, 140, 300, 40), "Email - Account", disabled);
        }

        // Device
        if (GUI.Button(ResizeGUI(390, 190, 300, 40), "Device - Create", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo()
            {
                Method = (int)AuthenticationMethods.Device,
            };
            Norvelia.Accounts.Create(AuthenticationMethods.Device, OnLogin);
        }

        if (GUI.Button(ResizeGUI(390, 240, 300, 40), "Device - Login", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo()
            {
                Method = (int)AuthenticationMethods.Device,
            };
            Norvelia.Accounts.Login(AuthenticationMethods.Device, OnLogin);
        }

        // Custom
        GUI.Label(ResizeGUI(700, 30, 300, 20), "Custom Login Identifier:", style_text);
        login_custom = GUI.TextField(ResizeGUI(700, 60, 300, 20), login_custom, style_box);
        disabled.alignment = TextAnchor.MiddleCenter;

        // Any non-empty identifier enables the custom buttons.
        if (login_custom.Length > 0)
        {
            if (GUI.Button(ResizeGUI(700, 90, 300, 40), "Custom - Create", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo()
                {
                    Token = login_custom,
                    Method = (int)AuthenticationMethods.Custom,
                };
                Norvelia.Accounts.Create(login_custom, OnLogin);
            }

            if (GUI.Button(ResizeGUI(700, 140, 300, 40), "Custom - Login", style_button))
            {
                isReady = false;
                cachedLogin = new LoginInfo()
                {
                    Token = login_custom,
                    Method = (int)AuthenticationMethods.Custom,
                };
                Norvelia.Accounts.Login(login_custom, OnLogin);
            }
        }
        else
        {
            GUI.Box(ResizeGUI(700, 90, 300, 40), "Custom - Create", disabled);
            GUI.Box(ResizeGUI(700, 140, 300, 40), "Custom - Login", disabled);

        }

        // Facebook
        if (GUI.Button(ResizeGUI(700, 190, 300, 40), "Facebook - Create", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo()
            {
                Method = (int)AuthenticationMethods.Facebook,
            };
            Norvelia.Accounts.Create(AuthenticationMethods.Facebook, OnLogin);
        }

        if (GUI.Button(ResizeGUI(700, 240, 300, 40), "Facebook - Login", style_button))
        {
            isReady = false;
            cachedLogin = new LoginInfo()
            {
                Method = (int)AuthenticationMethods.Facebook,
            };
            Norvelia.Accounts.Login(AuthenticationMethods.Facebook, OnLogin);
        }
    }

    /// <summary>
    /// Shows the loaded account fields for editing and offers reload, save and logout, plus Bind or
    /// Unbind for each method depending on the session's current bindings.
    /// </summary>
    void DrawAccount_Main()
    {
        GUI.Label(ResizeGUI(390, 30, 240, 40), "Login Success!", style_text);

        // Loading and Saving Account Data
        if (GUI.Button(ResizeGUI(390, 185, 300, 40), "Reload Account", style_button))
        {
            // The reload goes through OnAccountLoaded and replaces cachedAccount, dropping unsaved
            // edits; a null result creates and saves default data instead.
            Norvelia.Data.Load<ExampleAccountData>(Norvelia.Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }

        if (cachedAccount != null)
        {
            // Saving is offered only once an account is loaded, and it sends the edited
            // cachedAccount object.
            if (GUI.Button(ResizeGUI(390, 235, 300, 40), "Save Account", style_button))
            {
                Norvelia.Data.Save<ExampleAccountData>(Norvelia.Data.DataTypes.Cloud, "account", cachedAccount, OnAccountSaved);
            }

            GUI.Label(ResizeGUI(390, 60, 60, 20), "Name:", style_text);
            GUI.Label(ResizeGUI(390, 90, 60, 20), "Level:", style_text);
            GUI.Label(ResizeGUI(390, 120, 60, 20), "EXP:", style_text);
            GUI.Label(ResizeGUI(390, 150, 60, 20), "Trophies:", style_text);

            cachedAccount.Name = GUI.TextField(ResizeGUI(450, 60, 240, 20), cachedAccount.Name, style_box);
            // TryParse writes zero when the text does not parse, so typing "abc" or clearing the
            // Level box sets Level to 0 at once, and the box shows "0" on the next frame.
            int.TryParse(GUI.TextField(ResizeGUI(450, 90, 240, 20), cachedAccount.Level.ToString(), style_box), out cachedAccount.Level);
            float.TryParse(GUI.TextField(ResizeGUI(450, 120, 240, 20), cachedAccount.EXP.ToString(), style_box), out cachedAccount.EXP);
            int.TryParse(GUI.TextField(ResizeGUI(450, 150, 240, 20), cachedAccount.Trophies.ToString(), style_box), out cachedAccount.Trophies);
        }

        if (GUI.Button(ResizeGUI(390, 285, 300, 40), "Logout", style_button))
        {
            // The panel stays hidden until OnLogout runs; a successful logout also deletes the
            // saved login so the next start does not sign in automatically.
            isReady = false;
            Norvelia.Accounts.Logout(OnLogout);
        }

        System.Text.StringBuilder bindings = new System.Text.StringBuilder();
        // Lists the methods with a trailing comma, e.g. "Bindings [2]: Email,Device," for two
        // bindings.
        bindings.AppendFormat("Bindings [{0}]: ", currentSession.Bindings.Count);
        foreach (AuthenticationMethods type in currentSession.Bindings)
        {
            bindings.Append(type.ToString() + ",");
        }

        GUI.Label(ResizeGUI(700, 90, 300, 25), bindings.ToString(), style_text);

        // Email
        GUI.Label(ResizeGUI(700, 120, 60, 20), "Email:", style_text);
        GUI.Label(ResizeGUI(700, 150, 60, 20), "Pass:", style_text);
        login_email = GUI.TextField(ResizeGUI(760, 120, 240, 20), login_email, style_box);
        login_password = GUI.PasswordField(ResizeGUI(760, 150, 240, 20), login_password, '*', style_box);

        // Bindings are checked by each method's integer value; each section shows Unbind when the
        // method is bound and Bind otherwise.
        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Email))
        {
            if (GUI.Button(ResizeGUI(700, 185, 300, 40), "Unbind Email", style_button))
            {
                Norvelia.Accounts.Unbind(AuthenticationMethods.Email, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700, 185, 300, 40), "Bind Email", style_button))
            {
                // Uses the shared email and password fields without the length and '@' check that
                // the login form applies.
                Norvelia.Accounts.Bind(login_email, login_password, OnLoginBound);
            }
        }

        // Facebook
        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Facebook))
        {
            if (GUI.Button(ResizeGUI(700, 235, 300, 40), "Unbind Facebook", style_button))
            {
                Norvelia.Accounts.Unbind(AuthenticationMethods.Facebook, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700, 235, 300, 40), "Bind Facebook", style_button))
            {
                Norvelia.Accounts.Bind(AuthenticationMethods.Facebook, OnLoginBound);
            }
        }

        // Device
        if (currentSession.Bindings.Contains((int)AuthenticationMethods.Device))
        {
            if (GUI.Button(ResizeGUI(700, 285, 300, 40), "Unbind Device", style_button))
            {
                Norvelia.Accounts.Unbind(AuthenticationMethods.Device, OnLoginUnbound);
            }
        }
        else
        {
            if (GUI.Button(ResizeGUI(700, 285, 300, 40), "Bind Device", style_button))
            {
                Norvelia.Accounts.Bind(AuthenticationMethods.Device, OnLoginBound);
            }
        }
    }

    void DrawLog()
    {
        if (logLines == null)
        {
            return;
        }

        GUIStyle logStyle = new GUIStyle("box");
        logStyle.alignment = TextAnchor.UpperLeft;
        logStyle.wordWrap = true;
        logStyle.fontSize = Fitted(15);

        System.Text.StringBuilder log = new System.Text.StringBuilder();

        // Walks the list backwards so the newest entry appears at the top.
        for (int i = logLines.Count - 1; i >= 0; i--)
        {
            log.AppendLine(logLines[i]);
        }

        // The scrolled content is a fixed 1000 by 1000 design-unit box, whatever the length of the
        // log.
        scrollPosition = GUI.BeginScrollView(ResizeGUI(10, 430, 1020, 360), scrollPosition, ResizeGUI(0, 0, 1000, 1000));
        GUI.Box(ResizeGUI(0, 0, 1000, 1000), log.ToString(), logStyle);
        GUI.EndScrollView();
    }

    /// <summary>
    /// Parses data into string pairs the first time a key is seen and reuses them afterwards, so
    /// later data for the same key is ignored. Entries named "name" or "hideFlags" are skipped, and
    /// the rest are stacked 20 units apart.
    /// </summary>
    void DrawData(Vector2 position, string key, string data)
    {
        if (cachedKeys == null)
        {
            cachedKeys = new Dictionary<string, Dictionary<string, string>>();
        }

        if (cachedKeys.ContainsKey(key) == false)
        {
            cachedKeys.Add(key, Norvelia.Core.Client.Modules.Manager.Deserialize<Dictionary<string, string>>(data));
        }

        float index = 0;
        foreach (var kv in cachedKeys[key])
        {
            if (kv.Key == "name" || kv.Key == "hideFlags")
            {
                continue;
            }

            // At position (30, 160), the third entry shown (index 2) lands at x 50, y 220 before
            // scaling.
            GUI.Label(ResizeGUI(position.x + 20, position.y + 20 + (index * 20), 200, 20), string.Format("{0}: {1}", kv.Key, kv.Value), style_text);
            index += 1;
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Loads the saved login and then registers the notification handlers; OnLoginInfoLoaded either
    /// signs in or marks the panel ready.
    /// </summary>
    void OnYou42Initialized()
    {
        Log("Norvelia Initialized!");
        isInitialized = true;
        Norvelia.Data.Utils.LoadLocal<LoginInfo>("login", OnLoginInfoLoaded);
        Norvelia.Events.SetReceiver(HandleNotificationReceived);
        Norvelia.Events.SetClickHandler(HandleNotificationClicked);
    }

    /// <summary>
    /// On success, cachedLogin is saved and the flow moves on to metadata, with isReady staying
    /// false until the account step finishes; on failure the status is logged and the panel shows
    /// again.
    /// </summary>
    void OnLogin(Norvelia.Accounts.AuthenticationResponseModel response)
    {
        Log("Login Response returned with status [{0}]", response.Status.ToString());
        if (response.Status == Norvelia.Manager.ResponseTypes.SUCCESS)
        {
            if (cachedLogin != null)
            {
                Norvelia.Data.Utils.SaveLocal<LoginInfo>("login", cachedLogin, OnLoginInfoSaved);
            }
            Norvelia.Data.Utils.LoadMetadata<ExampleGameMetadata>(Norvelia.Data.DataTypes.Cloud, "metadata", OnCloudMetadataLoaded);
        }
        else
        {
            isReady = true;
        }
    }

    /// <summary>
    /// Bind and unbind results are only logged; the buttons follow currentSession.Bindings on the
    /// next draw.
    /// </summary>
    void OnLoginBound(Norvelia.Accounts.AuthenticationResponseModel response)
    {
        Log("Binding Response returned with status [{0}]", response.Status.ToString());
    }

    void OnLoginUnbound(Norvelia.Accounts.AuthenticationResponseModel response)
    {
        Log("Unbinding Response returned with status [{0}]", response.Status.ToString());
    }

    void OnLogout(Norvelia.Manager.ResponseTypes response)
    {
        // isReady is restored whatever the result; only a successful logout clears the account and
        // deletes the saved login.
        Log("Logout Response returned with status [{0}]", response.ToString());
        if (response == Norvelia.Manager.ResponseTypes.SUCCESS)
        {
            cachedAccount = null;
            Norvelia.Data.Utils.DeleteLocal("login", OnLoginInfoDeleted);
        }
        isReady = true;
    }

    void OnAutoLogout(Norvelia.Manager.ResponseTypes response)
    {
        Log("Auto Logout Response returned with status [{0}]", response.ToString());
        isReady = true;
    }

    void OnAdStarted(Norvelia.Ads.AdState result)
    {
        Log("OnAdStarted called with result [{0}]", result.ToString());
    }

    void OnAdCompleted(Norvelia.Ads.AdState result)
    {
        Log("OnAdCompleted called with result [{0}]", result.ToString());
    }

    void OnCloudMetadataLoaded(string container, ExampleGameMetadata data)
    {
        // A null cloud result falls back to the local copy under the same "metadata" name, and
        // either way OnMetadataLoaded runs once.
        if (data == null)
        {
            Debug.LogWarning("Cloud Game Data failed to load. Have you uploaded it to the server? Use Norvelia -> Metadata to upload metadata.");
            Norvelia.Data.Utils.LoadMetadata<ExampleGameMetadata>(Norvelia.Data.DataTypes.Local, "metadata", OnLocalMetadataLoaded);
            return;
        }
        cachedGameData = data;
        OnMetadataLoaded();
    }

    void OnLocalMetadataLoaded(string container, ExampleGameMetadata data)
    {
        if (data == null)
        {
            // Continues with null metadata so that account loading still happens.
            Debug.LogWarning("Local Game Data failed to load. No local file exists. Use Norvelia -> Metadata to upload metadata.");
        }
        cachedGameData = data;
        OnMetadataLoaded();
    }

    void OnMetadataLoaded()
    {
        // A new account skips the load and gets default data saved, while an existing account
        // loads its cloud "account" record.
        if (currentSession.IsNewAccount)
        {
            CreateNewAccountData();
        }
        else
        {
            Norvelia.Data.Load<ExampleAccountData>(Norvelia.Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }
    }

    /// <summary>
    /// The defaults are level 1 with zero EXP and trophies; OnNewAccountSaved then reloads them, so
    /// cachedAccount is filled from the cloud copy.
    /// </summary>
    void CreateNewAccountData()
    {
        Debug.LogFormat("CreateNewAccountData called for account [{0}]", currentSession.Id);
        ExampleAccountData account = new ExampleAccountData()
        {
            Name = "New Name",
            Level = 1,
            EXP = 0,
            Trophies = 0,
        };
        Norvelia.Data.Save<ExampleAccountData>(Norvelia.Data.DataTypes.Cloud, "account", account, OnNewAccountSaved);
    }

    void OnLoginInfoLoaded(string container, LoginInfo info)
    {
        // A null entry means nothing was saved, and the panel shows the login form. cachedLogin is
        // not set on this path, so an auto-login never saves the entry again.
        if (info == null)
        {
            Debug.Log("No default Login info exists.");
            isReady = true;
            return;
        }

        // Email uses the stored address and password, Custom uses the stored token, and every
        // other method passes only its number.
        switch ((AuthenticationMethods)info.Method)
        {
            case AuthenticationMethods.Email:
                Norvelia.Accounts.Login(info.Email, info.Password, OnLogin);
                break;
            case AuthenticationMethods.Custom:
                Norvelia.Accounts.Login(info.Token, OnLogin);
                break;
            default:
                Norvelia.Accounts.Login((AuthenticationMethods)info.Method, OnLogin);
                break;
        }
    }

    void OnLoginInfoSaved(string container, bool success)
    {
        if (success)
        {
            Log("Login Info successfully stored!");
        }
        else
        {
            Log("Login Info failed to write.");
        }
    }

    void OnLoginInfoDeleted(string container, bool success)
    {
        if (success)
        {
            Log("Login Info successfully deleted!");
        }
        else
        {
            Log("Login Info failed to delete.");
        }
    }

    void OnAccountLoaded(string container, ExampleAccountData account)
    {
        // Set first so the panel shows even while default data is being created for a missing
        // record.
        isReady = true;
        if (account == null)
        {
            CreateNewAccountData();
            return;
        }
        cachedAccount = account;
        Log("OnAccountLoaded called with account:  Name [{0}] Level [{1}] EXP [{2}] Trophies [{3}]", account.Name, account.Level, account.EXP, account.Trophies);
    }

    void OnNewAccountSaved(string container, bool success)
    {
        isReady = true;
        Log("Account Save [{0}]", (success) ? "Success" : "Failed");
        // On failure nothing reloads, and cachedAccount keeps whatever it held before.
        if (success)
        {
            Norvelia.Data.Load<ExampleAccountData>(Norvelia.Data.DataTypes.Cloud, "account", OnAccountLoaded);
        }
    }

    void OnAccountSaved(string container, bool success)
    {
        isReady = true;
        Log("Account Save [{0}]", (success) ? "Success" : "Failed");
    }

    void HandleNotificationReceived(Norvelia.Events.NotificationData data)
    {
        // Both notification handlers log the title, the text and the serialized payload.
        Log("Push Received:\nTitle [{0}]\nMessage [{1}]\nData [{2}]", data.Title, data.Text, Norvelia.Core.Client.Modules.Manager.Serialize(data.Data));
    }

    void HandleNotificationClicked(Norvelia.Events.NotificationData data)
    {
        Log("Push Clicked:\nTitle [{0}]\nMessage [{1}]\nData [{2}]", data.Title, data.Text, Norvelia.Core.Client.Modules.Manager.Serialize(data.Data));
    }
    #endregion
}
