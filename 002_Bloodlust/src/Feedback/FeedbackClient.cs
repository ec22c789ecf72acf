/*
 * Sends a validated feedback draft to the server and turns the reply into a receipt or an
 * exception. A draft with no attachments is posted as JSON. With a report or images it becomes a
 * multipart form whose file parts stream from disk. Only a 201 reply counts as success. Any other
 * status becomes a FeedbackApiException that carries the status code and a short server message,
 * which the controller maps to player-facing text. Image problems surface as
 * FeedbackImageException, whose message is already meant for display.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bloodlust.Feedback;

/// <summary>
/// Carries the HTTP status separately from the message so callers can branch on codes such as 404,
/// 409 or 429.
/// </summary>
internal sealed class FeedbackApiException : Exception
{
    public FeedbackApiException(int status, string detail) : base(detail) { StatusCode = status; }
    public int StatusCode { get; }
}

internal sealed class FeedbackImageException : ArgumentException
{
    public FeedbackImageException(string message) : base(message) { }
}

internal sealed class FeedbackClient : IDisposable
{
    /// <summary>
    /// Size limits in bytes: 25 MiB for the report, 8 MiB per image and 20 MiB for all images
    /// together. Six images at most.
    /// </summary>
    internal const long MaxReportBytes = 26214400;
    internal const int MaxImages = 6;
    internal const long MaxImageBytes = 8388608;
    internal const long MaxImagesBytes = 20971520;
    /// <summary>
    /// Read on every access, so a change to the environment variable takes effect without a
    /// restart. Trailing slashes are trimmed so the path concatenations below never produce a
    /// double slash. An unset or empty variable falls back to the built-in default.
    /// </summary>
    internal static string ServerUrl => Environment.GetEnvironmentVariable("BLOODLUST_FEEDBACK_URL") is { Length: > 0 } url ? url.TrimEnd('/') : "http://203.0.113.10:8085";
    internal static string Endpoint => ServerUrl + "/api/v1/mods/bloodlust/feedback";
    internal static string PageUrl => ServerUrl + "/mods/bloodlust";
    private readonly HttpClient _http;

    public FeedbackClient(HttpClient http) { _http = http; }

    /// <summary>
    /// Consent and the received flag are checked before validation. A draft marked as received can
    /// never be posted twice through this method.
    /// </summary>
    public async Task<FeedbackReceipt> SubmitAsync(FeedbackDraft draft, bool playerConsented,
        CancellationToken cancellationToken = default)
    {
        if (!playerConsented) throw new ArgumentException("Player consent is required.");
        if (draft.SubmissionKnownReceived)
            throw new ArgumentException("This feedback was already received.");
        draft.Validate();
        var fields = new
        {
            client_id = draft.ClientId.ToString("D"), kind = draft.Kind, title = draft.Title.Trim(),
            description = draft.Description.Trim(),
            steps = draft.Kind == "bug" ? draft.Steps.Trim() : string.Empty,
            contact = draft.Contact.Trim(), mod_version = draft.ModVersion.Trim(),
            game_version = draft.GameVersion.Trim(), consent = true
        };
        // The anonymous fields object is used only by the JSON branch. The multipart branch
        // rebuilds the same fields itself and sends consent as "1".
        using var content = draft.HasReport || draft.HasImages ? BuildAttachmentForm(draft)
            : (HttpContent)new StringContent(JsonConvert.SerializeObject(fields), Encoding.UTF8,
                "application/json");
        using var response = await _http.PostAsync(Endpoint, content, cancellationToken).ConfigureAwait(false);
        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // A 201 with a malformed body still counts as delivered. The empty receipt returned here
        // has CanView false, which the controller reports as receipt unavailable.
        if (response.StatusCode == System.Net.HttpStatusCode.Created)
        {
            try
            {
                var json = JObject.Parse(body);
                if (json["id"]?.Type == JTokenType.String && json["tracking_token"]?.Type == JTokenType.String)
                    return json.ToObject<FeedbackReceipt>() ?? new FeedbackReceipt();
            }
            catch (JsonException) { }
            return new FeedbackReceipt();
        }
        // Only a string "error" property is used. Non-JSON bodies leave the detail empty, and
        // longer messages are cut to 400 characters before display.
        var detail = string.Empty;
        try
        {
            var error = JObject.Parse(body)["error"];
            if (error != null && error.Type == JTokenType.String)
                detail = error.Value<string>() ?? string.Empty;
        }
        catch (JsonException) { }
        if (detail.Length > 400) detail = detail.Substring(0, 400);
        throw new FeedbackApiException((int)response.StatusCode, detail);
    }

    /// <summary>
    /// Disposes the HttpClient passed to the constructor, so the client owns it.
    /// </summary>
    public void Dispose() { _http.Dispose(); }

    /// <summary>
    /// Any failure while building the form disposes it, which also closes file streams already
    /// added, before the exception is rethrown.
    /// </summary>
    private static MultipartFormDataContent BuildAttachmentForm(FeedbackDraft draft)
    {
        var form = new MultipartFormDataContent();
        try
        {
            Add("client_id", draft.ClientId.ToString("D"));
            Add("kind", draft.Kind);
            Add("title", draft.Title.Trim());
            Add("description", draft.Description.Trim());
            Add("steps", draft.Kind == "bug" ? draft.Steps.Trim() : string.Empty);
            Add("contact", draft.Contact.Trim());
            Add("mod_version", draft.ModVersion.Trim());
            Add("game_version", draft.GameVersion.Trim());
            Add("consent", "1");
            if (draft.HasReport)
                AddFile(form, draft.ReportPath, "report", "text/html", MaxReportBytes);
            // The total is checked only after every part is added. For example, four 6 MiB images
            // each pass the per-file check but total 24 MiB, so the call throws.
            long imageBytes = 0;
            foreach (var path in draft.ImagePaths)
                imageBytes += AddFile(form, path, "images", ImageMime(path), MaxImageBytes);
            if (imageBytes > MaxImagesBytes)
                throw new FeedbackImageException(FeedbackTexts.ImageTotalLimit);
            return form;
        }
        catch { form.Dispose(); throw; }

        void Add(string key, string value)
        {
            form.Add(new StringContent(value, Encoding.UTF8), key);
        }
    }

    /// <summary>
    /// Also serves as an extension check. Anything other than .png, .jpg, .jpeg or .webp throws the
    /// invalid-images exception.
    /// </summary>
    internal static string ImageMime(string path)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".png": return "image/png";
            case ".jpg":
            case ".jpeg": return "image/jpeg";
            case ".webp": return "image/webp";
            default: throw new FeedbackImageException(FeedbackTexts.InvalidImages);
        }
    }

    /// <summary>
    /// Returns the file length so the caller can add up the image total. Open failures become
    /// FeedbackImageException only for images; for the report they propagate unchanged.
    /// </summary>
    private static long AddFile(MultipartFormDataContent form, string path, string field,
        string mime, long maximum)
    {
        FileStream stream;
        try
        {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        catch (IOException) when (field == "images")
        {
            throw new FeedbackImageException(FeedbackTexts.InvalidImages);
        }
        catch (UnauthorizedAccessException) when (field == "images")
        {
            throw new FeedbackImageException(FeedbackTexts.InvalidImages);
        }
        var length = stream.Length;
        // Zero-length files and files over the limit are rejected here again, since a file may
        // change after validation.
        if (length == 0 || length > maximum)
        {
            stream.Dispose();
            if (field == "images") throw new FeedbackImageException(FeedbackTexts.InvalidImages);
            throw new ArgumentException("Invalid HTML report size.");
        }
        // From here on the stream belongs to the content and then to the form. If adding fails,
        // disposing the content releases the stream.
        var content = new StreamContent(stream);
        try
        {
            content.Headers.ContentType = new MediaTypeHeaderValue(mime);
            form.Add(content, field, Path.GetFileName(path));
        }
        catch { content.Dispose(); throw; }
        return length;
    }
}
