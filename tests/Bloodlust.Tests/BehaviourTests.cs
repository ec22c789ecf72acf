/*
 * Runs the mod's campaign-side behaviour, each test in a new campaign. It covers save and load of
 * kill records and flags, the town, backstreet and dungeon menu options, and daily ticks that
 * spend points, grant perks and raise enemy heroes' kills. It also covers starting points,
 * prisoner labour, the rename dialogue line and event subscription. Start opens the campaign and
 * empties the inquiry and message queues. A test then sets options and records, raises campaign
 * events or advances days, and answers the inquiries the mod queued, in the order they were
 * queued. Much of the state is static, so a test that changes a value others rely on puts it back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.events;
using BloodLust.helpers;
using BloodLust.mcm;
using Bloodlust.Launcher;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using Xunit;

namespace Bloodlust.Tests
{
    public class BehaviourTests
    {
        /// <summary>
        /// Written by the export option and read by the import option; the tests that touch it
        /// delete it, so one run cannot feed another.
        /// </summary>
        private static readonly string ExportFile =
            Path.Combine(BasePath.Name, "Modules", "Bloodlust", "ModuleData", "KillDataExport.json");

        /// <summary>
        /// The four queues are emptied after the campaign starts, so Single and Last calls see only
        /// the test's own inquiries and messages.
        /// </summary>
        private static ModuleLauncher Start()
        {
            var launcher = ModuleLauncher.StartCampaign();
            InformationManager.Inquiries.Clear();
            InformationManager.TextInquiries.Clear();
            MBInformationManager.MultiSelectionInquiries.Clear();
            InformationManager.Messages.Clear();
            return launcher;
        }

        // The host shows the option if its condition passes, and runs it when the player picks it.
        private static MenuCallbackArgs Pick(ModuleLauncher launcher, string menu, string option)
        {
            var args = new MenuCallbackArgs(menu);
            var menuOption = launcher.Starter.GetGameMenuOption(menu, option);
            // Asserting the condition first makes a hidden option fail the test instead of its
            // consequence running anyway.
            Assert.True(menuOption.RunCondition(args));
            menuOption.RunConsequence(args);
            return args;
        }

        /// <summary>
        /// A hero without a record counts as 0, so tests can check heroes the mod never recorded.
        /// </summary>
        private static int Kills(string heroId) =>
            CommonBehavior.BloodLustData.TryGetValue(heroId, out var data) ? data.KillAmount : 0;

        /// <summary>
        /// Sums every attribute value, so a fully reset hero reads 0 and allocated points show up
        /// as their count.
        /// </summary>
        private static int AttributeTotal(Hero hero) => Attributes.All.Sum(hero.GetAttributeValue);

        [Fact]
        public void Save_KillRecordsLabourAndStartFlagComeBackInTheLoadedCampaign()
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnablePrisonerLabor = true;
            // The positional arguments are, in order, kills, throwing, arrow, bolt and mount kills
            // and times killed, as the assertion below reads them back.
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(7, 1, 2, 3, 4, 5);
            CommonBehavior.BloodLustEnemySolider["looter"] = new BloodLustStruct(killedAmount: 2);
            CommonBehavior.BloodLustMainHeroSolider["looter"] = new BloodLustStruct(3);
            CommonBehavior.RespeccedHeroIds = new List<string> { "main_hero" };
            CommonBehavior.MaleHeroNameList = new List<string> { "Arn" };
            CommonBehavior.FeMaleHeroNameList = new List<string> { "Bea" };
            // With labour enabled, one donated tier-2 looter becomes one laborer in the town, and
            // that laborer must also survive the save.
            var donated = new FlattenedTroopRoster();
            donated.Add(new CharacterObject("looter") { Tier = 2 });
            CampaignEventDispatcher.Instance.OnPrisonerDonatedToSettlement(MobileParty.MainParty, donated, launcher.Town.Settlement);
            // Raising the creation event here sets the start flag, and the end of the test checks
            // that the save kept it.
            CampaignEventDispatcher.Instance.OnCharacterCreationIsOver();

            string save = CampaignSave.Save();
            // The save is loaded into a newly started campaign.
            var loaded = Start();
            CampaignSave.Load(save);

            var data = CommonBehavior.BloodLustData["main_hero"];
            Assert.Equal(new[] { 7, 1, 2, 3, 4, 5 }, new[] { data.KillAmount, data.ThrowingKillAmount, data.ArrowKillAmount, data.BoltKillAmount, data.MountKillAmount, data.KilledAmount });
            Assert.Equal(2, CommonBehavior.BloodLustEnemySolider["looter"].KilledAmount);
            Assert.Equal(3, CommonBehavior.BloodLustMainHeroSolider["looter"].KillAmount);
            Assert.Equal(new[] { "main_hero" }, CommonBehavior.RespeccedHeroIds);
            Assert.Equal(new[] { "Arn" }, CommonBehavior.MaleHeroNameList);
            Assert.Equal(new[] { "Bea" }, CommonBehavior.FeMaleHeroNameList);
            Assert.Equal(1, Campaign.Current.GetCampaignBehavior<PrisonerLaborBehavior>().GetActiveLaborerCount(loaded.Town.Settlement));
            int unspent = Hero.MainHero.HeroDeveloper.UnspentAttributePoints;
            // A second creation event after loading leaves the unspent points alone, which shows
            // the start flag was restored rather than cleared.
            CampaignEventDispatcher.Instance.OnCharacterCreationIsOver();
            Assert.Equal(unspent, Hero.MainHero.HeroDeveloper.UnspentAttributePoints);
        }

        [Fact]
        public void Save_ALoadedEmptyResetListBecomesAnEmptyList()
        {
            Start();
            CommonBehavior.RespeccedHeroIds = null;
            string save = CampaignSave.Save();

            Start();
            // The list filled here must be replaced on load, and the saved null must come back as
            // an empty, non-null list.
            CommonBehavior.RespeccedHeroIds = new List<string> { "someone" };
            CampaignSave.Load(save);

            Assert.NotNull(CommonBehavior.RespeccedHeroIds);
            Assert.Empty(CommonBehavior.RespeccedHeroIds);
        }

        [Fact]
        public void TownMenu_SetKillCountAsksForAHeroThenANumber()
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnableTownMenuSetKillCount = true;

            Pick(launcher, "town", "set_bloodlust_killcount");
            // The hero is chosen first, through a multi-selection inquiry that in a new campaign
            // holds only the main hero.
            Assert.Equal(Hero.MainHero, MBInformationManager.MultiSelectionInquiries.Single().InquiryElements.Single().Identifier);
            // Answering index 0 chooses that hero and queues the text inquiry for the number.
            MBInformationManager.AnswerMultiSelectionInquiry(0);
            InformationManager.AnswerTextInquiry("42");

            Assert.Equal(42, Kills("main_hero"));
        }

        [Theory]
        [InlineData("many")]
        [InlineData("-1")]
        public void TownMenu_SetKillCountRefusesANonNumberAndANegativeOne(string answer)
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnableTownMenuSetKillCount = true;
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(5);

            Pick(launcher, "town", "set_bloodlust_killcount");
            MBInformationManager.AnswerMultiSelectionInquiry(0);
            InformationManager.AnswerTextInquiry(answer);

            Assert.Equal(5, Kills("main_hero"));
            Assert.Contains("Invalid number", InformationManager.Messages.Last().Information);
        }

        [Fact]
        public void TownMenu_ExportThenImportReplacesTheKillData()
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnableTownMenuExportData = true;
            BloodLustSettings.Instance.EnableTownMenuImportData = true;
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(9, arrowKillAmount: 4);
            CommonBehavior.BloodLustEnemySolider["looter"] = new BloodLustStruct(killedAmount: 6);
            try
            {
                Pick(launcher, "town", "export_bloodlust_data");
                Assert.True(File.Exists(ExportFile));

                // InitKillCount and the extra stale record change the data after the export, so
                // the import must replace the data, not merge into it: only main_hero remains.
                MissionHelper.InitKillCount();
                CommonBehavior.BloodLustData["stale"] = new BloodLustStruct(1);
                Pick(launcher, "town", "import_bloodlust_data");

                Assert.Equal(new[] { "main_hero" }, CommonBehavior.BloodLustData.Keys);
                Assert.Equal(9, CommonBehavior.BloodLustData["main_hero"].KillAmount);
                Assert.Equal(4, CommonBehavior.BloodLustData["main_hero"].ArrowKillAmount);
                Assert.Equal(6, CommonBehavior.BloodLustEnemySolider["looter"].KilledAmount);
            }
            finally
            {
                // Deleted even when an assertion fails, so the missing-file test and later runs
                // start without the file.
                File.Delete(ExportFile);
            }
        }

        [Fact]
        public void TownMenu_ImportRefusesAMissingFile()
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnableTownMenuImportData = true;
            // Deleted first in case another run left one behind.
            File.Delete(ExportFile);
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(3);

            Pick(launcher, "town", "import_bloodlust_data");

            Assert.Equal(3, Kills("main_hero"));
            Assert.Contains("not found", InformationManager.Messages.Last().Information);
        }

        [Fact]
        public void BackstreetMenu_ResetRefundsAHerosPointsOnlyOnce()
        {
            var launcher = Start();
            var hero = Hero.MainHero;
            int attributes = hero.HeroDeveloper.UnspentAttributePoints, focus = hero.HeroDeveloper.UnspentFocusPoints;
            // 3 Vigor plus 2 Social, and 4 One-Handed focus, should come back as 5 attribute
            // points and 4 focus points.
            hero.SetAttributeValue(DefaultCharacterAttributes.Vigor, 3);
            hero.SetAttributeValue(DefaultCharacterAttributes.Social, 2);
            hero.HeroDeveloper.AddFocus(DefaultSkills.OneHanded, 4, false);

            Pick(launcher, "town_backstreet", "bloodlust_reset_hero_points");
            MBInformationManager.AnswerMultiSelectionInquiry(0);
            // Confirming the question carries out the reset.
            InformationManager.AnswerInquiry(true);

            Assert.Equal(attributes + 5, hero.HeroDeveloper.UnspentAttributePoints);
            Assert.Equal(focus + 4, hero.HeroDeveloper.UnspentFocusPoints);
            Assert.Equal(0, AttributeTotal(hero));
            Assert.Equal(0, hero.HeroDeveloper.GetFocus(DefaultSkills.OneHanded));

            // A second pick for the same hero offers no selection and leaves the 2 new points in
            // place.
            hero.SetAttributeValue(DefaultCharacterAttributes.Vigor, 2);
            Pick(launcher, "town_backstreet", "bloodlust_reset_hero_points");
            Assert.Empty(MBInformationManager.MultiSelectionInquiries);
            Assert.Equal(2, AttributeTotal(hero));

            // A new campaign's main hero may reset once again.
            launcher = Start();
            Hero.MainHero.SetAttributeValue(DefaultCharacterAttributes.Vigor, 2);
            Pick(launcher, "town_backstreet", "bloodlust_reset_hero_points");
            Assert.NotEmpty(MBInformationManager.MultiSelectionInquiries);
        }

        private static void AutoAllocate(bool player)
        {
            // Turns on both kinds of allocation with limits of 10 for attributes and 5 for focus.
            // Two-perk and enemy-hero strength are turned off so that only allocation acts during
            // the day.
            var settings = BloodLustSettings.Instance;
            settings.EnableAutoAllocate = true;
            settings.AutoAllocateAttribute = true;
            settings.AutoAllocateFocus = true;
            settings.AutoAllocatePlayer = player;
            settings.AttributeLimit = 10;
            settings.FocusLimit = 5;
            settings.EnableTwoPerk = false;
            settings.EnemyHeroStrong = false;
        }

        [Fact]
        public void DailyTick_AutoAllocateSpendsThePlayersUnspentPoints()
        {
            Start();
            AutoAllocate(player: true);
            var developer = Hero.MainHero.HeroDeveloper;
            developer.UnspentAttributePoints = 4;
            developer.UnspentFocusPoints = 3;

            // One day's tick spends the 4 attribute and 3 focus points, and the attributes then
            // add up to the 4 spent.
            Campaign.Current.AdvanceDay();

            Assert.Equal(0, developer.UnspentAttributePoints);
            Assert.Equal(0, developer.UnspentFocusPoints);
            Assert.Equal(4, AttributeTotal(Hero.MainHero));
        }

        [Fact]
        public void DailyTick_AutoAllocateLeavesThePlayerToHimselfWhenAskedButServesTheClan()
        {
            Start();
            AutoAllocate(player: false);
            var companion = new Hero("companion") { Clan = Clan.PlayerClan };
            Hero.MainHero.HeroDeveloper.UnspentAttributePoints = 4;
            companion.HeroDeveloper.UnspentAttributePoints = 4;

            Campaign.Current.AdvanceDay();

            // With AutoAllocatePlayer off, the main hero keeps his 4 unspent points while a
            // player-clan companion spends all 4.
            Assert.Equal(4, Hero.MainHero.HeroDeveloper.UnspentAttributePoints);
            Assert.Equal(0, companion.HeroDeveloper.UnspentAttributePoints);
            Assert.Equal(4, AttributeTotal(companion));
        }

        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 0)]
        public void DailyHeroTick_OtherHeroesAllocateAsTheApplicableHeroesSettingSays(bool allHeroes, int unspentLeft)
        {
            Start();
            AutoAllocate(player: false);
            // Index 3 covers a hero with no clan; index 1 leaves him out, so his 3 points stay
            // unspent.
            Helper.ApplicableHeroes.SelectedIndex = allHeroes ? 3 : 1;
            var stranger = new Hero("stranger");
            stranger.HeroDeveloper.UnspentAttributePoints = 3;
            try
            {
                Campaign.Current.AdvanceDay();
            }
            finally
            {
                // Put back to 1 because the value is static and Battle.Start and other tests
                // expect 1.
                Helper.ApplicableHeroes.SelectedIndex = 1;
            }

            Assert.Equal(unspentLeft, stranger.HeroDeveloper.UnspentAttributePoints);
        }

        [Fact]
        public void DailyTick_TwoPerksGivesAPerkAndItsAlternative()
        {
            Start();
            AutoAllocate(player: false);
            BloodLustSettings.Instance.EnableTwoPerk = true;
            // PerkObject.All is shared across tests, so the perk and its alternative are reused
            // when an earlier test already made them.
            var perk = PerkObject.All.FirstOrDefault(p => p.StringId == "bl_test_perk") ?? new PerkObject("bl_test_perk", skill: DefaultSkills.Bow, requiredSkillValue: 900f);
            PerkObject.SetAlternatives(perk, perk.AlternativePerk ?? new PerkObject("bl_test_perk_alt", skill: DefaultSkills.Bow, requiredSkillValue: 900f));
            // Bow at 900 meets the 900 that both perks require.
            Hero.MainHero.SetSkillValue(DefaultSkills.Bow, 900);

            Campaign.Current.AdvanceDay();

            Assert.True(Hero.MainHero.GetPerkValue(perk));
            Assert.True(Hero.MainHero.GetPerkValue(perk.AlternativePerk));
        }

        [Theory]
        [InlineData(true, true, 40, 120)]
        [InlineData(false, true, 40, 40)]
        [InlineData(true, false, 40, 40)]
        [InlineData(true, true, 200, 200)]
        public void DailyHeroTick_EnemyHeroesCatchUpWithThePlayersKills(bool strong, bool atWar, int enemyKills, int expected)
        {
            Start();
            AutoAllocate(player: false);
            // Allocation is switched off again so that only the enemy catch-up acts.
            BloodLustSettings.Instance.EnableAutoAllocate = false;
            BloodLustSettings.Instance.EnemyHeroStrong = strong;
            var enemyClan = new Clan("enemy_clan");
            var enemy = new Hero("enemy") { Clan = enemyClan };
            if (atWar)
            {
                FactionManager.DeclareWar(enemyClan, Clan.PlayerClan);
            }
            CommonBehavior.BloodLustData["main_hero"] = new BloodLustStruct(120);
            CommonBehavior.BloodLustData["enemy"] = new BloodLustStruct(enemyKills);

            Campaign.Current.AdvanceDay();

            Assert.Equal(expected, Kills("enemy"));
            // The catch-up never changes the player's own count.
            Assert.Equal(120, Kills("main_hero"));
        }

        [Theory]
        [InlineData(20, 8, 5, 3)]
        [InlineData(10, 2, 0, 0)]
        [InlineData(150, 5, 85, 0)]
        public void StartingPoints_ExtraPointsOnceWhenCharacterCreationIsOver(int attributes, int focus, int extraAttributes, int extraFocus)
        {
            // Set before Start because the extra points are granted while the campaign starts.
            BloodLustSettings.Instance.AttributePointsAtStart = attributes;
            BloodLustSettings.Instance.FocusPointsAtStart = focus;
            Start();
            var developer = Hero.MainHero.HeroDeveloper;
            Assert.Equal((extraAttributes, extraFocus), (developer.UnspentAttributePoints, developer.UnspentFocusPoints));

            // A second creation-over event leaves the points as they were, so the extra points are
            // given only once.
            CampaignEventDispatcher.Instance.OnCharacterCreationIsOver();

            Assert.Equal((extraAttributes, extraFocus), (developer.UnspentAttributePoints, developer.UnspentFocusPoints));
        }

        private static CharacterObject Prisoners(int count, int tier = 1)
        {
            // The id depends only on the tier, so repeated calls with one tier add to the same
            // troop.
            var troop = new CharacterObject("prisoner_t" + tier) { Tier = tier };
            MobileParty.MainParty.PrisonRoster.AddToCounts(troop, count);
            return troop;
        }

        private static MenuCallbackArgs LabourOption(ModuleLauncher launcher)
        {
            // The condition reads the current settlement, which must be the launcher's town.
            Settlement.CurrentSettlement = launcher.Town.Settlement;
            var args = new MenuCallbackArgs("town_keep_dungeon");
            // The condition must pass even when the option is disabled; the disabled state is
            // carried in IsEnabled on the returned arguments.
            Assert.True(launcher.Starter.GetGameMenuOption("town_keep_dungeon", "bloodlust_send_prisoners_to_labor").RunCondition(args));
            return args;
        }

        [Fact]
        public void DungeonMenu_DonatedPrisonersBecomeLabourCohorts()
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnablePrisonerLabor = true;
            var troop = Prisoners(6, tier: 2);

            var args = LabourOption(launcher);
            Assert.True(args.IsEnabled);
            // Picking the option only opens the donate screen; the donation made there is what
            // starts the labour.
            launcher.Starter.GetGameMenuOption("town_keep_dungeon", "bloodlust_send_prisoners_to_labor").RunConsequence(args);
            Assert.True(PartyScreenHelper.IsDonatePrisonersScreenOpen);
            PartyScreenHelper.DonatePrisoners();

            var settlement = launcher.Town.Settlement;
            var labour = Campaign.Current.GetCampaignBehavior<PrisonerLaborBehavior>();
            Assert.Equal(6, labour.GetActiveLaborerCount(settlement));
            // Donated workers are not kept as prisoners of the settlement.
            Assert.Equal(0, settlement.Party.PrisonRoster.GetTroopCount(troop));
            // Labour power is 6 workers times 1 plus the tier efficiency percent; at 10 percent
            // that is 6 × 1.1 = 6.6, compared to 3 decimal places.
            Assert.Equal(6f * (1f + BloodLustSettings.Instance.PrisonerLaborTierEfficiencyPercent * 0.01f), labour.GetActiveLaborPower(settlement), 3);
        }

        [Theory]
        [InlineData("no prisoners")]
        [InlineData("at war")]
        [InlineData("full")]
        public void DungeonMenu_OptionIsDisabledWithNoPrisonersAtWarOrFull(string reason)
        {
            var launcher = Start();
            BloodLustSettings.Instance.EnablePrisonerLabor = true;
            var settlement = launcher.Town.Settlement;
            if (reason != "no prisoners")
            {
                Prisoners(3);
            }
            if (reason == "at war")
            {
                settlement.OwnerClan = new Clan("enemy_clan");
                FactionManager.DeclareWar(settlement.OwnerClan, Clan.PlayerClan);
            }
            if (reason == "full")
            {
                // Filling the settlement's prison roster up to PrisonerSizeLimit leaves no room
                // for more prisoners.
                settlement.Party.PrisonRoster.AddToCounts(new CharacterObject("held"), settlement.Party.PrisonerSizeLimit);
            }

            Assert.False(LabourOption(launcher).IsEnabled);
        }

        [Fact]
        public void DailySettlementTick_LabourRepairsWallsAndCohortsExpire()
        {
            var launcher = Start();
            var settings = BloodLustSettings.Instance;
            settings.EnablePrisonerLabor = true;
            // A 2-day term with no extra days per tier gives every worker the same term.
            settings.PrisonerLaborDays = 2;
            settings.PrisonerLaborDaysPerTier = 0;
            settings.PrisonerLaborWallRepairPerPrisoner = 10f;
            var settlement = launcher.Town.Settlement;
            settlement.MaxHitPointsOfOneWallSection = 100f;
            // At 100 hit points a section, ratios 0.75 and 1 leave 25 points missing, less than
            // the 5 × 10 that one day of repair gives.
            settlement.SettlementWallSectionHitPointsRatioList = new List<float> { 0.75f, 1f };
            var donated = new FlattenedTroopRoster();
            for (int i = 0; i < 5; i++)
            {
                donated.Add(new CharacterObject("worker"));
            }
            CampaignEventDispatcher.Instance.OnPrisonerDonatedToSettlement(MobileParty.MainParty, donated, settlement);
            var labour = Campaign.Current.GetCampaignBehavior<PrisonerLaborBehavior>();

            Campaign.Current.AdvanceDay();
            Assert.True(PrisonerLaborBehavior.AreWallsIntact(settlement));
            Assert.Equal(2, labour.GetActiveLaborerCount(settlement));

            Campaign.Current.AdvanceDay();
            // By the second day the 2-day term has run out and no laborers remain.
            Assert.Equal(0, labour.GetActiveLaborerCount(settlement));
        }

        [Theory]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        [InlineData(true, false, false)]
        public void PromotionDialog_RenamesAClanHeroThroughTheTextInquiry(bool inClan, bool settingOn, bool offered)
        {
            var launcher = Start();
            BloodSoliderSettings.Instance.PromotionChangeName = settingOn;
            // Rows: the option is offered only to a player-clan hero, and only with
            // PromotionChangeName on.
            var hero = new Hero("companion", new TextObject("Old")) { Clan = inClan ? Clan.PlayerClan : new Clan("other") };
            Hero.OneToOneConversationHero = hero;
            var line = launcher.Starter.GetConversationSentence("bloodlust_change_name");
            // The line is added to the hero's main options and must be followed by a line spoken
            // by the hero.
            Assert.Equal("hero_main_options", line.InputToken);
            Assert.Contains(launcher.Starter.GetConversationSentences(line.OutputToken), s => !s.IsPlayer);

            Assert.Equal(offered, line.RunCondition());
            if (offered)
            {
                line.RunConsequence();
                // The new name replaces both the full name and the first name.
                InformationManager.AnswerTextInquiry("New Name");
                Assert.Equal("New Name", hero.Name.ToString());
                Assert.Equal("New Name", hero.FirstName.ToString());
            }
        }

        [Fact]
        public void Events_EachCampaignStartSubscribesEachHandlerOnce()
        {
            Start();
            // Two campaign starts in a row: a handler added on every start without removing the
            // old one would show up twice.
            Start();

            // Reads a private static delegate field of BloodEventManager by reflection and counts
            // its handlers; an unset field counts as 0.
            int Subscribed(string name) =>
                (typeof(BloodEventManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .GetValue(null) as Delegate)?.GetInvocationList().Length ?? 0;

            // The counts are those of a single start: 15 kill handlers, 2 creation handlers and
            // one handler for each other event.
            Assert.Equal(15, Subscribed("KillEvents"));
            Assert.Equal(1, Subscribed("HitEvents"));
            Assert.Equal(1, Subscribed("AllHeroKillEvents"));
            Assert.Equal(2, Subscribed("CreatedEvents"));
            Assert.Equal(1, Subscribed("SoliderKillEvents"));
            Assert.Equal(1, Subscribed("SoliderCreatedEvents"));
        }
    }
}
