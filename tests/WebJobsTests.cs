/*
 * Tests the app's web jobs against the test server. Each test places files with TestServer.Put,
 * starts a registered App, and waits with Until for results in the scene, in pop-ups, or in the
 * server's request output. Most tests remove the files they placed in finally blocks, so later
 * tests see the server as before. Covered are Vertretungsplan loading and filtering, news pop-ups,
 * the tip bubble, privacy text tags, error reports and their webhook fallback, the version check,
 * username encoding, and an update that installs a new folder and removes the old one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using Xunit;

public class WebJobsTests
{
    /// <summary>
    /// One plan with an entry for 10b, an entry for 9a and a footer line. The test serves this same
    /// plan for every weekday file.
    /// </summary>
    const string Plan = "<vp><kopf><titel>Freitag, 11.12.2026</titel></kopf><haupt>"
        + "<aktion><klasse>10b</klasse><stunde>2</stunde><fach>Ma</fach><lehrer>Mei</lehrer><raum></raum><info>fällt aus</info></aktion>"
        + "<aktion><klasse>9a</klasse><stunde>3</stunde><fach>De</fach><lehrer>Sch</lehrer><raum>101</raum><info></info></aktion>"
        + "</haupt><fuss><fusszeile>Elternabend</fusszeile></fuss></vp>";
    static readonly string[] days = { "Mo", "Di", "Mi", "Do", "Fr" };

    /// <summary>
    /// GetComponentsInChildren without arguments returns only active objects, so this yields the
    /// active descendants of the scroll view with the given name.
    /// </summary>
    static IEnumerable<GameObject> InScrollView(App app, string name) => app.scene.Find("ScrollView_Vertretungsplan").GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g => g.name == name);

    [Fact]
    public void VertretungsplanShowsTomorrowsChangesForTheClassOrAllOfThem()
    {
        // The plan is placed under every weekday name, so a load finds it whichever day it asks
        // for.
        foreach (string day in days) TestServer.Put($"fileadmin/_special/gruppen/837/Vertretungsplan/p{day}.xml", Plan);
        App app = App.Registered(s => s.userdata.klasse = "10b", permission: 1).Start();

        app.Run("call VertretungsplanManager.LoadVertretungsplan false");
        app.Until(a => InScrollView(a, "field_Änderungen(Clone)").Any());
        // The header is expected to join the saved class and the plan's title.
        Assert.Equal("10b - Freitag, 11.12.2026", app.scene.Find<TextMeshProUGUI>("txt_VetretungsplanSpecification").text);
        var row = InScrollView(app, "field_Änderungen(Clone)").Single().GetComponentsInChildren<TMP_Text>().Select(t => t.text);
        // The empty room is expected to show as "----".
        Assert.Equal(new[] { "10b", "2", "Ma", "Mei", "----", "fällt aus" }, row);
        Assert.Equal(new[] { "Änderungen", "Zusätzliche Informationen" }, InScrollView(app, "txt_vertretungsplan_subtitle(Clone)").Select(g => g.GetComponent<TMP_Text>().text));
        // The footer text is expected to end with a line break.
        Assert.Equal("Elternabend\n", InScrollView(app, "txt_vertretungsplan_informationen(Clone)").Single().GetComponent<TMP_Text>().text);

        // With toggle_fullVersion on, entries for every class are listed, so both rows appear.
        app.Run("set toggle_fullVersion true", "call VertretungsplanManager.LoadVertretungsplan false");
        app.Until(a => InScrollView(a, "field_Änderungen(Clone)").Count() == 2);

        // After the class is changed to 5c, which has no entry, the "keine Änderungen" text is
        // expected instead of any rows.
        app.Run("set toggle_fullVersion false", "call SettingsManager.SaveKlasse 5c", "call VertretungsplanManager.LoadVertretungsplan false");
        app.Until(a => InScrollView(a, "txt_vertretungsplan_keineänderungen(Clone)").Any());
        Assert.Empty(InScrollView(app, "field_Änderungen(Clone)"));

        // With the plan files gone, a load with true is expected to end in a pop-up that offers a
        // retry.
        foreach (string day in days) TestServer.Remove($"fileadmin/_special/gruppen/837/Vertretungsplan/p{day}.xml");
        app.Run("call VertretungsplanManager.LoadVertretungsplan true");
        app.Until(a => a.PopUp() != null);
        Assert.Equal(("Vetretungsplan konnte nicht geladen werden", "Erneut versuchen"), (app.PopUp().txt_infoTitle.text, app.PopUp().txt_buttonLeft.text));
    }

    [Fact]
    public void NewsArePoppedUpOnceEach()
    {
        // The news file's name without its extension is what gets recorded once the item is shown.
        TestServer.Put("assets/news/Neu.txt", "Neue Funktion!");
        try
        {
            App app = App.Registered().Start(a => a.PopUp() != null);
            Assert.Equal(("Hey, es gibt Neuigkeiten für dich!", "Neue Funktion!"), (app.PopUp().txt_infoTitle.text, app.PopUp().txt_infoMessage.text));
            Assert.Equal(new[] { "Neu" }, AccountManager.Settings.Get().userdata.openedNews);

            // A restart with the same data is expected to show no pop-up, because Neu is already
            // recorded as opened.
            app = app.Restart();
            app.Run("wait 1");
            Assert.Null(app.PopUp());

            TestServer.Put("assets/news/Mehr.txt", "Noch mehr!");
            // Remembering the current output length lets later checks look only at requests made
            // after this point.
            int seen = TestServer.Output.Length;
            // Start returns once the news request is seen, and then the network goes away. No
            // generic error pop-up is expected from the work still in flight.
            app = new App(sameDataPath: app.dataPath).Start(a => TestServer.Output.Substring(seen).Contains("GetNews.php"));
            Application.internetReachability = NetworkReachability.NotReachable;
            app.Run("wait 1");
            Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<PopUp>(), p => p.txt_infoTitle.text == "Ein unbekannter Fehler ist aufgetreten");
            // A restart resets reachability in the App constructor. The new item is expected to
            // show now, so it was not marked opened during the failed run.
            app.Restart().Until(a => a.PopUp()?.txt_infoMessage.text == "Noch mehr!");
        }
        finally { TestServer.Remove("assets/news/Neu.txt"); TestServer.Remove("assets/news/Mehr.txt"); }
    }

    [Fact]
    public void TipsAndFunFactsAppearInABubbleThatGoesAfterSevenSeconds()
    {
        // Every tip and fun-fact file is served in both languages, with its kind and file name as
        // the text.
        foreach (string kind in new[] { "tipps", "funfacts" })
            foreach (string file in new[] { "1-german", "1-english" })
                TestServer.Put($"assets/texts/{kind}/{file}.txt", kind + " " + file);
        try
        {
            App app = App.Registered(permission: 1).Start(a => a.scene.Find("Canvas").GetComponentsInChildren<PopUp>().Any());
            PopUp bubble = app.scene.Find("Canvas").GetComponentsInChildren<PopUp>().Single();
            // Either kind may appear, and the German file's text is expected.
            Assert.Contains((bubble.txt_infoTitle.text, bubble.txt_infoMessage.text), new[] { ("Tipp:", "tipps 1-german"), ("Fun fact:", "funfacts 1-german") });
            var clock = Stopwatch.StartNew();
            // bubble == null uses Unity's overloaded equality, which turns true once the object is
            // destroyed.
            app.Until(a => bubble == null, 12);
            // The bubble is expected to go between 6 and 12 seconds after it appeared.
            Assert.InRange(clock.Elapsed.TotalSeconds, 6, 12);

            // The German files now hold only " ; ". The app is expected to request further files
            // up to tipps/2-english.txt and to show no bubble.
            foreach (string kind in new[] { "tipps", "funfacts" }) TestServer.Put($"assets/texts/{kind}/1-german.txt", " ; ");
            int requests = TestServer.Output.Length;
            app = App.Registered(permission: 1).Start();
            app.Until(a => TestServer.Output.Substring(requests).Contains("tipps/2-english.txt"));
            app.Run("wait 0.5");
            Assert.Empty(app.scene.Find("Canvas").GetComponentsInChildren<PopUp>());
        }
        finally
        {
            foreach (string kind in new[] { "tipps", "funfacts" })
                foreach (string file in new[] { "1-german", "1-english" })
                    TestServer.Remove($"assets/texts/{kind}/{file}.txt");
        }
    }

    [Fact]
    public void CreditsShowThePrivacyPolicyWithItsTagsAndTheVersion()
    {
        // title and sm tags in the served text are expected to become TextMeshPro rich-text tags.
        TestServer.Put("assets/texts/privacypolicy.txt", "<title>Datenschutz</title><sm>klein</sm>");
        App app = App.Registered().Start();
        app.Until(a => a.scene.Find<TextMeshProUGUI>("txt_credits").text.Length > 0);

        // title maps to bold, small caps and size 50, and sm maps to small caps.
        Assert.Equal("<b><smallcaps><size=50>Datenschutz</b></smallcaps></size><smallcaps>klein</smallcaps>", app.scene.Find<TextMeshProUGUI>("txt_credits").text);
        // The version shown is the Application.version set in the App constructor.
        Assert.Equal("SchoolApp v1.2.3.4", app.scene.Find<TextMeshProUGUI>("txt_Credits_Version").text);
    }

    [Fact]
    public void ErrorReportsArePostedAndWhatTheServerRefusesGoesToDiscord()
    {
        App app = App.Registered().Start();
        // The report is posted directly, and the server prints the JSON body, which is matched by
        // its infotitle.
        WebManager.PostErrorReport(new ExceptionData("Titel", "Nachricht"));
        app.Until(a => TestServer.Output.Contains("\"infotitle\":\"Titel\""));

        int seen = TestServer.Output.Length;
        // A lookup of an unknown id is expected to produce a report titled "WebResponse Error".
        // The call is not awaited, and the test polls the output instead.
        new HttpRequest(TestServer.url + "Request/ModifyUser.php?method=getUserByID&id=niemand").GetResponseAsync();
        app.Until(a => TestServer.Output.Substring(seen).Contains("\"infotitle\":\"WebResponse Error\""));

        var listener = new HttpListener();
        // The same URL with the port number raised by one serves a second listener.
        string url = TestServer.url.Replace(new Uri(TestServer.url).Port.ToString(), (new Uri(TestServer.url).Port + 1).ToString());
        listener.Prefixes.Add(url);
        listener.Start();
        var received = new List<string>();
        // The background loop records each request's path and body and answers "nein" to all of
        // them.
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                lock (received) received.Add(context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                byte[] answer = Encoding.UTF8.GetBytes("nein");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        });
        // With the app pointed at this listener, a report gets "nein" back. That refused answer is
        // then expected to go to a webhook path.
        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", url);
        try
        {
            WebManager.PostErrorReport(new ExceptionData("Kaputt", "Nachricht"));
            app.Until(a => { lock (received) return received.Any(r => r.StartsWith("/api/webhooks/")); });
            // "\\n" in the C# source is a backslash and n, the line break as escaped in the JSON
            // body.
            lock (received) Assert.Contains("**WebRequest Error**\\nnein", received.Single(r => r.StartsWith("/api/webhooks/")));
        }
        finally
        {
            listener.Stop();
            // The real server URL is restored so later tests in the run are unaffected.
            Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", TestServer.url);
        }
    }

    /// <summary>
    /// The installed version is 1.2.3.4. A newer first number is expected to force the update with
    /// no right button. A newer last number makes the update optional with "Ignorieren". An equal
    /// or older version shows no pop-up.
    /// </summary>
    [Theory]
    [InlineData("2.0.0.0", "Du musst SchoolApp aktualisieren", null)]
    [InlineData("1.2.3.9", "Du musst SchoolApp nicht dringend updaten", "Ignorieren")]
    [InlineData("1.2.3.4", null, null)]
    [InlineData("1.0.0.0", null, null)]
    public void UpdateCheckAtStartOffersTheUpdateByHowNewItIs(string latest, string message, string right)
    {
        TestServer.Put("QuaroLia/SchoolApp/Data/version.txt", latest);
        try
        {
            App app = App.Registered().Start();
            app.Run("wait 0.5");
            PopUp popUp = Resources.FindObjectsOfTypeAll<PopUp>().LastOrDefault(p => p.txt_infoTitle.text == "Update verfügbar");
            // The pop-up must be present exactly when a message is expected.
            Assert.Equal(message != null, popUp != null);
            if (popUp == null) return;
            Assert.Contains(message, popUp.txt_infoMessage.text);
            // The right button's text counts only while that button is active, and null stands for
            // a hidden button.
            Assert.Equal(("Aktualisieren", right), (popUp.txt_buttonLeft.text, popUp.bt_actionRight.gameObject.activeSelf ? popUp.txt_buttonRight.text : null));
        }
        finally { TestServer.Remove("QuaroLia/SchoolApp/Data/version.txt"); }
    }

    [Fact]
    public void AUsernameWithQueryCharactersArrivesWhole()
    {
        App app = new App().Start();
        // The name contains " & ", which splits a query string unless encoded, so the server must
        // receive it whole.
        app.Run("set IF_WelcomeUsername Anna & Ben", "call AccountManager.SignUp");
        app.Until(a => a.Main.mainMenuScreen.activeSelf);
        string user = $"{TestServer.url}Request/ModifyUser.php?method=getUserByID&id={AccountManager.settings.identity.id}";
        Assert.Contains("\"username\":\"Anna & Ben\"", new HttpClient().GetStringAsync(user).Result);
        app.Run("call SettingsManager.SaveUsername Ben & Anna");
        // The server is polled until the renamed user arrives there.
        app.Until(a => new HttpClient().GetStringAsync(user).Result.Contains("\"username\":\"Ben & Anna\""));
    }

    [Fact]
    public void AFailedUpdateSaysSoAndHidesTheUpdateScreen()
    {
        string desktop = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName;
        // No archive is placed for this version, so the download is expected to fail.
        TestServer.Put("QuaroLia/SchoolApp/Data/version.txt", "1.4.0.0");
        try
        {
            App app = App.Registered().Start(a => a.PopUp() != null);
            app.Run("click popUpScreen(Clone)/bt_actionLeft");
            app.Until(a => Resources.FindObjectsOfTypeAll<PopUp>().Any(p => p.txt_infoTitle.text == "Update fehlgeschlagen"));
            app.Run("wait 1");
            Assert.Equal(("Update fehlgeschlagen", false), (app.PopUp().txt_infoTitle.text, app.Main.autoUpdateScreen.activeSelf));
        }
        finally
        {
            TestServer.Remove("QuaroLia/SchoolApp/Data/version.txt");
            foreach (string zip in Directory.GetFiles(desktop, "SchoolAppBuild-1.4.0.0-*")) File.Delete(zip);
        }
    }

    [Fact]
    public void ForceUpdateAsksFirst()
    {
        App app = App.Registered().Start();
        // ForceUpdate is expected to ask for confirmation first rather than update at once.
        app.Run("call MainManager.ForceUpdate");
        Assert.Equal(("Update erzwingen", "Aktualisieren", "Abbrechen"), (app.PopUp().txt_infoTitle.text, app.PopUp().txt_buttonLeft.text, app.PopUp().txt_buttonRight.text));
    }

    [Fact]
    public void UpdateInstallsTheNewVersionBesideTheOldOneWhichItsFirstStartRemoves()
    {
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        Directory.CreateDirectory(desktop);
        TestServer.Put("QuaroLia/SchoolApp/Data/version.txt", "1.3.0.0");
        // The archive holds the app files under a SchoolApp-Data folder plus an empty
        // userdata.json.
        string archive = Path.Combine(TestServer.folder, "QuaroLia/SchoolApp/archive/refs/heads/Data.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(archive));
        using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
        {
            foreach (string file in new[] { "SchoolApp.exe", "Assembly-CSharp.dll", "UnityEngine.dll", "Newtonsoft.Json.dll" })
                zip.CreateEntryFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), "SchoolApp-Data/" + file);
            zip.CreateEntry("SchoolApp-Data/SchoolApp_Data/Settings/userdata.json");
        }
        App app = App.Registered().Start(a => a.PopUp() != null);
        // The new version is expected to be installed beside the app's own folder, in a folder
        // named after that version.
        string oldFolder = Path.GetDirectoryName(app.dataPath), newFolder = Path.Combine(Path.GetDirectoryName(oldFolder), "SchoolApp-1.3.0.0");
        try
        {
            app.Run("click popUpScreen(Clone)/bt_actionLeft");
            app.Until(a => a.PopUp().txt_infoTitle.text == "Updated successfully", 30);
            Assert.Equal("Start", app.PopUp().txt_buttonRight.text);
            // new.txt in the new folder holds the old folder's path. The identity settings are
            // carried over, and the desktop shortcut points at the new executable.
            Assert.Equal(oldFolder, File.ReadAllText(Path.Combine(newFolder, "new.txt")));
            Assert.True(File.Exists(Path.Combine(newFolder, "SchoolApp_Data", "Settings", "identity.json")));
            Assert.Contains(Path.Combine(newFolder, "SchoolApp.exe"), File.ReadAllText(Path.Combine(desktop, "SchoolApp.lnk")));

            // The Start button quits this run and launches the new version. That version's first
            // start is expected to delete the old folder.
            app.Run("click popUpScreen(Clone)/bt_actionRight");
            app.Until(a => Engine.QuitRequested);
            app.Until(a => !Directory.Exists(oldFolder), 30);
        }
        finally
        {
            // Any process whose command line, read from /proc, mentions the new folder is killed.
            // Errors from processes that exited or cannot be read are ignored.
            foreach (Process process in Process.GetProcesses())
                try { if (File.ReadAllText($"/proc/{process.Id}/cmdline").Contains(newFolder)) process.Kill(); } catch (Exception) { }
            TestServer.Remove("QuaroLia/SchoolApp/Data/version.txt");
            File.Delete(archive);
            File.Delete(Path.Combine(desktop, "SchoolApp.lnk"));
            if (Directory.Exists(newFolder)) Directory.Delete(newFolder, true);
        }
    }

    [Fact]
    public void FirstStartOfANewVersionRemovesTheOldFolderAndSkipsTheUpdateCheck()
    {
        TestServer.Put("QuaroLia/SchoolApp/Data/version.txt", "9.0.0.0");
        try
        {
            App app = App.Registered();
            // A previous-version folder is made beside the app's folder. new.txt naming it marks
            // this start as a new version's first start.
            string oldFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(app.dataPath)), "SchoolApp-alt");
            Directory.CreateDirectory(Path.Combine(oldFolder, "SchoolApp_Data"));
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(app.dataPath), "new.txt"), oldFolder);

            app.Start().Run("wait 0.5");
            Assert.False(Directory.Exists(oldFolder));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(app.dataPath), "new.txt")));
            Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<PopUp>(), p => p.txt_infoTitle.text == "Update verfügbar");

            // new.txt is written again for a folder that is already gone, and the restart is still
            // expected to remove new.txt.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(app.dataPath), "new.txt"), oldFolder);
            app.Restart().Run("wait 0.5");
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(app.dataPath), "new.txt")));
        }
        finally { TestServer.Remove("QuaroLia/SchoolApp/Data/version.txt"); }
    }
}
