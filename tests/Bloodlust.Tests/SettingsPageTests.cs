/*
 * Tests for the two MCM settings pages the module registers at campaign start, looked up by id
 * through GlobalSettingsRegistry. They check group count and order, unique row ids, and that
 * writing a row changes only that row. They also check that writing the first-run row restores
 * defaults, and that saved values come back when a page is rebuilt. Writes happen inside
 * WithSettingsFolder, which points the registry at a fresh temporary folder through an environment
 * variable and deletes it afterwards.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using BloodLust.mcm;
using Bloodlust.Launcher;
using MCM.Abstractions;
using MCM.Abstractions.Base.Global;
using Xunit;

namespace Bloodlust.Tests
{
    public class SettingsPageTests
    {
        private const string MainPage = "Bloodlust";
        private const string SoldierPage = "BloodlustSolider";

        // Values are saved under a temp settings folder while a test runs.
        private static void WithSettingsFolder(Action<string> run)
        {
            // A Guid in "N" format makes the folder name unique for each call, so runs do not
            // share saved files.
            string folder = Path.Combine(Path.GetTempPath(), "bl_settings_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(GlobalSettingsRegistry.SettingsDirectoryVariable, folder);
            try
            {
                run(folder);
            }
            finally
            {
                // This runs in finally, so a failing assertion still clears the variable and
                // removes the folder. The folder exists only if something was saved.
                Environment.SetEnvironmentVariable(GlobalSettingsRegistry.SettingsDirectoryVariable, null);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// Dropdowns are compared by selected index, because their value is the whole option list.
        /// </summary>
        private static object Read(SettingsRow row) => row.Kind == SettingsRowKind.Dropdown ? row.SelectedIndex : row.GetValue();

        /// <summary>
        /// Returns a different value for the row's kind. A bool is flipped. A number goes to its
        /// minimum, or to its maximum if it is already at the minimum. A dropdown's index steps
        /// forward and wraps, so index 2 of 3 becomes 0. Text gets "x" appended.
        /// </summary>
        private static object OtherValue(SettingsRow row)
        {
            object value = row.GetValue();
            switch (row.Kind)
            {
                case SettingsRowKind.Bool:
                case SettingsRowKind.GroupToggle:
                    return !(bool)value;
                case SettingsRowKind.Integer:
                    return (int)value != (int)row.MinValue ? (int)row.MinValue : (int)row.MaxValue;
                case SettingsRowKind.FloatingInteger:
                    return (float)value != (float)row.MinValue ? (float)row.MinValue : (float)row.MaxValue;
                case SettingsRowKind.Dropdown:
                    return (row.SelectedIndex.Value + 1) % ((IList)value).Count;
                default:
                    return value + "x";
            }
        }

        [Theory]
        [InlineData(MainPage, 24, "Feedback")]
        [InlineData(SoldierPage, 4, "Reset Defaults")]
        public void SettingsPages_RegisteredAtStartWithGroupsInOrderAndUniqueRows(string pageId, int groups, string firstGroup)
        {
            ModuleLauncher.StartCampaign();

            var page = GlobalSettingsRegistry.Get(pageId);
            Assert.Equal(groups, page.Groups.Count);
            Assert.Equal(firstGroup, page.Groups.OrderBy(g => g.Order).First().Name);
            // Distinct orders mean no two groups tie, so the first group by order is well defined.
            Assert.Equal(page.Groups.Count, page.Groups.Select(g => g.Order).Distinct().Count());
            Assert.Equal(page.Rows.Count(), page.Rows.Select(r => r.Id).Distinct().Count());
            // FolderName and SubFolder must be equal, and both form part of the saved file path
            // checked further down.
            Assert.Equal(page.FolderName, page.SubFolder);
            Assert.StartsWith(pageId == MainPage ? "Bloodlust " : "Bloodlust Army", page.FolderName);
        }

        [Theory]
        [InlineData(MainPage)]
        [InlineData(SoldierPage)]
        public void SettingsPages_EachRowReadsAndWritesItsOwnSetting(string pageId)
        {
            ModuleLauncher.StartCampaign();
            // Buttons hold no value, and firstRun is left out because writing it resets the other
            // rows, as the first-run test shows.
            var rows = GlobalSettingsRegistry.Get(pageId).Rows.Where(r => !r.IsButton && r.Id != "firstRun").ToList();

            WithSettingsFolder(_ =>
            {
                foreach (var row in rows)
                {
                    // Every row is read before the write, so any other row that moved can be named
                    // in the failure message.
                    var before = rows.ToDictionary(r => r, Read);
                    object original = row.GetValue();
                    object changed = OtherValue(row);

                    GlobalSettingsRegistry.SetValue(pageId, row.Id, changed);

                    // Equals is used because the values are boxed objects, where == would compare
                    // references.
                    Assert.True(Equals(changed, Read(row)), $"Row {row.Id} reads {Read(row)} after {changed} was written.");
                    var moved = rows.Where(r => r != row && !Equals(before[r], Read(r))).Select(r => r.Id).ToList();
                    Assert.True(moved.Count == 0, $"Writing {row.Id} also changed {string.Join(", ", moved)}.");

                    // The row is put back before the next one is tested: a dropdown by its old
                    // index through SetValue, and other rows by writing the original straight to
                    // the backing reference.
                    if (row.Kind == SettingsRowKind.Dropdown)
                        row.SetValue(before[row]);
                    else
                        row.Ref.Value = original;
                }
            });
        }

        [Theory]
        [InlineData(MainPage, "attributeLimit", 10)]
        [InlineData(SoldierPage, "PromotionLevel", 3)]
        public void SettingsPages_FirstRunRowResetsTheDefaults(string pageId, string rowId, int defaultValue)
        {
            ModuleLauncher.StartCampaign();

            WithSettingsFolder(_ =>
            {
                // Writing firstRun as false resets the other rows to their defaults and sets
                // firstRun back to true. For example, attributeLimit written as 11 reads 10 again
                // after the block.
                GlobalSettingsRegistry.SetValue(pageId, rowId, defaultValue + 1);
                GlobalSettingsRegistry.SetValue(pageId, "firstRun", false);
            });

            Assert.Equal(defaultValue, GlobalSettingsRegistry.GetValue(pageId, rowId));
            Assert.Equal(true, GlobalSettingsRegistry.GetValue(pageId, "firstRun"));
        }

        [Theory]
        [InlineData(MainPage, "attributeLimit", 42)]
        [InlineData(SoldierPage, "PromotionLevel", 5)]
        public void SettingsPages_SavedValuesAreLoadedBackAtTheNextStart(string pageId, string rowId, int saved)
        {
            ModuleLauncher.StartCampaign();
            var page = GlobalSettingsRegistry.Get(pageId);
            object before = page.GetValue(rowId);

            WithSettingsFolder(folder =>
            {
                GlobalSettingsRegistry.SetValue(pageId, rowId, saved);
                // The saved file lives at folder/FolderName/SubFolder/<pageId>.json.
                Assert.True(File.Exists(Path.Combine(folder, page.FolderName, page.SubFolder, pageId + ".json")));

                // The next start: the values in memory are the fresh ones, then the module builds its pages.
                if (pageId == MainPage)
                {
                    BloodLustSettings.Instance.AttributeLimit = 10;
                    BloodLustSettings.Instance.FirstRunDone = false;
                    BloodLustSettings.Instance.Settings();
                }
                else
                {
                    BloodSoliderSettings.Instance.PromotionLevel = 3;
                    BloodSoliderSettings.Instance.FirstRunDone = false;
                    BloodSoliderSettings.Instance.Settings();
                }

                // Settings() registers a new page object, and that page must load the saved file:
                // 42 for attributeLimit, although memory held 10.
                Assert.NotSame(page, GlobalSettingsRegistry.Get(pageId));
                Assert.Equal(saved, GlobalSettingsRegistry.GetValue(pageId, rowId));
                // The prior value is restored on the rebuilt page, so later tests see the value
                // from the start.
                GlobalSettingsRegistry.Get(pageId).GetRow(rowId).Ref.Value = before;
            });
        }
    }
}
