/*
 * Wraps HTTP calls to the app's server around one shared HttpClient. WebManager's static methods
 * build query URLs from the stored account settings, show the loading screen and await an
 * HttpRequest. GetResponseAsync and PostRequest split the reply on "<br>" and need its first part
 * to be "true"; GetStringAsync keeps the raw body. Failures are reported by posting an ErrorReport
 * as JSON. PostRequest reports its own failures through a webhook reporter, so a failing report
 * does not post again. Helper types carry parsed user data, server error details and pre-escaped
 * query parameters.
 */
using System;
using System.Net.Http;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class WebManager : MonoBehaviour
{
    /// <summary>
    /// One static client is reused by every request in this file.
    /// </summary>
    public static HttpClient client = new HttpClient();

    public static string GenerateToken()
    {
        // Returns 64 lowercase hex characters: the SHA-256 of the account id followed by a fixed
        // suffix.
        return Password.EncodeSha256(AccountManager.settings.identity.id + "TOKEN_SALT_PLACEHOLDER");
    }

    public enum ModifyUserRequestParameterName { username, lastonline, permission, os};

    public static async Task<HttpRequest> AddUserRequest()
    {
        LoadingHandler.ShowScreen(true);

        AccountManager.Settings user = AccountManager.settings;
        // string.Format writes each enum value by its name, so {2}={3} becomes lastonline=
        // followed by the escaped timestamp; the permission is an int and is not escaped.
        string requestUrl = QuaroLia.websiteUrl + string.Format("Request/ModifyUser.php?method=addUser&id={0}&signedup={1}&{2}={3}&{4}={5}&{6}={7}&{8}={9}",
            Uri.EscapeDataString(user.identity.id), Uri.EscapeDataString(user.identity.signedUp),
                ModifyUserRequestParameterName.lastonline, Uri.EscapeDataString(FormatDatetime()),
                ModifyUserRequestParameterName.username, Uri.EscapeDataString(user.userdata.username),
                ModifyUserRequestParameterName.permission, (int)user.userdata.permissionState,
                ModifyUserRequestParameterName.os, Uri.EscapeDataString(SettingsManager.GetOperatingSystem()));

        return await new HttpRequest(requestUrl).GetResponseAsync();
    }

    public static async Task<HttpRequest> ModifyUserRequest(bool visible, bool showException, params ModifyUserRequestParameter[] args)
    {
        LoadingHandler.ShowScreen(true);

        // The id is appended unescaped; each argument's parameter text is already escaped by
        // ModifyUserRequestParameter.
        string requestUrl = QuaroLia.websiteUrl + "Request/ModifyUser.php?method=modifyUser&id=" + AccountManager.settings.identity.id;
        foreach(ModifyUserRequestParameter arg in args)
        {
            requestUrl += "&" + arg.parameter;
        }

        return await new HttpRequest(requestUrl, visible, showException).GetResponseAsync();
    }

    public static async Task<(HttpRequest, RequestedUserData)> GetUserRequest()
    {
        LoadingHandler.ShowScreen(true);

        HttpRequest request = await new HttpRequest(QuaroLia.websiteUrl + "Request/ModifyUser.php?method=getUserByID&id=" + AccountManager.settings.identity.id).GetResponseAsync();

        if (!request.status.requestSuccess)
        {
            // A failure yields a status-only HttpRequest and null data, so callers must check
            // status before using the user.
            return (new HttpRequest(false), null);
        }

        // The user JSON is expected as the second "<br>" part, after the leading "true".
        RequestedUserData user = JsonUtility.FromJson<RequestedUserData>(request.content.ToStringArray()[1]);
        return (request, user);
    }

    public static async Task<HttpRequest> PostErrorReport(ExceptionData data)
    {
        LoadingHandler.ShowScreen(true);

        string url = "https://teamserver.example/Request/ExceptionHandler.php";
        
        // Runs hidden and without a popup; the report carries the current user's name and id.
        return await new HttpRequest(url, false, false).PostRequest(new ErrorReport(data, AccountManager.settings).ToJson());
    }

    public static async Task<HttpRequest> PostErrorReport(HttpRequest.RequestExceptionData data)
    {
        LoadingHandler.ShowScreen(true);

        string url = "https://teamserver.example/Request/ExceptionHandler.php";

        return await new HttpRequest(url, false, false).PostRequest(new ErrorReport(data, AccountManager.settings).ToJson());
    }

    public static async Task<(HttpRequest response, string value)> GetString(string url)
    {
        // Checked without retry callbacks; with no connection, an unsuccessful request and an
        // empty string are returned.
        if(!ExceptionHandler.InternetAvailability())
        {
            return (new HttpRequest(false), "");
        }

        HttpRequest request = await new HttpRequest(url).GetStringAsync();

        // Falls back to an empty string when content was never set.
        return (request, request.content?.ToString() ?? "");
    }

    public static async Task<HttpRequest> HandleNews()
    {
        LoadingHandler.ShowScreen(true);

        HttpRequest response = await new HttpRequest(QuaroLia.websiteUrl + "Request/GetNews.php", false, false).GetResponseAsync();

        if(!response.status.requestSuccess)
        {
            return new HttpRequest(false);
        }

        string[] content = response.content.ToStringArray();

        List<string> news = content.ToList();
        List<string> old = AccountManager.settings.userdata.openedNews.ToList();

        // Drops the leading status part, leaving only news names.
        news.RemoveAt(0);

        // Forgets opened entries the server no longer lists, so the stored list stays bounded:
        // stored [a, c] with server parts true, a, b leaves [a].
        old = old.Where(x => news.Contains(x)).ToList();

        foreach (string file in news)
        {
            if(!old.Contains(file))
            {
                HttpRequest newsFile = await new HttpRequest(QuaroLia.websiteUrl + "assets/news/" + file + ".txt").GetStringAsync();
                // A name is marked opened only after its text downloads, so a failed fetch is
                // tried again on the next call. In the example, b is fetched, shown and added,
                // giving [a, b].
                if (!newsFile.status.requestSuccess) continue;
                old.Add(file);
                ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("Hey, es gibt Neuigkeiten für dich!", "Hey, there are some news for you!"), newsFile.content.ToString(), PopUpData.Type.black, ""));
            }
        }

        AccountManager.settings.userdata.openedNews = old.ToArray();
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);

        return response;
    }

    public static async Task<HttpRequest> ApproveId(string id)
    {
        LoadingHandler.ShowScreen(true);

        // The id goes into the query unescaped.
        string url = QuaroLia.websiteUrl + "Request/GetUserData.php?method=approveID&id=" + id;

        return await new HttpRequest(url).GetResponseAsync();
    }

    public static string FormatDatetime()
    {
        DateTime date = DateTime.Now;
        // Zero-padded fields joined by underscores: a four-digit year, then two-digit month, day,
        // hour, minute and second.
        return string.Format("{0:0000}_{1:00}_{2:00}_{3:00}_{4:00}_{5:00}", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
    }
}

