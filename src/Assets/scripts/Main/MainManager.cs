/*
 * Acts as the startup controller for the app's main scene: on Awake it sets which screens are
 * visible, hands UI references to the static ExceptionHandler and LoadingHandler, loads stored
 * settings, checks for updates, and then either applies the settings to the settings UI or opens
 * the welcome screen for a first run. Start then reports online status to the server, shows news,
 * downloads tip and fun-fact texts, and begins two endless loops: a clock label and a random
 * information popup. Many calls share the static AccountManager.settings object, which Awake fills
 * before the rest of the code reads it. Update and connection problems are shown as popups built
 * from PopUpData and passed to ExceptionHandler.ShowPopUp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SpecialFolder = System.Environment.SpecialFolder;
using static UpdateManager;
using static AccountManager;
using static WebManager;
using static LoadingHandler;
using static ExceptionHandler;
using Random = System.Random;
using Version = UpdateManager.Version;

public class MainManager : MonoBehaviour
{
    /// <summary>
    /// Serves as the parent for the information popups created in ShowInformation, and its
    /// GameObject is handed to ExceptionHandler.
    /// </summary>
    public CanvasScaler canvas;

    [Header("Screens")]
    public GameObject mainMenuScreen;
    public GameObject schoolcalendarScreen, vertretungsplanScreen, settingsScreen;
    public GameObject welcomeScreen, calculatorScreen, datetimeSubScreenScreen, autoUpdateScreen, oberstufenBeraterScreen,creditsScreen, exitButton;
    public GameObject descriptionScreen;
    public GameObject loadingScreen;
    /// <summary>
    /// Template object cloned once per information popup; the template itself is never displayed
    /// directly.
    /// </summary>
    public PopUp informationPopUp;

    [Header("SchoolCalendarScreens")]
    public GameObject calendar_NewEventScreen;
    public GameObject calendar_EventInformationScreen;
    public GameObject calendar_EventSubjectScreen, calendar_EventTypeScreen;

    [Header("ErrorScreen")]
    public GameObject errorScreen;
    public GameObject popUpScreen;
    public Button errorScreenTrigger;
    public TextMeshProUGUI txt_infoTitle;
    public TextMeshProUGUI txt_infoMessage,txt_exceptionMessage;
    public Button bt_actionProceed;public TextMeshProUGUI txt_buttonProceed;
    public Button bt_actionOptional;
    public TextMeshProUGUI txt_buttonOptional;
    
    [Header("CreditScreen")]
    public GameObject ScrollScreen;
    public GameObject CreditsScreen;
    public GameObject DatenschutzerklärungScreen;

    [Header("Texts")]
    public TextMeshProUGUI txt_datetime; 
    public TextMeshProUGUI txt_updateState;

    [Header("Buttons")]
    public Button bt_calculator;
    public Button bt_vertretungsplan, bt_schoolcalendar;

    [Header("Toogle")]
    public Toggle toggle_autostart;
    public Toggle toggle_showyesterday, toggle_showtoday, toggle_compactMode;
    public Toggle toggle_fullVersion;
    public Toggle toggle_fullScreen;
    public Toggle toggle_autoCompletion, toggle_insertVariables;

    [Header("Slider")]
    public Slider slider_maxDays;
    public Slider slider_maxEvents, slider_refreshTime, slider_decimals, slider_zoom;

    [Header("Scripts")]
    public AccountManager accountManager;
    public LanguageManager lanManager;
    public AppearanceManager appearanceManager;
    /// <summary>
    /// Unity does not wait for this async void method: it returns to the engine at the first
    /// pending await, so Start can begin before CheckForUpdates, CheckSettings and LoadSettings
    /// have finished.
    /// </summary>
    private async void Awake()
    {
        // Gives settings a full default value while screens and handlers are wired up, before
        // Settings.Get replaces it further down.
        settings = Settings.Default(Settings.Type.all);

        mainMenuScreen.SetActive(true);
        schoolcalendarScreen.SetActive(false);
        vertretungsplanScreen.SetActive(false);
        settingsScreen.SetActive(false);
        welcomeScreen.SetActive(false);
        datetimeSubScreenScreen.SetActive(false);
        exitButton.SetActive(false);
        autoUpdateScreen.SetActive(false);
        creditsScreen.SetActive(false);
        oberstufenBeraterScreen.SetActive(false);
        calculatorScreen.SetActive(false);
        loadingScreen.SetActive(false);

        calendar_EventInformationScreen.SetActive(false);
        calendar_NewEventScreen.SetActive(false);
        calendar_EventSubjectScreen.SetActive(false);
        calendar_EventTypeScreen.SetActive(false);

        // ScrollScreen and CreditsScreen start visible and the privacy screen hidden, but all
        // three sit under creditsScreen, which is switched off above.
        ScrollScreen.SetActive(true);
        CreditsScreen.SetActive(true);
        DatenschutzerklärungScreen.SetActive(false);

        #region Exception Handler
            // These static references must be set before CheckForUpdates or CheckSettings call
            // ExceptionHandler.ShowPopUp, because the popups are built from these objects.
            ExceptionHandler.errorScreen = errorScreen;
            ExceptionHandler.popUpScreen = popUpScreen;

            ExceptionHandler.canvas = canvas.gameObject;

            ExceptionHandler.txt_infoTitle = txt_infoTitle;
            ExceptionHandler.txt_infoMessage = txt_infoMessage;
            ExceptionHandler.txt_exceptionMessage = txt_exceptionMessage;

            ExceptionHandler.txt_buttonOptional = txt_buttonOptional;
            ExceptionHandler.bt_actionOptional = bt_actionOptional;

            ExceptionHandler.txt_buttonProceed = txt_buttonProceed;
            ExceptionHandler.bt_actionProceed = bt_actionProceed;

            ExceptionHandler.errorScreenTrigger = errorScreenTrigger;
        #endregion

        #region Loading Handler
            LoadingHandler.loadingScreen = loadingScreen;
        #endregion

        // Both main-menu buttons start disabled; nothing in this class turns them back on.
        bt_vertretungsplan.enabled = false;
        bt_schoolcalendar.enabled = false;

        settings = Settings.Get();
        // The token header is added only for registered users and before the awaited requests
        // below, so those requests already send it.
        if(Settings.Registered())
            client.DefaultRequestHeaders.Add("token", GenerateToken());
        await CheckForUpdates();

        if (Settings.Exist())
        {
            await CheckSettings();
            LoadSettings();
            
        }
        else
        {
            // First run with no stored settings: the main menu is swapped for the welcome screen,
            // and LoadSettings is skipped.
            welcomeScreen.SetActive(true);
            mainMenuScreen.SetActive(false);
            accountManager.SetUpWelcomeScreen();

            // New users get a 960×540 window; the false argument means it is not full screen.
            Screen.SetResolution(960, 540, false);
        }
    }

    /// <summary>
    /// Each list holds two string arrays indexed by the language enum's integer value;
    /// GetInformationTexts stores the German text at index 0 and the English text at index 1. The
    /// _0 lists start as two empty arrays, and only the _1 and _2 lists are replaced with
    /// downloaded text.
    /// </summary>
    private List<string[]> funfact_0 = new List<string[]>(new string[][] { new string[] { }, new string[] { } }), funfact_1 = new List<string[]>(new string[][] { new string[] { }, new string[] { } }), funfact_2 = new List<string[]>(new string[][] { new string[] { }, new string[] { } });
    private List<string[]> tipp_0 = new List<string[]>(new string[][] { new string[] { }, new string[] { } }), tipp_1 = new List<string[]>(new string[][] { new string[] { }, new string[] { } }), tipp_2 = new List<string[]>(new string[][] { new string[] { }, new string[] { } });

    /// <summary>
    /// Runs after Awake yields. It tags placeholder UI, starts the clock, reports the user as
    /// online, then awaits the update check and the text download before starting the information
    /// loop.
    /// </summary>
    private async void Start()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so placeholders on hidden screens
        // get their description too.
        foreach (RectTransform rectTransform in Resources.FindObjectsOfTypeAll<RectTransform>())
        {
            if (rectTransform.tag == "AvailableSoon")
            {
                // An existing GameobjectDescription is kept; a new one is added only when none is
                // present.
                if(!rectTransform.gameObject.TryGetComponent(out GameobjectDescription _description))
                {
                    GameobjectDescription newDescription = rectTransform.gameObject.AddComponent<GameobjectDescription>();
                    newDescription.txtDeutsch = "Bald verfügbar";
                    newDescription.txtEnglisch = "Available soon";
                }
            }   
        }
        // Started without await, so the loop runs in the background for the whole session.
        UpdateDatetime();
        if (Settings.Exist())
        {
            // The quit handler is registered only if settings existed at startup, and it checks
            // again at quit time before saving; the last-online update is sent either way.
            Application.quitting += async () =>
            {
                if (Settings.Exist())
                {
                    Settings.Save(Settings.Type.all, false);
                }
                await ModifyUserRequest(false, false, new ModifyUserRequestParameter(ModifyUserRequestParameterName.lastonline, FormatDatetime()));
            };
            // Sends the current time as last-online and also the operating system once per launch.
            await ModifyUserRequest(false, false, new ModifyUserRequestParameter(ModifyUserRequestParameterName.lastonline, FormatDatetime()), new ModifyUserRequestParameter(ModifyUserRequestParameterName.os, SettingsManager.GetOperatingSystem()));
        }
        (Version.Difference difference, Version.Elements elements, Version source) version_source = await UpdateAvailable();
        // News is handled only for users with settings and only when the installed version is not
        // older than the published one.
        if(Settings.Exist() && version_source.difference != Version.Difference.older)
            await HandleNews();
        // The texts are downloaded before the first ShowInformation round, so that round can
        // already draw on them.
        await GetInformationTexts();
        ShowInformation();
    }

    /// <summary>
    /// Returns early when HandleNewVersion reports true, or when the installed version is not older
    /// than the published one. Otherwise it shows one of two update popups.
    /// </summary>
    public async Task CheckForUpdates()
    {
        if (await UpdateManager.HandleNewVersion())
            return;

        txt_updateState.text = "Searching for Updates";
        var version_source = await UpdateManager.UpdateAvailable();
        if (version_source.difference != Version.Difference.older)
            return;

        // The Version.Elements values are compared by enum order: a difference ranked below build
        // gets a popup with no second button, so Update is the only choice offered.
        if (version_source.elements < Version.Elements.build)
        {
            var popUp = new PopUpData(
                title: LanguageManager.SetText("Update verfügbar", "Update available"),
                description:LanguageManager.SetText("Gute Nachrichten! Eine neue Version von SchoolApp mit coolen neuen Funktionen und Fixes ist verfügbar. Du musst SchoolApp aktualisieren, um sie weiter zu benutzen",
                "Good news! A new version of SchoolApp and many awesome new features and fixes is available. In order to use SchoolApp you need to update it"),
                color: PopUpData.Type.blue,
                btLeft: LanguageManager.SetText("Aktualisieren", "Update"),
                actionLeft: async () => { await UpdateManager.DownloadUpdates(); },
                showRight: false);
            ExceptionHandler.ShowPopUp(popUp);
        }
        else
        {
            // A build-level difference only: the popup offers Update plus an Ignore button.
            var popUp_2 = new PopUpData(title: LanguageManager.SetText("Update verfügbar", "Update available"),
                description: LanguageManager.SetText("Hey, hast du in letzter Zeit nervende Bugs oder Probleme gehabt? Wir haben gerade ein paar Fixes gemacht um diesen hoffentlich ein Ende zu setzen!\nDu musst SchoolApp nicht dringend updaten, aber wir empfehlen dir immer auf dem neuesten Stand zu bleiben, sodass du nichts verpasst.",
                "Hey, have you experienced some weird bugs and issues in the past? Well, we just made some fixes to hopefully put an end to all the trouble!\nYou don't necessarily need to update SchoolApp, but we strongly encourage you to stay up to date with the latest stable version so you don't miss out on anything."),
                color: PopUpData.Type.blue,
                btLeft: LanguageManager.SetText("Aktualisieren", "Update"),
                actionLeft: async () => { await UpdateManager.DownloadUpdates(); },
                showRight: true,
                LanguageManager.SetText("Ignorieren", "Ignore"));
            ExceptionHandler.ShowPopUp(popUp_2);
        }
    }

    /// <summary>
    /// Shows a confirm popup whose Update action calls DownloadUpdates with no version check.
    /// </summary>
    public void ForceUpdate()
    {
        var popUp = new PopUpData(
            title: LanguageManager.SetText("Update erzwingen", "Force Update"),
            description: LanguageManager.SetText("SchoolApp wird die neueste Version installieren, egal ob diese mit der jetztigen übereinstimmt. Du solltest diese Aktion nur nach Absprache mit einem Entwickler ausführen!",
            "SchoolApp will install its latest version, regardless of already being up to date. You should only execute this action in consultation with a developer!"),
            color: PopUpData.Type.blue,
            btLeft: LanguageManager.SetText("Aktualisieren", "Update"),
            actionLeft: async () => { await UpdateManager.DownloadUpdates(); },
            showRight: true,
            LanguageManager.SetText("Abbrechen", "Cancel"));
        ExceptionHandler.ShowPopUp(popUp);
    }

    #region UpdateInformation
        /// <summary>
        /// Refreshes the clock label, then sleeps until the next full minute. At 10:15:42 it waits
        /// (60 − 42) × 1000 = 18000 ms. Because Second is 0–59, the delay is always 1 to 60 seconds
        /// and never zero.
        /// </summary>
        private async Task UpdateDatetime()
        {
            while(true)
            {
                txt_datetime.text = DateTime.Now.ToShortTimeString() + "\n" +DateTime.Today.ToLongDateString();
                await Task.Delay(((60-DateTime.Now.Second) * 1000));
            }
        }
    #endregion

    #region Functionalitys
        /// <summary>
        /// Refreshes the username and permission level from the server. If the request fails, the
        /// permission drops to basic, is saved, and a connection-failed popup is shown; the stored
        /// username is left as it was.
        /// </summary>
        public async Task CheckSettings()
        {
            var (request, userdata) = await GetUserRequest();

            if(request.status.requestSuccess)
            {
                // The server's numeric permission is cast straight to PermissionState, so the
                // server's numbers must match the enum values.
                settings.userdata.permissionState = (PermissionState)userdata.permission;
                settings.userdata.username = userdata.username;
                Settings.Save(Settings.Type.userdata, false);
            }
            else
            {
                settings.userdata.permissionState = PermissionState.basic;
                Settings.Save(Settings.Type.userdata, false);
                var popUp = new PopUpData(title: LanguageManager.SetText("Verbindung fehlgeschlagen", "Connection failed"),
                    description: LanguageManager.SetText("Deine Einstellungen konnten nicht geladen werden.\nÜberprüfe deine Internetverbindung und probiere es erneut.",
                    "Your settings could not be loaded.\nCheck your connection to the internet and try again later."),
                    color: PopUpData.Type.red,
                    details: "");
                ExceptionHandler.ShowPopUp(popUp);
            }
        }

        /// <summary>
        /// Copies the stored settings into the UI. It needs a SettingsManager in the scene;
        /// FindObjectOfType only finds active objects.
        /// </summary>
        public void LoadSettings()
        {
            SettingsManager settingsManager = FindObjectOfType<SettingsManager>();

            settingsManager.SaveUsername(settings.userdata.username);

            // Each toggle array is indexed by the enum's integer value, so it needs one entry for
            // every value of that enum.
            settingsManager.toggles_language[(int)settings.userdata.language].isOn = true;
            settingsManager.toggles_appearance[(int)settings.userdata.appearance].isOn = true;
            settingsManager.toggles_permission[(int)settings.userdata.permissionState].isOn = true;

            settingsManager.SetLanguage((int)settings.userdata.language);
            settingsManager.SetAppearanceMode((int)settings.userdata.appearance);
            settingsManager.SetMainMenuButtons();
            settingsManager.SaveFullScreen(settings.userdata.fullScreen);
            // Autostart is read from whether a shortcut named after the product exists in the
            // user's Startup folder, and that result overwrites the stored autoStart value.
            toggle_autostart.isOn = File.Exists(Path.Combine((Environment.GetFolderPath(SpecialFolder.Startup)), Application.productName + ".lnk"));
            settings.userdata.autoStart = toggle_autostart.isOn;

            this.toggle_showtoday.isOn = settings.schoolCalendar.showToday;
            this.toggle_showyesterday.isOn = settings.schoolCalendar.showYesterday;
            this.toggle_compactMode.isOn = settings.schoolCalendar.compactMode;
            this.toggle_fullVersion.isOn = settings.vertretungsplan.fullVersion;
            this.toggle_fullScreen.isOn = settings.userdata.fullScreen;
            this.toggle_autoCompletion.isOn = settings.calculator.autoCompletion;
            this.toggle_insertVariables.isOn = settings.calculator.insertVariables;

            this.slider_maxDays.value = settings.schoolCalendar.maxDays;
            this.slider_maxEvents.value = settings.schoolCalendar.maxEvents;
            this.slider_refreshTime.value = settings.schoolCalendar.calendarRefreshTimeSpan;
            this.slider_decimals.value = settings.calculator.decimals;
            this.slider_zoom.value = settings.userdata.zoom;
            // Runs after slider_zoom has been given the stored zoom value.
            settingsManager.Screen_SaveZoom();
        }
    #endregion

    #region Quitting
        public void Quit()
        {
            Application.Quit();
        }
    #endregion

    // InfromationBoxes
        public async Task ShowInformation()
        {
            if (mainMenuScreen.activeSelf == false)
            {
                await Task.Delay(20000);
                ShowInformation();
                return;
            }
            List<string[]> strings = new List<string[]>();

            string preText = string.Empty;

            int language = (int)AccountManager.settings.userdata.language;
            int permissionState = (int)AccountManager.settings.userdata.permissionState;
            
            List<string> stringList;
            // Next(0, 2) returns 0 or 1, so tips and fun facts each have an equal chance.
            switch (new Random().Next(0, 2))
            {
                case 0:
                    // More text becomes available as permission rises. For example, a user at
                    // school level with language index 1 draws from tipp_0[1] and tipp_1[1], but
                    // not from tipp_2[1].
                    strings.Add(tipp_0[language]); if (permissionState >= (int)PermissionState.school) { strings.Add(tipp_1[language]); } if (permissionState >= (int)PermissionState.klasse) { strings.Add(tipp_2[language]); }
                    preText = "Tipp:";
                    break;
                case 1:
                    strings.Add(funfact_0[language]); if (permissionState >= (int)PermissionState.school) { strings.Add(funfact_1[language]); } if (permissionState >= (int)PermissionState.klasse) { strings.Add(funfact_2[language]); }
                    preText = "Fun fact:";
                    break;
            }

            stringList = new List<string>();
            foreach (string[] stringArray in strings)
            {
                foreach (string @string in stringArray)
                {
                    // Blank and whitespace-only entries are dropped, including the empty entries
                    // that Split produces from a trailing or doubled ';'.
                    if (@string.Trim().Length > 0) stringList.Add(@string);
                }
            }
            // When no text is available, no popup appears, but the loop still schedules its next
            // round.
            if (stringList.Count > 0)
            {
                int index = new Random().Next(0, stringList.Count);
                
                // A fresh copy of the template is placed under the canvas each time.
                var popUp = Instantiate(informationPopUp.gameObject.transform, canvas.transform).gameObject.GetComponent<PopUp>();
                popUp.DisplayInformation(new InformationData(preText, stringList[index], _stay : false, _destroy : 7));
            }

            // Next's upper bound is exclusive, so the wait is 60 to 119 whole seconds.
            await Task.Delay(new Random().Next(60, 120) * 1000);
            ShowInformation();
        }

        /// <summary>
        /// Replaces the level 1 and level 2 tip and fun-fact lists with text downloaded from the
        /// website. With no internet, it returns at once and the previous lists stay.
        /// </summary>
        public async Task GetInformationTexts()
        {
            if (!InternetAvailability()) { return; }
            string funfactPath = QuaroLia.websiteUrl + "assets/texts/funfacts/";
            string tippPath = QuaroLia.websiteUrl + "assets/texts/tipps/";

            // The eight files are fetched one after another; each file holds entries separated by
            // ';'.
            var funfact_1_german_array = await WebManager.GetString(funfactPath + "1-german.txt"); var funfact_2_german_array = await WebManager.GetString(funfactPath + "2-german.txt");
            var funfact_1_english_array = await WebManager.GetString(funfactPath + "1-english.txt"); var funfact_2_english_array = await WebManager.GetString(funfactPath + "2-english.txt");

            var tipp_1_german_array = await WebManager.GetString(tippPath + "1-german.txt"); var tipp_2_german_array = await WebManager.GetString(tippPath + "2-german.txt");
            var tipp_1_english_array = await WebManager.GetString(tippPath + "1-english.txt"); var tipp_2_english_array = await WebManager.GetString(tippPath + "2-english.txt");

            // German goes to index 0 and English to index 1, matching the language index used in
            // ShowInformation.
            funfact_1 = new List<string[]> { funfact_1_german_array.value.Split(';'), funfact_1_english_array.value.Split(';') };
            funfact_2 = new List<string[]> { funfact_2_german_array.value.Split(';'), funfact_2_english_array.value.Split(';') };

            tipp_1 = new List<string[]> { tipp_1_german_array.value.Split(';'), tipp_1_english_array.value.Split(';')};
            tipp_2 = new List<string[]> { tipp_2_german_array.value.Split(';'), tipp_2_english_array.value.Split(';')};
        }
}
