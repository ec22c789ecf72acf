/*
 * Tests for the hero names that promotion uses. A campaign start fills deduplicated male and
 * female name lists in the loader held by BloodSoliderSettings. The theory marks all but two names
 * of one gender as taken in CommonBehavior's lists. It then wins a battle and promotes through the
 * popup, so the new heroes must draw from the two free names.
 */
using System.Collections.Generic;
using System.Linq;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.views;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    public class PromotionNameTests
    {
        [Fact]
        public void PromotionNames_StartLoadsBothListsWithoutError_AndANewCampaignFreesTheTakenNames()
        {
            ModuleLauncher.StartCampaign();
            HeroNameLoader loader = BloodSoliderSettings.HeroNameLoader;
            // The counts are kept to compare with the second start. Both lists must be non-empty,
            // or the index [0] below would fail.
            int male = loader.DeduplicateMaleHeroes.Count, female = loader.DeduplicateFeMaleHeroes.Count;
            Assert.NotEqual(0, male);
            Assert.NotEqual(0, female);
            // Building a second loader must post no information message, so the message count
            // before and after catches any load error shown on screen.
            int shown = InformationManager.Messages.Count;
            new HeroNameLoader();
            Assert.Equal(shown, InformationManager.Messages.Count);

            CommonBehavior.MaleHeroNameList.AddRange(loader.DeduplicateMaleHeroes.Select(n => n.Name));
            CommonBehavior.FeMaleHeroNameList.Add(loader.DeduplicateFeMaleHeroes[0].Name);
            // The counts after this restart must equal the first ones, even though every male name
            // and one female name were added to the taken lists.
            ModuleLauncher.StartCampaign();
            Assert.Equal((male, female), (loader.DeduplicateMaleHeroes.Count, loader.DeduplicateFeMaleHeroes.Count));
        }

        // All names of the gender but two are taken: two soldiers promoted in turn get those two, each
        // with its title, and the names are then taken too.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PromotionNames_TwoSoldiersPromotedInTurnGetTheFreeNamesOfTheirGender_WithTitles(bool female)
        {
            var battle = PromotionBattle.Start(renown: 100);
            // New empty lists replace whatever the static taken lists already held, so Skip(2)
            // below leaves exactly the first two names free.
            CommonBehavior.MaleHeroNameList = new List<string>();
            CommonBehavior.FeMaleHeroNameList = new List<string>();
            HeroNameLoader loader = BloodSoliderSettings.HeroNameLoader;
            List<HeroName> names = female ? loader.DeduplicateFeMaleHeroes : loader.DeduplicateMaleHeroes;
            List<string> taken = female ? CommonBehavior.FeMaleHeroNameList : CommonBehavior.MaleHeroNameList;
            taken.AddRange(names.Skip(2).Select(n => n.Name));
            Agent first = battle.Soldier(kills: 1, female), second = battle.Soldier(kills: 1, female);
            battle.Win();

            PromotionSelectionVM popup = PromotionBattle.Popup();
            popup.ExecuteSelectAffordable();
            popup.ExecutePromote();

            List<Hero> heroes = new[] { first, second }.Select(a => ((CharacterObject)a.Character).HeroObject).ToList();
            Assert.All(heroes, hero =>
            {
                Assert.Equal(female, hero.IsFemale);
                // Single proves the hero's first name is one of the two free names and finds its
                // entry. The full name must be that entry's only title in curly quotes, followed
                // by the name.
                HeroName name = names.Take(2).Single(n => n.Name == hero.FirstName.ToString());
                Assert.Equal($"“{name.Titles.Single()}”{name.Name}", hero.Name.ToString());
            });
            Assert.NotEqual(heroes[0].FirstName.ToString(), heroes[1].FirstName.ToString());
            // Sorted on both sides, because promotion appends the two free names after the skipped
            // ones.
            Assert.Equal(names.Select(n => n.Name).OrderBy(n => n), taken.OrderBy(n => n));
        }
    }
}
