/*
 * Holds the app-wide settings in one static object and stores each of its parts as a separate JSON
 * file in the Settings folder under Application.dataPath. SignUp fills the identity and username
 * in that object, writes all parts, and registers the user through WebManager. It then swaps the
 * welcome screen for the main menu. Settings.Get reads each part back and falls back to defaults
 * part by part, while Save writes only the parts its type selects.
 */
using System;
using System.IO;
using UnityEngine;
using TMPro;

public class AccountManager : MonoBehaviour
{
    public enum PermissionState { basic, school, klasse }
    public enum AppearanceMode { lightmode, darkmode, obenmode, discordmode }
    public enum Languages { deutsch, english }

    /// <summary>
    /// Shared by every script and null until something assigns it; SignUp and Save read it without
    /// a check.
    /// </summary>
    public static Settings settings;

    [Header("Welcome")]
    public TMP_InputField IF_WelcomeUsername;
    public TextMeshProUGUI txt_WelcomeUsernameDescription;

    public static string FpSettings()
    {
        return Path.Combine(Application.dataPath, "Settings");
    }

    public void SetUpWelcomeScreen()
    {
        IF_WelcomeUsername.text = string.Empty;
        txt_WelcomeUsernameDescription.text = LanguageManager.SetText("Wie sollen wir dich nennen?", "What should we call you?");
    }

    /// <summary>
    /// Each failed request ends the method after its await and leaves the welcome screen shown.
    /// </summary>
    public async void SignUp()
    {
        string username = IF_WelcomeUsername.text;
        // Only empty or all-whitespace names are rejected; the name is stored untrimmed, so
        // surrounding spaces are kept.
        if (username.Trim().Length < 1)
        {
            txt_WelcomeUsernameDescription.text = LanguageManager.SetText("Benutzername zu kurz", "Username too short");
            return;
        }
        if (SettingsManager.ContainsIllegalChars(username))
        {
            txt_WelcomeUsernameDescription.text = LanguageManager.SetText("Benutzername enthält nicht erlaubte Zeichen", "Username contains invalid characters");
            return;
        }

        HttpRequest approval;
        // A fresh id is tried for as long as the server answers but does not approve it. If the
        // HTTP exchange itself fails, the loop stops and the sign-up ends below.
        do
        {
            settings.identity.id = Guid.NewGuid().ToString("N");
            approval = await WebManager.ApproveId(settings.identity.id);
        }
        while (!approval.status.requestSuccess && approval.status.httpSuccess);

        if (!approval.status.requestSuccess)
            return;

        settings.userdata.username = username;
        settings.identity.signedUp = WebManager.FormatDatetime();
        // All parts, including the new identity, are written before the user is added, so they are
        // on disk even if AddUserRequest fails.
        Settings.Save(Settings.Type.all, false);

        if (!(await WebManager.AddUserRequest()).status.requestSuccess)
            return;
        // The token header is added only after the user has been added on the server.
        WebManager.client.DefaultRequestHeaders.Add("token", WebManager.GenerateToken());

        // Requires a MainManager in the scene; LoadSettings runs after the main menu has been
        // switched on.
        MainManager mainManager = FindObjectOfType<MainManager>();
        mainManager.welcomeScreen.SetActive(false);
        mainManager.mainMenuScreen.SetActive(true);
        mainManager.LoadSettings();
    }

    public class Settings
    {
        /// <summary>
        /// all selects every part and each other value selects one part; only all covers identity.
        /// </summary>
        public enum Type { all, userdata, schoolcalendar, vertretungsplan, calculator }

        public UserdataSettings userdata;
        public IdentitySettings identity;
        public SchoolCalendarSettings schoolCalendar;
        public VertretungsplanSettings vertretungsplan;
        public CalculatorSettings calculator;

        public class UserdataSettings
        {
            public string username = string.Empty;
            public string klasse = string.Empty;
            public PermissionState permissionState = PermissionState.basic;
            public Languages language = Languages.deutsch;
            public AppearanceMode appearance = AppearanceMode.lightmode;
            public bool fullScreen = false;
            public bool autoStart = false;
            public float zoom = 100;
            public string[] openedNews = new string[0];
        }

