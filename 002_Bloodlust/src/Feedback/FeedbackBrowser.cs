/*
 * Opens a URL in the system browser through the shell, but only if it parses as absolute and
 * matches the feedback server's scheme, host and port. A null URL falls back to the mod page.
 */
using System;
using System.Diagnostics;

namespace Bloodlust.Feedback;

internal static class FeedbackBrowser
{
    public static bool TryOpen(string url = null)
    {
        try
        {
            var target = url ?? (FeedbackClient.ServerUrl + "/mods/bloodlust");
            var serverUrl = new Uri(FeedbackClient.ServerUrl);
            // Any other origin returns false without starting a process. Any exception, including
            // a malformed server URL, also yields false.
            if (!Uri.TryCreate(target, UriKind.Absolute, out var uri) ||
                uri.Scheme != serverUrl.Scheme ||
                uri.Host != serverUrl.Host ||
                uri.Port != serverUrl.Port)
            {
                return false;
            }
            Process.Start(new ProcessStartInfo
            {
                FileName = target,
                UseShellExecute = true
            });
            return true;
        }
        catch (Exception) { return false; }
    }
}
