/*
 * Shows error pop-ups and sends error reports. Every Unity log entry of type Error or Exception is
 * turned into a red pop-up, and outside the editor its message and stack trace are posted through
 * WebManager. The static UI references must be assigned before Start runs, because Start
 * immediately deactivates errorScreen. ThrowLogError feeds this same path: its Debug.LogError call
 * raises logMessageReceived, so a subscribed handler shows a pop-up for it. InternetAvailability
 * is a guard that callers check before network actions; it returns false and shows a retry pop-up
 * when offline.
 */
using System;
using System.Net.NetworkInformation;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExceptionHandler : MonoBehaviour
{
    #region UI REFERENCES
    public static GameObject popUpScreen;
    public static GameObject canvas;

    public static GameObject errorScreen;
    public static Button errorScreenTrigger;
    public static TextMeshProUGUI txt_infoTitle;
    public static TextMeshProUGUI txt_infoMessage;
    public static TextMeshProUGUI txt_exceptionMessage;
    
    public static Button bt_actionProceed;
    public static TextMeshProUGUI txt_buttonProceed;

    public static Button bt_actionOptional;
    public static TextMeshProUGUI txt_buttonOptional;

    #endregion

    public class ErrorMessages
    {
        /// <summary>
        /// These are properties, not stored strings, so each read follows the language selected at
        /// that moment.
        /// </summary>
        public static string connectionError { get => LanguageManager.SetText(
            "Überprüfe deine Internetverbindung und versuche es erneut",
            "Check your connection to the internet and try again"); }
        public static string contactDevelopers { get => LanguageManager.SetText(
            "Falls das Problem bestehen bleiben sollte, kontaktiere Entwickler und melde das Problem",
            "If the error persists, contact developers and report the problem");  }

        public static string tryAgain { get => LanguageManager.SetText("Erneut versuchen", "Try again"); }
    }

    void Start()
    {
        errorScreen.SetActive(false);

        // The subscription lives only as long as this component: OnDestroy removes it, so no
        // pop-ups appear from logs after the object is gone.
        Application.logMessageReceived += _onLogMessageReceived;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= _onLogMessageReceived;
    }

    private async void _onLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Logs of type Log, Warning and Assert return here, so only errors and exceptions reach
        // the user.
        if (type != LogType.Error && type != LogType.Exception)
            return;

        ShowPopUp(new PopUpData(
            LanguageManager.SetText("Ein unbekannter Fehler ist aufgetreten", "An unknown error occured"), 
            LanguageManager.SetText(
                "Wir wissen nicht genau was gerade passiert ist, aber eine Fehlermeldung wurde an uns übertragen und versuchen das Problem zu beheben.\nFalls der Fehler weiterhin bestehen sollte, zögere nicht die Entwickler zu kontaktieren und melde das Problem.",
                "We don't know what just happened but an error  report was sent to us and we try fixing the problem. If the error persists, don't fear contacting developers and reporting your trouble."),
            PopUpData.Type.red,
            ""), new ExceptionData() { exceptionMessage = condition, exceptionStackTrace = stackTrace });
    }

    #region ERROR METHODS
    public static void ThrowLogError(ExceptionData e)
    {
        // The title goes to a normal log entry. Only the second line, as an error, reaches
        // _onLogMessageReceived.
        Debug.Log($"{e.infoTitle} | {e.exceptionMessage}");
        Debug.LogError($"{e.exceptionMessage} | {e.exceptionStackTrace}");
    }

    public static async void ShowPopUp(PopUpData data, ExceptionData e = null)
    {

        // Each call creates a new pop-up under the canvas, so repeated errors stack several
        // windows instead of reusing one.
        GameObject newPopUp = Instantiate(popUpScreen, canvas.transform);

        PopUp popUpScript = newPopUp.GetComponent<PopUp>();

        popUpScript.DisplayWindow(data);

        // Reports are posted only when exception data is given and the game is not running in the
        // editor, so pop-ups without exception data and errors during editor tests send nothing.
        if (e != null && !Application.isEditor) {
            await WebManager.PostErrorReport(e);
        }
    }

    public static bool InternetAvailability(UnityEngine.Events.UnityAction retry = null, Action action = null)
    {

        // Both the operating system and Unity must report a connection; either check alone failing
        // counts as offline.
        if (NetworkInterface.GetIsNetworkAvailable() && Application.internetReachability != NetworkReachability.NotReachable)
            return true;

        // The loading screen is hidden first so it does not stay over the pop-up.
        LoadingHandler.ShowScreen(false);

        ShowPopUp(new PopUpData(
            LanguageManager.SetText(
                "Verbindung fehlgeschlagen",
                "Connection failed"),
            LanguageManager.SetText(
            "Du musst für diese Aktion mit dem Internet verbunden sein.",
            "You need to establish a connection to the internet for this action"), 
            PopUpData.Type.red,
            LanguageManager.SetText(
                "Erneut versuchen",
                "Try again"),
            retry,
            true));

        // The optional action runs right after the pop-up is shown, not when the user presses
        // retry; retry is passed to the pop-up for the button.
        action?.Invoke();

        return false;
    }
    #endregion
}