        public class IdentitySettings
        {
            public string id = string.Empty;
            public string signedUp = string.Empty;
        }

        public class SchoolCalendarSettings
        {
            public bool showToday = true;
            public bool showYesterday = false;
            public bool compactMode = false;
            public int maxDays = 14;
            public int maxEvents = 20;
            public int calendarRefreshTimeSpan = 10;
        }

        public class VertretungsplanSettings
        {
            public bool fullVersion = false;
        }

        public class CalculatorSettings
        {
            public bool autoCompletion = true;
            public bool insertVariables = true;
            public int decimals = 3;
        }

        /// <summary>
        /// Parts that are not selected stay null. Example: Default(Type.calculator) has only
        /// calculator set.
        /// </summary>
        public static Settings Default(Type type)
        {
            Settings defaults = new Settings();
            if (type == Type.all || type == Type.userdata) defaults.userdata = new UserdataSettings();
            if (type == Type.all) defaults.identity = new IdentitySettings();
            if (type == Type.all || type == Type.schoolcalendar) defaults.schoolCalendar = new SchoolCalendarSettings();
            if (type == Type.all || type == Type.vertretungsplan) defaults.vertretungsplan = new VertretungsplanSettings();
            if (type == Type.all || type == Type.calculator) defaults.calculator = new CalculatorSettings();
            return defaults;
        }

        static string FpPart(string part)
        {
            // Example: the part userdata gives userdata.json in the Settings folder under
            // Application.dataPath.
            return Path.Combine(FpSettings(), part + ".json");
        }

        static T Read<T>(string part, T defaultValue)
        {
            // A missing file yields the given default. For an existing file, fields absent from
            // the JSON keep their initializer values.
            return File.Exists(FpPart(part)) ? JsonUtility.FromJson<T>(File.ReadAllText(FpPart(part))) : defaultValue;
        }

        static void Write(string part, object value)
        {
            Directory.CreateDirectory(FpSettings());
            File.WriteAllText(FpPart(part), JsonUtility.ToJson(value));
        }

        public static Settings Get()
        {
            // Each part falls back on its own, so a missing calculator.json gives default
            // calculator settings while the other parts still load from disk.
            Settings defaults = Default(Type.all);
            return new Settings
            {
                userdata = Read(nameof(Type.userdata), defaults.userdata),
                identity = Read(nameof(identity), defaults.identity),
                schoolCalendar = Read(nameof(Type.schoolcalendar), defaults.schoolCalendar),
                vertretungsplan = Read(nameof(Type.vertretungsplan), defaults.vertretungsplan),
                calculator = Read(nameof(Type.calculator), defaults.calculator)
            };
        }

        public static bool Exist()
        {
            // Only the userdata file counts, so a folder holding just the other parts reports that
            // no settings exist.
            return File.Exists(FpPart(nameof(Type.userdata)));
        }

        public static bool Registered()
        {
            // The null-conditional chain makes this false when settings or its identity is null,
            // as well as when the id is empty.
            return !string.IsNullOrEmpty(settings?.identity?.id);
        }

        /// <summary>
        /// Writes from the static settings, so they must be assigned first; each selected part
        /// overwrites its whole file.
        /// </summary>
        public static void Save(Type type, bool silent)
        {
            if (type == Type.all || type == Type.userdata) Write(nameof(Type.userdata), settings.userdata);
            if (type == Type.all) Write(nameof(identity), settings.identity);
            if (type == Type.all || type == Type.schoolcalendar) Write(nameof(Type.schoolcalendar), settings.schoolCalendar);
            if (type == Type.all || type == Type.vertretungsplan) Write(nameof(Type.vertretungsplan), settings.vertretungsplan);
            if (type == Type.all || type == Type.calculator) Write(nameof(Type.calculator), settings.calculator);
        }
    }
}
