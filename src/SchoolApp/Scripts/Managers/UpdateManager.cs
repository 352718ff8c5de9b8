/*
 * Checks a remote version text against Application.version and, on request, installs the newest
 * build beside the running one. UpdateAvailable fetches the version string and compares it through
 * Version.Compare. DownloadUpdates downloads a zip, extracts it, moves its SchoolApp-Data folder
 * next to the current install folder, hands over the user's settings, rewrites shortcuts and
 * offers to start the new copy through StartNewVersion. The handoff spans two launches:
 * DownloadUpdates writes the old install path into new.txt inside the new folder, and
 * HandleNewVersion, run by the new copy, removes that old folder and then the note.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Only static members and a nested value type; it keeps no state between calls.
/// </summary>
internal class UpdateManager
{
    /// <summary>
    /// A four-part dotted version whose fields are compared from most to least significant.
    /// </summary>
    public struct Version
    {
        int major, minor, build, revision;

        /// <summary>
        /// Expects a.b.c.d after trimming. Fewer than four parts throws IndexOutOfRangeException, a
        /// non-numeric part throws FormatException from int.Parse, and parts beyond the fourth are
        /// ignored. Trim keeps surrounding whitespace such as a trailing newline out of the last
        /// int.Parse.
        /// </summary>
        public Version(string version)
        {
            string[] str = version.Trim().Split('.');
            major = int.Parse(str[0]);
            minor = int.Parse(str[1]);
            build = int.Parse(str[2]);
            revision = int.Parse(str[3]);
        }

        /// <summary>
        /// none is produced only by UpdateAvailable when the check cannot be made. equal always
        /// pairs with Elements.none.
        /// </summary>
        public enum Difference { none, equal, older, later }
        public enum Elements { major, minor, build, revision, none }

        public override string ToString()
        {
            return $"{major}.{minor}.{build}.{revision}";
        }
        public (Difference, Elements) Compare(Version latest)
        {
            if (this.major < latest.major)
                return (Difference.older, Elements.major);
            if (this.major > latest.major)
                return (Difference.later, Elements.major);

            if (this.minor < latest.minor)
                return (Difference.older, Elements.minor);
            if (this.minor > latest.minor)
                return (Difference.later, Elements.minor);

            if (this.build < latest.build)
                return (Difference.older, Elements.build);
            if (this.build > latest.build)
                return (Difference.later, Elements.build);

            if (this.revision < latest.revision)
                return (Difference.older, Elements.revision);
            if (this.revision > latest.revision)
                return (Difference.later, Elements.revision);

            return (Difference.equal, Elements.none);
        }
    }


    /* scary versioning */
    public static async Task<(Version.Difference difference, Version.Elements elements, Version source)> UpdateAvailable()
    {
        HttpRequest data = await new HttpRequest("https://raw.githubusercontent.com/QuaroLia/SchoolApp/Data/version.txt", false, true).GetStringAsync();
        // A failed request is not treated as an error. The caller gets Difference.none together
        // with the current version, which separates "could not check" from "up to date" (equal).
        if (!data.status.requestSuccess)
        {
            return (Version.Difference.none, Version.Elements.none, new Version(Application.version));
        }
        
        Version latestVersion = new Version(data.content.ToString()); //Laden der aktuellsten Version
        Version currentVersion = new Version(Application.version);
        // The local version is compared against the remote one, so Difference.older means this
        // build is behind.
        var diff = currentVersion.Compare(latestVersion);
        // The third item is the remote version, which DownloadUpdates uses to name the new folder.
        return (diff.Item1, diff.Item2, latestVersion);
    }



    /* update to the latest version */



    public static async Task DownloadUpdates()
    {
        // Returns before touching any UI when running in the editor, where Application.dataPath
        // points into the project's Assets folder instead of a built install.
        if (Application.isEditor) return;

        // A MainManager must exist in the scene. Its update screen is hidden again on each exit
        // path: by hand on the no-internet return, and by the finally block otherwise.
        MainManager manager = GameObject.FindObjectOfType<MainManager>();
        manager.autoUpdateScreen.SetActive(true);


        if (!ExceptionHandler.InternetAvailability()) { manager.autoUpdateScreen.SetActive(false); return; }

        //Variablen Initalisieren

        (Version.Difference, Version.Elements, Version) versionCheck = await UpdateAvailable();
        // If the version check failed, Item3 holds the running version, so folder and file names
        // carry that number. The download itself does not depend on the check.
        string latestVersion = versionCheck.Item3.ToString();

        try
        {
            manager.txt_updateState.text = LanguageManager.SetText("Installiere Updates", "Installing Updates");

            var random = new System.Random();
            // A number from 1000 to 9999 is added to the temporary zip and extraction names on the
            // desktop, making clashes with leftovers from earlier attempts at the same version
            // unlikely.
            int x = random.Next(1000, 10000);

            string currentApplicationPath = Path.GetDirectoryName(Application.dataPath);
            var parentDirectory = Directory.GetParent(Path.GetDirectoryName(Application.dataPath));

            string sourcePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"SchoolAppBuild-{latestVersion}-zip{x}.zip");
            string copyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"SchoolAppBuild-{latestVersion}-folder{x}");
            string destinationOriginPath = Path.Combine(parentDirectory.FullName, $"SchoolApp-{latestVersion}");
            string destinationPath = destinationOriginPath;


            

            //Löschen von alten Dateien

            await DeleteFile(sourcePath);

            //Download Code

            using (WebClient client = new WebClient()) //Download von der neusten version
            {
                // The archive is saved at sourcePath. After extraction it must contain a top-level
                // SchoolApp-Data folder, which is the part moved into place below.
                await client.DownloadFileTaskAsync(QuaroLia.Server(QuaroLia.githubUrl + "SchoolApp/archive/refs/heads/Data.zip"), sourcePath);
            }

            // Any earlier extraction folder is cleared first, because ZipFile.ExtractToDirectory
            // throws when a file it writes already exists.
            await DeleteDirectory(copyPath);


            //Entzippen

            ZipFile.ExtractToDirectory(sourcePath, copyPath); //Entzippen der Datei um den Ordner mit der neusten Version zu erhalten

            await DeleteFile(sourcePath);




            for (int i = 2; Directory.Exists(destinationPath) && i < 100; i++)
                destinationPath = $"{destinationOriginPath} ({i})";

            Directory.Move(Path.Combine(copyPath, "SchoolApp-Data"), destinationPath);

            await DeleteDirectory(copyPath);



            manager.txt_updateState.text = LanguageManager.SetText("Kopiere Daten", "Copying files");

            // new.txt carries the old install folder path to the new copy, whose HandleNewVersion
            // reads it to remove the old install.
            string filePathNewTxt = Path.Combine(destinationPath, "new.txt");

            await DeleteFile(filePathNewTxt);
            File.Create(filePathNewTxt).Close();
            File.WriteAllText(filePathNewTxt, currentApplicationPath);

            // The Settings folder shipped in the download is removed so the user's own settings
            // folder can be moved into its place, since Directory.Move fails when the target
            // exists.
            await DeleteDirectory(Path.Combine(destinationPath, "SchoolApp_Data", "Settings"));//wird im nächsten schritt kopiert
            
            
            //move user settings to new destination
            if (Directory.Exists(AccountManager.FpSettings())) Directory.Move(AccountManager.FpSettings(), Path.Combine(destinationPath, "SchoolApp_Data", "Settings"));

            //create new dekstop and autostart shortcut
            string desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "SchoolApp.lnk");
            // The desktop shortcut is always replaced so it points at the new SchoolApp.exe, with
            // the new folder as its working directory.
            await DeleteFile(desktopShortcutPath);

            IWshRuntimeLibrary.IWshShortcut desktopShortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShell().CreateShortcut(desktopShortcutPath);
            desktopShortcut.TargetPath = Path.Combine(destinationPath, "SchoolApp.exe");
            desktopShortcut.Description = "Quick link to SchoolApp to safe you some clicks";
            desktopShortcut.IconLocation = Path.Combine(destinationPath, "SchoolApp_Data", "ApplicationLogo.ico");
            desktopShortcut.WorkingDirectory = destinationPath;
            desktopShortcut.Save();


            string autostartShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk");
            // The old autostart entry is removed in every case and recreated only when the
            // autoStart setting is on. Turning the setting off therefore also clears a stale entry
            // from an earlier version.
            await DeleteFile(autostartShortcutPath);

            
            if (AccountManager.settings.userdata.autoStart)
            {
                IWshRuntimeLibrary.IWshShortcut autostartShortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShell().CreateShortcut(autostartShortcutPath);
                autostartShortcut.TargetPath = Path.Combine(destinationPath, "SchoolApp.exe");
                autostartShortcut.Description = "Automatically launches SchoolApp when you start your computer to save you some clicks";
                autostartShortcut.IconLocation = Path.Combine(destinationPath, "SchoolApp_Data", "ApplicationLogo.ico");
                autostartShortcut.WorkingDirectory = destinationPath;
                autostartShortcut.Save();
            }
            

            // Success popup: Quit closes the app, and Start launches the new copy through
            // StartNewVersion, which then quits this one.
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Update erfolgreich installiert", "Updated successfully"),
                LanguageManager.SetText($"Die neue Version der SchoolApp v{latestVersion} ist auf deinem Computer unter <i>{destinationPath}</i> gespeichert.\nAlle deine Einstellungen und Daten wurden übertragen und du kannst direkt unsere neuesten Funktionen nutzen.", $"The new version of the SchoolApp v{latestVersion} is stored on your computer at <i>{destinationPath}</i>.\nAll your settings and data has been transfered and your ready to start using our latest features."),
                PopUpData.Type.green, 
                LanguageManager.SetText("Verlassen", "Quit"), () => { 
                    Application.Quit(); }, 
            true,
                LanguageManager.SetText("Starten", "Start"), async () => { await StartNewVersion(destinationPath); }));
        }
        catch (Exception ex)
        {
            // Any exception from the file, download or shortcut steps lands here. It is logged,
            // and the popup offers a retry through MainManager.CheckForUpdates or quitting through
            // MainManager.Quit.
            ExceptionHandler.ThrowLogError(new ExceptionData() { exceptionMessage = ex.Message, exceptionStackTrace = ex.StackTrace });
            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Update fehlgeschlagen", "Updating failed"),
           LanguageManager.SetText("Beim Updaten ist etwas schiefgelaufen. Überprüfe deine Internetverbindung und versuche es erneut.\n\nInformiere dich auf unserer Website, woran das Problem liegen könnte und informiere gegebenenfalls die Developer über den Fehler.\nWenn das Updaten nicht funktioniert, deinstalliere SchoolApp und installiere sie von unsere Website neu.\n\nWir entschuldigen uns für die Umstände und arbeiten an einer Lösung!",
           "Something went wrong while updating. Check your connetion to the internet and try again.\n\nVisit our Website for more information on what might have caused this error and contact developers to report the issue.\nIf updating won't work for you, deinstall Schoolapp and download it again from our Website.\n\nWe are sincerly apoligizing for the inconvenience and trying to fixthe problem!"),
            PopUpData.Type.red,
            LanguageManager.SetText("Erneut versuchen", "Try again"),
            () => { manager.CheckForUpdates(); },
            true,
            LanguageManager.SetText("Beenden", "Quit"),
            () => { manager.Quit(); }));

            // Also writes the stack trace to test.txt inside the running build's data folder.
            File.WriteAllText(Path.Combine(Application.dataPath, "test.txt"), ex.StackTrace); 
        }
        finally
        {
            // Runs after success and failure alike, so the update screen never stays visible once
            // the try block ends.
            manager.autoUpdateScreen.SetActive(false);
        }
    }

    //Help from https://stackoverflow.com/questions/1406808/wait-for-file-to-be-freed-by-process
    private static async Task DeleteFile(string path)
    {

        // A missing file is skipped, so callers can clear paths without checking first. The short
        // delay yields before the caller continues.
        if(File.Exists(path))
        {
            UnityEngine.Debug.Log("delfiels");
            File.Delete(path);
            await Task.Delay(1);

        }
        
    }
    /// <summary>
    /// Empties and removes the folder through DeleteFilesInDirectory, which reports and swallows
    /// its own errors. If the folder still exists afterwards, a recursive Directory.Delete makes a
    /// second attempt, and any exception from that propagates to the caller.
    /// </summary>
    private static async Task DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            await DeleteFilesInDirectory(path);
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
    }



    /// <summary>
    /// Deletes the files, then each subfolder through the same routine, then the now empty folder
    /// with a non-recursive Directory.Delete. An exception stops the walk, is shown as a popup and
    /// is written to a randomly numbered text file in Application.dataPath. It is not rethrown.
    /// </summary>
    private static async Task DeleteFilesInDirectory(string folderPath)
    {

 
        try
        {
            foreach (var file in Directory.GetFiles(folderPath))
            {
                File.Delete(file);
            }

            foreach (var subfolder in Directory.GetDirectories(folderPath))
            {
                DeleteFilesInDirectory(subfolder);
            }

            Directory.Delete(folderPath);
            

        }
        catch (Exception e)
        {
            ExceptionHandler.ShowPopUp(new PopUpData("Error", "test", PopUpData.Type.red, ""), new ExceptionData(e));
            File.WriteAllText(Path.Combine(Application.dataPath, $"popup{new System.Random().Next(1, 10000)}.txt"), e.Message + e.StackTrace);
        }

        await Task.Delay(1);
        
    }

    /// <summary>
    /// Launches SchoolApp.exe from the given folder with that folder as working directory, then
    /// quits this instance. If starting fails, the exception is swallowed and the app stays open.
    /// </summary>
    public static async Task StartNewVersion(string path)
    {
        try
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(Path.Combine(path, "SchoolApp.exe")) { WorkingDirectory = path };
            p.Start();
            await Task.Delay(1);
            Application.Quit();
        }
        catch { }
    }

    /// <summary>
    /// Meant for the newly installed copy: DownloadUpdates writes new.txt into its exe folder, the
    /// parent of the data folder. The note's text is the old install path, which is emptied and
    /// removed before the note itself is deleted. Returns true in that case and false when no note
    /// exists.
    /// </summary>
    public static async Task<bool> HandleNewVersion ()
    {
        
        string filePathNewTxt = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "new.txt");
        
        if (File.Exists(filePathNewTxt))
        {
            await DeleteFilesInDirectory(File.ReadAllText(filePathNewTxt));
            await DeleteFile(filePathNewTxt);
            UnityEngine.Debug.Log("esxe");

            return true;
        }
        return false;
       
    }

}
