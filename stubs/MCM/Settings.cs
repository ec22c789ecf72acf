// Stand-in for the MCM settings library (MCM.Abstractions.Base*: settings pages and their registry): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MCM.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MCM.Abstractions.Base
{
    // A settings page: its id, its name, where it is saved, and its groups in the order they were created.
    public abstract partial class BaseSettings
    {
        protected BaseSettings(string id, string displayName, IEnumerable<SettingsGroup> groups)
        {
            Id = id;
            DisplayName = displayName;
            if (groups != null)
                Groups.AddRange(groups);
        }

        public string Id { get; }
        public string DisplayName { get; set; }
        public string FolderName { get; set; } = string.Empty;
        public string SubFolder { get; set; } = string.Empty;
        public string Format { get; set; } = "json";
        public List<SettingsGroup> Groups { get; } = new List<SettingsGroup>();

        public IEnumerable<SettingsRow> Rows => Groups.SelectMany(g => g.Rows);

        public SettingsRow GetRow(string id) => Rows.FirstOrDefault(r => r.Id == id);

        private SettingsRow RequireRow(string id) =>
            GetRow(id) ?? throw new KeyNotFoundException($"Settings page '{Id}' has no row '{id}'.");

        public object GetValue(string id) => RequireRow(id).GetValue();

        public virtual void SetValue(string id, object value) => RequireRow(id).SetValue(value);

        public void InvokeButton(string id) => RequireRow(id).Invoke();

        // The stored value of each row by id (a dropdown's selected index; buttons are left out).
        public JObject ReadValues()
        {
            var values = new JObject();
            foreach (var row in Rows)
            {
                var stored = row.ToStored();
                if (stored != null && values[row.Id] == null)
                    values[row.Id] = stored;
            }
            return values;
        }

        // Applies stored values in row order; a value that does not fit its row is skipped.
        public void ApplyValues(JObject values)
        {
            if (values == null)
                return;
            foreach (var row in Rows.ToList())
            {
                if (!values.TryGetValue(row.Id, out var token))
                    continue;
                try
                {
                    row.LoadStored(token);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException
                                          || e is ArgumentException || e is InvalidOperationException)
                {
                }
            }
        }
    }
}

namespace MCM.Abstractions.Base.Global
{
    using MCM.Abstractions.Base;

    // A page whose values are kept for every campaign, in a JSON file of the settings directory.
    public partial class FluentGlobalSettings : BaseSettings
    {
        public FluentGlobalSettings(string id, string displayName, IEnumerable<SettingsGroup> groups)
            : base(id, displayName, groups)
        {
        }

        public bool IsRegistered => GlobalSettingsRegistry.Get(Id) == this;

        // <settings dir>/<FolderName>/<SubFolder>/<Id>.json (empty parts are left out).
        public string FilePath
        {
            get
            {
                var parts = new List<string> { GlobalSettingsRegistry.SettingsDirectory };
                if (!string.IsNullOrEmpty(FolderName)) parts.Add(SafeName(FolderName));
                if (!string.IsNullOrEmpty(SubFolder)) parts.Add(SafeName(SubFolder));
                parts.Add(SafeName(Id) + ".json");
                return Path.Combine(parts.ToArray());
            }
        }

        private static string SafeName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        // Loads the saved values into the rows, then puts the page into the registry
        // (a page registered before under the same id is replaced).
        public void Register()
        {
            Load();
            GlobalSettingsRegistry.Add(this);
        }

        public void Unregister()
        {
            GlobalSettingsRegistry.Remove(this);
        }

        public override void SetValue(string id, object value)
        {
            base.SetValue(id, value);
            if (IsRegistered)
                Save();
        }

        public void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, ReadValues().ToString(Formatting.Indented));
        }

        // Returns false when nothing was saved yet or the file is not JSON.
        public bool Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return false;
            JObject values;
            try
            {
                values = JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return false;
            }
            ApplyValues(values);
            return true;
        }
    }

    // Stand-in-only: the registered global pages, found by id; rows read and set, buttons pressed.
    public static partial class GlobalSettingsRegistry
    {
        public const string SettingsDirectoryVariable = "BLOODLUST_SETTINGS_DIR";

        private static readonly List<FluentGlobalSettings> _pages = new List<FluentGlobalSettings>();
        private static readonly object _lock = new object();

        // BLOODLUST_SETTINGS_DIR, or <base directory>/Configs/ModSettings.
        public static string SettingsDirectory
        {
            get
            {
                var overridden = Environment.GetEnvironmentVariable(SettingsDirectoryVariable);
                return string.IsNullOrEmpty(overridden)
                    ? Path.Combine(AppContext.BaseDirectory, "Configs", "ModSettings")
                    : overridden;
            }
        }

        public static IReadOnlyList<FluentGlobalSettings> Pages
        {
            get { lock (_lock) return _pages.ToList(); }
        }

        public static FluentGlobalSettings Get(string id)
        {
            lock (_lock) return _pages.FirstOrDefault(p => p.Id == id);
        }

        private static FluentGlobalSettings Require(string id) =>
            Get(id) ?? throw new KeyNotFoundException($"No settings page '{id}' is registered.");

        public static SettingsRow GetRow(string pageId, string rowId) => Require(pageId).GetRow(rowId);

        public static object GetValue(string pageId, string rowId) => Require(pageId).GetValue(rowId);

        // Sets the row through its ref and saves the page.
        public static void SetValue(string pageId, string rowId, object value) => Require(pageId).SetValue(rowId, value);

        public static void InvokeButton(string pageId, string buttonId) => Require(pageId).InvokeButton(buttonId);

        internal static void Add(FluentGlobalSettings page)
        {
            lock (_lock)
            {
                _pages.RemoveAll(p => p.Id == page.Id);
                _pages.Add(page);
            }
        }

        internal static void Remove(FluentGlobalSettings page)
        {
            lock (_lock) _pages.Remove(page);
        }
    }
}

namespace MCM.Abstractions.Base.PerSave
{
    using MCM.Abstractions.Base;

    // A page whose values belong to one save; kept in memory while registered.
    public partial class FluentPerSaveSettings : BaseSettings
    {
        private static readonly List<FluentPerSaveSettings> _registered = new List<FluentPerSaveSettings>();

        public FluentPerSaveSettings(string id, string displayName, IEnumerable<SettingsGroup> groups)
            : base(id, displayName, groups)
        {
        }

        public static IReadOnlyList<FluentPerSaveSettings> Registered => _registered.ToList();

        public void Register()
        {
            _registered.RemoveAll(p => p.Id == Id);
            _registered.Add(this);
        }

        public void Unregister() => _registered.Remove(this);
    }
}

namespace MCM.Abstractions.Base.PerCampaign
{
    using MCM.Abstractions.Base;

    // A page whose values belong to one campaign; kept in memory while registered.
    public partial class FluentPerCampaignSettings : BaseSettings
    {
        private static readonly List<FluentPerCampaignSettings> _registered = new List<FluentPerCampaignSettings>();

        public FluentPerCampaignSettings(string id, string displayName, IEnumerable<SettingsGroup> groups)
            : base(id, displayName, groups)
        {
        }

        public static IReadOnlyList<FluentPerCampaignSettings> Registered => _registered.ToList();

        public void Register()
        {
            _registered.RemoveAll(p => p.Id == Id);
            _registered.Add(this);
        }

        public void Unregister() => _registered.Remove(this);
    }
}
