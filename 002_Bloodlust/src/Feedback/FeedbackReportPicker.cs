using StandIn.Dialogs;

namespace Bloodlust.Feedback;

/// <summary>
/// Shows the player's modal open-file dialog on the game's thread. Both methods answer null when
/// the player cancels. Here the dialog is the stand-in in stubs/Host/Dialogs.
/// </summary>
internal static class FeedbackReportPicker
{
    private static readonly string[] ReportPatterns = { "*.html", "*.htm" };
    private static readonly string[] ImagePatterns = { "*.png", "*.jpg", "*.jpeg", "*.webp" };

    public static string Choose()
    {
        var paths = FileDialogStandIn.Open(FeedbackTexts.ChooseReport, FeedbackTexts.ReportFileFilter,
            ReportPatterns, false);
        return paths == null || paths.Length == 0 ? null : paths[0];
    }

    public static string[] ChooseImages()
    {
        var paths = FileDialogStandIn.Open(FeedbackTexts.ChooseImages, FeedbackTexts.ImageFileFilter,
            ImagePatterns, true);
        return paths == null || paths.Length == 0 ? null : paths;
    }
}
