/*
 * Downloads a substitution-plan XML for one weekday, parses its header, change rows and footer,
 * and builds the scroll view's contents from prefab copies. LoadVertretungsplan shows the loading
 * screen and hides the main menu. It calls SetVertretungsPlan only on a reload or while the static
 * loaded flag is false. SetVertretungsPlan resolves the day, replaces the scroll content,
 * downloads to a file, reads and deletes it, then fills the UI and sets the flag.
 * OpenVertretungsplanInWebMethod repeats the day logic to open the same address outside the app.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Xml;
using System.Threading.Tasks;
using System.Net;
using UnityEngine.Events;

public class VertretungsplanManager : MonoBehaviour
{
    public GameObject MainMenuScreen;
    public GameObject VertretungsplanScreen;
    public GameObject field_Änderungen;
    public TextMeshProUGUI txt_VetretungsplanSpecification;
    public TextMeshProUGUI txt_vertretungsplan_subtitle;
    public TextMeshProUGUI txt_vertretungsplan_informationen;
    public TextMeshProUGUI txt_vertretungsplan_keineänderungen;
    public VerticalLayoutGroup scrollviewLayoutGroupPrefab_vertretungsplan;
    public ScrollRect ScrollView_Vertretungsplan;

    /// <summary>
    /// Static, so every instance shares it; only a SetVertretungsPlan call that gets through
    /// parsing sets it.
    /// </summary>
    public static bool vertretungsplanIsLoaded = false;

    /// <summary>
    /// morgen means the day after today; each other value names a fixed weekday.
    /// </summary>
    public enum Wochentage { morgen, montag, dienstag, mittwoch, donnerstag, freitag }

    public async void LoadVertretungsplan(bool isReload)
    {
        LoadingHandler.ShowScreen(true);

        MainMenuScreen.SetActive(false);

        if (isReload || vertretungsplanIsLoaded == false)
        {
            // In the full version an empty class string selects every row, since any string
            // contains the empty string; otherwise only rows whose class text contains the user's
            // class are shown.
            await SetVertretungsPlan(Wochentage.morgen, (AccountManager.settings.vertretungsplan.fullVersion == true ? "" : AccountManager.settings.userdata.klasse));
        }

        LoadingHandler.ShowScreen(false);
    }

    public void OpenVertretungsplanInWeb()
    {
        OpenVertretungsplanInWebMethod(Wochentage.morgen);
    }

    #region Vertretungsplan laden

    public async Task SetVertretungsPlan(Wochentage wochentag = Wochentage.morgen, string requestedKlasse = "")
    {
        // Yields once before any work, so the rest runs as a continuation and not synchronously
        // inside the caller.
        await Task.Delay(1);

        // Hands InternetAvailability a lambda that reruns this call with the same arguments and
        // one that hides the loading screen; when the check fails, nothing else happens.
        if (!ExceptionHandler.InternetAvailability(() => { SetVertretungsPlan(wochentag, requestedKlasse); }, () => { LoadingHandler.ShowScreen(false);})) { return; }

        // Replaces the old layout group with a fresh instance set as the scroll content, so rows
        // from an earlier load are not kept. This runs before the download, so a failed download
        // leaves the list empty.
        if(ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>() != null)
        {
            Destroy(ScrollView_Vertretungsplan.GetComponentInChildren<VerticalLayoutGroup>().gameObject);
        }
        GameObject scrollview = Instantiate(scrollviewLayoutGroupPrefab_vertretungsplan.gameObject, ScrollView_Vertretungsplan.transform);
        ScrollView_Vertretungsplan.content = scrollview.GetComponent<RectTransform>();

        string wochentags;
        // Maps the first three letters of the English DayOfWeek name to the two-letter German
        // abbreviation used in the file name.
        Dictionary<string, string> engToGerDays = new Dictionary<string, string>(){{"Mon", "Mo"},{"Tue", "Di"},{"Wed", "Mi"},{"Thu", "Do"},{"Fri", "Fr"},{"Sat", "Sa"},{"Sun", "So"}};

        if(wochentag != Wochentage.morgen)
        {
            // A named day gives its lowercase first two letters; dienstag gives "di".
            wochentags = wochentag.ToString().Remove(2);
        }
        else
        {
            // On a Wednesday, AddDays(1) gives Thursday, "Thu", then "Do".
            wochentags = engToGerDays[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        }

        // Weekends fall back to Monday; on a Friday, tomorrow is "Sa", which becomes "Mo".
        if (wochentags == "Sa" || wochentags == "So")
        {
            wochentags = "Mo";
        }

        string url = "https://cms.sachsen.schule/fileadmin/_special/gruppen/837/Vertretungsplan/p" + wochentags + ".xml";
        // The file lands in the application's data folder and is deleted right after parsing.
        string path = System.IO.Path.Combine(Application.dataPath, "Vertretungsplan.xml");

        try
        {
            using (WebClient client = new WebClient())
            {
                // The address goes through QuaroLia.Server before the download.
                await client.DownloadFileTaskAsync(QuaroLia.Server(url), path);
            }
        }
        catch (Exception ex)
        {
            // On any download error, the loading screen is hidden and a red popup offers a retry
            // with the same day and class. An error report is then posted and the method returns
            // with the loaded flag untouched.
            LoadingHandler.ShowScreen(false);

            ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Vetretungsplan konnte nicht geladen werden", "Vertertungsplan could not be loaded"),
                                                     LanguageManager.SetText("Beim download des Vertretungsplans ist ein Fehler aufgetreten. Überprüfe deine Internetverbindung und versuche es nochmal!",
                                                    "Something went wrong while downloading the Vertretungslplan. Check your connection to the internet and try again!"),
                                                    PopUpData.Type.red,
                                                    LanguageManager.SetText("Erneut versuchen", "Try again"),
                                                    () =>
                                                    {
                                                        SetVertretungsPlan(wochentag, requestedKlasse);
                                                    })
                                                    );


            await WebManager.PostErrorReport(new ExceptionData(ex));

            return;
        }

        string changed = "";
        string klasse = "";
        string stunde = "";
        string fach = "";
        string lehrer = "";
        string raum = "";
        string information = "";

        // Counts matched change rows. The "Änderungen" heading is created only before the first
        // match, and a zero count after the haupt block adds the no-changes text.
        int Änderungen = 0;


        XmlDocument xDoc = new XmlDocument();
        // A null resolver stops XmlDocument from fetching external DTDs or entities named in the
        // downloaded file.
        xDoc.XmlResolver = null;
        xDoc.Load(path);
        XmlElement root = xDoc.DocumentElement;

        // After Load the whole document is in memory, so the file can be removed at once.
        System.IO.File.Delete(path);

        foreach (XmlNode node in root.ChildNodes)
        {
            // Top-level children are matched by name: kopf supplies the title, haupt the change
            // rows and fuss the extra information; other names are ignored.
            if (node.Name == "kopf")
            {
                foreach (XmlNode item in node.ChildNodes)
                {
                    if (item.Name == "titel")
                    {
                        if (requestedKlasse == "")
                        {
                            txt_VetretungsplanSpecification.text = item.InnerText;
                        }
                        else
                        {
                            // With a class filter, the title reads, for example, "5a - " followed
                            // by the header's title text.
                            txt_VetretungsplanSpecification.text = requestedKlasse + " - " + item.InnerText;
                        }
                    }
                }
            }
            if (node.Name == "haupt")
            {
                foreach (XmlNode item in node.ChildNodes)
                {
                    // Substring match on the first column, so a filter of "5" would also accept
                    // rows for "5a" and "5b".
                    if (item.ChildNodes.Item(0).InnerText.Contains(requestedKlasse))
                    {
                        if(Änderungen == 0)
                        {
                            TextMeshProUGUI änderungensubtitel = Instantiate(txt_vertretungsplan_subtitle, scrollview.transform);
                            änderungensubtitel.text = "Änderungen";
                            änderungensubtitel.color = AppearanceManager.SetColor(Color.black, Color.white);
                        }

                        // Columns are read by position 0 to 5, so each row is expected to have at
                        // least six children in this order.
                        klasse = item.ChildNodes.Item(0).InnerText;
                        stunde = item.ChildNodes.Item(1).InnerText;
                        fach = item.ChildNodes.Item(2).InnerText;
                        lehrer = item.ChildNodes.Item(3).InnerText;
                        raum = item.ChildNodes.Item(4).InnerText;
                        information = item.ChildNodes.Item(5).InnerText;

                        // Empty lesson, subject, teacher and room cells show "----"; empty
                        // information stays blank.
                        if (stunde.Length == 0) { stunde = "----"; }
                        if (fach.Length == 0) { fach = "----"; }
                        if (lehrer.Length == 0) { lehrer = "----"; }
                        if (raum.Length == 0) { raum = "----"; }

                        // Each matched row gets its own copy of the row prefab, and its text
                        // children are filled by their object names.
                        TMP_Text[] changedRef = Instantiate(field_Änderungen, scrollview.transform, false).GetComponentsInChildren<TMP_Text>();

                        for (int i = 0; i < changedRef.Length; i++)
                        {
                            TMP_Text refe = changedRef[i];

                            // Names are lowercased and tested against every key in turn, so a
                            // child whose name contains several keys keeps the value of the last
                            // one.
                            if (refe.gameObject.name.ToLower().Contains("klasse")){ refe.text = klasse; }
                            if (refe.gameObject.name.ToLower().Contains("stunde")){ refe.text = stunde; }
                            if (refe.gameObject.name.ToLower().Contains("fach")){ refe.text = fach; }
                            if (refe.gameObject.name.ToLower().Contains("lehrer")){ refe.text = lehrer; }
                            if (refe.gameObject.name.ToLower().Contains("raum")){ refe.text = raum; }
                            if (refe.gameObject.name.ToLower().Contains("info")){ refe.text = information; }

                            // The colour from AppearanceManager.SetColor(black, white) is applied
                            // to every text child, whether or not a key matched.
                            refe.color = AppearanceManager.SetColor(Color.black, Color.white);

                            
                        }
                        Änderungen++;
                    }
                }
                if (Änderungen == 0)
                {
                    Instantiate(txt_vertretungsplan_keineänderungen, scrollview.transform).color = AppearanceManager.SetColor(Color.black, Color.white);
                    
                }
            }
            // Declared inside the loop, so it starts empty for each top-level node and only
            // collects the fuss node's children.
            string information2 = string.Empty;

            if (node.Name == "fuss")
            {
                foreach (XmlNode item in node.ChildNodes)
                {
                    // Each footer child becomes one line ending in a newline.
                    information2 += item.InnerText + '\n';
                }

                // The heading and text block are added only when the footer had at least one
                // child.
                if (information2 != string.Empty)
                {
                    TextMeshProUGUI infosubtitel = Instantiate(txt_vertretungsplan_subtitle, scrollview.transform);
                    infosubtitel.text = "Zusätzliche Informationen";
                    infosubtitel.color = AppearanceManager.SetColor(Color.black, Color.white);

                    TextMeshProUGUI infos = Instantiate(txt_vertretungsplan_informationen, scrollview.transform);
                    infos.text = information2;
                    infos.color = AppearanceManager.SetColor(Color.black, Color.white);
                }
            }
        }

        if (changed.Length == 0)
        {
            txt_vertretungsplan_keineänderungen.enabled = true;
        }
        else
        {
            txt_vertretungsplan_keineänderungen.enabled = false;
        }

        LoadingHandler.ShowScreen(false);

        // Set only here, after parsing, so later non-reload calls to LoadVertretungsplan skip the
        // download.
        vertretungsplanIsLoaded = true;
    }

    public void OpenVertretungsplanInWebMethod(Wochentage wochentag = Wochentage.morgen)
    {
        string wochentags = null;
        Dictionary<string, string> engToGerDays = new Dictionary<string, string>() { { "Mon", "Mo" }, { "Tue", "Di" }, { "Wed", "Mi" }, { "Thu", "Do" }, { "Fri", "Fr" }, { "Sat", "Sa" }, { "Sun", "So" } };

        if (wochentag != Wochentage.morgen)
        {
            wochentags = wochentag.ToString().Remove(2);
        }
        else
        {
            wochentags = engToGerDays[DateTime.Today.AddDays(1).DayOfWeek.ToString().Remove(3)];
        }

        if (wochentags == "Sa" || wochentags == "So")
        {
            wochentags = "Mo";
        }

        string url = "https://cms.sachsen.schule/fileadmin/_special/gruppen/837/Vertretungsplan/p" + wochentags + ".xml";
        // Unlike the download, the plain address is used without QuaroLia.Server and passed to
        // Process.Start.
        System.Diagnostics.Process.Start(url);
    }

    #endregion
}
