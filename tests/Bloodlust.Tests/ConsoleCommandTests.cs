/*
 * Tests the mod's console commands end to end: each test starts a campaign through ModuleLauncher,
 * seeds the static kill records or the main hero's state, sends one command line through
 * RunCommand and checks both the answer text and what changed. Kill records live in
 * CommonBehavior's static dictionaries and skill points on Hero.MainHero, so every test seeds its
 * state after StartCampaign rather than relying on what an earlier test left. The export tests
 * point HOME at a temporary folder so the file lands somewhere they can read and delete.
 */
using System;
using System.IO;
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.mcm;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using Xunit;

namespace Bloodlust.Tests
{
    public class ConsoleCommandTests
    {
        /// <summary>
        /// Falls back to a newly constructed record when the hero has no entry, so an assertion on
        /// a missing hero compares against that record's defaults instead of throwing.
        /// </summary>
        private static BloodLustStruct Record(string heroId) =>
            CommonBehavior.BloodLustData.TryGetValue(heroId, out var data) ? data : new BloodLustStruct();

        [Theory]
        [InlineData("bloodlust.set_hero_kill 250", "main_hero", 250, 0)]
        [InlineData("bloodlust.set_hero_kill Rival Lord | 30", "rival", 30, 0)]
        [InlineData("bloodlust.set_hero_kill Rival Lord", "rival", 0, 0)]
        [InlineData("bloodlust.set_horse_kill rival | 12", "rival", 5, 12)]
        [InlineData("bloodlust.set_horse_kill 7", "main_hero", 4, 7)]
        [InlineData("bloodlust.set_horse_kill", "main_hero", 4, 0)]
        public void SetKill_SetsTheKillOrHorseKillCountOfTheNamedHeroOrThePlayer(string line, string heroId, int kills, int horseKills)
        {
            // Seeding comes after StartCampaign, so the seeded records are the ones in place when
            // the command runs.
            var launcher = ModuleLauncher.StartCampaign(cheats: true);
            // A hero whose id and display name differ, so the cases can name it either way: "Rival
            // Lord" by name, "rival" by id.
            new Hero("rival", new TextObject("Rival Lord"));
            CommonBehavior.BloodLustData["rival"] = new BloodLustStruct(5, mountKillAmount: 5);
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(4, mountKillAmount: 4);

            string answer = launcher.RunCommand(line);

            // The answer quotes the count just set. For "set_horse_kill 7" it ends " set to 7.";
            // for the hero-kill cases it ends with the kill count.
            Assert.EndsWith(" set to " + (line.Contains("horse") ? horseKills : kills) + ".", answer);
            // The cases show that set_hero_kill zeroes the seeded horse kills (5 becomes 0 for the
            // rival), while set_horse_kill keeps the kill count (4 stays 4). A bare number targets
            // the player, and no number at all sets 0.
            Assert.Equal(kills, Record(heroId).KillAmount);
            Assert.Equal(horseKills, Record(heroId).MountKillAmount);
        }

