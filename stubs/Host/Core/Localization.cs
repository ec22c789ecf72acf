// Stand-in for the game host's API (TaleWorlds.Localization): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TaleWorlds.Localization
{
    // A text with an optional "{=id}" prefix and {VARIABLE} placeholders filled at ToString.
    public partial class TextObject
    {
        private static readonly Regex IdPrefix = new Regex(@"^\{=[^}]*\}");
        private static readonly Regex Placeholder = new Regex(@"\{([A-Za-z0-9_.]+)\}");

        public TextObject(string value = "", Dictionary<string, object> attributes = null)
        {
            Value = value ?? string.Empty;
            Attributes = attributes != null ? new Dictionary<string, object>(attributes) : new Dictionary<string, object>();
        }

        // The raw text, with its id prefix.
        public string Value { get; private set; }

        public Dictionary<string, object> Attributes { get; private set; }

        public TextObject SetTextVariable(string tag, TextObject variable)
        {
            Attributes[tag] = variable;
            return this;
        }

        public TextObject SetTextVariable(string tag, string variable)
        {
            Attributes[tag] = variable;
            return this;
        }

        public TextObject SetTextVariable(string tag, int variable)
        {
            Attributes[tag] = variable;
            return this;
        }

        public TextObject SetTextVariable(string tag, float variable)
        {
            Attributes[tag] = variable;
            return this;
        }

        public TextObject SetTextVariable(string tag, float variable, int digits)
        {
            Attributes[tag] = (float)Math.Round(variable, digits);
            return this;
        }

        public TextObject CopyTextObject() => new TextObject(Value, Attributes);

        /// <summary>
        /// Only the {=id} prefix is stripped and placeholders are filled from Attributes; the id is
        /// never looked up, so the text stays in whatever language it was written in, whereas the
        /// host swaps in the current language's translation.
        /// </summary>
        public override string ToString() => Resolve(Value, Attributes, 0);

        private static string Resolve(string value, Dictionary<string, object> attributes, int depth)
        {
            string text = IdPrefix.Replace(value ?? string.Empty, string.Empty);
            return Placeholder.Replace(text, match =>
            {
                string tag = match.Groups[1].Value;
                if (!attributes.TryGetValue(tag, out object variable))
                {
                    return match.Value;
                }

                switch (variable)
                {
                    case TextObject inner:
                        return depth < 16 ? Resolve(inner.Value, inner.Attributes, depth + 1) : inner.Value;
                    case IFormattable formattable:
                        return formattable.ToString(null, CultureInfo.InvariantCulture);
                    default:
                        return variable?.ToString() ?? string.Empty;
                }
            });
        }
    }
}
