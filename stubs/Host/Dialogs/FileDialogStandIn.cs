// Stand-in for the operating system's modal open-file dialog: a test or the launcher answers as the player would.
using System;
using System.Collections.Generic;

namespace StandIn.Dialogs
{
    // What the dialog was asked to show: its title, the filter's name and patterns, and whether
    // several files may be picked at once.
    public sealed class FileDialogRequest
    {
        public FileDialogRequest(string title, string filterName, string[] patterns, bool allowMultiple)
        {
            Title = title;
            FilterName = filterName;
            Patterns = patterns == null ? Array.Empty<string>() : (string[])patterns.Clone();
            AllowMultiple = allowMultiple;
        }

        public string Title { get; }
        public string FilterName { get; }
        public string[] Patterns { get; }
        public bool AllowMultiple { get; }
    }

    // Each Open takes the next queued answer; with none queued it asks Answer; with no Answer it
    // is cancelled. An answer is the list of chosen paths; null or empty means the player cancelled.
    public static class FileDialogStandIn
    {
        private static readonly object Gate = new object();
        private static readonly Queue<string[]> Answers = new Queue<string[]>();
        private static readonly List<FileDialogRequest> Shown = new List<FileDialogRequest>();

        public static Func<FileDialogRequest, string[]> Answer { get; set; }

        public static IReadOnlyList<FileDialogRequest> Requests
        {
            get { lock (Gate) return Shown.ToArray(); }
        }

        public static void Enqueue(params string[] paths)
        {
            lock (Gate) Answers.Enqueue(paths);
        }

        public static void Reset()
        {
            lock (Gate)
            {
                Answers.Clear();
                Shown.Clear();
                Answer = null;
            }
        }

        public static string[] Open(string title, string filterName, string[] patterns, bool allowMultiple)
        {
            var request = new FileDialogRequest(title, filterName, patterns, allowMultiple);
            string[] paths;
            Func<FileDialogRequest, string[]> answer;
            lock (Gate)
            {
                Shown.Add(request);
                answer = Answers.Count > 0 ? null : Answer;
                paths = Answers.Count > 0 ? Answers.Dequeue() : null;
            }
            if (answer != null) paths = answer(request);
            if (paths == null || paths.Length == 0) return null;
            return allowMultiple ? (string[])paths.Clone() : new[] { paths[0] };
        }
    }
}
