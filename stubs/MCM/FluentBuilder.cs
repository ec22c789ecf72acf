// Stand-in for the MCM settings library (MCM.Abstractions.FluentBuilder*: the fluent page builder): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using MCM.Abstractions;
using MCM.Abstractions.Base.Global;
using MCM.Abstractions.Base.PerCampaign;
using MCM.Abstractions.Base.PerSave;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace MCM.Abstractions.FluentBuilder.Models
{
    /// <summary>
    /// A fluent builder for one settings page. BaseSettingsBuilder.Create starts the page, and
    /// CreateGroup finds or adds a group by name and hands the caller a group builder. Each Add
    /// method appends a row of its kind, storing any range, default index or button content, and
    /// then passes a row builder to the callback. The row builder sets the hint, order and restart
    /// flag, and a null hint is stored as an empty string. AddRow throws ArgumentNullException when
    /// a row has no ref. Each Build method passes the shared group list, format, folder and
    /// subfolder to a global, per-save or per-campaign settings object, and the format defaults to
    /// json.
    /// </summary>
    public interface ISettingsPropertyBuilder<out TSelf>
    {
        TSelf SetHintText(string hintText);
        TSelf SetOrder(int order);
        TSelf SetRequireRestart(bool requireRestart);
    }

    public interface ISettingsPropertyBoolBuilder : ISettingsPropertyBuilder<ISettingsPropertyBoolBuilder> { }
    public interface ISettingsPropertyGroupToggleBuilder : ISettingsPropertyBuilder<ISettingsPropertyGroupToggleBuilder> { }
    public interface ISettingsPropertyIntegerBuilder : ISettingsPropertyBuilder<ISettingsPropertyIntegerBuilder> { }
    public interface ISettingsPropertyFloatingIntegerBuilder : ISettingsPropertyBuilder<ISettingsPropertyFloatingIntegerBuilder> { }
    public interface ISettingsPropertyTextBuilder : ISettingsPropertyBuilder<ISettingsPropertyTextBuilder> { }
    public interface ISettingsPropertyDropdownBuilder : ISettingsPropertyBuilder<ISettingsPropertyDropdownBuilder> { }
    public interface ISettingsPropertyButtonBuilder : ISettingsPropertyBuilder<ISettingsPropertyButtonBuilder> { }

    // Sets the row's hint, order and restart flag; each setter returns the builder for chaining.
    internal class SettingsPropertyBuilder<TSelf> : ISettingsPropertyBuilder<TSelf> where TSelf : class
    {
        public SettingsPropertyBuilder(SettingsRow row)
        {
            Row = row;
        }

        public SettingsRow Row { get; }

        public TSelf SetHintText(string hintText)
        {
            Row.HintText = hintText ?? string.Empty;
            return this as TSelf;
        }

        public TSelf SetOrder(int order)
        {
            Row.Order = order;
            return this as TSelf;
        }

        public TSelf SetRequireRestart(bool requireRestart)
        {
            Row.RequireRestart = requireRestart;
            return this as TSelf;
        }
    }

    internal sealed class SettingsPropertyBoolBuilder : SettingsPropertyBuilder<ISettingsPropertyBoolBuilder>, ISettingsPropertyBoolBuilder
    {
        public SettingsPropertyBoolBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyGroupToggleBuilder : SettingsPropertyBuilder<ISettingsPropertyGroupToggleBuilder>, ISettingsPropertyGroupToggleBuilder
    {
        public SettingsPropertyGroupToggleBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyIntegerBuilder : SettingsPropertyBuilder<ISettingsPropertyIntegerBuilder>, ISettingsPropertyIntegerBuilder
    {
        public SettingsPropertyIntegerBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyFloatingIntegerBuilder : SettingsPropertyBuilder<ISettingsPropertyFloatingIntegerBuilder>, ISettingsPropertyFloatingIntegerBuilder
    {
        public SettingsPropertyFloatingIntegerBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyTextBuilder : SettingsPropertyBuilder<ISettingsPropertyTextBuilder>, ISettingsPropertyTextBuilder
    {
        public SettingsPropertyTextBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyDropdownBuilder : SettingsPropertyBuilder<ISettingsPropertyDropdownBuilder>, ISettingsPropertyDropdownBuilder
    {
        public SettingsPropertyDropdownBuilder(SettingsRow row) : base(row) { }
    }

    internal sealed class SettingsPropertyButtonBuilder : SettingsPropertyBuilder<ISettingsPropertyButtonBuilder>, ISettingsPropertyButtonBuilder
    {
        public SettingsPropertyButtonBuilder(SettingsRow row) : base(row) { }
    }
}

namespace MCM.Abstractions.FluentBuilder
{
    public interface ISettingsPropertyGroupBuilder
    {
        SettingsGroup Group { get; }

        ISettingsPropertyGroupBuilder SetGroupOrder(int order);

        ISettingsPropertyGroupBuilder AddBool(string id, string label, IRef @ref, Action<ISettingsPropertyBoolBuilder> builder);
        ISettingsPropertyGroupBuilder AddToggle(string id, string label, IRef @ref, Action<ISettingsPropertyGroupToggleBuilder> builder);
        ISettingsPropertyGroupBuilder AddInteger(string id, string label, int minValue, int maxValue, IRef @ref, Action<ISettingsPropertyIntegerBuilder> builder);
        ISettingsPropertyGroupBuilder AddFloatingInteger(string id, string label, float minValue, float maxValue, IRef @ref, Action<ISettingsPropertyFloatingIntegerBuilder> builder);
        ISettingsPropertyGroupBuilder AddText(string id, string label, IRef @ref, Action<ISettingsPropertyTextBuilder> builder);
        ISettingsPropertyGroupBuilder AddDropdown(string id, string label, int selectedIndex, IRef @ref, Action<ISettingsPropertyDropdownBuilder> builder);
        ISettingsPropertyGroupBuilder AddButton(string id, string label, IRef @ref, string content, Action<ISettingsPropertyButtonBuilder> builder);
    }

    public interface ISettingsBuilder
    {
        ISettingsBuilder SetFormat(string format);
        ISettingsBuilder SetFolderName(string folderName);
        ISettingsBuilder SetSubFolder(string subFolder);

        // Runs the group callback at once; a second group of the same name adds to the first.
        ISettingsBuilder CreateGroup(string name, Action<ISettingsPropertyGroupBuilder> builder);

        FluentGlobalSettings BuildAsGlobal();
        FluentPerSaveSettings BuildAsPerSave();
        FluentPerCampaignSettings BuildAsPerCampaign();
    }

    // Adds rows to one group; each row callback runs at once, in call order.
    internal sealed class SettingsPropertyGroupBuilder : ISettingsPropertyGroupBuilder
    {
        public SettingsPropertyGroupBuilder(SettingsGroup group)
        {
            Group = group;
        }

        public SettingsGroup Group { get; }

        public ISettingsPropertyGroupBuilder SetGroupOrder(int order)
        {
            Group.Order = order;
            return this;
        }

        private SettingsRow AddRow(string id, string label, SettingsRowKind kind, IRef @ref)
        {
            if (@ref == null)
                throw new ArgumentNullException(nameof(@ref), $"Row '{id}' has no ref.");
            var row = new SettingsRow(id, label, kind, @ref) { Group = Group };
            Group.Rows.Add(row);
            return row;
        }

        public ISettingsPropertyGroupBuilder AddBool(string id, string label, IRef @ref, Action<ISettingsPropertyBoolBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.Bool, @ref);
            builder?.Invoke(new SettingsPropertyBoolBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddToggle(string id, string label, IRef @ref, Action<ISettingsPropertyGroupToggleBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.GroupToggle, @ref);
            builder?.Invoke(new SettingsPropertyGroupToggleBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddInteger(string id, string label, int minValue, int maxValue, IRef @ref, Action<ISettingsPropertyIntegerBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.Integer, @ref);
            row.MinValue = minValue;
            row.MaxValue = maxValue;
            builder?.Invoke(new SettingsPropertyIntegerBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddFloatingInteger(string id, string label, float minValue, float maxValue, IRef @ref, Action<ISettingsPropertyFloatingIntegerBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.FloatingInteger, @ref);
            row.MinValue = minValue;
            row.MaxValue = maxValue;
            builder?.Invoke(new SettingsPropertyFloatingIntegerBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddText(string id, string label, IRef @ref, Action<ISettingsPropertyTextBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.Text, @ref);
            builder?.Invoke(new SettingsPropertyTextBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddDropdown(string id, string label, int selectedIndex, IRef @ref, Action<ISettingsPropertyDropdownBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.Dropdown, @ref);
            row.DefaultIndex = selectedIndex;
            builder?.Invoke(new SettingsPropertyDropdownBuilder(row));
            return this;
        }

        public ISettingsPropertyGroupBuilder AddButton(string id, string label, IRef @ref, string content, Action<ISettingsPropertyButtonBuilder> builder)
        {
            var row = AddRow(id, label, SettingsRowKind.Button, @ref);
            row.Content = content;
            builder?.Invoke(new SettingsPropertyButtonBuilder(row));
            return this;
        }
    }

    // Collects the groups of one page, then builds the page.
    public partial class BaseSettingsBuilder : ISettingsBuilder
    {
        private readonly List<SettingsGroup> _groups = new List<SettingsGroup>();

        protected BaseSettingsBuilder(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public static ISettingsBuilder Create(string id, string displayName) => new BaseSettingsBuilder(id, displayName);

        public string Id { get; }
        public string DisplayName { get; }
        public string Format { get; private set; } = "json";
        public string FolderName { get; private set; } = string.Empty;
        public string SubFolder { get; private set; } = string.Empty;
        public IReadOnlyList<SettingsGroup> Groups => _groups;

        public ISettingsBuilder SetFormat(string format)
        {
            Format = format;
            return this;
        }

        public ISettingsBuilder SetFolderName(string folderName)
        {
            FolderName = folderName;
            return this;
        }

        public ISettingsBuilder SetSubFolder(string subFolder)
        {
            SubFolder = subFolder;
            return this;
        }

        public ISettingsBuilder CreateGroup(string name, Action<ISettingsPropertyGroupBuilder> builder)
        {
            var group = _groups.FirstOrDefault(g => g.Name == name);
            if (group == null)
            {
                group = new SettingsGroup(name);
                _groups.Add(group);
            }
            builder?.Invoke(new SettingsPropertyGroupBuilder(group));
            return this;
        }

        public FluentGlobalSettings BuildAsGlobal() =>
            new FluentGlobalSettings(Id, DisplayName, _groups) { FolderName = FolderName, SubFolder = SubFolder, Format = Format };

        public FluentPerSaveSettings BuildAsPerSave() =>
            new FluentPerSaveSettings(Id, DisplayName, _groups) { FolderName = FolderName, SubFolder = SubFolder, Format = Format };

        public FluentPerCampaignSettings BuildAsPerCampaign() =>
            new FluentPerCampaignSettings(Id, DisplayName, _groups) { FolderName = FolderName, SubFolder = SubFolder, Format = Format };
    }
}
