// Stand-in for the MCM settings library (MCM.Abstractions: the groups and rows of a settings page): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MCM.Common;
using Newtonsoft.Json.Linq;

namespace MCM.Abstractions
{
    public enum SettingsRowKind
    {
        Bool,
        GroupToggle,
        Integer,
        FloatingInteger,
        Text,
        Dropdown,
        Button
    }

    // One group of a page: its label, its place among the groups and its rows in the order they were added.
    public partial class SettingsGroup
    {
        public SettingsGroup(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public int Order { get; set; }
        public List<SettingsRow> Rows { get; } = new List<SettingsRow>();

        // The row added by AddToggle: it switches the whole group on or off.
        public SettingsRow GroupToggle => Rows.FirstOrDefault(r => r.Kind == SettingsRowKind.GroupToggle);

        public SettingsRow GetRow(string id) => Rows.FirstOrDefault(r => r.Id == id);

        public override string ToString() => Name;
    }

    // One row of a page, bound to the mod's setting through its ref.
    public partial class SettingsRow
    {
        public SettingsRow(string id, string label, SettingsRowKind kind, IRef @ref)
        {
            Id = id;
            Label = label;
            Kind = kind;
            Ref = @ref;
        }

        public string Id { get; set; }
        public string Label { get; set; }
        public SettingsRowKind Kind { get; set; }
        public IRef Ref { get; set; }
        public SettingsGroup Group { get; set; }
        public string HintText { get; set; } = string.Empty;
        public int Order { get; set; }
        public bool RequireRestart { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        // AddDropdown's selected index, kept as the row's default; the dropdown keeps its own selection.
        public int DefaultIndex { get; set; }
        // A button's content text.
        public string Content { get; set; }

        public bool IsButton => Kind == SettingsRowKind.Button;

        public object GetValue()
        {
            if (IsButton)
                throw new InvalidOperationException($"Row '{Id}' is a button and has no value.");
            return Ref?.Value;
        }

        public void SetValue(object value)
        {
            if (IsButton)
                throw new InvalidOperationException($"Row '{Id}' is a button and has no value.");
            if (value is JValue jValue)
                value = jValue.Value;

            switch (Kind)
            {
                case SettingsRowKind.Bool:
                case SettingsRowKind.GroupToggle:
                    Ref.Value = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    break;
                case SettingsRowKind.Integer:
                {
                    var number = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    number = (int)Math.Max(MinValue, Math.Min(MaxValue, number));
                    Ref.Value = number;
                    break;
                }
                case SettingsRowKind.FloatingInteger:
                {
                    var number = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    number = (float)Math.Max(MinValue, Math.Min(MaxValue, number));
                    Ref.Value = number;
                    break;
                }
                case SettingsRowKind.Text:
                    Ref.Value = value?.ToString();
                    break;
                case SettingsRowKind.Dropdown:
                    SetDropdown(value);
                    break;
            }
        }

        // A dropdown takes the dropdown itself, an index, or one of its values.
        private void SetDropdown(object value)
        {
            if (value != null && Ref.Type.IsInstanceOfType(value))
            {
                Ref.Value = value;
                return;
            }

            var dropdown = Ref.Value;
            if (!(dropdown is IDropdownSelection selection))
                throw new InvalidOperationException($"Row '{Id}' has no dropdown to select in.");

            var index = selection.IndexOfValue(value);
            if (index < 0)
                index = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (index < 0 || index >= selection.Count)
                throw new ArgumentOutOfRangeException(nameof(value), $"Row '{Id}' has no choice {value}.");

            selection.SelectedIndex = index;
            Ref.Value = dropdown;
        }

        // The selected index of a dropdown, or the row's value.
        public int? SelectedIndex => (Ref?.Value as IDropdownSelection)?.SelectedIndex;

        public void Invoke()
        {
            if (!IsButton)
                throw new InvalidOperationException($"Row '{Id}' is not a button.");
            switch (Ref?.Value)
            {
                case Action action:
                    action();
                    break;
                case Delegate other:
                    other.DynamicInvoke();
                    break;
                default:
                    throw new InvalidOperationException($"Button '{Id}' has no action.");
            }
        }

        // The value written to the settings file (a dropdown's selected index); null for a button.
        internal JToken ToStored()
        {
            if (IsButton || Ref == null)
                return null;
            if (Kind == SettingsRowKind.Dropdown)
                return SelectedIndex is int index ? new JValue(index) : null;
            var value = Ref.Value;
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        internal void LoadStored(JToken token)
        {
            if (IsButton || token == null || token.Type == JTokenType.Null && Kind != SettingsRowKind.Text)
                return;
            SetValue(token);
        }

        public override string ToString() => $"{Id}: {Label}";
    }
}
