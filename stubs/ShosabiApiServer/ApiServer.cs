// Stand-in for the evidence API server (it cannot be had): a small HTTP server on 127.0.0.1 that
// issues OAuth password tokens for the credentials it was started with and answers
// GET /api/v1/check/{id}/event, GET /api/v1/check/{id}/status and POST /api/v1/check/{id}/data
// from the events and checks it holds. An unknown token gets 401, an expired one 403, bad
// credentials 401; an unknown id is answered with result "NG". Text goes out in Shift_JIS.
// It also stands in for the S3 storage of the evidence upload: path-style PUT /{bucket}/{id}/{file}
// (signatures are not checked) keeps the object under objects/ beside the stand-in's binary and
// puts that id's check to Processing; the first status call after that answers Processing and
// checks the upload, so the next one answers CheckOk, or CheckError when the upload holds no .json
// file (the measurement values that the ROM result writes into each event-data folder).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ShosabiApiServer;

public class ApiServer : IDisposable
{
    private class Check
    {
        public int Status;
        public JArray Results = new JArray();
        public string Upload;                                               // folder of its uploaded objects
    }

    private static readonly Encoding ShiftJis;
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);
    private readonly HttpListener listener = new HttpListener();
    private readonly string clientId, clientSecret, userName, password;
    private readonly Dictionary<string, DateTime> tokens = new();          // access token -> expiry
    private readonly Dictionary<string, string[]> events = new();          // event id -> training, event name
    private readonly Dictionary<string, Check> checks = new();             // identification id -> check
    private readonly string objectsFolder = Path.Combine(AppContext.BaseDirectory, "objects");  // uploads: {bucket}/{id}/{file}

    static ApiServer()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        ShiftJis = Encoding.GetEncoding("Shift_JIS");
    }

    /// <summary>Starts listening on 127.0.0.1; port 0 takes a free port.</summary>
    public ApiServer(int port, string clientId, string clientSecret, string userName, string password)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        (this.clientId, this.clientSecret, this.userName, this.password) = (clientId, clientSecret, userName, password);
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public string Url { get; }

    public void AddEvent(string eventStringId, string trainingName, string eventName)
    {
        lock (this) events[eventStringId] = new[] { trainingName, eventName };
    }

    /// <summary>A check with its data status (0 to 4) and its results
    /// (shosabi_id, measurement_time, description, target_path, json_path each).</summary>
    public void AddCheck(string identificationId, int dataStatus, params string[][] results)
    {
        var check = new Check { Status = dataStatus };
        foreach (var r in results)
        {
            check.Results.Add(new JObject { ["shosabi_id"] = r[0], ["measurement_time"] = r[1], ["description"] = r[2], ["target_path"] = r[3], ["json_path"] = r[4] });
        }
        lock (this) checks[identificationId] = check;
    }

    /// <summary>Lets every token issued so far expire.</summary>
    public void ExpireTokens()
    {
        lock (this)
        {
            foreach (var token in tokens.Keys.ToList()) tokens[token] = DateTime.MinValue;
        }
    }

    public void Dispose() => listener.Close();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            try
            {
                var context = await listener.GetContextAsync();
                int status;
                JObject body;
                lock (this) (status, body) = Answer(context.Request);
                var bytes = body == null ? new byte[0] : ShiftJis.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=Shift_JIS";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (listener.IsListening)
            {
                Console.Error.WriteLine(e.Message);
            }
            catch (Exception)
            {
            }
        }
    }

    private (int, JObject) Answer(HttpListenerRequest request)
    {
        if (request.Url.AbsolutePath == "/oauth/token" && request.HttpMethod == "POST")
        {
            using var reader = new StreamReader(request.InputStream, Encoding.ASCII);
            return Token(HttpUtility.ParseQueryString(reader.ReadToEnd()));
        }
        if (request.HttpMethod == "PUT") return Put(request);
        var call = Regex.Match(request.Url.AbsolutePath, "^/api/v1/check/([^/]+)/(event|status|data)$");
        if (!call.Success) return (404, Error("not_found", "no such call"));

        var auth = request.Headers["Authorization"] ?? "";
        if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out var expiry)) return (401, Error("invalid_token", "the access token is not known"));
        if (expiry < DateTime.UtcNow) return (403, Error("token_expired", "the access token has expired"));

        var id = call.Groups[1].Value;
        switch (call.Groups[2].Value + " " + request.HttpMethod)
        {
            case "event GET":
                return (200, events.TryGetValue(id, out var names)
                    ? new JObject { ["result"] = "OK", ["training_name"] = names[0], ["event_name"] = names[1] }
                    : new JObject { ["result"] = "NG", ["message"] = "unknown event id" });
            case "status GET":
                var answer = States(id);
                if (checks.TryGetValue(id, out var uploaded) && uploaded.Status == 4 && uploaded.Upload != null) Inspect(uploaded);
                return (200, answer);
            case "data POST":
                if (checks.TryGetValue(id, out var check) && check.Status == 2) check.Status = 3;
                else if (check != null) return (200, States(id, "data status " + check.Status + " cannot be saved"));
                return (200, States(id));
            default:
                return (405, Error("method_not_allowed", request.HttpMethod + " is not allowed here"));
        }
    }

    // S3 PutObject, path-style PUT /{bucket}/{identification id}/{file}: keeps the object and puts
    // the id's check to Processing (4). The body is raw, or aws-chunked when the client streams it.
    private (int, JObject) Put(HttpListenerRequest request)
    {
        var key = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/').Split('/', 3);
        if (key.Length < 3) return (400, Error("invalid_key", "the key needs an identification id and a file name"));
        var path = Path.Combine(objectsFolder, key[0], key[1], key[2]);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var file = File.Create(path))
        {
            if ((request.Headers["x-amz-content-sha256"] ?? "").StartsWith("STREAMING-")) CopyChunks(request.InputStream, file);
            else request.InputStream.CopyTo(file);
        }
        checks[key[1]] = new Check { Status = 4, Upload = Path.Combine(objectsFolder, key[0], key[1]) };
        return (200, null);
    }

    // aws-chunked: "{hex size}[;chunk-signature=...]\r\n{data}\r\n" until size 0; the trailer
    // lines after it (checksum, signature) are read and dropped.
    private static void CopyChunks(Stream input, Stream output)
    {
        var reader = new BinaryReader(input);
        string Line()
        {
            var line = new StringBuilder();
            for (char c; (c = (char)reader.ReadByte()) != '\n';) line.Append(c);
            return line.ToString();
        }
        for (int size; (size = Convert.ToInt32(Line().Split(';')[0].Trim(), 16)) > 0; Line()) output.Write(reader.ReadBytes(size));
        input.CopyTo(Stream.Null);
    }

    // The check, done on the first status call after the upload: it needs the measurement values,
    // a .json file; without one the check is CheckError (1), with one CheckOk (2).
    private static void Inspect(Check check)
    {
        var found = Directory.GetFiles(check.Upload, "*.json", SearchOption.AllDirectories).Length > 0;
        check.Status = found ? 2 : 1;
        if (!found) check.Results.Add(new JObject { ["shosabi_id"] = "", ["measurement_time"] = "", ["description"] = "the upload holds no .json file (measurement values)", ["target_path"] = Path.GetFileName(check.Upload) + "/", ["json_path"] = "" });
    }

    private (int, JObject) Token(System.Collections.Specialized.NameValueCollection form)
    {
        if (form["grant_type"] != "password" || form["client_id"] != clientId || form["client_secret"] != clientSecret
            || form["username"] != userName || form["password"] != password)
        {
            return (401, Error("invalid_credentials", "the client or user credentials are wrong"));
        }
        var token = Guid.NewGuid().ToString("N");
        tokens[token] = DateTime.UtcNow + TokenLifetime;
        return (200, new JObject
        {
            ["token_type"] = "Bearer",
            ["access_token"] = token,
            ["expires_in"] = (int)TokenLifetime.TotalSeconds,
            ["refresh_token"] = Guid.NewGuid().ToString("N"),
        });
    }

    // The state of a check; an unknown id or a refused save gives result NG with the reason.
    private JObject States(string id, string refusal = null)
    {
        checks.TryGetValue(id, out var check);
        var errors = new JArray();
        if (check == null) errors.Add("unknown identification id");
        else if (refusal != null) errors.Add(refusal);
        else if (check.Status == 1) foreach (var r in check.Results) errors.Add(r["description"]);
        return new JObject
        {
            ["result"] = check == null || refusal != null ? "NG" : "OK",
            ["identification_id"] = id,
            ["error_description"] = errors,
            ["data_status"] = (check?.Status ?? 0).ToString(),
            ["check_results"] = check?.Results ?? new JArray(),
        };
    }

    private static JObject Error(string error, string message) => new JObject { ["error"] = error, ["message"] = message };
}