        /// <summary>
        /// 100000001 is one above the 100,000,000 upper bound quoted by the refusal. Three parts
        /// separated by "|" are a format error, and "help" prints the format instead of changing
        /// anything.
        /// </summary>
        [Theory]
        [InlineData(false, "bloodlust.set_hero_kill 5", "Cheat mode is disabled")]
        [InlineData(true, "bloodlust.set_hero_kill help", "Format:")]
        [InlineData(true, "bloodlust.set_hero_kill a | 1 | 2", "Invalid format.")]
        [InlineData(true, "bloodlust.set_hero_kill Nobody | 5", "is not found")]
        [InlineData(true, "bloodlust.set_hero_kill main_hero | lots", "valid number for the kill count")]
        [InlineData(true, "bloodlust.set_hero_kill 100000001", "must be between 0 and 100,000,000")]
        [InlineData(false, "bloodlust.set_horse_kill 5", "Cheat mode is disabled")]
        [InlineData(true, "bloodlust.set_horse_kill help", "Format:")]
        [InlineData(true, "bloodlust.set_horse_kill a | 1 | 2", "Invalid format.")]
        [InlineData(true, "bloodlust.set_horse_kill Nobody | 5", "is not found")]
        [InlineData(true, "bloodlust.set_horse_kill main_hero | lots", "valid number for the horse kill count")]
        [InlineData(true, "bloodlust.set_horse_kill 100000001", "must be between 0 and 100,000,000")]
        public void SetKill_RefusesWithoutCheatsAndOnHelpBadFormatUnknownHeroOrOutOfRange(bool cheats, string line, string refusal)
        {
            var launcher = ModuleLauncher.StartCampaign(cheats);
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(3, mountKillAmount: 3);

            Assert.Contains(refusal, launcher.RunCommand(line));
            // Every refusal must leave the seeded 3/3 record exactly as it was.
            Assert.Equal(3, Record("main_hero").KillAmount);
            Assert.Equal(3, Record("main_hero").MountKillAmount);
        }

        /// <summary>
        /// clear_all is the one record-changing command here that works with cheat mode off; it
        /// empties all three dictionaries.
        /// </summary>
        [Fact]
        public void ClearAll_EmptiesTheKillRecordsEvenWithoutCheats()
        {
            var launcher = ModuleLauncher.StartCampaign(cheats: false);
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(3);
            CommonBehavior.BloodLustEnemySolider["looter"] = new BloodLustStruct(3);
            CommonBehavior.BloodLustMainHeroSolider["looter"] = new BloodLustStruct(3);

            Assert.Contains("cleared", launcher.RunCommand("bloodlust.clear_all"));
            Assert.Empty(CommonBehavior.BloodLustData);
            Assert.Empty(CommonBehavior.BloodLustEnemySolider);
            Assert.Empty(CommonBehavior.BloodLustMainHeroSolider);
        }

        /// <summary>
        /// A SkillLimit of 0 yields skills of 1, so the cap applied is never below 1. The answer
        /// quotes the cap in parentheses, e.g. "(1)".
        /// </summary>
        [Theory]
        [InlineData(300, 300)]
        [InlineData(0, 1)]
        public void MaxPlayerSkills_SetsEverySkillToTheSkillCap(int skillLimit, int expected)
        {
            var launcher = ModuleLauncher.StartCampaign(cheats: true);
            BloodLustSettings.Instance.SkillLimit = skillLimit;

            Assert.Contains($"({expected})", launcher.RunCommand("bloodlust.max_player_skills"));
            Assert.All(Skills.All, skill => Assert.Equal(expected, Hero.MainHero.GetSkillValue(skill)));
        }

        /// <summary>
        /// Starting from int.MaxValue - 47, adding 100 would pass int.MaxValue; the expected result
        /// is int.MaxValue, so the addition stops at the top instead of wrapping.
        /// </summary>
        [Theory]
        [InlineData(0, 100)]
        [InlineData(int.MaxValue - 47, int.MaxValue)]
        public void AddPlayerPoints_AddsAHundredOfEachWithoutOverflow(int before, int after)
        {
            var launcher = ModuleLauncher.StartCampaign(cheats: true);
            Hero.MainHero.HeroDeveloper.UnspentAttributePoints = before;
            Hero.MainHero.HeroDeveloper.UnspentFocusPoints = before;

            Assert.StartsWith("Added 100", launcher.RunCommand("bloodlust.add_player_points"));
            Assert.Equal(after, Hero.MainHero.HeroDeveloper.UnspentAttributePoints);
            Assert.Equal(after, Hero.MainHero.HeroDeveloper.UnspentFocusPoints);
        }

