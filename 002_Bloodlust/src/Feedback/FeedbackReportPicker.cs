using System;
using System.Threading;

namespace Bloodlust.Feedback;

/// <summary>
/// Shows the player's modal open-file dialog. Both methods answer null when the player cancels.
/// </summary>
public static class FeedbackReportPicker
{
    private static readonly string[] ReportPatterns = { "*.html", "*.htm" };
    private static readonly string[] ImagePatterns = { "*.png", "*.jpg", "*.jpeg", "*.webp" };

    /// <summary>
    /// The dialog: title, filter name, filter patterns and multiple choice in, the chosen paths out
    /// (null when cancelled). By default Windows Forms' OpenFileDialog of the game's runtime.
    /// </summary>
    public static Func<string, string, string[], bool, string[]> ShowDialog { get; set; } = ShowOpenFileDialog;

    public static string Choose()
    {
        var paths = ShowDialog(FeedbackTexts.ChooseReport, FeedbackTexts.ReportFileFilter,
            ReportPatterns, false);
        return paths == null || paths.Length == 0 ? null : paths[0];
    }

    public static string[] ChooseImages()
    {
        var paths = ShowDialog(FeedbackTexts.ChooseImages, FeedbackTexts.ImageFileFilter,
            ImagePatterns, true);
        return paths == null || paths.Length == 0 ? null : paths;
    }

    // The mod targets netstandard2.0, so System.Windows.Forms of the game's .NET Framework is
    // reached through reflection; the dialog needs a thread of its own in a single-threaded apartment.
    private static string[] ShowOpenFileDialog(string title, string filterName, string[] patterns, bool allowMultiple)
    {
        var dialogType = Type.GetType("System.Windows.Forms.OpenFileDialog, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", true);
        string[] paths = null;
        var thread = new Thread(() =>
        {
            using (var dialog = (IDisposable)Activator.CreateInstance(dialogType))
            {
                var filter = string.Join(";", patterns);
                dialogType.GetProperty("Title").SetValue(dialog, title);
                dialogType.GetProperty("Filter").SetValue(dialog, filterName + "|" + filter);
                dialogType.GetProperty("Multiselect").SetValue(dialog, allowMultiple);
                if (dialogType.GetMethod("ShowDialog", Type.EmptyTypes).Invoke(dialog, null).ToString() == "OK")
                    paths = (string[])dialogType.GetProperty("FileNames").GetValue(dialog);
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        return paths;
    }
}
