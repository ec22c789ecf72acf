/*
 * Checks the kill leaderboard opened from the town menu. StartWithKills records kills for the
 * player and two heroes, one of them dead. The tests then open the board through the menu option
 * or through BloodlustLeaderVMLayer and read its rows from the view model behind the single
 * Gauntlet movie. Each test deletes the layer at the end.
 */
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.mcm;
using BloodLust.views;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Localization;
using TaleWorlds.ScreenSystem;
using Xunit;

namespace Bloodlust.Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// Kills are Ana 20, dead Bo 10 and the player 5, stored under "main_hero". Bo therefore
        /// sits between the other two in the kill order.
        /// </summary>
        private static ModuleLauncher StartWithKills()
        {
            ModuleLauncher launcher = ModuleLauncher.StartCampaign();
            new Hero("hero_ana", new TextObject("Ana"));
            new Hero("hero_bo", new TextObject("Bo")) { State = Hero.CharacterStates.Dead };
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(killAmount: 5);
            CommonBehavior.BloodLustData["hero_ana"] = new BloodLustStruct(killAmount: 20);
            CommonBehavior.BloodLustData["hero_bo"] = new BloodLustStruct(killAmount: 10);
            return launcher;
        }

        [Fact]
        public void Leaderboard_TownMenuOpensLivingHeroesByKills_AndCloseRemovesIt()
        {
            ModuleLauncher launcher = StartWithKills();
            GameMenuOption option = launcher.Starter.GetGameMenuOption("town", "see_bloodlust_leaderboard");
            var args = new MenuCallbackArgs("town");
            // The condition reads the setting on every call, so toggling it flips the result with
            // the same args.
            BloodLustSettings.Instance.EnableTownMenuLeaderboard = false;
            Assert.False(option.RunCondition(args));
            BloodLustSettings.Instance.EnableTownMenuLeaderboard = true;
            Assert.True(option.RunCondition(args));

            option.RunConsequence(args);

            GauntletMovieIdentifier movie = ScreenManager.TopScreen.Layers.OfType<GauntletLayer>().Single().Movies.Single();
            Assert.Equal("BloodListRankBoard1.4", movie.MovieName);
            // Every binding in the movie's prefab must resolve to a member of
            // BloodlustLeaderboardVM.
            Assert.Empty(PrefabBindings.Unbound(movie.PrefabPath, typeof(BloodlustLeaderboardVM)));
            var board = (BloodlustLeaderboardVM)movie.DataSource;
            Assert.Equal(new[] { "Ana", "Player" }, board.Entries.Select(e => e.HeroName));
            Assert.Equal(new[] { 20, 5 }, board.Entries.Select(e => e.KillCount));
            // Ranks count dead heroes but rows do not: Ana 20 is 1st, Bo 10 takes 2nd, so the
            // player's 5 is ranked 3 even though only two rows are shown.
            Assert.Equal(new[] { 1, 3 }, board.Entries.Select(e => e.Rank));

            board.Close();
            // Close removes the whole layer, and reopening adds exactly one layer, not a second
            // board on top.
            Assert.Empty(ScreenManager.TopScreen.Layers);
            option.RunConsequence(args);
            Assert.Single(ScreenManager.TopScreen.Layers);
            BloodlustLeaderVMLayer.Delete();
        }

        [Fact]
        public void Leaderboard_SortHeadersReorderRows_AndSecondPressReverses()
        {
            // Cy with 7 kills gives rows Ana 20, Cy 7, Player 5 with ranks 1, 3, 4, because Bo's
            // 10 still takes rank 2.
            StartWithKills();
            new Hero("hero_cy", new TextObject("Cy"));
            CommonBehavior.BloodLustData["hero_cy"] = new BloodLustStruct(killAmount: 7);
            BloodlustLeaderVMLayer.Create();
            BloodlustLeaderboardVM board = BloodlustLeaderVMLayer.GetVM();
            GauntletMovieIdentifier movie = ScreenManager.TopScreen.Layers.OfType<GauntletLayer>().Single().Movies.Single();

            // Clicks go through the movie by command name, so the prefab's header wiring is tested
            // too. The first press sorts ascending and the same header pressed again reverses.
            movie.Click("ExecuteSortByName");
            Assert.Equal(new[] { "Ana", "Cy", "Player" }, board.Entries.Select(e => e.HeroName));
            movie.Click("ExecuteSortByName");
            Assert.Equal(new[] { "Player", "Cy", "Ana" }, board.Entries.Select(e => e.HeroName));
            // Switching to another header starts ascending again: 5, 7, 20.
            movie.Click("ExecuteSortByKillCount");
            Assert.Equal(new[] { 5, 7, 20 }, board.Entries.Select(e => e.KillCount));
            movie.Click("ExecuteSortByRank");
            Assert.Equal(new[] { 1, 3, 4 }, board.Entries.Select(e => e.Rank));
            BloodlustLeaderVMLayer.Delete();
        }
    }
}