/// <summary>
/// Holds one request's URL, options and results. A request method fills status, content, headers
/// and duration on this instance and returns it, or returns a fresh failed instance.
/// </summary>
public class HttpRequest
{
    public RequestStatus status
    {
        get;
        private set;
    }
    public ResponseContent content
    {
        get;
        private set;
    }
    public System.Net.Http.Headers.HttpResponseHeaders requestInformation
    {
        get;
        private set;
    }
    public RequestException requestException
    {
        get;
        private set;
    }
    public TimeSpan requestDuration
    {
        get;
        private set;
    }

    public string httpUrl
    {
        get;
        set;
    }

    private bool backgroundprocessVisible;
    private bool showExceptionScreen;

    /// <summary>
    /// visible controls whether the loading screen is shown at the start; showException controls
    /// whether a popup appears when the request throws.
    /// </summary>
    public HttpRequest(string url = null, bool visible = true, bool showException = true)
    {
        httpUrl = QuaroLia.Server(url);
        backgroundprocessVisible = visible;
        showExceptionScreen = showException;
    }

    /// <summary>
    /// Marks a failure without a request; only status is set, so content, headers and
    /// requestException stay null.
    /// </summary>
    public HttpRequest(bool successful)
    {
        status = new RequestStatus(successful);
    }

