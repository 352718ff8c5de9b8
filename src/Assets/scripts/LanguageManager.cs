/*
 * Switches the UI language and picks German or English text for strings built in code.
 */
using Google.Apis.Calendar.v3;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageManager : MonoBehaviour
{
    public static void SetLanguage(AccountManager.Languages language) {

        // Resources.FindObjectsOfTypeAll also returns inactive objects, so hidden panels switch
        // language too.
        Language[] allObj = Resources.FindObjectsOfTypeAll<Language>();

        foreach (Language obj in allObj)
        {
            obj.SetLanguage(language);
        }

        CalendarManager.lastRefresh = default;
        CalculationManager.currentCalculationType = CalculationManager.CalculationTypes.None;
    }

    public static string SetText(string deutsch, string english) {

        // Without saved settings, and for any language other than the two checked here, the
        // English text is returned.
        if (!AccountManager.Settings.Exist())
            return english;

        if (AccountManager.settings.userdata.language == AccountManager.Languages.english)
            return english;

        if (AccountManager.settings.userdata.language == AccountManager.Languages.deutsch)
            return deutsch;

        return english;
    }
}
