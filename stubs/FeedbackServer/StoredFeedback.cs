// Stand-in for the mod's feedback server: one received report as the server keeps it.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace FeedbackServer
{
    public sealed class StoredFile
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        // Kept in memory; in the data folder it is a file of its own.
        [JsonIgnore] public byte[] Content { get; set; }
    }

    public sealed class StoredFeedback
    {
        public Guid Id { get; set; }
        public string TrackingToken { get; set; }
        public DateTime ReceivedAt { get; set; }
        // "json" or "multipart": how the report was sent.
        public string Format { get; set; }
        public Guid ClientId { get; set; }
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Steps { get; set; }
        public string Contact { get; set; }
        public string ModVersion { get; set; }
        public string GameVersion { get; set; }
        public bool Consent { get; set; }
        public StoredFile Report { get; set; }
        public List<StoredFile> Images { get; set; } = new List<StoredFile>();
    }
}