        [Theory]
        [InlineData(false, "bloodlust.max_player_skills", "Cheat mode is disabled")]
        [InlineData(true, "bloodlust.max_player_skills help", "Format:")]
        [InlineData(true, "bloodlust.max_player_skills 5", "does not accept parameters")]
        [InlineData(false, "bloodlust.add_player_points", "Cheat mode is disabled")]
        [InlineData(true, "bloodlust.add_player_points help", "Format:")]
        [InlineData(true, "bloodlust.add_player_points 5", "does not accept parameters")]
        public void PlayerCheats_RefuseWithoutCheatsOnHelpAndWithParameters(bool cheats, string line, string refusal)
        {
            // The limit is set to 300 and the points to 0, so a command that ran by mistake would
            // show up as a 300 skill or a nonzero point count.
            var launcher = ModuleLauncher.StartCampaign(cheats);
            BloodLustSettings.Instance.SkillLimit = 300;
            Hero.MainHero.HeroDeveloper.UnspentAttributePoints = 0;

            Assert.Contains(refusal, launcher.RunCommand(line));
            Assert.Equal(0, Hero.MainHero.HeroDeveloper.UnspentAttributePoints);
            // This assumes no skill starts at 300, which would otherwise make the check fail even
            // on a correct refusal.
            Assert.All(Skills.All, skill => Assert.NotEqual(300, Hero.MainHero.GetSkillValue(skill)));
        }

        // The desktop folder is looked up under HOME, so the test points HOME at a temp folder.
        private static string WithDesktop(Func<string, string> run)
        {
            // A fresh folder per call keeps runs from seeing each other's files.
            string home = Path.Combine(Path.GetTempPath(), "bl_home_" + Guid.NewGuid().ToString("N"));
            string desktop = Path.Combine(home, "Desktop");
            Directory.CreateDirectory(desktop);
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("HOME", home);
            // Clearing XDG_CONFIG_HOME leaves HOME as the only thing that decides the desktop
            // path.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            try
            {
                return run(desktop);
            }
            finally
            {
                // Restoring runs even when the callback throws. A variable that was unset before
                // is unset again, because setting it to null removes it.
                Environment.SetEnvironmentVariable("HOME", oldHome);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Directory.Delete(home, true);
            }
        }

        // The answer names the file written: "...Saved to desktop: <path>\nCommands: <n>".
        private static string SavedFile(string answer) =>
            answer.Split('\n').Single(l => l.StartsWith("Saved to desktop: ")).Substring("Saved to desktop: ".Length);

        [Fact]
        public void ExportCheats_WritesEveryConsoleCommandToTheDesktop()
        {
            var launcher = ModuleLauncher.StartCampaign(cheats: false);

            // The file is read inside the callback because WithDesktop deletes the whole temporary
            // home afterwards.
            string file = WithDesktop(desktop =>
            {
                string saved = SavedFile(launcher.RunCommand("bloodlust.export_cheats"));
                Assert.Equal(desktop, Path.GetDirectoryName(saved));
                return File.ReadAllText(saved);
            });

            foreach (var command in new[] { "set_hero_kill", "set_horse_kill", "clear_all", "max_player_skills", "add_player_points", "export_cheats" })
            {
                Assert.Contains($"[bloodlust.{command}]", file);
            }
            // Besides each command's bracketed name, the export lists the handler the command maps
            // to.
            Assert.Contains("BloodLust.BloodlustCheats.SetHeroKill (Bloodlust)", file);
        }

        /// <summary>
        /// Export works with cheat mode off.
        /// </summary>
        [Fact]
        public void ExportCheats_ReportsAFailedWrite()
        {
            var launcher = ModuleLauncher.StartCampaign(cheats: false);

            string answer = WithDesktop(desktop =>
            {
                string saved = SavedFile(launcher.RunCommand("bloodlust.export_cheats"));
                // Replacing the written file with a directory of the same name makes the second
                // export's write fail, since it targets the same path again.
                File.Delete(saved);
                Directory.CreateDirectory(saved);
                return launcher.RunCommand("bloodlust.export_cheats");
            });

            Assert.StartsWith("Export failed", answer);
        }
    }
}
