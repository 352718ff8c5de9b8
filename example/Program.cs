// The start: what Unity does for SchoolApp. Builds the scene, runs Awake and Start, then frames, and carries out
// the commands typed on standard input between frames; at the end of input it quits as Application.Quit does.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace SchoolApp
{
    public static class Program
    {
        public static int Main()
        {
            AssemblyName assembly = typeof(Program).Assembly.GetName();
            Application.dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SchoolApp_Data");
            Application.version = assembly.Version.ToString();
            Application.productName = assembly.Name;
            Application.internetReachability = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

            var scene = new Scene();
            Engine.StartScene();

            var lines = new BlockingCollection<string>();
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            while (!Engine.QuitRequested && !lines.IsCompleted)
            {
                Engine.Frame();
                if (lines.TryTake(out string command, 5))
                {
                    try { scene.Execute(command); }
                    catch (Exception e) { Console.WriteLine(e.Message); }
                }
            }
            if (!Engine.QuitRequested) Application.Quit();
            Engine.Run(1);
            return 0;
        }
    }
}
