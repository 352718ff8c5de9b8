/*
 * Backs the settings screen: its UI callbacks write values into AccountManager.settings, save the
 * matching settings section and, where needed, refresh dependent UI or reset cache flags so other
 * managers reload. SetUpSettingsScreen fills the screen from stored settings and turns the
 * matching toggles on. The toggle callbacks it then calls apply the values again and re-save them.
 * Permission changes take two steps: SetPermissionsState only records the chosen level in
 * tempSelectedPermissions, and SavePermissionsState checks a password for upgrades before
 * committing it, refreshing the main menu buttons and notifying the server. Zoom, fullscreen and
 * autostart also change the canvas scaling, the window or a shortcut in the Windows Startup
 * folder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;
using File = System.IO.File;
using System.Threading.Tasks;
using Ping = System.Net.NetworkInformation.Ping;
using System.Net.NetworkInformation;

public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Scaled by Screen_SaveZoom through its reference resolution.
    /// </summary>
    [SerializeField] public CanvasScaler canvas;

    [Header("Profile")]
    public TextMeshProUGUI txt_username;

    [Header("SliderDisplays")]
    public TextMeshProUGUI txt_maxDays;
    public TextMeshProUGUI txt_maxEvents;
    public TextMeshProUGUI txt_refreshTimespan;
    public TextMeshProUGUI txt_decimals;
    public TextMeshProUGUI txt_zoom;

    [SerializeField] public Slider slider_Zoom;

    [Header("Permission")]
    public TMP_InputField IF_Username;
    public TMP_InputField IF_Password;
    public TMP_InputField IF_Klasse;
    public TextMeshProUGUI IF_Username_Placeholder;
    public TextMeshProUGUI IF_Klasse_Placeholder;
    public TextMeshProUGUI txt_Error;
    public TextMeshProUGUI txt_Success;
    public TextMeshProUGUI txt_username_description;
    public TextMeshProUGUI txt_permissions_description;
    public TextMeshProUGUI txt_permissions_password_description;
    public TextMeshProUGUI txt_permissions_basic;
    public TextMeshProUGUI txt_permissions_school;
    public TextMeshProUGUI txt_permissions_class;

    [Header("Buttons")]
    public Button bt_calculator;
    public Image img_calculator;
    public Button bt_vertretungsplan;
    public Image img_vertretungsplan;
    public Button bt_schoolcalendar;
    public Image img_schoolcalendar;

    [Header("Sprites")]
    public Sprite bt_lightMode;
    public Sprite bt_darkMode;
    public Sprite image_btvetretungsplan_enabled;
    public Sprite image_btvetretungsplan_disabled;
    public Sprite image_btschoolcalendar_enabled;
    public Sprite image_btschoolcalendar_disabled;

    [Header("Other")]
    public Image Image_btSavePerms;
    /// <summary>
    /// Each of these three arrays is indexed by the integer value of its enum (PermissionState,
    /// AppearanceMode, Languages), so the toggle order in the inspector must match the enum order.
    /// </summary>
    public Toggle[] toggles_permission;
    public Toggle[] toggles_appearance;
    public Toggle[] toggles_language;
    public Toggle toggle_advancedInformation;
    public GameObject ConfirmSubScreen;
    /// <summary>
    /// Highlight colour for the label of the permission level that is currently stored.
    /// </summary>
    public Color colorSelected;
    public GameObject exitButton;
    public GameObject datetimeSubScreenScreen;

    [Header("Advanced")]
    public TMP_InputField txt_Id;
    public TMP_InputField txt_SignedUp;
    public TMP_InputField txt_Version;
    public TMP_InputField txt_Connection;
    public TMP_InputField txt_OS;

    /// <summary>
    /// Level picked in the permission toggles but not yet committed; SavePermissionsState compares
    /// it with the stored level and then saves it.
    /// </summary>
    AccountManager.PermissionState tempSelectedPermissions;

    /// <summary>
    /// Its aspect ratio is matched to the window every frame in Update while settingsScreen is
    /// active.
    /// </summary>
    public AspectRatioFitter rectangleScreen;
    public GameObject settingsScreen;
    

    async void Start()
    {
        // The advanced information is filled in only when AccountManager.Settings.Exist() returns
        // true, because it reads the identity from the loaded settings.
        SetAdvancedInformation(AccountManager.Settings.Exist());
    }

    public static string GetOperatingSystem()
    {
        // Produces a single line such as "Win32NT x64 - " followed by the version string;
        // SetAdvancedInformation builds its own three-line variant.
        string is64b = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        return $"{Environment.OSVersion.Platform} {is64b} - {Environment.OSVersion.VersionString}";
    }

    public async void SetAdvancedInformation(bool set)
    {
        if (!set)
            return;
        // The short delay makes the rest of the method run as an async continuation rather than
        // synchronously inside the caller.
        await Task.Delay(1);

        txt_Id.text = AccountManager.settings.identity.id;
        string is64b = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        txt_OS.text = $"{Environment.OSVersion.Platform} {is64b}\n{Environment.OSVersion.VersionString}\n{Application.platform}";
        txt_SignedUp.text = AccountManager.settings.identity.signedUp;
        txt_Version.text = $"v{Application.version}";
        string ping = string.Empty;
        try
        {
            using Ping pingSender = new Ping();
            // Pings only the host part of the server URL; name resolution or platform failures
            // throw and are handled by the catch below.
            PingReply reply = await pingSender.SendPingAsync(new Uri(QuaroLia.Server("https://schoolapp-server.example/")).Host);

            ping = reply.Status == IPStatus.Success ? reply.RoundtripTime + "ms" : "not established";
            if (reply.Status == IPStatus.Success)
            {
                // Adds a quality word under the round-trip time, for example 45 ms gives
                // "45ms\nStable" and 250 ms gives "250ms\nUnstable".
                if (reply.RoundtripTime < 20)
                    ping += "\nLow";
                else if (reply.RoundtripTime < 100)
                    ping += "\nStable";
                else if (reply.RoundtripTime < 200)
                    ping += "\nHigh";
                else
                    ping += "\nUnstable";
            }
        }
        catch
        {
            // Any exception ends with the same text as an unsuccessful reply, so the connection
            // field is always written.
            ping = "not established";
        }

        txt_Connection.text = ping;
    }

    public void SetUpSettingsScreen()
    {
        AccountManager.Settings _settings = AccountManager.settings;

        ConfirmSubScreen.SetActive(false);
        txt_Error.text = string.Empty;
        txt_Success.text = string.Empty;

        // Only the stored level's label is coloured here; SavePermissionsState is where all three
        // labels are reset before one is highlighted again.
        if (_settings.userdata.permissionState == AccountManager.PermissionState.basic)
            txt_permissions_basic.color = colorSelected;
        if (_settings.userdata.permissionState == AccountManager.PermissionState.school)
            txt_permissions_school.color = colorSelected;
        if (_settings.userdata.permissionState == AccountManager.PermissionState.klasse)
            txt_permissions_class.color = colorSelected;

        SetUsername(_settings.userdata.username);
        SetKlasse(_settings.userdata.klasse);

        // Each toggle is switched on before its callback is called because SetPermissionsState,
        // SetAppearanceMode and SetLanguage return early when their toggle is off; the last two
        // also save the settings again.
        toggles_permission[(int)_settings.userdata.permissionState].isOn = true;
        SetPermissionsState((int)_settings.userdata.permissionState);
        toggles_appearance[(int)_settings.userdata.appearance].isOn = true;
        SetAppearanceMode((int)_settings.userdata.appearance);
        toggles_language[(int)_settings.userdata.language].isOn = true;
        SetLanguage((int)_settings.userdata.language);

        // The advanced information panel starts closed every time the screen is set up.
        toggle_advancedInformation.isOn = false;
    }

    /// <summary>
    /// Only previews a name as the input's placeholder and does not store it. A blank or
    /// whitespace-only name such as "  " trims to length 0 and shows "too short". A name with any
    /// character from illegalCharacters shows the invalid-characters message and leaves the
    /// placeholder unchanged.
    /// </summary>
    public void SetUsername(string username)
    {
        if (username.Trim().Length > 0)
        {
            foreach (char c in username.ToCharArray())
            {
                if (illegalCharacters.Contains(c))
                {
                    txt_username_description.text = LanguageManager.SetText("Benutzername enthält nicht erlaubte Zeichen", "Username contains invalid characters");
                    return;
                }
            }
            IF_Username_Placeholder.text = username;
            txt_username_description.text = LanguageManager.SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");
        }
        else
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername zu kurz", "Username too short");
            IF_Username_Placeholder.text = LanguageManager.SetText("Benutzername", "Username");
            return;
        }
    }

    /// <summary>
    /// Checks run in order: too short first, then illegal characters. On success the input is
    /// cleared and the name is shown, stored locally and saved before the server request is
    /// awaited.
    /// </summary>
    public async void SaveUsername(string username)
    {
        if (username.Trim().Length < 1)
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername zu kurz", "Username too short");
            return;
        }
        if (ContainsIllegalChars(username))
        {
            txt_username_description.text = LanguageManager.SetText("Benutzername enthält nicht erlaubte Zeichen", "Username contains invalid characters");
            return;
        }

        IF_Username.text = string.Empty;
        IF_Username_Placeholder.text = username;
        txt_username_description.text = LanguageManager.SetText("Das ist dein Name, mit dem wir dich ansprechen", "This will be the name we call you with. Be creative!");
        txt_username.text = username;
        AccountManager.settings.userdata.username = username;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);

        await WebManager.ModifyUserRequest(true, true, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.username, username));
        return;
    }

    /// <summary>
    /// A new list of eleven characters (quotes, braces, brackets, line breaks, backtick, backslash
    /// and percent) is built on every read.
    /// </summary>
    public static List<char> illegalCharacters
    {
        get
        {
            List<char> list = new List<char>();
            list.Add('\"');
            list.Add('\'');
            list.Add('{');
            list.Add('}');
            list.Add('[');
            list.Add(']');
            list.Add('\n');
            list.Add('\r');
            list.Add('`');
            list.Add('\\');
            list.Add('%');
            return list;
        }
    }

    public static bool ContainsIllegalChars(string str)
    {
        // True as soon as at least one character of the string is in illegalCharacters; an empty
        // string gives false.
        return str.ToCharArray().Where(x => illegalCharacters.Contains(x)).ToArray().Length > 0;
    }

    public void SetKlasse(string klasse)
    {
        // An empty class name shows the localized "Your Class" prompt instead.
        if (klasse.Length > 0)
        {
            IF_Klasse_Placeholder.text = klasse;
        }
        else
            IF_Klasse_Placeholder.text = LanguageManager.SetText("Deine Klasse", "Your Class");
    }

    public void SaveKlasse(string klasse)
    {
        IF_Klasse.text = string.Empty;
        IF_Klasse_Placeholder.text = klasse;
        // Clearing this flag makes VertretungsplanManager treat the plan as not loaded, so it is
        // fetched again for the new class.
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        AccountManager.settings.userdata.klasse = klasse;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    public void SetAppearanceMode(int appearance)
    {
        // The callback can also fire for a toggle that was just switched off; ignoring those lets
        // only the newly selected mode apply and save.
        if (!toggles_appearance[appearance].isOn) return;
        AppearanceManager.SetAppearance((AccountManager.AppearanceMode)appearance);
        // The main menu button sprites depend on the appearance, so they are refreshed after it
        // changes.
        SetMainMenuButtons();

        AccountManager.settings.userdata.appearance = (AccountManager.AppearanceMode)appearance;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    public void SetMainMenuButtons()
    {
        // If userdata is null, state is null, and every comparison below is false, which leaves
        // both gated buttons disabled with their disabled sprites.
        AccountManager.PermissionState? state = AccountManager.Settings.Get().userdata?.permissionState;

        bt_calculator.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);

        bt_vertretungsplan.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);
        // The >= checks rely on the enum values rising from basic through school to klasse, so
        // klasse enables both the Vertretungsplan and the school calendar buttons.
        bt_vertretungsplan.enabled = state >= AccountManager.PermissionState.school;
        img_vertretungsplan.sprite = state >= AccountManager.PermissionState.school ? image_btvetretungsplan_enabled : image_btvetretungsplan_disabled;

        bt_schoolcalendar.image.sprite = AppearanceManager.SetSprite(bt_lightMode, bt_darkMode);
        bt_schoolcalendar.enabled = state >= AccountManager.PermissionState.klasse;
        img_schoolcalendar.sprite = state >= AccountManager.PermissionState.klasse ? image_btschoolcalendar_enabled : image_btschoolcalendar_disabled;
    }

    public void SetLanguage(int language)
    {
        if (!toggles_language[language].isOn) return;
        // Returns before changing the language while no settings are loaded.
        if (AccountManager.settings == null) return;
        LanguageManager.SetLanguage((AccountManager.Languages)language);

        AccountManager.settings.userdata.language = (AccountManager.Languages)language;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    public void SetPermissionsState(int permissions)
    {
        // Only previews the choice: it resets the save button to the appearance's default colour
        // (keeping its alpha), clears the password and messages, and sets tempSelectedPermissions.
        // Nothing is stored here.
        if (!toggles_permission[permissions].isOn) return;

        Image_btSavePerms.color = AppearanceManager.SetColor(new Color(0f, 0f, 0f, Image_btSavePerms.color.a), new Color(1f, 1f, 1f, Image_btSavePerms.color.a));
        IF_Password.text = string.Empty;
        txt_Error.text = string.Empty;
        txt_Success.enabled = false;

        toggles_permission[permissions].isOn = true;
        if (permissions == (int)AccountManager.PermissionState.basic)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf allgemeine Funktionen der App", "Access to general features of SchoolApp");
            tempSelectedPermissions = AccountManager.PermissionState.basic;
        }

        if (permissions == (int)AccountManager.PermissionState.school)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf den Vertretungsplan", "Access to the Vertretungsplan");
            txt_permissions_password_description.text = LanguageManager.SetText("Das normale Vertretungsplan - Passwort", "The normal password of the Vertretungsplan");
            tempSelectedPermissions = AccountManager.PermissionState.school;
        }

        if (permissions == (int)AccountManager.PermissionState.klasse)
        {
            txt_permissions_description.text = LanguageManager.SetText("Zugriff auf den SchulKalender", "Access to the SchoolCalendar");
            txt_permissions_password_description.text = LanguageManager.SetText("Das klasseninterne Passwort", "The class intern password");
            tempSelectedPermissions = AccountManager.PermissionState.klasse;
        }

        // The password field appears only for a non-basic level above the stored one. For example,
        // with school stored, choosing klasse shows it, while choosing school or basic hides it,
        // since keeping or lowering the level needs no password.
        IF_Password.gameObject.SetActive(permissions > 0);
        if (permissions <= (int)AccountManager.settings.userdata.permissionState)
            IF_Password.gameObject.SetActive(false);
    }

    public async void SavePermissionsState()
    {
        txt_Error.text = LanguageManager.SetText("", "");
        txt_Success.enabled = false;
        // Only upgrades are password-checked. Keeping or lowering the level skips straight to the
        // commit below.
        if (tempSelectedPermissions > AccountManager.settings.userdata.permissionState)
        {
            string password = string.Empty;
            if (tempSelectedPermissions == AccountManager.PermissionState.school)
                password = (await WebManager.GetString(Password.UrlVertretungsplan)).Item2;
            if (tempSelectedPermissions == AccountManager.PermissionState.klasse)
                password = (await WebManager.GetString(Password.UrlSchoolCalendar)).Item2;
            if (Password.EncodeSha256(IF_Password.text) != password)
            {
                // On a mismatch the button turns red and the method returns, so neither the stored
                // level nor the server is changed.
                txt_Error.text = LanguageManager.SetText("Falsches Passwort", "Wrong password");
                Image_btSavePerms.color = new Color(1f, 0f, 0f, Image_btSavePerms.color.a);
                return;
            }
        }

        // Green button and success text only when the level actually changes; saving the same
        // level commits silently.
        if (tempSelectedPermissions != AccountManager.settings.userdata.permissionState)
        {
            Image_btSavePerms.color = new Color(0f, 1f, 0f, Image_btSavePerms.color.a);
            txt_Success.enabled = true;
        }

        // All three labels are first reset to the appearance's text colour so only the newly
        // committed level stays highlighted.
        txt_permissions_basic.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_school.color = AppearanceManager.SetColor(Color.black, Color.white);
        txt_permissions_class.color = AppearanceManager.SetColor(Color.black, Color.white);

        if (tempSelectedPermissions == AccountManager.PermissionState.basic)
            txt_permissions_basic.color = colorSelected;
        else if (tempSelectedPermissions == AccountManager.PermissionState.school)
            txt_permissions_school.color = colorSelected;
        else if (tempSelectedPermissions == AccountManager.PermissionState.klasse)
            txt_permissions_class.color = colorSelected;

        IF_Password.text = string.Empty;
        // The level is stored before SetMainMenuButtons runs because that method reads it back
        // through AccountManager.Settings.Get().
        AccountManager.settings.userdata.permissionState = tempSelectedPermissions;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
        SetMainMenuButtons();
        // The server receives the level as the integer value of the enum, written as a string.
        await WebManager.ModifyUserRequest(true, true, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.permission, ((int)tempSelectedPermissions).ToString()));

        return;
    }

    public void SaveAutostart(bool autostart)
    {
        // Uses the Windows Script Host COM library to create a .lnk shortcut in the user's Startup
        // folder, but only when none exists yet.
        if (autostart && !File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk")))
        {
            IWshShell3 wshShell = new WshShellClass();
            IWshShortcut shortcutFile = (IWshShortcut)wshShell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + Application.productName + ".lnk");
            // The target is derived from the data folder path by replacing "SchoolApp_Data" with
            // the executable name, for example "Folder/SchoolApp_Data" becomes
            // "Folder/SchoolApp.exe" when productName is SchoolApp.
            shortcutFile.TargetPath = Application.dataPath.Replace("SchoolApp_Data", Application.productName + ".exe");
            shortcutFile.Description = "Automatically launches SchoolApp when you start your computer to save you some clicks";
            shortcutFile.IconLocation = Path.Combine(Application.dataPath, @"ApplicationLogo.ico");
            // Working directory is the folder that holds the data folder, i.e. the executable's
            // folder.
            shortcutFile.WorkingDirectory = Directory.GetParent(Application.dataPath).FullName;
            shortcutFile.Save();
        }
        else if (!autostart && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Application.productName + ".lnk")))
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk"));
        }

        // The preference is stored whether or not a shortcut was created or deleted.
        AccountManager.settings.userdata.autoStart = autostart;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    public void SaveShowYesterday(bool showYesterday)
    {
        // Setting lastRefresh to DateTime.MinValue marks the calendar as never refreshed, so its
        // next time-span check will be exceeded and it rebuilds with the new option.
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.showYesterday = showYesterday;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveShowToday(bool showToday)
    {
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.showToday = showToday;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveCompactMode(bool compactMode)
    {
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.compactMode = compactMode;
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveMaxDays(float maxdays)
    {
        txt_maxDays.text = maxdays.ToString();
        CalendarManager.lastRefresh = DateTime.MinValue;
        // The label shows the raw slider value while the stored value is rounded; Math.Round
        // rounds halves to even, so 6.6 stores 7 and 2.5 stores 2.
        AccountManager.settings.schoolCalendar.maxDays = (int)Math.Round(maxdays);
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveMaxEvents(float maxevents)
    {
        txt_maxEvents.text = maxevents.ToString();
        CalendarManager.lastRefresh = DateTime.MinValue;
        AccountManager.settings.schoolCalendar.maxEvents = (int)Math.Round(maxevents);
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveRefreshTime(float time)
    {
        txt_refreshTimespan.text = time.ToString();
        // Unlike the other calendar options, this one leaves lastRefresh unchanged.
        AccountManager.settings.schoolCalendar.calendarRefreshTimeSpan = (int)Math.Round(time);
        AccountManager.Settings.Save(AccountManager.Settings.Type.schoolcalendar, false);
    }

    public void SaveFullVersion(bool fullVersion)
    {
        // Changing between full and reduced plan clears the loaded flag so the plan is fetched
        // again.
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        AccountManager.settings.vertretungsplan.fullVersion = fullVersion;
        AccountManager.Settings.Save(AccountManager.Settings.Type.vertretungsplan, false);
    }

    public void SaveFullScreen(bool fullscreen)
    {
        if (fullscreen)
        {
            // Fullscreen always uses 1920x1080 and shows the date/time panel and exit button.
            // Windowed mode uses 960x540 and hides both.
            Screen.SetResolution(1920, 1080, true);
            datetimeSubScreenScreen.SetActive(true);
            exitButton.SetActive(true);
        }
        else
        {
            Screen.SetResolution(960, 540, false);
            datetimeSubScreenScreen.SetActive(false);
            exitButton.SetActive(false);
        }
        AccountManager.settings.userdata.fullScreen = fullscreen;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    public void SaveCalculator_AutoCompletion(bool value)
    {
        AccountManager.settings.calculator.autoCompletion = value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator, false);
        return;
    }

    public void SaveCalculator_InsertVariables(bool value)
    {
        AccountManager.settings.calculator.insertVariables = value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator, false);
        return;
    }

    public void SaveCalculator_Decimals(float value)
    {
        // The label text comes from Result's formatting of the value, while the stored decimal
        // count is the rounded integer.
        txt_decimals.text = new Result(value).s;
        AccountManager.settings.calculator.decimals = (int)Math.Round(value);
        AccountManager.Settings.Save(AccountManager.Settings.Type.calculator, false);
        return;
    }

    void Update()
    {
        if (settingsScreen.activeSelf)
            rectangleScreen.aspectRatio = (float)Screen.width / Screen.height;
    }

    public void SetAscpectRatio()
    {
        // Keeps the width and derives a height of about 16:9; a width of 1280 gives 1280 / 1.777 =
        // 720.3, rounded to 720.
        Screen.SetResolution(Screen.width, (int)Mathf.Round(Screen.width / 1.777f), false);
    }

    public void Screen_SetZoom(float value)
    {
        // Only the label follows the slider live; the zoom is applied when Screen_SaveZoom runs.
        txt_zoom.text = value.ToString();
    }

    public void Screen_SaveZoom()
    {
        // The factor is 100 divided by the slider value. A value of 125 gives 0.8 and a reference
        // resolution of 1536x864, so higher values shrink the reference resolution and make the UI
        // appear larger.
        float result = 10000f / slider_Zoom.value / 100f;
        canvas.referenceResolution = new Vector2(1920f * result, 1080f * result);

        AccountManager.settings.userdata.zoom = slider_Zoom.value;
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);
    }

    IEnumerator WaitForEnter()
    {
        // Waits for a single press of Return, then commits the pending permission level once.
        yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Return));
        SavePermissionsState();
    }
}
