/*
 * Checks that each campaign and mission model slot holds the mod's model, and that each model's
 * numbers move with the settings and with recorded kill counts. Every test first calls Start for a
 * fresh campaign. It then writes settings on the shared BloodLustSettings instance and seeds kills
 * in CommonBehavior.BloodLustData. Only after that does it query the model through the same slots
 * the host uses, so the setup has to come before the query. The helpers build an enemy hero at war
 * with the player clan and donate ten tier-1 prisoners to the launcher's town. The expected values
 * in the labour, construction, tax and settlement tests rest on that donation.
 */
using System;
using Bloodlust.Launcher;
using Bloodlust.Models;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.models;
using BloodLust.views;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    // The models registered by SubModule.AddModel, each model job asked through
    // Campaign.Current.Models as the host asks it. Expected numbers are worked out by hand from
    // the mod's code and the stand-in default models' formulas (noted beside each).
    public class CampaignModelTests
    {
        /// <summary>
        /// Each access reads Instance again, so the tests and the mod's models work on whatever
        /// single object it returns. A value a test writes here is what the models read on their
        /// next query.
        /// </summary>
        private static BloodLustSettings S => BloodLustSettings.Instance;

        /// <summary>
        /// Resolved through Campaign.Current on every access, so after Start opens a new campaign
        /// this returns that campaign's models rather than an earlier one's.
        /// </summary>
        private static GameModels Models => Campaign.Current.Models;

        // A fresh campaign with default settings; the player clan's heroes are the applicable ones.
        private static ModuleLauncher Start()
        {
            // Started with cheats off, so the expected numbers here come only from settings and
            // kills.
            var launcher = ModuleLauncher.StartCampaign(cheats: false);
            // Clears the first-run flag on the settings before each test, so every test starts
            // from the same flag state.
            S.SetFirstRunDone(false);
            // Picks the ApplicableHeroes choice that the tests treat as the player clan's heroes.
            // The other_clan, enemy and companion rows rely on this choice to decide who gets a
            // bonus.
            Helper.ApplicableHeroes.SelectedIndex = 1;
            return launcher;
        }

        /// <summary>
        /// Replaces any earlier entry keyed by the hero's StringId. Every hero from EnemyHero has
        /// the id enemy_hero, so they all share one kill entry.
        /// </summary>
        private static void SetKills(Hero hero, int kills) =>
            CommonBehavior.BloodLustData[hero.StringId] = new BloodLustStruct(kills);

        /// <summary>
        /// Every call builds a new clan and hero with the same ids, makes the hero the clan leader
        /// and declares war on the player clan. The caller can then use the hero as an outside
        /// leader, an outside settlement owner or a wartime enemy.
        /// </summary>
        private static Hero EnemyHero(bool isFemale = false)
        {
            // Tier 0 keeps the tier-scaled defaults at their floor. For example, an outside
            // leader's party size is 20 with no 15-per-tier addition, as the other_clan row
            // expects.
            var clan = new Clan("enemy_clan", new TextObject("Enemy Clan")) { Tier = 0 };
            var hero = new Hero("enemy_hero", new TextObject("Enemy"), isFemale) { Clan = clan };
            clan.Leader = hero;
            // War with the player clan makes this hero an enemy, which the survival-chance test
            // needs.
            FactionManager.DeclareWar(clan, Clan.PlayerClan);
            return hero;
        }

        // The main party donates ten tier-1 prisoners to the town as labourers: labour power 10.
        private static void DonateTenPrisoners(ModuleLauncher launcher)
        {
            // A flattened roster lists one entry per man, so the loop adds ten separate entries of
            // the same troop.
            var prisoners = new FlattenedTroopRoster();
            // All ten share tier 1, so with the tests' 10% tier efficiency the donation comes to
            // the labour power of 10 quoted in the expected values.
            var troop = new CharacterObject("looter") { Tier = 1 };
            for (int i = 0; i < 10; i++)
            {
                prisoners.Add(troop);
            }
            // Goes through the campaign event dispatcher so that the mod's listeners record the
            // donation as they would in play. The labour-based models then read what those
            // listeners stored.
            CampaignEventDispatcher.Instance.OnPrisonerDonatedToSettlement(MobileParty.MainParty, prisoners, launcher.Town.Settlement);
        }

        // ---- SubModule.AddModel ----

        [Fact]
        public void AddModel_EachSlotAnswersWithTheModsModelWrappingTheHostDefault()
        {
            // The launcher returned by Start is not needed here, because the test only inspects
            // model slots.
            Start();
            Assert.IsType<BloodlustDevelopmentModel>(Models.CharacterDevelopmentModel);
            Assert.IsType<BloodlustPartySizeLimitModel>(Models.PartySizeLimitModel);
            Assert.IsType<BloodlustCharacterStatsModel>(Models.CharacterStatsModel);
            Assert.IsType<BloodlustClanTierModel>(Models.ClanTierModel);
            Assert.IsType<BloodlustInventoryCapacityModel>(Models.InventoryCapacityModel);
            Assert.IsType<BloodlustPrisonerRecruitmentCalculationModel>(Models.PrisonerRecruitmentCalculationModel);
            Assert.IsType<BloodlustMapVisibilityModel>(Models.MapVisibilityModel);
            Assert.IsType<BloodlustSiegeEventModel>(Models.SiegeEventModel);
            Assert.IsType<BloodlustPartyMoraleModel>(Models.PartyMoraleModel);
            Assert.IsType<BloodlustPartySpeedCalculatingModel>(Models.PartySpeedCalculatingModel);
            Assert.IsType<BloodlustPartyHealingModel>(Models.PartyHealingModel);
            Assert.IsType<BloodlustWorkShopModel>(Models.WorkshopModel);
            Assert.IsType<BloodlustBuildingConstructionModel>(Models.BuildingConstructionModel);
            Assert.IsType<BloodlustSettlementTaxModel>(Models.SettlementTaxModel);
            Assert.IsType<BloodlustSettlementSecurityModel>(Models.SettlementSecurityModel);
            Assert.IsType<BloodlustSettlementProsperityModel>(Models.SettlementProsperityModel);
            Assert.IsType<BloodlustSettlementFoodModel>(Models.SettlementFoodModel);
            Assert.IsType<BloodlustSettlementGarrisonModel>(Models.SettlementGarrisonModel);
            Assert.IsType<BloodlustSettlementLoyaltyModel>(Models.SettlementLoyaltyModel);
            Assert.IsType<BloodlustSettlementMilitiaModel>(Models.SettlementMilitiaModel);
            // Mission-side models live in MissionGameModels.Current, not in
            // Campaign.Current.Models, so they are checked there.
            Assert.IsType<BloodlustAgentStatCalculateModel>(MissionGameModels.Current.AgentStatCalculateModel);
            Assert.IsType<BloodlustAgentApplyDamageModel>(MissionGameModels.Current.AgentApplyDamageModel);
            Assert.IsType<BloodlustStrikeMagnitudeModel>(MissionGameModels.Current.StrikeMagnitudeCalculationModel);
            Assert.IsType<BloodlustBattleMoraleModel>(MissionGameModels.Current.BattleMoraleModel);

            // Changed member: default 20 + 15 per clan tier (1), plus 160 kills / 80 = 2.
            S.EnableTroop = true;
            // 160 kills / 80 = 2 extra members on a default of 20 + 15 * 1 = 35, which gives the
            // 37 checked below.
            S.TroopNumberIncreaseNeedKill = 80;
            SetKills(Hero.MainHero, 160);
            Assert.Equal(37, PartyBase.MainParty.PartySizeLimit);
            // Unchanged members answer as the default: 15 per clan tier; 3 * 4 villagers.
            Assert.Equal(15, Models.PartySizeLimitModel.GetClanTierPartySizeEffectForHero(Hero.MainHero));
            Assert.Equal(12, Models.PartySizeLimitModel.GetIdealVillagerPartySize(null));
        }

        // ---- Development ----

        [Theory]
        [InlineData(10, 311)]  // steps 100, 210: 1 + 100 + 210
        [InlineData(0, 401)]   // divisor 0 counts as 1: steps 100, 300
        public void Development_LevelXpCurve(int divisor, int level3)
        {
            Start();
            // With LevelLimit 61, level 62 is the first level past the limit, and it answers
            // int.MaxValue so no amount of XP reaches it.
            S.LevelLimit = 61;
            S.LevelXpCurveBase = 100;
            S.LevelXpCurveDivisor = divisor;
            var model = Models.CharacterDevelopmentModel;

            // Level 2 is 1 + 100 for both divisors, so the divisor only shows from level 3 on: 311
            // with divisor 10, 401 with divisor 0.
            Assert.Equal(101, model.SkillsRequiredForLevel(2));
            Assert.Equal(level3, model.SkillsRequiredForLevel(3));
            Assert.Equal(int.MaxValue, model.SkillsRequiredForLevel(62));
            // SetInitialLevel(3) must give the same total XP the model reports for level 3, which
            // shows that the hero developer reads this curve.
            Hero.MainHero.HeroDeveloper.SetInitialLevel(3);
            Assert.Equal(level3, Hero.MainHero.HeroDeveloper.TotalXp);
        }

        [Fact]
        public void Development_SkillXpTable_RunsToSkillLimit()
        {
            Start();
            var model = Models.CharacterDevelopmentModel;
            // 30, then +41, +53: 30, 71, 124; capped at the table's top (SkillLimit 1024 at start).
            Assert.Equal(0, model.GetXpRequiredForSkillLevel(0));
            Assert.Equal(30, model.GetXpRequiredForSkillLevel(1));
            Assert.Equal(124, model.GetXpRequiredForSkillLevel(3));
            // Any level above the table's top, such as 5000, answers the same as level 1024.
            Assert.Equal(model.GetXpRequiredForSkillLevel(1024), model.GetXpRequiredForSkillLevel(5000));
            // The last step still rises, so the equality above comes from capping at the top and
            // not from a flat tail.
            Assert.NotEqual(model.GetXpRequiredForSkillLevel(1023), model.GetXpRequiredForSkillLevel(1024));

            // 71 XP reaches level 2 (71) but not 3 (124).
            Hero.MainHero.HeroDeveloper.AddSkillXp(DefaultSkills.Bow, 71f, isAffectedByFocusFactor: false);
            Assert.Equal(2, Hero.MainHero.GetSkillValue(DefaultSkills.Bow));

            // Fast mode scales the table when it is built: 71 * 0.3 = 21.3 -> 21.
            Campaign.Current.Options.AccelerationMode = GameAccelerationMode.Fast;
            // Wraps a new default model, just as the registered slot wraps the host default.
            var fast = new BloodlustDevelopmentModel(new DefaultCharacterDevelopmentModel());
            Assert.Equal(21, fast.GetXpRequiredForSkillLevel(2));
        }

        [Fact]
        public void Development_FocusAndAttributeCapsAndStartPoints()
        {
            Start();
            S.FocusLimit = 7;
            S.AttributeLimit = 12;
            S.AttributePointsAtStart = 20;
            S.FocusPointsAtStart = 6;
            S.LevelsPerAttributePoint = 3;
            S.FocusPointsPerLevel = 2;
            var model = Models.CharacterDevelopmentModel;

            // Each setting is read back through the matching model property in a single tuple
            // comparison.
            Assert.Equal((12, 20, 6, 3, 2), (model.MaxAttribute, model.AttributePointsAtStart, model.FocusPointsAtStart, model.LevelsPerAttributePoint, model.FocusPointsPerLevel));
            var developer = Hero.MainHero.HeroDeveloper;
            // Skipping the unspent-points check means only the FocusLimit cap decides; 6 focus is
            // below the cap of 7, so more can still be added.
            developer.AddFocus(DefaultSkills.Bow, 6, checkUnspentFocusPoints: false);
            Assert.True(developer.CanAddFocusToSkill(DefaultSkills.Bow));
            // The seventh point reaches the cap of 7, so after it no further focus is accepted.
            developer.AddFocus(DefaultSkills.Bow, 1, checkUnspentFocusPoints: false);
            Assert.False(developer.CanAddFocusToSkill(DefaultSkills.Bow));
        }

        [Theory]
        [InlineData(5, 3, 2, 90)]  // average 4: (4 - 1) * 10 + 2 * 30
        [InlineData(0, 1, 1, 30)]  // average 0.5 adds nothing: 1 * 30
        public void Development_LearningLimit(int vigor, int control, int focus, float expected)
        {
            Start();
            // The skill's limit uses the average of its two attributes. With Vigor 5 and Control 3
            // that average is 4, giving (4 - 1) * 10 = 30 plus 2 focus * 30 = 60, so 90.
            var skill = new SkillObject("two_attribute_skill") { Attributes = new[] { DefaultCharacterAttributes.Vigor, DefaultCharacterAttributes.Control } };
            Hero.MainHero.SetAttributeValue(DefaultCharacterAttributes.Vigor, vigor);
            Hero.MainHero.SetAttributeValue(DefaultCharacterAttributes.Control, control);

            Assert.Equal(expected, Models.CharacterDevelopmentModel.CalculateLearningLimit(Hero.MainHero.CharacterAttributes, focus, skill).ResultNumber);
        }

        [Theory]
        [InlineData(50, 50, 0f)]  // at the cap
        [InlineData(50, 49, 4f)]  // default: 1 + 5 * 0.4 + 1 focus (49 is under the limit 5 * 10 + 30)
        [InlineData(0, 50, 4f)]   // SkillLimit 0 falls back to the start-time 1024
        public void Development_LearningRate_ZeroAtSkillCap(int skillLimit, int skillValue, float expected)
        {
            Start();
            // Setting SkillLimit to 0 falls back to the 1024 captured at start, so a skill value
            // of 50 is far below the cap and keeps the default rate.
            S.SkillLimit = skillLimit;
            Hero.MainHero.SetAttributeValue(DefaultCharacterAttributes.Vigor, 5);

            // One focus point and Vigor 5 feed the default rate of 1 + 5 * 0.4 + 1 = 4. The skill
            // value only matters when it reaches the cap.
            var rate = Models.CharacterDevelopmentModel.CalculateLearningRate(Hero.MainHero.CharacterAttributes, 1, skillValue, DefaultSkills.OneHanded);

            // The comparison is rounded to three decimals because the rate is a float sum.
            Assert.Equal(expected, rate.ResultNumber, 3);
        }

        [Fact]
        public void Development_AutoAllocation_PicksSkillAndAttributeForOtherHeroes()
        {
            Start();
            // An enemy hero is outside the player clan, so auto-allocation applies without the
            // player gates tested below.
            var hero = EnemyHero();
            foreach (var attribute in TaleWorlds.CampaignSystem.Extensions.Attributes.All)
            {
                // All attributes start level at 4, so only the Social attribute set below differs
                // in score.
                hero.SetAttributeValue(attribute, 4);
            }
            hero.SetAttributeValue(DefaultCharacterAttributes.Social, 1);
            hero.SetSkillValue(DefaultSkills.Bow, 40);

            // Bow is furthest above its learning limit (40 - 30; the others 0 - 30 or 0 - 0).
            Assert.Same(DefaultSkills.Bow, Models.CharacterDevelopmentModel.GetNextSkillToAddFocus(hero));
            // Attributes at 4 score 75 - 30 = 45; Social at 1 scores 75 * sqrt(4 / 1) = 150.
            Assert.Same(DefaultCharacterAttributes.Social, Models.CharacterDevelopmentModel.GetNextAttributeToUpgrade(hero));
        }

        [Theory]
        [InlineData(false, false, true, false)]  // a companion, auto-allocation off
        [InlineData(true, true, false, false)]   // the main hero without AutoAllocatePlayer
        [InlineData(true, true, true, true)]     // the main hero with AutoAllocatePlayer
        public void Development_AutoAllocation_PlayerClanGates(bool mainHero, bool enable, bool player, bool allocates)
        {
            Start();
            S.EnableAutoAllocate = enable;
            S.AutoAllocatePlayer = player;
            S.AutoAllocateFocus = true;
            S.AutoAllocateAttribute = true;
            // The companion joins the player clan through CompanionOf, so it is gated by
            // EnableAutoAllocate. The main hero is also gated by AutoAllocatePlayer.
            var hero = mainHero ? Hero.MainHero : new Hero("companion") { CompanionOf = Clan.PlayerClan };

            // A null answer means nothing is allocated, so both questions must agree with the
            // expected flag.
            Assert.Equal(allocates, Models.CharacterDevelopmentModel.GetNextSkillToAddFocus(hero) != null);
            Assert.Equal(allocates, Models.CharacterDevelopmentModel.GetNextAttributeToUpgrade(hero) != null);
        }

        [Theory]
        [InlineData(-2, 2, -7000, -2, -6000, -4000)]
        [InlineData(-1, 1, -1500, -1, -1500, -1000)]
        [InlineData(0, 1, -500, 0, 0, 0)]
        [InlineData(-1, 1, 3000, 1, 2500, 1000)]
        [InlineData(0, 2, 4500, 2, 4500, 4000)]
        public void Development_TraitXpBands(int min, int max, int xp, int level, int clampedXp, int levelXp)
        {
            Start();
            // The trait's own minimum and maximum bound both the level and the XP. XP past an end
            // level is clamped to a fixed figure beyond that level's threshold.
            var trait = new TraitObject("test_trait", null, min, max);

            // In the rows, -7000 XP at minimum -2 gives level -2 and clamps to -6000, while level
            // -2's threshold is -4000. For a range of 0 to 1, -500 gives level 0 and clamps to 0.
            // 4500 XP at maximum 2 gives level 2, stays at 4500, and level 2's threshold is 4000.
            Models.CharacterDevelopmentModel.GetTraitLevelForTraitXp(Hero.MainHero, trait, xp, out int traitLevel, out int clamped);

            Assert.Equal((level, clampedXp), (traitLevel, clamped));
            Assert.Equal(levelXp, Models.CharacterDevelopmentModel.GetTraitXpRequiredForTraitLevel(trait, level));
        }

        [Theory]
        [InlineData(0.3, true)]
        [InlineData(0.7, false)]
        public void Development_PerkChoice_AlternativeHalfTheTime(double roll, bool takesAlternative)
        {
            Start();
            // The two perks are paired as alternatives, so the model has a choice for this perk.
            // The single_perk created below has no pair.
            var perk = new PerkObject("test_perk");
            var alternative = new PerkObject("test_perk_alt");
            PerkObject.SetAlternatives(perk, alternative);
            // MBRandom.Random is shared state, so it is saved and put back in finally even if an
            // assertion throws. Later tests then draw from the real generator.
            var saved = MBRandom.Random;
            // The two rows sit on either side of one half: a roll of 0.3 takes the alternative and
            // a roll of 0.7 keeps the given perk.
            MBRandom.Random = new FixedRandom(roll);
            try
            {
                Assert.Same(takesAlternative ? alternative : perk, Models.CharacterDevelopmentModel.GetNextPerkToChoose(Hero.MainHero, perk));
                var single = new PerkObject("single_perk");
                // A perk with no alternative comes back as itself whatever the roll.
                Assert.Same(single, Models.CharacterDevelopmentModel.GetNextPerkToChoose(Hero.MainHero, single));
            }
            finally
            {
                MBRandom.Random = saved;
            }
        }

        // ---- PartySizeLimit ----

        [Theory]
        [InlineData(true, 37, 17, 202)]   // 160 kills / 80 = +2 on 20 + 15, 10 + 5, 200
        [InlineData(false, 35, 15, 200)]
        public void PartySizeLimit_MemberPrisonerGarrison_RaisedByOwnerKills(bool enable, int members, int prisoners, int garrison)
        {
            var launcher = Start();
            S.EnableTroop = enable;
            S.TroopNumberIncreaseNeedKill = 80;
            S.PartyPrisonerLimitNeedKill = 80;
            S.GarrisonSizeLimitIncreaseNeedKill = 80;
            SetKills(Hero.MainHero, 160);

            // The defaults are 20 + 15 members and 10 + 5 prisoners. Each limit gains 160 / 80 = 2
            // only when EnableTroop is on.
            Assert.Equal(members, PartyBase.MainParty.PartySizeLimit);
            Assert.Equal(prisoners, PartyBase.MainParty.PrisonerSizeLimit);
            // Garrison size has its own kill requirement; with 80 it adds the same 2 to the town's
            // 200.
            Assert.Equal(garrison, Models.PartySizeLimitModel.CalculateGarrisonPartySizeLimit(launcher.Town.Settlement).ResultNumber);
        }

        [Theory]
        [InlineData("bandit_without_owner", 35)]  // led by the main hero (tier 1) but skipped
        [InlineData("bandit_owned", 37)]
        [InlineData("other_clan", 20)]            // tier-0 leader outside the player clan
        public void PartySizeLimit_OnlyApplicableOwnersGetTheBonus(string kind, int expected)
        {
            Start();
            S.EnableTroop = true;
            S.TroopNumberIncreaseNeedKill = 80;
            SetKills(Hero.MainHero, 160);
            // The first two kinds are led by the main hero, so they differ only in the bandit
            // component's owner.
            var party = new MobileParty("test_party") { LeaderHero = kind == "other_clan" ? EnemyHero() : Hero.MainHero };
            if (kind != "other_clan")
            {
                // The component is created and not stored; the test then reads the party's size
                // limit.
                new BanditPartyComponent(party, kind == "bandit_owned" ? Hero.MainHero : null);
            }

            // An ownerless bandit party gets no bonus even with the main hero as leader, giving 35
            // and not 37.
            Assert.Equal(expected, party.Party.PartySizeLimit);
        }

        [Fact]
        public void PartySizeLimit_ZeroKillSetting_GarrisonBonusOffMemberBonusPerKill()
        {
            var launcher = Start();
            S.EnableTroop = true;
            S.TroopNumberIncreaseNeedKill = 0;
            S.GarrisonSizeLimitIncreaseNeedKill = 0;
            SetKills(Hero.MainHero, 160);

            // A kill requirement of 0 on members adds one member per kill, so 160 kills raise 35
            // to 195.
            Assert.Equal(35 + 160, PartyBase.MainParty.PartySizeLimit);
            // A requirement of 0 on the garrison turns its bonus off instead, leaving the default
            // 200.
            Assert.Equal(200, Models.PartySizeLimitModel.CalculateGarrisonPartySizeLimit(launcher.Town.Settlement).ResultNumber);
        }

        [Fact]
        public void PartySizeLimit_InitialRosterFromPartyTemplate()
        {
            var launcher = Start();
            var troop = new CharacterObject("recruit");
            var template = new PartyTemplateObject("test_template");
            // This stack allows 2 to 6 of the troop.
            template.Stacks.Add(new PartyTemplateStack(troop, 2, 6));
            // This stack allows 0 to 0, so it adds no roster entry and the roster count stays at
            // 1.
            template.Stacks.Add(new PartyTemplateStack(new CharacterObject("empty_stack"), 0, 0));

            // Patrol parties start at each stack's maximum; empty stacks add nothing.
            var patrol = new MobileParty("patrol") { IsPatrolParty = true };
            // A patrol party takes each stack's maximum, so it gets 6 recruits and not a value
            // between 2 and 6.
            var roster = Models.PartySizeLimitModel.FindAppropriateInitialRosterForMobileParty(patrol, template);
            Assert.Equal((1, 6), (roster.Count, roster.GetTroopCount(troop)));

            // Villagers whose town's governor has Village Network get 5 * 1.25 = 6.25 -> 6.
            var fixedTemplate = new PartyTemplateObject("villagers");
            fixedTemplate.Stacks.Add(new PartyTemplateStack(troop, 5, 5));
            var governor = new Hero("governor");
            governor.SetPerkValue(DefaultPerks.Scouting.VillageNetwork, true);
            launcher.Town.Governor = governor;
            var villagers = new MobileParty("villagers");
            // The village is bound to the launcher's town, so the governor set above is the one
            // whose perk scales the villager roster.
            new VillagerPartyComponent(villagers, new Village(new Settlement("village_1"), launcher.Town.Settlement));
            Assert.Equal(6, Models.PartySizeLimitModel.FindAppropriateInitialRosterForMobileParty(villagers, fixedTemplate).GetTroopCount(troop));
        }

        // ---- CharacterStats ----

        [Theory]
        [InlineData(true, 10, 111)]   // 100 + level 1, plus 25 / 10 * 5
        [InlineData(false, 10, 101)]
        [InlineData(true, 0, 101)]    // a zero requirement turns the bonus off
        public void CharacterStats_MaxHitPointsRaisedByKills(bool enable, int needKill, int expected)
        {
            Start();
            S.EnableHealthIncrease = enable;
            S.IncreaseHealthLimitNeedKill = needKill;
            S.IncreaseHealthLimitAmount = 5;
            // 25 kills / 10 counts whole steps only: 2 steps * 5 = 10 extra hit points, not 12.5,
            // on top of 100 plus level 1.
            SetKills(Hero.MainHero, 25);

            Assert.Equal(expected, Hero.MainHero.MaxHitPoints);
        }

        // ---- ClanTier ----

        [Theory]
        [InlineData(true, 30, 45, 5, 6)]   // 2 + 90 / 30; 4 + 90 / 45
        [InlineData(false, 30, 45, 2, 4)]
        [InlineData(true, 0, 0, 2, 4)]     // a zero requirement adds nothing
        public void ClanTier_PartyAndCompanionLimitsRaisedByLeaderKills(bool enable, int partyNeed, int companionNeed, int parties, int companions)
        {
            Start();
            S.EnableTroop = enable;
            S.PartyLimitForTierNeedKill = partyNeed;
            S.CompanionLimitIncreaseNeedKill = companionNeed;
            // 90 kills give 90 / 30 = 3 more parties and 90 / 45 = 2 more companions. A
            // requirement of 0 adds nothing to either.
            SetKills(Hero.MainHero, 90);

            // Default: 1 + tier / 2 parties (tier 2); 3 + clan tier (1) companions.
            Assert.Equal(parties, Models.ClanTierModel.GetPartyLimitForTier(Clan.PlayerClan, 2));
            Assert.Equal(companions, Models.ClanTierModel.GetCompanionLimit(Clan.PlayerClan));
        }

        // ---- InventoryCapacity ----

        [Theory]
        [InlineData(true, true, 216)]    // 100 + 11 men * 10, plus 25 / 10 * 3
        [InlineData(false, true, 210)]
        [InlineData(true, false, 100)]   // another hero's party, no men
        public void InventoryCapacity_MainHerosPartiesCarryMoreByKills(bool enable, bool mainHerosParty, float expected)
        {
            Start();
            S.EnableInventoryIncrease = enable;
            S.InventoryCapacityNeedKill = 10;
            S.InventoryCapacityIncrease = 3;
            SetKills(Hero.MainHero, 25);
            // The other party is led by an enemy hero and has no men, so it shows only the 100
            // base and no kill bonus, even with the feature on.
            var party = mainHerosParty ? MobileParty.MainParty : new MobileParty("other") { LeaderHero = EnemyHero() };

            // The main party has 11 men, giving 100 + 110. The kill bonus is 25 / 10 = 2 whole
            // steps * 3 = 6, for 216.
            Assert.Equal(expected, Models.InventoryCapacityModel.CalculateInventoryCapacity(party, false).ResultNumber);
        }

        // ---- PrisonerRecruitmentCalculation ----

        [Theory]
        [InlineData(true, 12)]   // 10 + 250 / 100
        [InlineData(false, 10)]
        public void PrisonerRecruitment_ConformityRaisedByMainHeroKills(bool mainParty, float expected)
        {
            Start();
            S.PrisonerJoinRate = 100;
            SetKills(Hero.MainHero, 250);
            // The second party is led by the main hero but is not the main party, and it gets no
            // bonus; the bonus follows the main party, not its leader.
            var party = mainParty ? PartyBase.MainParty : new MobileParty("other") { LeaderHero = Hero.MainHero }.Party;

            // 250 kills / PrisonerJoinRate 100 = 2 whole steps added to the base conformity of 10.
            Assert.Equal(expected, Models.PrisonerRecruitmentCalculationModel.GetConformityChangePerHour(party, new CharacterObject("prisoner")).ResultNumber);
        }

        // ---- MapVisibility ----

        [Theory]
        [InlineData(true, 100, 14)]   // 12 + 100 / 50
        [InlineData(true, 13, 13)]    // capped
        [InlineData(false, 13, 12)]
        public void MapVisibility_SpottingRangeRaisedByKillsAndCapped(bool enable, int limit, float expected)
        {
            Start();
            S.EnablePartyStatus = enable;
            S.PartyViewDistanceNeedKill = 50;
            S.PartyViewDistanceDetailLimit = limit;
            SetKills(Hero.MainHero, 100);

            // 100 / 50 = 2 lifts the range 12 to 14. A limit of 13 clips that to 13. With the
            // feature off the default 12 stays, whatever the limit.
            Assert.Equal(expected, Models.MapVisibilityModel.GetPartySpottingRange(MobileParty.MainParty).ResultNumber);
        }

        // ---- PartyMorale ----

        [Theory]
        [InlineData(true, 300, 52)]    // 50 + 650 / 300
        [InlineData(false, 300, 50)]   // a leader outside the player clan
        [InlineData(true, 0, 52)]      // zero becomes 300
        public void PartyMorale_RaisedByLeaderKills(bool mainLeader, int needKill, float expected)
        {
            Start();
            S.MoraleIncreaseNeedKill = needKill;
            var party = mainLeader ? MobileParty.MainParty : new MobileParty("other") { LeaderHero = EnemyHero() };
            // Kills are seeded on whichever hero leads the party, so the outside leader also has
            // 650 kills and is refused only because it is outside the player clan.
            SetKills(party.LeaderHero, 650);

            // 650 / 300 = 2 whole steps, so 50 becomes 52 both when the requirement is 300 and
            // when it is 0.
            Assert.Equal(expected, Models.PartyMoraleModel.GetEffectivePartyMorale(party).ResultNumber);
            // The setting reads 300 after the query in every row, so a requirement of 0 has been
            // stored back as 300 by the time of the check.
            Assert.Equal(300, S.MoraleIncreaseNeedKill);
        }

        // ---- PartySpeedCalculating ----

        [Theory]
        [InlineData(true, 100, 10, 5.04f)]   // 5 - 11 men * 0.01, plus 150 / 100 * 0.1
        [InlineData(true, 100, 5, 5f)]       // capped
        [InlineData(false, 100, 5, 4.89f)]
        [InlineData(true, 0, 1, 4.89f)]      // zero: no bonus and no cap
        public void PartySpeed_RaisedByKillsAndCapped(bool enable, int needKill, int max, float expected)
        {
            Start();
            S.EnablePartyStatus = enable;
            S.PartySpeedIncreaseNeedKill = needKill;
            S.PartySpeedLimitMax = max;
            SetKills(Hero.MainHero, 150);
            var model = Models.PartySpeedCalculatingModel;

            // The final speed is computed from the base speed, as the host does. The base speed
            // reflects the 11 men in the main party: 5 - 0.11 = 4.89.
            var speed = model.CalculateFinalSpeed(MobileParty.MainParty, model.CalculateBaseSpeed(MobileParty.MainParty));

            // Speed uses the fractional ratio 150 / 100 = 1.5, so the bonus is 0.15 and the speed
            // 5.04. A maximum of 5 caps that to 5, while a requirement of 0 also ignores the
            // maximum of 1.
            Assert.Equal(expected, speed.ResultNumber, 3);
        }

        // ---- PartyHealing ----

        [Theory]
        [InlineData(true, 100, 20f, false, 0.882f)]  // 0.9 * (1 - 250 / 100 * 0.01)
        [InlineData(true, 100, 1f, false, 0.891f)]   // reduction capped at 1%
        [InlineData(false, 100, 20f, false, 0.9f)]
        [InlineData(true, 0, 20f, false, 0.9f)]      // zero requirement: unchanged
        [InlineData(true, 100, 20f, true, 0.9f)]     // female hero with only ApplyMale on
        public void PartyHealing_EnemyHeroSurvivalLoweredByMainHeroKills(bool enable, int needKill, float limit, bool female, float expected)
        {
            Start();
            S.EnableEnemyHeroDead = enable;
            S.EnemyHeroDeadNeedKill = needKill;
            S.HeroDeadRateLimit = limit;
            S.EnemyHeroDeadApplyMale = true;
            S.EnemyHeroDeadApplyFemale = false;
            SetKills(Hero.MainHero, 250);
            // Female rows build a female enemy, which the settings above exclude because only
            // ApplyMale is on.
            var enemy = EnemyHero(female);

            // The enemy hero leads the injured party and the main party is passed as the last
            // argument. The main hero's 250 kills give 2 whole steps * 1% = a 2% cut, so 0.9 *
            // 0.98 = 0.882.
            float chance = Models.PartyHealingModel.GetSurvivalChance(new MobileParty("enemy_party") { LeaderHero = enemy }.Party,
                enemy.CharacterObject, DamageTypes.Cut, false, PartyBase.MainParty);

            // With HeroDeadRateLimit 1 the cut stops at 1%, giving 0.9 * 0.99 = 0.891. The
            // four-decimal precision separates that from 0.882.
            Assert.Equal(expected, chance, 4);
        }

        [Theory]
        [InlineData(true, 12)]   // 10 + 100 / 50
        [InlineData(false, 10)]
        public void PartyHealing_HeroHealingRaisedByLeaderKills(bool enable, float expected)
        {
            Start();
            S.EnablePartyStatus = enable;
            S.PartyHealingIncreaseNeedKill = 50;
            SetKills(Hero.MainHero, 100);

            // 100 kills / 50 = 2 more hit points a day on the hero default of 10.
            Assert.Equal(expected, Models.PartyHealingModel.GetDailyHealingHpForHeroes(PartyBase.MainParty, false).ResultNumber);
        }

        // ---- WorkShop ----

        [Theory]
        [InlineData(true, 100, 5)]    // tier 2: 3, plus 250 / 100
        [InlineData(false, 100, 3)]
        [InlineData(true, 0, 3)]      // zero or below: unchanged
        public void WorkShop_MoreWorkshopsPerTierByKills(bool enable, int needKill, int expected)
        {
            Start();
            S.EnableTroop = enable;
            S.WorkshopLimitNeedKill = needKill;
            SetKills(Hero.MainHero, 250);

            // The clan-tier argument is 2, but the bonus of 250 / 100 = 2 comes from the main
            // hero's kills.
            Assert.Equal(expected, Models.WorkshopModel.GetMaxWorkshopCountForClanTier(2));
        }

        // ---- BuildingConstruction and SettlementTax (prisoner labour power 10) ----

        [Theory]
        [InlineData(0.25f, 22.5f, 22)]   // 20 + 10 * 0.25; the integer form rounds 2.5 to even
        [InlineData(-1f, 20f, 20)]       // a negative rate counts as zero
        public void BuildingConstruction_RaisedByPrisonerLabour(float perPrisoner, float power, int powerWithoutBoost)
        {
            var launcher = Start();
            S.EnablePrisonerLabor = true;
            S.PrisonerLaborTierEfficiencyPercent = 10f;
            // The construction bonus is labour power times this rate: 10 * 0.25 = 2.5. A negative
            // rate is treated as zero.
            S.PrisonerLaborConstructionPerPrisoner = perPrisoner;
            DonateTenPrisoners(launcher);

            Assert.Equal(power, Models.BuildingConstructionModel.CalculateDailyConstructionPower(launcher.Town).ResultNumber);
            // The integer form rounds 22.5 to the even 22; a construction power of 20 stays 20.
            Assert.Equal(powerWithoutBoost, Models.BuildingConstructionModel.CalculateDailyConstructionPowerWithoutBoost(launcher.Town));
        }

        [Theory]
        [InlineData(2f, 120f)]   // 100 + 10 * 2
        [InlineData(-1f, 100f)]
        public void SettlementTax_TownTaxRaisedByPrisonerLabour(float perPrisoner, float expected)
        {
            var launcher = Start();
            S.EnablePrisonerLabor = true;
            S.PrisonerLaborTierEfficiencyPercent = 10f;
            // Each unit of labour power adds this much tax: 10 * 2 = 20 on a base of 100, with a
            // negative rate treated as zero.
            S.PrisonerLaborTaxPerPrisoner = perPrisoner;
            DonateTenPrisoners(launcher);

            Assert.Equal(expected, Models.SettlementTaxModel.CalculateTownTax(launcher.Town).ResultNumber);
        }

        // ---- Settlement Security, Prosperity, Food, Garrison, Loyalty, Militia ----

        [Theory]
        [InlineData("security", true, true, 5.9f)]      // 1 + 5 - 10 / 100 * 1
        [InlineData("security", false, true, 0.9f)]     // the labour penalty stays
        [InlineData("prosperity", true, true, 6.5f)]    // 1 + 5 + 10 * 0.05
        [InlineData("prosperity", false, true, 1.5f)]
        [InlineData("food", true, true, 8f)]            // 2 + 1 market + 5
        [InlineData("food", false, true, 3f)]
        [InlineData("garrison", true, true, 6f)]        // 1 recruit + 5
        [InlineData("garrison", false, true, 1f)]
        [InlineData("loyalty", true, true, 5.95f)]      // 1 + 5 - 10 / 100 * 0.5
        [InlineData("loyalty", false, true, 0.95f)]
        [InlineData("militia", true, true, 6f)]         // 1 + 5
        [InlineData("militia", false, true, 1f)]
        [InlineData("militia", true, false, 1f)]        // a town outside the player clan
        public void SettlementModels_BonusesOnApplicableTownsAndLabourEffects(string kind, bool enable, bool playerTown, float expected)
        {
            var launcher = Start();
            S.EnableSettlement = enable;
            // Chained assignments set all six settlement bonuses to 5 in two statements.
            S.SettlementSecurity = S.SettlementProsperity = S.SettlementFood = 5;
            S.SettlementGarrison = S.SettlementLoyalty = S.SettlementMilitia = 5;
            // Prisoner labour stays on in every row, so its penalties and prosperity bonus apply
            // even when EnableSettlement is off. Only the flat 5 comes and goes.
            S.EnablePrisonerLabor = true;
            S.PrisonerLaborTierEfficiencyPercent = 10f;
            S.PrisonerLaborProsperityPerPrisoner = 0.05f;
            S.PrisonerLaborSecurityPenaltyPerHundred = 1f;
            S.PrisonerLaborLoyaltyPenaltyPerHundred = 0.5f;
            DonateTenPrisoners(launcher);
            var town = launcher.Town;
            if (!playerTown)
            {
                // Ownership changes after the donation, so the outside town still holds the
                // labourers but loses the flat bonus; its militia falls back to 1.
                town.Settlement.OwnerClan = EnemyHero().Clan;
            }

            // Every kind answers with an ExplainedNumber, so one assertion covers all six
            // settlement models.
            ExplainedNumber result = kind switch
            {
                "security" => Models.SettlementSecurityModel.CalculateSecurityChange(town),
                "prosperity" => Models.SettlementProsperityModel.CalculateProsperityChange(town),
                "food" => Models.SettlementFoodModel.CalculateTownFoodStocksChange(town),
                "garrison" => Models.SettlementGarrisonModel.CalculateBaseGarrisonChange(town.Settlement),
                "loyalty" => Models.SettlementLoyaltyModel.CalculateLoyaltyChange(town),
                _ => Models.SettlementMilitiaModel.CalculateMilitiaChange(town.Settlement),
            };

            // Four decimals allow for the float products, such as 10 / 100 * 0.5 = 0.05 taken off
            // loyalty.
            Assert.Equal(expected, result.ResultNumber, 4);
        }

        // ---- SiegeEvent ----

        [Theory]
        [InlineData(BattleSideEnum.Attacker, true, 0.003f)]   // 24 men / 1000 / 24 hours * 3
        [InlineData(BattleSideEnum.Attacker, false, 0.001f)]
        [InlineData(BattleSideEnum.Defender, true, 0.002f)]   // the enemy town's 48 men, unscaled
        public void SiegeEvent_PlayerSideBuildsFaster(BattleSideEnum side, bool enable, float expected)
        {
            Start();
            S.EnableSettlement = enable;
            S.SiegeBuildingSpeedMultiplier = 3f;
            // The 13 soldiers join the main party's 11 men for 24, which sets the attacker's rate:
            // 24 / 1000 / 24 hours = 0.001, times 3 = 0.003.
            MobileParty.MainParty.MemberRoster.AddToCounts(new CharacterObject("soldier"), 13);
            var enemyTown = new Settlement("enemy_town") { OwnerClan = EnemyHero().Clan };
            // The Town is created and not stored; it gives the enemy settlement a town so it can
            // be besieged.
            new Town(enemyTown);
            // The defending side's 48 guards give 48 / 1000 / 24 = 0.002. The multiplier is not
            // applied there because the town belongs to the enemy clan.
            enemyTown.Party.MemberRoster.AddToCounts(new CharacterObject("guard"), 48);
            var siege = new SiegeEvent(enemyTown, MobileParty.MainParty);

            // The same model call serves both sides, and the side argument picks whose manpower
            // and ownership count.
            float progress = Models.SiegeEventModel.GetConstructionProgressPerHour(new SiegeEngineType("ram"), siege, siege.GetSiegeEventSide(side));

            Assert.Equal(expected, progress, 5);
        }

        /// <summary>
        /// A Random whose draws always return one given value, so a test can pin a roll on either
        /// side of a threshold.
        /// </summary>
        private sealed class FixedRandom : Random
        {
            private readonly double _value;

            public FixedRandom(double value) => _value = value;

            /// <summary>
            /// Both Sample and NextDouble are overridden, so the fixed value comes back whichever
            /// of the two draw paths the code uses.
            /// </summary>
            protected override double Sample() => _value;

            public override double NextDouble() => _value;
        }
    }
}
