/*
 * Copies an error's title, message, exception text and location, plus the current user's name and
 * id, into public fields. JsonUtility turns these fields into the JSON body of an error report.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ErrorReport
{
    public string infotitle = "No title provided";
    public string infomessage = "No message provided";
    public string exceptionmessage = "No exception provided";
    public string exceptionstacktrace = "No stacktrace provided";
    public string username = "unspecified";
    public string id = "unspecified";
    public string date = "unspecified";

    public ErrorReport(ExceptionData e, AccountManager.Settings user)
    {
        infotitle = e.infoTitle;
        infomessage = e.infoMessage;
        exceptionmessage = e.exceptionMessage;
        exceptionstacktrace = e.exceptionStackTrace;
        username = user.userdata.username;
        id = user.identity.id;
        // Colons become underscores, so a time of 14:05:09 is stored as 14_05_09; the date part
        // follows the current culture's format.
        date = DateTime.Now.ToString().Replace(':', '_');
    }

    public ErrorReport(HttpRequest.RequestExceptionData e, AccountManager.Settings user)
    {
        infotitle = "WebResponse Error";
        infomessage = e.errortitle;
        exceptionmessage = e.errormessage;
        // Server errors carry no stack trace, so the location is written as "file: function
        // l.line".
        exceptionstacktrace = e.file + ": " + e.function + " l." + e.line;
        username = user.userdata.username;
        id = user.identity.id;
        date = DateTime.Now.ToString().Replace(':', '_');
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
