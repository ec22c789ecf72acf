// Stand-in for the operating system's modal open-file dialog: a test or the launcher answers as the player would.
using System.Collections.Generic;

namespace StandIn.Dialogs
{
    // Each Open takes the next queued answer; with none queued it is cancelled. An answer is the
    // list of chosen paths; null or empty means the player cancelled.
    public static class FileDialogStandIn
    {
        private static readonly object Gate = new object();
        private static readonly Queue<string[]> Answers = new Queue<string[]>();

        public static void Enqueue(params string[] paths)
        {
            lock (Gate) Answers.Enqueue(paths);
        }

        public static void Reset()
        {
            lock (Gate) Answers.Clear();
        }

        // Takes the dialog's title, filter name and patterns as the operating system's dialog does.
        public static string[] Open(string title, string filterName, string[] patterns, bool allowMultiple)
        {
            string[] paths;
            lock (Gate) paths = Answers.Count > 0 ? Answers.Dequeue() : null;
            if (paths == null || paths.Length == 0) return null;
            return allowMultiple ? (string[])paths.Clone() : new[] { paths[0] };
        }
    }
}
