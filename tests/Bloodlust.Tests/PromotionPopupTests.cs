/*
 * Tests for the post-battle promotion popup, driven through PromotionBattle. Each test starts a
 * battle with a set clan renown, adds soldiers with kill counts, wins or loses it, and reads the
 * PromotionSelectionVM that is shown, or null. They check that the prefab binds only members the
 * view model has, and that the mission is paused while the popup is open and resumed after. They
 * also check that candidate prices follow kills, and that promoting spends renown and makes
 * player-clan heroes while cancel, escape, arena fights and lost battles change nothing.
 */
using System.Linq;
using System.Xml.Linq;
using BloodLust.views;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ScreenSystem;
using Xunit;

namespace Bloodlust.Tests
{
    public class PromotionPopupTests
    {
        [Fact]
        public void PromotionPopup_WonBattleListsBothSoldiers_PromotingTheAffordableOneMakesAHeroForItsRenown()
        {
            var battle = PromotionBattle.Start(renown: 10);
            Agent affordable = battle.Soldier(kills: 2);
            Agent tooDear = battle.Soldier(kills: 6);
            int heroes = Hero.AllAliveHeroes.Count;

            battle.Win();

            PromotionSelectionVM popup = PromotionBattle.Popup();
            GauntletMovieIdentifier movie = ScreenManager.TopScreen.Layers.OfType<GauntletLayer>().SelectMany(l => l.Movies).Single();
            // Unbound lists the prefab bindings that have no matching member on
            // PromotionSelectionVM, so an empty result means every binding resolves.
            Assert.Empty(PrefabBindings.Unbound(movie.PrefabPath, typeof(PromotionSelectionVM)));
            XElement row = XDocument.Load(movie.PrefabPath).Descendants("ItemTemplate").Single();
            Assert.All(new[] { "{Hint}", "@DetailText", "{Visual}" }, b => Assert.Contains(row.Descendants().Attributes(), a => a.Value == b));
            Assert.Equal(0f, battle.Battle.Mission.TimeSpeed);
            // Candidates are listed by kills in descending order, so the six-kill soldier comes
            // before the two-kill one.
            Assert.Equal(new[] { tooDear, affordable }, popup.Candidates.Select(c => c.Agent));
            // Here the cost is twice the kills: 6 kills cost 12 and 2 kills cost 4. With 10 renown
            // only the second is affordable.
            Assert.Equal(new[] { "12", "4" }, popup.Candidates.Select(c => c.RenownCostText));
            PromotionCandidateVM dear = popup.Candidates[0], cheap = popup.Candidates[1];
            Assert.False(dear.IsEnabled);

            // The click goes to the row at template index 0, which is the disabled 12-cost
            // candidate, so it must stay unselected.
            movie.Click("ExecuteToggle", 0);
            Assert.False(dear.IsSelected);
            Assert.False(popup.CanPromote);
            movie.Click("ExecuteToggle", 1);
            Assert.True(popup.CanPromote);
            popup.ExecutePromote();

            Assert.Null(PromotionBattle.Popup());
            Assert.Equal(1f, battle.Battle.Mission.TimeSpeed);
            // 10 renown minus the cost of 4 leaves 6.
            Assert.Equal(6f, Clan.PlayerClan.Renown);
            Assert.Equal(heroes + 1, Hero.AllAliveHeroes.Count);
            Assert.True(affordable.IsHero);
            Assert.Same(Clan.PlayerClan, ((CharacterObject)affordable.Character).HeroObject.Clan);
            Assert.False(tooDear.IsHero);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PromotionPopup_CancelOrEscapeClosesIt_WithNothingPromoted(bool escape)
        {
            var battle = PromotionBattle.Start(renown: 10);
            Agent soldier = battle.Soldier(kills: 1);
            battle.Win();

            PromotionSelectionVM popup = PromotionBattle.Popup();
            popup.Candidates.Single().ExecuteToggle();
            // Escape is simulated as a key press and release, then one short mission tick
            // processes the key before the frame's input is ended.
            if (escape)
            {
                Input.SetKeyDown(InputKey.Escape, true);
                Input.SetKeyDown(InputKey.Escape, false);
                battle.Battle.Mission.Tick(0.01f);
                Input.EndFrame();
            }
            else
            {
                popup.ExecuteCancel();
            }

            Assert.Null(PromotionBattle.Popup());
            Assert.Equal(1f, battle.Battle.Mission.TimeSpeed);
            Assert.Equal(10f, Clan.PlayerClan.Renown);
            Assert.False(soldier.IsHero);
        }

        // Arena kills make no candidate, so nothing is offered and no renown is taken.
        [Fact]
        public void PromotionPopup_ArenaFightOpensNothing()
        {
            var battle = PromotionBattle.Start(renown: 10);
            // Marking the mission as arena combat before the win is the only difference from the
            // other tests, and it leaves the soldier's kill with no candidate.
            battle.Battle.Mission.CombatType = Mission.MissionCombatType.ArenaCombat;
            battle.Soldier(kills: 1);

            battle.Win();

            Assert.Null(PromotionBattle.Popup());
            Assert.Equal(10f, Clan.PlayerClan.Renown);
        }

        [Fact]
        public void PromotionPopup_LostBattleOpensNothing()
        {
            var battle = PromotionBattle.Start(renown: 10);
            battle.Soldier(kills: 1);

            // A result with playerDefeated set ends the battle as a loss without calling Win.
            battle.Battle.Mission.SetMissionResult(new MissionResult(false, playerDefeated: true));

            Assert.Null(PromotionBattle.Popup());
        }

        // Costs 6, 4 and 2 against 9 renown: select affordable takes 6 and 2 (4 would go over), and
        // adding 4 by hand goes over the budget by 3, which blocks promoting.
        [Fact]
        public void PromotionPopup_SelectAffordableStaysWithinRenown_AndOverBudgetBlocksPromote()
        {
            var battle = PromotionBattle.Start(renown: 9);
            battle.Soldier(kills: 3);
            battle.Soldier(kills: 2);
            battle.Soldier(kills: 1);
            battle.Win();
            PromotionSelectionVM popup = PromotionBattle.Popup();

            popup.ExecuteSelectAffordable();
            Assert.Equal(new[] { true, false, true }, popup.Candidates.Select(c => c.IsSelected));
            Assert.True(popup.CanPromote);

            popup.Candidates[1].ExecuteToggle();
            Assert.False(popup.CanPromote);
            Assert.Contains("3", popup.SelectionWarningText);
            // Promote does nothing while the selection is over budget, so the popup is still open.
            popup.ExecutePromote();
            Assert.NotNull(PromotionBattle.Popup());

            // Clearing deselects every candidate and also empties the warning text.
            popup.ExecuteClearSelection();
            Assert.All(popup.Candidates, c => Assert.False(c.IsSelected));
            Assert.Equal(string.Empty, popup.SelectionWarningText);
            // Cancel closes the popup and restores the mission speed before the test ends.
            popup.ExecuteCancel();
        }
    }
}
