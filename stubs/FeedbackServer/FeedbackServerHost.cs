// Stand-in for the mod's feedback server: receives, checks and keeps reports, written from the mod's FeedbackClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace FeedbackServer
{
    // POST /api/v1/mods/bloodlust/feedback takes a report as JSON (no attachments) or as
    // multipart/form-data (with an HTML report and/or screenshots), checks it as the client does,
    // keeps it and answers 201 {"id","tracking_token"}; 409 when its client_id was already
    // received, 400 {"error"} when it is bad, 404 when feedback is switched off (Enabled), 429
    // when one address sends more than RateLimit reports in ten minutes (0: no limit), 413 when
    // the body is too large. GET /feedback/{id} and GET /mods/bloodlust serve plain pages.
    // With a data folder each report is also written to <folder>/<id>/ and read back on Start.
    public sealed class FeedbackServerHost : IDisposable
    {
        public const string EndpointPath = "/api/v1/mods/bloodlust/feedback";
        public const string ModPagePath = "/mods/bloodlust";
        public const string FeedbackPagePath = "/feedback/";
        public const long MaxReportBytes = 26214400;
        public const int MaxImages = 6;
        public const long MaxImageBytes = 8388608;
        public const long MaxImagesBytes = 20971520;
        public const long MaxJsonBytes = 1048576;
        public const long MaxMultipartBytes = MaxReportBytes + MaxImagesBytes + 1048576;
        private static readonly TimeSpan RateWindow = TimeSpan.FromMinutes(10);
        private static readonly string[] TextFields = { "title", "description", "steps", "contact", "mod_version", "game_version" };
        private static readonly Dictionary<string, int> TextLimits = new Dictionary<string, int>
        {
            ["title"] = 160, ["description"] = 20000, ["steps"] = 10000, ["contact"] = 200,
            ["mod_version"] = 80, ["game_version"] = 80
        };
        private static readonly Dictionary<string, string> ImageTypes = new Dictionary<string, string>
        {
            [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".webp"] = "image/webp"
        };

        private readonly object _gate = new object();
        private readonly List<StoredFeedback> _reports = new List<StoredFeedback>();
        private readonly Dictionary<string, Queue<DateTime>> _posts = new Dictionary<string, Queue<DateTime>>();
        private HttpListener _listener;
        private Task _loop;

        public FeedbackServerHost(string dataDirectory = null) { DataDirectory = dataDirectory; }

        public string DataDirectory { get; }
        public bool Enabled { get; set; } = true;
        public int RateLimit { get; set; }
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        public IReadOnlyList<StoredFeedback> Reports
        {
            get { lock (_gate) return _reports.ToArray(); }
        }

        public StoredFeedback Find(Guid id)
        {
            lock (_gate) return _reports.FirstOrDefault(r => r.Id == id);
        }

        // Starts listening on 127.0.0.1:port (port 0: a free one) and answers the port.
        public int Start(int port = 0)
        {
            if (_listener != null) throw new InvalidOperationException("The feedback server is already running.");
            LoadFolder();
            Port = port > 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            _listener = listener;
            _loop = Task.Run(() => Listen(listener));
            return Port;
        }

        public void Stop()
        {
            var listener = _listener;
            if (listener == null) return;
            _listener = null;
            try { listener.Stop(); listener.Close(); }
            catch (ObjectDisposedException) { }
            try { _loop?.Wait(TimeSpan.FromSeconds(5)); }
            catch (AggregateException) { }
            _loop = null;
        }

        public void Dispose() { Stop(); }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (!listener.IsListening) { return; }
                catch (HttpListenerException) { continue; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                var path = request.Url?.AbsolutePath ?? "/";
                if (path.Length > 1) path = path.TrimEnd('/');
                if (path == EndpointPath)
                {
                    if (request.HttpMethod != "POST") Json(context, 405, Error("Use POST."));
                    else Post(context);
                }
                else if (request.HttpMethod != "GET") Json(context, 405, Error("Use GET."));
                else if (path == ModPagePath) Html(context, 200, "Bloodlust feedback", ModPage());
                else if (path.StartsWith(FeedbackPagePath, StringComparison.Ordinal) &&
                         Guid.TryParse(path.Substring(FeedbackPagePath.Length), out var id) && Find(id) is { } report)
                    Html(context, 200, "Bloodlust feedback " + report.Id.ToString("D"), FeedbackPage(report));
                else Html(context, 404, "Not found", "<p>There is no page here.</p>");
            }
            catch (Exception exception)
            {
                try { Json(context, 500, Error("Server error: " + exception.Message)); }
                catch (Exception) { }
            }
        }

        private void Post(HttpListenerContext context)
        {
            var request = context.Request;
            if (!Enabled)
            {
                Json(context, 404, Error("Bloodlust feedback is not enabled."));
                return;
            }
            if (!CountPost(request.RemoteEndPoint?.Address?.ToString() ?? string.Empty))
            {
                Json(context, 429, Error("Too many requests. Wait about ten minutes."));
                return;
            }
            var contentType = request.ContentType ?? string.Empty;
            var isJson = contentType.Split(';')[0].Trim().Equals("application/json", StringComparison.OrdinalIgnoreCase);
            var boundary = isJson ? null : Multipart.Boundary(contentType);
            if (!isJson && boundary == null)
            {
                Json(context, 400, Error("Send application/json or multipart/form-data."));
                return;
            }
            var body = ReadBody(request, isJson ? MaxJsonBytes : MaxMultipartBytes);
            if (body == null)
            {
                Json(context, 413, Error("The request is too large."));
                return;
            }
            var feedback = new StoredFeedback { Format = isJson ? "json" : "multipart" };
            var error = isJson ? ReadJson(body, feedback) : ReadMultipart(body, boundary, feedback);
            if (error != null)
            {
                Json(context, 400, Error(error));
                return;
            }
            bool duplicate;
            lock (_gate)
            {
                duplicate = _reports.Any(r => r.ClientId == feedback.ClientId);
                if (!duplicate)
                {
                    feedback.Id = Guid.NewGuid();
                    feedback.TrackingToken = NewToken();
                    feedback.ReceivedAt = DateTime.UtcNow;
                    _reports.Add(feedback);
                    SaveToFolder(feedback);
                }
            }
            if (duplicate)
            {
                Json(context, 409, Error("This feedback was already received."));
                return;
            }
            Json(context, 201, new Dictionary<string, string>
            {
                ["id"] = feedback.Id.ToString("D"),
                ["tracking_token"] = feedback.TrackingToken
            });
        }

        private bool CountPost(string address)
        {
            if (RateLimit <= 0) return true;
            lock (_gate)
            {
                if (!_posts.TryGetValue(address, out var times)) _posts[address] = times = new Queue<DateTime>();
                var now = DateTime.UtcNow;
                while (times.Count > 0 && now - times.Peek() > RateWindow) times.Dequeue();
                if (times.Count >= RateLimit) return false;
                times.Enqueue(now);
                return true;
            }
        }

        // The whole body, or null when it is longer than the limit.
        private static byte[] ReadBody(HttpListenerRequest request, long limit)
        {
            if (request.ContentLength64 > limit) return null;
            using var buffer = new MemoryStream();
            var chunk = new byte[81920];
            int read;
            while ((read = request.InputStream.Read(chunk, 0, chunk.Length)) > 0)
            {
                if (buffer.Length + read > limit) return null;
                buffer.Write(chunk, 0, read);
            }
            return buffer.ToArray();
        }

        private static string ReadJson(byte[] body, StoredFeedback feedback)
        {
            var fields = new Dictionary<string, string>();
            try
            {
                using var document = JsonDocument.Parse(body);
                if (document.RootElement.ValueKind != JsonValueKind.Object) return "The body must be a JSON object.";
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    if (property.Name == "consent")
                    {
                        if (property.Value.ValueKind != JsonValueKind.True && property.Value.ValueKind != JsonValueKind.False)
                            return "consent must be true or false.";
                        fields["consent"] = property.Value.ValueKind == JsonValueKind.True ? "1" : "0";
                    }
                    else if (property.Name == "client_id" || property.Name == "kind" || TextLimits.ContainsKey(property.Name))
                    {
                        if (property.Value.ValueKind != JsonValueKind.String) return property.Name + " must be a string.";
                        fields[property.Name] = property.Value.GetString();
                    }
                }
            }
            catch (JsonException) { return "The body is not valid JSON."; }
            return Check(fields, null, new List<StoredFile>(), feedback);
        }

        private static string ReadMultipart(byte[] body, string boundary, StoredFeedback feedback)
        {
            List<MultipartPart> parts;
            try { parts = Multipart.Parse(body, boundary); }
            catch (FormatException exception) { return exception.Message; }
            var fields = new Dictionary<string, string>();
            StoredFile report = null;
            var images = new List<StoredFile>();
            foreach (var part in parts)
            {
                if (part.IsFile)
                {
                    var file = new StoredFile { FileName = Path.GetFileName(part.FileName), ContentType = part.ContentType, Content = part.Content };
                    if (part.Name == "report")
                    {
                        if (report != null) return "Only one report may be attached.";
                        report = file;
                    }
                    else if (part.Name == "images") images.Add(file);
                    else return "Unknown file field " + part.Name + ".";
                }
                else
                {
                    if (fields.ContainsKey(part.Name)) return part.Name + " was sent twice.";
                    fields[part.Name] = part.Text;
                }
            }
            if (fields.TryGetValue("consent", out var consent))
                fields["consent"] = consent == "1" || consent.Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : "0";
            return Check(fields, report, images, feedback);
        }

        // The client's own rules: a client_id, a kind, consent, the length limits, a title and a
        // description unless a report is attached, and the attachment limits.
        private static string Check(Dictionary<string, string> fields, StoredFile report, List<StoredFile> images,
            StoredFeedback feedback)
        {
            if (!fields.TryGetValue("client_id", out var clientId) ||
                !Guid.TryParseExact(clientId, "D", out var id) || id == Guid.Empty)
                return "client_id must be a GUID.";
            if (!fields.TryGetValue("kind", out var kind) || (kind != "bug" && kind != "suggestion"))
                return "kind must be bug or suggestion.";
            if (!fields.TryGetValue("consent", out var consent) || consent != "1")
                return "consent is required.";
            foreach (var name in TextFields)
            {
                fields.TryGetValue(name, out var value);
                value ??= string.Empty;
                fields[name] = value;
                if (value.Trim().Length > TextLimits[name]) return name + " is longer than " + TextLimits[name] + " characters.";
            }
            if (report == null && string.IsNullOrWhiteSpace(fields["title"])) return "title is required.";
            if (report == null && string.IsNullOrWhiteSpace(fields["description"])) return "description is required.";
            if (report != null)
            {
                var extension = Path.GetExtension(report.FileName ?? string.Empty).ToLowerInvariant();
                if (extension != ".html" && extension != ".htm") return "The report must be an .html or .htm file.";
                if (report.Content.Length == 0 || report.Content.Length > MaxReportBytes) return "The report is empty or larger than 25 MB.";
            }
            if (images.Count > MaxImages) return "At most " + MaxImages + " images may be attached.";
            long total = 0;
            foreach (var image in images)
            {
                var extension = Path.GetExtension(image.FileName ?? string.Empty).ToLowerInvariant();
                if (!ImageTypes.TryGetValue(extension, out var mime) || (image.ContentType != null && image.ContentType != mime))
                    return "Images must be PNG, JPEG or WebP files.";
                if (image.Content.Length == 0 || image.Content.Length > MaxImageBytes) return "An image is empty or larger than 8 MB.";
                image.ContentType = mime;
                total += image.Content.Length;
            }
            if (total > MaxImagesBytes) return "The images are larger than 20 MB in total.";

            feedback.ClientId = id;
            feedback.Kind = kind;
            feedback.Consent = true;
            feedback.Title = fields["title"];
            feedback.Description = fields["description"];
            feedback.Steps = fields["steps"];
            feedback.Contact = fields["contact"];
            feedback.ModVersion = fields["mod_version"];
            feedback.GameVersion = fields["game_version"];
            feedback.Report = report;
            feedback.Images = images;
            return null;
        }

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        // Folder: <data>/<id>/feedback.json with the fields, report.html|htm and image1..6.<ext>.

        private void SaveToFolder(StoredFeedback feedback)
        {
            if (DataDirectory == null) return;
            var folder = Path.Combine(DataDirectory, feedback.Id.ToString("D"));
            Directory.CreateDirectory(folder);
            if (feedback.Report != null)
                File.WriteAllBytes(Path.Combine(folder, ReportFileName(feedback.Report)), feedback.Report.Content);
            for (var i = 0; i < feedback.Images.Count; i++)
                File.WriteAllBytes(Path.Combine(folder, ImageFileName(feedback.Images[i], i)), feedback.Images[i].Content);
            File.WriteAllText(Path.Combine(folder, "feedback.json"),
                JsonSerializer.Serialize(feedback, new JsonSerializerOptions { WriteIndented = true }));
        }

        private void LoadFolder()
        {
            if (DataDirectory == null) return;
            Directory.CreateDirectory(DataDirectory);
            lock (_gate)
            {
                foreach (var folder in Directory.GetDirectories(DataDirectory))
                {
                    var path = Path.Combine(folder, "feedback.json");
                    if (!File.Exists(path)) continue;
                    var feedback = JsonSerializer.Deserialize<StoredFeedback>(File.ReadAllText(path));
                    if (feedback == null || _reports.Any(r => r.Id == feedback.Id)) continue;
                    if (feedback.Report != null)
                        feedback.Report.Content = File.ReadAllBytes(Path.Combine(folder, ReportFileName(feedback.Report)));
                    feedback.Images ??= new List<StoredFile>();
                    for (var i = 0; i < feedback.Images.Count; i++)
                        feedback.Images[i].Content = File.ReadAllBytes(Path.Combine(folder, ImageFileName(feedback.Images[i], i)));
                    _reports.Add(feedback);
                }
            }
        }

        private static string ReportFileName(StoredFile report)
        {
            return "report" + Path.GetExtension(report.FileName).ToLowerInvariant();
        }

        private static string ImageFileName(StoredFile image, int index)
        {
            return "image" + (index + 1) + Path.GetExtension(image.FileName).ToLowerInvariant();
        }

        // Pages

        private string ModPage()
        {
            return "<p>Bugs and suggestions for the Bloodlust mod are sent from the mod's settings page " +
                   "(Report a Bug / Suggest an Update).</p><p>Reports received: " + Reports.Count + "</p>";
        }

        private static string FeedbackPage(StoredFeedback report)
        {
            return "<p>Feedback " + report.Id.ToString("D") + "</p>" +
                   "<p>Kind: " + WebUtility.HtmlEncode(report.Kind) + "</p>" +
                   "<p>Status: received " + report.ReceivedAt.ToString("yyyy-MM-dd HH:mm") + " UTC</p>" +
                   "<p><a href=\"" + ModPagePath + "\">Bloodlust feedback</a></p>";
        }

        private static Dictionary<string, string> Error(string message)
        {
            return new Dictionary<string, string> { ["error"] = message };
        }

        private static void Json(HttpListenerContext context, int status, object body)
        {
            Write(context, status, "application/json; charset=utf-8", JsonSerializer.Serialize(body));
        }

        private static void Html(HttpListenerContext context, int status, string title, string body)
        {
            Write(context, status, "text/html; charset=utf-8",
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) +
                "</title></head><body><h1>" + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>");
        }

        private static void Write(HttpListenerContext context, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
