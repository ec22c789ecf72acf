using System;
using System.IO;
using Newtonsoft.Json;

namespace Bloodlust.Feedback;

/// <summary>
/// Keeps the draft and the last receipt as JSON files in one folder. Loading answers null when a
/// file is missing or unreadable; saving answers false on a failure. Nothing here throws.
/// </summary>
internal sealed class FeedbackStore
{
    private const string DraftFile = "draft.json";
    private const string ReceiptFile = "receipt.json";
    private readonly string _directory;

    public FeedbackStore(string directory)
    {
        _directory = directory;
        try { Directory.CreateDirectory(directory); }
        catch (Exception) { }
    }

    public FeedbackDraft LoadDraft()
    {
        var draft = Load<FeedbackDraft>(DraftFile);
        if (draft == null) return null;
        draft.Kind ??= string.Empty;
        draft.Title ??= string.Empty;
        draft.Description ??= string.Empty;
        draft.Steps ??= string.Empty;
        draft.Contact ??= string.Empty;
        draft.ModVersion ??= string.Empty;
        draft.GameVersion ??= string.Empty;
        draft.ReportPath ??= string.Empty;
        draft.ImagePaths ??= Array.Empty<string>();
        return draft;
    }

    public FeedbackReceipt LoadReceipt() { return Load<FeedbackReceipt>(ReceiptFile); }

    public bool SaveDraft(FeedbackDraft draft) { return Save(DraftFile, draft); }

    public bool SaveReceipt(FeedbackReceipt receipt) { return Save(ReceiptFile, receipt); }

    public void ClearDraft()
    {
        try { File.Delete(Path.Combine(_directory, DraftFile)); }
        catch (Exception) { }
    }

    private T Load<T>(string name) where T : class
    {
        try
        {
            var path = Path.Combine(_directory, name);
            if (!File.Exists(path)) return null;
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (Exception) { return null; }
    }

    // The file is written beside its target first and then moved over it, so a failed write
    // leaves the previous copy whole.
    private bool Save(string name, object value)
    {
        if (value == null) return false;
        try
        {
            Directory.CreateDirectory(_directory);
            var path = Path.Combine(_directory, name);
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(value, Formatting.Indented));
            if (File.Exists(path)) File.Replace(temporary, path, null);
            else File.Move(temporary, path);
            return true;
        }
        catch (Exception) { return false; }
    }
}
