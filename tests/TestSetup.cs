/*
 * Shared test fixtures. TestServer launches one external server process for the whole run on a
 * free loopback port. The server serves files from a temporary folder and prints each request, and
 * tests match against that output. App prepares one app run: it sets the process-wide Application
 * fields, the SCHOOLAPP_SERVER variable and static manager state, and it can write saved settings
 * first. Start then builds a Scene and steps the engine until a ready condition holds. Because all
 * of this state is static and shared, test parallelization is turned off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SchoolApp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in (stubs/Server), started once for the test run; SCHOOLAPP_SERVER points at it.</summary>
public static class TestServer
{
    /// <summary>
    /// A new folder name is made per test process, so separate runs never share served files.
    /// </summary>
    public static readonly string folder = Path.Combine(Path.GetTempPath(), "schoolapp-server-" + Guid.NewGuid().ToString("N"));
    public static readonly string url;
    static readonly Process process;

    static TestServer()
    {
        // Binding port 0 lets the operating system pick a free port. The listener is stopped right
        // away so the server process can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Directory.CreateDirectory(folder);
        string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Server/bin/Debug/net48/Server.exe"));
        // The server runs under mono with the port and the folder as arguments. Its standard
        // output is redirected so each request line can be captured.
        process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port} \"{folder}\"") { UseShellExecute = false, RedirectStandardOutput = true });
        var listening = new System.Threading.ManualResetEventSlim();
        // Every output line is appended under the lock. The first line also releases the wait
        // below, which signals that the server is up.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); listening.Set(); };
        process.BeginOutputReadLine();
        // The wait lasts at most 20 seconds, and the constructor carries on either way.
        listening.Wait(20000);
        // When the test process exits, the server is killed and its folder is deleted.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { process.Kill(); Directory.Delete(folder, true); };
        url = $"http://127.0.0.1:{port}/";
    }

    /// <summary>What the server printed: one line a request, POST bodies too.</summary>
    public static string Output { get { lock (output) return output.ToString(); } }
    /// <summary>
    /// Static field initializers run before the static constructor body, so this builder already
    /// exists when the output handler first appends.
    /// </summary>
    static readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

    /// <summary>
    /// The path is relative to the served folder. Missing parent directories are created, and an
    /// existing file is overwritten.
    /// </summary>
    public static void Put(string path, string content)
    {
        string file = Path.Combine(folder, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, content);
    }

    /// <summary>
    /// File.Delete does nothing for a missing file but throws if the file's directory does not
    /// exist.
    /// </summary>
    public static void Remove(string path) => File.Delete(Path.Combine(folder, path));
}

/// <summary>SchoolApp started as the example starts it, in its own SchoolApp_Data, against the server stand-in.</summary>
public class App
{
    /// <summary>
    /// Each instance gets its own fresh temporary folder unless the constructor is given one to
    /// reuse.
    /// </summary>
    public readonly string dataPath = Path.Combine(Path.GetTempPath(), "schoolapp-test-" + Guid.NewGuid().ToString("N"), "SchoolApp", "SchoolApp_Data");
    public Scene scene;

    public App(Action<AccountManager.Settings> saved = null, NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork, string sameDataPath = null)
    {
        // Restart passes the old path so the second run reads the settings saved by the first.
        dataPath = sameDataPath ?? dataPath;
        // The variable is reset on every construction because some tests point it elsewhere.
        Environment.SetEnvironmentVariable("SCHOOLAPP_SERVER", TestServer.url);
        Application.dataPath = dataPath;
        Application.version = "1.2.3.4";
        Application.productName = "SchoolApp";
        Application.internetReachability = reachability;
        UnityEngine.Screen.SetResolution(1920, 1080, false);
        // Static state left by an earlier run is cleared: the token header, the current
        // calculation type and the loaded flag.
        WebManager.client.DefaultRequestHeaders.Remove("token");
        CalculationManager.currentCalculationType = CalculationManager.CalculationTypes.None;
        VertretungsplanManager.vertretungsplanIsLoaded = false;
        if (saved != null)
        {
            // The settings are rebuilt from defaults, edited by the caller and saved, so the app
            // reads them from disk during Start.
            AccountManager.settings = AccountManager.Settings.Default(AccountManager.Settings.Type.all);
            saved(AccountManager.settings);
            AccountManager.Settings.Save(AccountManager.Settings.Type.all, false);
        }
    }

    /// <summary>Builds the scene, runs Awake and Start and frames until the start-up is done.</summary>
    public App Start(Func<App, bool> ready = null)
    {
        scene = new Scene();
        Engine.StartScene();
        // The default ready check passes when the welcome screen is active on a first start, or
        // when any language toggle is on, which shows that saved settings were applied.
        Until(ready ?? (a => a.Main.welcomeScreen.activeSelf || System.Linq.Enumerable.Any(a.Settings.toggles_language, t => t.isOn)));
        return this;
    }

    /// <summary>Registered settings (id, username) the server knows, then started.</summary>
    public static App Registered(Action<AccountManager.Settings> saved = null, string username = "Anna", int permission = 0, NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork)
    {
        string id = Guid.NewGuid().ToString("N");
        // A new random id is registered on the server before the app starts, so the app's requests
        // by that id find a user.
        new System.Net.Http.HttpClient().GetStringAsync($"{TestServer.url}Request/ModifyUser.php?method=addUser&id={id}&signedup=x&lastonline=x&username={username}&permission={permission}&os=x").Wait();
        // The saved identity and userdata carry that id, a fixed sign-up string, the username and
        // the permission. The caller's edits run after these.
        return new App(s => { s.identity.id = id; s.identity.signedUp = "2026_01_01_00_00_00"; s.userdata.username = username; s.userdata.permissionState = (AccountManager.PermissionState)permission; saved?.Invoke(s); }, reachability);
    }

    /// <summary>A second start with the same SchoolApp_Data.</summary>
    public App Restart() => new App(sameDataPath: dataPath).Start();

    public MainManager Main => scene.Script<MainManager>();
    public SettingsManager Settings => scene.Script<SettingsManager>();
    public CalculationManager Calculation => scene.Script<CalculationManager>();

    /// <summary>Typed commands, a frame after each.</summary>
    public App Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Execute(command);
            // One frame after each command lets its effects land before the next command runs.
            Engine.Frame();
        }
        return this;
    }

    /// <summary>Frames until the condition holds; fails after some seconds.</summary>
    public void Until(Func<App, bool> condition, double seconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (!condition(this))
        {
            // Once the time limit passes while the condition is still false, this assertion fails
            // the test.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
            // Each pass advances engine time by 0.01 seconds.
            Engine.Run(0.01);
        }
    }

    /// <summary>The newest pop-up on the screen, or null.</summary>
    public PopUp PopUp() => System.Linq.Enumerable.LastOrDefault(Resources.FindObjectsOfTypeAll<PopUp>(), p => !Engine.IsPrefab(p.gameObject));

    public string Screen => scene.Screen(scene.canvas);
}
