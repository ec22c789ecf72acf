// Stand-in for the mod's feedback server: a small reader of multipart/form-data bodies.
using System;
using System.Collections.Generic;
using System.Text;

namespace FeedbackServer
{
    public sealed class MultipartPart
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
        public bool IsFile => FileName != null;
        public string Text => Encoding.UTF8.GetString(Content);
    }

    public static class Multipart
    {
        // The boundary parameter of a multipart/form-data content type, unquoted; null when the
        // content type is not multipart/form-data or has none.
        public static string Boundary(string contentType)
        {
            if (contentType == null) return null;
            var parameters = Parameters(contentType, out var mediaType);
            if (!string.Equals(mediaType, "multipart/form-data", StringComparison.OrdinalIgnoreCase)) return null;
            return parameters.TryGetValue("boundary", out var boundary) && boundary.Length > 0 ? boundary : null;
        }

        // The parts of the body, in order. Throws FormatException on a body that does not follow
        // the boundary rules.
        public static List<MultipartPart> Parse(byte[] body, string boundary)
        {
            var parts = new List<MultipartPart>();
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var position = IndexOf(body, delimiter, 0);
            if (position < 0) throw new FormatException("No multipart boundary in the body.");
            position += delimiter.Length;
            while (true)
            {
                if (position + 2 <= body.Length && body[position] == '-' && body[position + 1] == '-') return parts;
                position = SkipLine(body, position);
                var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), position);
                if (headerEnd < 0) throw new FormatException("A multipart part has no end of headers.");
                var headers = Encoding.UTF8.GetString(body, position, headerEnd - position);
                var contentStart = headerEnd + 4;
                var next = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), contentStart);
                if (next < 0) throw new FormatException("A multipart part is not closed.");
                var content = new byte[next - contentStart];
                Buffer.BlockCopy(body, contentStart, content, 0, content.Length);
                parts.Add(ReadPart(headers, content));
                position = next + 2 + delimiter.Length;
            }
        }

        private static MultipartPart ReadPart(string headers, byte[] content)
        {
            var part = new MultipartPart { Content = content };
            foreach (var line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = line.IndexOf(':');
                if (colon < 0) throw new FormatException("A multipart header has no colon.");
                var name = line.Substring(0, colon).Trim();
                var value = line.Substring(colon + 1).Trim();
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    Parameters(value, out var mediaType);
                    part.ContentType = mediaType;
                }
                else if (name.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    var parameters = Parameters(value, out var disposition);
                    if (!disposition.Equals("form-data", StringComparison.OrdinalIgnoreCase))
                        throw new FormatException("A multipart part is not form-data.");
                    part.Name = parameters.TryGetValue("name", out var fieldName) ? fieldName : null;
                    if (parameters.TryGetValue("filename*", out var extended)) part.FileName = DecodeExtended(extended);
                    else if (parameters.TryGetValue("filename", out var fileName)) part.FileName = fileName;
                }
            }
            if (string.IsNullOrEmpty(part.Name)) throw new FormatException("A multipart part has no name.");
            return part;
        }

        // "type/subtype; a=1; b=\"two\"" gives the media type and the parameters, unquoted.
        private static Dictionary<string, string> Parameters(string value, out string first)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var pieces = new List<string>();
            var current = new StringBuilder();
            var quoted = false;
            foreach (var c in value)
            {
                if (c == '"') quoted = !quoted;
                if (c == ';' && !quoted)
                {
                    pieces.Add(current.ToString());
                    current.Clear();
                }
                else current.Append(c);
            }
            pieces.Add(current.ToString());
            first = pieces[0].Trim();
            for (var i = 1; i < pieces.Count; i++)
            {
                var equals = pieces[i].IndexOf('=');
                if (equals < 0) continue;
                var key = pieces[i].Substring(0, equals).Trim();
                var text = pieces[i].Substring(equals + 1).Trim();
                if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                    text = text.Substring(1, text.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");
                result[key] = text;
            }
            return result;
        }

        // RFC 5987: charset'language'percent-encoded-bytes.
        private static string DecodeExtended(string value)
        {
            var parts = value.Split('\'');
            if (parts.Length != 3) return value;
            var encoding = parts[0].Equals("utf-8", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8 : Encoding.Latin1;
            var bytes = new List<byte>();
            var text = parts[2];
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '%' && i + 2 < text.Length &&
                    byte.TryParse(text.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out var b))
                {
                    bytes.Add(b);
                    i += 2;
                }
                else bytes.AddRange(encoding.GetBytes(text[i].ToString()));
            }
            return encoding.GetString(bytes.ToArray());
        }

        private static int SkipLine(byte[] body, int position)
        {
            while (position < body.Length && body[position] != '\n') position++;
            return position + 1;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            return haystack.AsSpan(Math.Min(start, haystack.Length)).IndexOf(needle) is var i && i >= 0 ? i + start : -1;
        }
    }
}
