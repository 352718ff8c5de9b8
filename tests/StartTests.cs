/*
 * Start-up tests drive the app through the App helper. Each test builds an App, either fresh or
 * with registered saved settings, and calls Start to run frames until start-up is done. It then
 * reads screens and widgets or sends typed commands through Run. The tests cover which screen
 * appears first, how saved settings reach toggles and sliders, description labels, pop-ups and
 * error reports sent to the server, network failures, zoom by scrolling, and saving on quit.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheWelcomeScreenAlone()
    {
        // new App() writes no saved settings, so this is a first start and Start returns once the
        // welcome screen is active.
        App app = new App().Start();

        Assert.True(app.Main.welcomeScreen.activeSelf);
        Assert.False(app.Main.mainMenuScreen.activeSelf);
        Assert.Equal("What should we call you?", app.scene.Find<TextMeshProUGUI>("txt_WelcomeUsernameDescription").text);
        // The App constructor set 1920x1080, so a first start is expected to change the window to
        // 960x540.
        Assert.Equal((960, 540), (UnityEngine.Screen.width, UnityEngine.Screen.height));
    }

    [Fact]
    public void StartWithSavedSettingsPutsThemOnTheMainMenuAndSettingsScreen()
    {
        // Registered adds the user on the test server and saves settings with the same id. The
        // lambda edits those settings before they are written to disk.
        App app = App.Registered(s =>
        {
            s.userdata.language = AccountManager.Languages.english;
            s.userdata.appearance = AccountManager.AppearanceMode.darkmode;
            s.userdata.zoom = 80;
            s.userdata.fullScreen = true;
            s.schoolCalendar.compactMode = true;
            s.schoolCalendar.maxDays = 5;
            s.calculator.decimals = 4;
            s.calculator.insertVariables = false;
        }, "Ben", permission: 1).Start();

        Assert.True(app.Main.mainMenuScreen.activeSelf);
        Assert.False(app.Main.welcomeScreen.activeSelf);
        // The test expects the second toggle of each group to be on for the english, darkmode and
        // permission 1 values saved above.
        Assert.True(app.Settings.toggles_language[1].isOn);
        Assert.True(app.Settings.toggles_appearance[1].isOn);
        Assert.True(app.Settings.toggles_permission[1].isOn);
        Assert.Equal("Ben", app.Settings.txt_username.text);
        // toggle_showtoday is never set above, yet it is expected to be on after this start.
        Assert.True(app.Main.toggle_compactMode.isOn && app.Main.toggle_fullScreen.isOn && app.Main.toggle_showtoday.isOn);
        Assert.False(app.Main.toggle_insertVariables.isOn);
        Assert.Equal((5f, 4f, 80f), (app.Main.slider_maxDays.value, app.Main.slider_decimals.value, app.Main.slider_zoom.value));
        Assert.Equal(2400f, app.Settings.canvas.referenceResolution.x);
        // fullScreen is saved as true, and the size is expected to stay at the 1920x1080 the App
        // constructor set.
        Assert.Equal((1920, 1080), (UnityEngine.Screen.width, UnityEngine.Screen.height));
        Assert.True(app.Main.bt_vertretungsplan.enabled);
        Assert.False(app.Main.bt_schoolcalendar.enabled);
    }

    [Fact]
    public void MainMenuShowsDateAndTime()
    {
        App app = App.Registered().Start();

        // The expected text is the short local time, a line break, then the long date.
        Assert.Equal(DateTime.Now.ToShortTimeString() + "\n" + DateTime.Today.ToLongDateString(), app.Main.txt_datetime.text);
    }

    [Fact]
    public void PointingAtSomethingAvailableSoonShowsItsDescriptionUntilThePointerLeavesOrClicks()
    {
        App app = App.Registered().Start();
        // FindObjectsOfTypeAll also returns prefab assets, so the filter keeps scene objects, and
        // the last of those is the label currently shown. The result is null when there is none.
        Func<GameObject> label = () => Resources.FindObjectsOfTypeAll<GameobjectDescriptionDestroyHandler>().Select(d => d.gameObject).LastOrDefault(g => !Engine.IsPrefab(g));

        app.Run("point bt_schoolcalendar");
        Assert.Equal("Bald verfügbar", label().GetComponentInChildren<TextMeshProUGUI>().text);
        // The label survives a short wait while the pointer stays on the button.
        app.Run("wait 0.1");
        Assert.NotNull(label());

        // Moving the pointer to another button removes the label.
        app.Run("point bt_calculator");
        Assert.Null(label());

        // Clicking the description object itself also removes the label.
        app.Run("point bt_schoolcalendar", "click descriptionScreen(Clone)");
        Assert.Null(label());
    }

    [Fact]
    public void PopUpsShowTheirTextsAndRunTheirButtonsActions()
    {
        App app = App.Registered().Start();
        string clicked = "";

        // The message holds the two literal characters "/n". The assertion below expects a real
        // line break in their place. Each button's action appends one letter.
        ExceptionHandler.ShowPopUp(new PopUpData("Titel", "Zeile/nZwei", PopUpData.Type.blue, "Links", () => clicked += "L", true, "Rechts", () => clicked += "R"));
        app.Run("click popUpScreen(Clone)", "wait 2.5");
        app.Run("click popUpScreen(Clone)/bt_actionLeft", "click popUpScreen(Clone)/bt_actionRight");
        // Each button's action ran once, the left one first.
        Assert.Equal("LR", clicked);
        Assert.Equal(("Titel", "Zeile\nZwei", "Links", "Rechts"), (app.PopUp().txt_infoTitle.text, app.PopUp().txt_infoMessage.text, app.PopUp().txt_buttonLeft.text, app.PopUp().txt_buttonRight.text));

        // This pop-up has only a right button. Clicking it closes this pop-up, which leaves the
        // first one as the newest again.
        ExceptionHandler.ShowPopUp(new PopUpData("Nur Ok", "", PopUpData.Type.black));
        Assert.False(app.PopUp().bt_actionLeft.gameObject.activeSelf);
        app.Run("click popUpScreen(Clone)/bt_actionRight");
        Assert.Equal("Titel", app.PopUp().txt_infoTitle.text);

        // An error logged through Unity's log is expected to raise a red pop-up with a generic
        // title and to post the message to the server.
        Debug.LogError("kaputt");
        Assert.Equal("Ein unbekannter Fehler ist aufgetreten", app.PopUp().txt_infoTitle.text);
        Assert.Equal(PopUpData.Type.red, app.PopUp().frame.color);
        // The test waits for the report to arrive, then waits half a second more so the count
        // below proves it was posted exactly once.
        app.Until(a => TestServer.Output.Contains("\"exceptionmessage\":\"kaputt\""));
        app.Run("wait 0.5");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(TestServer.Output, "\"exceptionmessage\":\"kaputt\""));
    }

    [Fact]
    public void AnUnreachableServerLeavesAFirstStartAtTheWelcomeScreen()
    {
        App app = new App();
        // This must come after the constructor, which sets the variable to the test server. Port 1
        // on loopback makes every request fail.
        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", "http://127.0.0.1:1/");
        app.Start();

        Assert.True(app.Main.welcomeScreen.activeSelf);
        Assert.Contains(Resources.FindObjectsOfTypeAll<PopUp>(), p => p.txt_infoTitle.text == "WebRequest failed");
        app.Run("wait 2");
        // Even after waiting, only the WebRequest pop-up is expected, not the generic error one.
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<PopUp>(), p => p.txt_infoTitle.text == "An unknown error occured");
    }

    [Fact]
    public void WithoutNetworkTheConnectionPopUpTriesAgain()
    {
        // The app is started without network, so readiness is taken as any pop-up appearing.
        App app = App.Registered(reachability: NetworkReachability.NotReachable).Start(a => a.PopUp() != null);
        int tries = 0;

        // InternetAvailability returns false and does not run the callback yet. The callback runs
        // when the retry button is clicked.
        Assert.False(ExceptionHandler.InternetAvailability(() => tries++));
        Assert.Equal("Verbindung fehlgeschlagen", app.PopUp().txt_infoTitle.text);
        app.Run("click popUpScreen(Clone)/bt_actionLeft");
        Assert.Equal(1, tries);
        Assert.Equal("Erneut versuchen", app.PopUp().txt_buttonLeft.text);
    }

    [Fact]
    public void ScrollingOverAZoomObjectScalesItBetweenItsStartSizeAndMaxZoom()
    {
        App app = App.Registered().Start();
        Transform zoom = app.scene.Find("test_img").transform;

        // A scroll of 5 is expected to give a scale of 1.5. Large amounts either way stop at 10
        // and at 1, the start size.
        app.Run("scroll test_img 5");
        Assert.Equal(1.5f, zoom.localScale.x, 3);
        app.Run("scroll test_img 500");
        Assert.Equal(10f, zoom.localScale.x, 3);
        app.Run("scroll test_img -500");
        Assert.Equal(1f, zoom.localScale.x, 3);
    }

    [Fact]
    public void QuittingSavesTheSettings()
    {
        App app = App.Registered().Start();

        // This changes the settings in memory only. The quit command is expected to write them to
        // Settings/userdata.json under dataPath.
        AccountManager.settings.userdata.klasse = "10b";
        app.Run("quit");

        Assert.Contains("\"klasse\":\"10b\"", File.ReadAllText(Path.Combine(app.dataPath, "Settings", "userdata.json")));
    }
}
