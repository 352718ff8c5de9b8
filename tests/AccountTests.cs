/*
 * Checks account behaviour end to end. Each test starts an App, drives it with text commands
 * passed to Run, then compares three things: the scenes, the saved AccountManager.Settings, and
 * the test server's user record. Server-side effects are read back through User, and checks on
 * them go through app.Until with a condition on the reply text. Tests change SCHOOLAPP_SERVER or
 * read the static AccountManager.settings and WebManager.client, so the order of steps inside each
 * test matters.
 */
using System;
using System.Linq;
using System.Net.Http;
using TMPro;
using UnityEngine;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Fetches the raw getUserByID reply for one id and blocks on Result. Tests match substrings of
    /// this text rather than parsing it.
    /// </summary>
    static string User(string id) => new HttpClient().GetStringAsync($"{TestServer.url}Request/ModifyUser.php?method=getUserByID&id={id}").Result;

    [Fact]
    public void RegistrationOnTheWelcomeScreenLeadsToTheMainMenuAndTheServerHoldsTheUser()
    {
        App app = new App().Start();

        // An empty field gives the too-short message, and the braces in the next name give the
        // invalid-characters one, before any server call is made.
        app.Run("call AccountManager.SignUp");
        Assert.Equal("Username too short", app.scene.Find<TextMeshProUGUI>("txt_WelcomeUsernameDescription").text);
        app.Run("type IF_WelcomeUsername A{b}", "call AccountManager.SignUp");
        Assert.Equal("Username contains invalid characters", app.scene.Find<TextMeshProUGUI>("txt_WelcomeUsernameDescription").text);

        // With the server variable pointing at another address, sign-up fails: a popup appears,
        // the welcome screen stays and no settings file is written. Resetting the variable then
        // lets the same name register.
        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", "http://127.0.0.1:9/");
        app.Run("set IF_WelcomeUsername Clara", "call AccountManager.SignUp");
        app.Until(a => a.PopUp() != null);
        Assert.True(app.Main.welcomeScreen.activeSelf);
        Assert.False(AccountManager.Settings.Exist());

        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", TestServer.url);
        app.Run("call AccountManager.SignUp");
        app.Until(a => a.Main.mainMenuScreen.activeSelf);

        Assert.False(app.Main.welcomeScreen.activeSelf);
        Assert.Equal("Clara", app.Settings.txt_username.text);
        Assert.True(AccountManager.Settings.Registered());
        Assert.Equal(WebManager.GenerateToken(), WebManager.client.DefaultRequestHeaders.GetValues("token").Single());
        // The reply starts with true<br> followed by JSON, and a new user is stored with
        // permission 0.
        Assert.StartsWith("true<br>{\"username\":\"Clara\",\"permission\":0", User(AccountManager.settings.identity.id));
    }

    [Fact]
    public void NextStartTakesUsernameAndPermissionFromTheServerAndSendsLastOnlineAndOs()
    {
        // Local settings hold one name while the server holds another with permission 2. After
        // start the screen shows the server's name and the state is klasse, which enables the
        // school calendar button.
        App app = App.Registered(s => s.userdata.username = "Alt", "Neu", permission: 2).Start();

        Assert.Equal("Neu", app.Settings.txt_username.text);
        Assert.True(app.Main.bt_schoolcalendar.enabled);
        Assert.Equal(AccountManager.PermissionState.klasse, AccountManager.Settings.Get().userdata.permissionState);
        Assert.Equal(WebManager.GenerateToken(), WebManager.client.DefaultRequestHeaders.GetValues("token").Single());
        string id = AccountManager.settings.identity.id;
        app.Until(a => User(id).Contains(SettingsManager.GetOperatingSystem()));

        // Writes a marker into lastonline directly on the server. The marker disappearing after
        // quit shows that quitting sends lastonline.
        new HttpClient().GetStringAsync($"{TestServer.url}Request/ModifyUser.php?method=modifyUser&id={id}&lastonline=vorher").Wait();
        app.Run("quit");
        app.Until(a => !User(id).Contains("vorher"));
    }

    [Fact]
    public void WhenTheServerDoesNotKnowTheUserThePermissionFallsBackToBasic()
    {
        // An id the server does not know makes start show the connection-failed popup and drops
        // the saved klasse state to basic, which disables bt_vertretungsplan.
        App app = new App(s => { s.identity.id = "unbekannt"; s.userdata.permissionState = AccountManager.PermissionState.klasse; }).Start();

        Assert.Contains(Resources.FindObjectsOfTypeAll<PopUp>(), p => p.txt_infoTitle.text == "Verbindung fehlgeschlagen");
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.Settings.Get().userdata.permissionState);
        Assert.False(app.Main.bt_vertretungsplan.enabled);
    }

    [Fact]
    public void SaveUsernameIsSavedShownAndSentOrRefused()
    {
        App app = App.Registered().Start();
        string id = AccountManager.settings.identity.id;

        // A single space counts as too short. Neither refused name replaces the stored username,
        // which stays the one App.Registered set.
        app.Settings.SaveUsername(" ");
        Assert.Equal("Benutzername zu kurz", app.Settings.txt_username_description.text);
        app.Run("call SettingsManager.SaveUsername Ben%");
        Assert.Equal("Benutzername enthält nicht erlaubte Zeichen", app.Settings.txt_username_description.text);
        Assert.Equal("Anna", AccountManager.Settings.Get().userdata.username);

        app.Run("call SettingsManager.SaveUsername Bernd");
        Assert.Equal(("Bernd", "Bernd"), (app.Settings.txt_username.text, AccountManager.Settings.Get().userdata.username));
        app.Until(a => User(id).Contains("\"username\":\"Bernd\""));
    }

    [Fact]
    public void ChangingThePermissionNeedsThePasswordFromTheServer()
    {
        // The server file holds the SHA-256 encoding of the right password. A wrong entry fills
        // txt_Error and leaves the state at basic.
        TestServer.Put("assets/passwords/vertretungsplan.txt", Password.EncodeSha256("geheim"));
        App app = App.Registered().Start();
        string id = AccountManager.settings.identity.id;

        app.Run("click toggles_permission/toggles_permission_1", "set IF_Password falsch", "call SettingsManager.SavePermissionsState");
        app.Until(a => a.Settings.txt_Error.text.Length > 0);
        Assert.Equal("Falsches Passwort", app.Settings.txt_Error.text);
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.Settings.Get().userdata.permissionState);

        app.Run("set IF_Password geheim", "call SettingsManager.SavePermissionsState");
        app.Until(a => a.Main.bt_vertretungsplan.enabled);
        Assert.Equal(AccountManager.PermissionState.school, AccountManager.Settings.Get().userdata.permissionState);
        app.Until(a => User(id).Contains("\"permission\":1"));

        // Toggle index 0 returns to basic. This takes effect at once, without Until, and disables
        // bt_vertretungsplan again.
        app.Run("click toggles_permission/toggles_permission_0", "call SettingsManager.SavePermissionsState");
        Assert.Equal(AccountManager.PermissionState.basic, AccountManager.Settings.Get().userdata.permissionState);
        Assert.False(app.Main.bt_vertretungsplan.enabled);
    }

    [Fact]
    public void AdvancedInformationShowsIdVersionOsAndThePingToTheServer()
    {
        App app = App.Registered().Start();

        app.Run("set toggle_advancedInformation true");
        app.Until(a => a.Settings.txt_Connection.text.Length > 0);

        Assert.Equal((AccountManager.settings.identity.id, "2026_01_01_00_00_00", "v1.2.3.4"), (app.Settings.txt_Id.text, app.Settings.txt_SignedUp.text, app.Settings.txt_Version.text));
        Assert.StartsWith(Environment.OSVersion.Platform.ToString(), app.Settings.txt_OS.text);
        // The connection text is a whole number of milliseconds, a newline, then one of four
        // quality words.
        Assert.Matches(@"^\d+ms\n(Low|Stable|High|Unstable)$", app.Settings.txt_Connection.text);
    }
}
