// Stand-in for SchoolApp's servers (team web server, GitHub, school CMS, Discord webhook): serves a folder's files and answers the app's PHP requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public static class Program
{
    static string root;
    static readonly object consoleLock = new object();
    static readonly Dictionary<string, Dictionary<string, string>> users = new Dictionary<string, Dictionary<string, string>>();
    static readonly string[] userFields = { "signedup", "lastonline", "username", "permission", "os" };
    static readonly string[] modifiableFields = { "username", "lastonline", "permission", "os" };

    public static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: Server.exe PORT FOLDER");
            return 2;
        }
        root = Path.GetFullPath(args[1]);

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add($"http://localhost:{port}/");
        listener.Start();
        Log($"Server listening on http://127.0.0.1:{port}/ serving {root}");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Task.Run(() => Handle(context));
        }
    }

    static void Log(string line)
    {
        lock (consoleLock)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }
    }

    static void Handle(HttpListenerContext context)
    {
        try
        {
            HttpListenerRequest request = context.Request;
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)).TrimStart('/');
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
            Log($"{request.HttpMethod} /{path}");

            if (request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    body = reader.ReadToEnd();
                Log($"POST /{path} body: {body}");
                // Every POST, whatever its path, is only logged and answered with status 200 and
                // the body true, whereas Discord's webhook endpoint answers a successful post with
                // 204 and an empty body unless wait=true is asked for.
                Answer(context, 200, "true");
            }
            else if (path.Equals("Request/ModifyUser.php", StringComparison.OrdinalIgnoreCase))
                Answer(context, 200, ModifyUser(path, query));
            else if (path.Equals("Request/GetUserData.php", StringComparison.OrdinalIgnoreCase))
                Answer(context, 200, GetUserData(path, query));
            else if (path.Equals("Request/GetNews.php", StringComparison.OrdinalIgnoreCase))
                Answer(context, 200, GetNews());
            else
                ServeFile(context, path);
        }
        catch (Exception e)
        {
            Log("error: " + e.Message);
            try { Answer(context, 500, "false<br>" + Error("Server error", e.Message, "", "")); } catch { }
        }
    }

    static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = part.IndexOf('=');
            string name = Unescape(eq < 0 ? part : part.Substring(0, eq));
            result[name] = eq < 0 ? "" : Unescape(part.Substring(eq + 1));
        }
        return result;
    }

    static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    static string Get(Dictionary<string, string> query, string name) => query.TryGetValue(name, out string value) ? value : null;

    static string Error(string title, string message, string file, string function)
    {
        return new JObject { ["errortitle"] = title, ["errormessage"] = message, ["file"] = file, ["line"] = "0", ["function"] = function }
            .ToString(Newtonsoft.Json.Formatting.None);
    }

    static string ModifyUser(string path, Dictionary<string, string> query)
    {
        string method = Get(query, "method") ?? "";
        string id = Get(query, "id");
        if (id == null)
            return "false<br>" + Error("Missing id", "The request has no id.", path, method);

        lock (users)
        {
            switch (method)
            {
                case "addUser":
                    Dictionary<string, string> user = new Dictionary<string, string>();
                    foreach (string field in userFields)
                        user[field] = Get(query, field) ?? "";
                    users[id] = user;
                    return "true";
                case "modifyUser":
                    if (!users.TryGetValue(id, out Dictionary<string, string> existing))
                        return "false<br>" + Error("Unknown user", "No user with the id " + id + ".", path, method);
                    foreach (string field in modifiableFields)
                        if (query.ContainsKey(field))
                            existing[field] = query[field];
                    return "true";
                case "getUserByID":
                    if (!users.TryGetValue(id, out Dictionary<string, string> found))
                        return "false<br>" + Error("Unknown user", "No user with the id " + id + ".", path, method);
                    int.TryParse(found["permission"], out int permission);
                    JObject json = new JObject
                    {
                        ["username"] = found["username"], ["permission"] = permission, ["signedup"] = found["signedup"],
                        ["lastonline"] = found["lastonline"], ["os"] = found["os"]
                    };
                    return "true<br>" + json.ToString(Newtonsoft.Json.Formatting.None);
                default:
                    return "false<br>" + Error("Unknown method", "Unknown method '" + method + "'.", path, method);
            }
        }
    }

    static string GetUserData(string path, Dictionary<string, string> query)
    {
        string method = Get(query, "method") ?? "";
        string id = Get(query, "id");
        if (method != "approveID" || id == null)
            return "false<br>" + Error("Bad request", "Expected method=approveID and an id.", path, method);
        lock (users)
        {
            if (users.ContainsKey(id))
                return "false<br>" + Error("Id taken", "A user with the id " + id + " exists already.", path, method);
        }
        return "true";
    }

    static string GetNews()
    {
        string folder = Path.Combine(root, "assets", "news");
        IEnumerable<string> names = Directory.Exists(folder)
            ? Directory.GetFiles(folder, "*.txt").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal)
            : Enumerable.Empty<string>();
        return "true" + string.Concat(names.Select(n => "<br>" + n));
    }

    static void ServeFile(HttpListenerContext context, string path)
    {
        string full = Path.GetFullPath(Path.Combine(root, path));
        bool inside = full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        if (!inside || !File.Exists(full))
        {
            Answer(context, 404, "Not found: /" + path);
            return;
        }
        byte[] bytes = File.ReadAllBytes(full);
        context.Response.StatusCode = 200;
        context.Response.ContentType = "application/octet-stream";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.OutputStream.Close();
    }

    static void Answer(HttpListenerContext context, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.OutputStream.Close();
    }
}
