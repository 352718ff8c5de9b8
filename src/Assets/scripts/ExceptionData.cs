/*
 * Carries the texts shown to the user and sent in error reports: a readable title and message plus
 * the exception's message and stack trace. Every field starts with placeholder text, which the
 * constructors overwrite only from the values they get. ExceptionHandledData pairs such a record
 * with a success flag and extra return values.
 */
using System;
using UnityEngine;

public class ExceptionData
{
    public string infoTitle = "No Title provided";
    public string infoMessage = "No Description provided";
    public string exceptionMessage = "No Message provided";
    public string exceptionStackTrace = "No Stacktrace provided";

    /// <summary>
    /// Any null argument keeps its placeholder, so a parameterless call yields a record of
    /// placeholders only.
    /// </summary>
    public ExceptionData(string title = null, string message = null, Exception e = null)
    {
        if (title != null)
            infoTitle = title;

        if (message != null)
            infoMessage = message;

        if (e != null)
        {
            exceptionMessage = e.Message;
            exceptionStackTrace = e.StackTrace;
        }
    }
    /// <summary>
    /// Title and message are copied only when e is non-null, and then even when they are null, so
    /// they replace the placeholders.
    /// </summary>
    public ExceptionData(Exception e,string title = null, string message = null)
    {
        if (e != null)
        {
            exceptionMessage = e.Message;
            exceptionStackTrace = e.StackTrace;

            infoTitle = title;
            infoMessage = message;
        }
    }

    public ExceptionData(ErrorReport e) {
        if (e != null)
        {
            this.exceptionMessage = e.infotitle;
            this.exceptionStackTrace = e.exceptionstacktrace;

            this.infoTitle = e.infotitle;
            this.infoMessage = e.infomessage;
        }
    }
}

public class ExceptionHandledData {

    public bool exceptionOccured;

    public ExceptionData e;

    public object[] args = new object[] { };

    /// <summary>
    /// A null e still yields an ExceptionData object, holding the placeholder texts.
    /// </summary>
    public ExceptionHandledData(bool exception = false, Exception e = null,params object[] args) {

        this.exceptionOccured = exception;

        this.e = new ExceptionData(e);

        this.args = args;
    }
}