    public class ResponseContent
    {
        private string content;

        public ResponseContent(string _content = "")
        {
            content = _content;
        }

        public string[] ToStringArray()
        {
            // Empty parts are dropped, so "true<br><br>x" gives ["true", "x"].
            return content.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
        }

        public override string ToString()
        {
            return content;
        }
    }

    public class RequestStatus
    {
        /// <summary>
        /// For protocol replies, requestSuccess means the first part was "true"; in GetStringAsync
        /// it mirrors the HTTP status check, as httpSuccess always does.
        /// </summary>
        public bool requestSuccess { get; set; }
        public bool httpSuccess { get; set; }

        public RequestStatus(bool requestSuccessful = false, bool httpSuccesful = false)
        {
            requestSuccess = requestSuccessful;
            httpSuccess = httpSuccesful;
        }
    }

    private async Task HandleResponse(HttpResponseMessage response, bool postErrorReport = true)
    {
        string result = await response.Content.ReadAsStringAsync();
        content = new ResponseContent(result);

        // A blank body becomes "empty", which keeps ToStringArray()[0] valid and is the marker
        // that GetResponseAsync retries on.
        if (content.ToString().Trim().Length == 0)
        {
            content = new ResponseContent("empty");
        }

        status = new RequestStatus(content.ToStringArray()[0] == "true", response.IsSuccessStatusCode);

        // A first part of "false" means the second part holds a JSON error description. Any other
        // value, including "empty", produces a generic report with the body, URL and user.
        if(content.ToStringArray()[0] != "true")
        {
            Debug.Log(content.ToString());

            if (content.ToStringArray()[0] == "false")
            {
                requestException = new RequestException(content.ToStringArray()[1]);
                // postErrorReport is false when PostRequest calls this method, so a failing report
                // upload does not start another upload.
                if (postErrorReport) await WebManager.PostErrorReport(requestException.data);
            }
            else
            {
                Debug.Log("exe");
                ExceptionData Data = new ExceptionData("WebRequest failed", "Server did not return true", null);
                Data.exceptionMessage = "Content: " + content + " /n Url: " + httpUrl + " /n Username: "+ AccountManager.settings.userdata.username + " /n ID: " + AccountManager.settings.identity.id;
                if (postErrorReport) await WebManager.PostErrorReport(Data);
            }
        }

        requestInformation = response.Headers;
    }

    public class RequestException
    {
        public RequestException(string content)
        {
            // Null or blank text gives null data, which IsNull reports.
            data = ((content == null || content.Trim().Length == 0) ? null : JsonUtility.FromJson<RequestExceptionData>(content));
        }

        public bool IsNull()
        {
            return data == null;
        }

        public RequestExceptionData data
        {
            private set;
            get;
        }
    }

    /// <summary>
    /// Public fields and a parameterless constructor let JsonUtility fill it from the server's
    /// error JSON; field names must match its keys.
    /// </summary>
    public class RequestExceptionData
    {
        public string errortitle;
        public string errormessage;
        public string file;
        public string line;
        public string function;

        public RequestExceptionData()
        { }
    }

    public async Task<HttpRequest> GetResponseAsync()
    {
        DateTime requestStart = DateTime.Now;

        if(backgroundprocessVisible) {LoadingHandler.ShowScreen(true);}

        if (!ExceptionHandler.InternetAvailability(() => { GetResponseAsync(); }, () => { LoadingHandler.ShowScreen(false); })) {return new HttpRequest(false); }

        try
        {
            // Makes up to four attempts while the body stays "empty", and every attempt, even a
            // successful one, ends with a 500 ms wait. Three empty replies followed by "true" take
            // four attempts and two seconds of waiting.
            int tryGet = 0;

            do
            {
                HttpResponseMessage response = await WebManager.client.GetAsync(httpUrl);
                await HandleResponse(response);

                await Task.Delay(500);

                tryGet++;
            }
            while (content.ToString() == "empty" && tryGet < 4);
            
            requestDuration = DateTime.Now - requestStart;

            return this;
        }
        catch (Exception ex)
        {
            // A thrown error shows a popup only when showExceptionScreen is set, always posts a
            // report, and returns a fresh failed instance instead of this one.
            if(showExceptionScreen)
            {
                ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));
            }

