/*
 * Drives the settings screen through App, checking what SetUpSettingsScreen shows, the username
 * preview, and options that must be saved, applied to other screens and read back after
 * app.Restart. Loops over restart false and true run the same checks first in the running app and
 * then after a restart. Two tests touch process-wide state, the working directory and the static
 * vertretungsplanIsLoaded flag; the autostart test restores the directory in finally.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class SettingsScreenTests
{
    [Fact]
    public void SettingsScreenShowsTheSavedSettings_AndPreviewsTheUsername()
    {
        // The user is registered with a class and server permission 1, and colorSelected marks the
        // chosen permission label.
        App app = App.Registered(s => s.userdata.klasse = "10b", "Ben", permission: 1).Start();
        SettingsManager settings = app.Settings;
        settings.colorSelected = Color.red;
        AccountManager.settings.userdata.appearance = AccountManager.AppearanceMode.darkmode;
        AccountManager.settings.userdata.language = AccountManager.Languages.english;
        // Appearance and language are changed only in memory. SetUpSettingsScreen overrides the
        // typed name, permission toggle and advanced toggle: the toggles follow the stored
        // settings (school, dark mode and English, each at index 1), and advanced information goes
        // off.
        app.Run("type IF_Username Al", "set toggles_permission_0 true", "set toggle_advancedInformation true", "call SettingsManager.SetUpSettingsScreen");

        Assert.Equal(Color.red, settings.txt_permissions_school.color);
        Assert.NotEqual(Color.red, settings.txt_permissions_basic.color);
        Assert.Equal(("Ben", "10b"), (settings.IF_Username_Placeholder.text, settings.IF_Klasse_Placeholder.text));
        Assert.True(settings.toggles_permission[1].isOn && settings.toggles_appearance[1].isOn && settings.toggles_language[1].isOn);
        Assert.False(settings.toggle_advancedInformation.isOn);

        // An empty field gives the too-short message and the default placeholder. A valid name
        // shows the hint and becomes the placeholder preview.
        app.Run("set IF_Username");
        Assert.Equal(("Username too short", "Username"), (settings.txt_username_description.text, settings.IF_Username_Placeholder.text));
        app.Run("set IF_Username Carla");
        Assert.Equal(("This will be the name we call you with. Be creative!", "Carla"), (settings.txt_username_description.text, settings.IF_Username_Placeholder.text));
        foreach (char illegal in SettingsManager.illegalCharacters)
        {
            // The field is reset to a valid name before each illegal character, so every change
            // raises a fresh check. The preview keeps the last valid name.
            settings.IF_Username.text = "Carla";
            settings.IF_Username.text = "Carla" + illegal;
            Assert.Equal(("Username contains invalid characters", "Carla"), (settings.txt_username_description.text, settings.IF_Username_Placeholder.text));
        }
    }

    [Fact]
    public void ClassAppearanceAndLanguage_ApplyEverywhere_AndAreBackAfterRestart()
    {
        App app = App.Registered().Start();
        // A standalone object with Appearance_Text and Language shows that appearance and language
        // changes reach objects outside the settings screen.
        GameObject title = new GameObject("title");
        TextMeshProUGUI text = title.AddComponent<TextMeshProUGUI>();
        title.AddComponent<Appearance_Text>().darkMode = Color.red;
        Language language = title.AddComponent<Language>();
        (language.deutsch, language.englisch) = ("Klasse", "Class");

        app.Run("type IF_Klasse 10b");
        Assert.Equal("10b", app.Settings.IF_Klasse_Placeholder.text);
        VertretungsplanManager.vertretungsplanIsLoaded = true;
        // Saving the class clears the field, keeps the class as placeholder and marks the
        // vertretungsplan as not loaded.
        app.Run("call SettingsManager.SaveKlasse 10b");
        Assert.Equal(("", "10b"), (app.Settings.IF_Klasse.text, app.Settings.IF_Klasse_Placeholder.text));
        Assert.False(VertretungsplanManager.vertretungsplanIsLoaded);

        // The circle screen is rebuilt after the switch to English, and its label at child 2 must
        // then contain Perimeter.
        app.Run("call CalculationManager.BuildCalculationInputGroup 2", "set toggles_appearance_1 true");
        Assert.Equal(AccountManager.AppearanceMode.darkmode, AccountManager.Settings.Get().userdata.appearance);
        app.Run("set toggles_language_1 true", "call CalculationManager.BuildCalculationInputGroup 2");
        Assert.Equal(AccountManager.Languages.english, AccountManager.Settings.Get().userdata.language);
        Assert.Equal(Color.red, text.color);
        Assert.Equal("Class", text.text);
        Assert.Contains("Perimeter", app.scene.Find<TextMeshProUGUI>("calculationInputGroup/2/label").text);

        // The same checks run in the running app and after a restart: class, toggles, the dark
        // sprite on main buttons and English text lookup.
        foreach (bool restart in new[] { false, true })
        {
            if (restart) app = app.Restart();
            app.Run("call SettingsManager.SetUpSettingsScreen");
            Assert.Equal("10b", app.Settings.IF_Klasse_Placeholder.text);
            Assert.True(app.Settings.toggles_appearance[1].isOn && app.Settings.toggles_language[1].isOn);
            Assert.Same(app.Settings.bt_darkMode, app.Main.bt_calculator.image.sprite);
            Assert.Same(app.Settings.bt_darkMode, app.Main.bt_vertretungsplan.image.sprite);
            Assert.Equal("Class", LanguageManager.SetText("Klasse", "Class"));
        }
    }

    [Fact]
    public void Autostart_MakesAndRemovesTheStartupShortcut_WhichTheNextStartReads()
    {
        string workingDirectory = Environment.CurrentDirectory;
        string startup = Path.Combine(Path.GetTempPath(), "schoolapp-startup-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(startup);
        // The shortcut is expected in the current directory, so the test points that at a fresh
        // temporary folder and restores and deletes it in finally.
        Environment.CurrentDirectory = startup;
        try
        {
            App app = App.Registered().Start();
            string shortcut = Path.Combine(startup, "SchoolApp.lnk");

            app.Run("set toggle_autostart true");
            // The shortcut text must target SchoolApp.exe in the folder above the data path; after
            // restart the toggle and the saved flag are on.
            Assert.Contains("Target=" + Path.Combine(Path.GetDirectoryName(app.dataPath), "SchoolApp.exe"), File.ReadAllText(shortcut));
            app = app.Restart();
            Assert.True(app.Main.toggle_autostart.isOn && AccountManager.settings.userdata.autoStart);

            // Turning autostart off deletes the shortcut, and the restart shows it off.
            app.Run("set toggle_autostart false");
            Assert.False(File.Exists(shortcut));
            app = app.Restart();
            Assert.False(app.Main.toggle_autostart.isOn || AccountManager.settings.userdata.autoStart);
        }
        finally
        {
            Environment.CurrentDirectory = workingDirectory;
            Directory.Delete(startup, true);
        }
    }

    [Fact]
    public void CalendarVertretungsplanAndCalculatorOptions_AreSavedWithTheirTexts_AndDecimalsRoundTheGeometryScreens()
    {
        App app = App.Registered().Start();
        VertretungsplanManager.vertretungsplanIsLoaded = true;
        // At least one of these options resets vertretungsplanIsLoaded.
        app.Run("set toggle_showyesterday true", "set toggle_showtoday false", "set toggle_compactMode true", "set slider_maxDays 7", "set slider_maxEvents 5",
            "set slider_refreshTime 30", "set toggle_fullVersion true", "set toggle_autoCompletion false", "set toggle_insertVariables false", "set slider_decimals 1");
        Assert.False(VertretungsplanManager.vertretungsplanIsLoaded);

        // With one decimal, a circle of radius 1 shows circumference 2π as 6.3. The expected text
        // is built with the same rounding and ToString.
        app.Run("call CalculationManager.BuildCalculationInputGroup 2", "type calculationInputGroup/0 1", "call CalculationManager.Calculate");
        Assert.Equal(Math.Round(2 * Math.PI, 1).ToString(), app.scene.Find<TMP_InputField>("calculationInputGroup/2").text);

        foreach (bool restart in new[] { false, true })
        {
            if (restart) app = app.Restart();
            AccountManager.Settings s = AccountManager.Settings.Get();
            // After each start the saved values, the main-screen toggles and the settings labels
            // all match what was set.
            Assert.Equal((true, false, true, 7, 5, 30), (s.schoolCalendar.showYesterday, s.schoolCalendar.showToday, s.schoolCalendar.compactMode, s.schoolCalendar.maxDays, s.schoolCalendar.maxEvents, s.schoolCalendar.calendarRefreshTimeSpan));
            Assert.Equal((true, false, false, 1), (s.vertretungsplan.fullVersion, s.calculator.autoCompletion, s.calculator.insertVariables, s.calculator.decimals));
            MainManager main = app.Main;
            Assert.Equal((true, false, true, true, false, false), (main.toggle_showyesterday.isOn, main.toggle_showtoday.isOn, main.toggle_compactMode.isOn, main.toggle_fullVersion.isOn, main.toggle_autoCompletion.isOn, main.toggle_insertVariables.isOn));
            SettingsManager settings = app.Settings;
            Assert.Equal(("7", "5", "30", "1"), (settings.txt_maxDays.text, settings.txt_maxEvents.text, settings.txt_refreshTimespan.text, settings.txt_decimals.text));
        }
    }

    [Fact]
    public void FullScreenAspectRatioAndZoom_ApplyToTheScreen_AndAreBackAfterRestart()
    {
        App app = App.Registered().Start();
        app.Run("set toggle_fullScreen true");
        // Full screen gives 1920x1080 and shows the date and time subscreen and the exit button;
        // windowed gives 960x540 and hides both.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(app.Main.datetimeSubScreenScreen.activeSelf && app.Main.exitButton.activeSelf);
        app.Run("set toggle_fullScreen false");
        Assert.Equal((960, 540, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.False(app.Main.datetimeSubScreenScreen.activeSelf || app.Main.exitButton.activeSelf);

        Screen.SetResolution(1000, 700, false);
        // SetAscpectRatio keeps the width and sets a 16:9 height: 1000 × 9 / 16 = 562.5, and the
        // screen ends at 563.
        app.Run("call SettingsManager.SetAscpectRatio");
        Assert.Equal((1000, 563), (Screen.width, Screen.height));
        app.Main.settingsScreen.SetActive(true);
        // With the settings screen active, a 1200x600 window updates rectangleScreen's aspect
        // ratio to 2 after a short wait.
        Screen.SetResolution(1200, 600, false);
        app.Run("wait 0.05");
        Assert.Equal(2f, app.Settings.rectangleScreen.aspectRatio);

        // Zoom 125 divides 1920x1080 by 1.25, giving the reference resolution 1536x864, which must
        // survive a restart along with full screen.
        app.Run("set slider_zoom 125", "call SettingsManager.Screen_SaveZoom", "set toggle_fullScreen true");
        foreach (bool restart in new[] { false, true })
        {
            if (restart) app = app.Restart();
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.True(app.Main.toggle_fullScreen.isOn && app.Main.datetimeSubScreenScreen.activeSelf && app.Main.exitButton.activeSelf);
            Assert.Equal(("125", 125f), (app.Settings.txt_zoom.text, app.Main.slider_zoom.value));
            Assert.Equal((1536f, 864f), (app.Settings.canvas.referenceResolution.x, app.Settings.canvas.referenceResolution.y));
        }
    }
}
