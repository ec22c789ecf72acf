/*
 * Holds the persisted feedback draft and the server receipt, plus the rules a draft must meet
 * before sending. The draft's Validate, ValidateReport and ValidateImages are run by the
 * controller on staged snapshots and by the client before posting. They share the client's size
 * limits and image type check. A receipt is usable only if its id and token pass CanView. ViewUrl
 * builds the tracking page link from them or falls back to the mod page.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Bloodlust.Feedback;

internal sealed class FeedbackDraft
{
    /// <summary>
    /// A new id is generated for each draft and sent as client_id.
    /// </summary>
    public Guid ClientId { get; set; } = Guid.NewGuid();
    public string Kind { get; set; } = "bug";
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Steps { get; set; } = string.Empty;
    public string Contact { get; set; } = string.Empty;
    public string ModVersion { get; set; } = string.Empty;
    public string GameVersion { get; set; } = string.Empty;
    public string ReportPath { get; set; } = string.Empty;
    public string[] ImagePaths { get; set; } = Array.Empty<string>();
    public bool SubmissionKnownReceived { get; set; }
    public FeedbackReceipt Receipt { get; set; }
    /// <summary>
    /// Computed properties are left out of JSON so saved drafts store only real data.
    /// </summary>
    [JsonIgnore] public bool HasReport => !string.IsNullOrWhiteSpace(ReportPath);
    [JsonIgnore] public bool HasImages => ImagePaths is { Length: > 0 };

    /// <summary>
    /// Shallow copy. The image array is copied so later changes to it do not reach the snapshot,
    /// while Receipt stays shared.
    /// </summary>
    public FeedbackDraft Snapshot()
    {
        var snapshot = (FeedbackDraft)MemberwiseClone();
        snapshot.ImagePaths = ImagePaths == null ? Array.Empty<string>() : (string[])ImagePaths.Clone();
        return snapshot;
    }

    /// <summary>
    /// Title and description are required only when no report is attached. Lengths are measured
    /// after trimming: a 165-character title with 10 surrounding spaces counts as 155 and passes
    /// the 160 limit.
    /// </summary>
    public void Validate()
    {
        if (ClientId == Guid.Empty || (Kind != "bug" && Kind != "suggestion")) throw new ArgumentException("Invalid feedback draft.");
        Check(Title, 160, !HasReport);
        Check(Description, 20000, !HasReport);
        Check(Steps, 10000, false);
        Check(Contact, 200, false);
        Check(ModVersion, 80, false);
        Check(GameVersion, 80, false);
        ValidateReport();
        ValidateImages();
    }

    /// <summary>
    /// Every failure, including file-system and argument errors, is turned into
    /// FeedbackImageException so callers can show its message directly. Four 6 MiB images pass one
    /// by one but fail the 20 MiB total.
    /// </summary>
    public void ValidateImages()
    {
        if (ImagePaths == null) throw new FeedbackImageException(FeedbackTexts.InvalidImages);
        if (ImagePaths.Length > FeedbackClient.MaxImages) throw new FeedbackImageException(FeedbackTexts.ImageCountLimit);
        long total = 0;
        foreach (var path in ImagePaths)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path)) throw new FeedbackImageException(FeedbackTexts.InvalidImages);
                FeedbackClient.ImageMime(path);
                var info = new FileInfo(path);
                if (!info.Exists || info.Length == 0 || info.Length > FeedbackClient.MaxImageBytes)
                    throw new FeedbackImageException(FeedbackTexts.InvalidImages);
                total += info.Length;
            }
            catch (IOException) { throw new FeedbackImageException(FeedbackTexts.InvalidImages); }
            catch (UnauthorizedAccessException) { throw new FeedbackImageException(FeedbackTexts.InvalidImages); }
            catch (ArgumentException ex) when (ex is not FeedbackImageException)
            {
                throw new FeedbackImageException(FeedbackTexts.InvalidImages);
            }
        }
        if (total > FeedbackClient.MaxImagesBytes)
            throw new FeedbackImageException(FeedbackTexts.ImageTotalLimit);
    }

    public void ValidateReport()
    {
        if (!HasReport) return;
        var extension = Path.GetExtension(ReportPath);
        var info = new FileInfo(ReportPath);
        // && binds tighter than ||, so this rejects a non-.html/.htm extension, a missing file, an
        // empty file or one over 25 MiB. It throws a plain ArgumentException.
        if (!string.Equals(extension, ".html", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(extension, ".htm", StringComparison.OrdinalIgnoreCase) ||
            !info.Exists || info.Length == 0 || info.Length > FeedbackClient.MaxReportBytes)
            throw new ArgumentException("Invalid HTML report or report size.");
    }

    /// <summary>
    /// A null value always fails, even for optional fields.
    /// </summary>
    private static void Check(string value, int maxLength, bool required)
    {
        if (value == null || value.Trim().Length > maxLength ||
            (required && string.IsNullOrWhiteSpace(value)))
            throw new ArgumentException("Invalid feedback field.");
    }
}

internal sealed class FeedbackReceipt
{
    [JsonProperty("id")] public string Id { get; set; } = string.Empty;
    [JsonProperty("tracking_token")] public string TrackingToken { get; set; } = string.Empty;
    [JsonIgnore]
    public bool CanView
    {
        get
        {
            // The id must be a non-empty GUID. The token must be 16 to 100 characters of ASCII
            // letters, digits, '-' or '_'.
            return Guid.TryParse(Id, out var id) && id != Guid.Empty &&
                   !string.IsNullOrEmpty(TrackingToken) &&
                   TrackingToken.Length >= 16 && TrackingToken.Length <= 100 &&
                   Array.TrueForAll(TrackingToken.ToCharArray(), c =>
                       char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_');
        }
    }

    [JsonIgnore]
    public string ViewUrl
    {
        get
        {
            // An invalid receipt links to the mod page. Otherwise the token is escaped and placed
            // after '#' on the feedback page URL.
            if (!CanView) return FeedbackClient.PageUrl;
            return FeedbackClient.ServerUrl + "/feedback/" + Guid.Parse(Id).ToString("D") +
                "#token=" + Uri.EscapeDataString(TrackingToken);
        }
    }
}