            await WebManager.PostErrorReport(new ExceptionData("WebReuest error", "GetResponse()Url: " + httpUrl, ex));

            return new HttpRequest(false);
        }
        finally
        {
            // Hides the loading screen on every path, even when the request was created with
            // visible false.
            LoadingHandler.ShowScreen(false);
        }
    }

    public async Task<HttpRequest> GetStringAsync()
    {
        DateTime requestStart = DateTime.Now;

        if (backgroundprocessVisible) { LoadingHandler.ShowScreen(true); }

        if (!ExceptionHandler.InternetAvailability(() => { GetStringAsync(); }, () => { LoadingHandler.ShowScreen(false); })) { return new HttpRequest(false); }

        try
        {
            // Single attempt with no "true" protocol; the raw body is kept and both status flags
            // follow the HTTP status.
            HttpResponseMessage response = await WebManager.client.GetAsync(httpUrl);
            string result = await response.Content.ReadAsStringAsync();

            content = new ResponseContent(result);

            requestInformation = response.Headers;
            requestDuration = DateTime.Now - requestStart;

            status = new RequestStatus(response.IsSuccessStatusCode, response.IsSuccessStatusCode);

            return this;
        }
        catch (Exception ex)
        {
            if (showExceptionScreen)
            {
                ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));
            }

            await WebManager.PostErrorReport(new ExceptionData("WebReuest error", "GetString()Url: " + httpUrl, ex));

            return new HttpRequest(false);
        }
        finally
        {
            LoadingHandler.ShowScreen(false);
        }
    }

    public async Task<HttpRequest> PostRequest(string postContent)
    {
        DateTime requestStart = DateTime.Now;

        if (backgroundprocessVisible) { LoadingHandler.ShowScreen(true); }

        if (!ExceptionHandler.InternetAvailability(() => { PostRequest(postContent); }, () => { LoadingHandler.ShowScreen(false); })) { return new HttpRequest(false); }

        try
        {
            HttpRequestMessage Request = new HttpRequestMessage()
            {
                RequestUri = new Uri(httpUrl),
                Method = HttpMethod.Post,
                Content = new StringContent(postContent, System.Text.Encoding.UTF8, "application/json")
            };

            HttpResponseMessage response = await WebManager.client.SendAsync(Request);
            await HandleResponse(response, false);

            // Failures here go to the webhook reporter and not to PostErrorReport, because
            // PostErrorReport itself calls this method.
            if(!status.requestSuccess)
            {
                DiscordWebhook.SendErrorReport(new ExceptionData() { infoTitle = "WebRequest Error", infoMessage = content.ToString() });
            }

            requestDuration = DateTime.Now - requestStart;

            return this;
        }
        catch (Exception ex)
        {
            if (showExceptionScreen)
            {
                ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));
            }

            DiscordWebhook.SendErrorReport(new ExceptionData("WebReuest error", "PostRequest()Url: " + httpUrl, ex));

            return new HttpRequest(false);
        }
        finally
        {
            LoadingHandler.ShowScreen(false);
        }
    }
}

/// <summary>
/// Filled by JsonUtility in GetUserRequest; field names must match the server's JSON keys.
/// </summary>
public class RequestedUserData
{
    public string username;
    public int permission;
    public string signedup;
    public string lastonline;
    public string os;
}

public class ModifyUserRequestParameter
{
    public string name;
    public string value;

    public ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName _name, string _value)
    {
        name = _name.ToString();
        value = _value;

        // A null or empty value becomes "%uninstantiated%", which escaping turns into
        // "%25uninstantiated%25".
        if(value == null || value == "")
        {
            value = "%uninstantiated%";
        }

        // Built once here; a username "A B" gives "username=A%20B".
        parameter = name + '=' + Uri.EscapeDataString(value);
    }

    public string parameter
    {
        get;
        private set;
    }
}
