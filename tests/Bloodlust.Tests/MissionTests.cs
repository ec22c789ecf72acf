/*
 * Exercises the mod's mission behaviours end to end through a launched campaign and the Battle
 * helper: which behaviours a mission receives, timed healing, extra missiles on shooting, pattern
 * and clone hotkeys, switching which agent the player controls, and enemy promotion after a
 * defeat. Each test starts a fresh Battle, writes the settings and static dropdown indices it
 * depends on, records kill counts in CommonBehavior's dictionaries, and then drives the mission by
 * ticking it, shooting, pressing Ctrl hotkeys or killing agents. Inquiries opened by hotkeys are
 * answered through MBInformationManager, and the test checks the result on the mission afterwards.
 */
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.MissionLogics;
using BloodLust.views;
using Bloodlust.Launcher;
using SandBox.Missions.MissionLogics.Towns;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    // The mission logics that SubModule adds to a mission, driven through the stand-in's mission.
    public class MissionTests
    {
        /// <summary>
        /// Points to one shared settings object, so values written by one test persist into later
        /// ones; each test therefore assigns every value it relies on before spawning agents or
        /// driving the mission.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        [Fact]
        public void MissionStart_ModBehavioursJoinBattlesButNotCivilianVisits()
        {
            ModuleLauncher launcher = ModuleLauncher.StartCampaign();

            // The default StartMission produces a combat mission, and only the behaviour types are
            // kept so the comparison below is by type.
            var battle = launcher.StartMission().MissionBehaviors.Select(b => b.GetType()).ToList();
            // A no-combat startup mission that already holds a town-center controller stands for a
            // civilian visit.
            var visit = launcher.StartMission(MissionMode.StartUp, Mission.MissionCombatType.NoCombat, new TownCenterMissionController());

            // Assert.Equal compares the sequences element by element, so both the set of seven
            // behaviours and their order are checked.
            Assert.Equal(new[] { typeof(BloodlustMissionLogic), typeof(SwitchCharacterMissionLogic), typeof(CloneMissionLogic), typeof(BloodlustShootMissionLogic),
                typeof(PromotionMissionLogic), typeof(AutoHealMissionLogic), typeof(PromotionSelectionMissionView) }, battle);
            // The visit must end up with exactly the controller it was created with and no added
            // behaviours.
            Assert.IsType<TownCenterMissionController>(Assert.Single(visit.MissionBehaviors));
        }

        [Fact]
        public void AutoHeal_HealsHeroesAndRepairsShieldsOnceASecond()
        {
            var battle = Battle.Start();
            Settings.EnableHealthIncrease = true;
            Settings.AutoHealNeedKill = 5;
            Settings.AutoShieldRepair = 10;
            var agent = battle.SpawnMainHero(Battle.Gear(Battle.Item(WeaponClass.SmallShield, WeaponFlags.None, stack: 100)));
            agent.Health = 50;
            // Sets the shield in the first weapon slot to 60 hit points, so the repair can be seen
            // against a known starting value.
            agent.ChangeWeaponHitPoints(EquipmentIndex.WeaponItemBeginSlot, 60);
            battle.Mission.FinishDeployment();

            // Half a second has passed, which is under a full second, so health must still read
            // 50.
            battle.Mission.Tick(0.5f);
            Assert.Equal(50f, agent.Health);
            battle.Mission.Tick(0.6f);
            // Another 0.6 s brings the total to 1.1 s, past one second, so one round applies:
            // health goes from 50 to 55 and the shield from 60 to 60 + AutoShieldRepair 10 = 70.
            Assert.Equal((55f, 70), (agent.Health, (int)agent.Equipment[0].HitPoints));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        [InlineData(5)]
        public void Shoot_KillsAddExtraMissilesInEachPattern(int pattern)
        {
            var battle = Battle.Start();
            // 300 kills at 100 kills per extra missile (see Archer) gives three extra missiles.
            var archer = Archer(battle, kills: 300);
            Helper.ArrowPattern.SelectedIndex = pattern;

            // Aims along y at speed 80, the same speed as the bow and arrows, from the origin with
            // no rotation.
            battle.Mission.ShootMissile(archer, EquipmentIndex.WeaponItemBeginSlot, Vec3.Zero, new Vec3(0, 80), Mat3.Identity, true);

            // One normal missile plus the three extra ones, and the count is the same for every
            // one of the six pattern indices.
            Assert.Equal(4, battle.Mission.MissilesList.Count);
        }

        // The square's 16 shots fill its grid; the star goes once round, so its last shot does not
        // fly along the first one's path.
        [Theory]
        [InlineData(0, 1600, 16)]
        [InlineData(3, 300, 3)]
        public void Shoot_SquareAndStarPatternsFireEveryShotApartAlongTheAim(int pattern, int kills, int shots)
        {
            var battle = Battle.Start();
            // Pattern 0 with 1600 kills gives 16 extra shots; pattern 3 with 300 kills gives 3.
            var archer = Archer(battle, kills);
            Helper.ArrowPattern.SelectedIndex = pattern;

            battle.Mission.ShootMissile(archer, EquipmentIndex.WeaponItemBeginSlot, Vec3.Zero, new Vec3(0, 80), Mat3.Identity, true);

            // Skip(1) drops the player's own missile. Velocities are rounded to one decimal so
            // that floating-point noise cannot make two identical directions count as different.
            var extra = battle.Mission.MissilesList.Skip(1).Select(m => (System.Math.Round(m.Velocity.x, 1), System.Math.Round(m.Velocity.z, 1))).ToList();
            // A distinct count equal to the shot count means no two extra shots share the same x/z
            // direction.
            Assert.Equal((shots, shots), (extra.Count, extra.Distinct().Count()));
        }

        [Fact]
        public void Shoot_SoldiersGetExtraMissilesFromTheirTroopsDeaths()
        {
            var battle = Battle.Start();
            var s = BloodSoliderSettings.Instance;
            (s.EnableSoliderDead, s.ApplyFriendlySolider) = (true, true);
            (s.IncreaseRangeWeaponManyShootAmount, s.IncreaseRangeWeaponManyShootLimit, s.IncreaseRangeWeaponLimitAmount) = (3, 5, 100);
            // Selects the first soldier method, the one under which this troop's recorded deaths
            // are applied.
            Helper.ApplicableSoliderMethod.SelectedIndex = 0;
            var troop = Battle.Troop();
            // The troop's record is keyed by its StringId and holds seven killed soldiers.
            CommonBehavior.BloodLustMainHeroSolider[troop.StringId] = new BloodLustStruct(killedAmount: 7);
            var archer = battle.Spawn(troop, battle.Player, BowAndArrows());

            battle.Mission.ShootMissile(archer, EquipmentIndex.WeaponItemBeginSlot, Vec3.Zero, new Vec3(0, 80), Mat3.Identity, true);

            // Three missiles means the soldier's own shot plus two extra ones.
            Assert.Equal(3, battle.Mission.MissilesList.Count);
        }

        [Fact]
        public void Shoot_ExtraMissilesBurnAndStrikeWithBowAndArrowDamage()
        {
            var battle = Battle.Start();
            var archer = Archer(battle, kills: 100);
            // Index 1 selects the burning effect. Archer resets it to 0, so the value has to be
            // set after calling Archer.
            Helper.ArrowEffect.SelectedIndex = 1;

            battle.Mission.ShootMissile(archer, EquipmentIndex.WeaponItemBeginSlot, Vec3.Zero, new Vec3(0, 80), Mat3.Identity, true);
            var missiles = battle.Mission.MissilesList.ToList();

            // The burning particle system is on every missile, the player's own shot included.
            Assert.All(missiles, m => Assert.Contains("psys_game_burning_agent", m.Entity.ParticleSystems));
            // The first missile is the player's own shot and deals only the arrow's 10 damage.
            Assert.Equal(10, battle.Mission.MissileHit(missiles[0], battle.SpawnTroop(battle.Enemy), false, default).InflictedDamage);
            // An extra missile deals 50, which is the bow's 40 plus the arrow's 10 from
            // BowAndArrows.
            Assert.Equal(50, battle.Mission.MissileHit(missiles[1], battle.SpawnTroop(battle.Enemy), false, default).InflictedDamage);
        }

        [Fact]
        public void Shoot_HotkeyPicksThePatternInAnInquiry()
        {
            var battle = Battle.Start();
            Helper.ArrowPattern.SelectedIndex = 0;

            battle.PressCtrl(InputKey.F);

            // Six choices, matching the pattern indices 0 to 5 that the Theory above covers.
            Assert.Equal(6, MBInformationManager.MultiSelectionInquiries.Single().InquiryElements.Count);
            MBInformationManager.AnswerMultiSelectionInquiry(4);
            Assert.Equal(4, Helper.ArrowPattern.SelectedIndex);
        }

        [Fact]
        public void Clone_HotkeySpawnsThePlayersClonesUpToTheKillCount()
        {
            var battle = Battle.Start();
            // 600 kills at 300 per clone gives two clones.
            Cloning(method: 0, playerKills: 600);
            var player = battle.SpawnMainHero();

            battle.PressCtrl(InputKey.D);
            // The second press is there to show that the clone count stays capped at the
            // kill-based total of two.
            battle.PressCtrl(InputKey.D);

            var clones = battle.Player.ActiveAgents.Where(a => a != player).ToList();
            Assert.Equal(2, clones.Count);
            // Each clone uses the main hero's own character and starts at 30% of its health limit.
            Assert.All(clones, c => Assert.Equal((Hero.MainHero.CharacterObject, c.HealthLimit * 0.3f), ((CharacterObject)c.Character, c.Health)));
        }

        [Fact]
        public void Clone_RandomHeroMethodSummonsOtherLords()
        {
            var battle = Battle.Start();
            Cloning(method: 2, playerKills: 600);
            // Creates three lords of the player's culture to serve as the pool the random-hero
            // method draws from.
            var lords = new[] { "lord_a", "lord_b", "lord_c" }.Select(id => new Hero(id) { Occupation = Occupation.Lord, Culture = Clan.PlayerClan.Culture }.CharacterObject).ToList();
            var player = battle.SpawnMainHero();

            battle.PressCtrl(InputKey.D);

            var summoned = battle.Player.ActiveAgents.Where(a => a != player).Select(a => (CharacterObject)a.Character).ToList();
            // Two clones (600 kills) and both are different lords, so the method does not pick the
            // same lord twice.
            Assert.Equal(2, summoned.Distinct().Count());
            Assert.All(summoned, c => Assert.Contains(c, lords));
        }

        [Fact]
        public void Clone_OtherHeroesGetClonesThatFadeWithTheOriginal()
        {
            var battle = Battle.Start();
            Cloning(method: 0, playerKills: 0);
            var companion = battle.SpawnCompanion();
            // 200 kills at 100 per clone for a non-player hero gives two clones.
            CommonBehavior.BloodLustData[Helper.GetHero(companion).StringId] = new BloodLustStruct(killAmount: 200);

            // A single short tick is enough for the companion's clones to spawn, with no hotkey
            // pressed.
            battle.Mission.Tick(0.01f);
            var clones = battle.Player.ActiveAgents.Where(a => a != companion).ToList();
            battle.Mission.EndBattle();
            battle.Mission.Tick(1.5f);
            // After the battle ends and 1.5 s have passed, the same clones are still present and
            // no new ones have been added.
            Assert.Equal(clones, battle.Player.ActiveAgents.Where(a => a != companion));
            battle.Kill(companion, battle.SpawnTroop(battle.Enemy));

            Assert.Equal(2, clones.Count);
            // Killing the companion deactivates every one of its clones.
            Assert.All(clones, c => Assert.False(c.IsActive()));
        }

        [Fact]
        public void Clone_SoldierCloneKillsCountForTheOriginal()
        {
            var battle = Battle.Start();
            Cloning(method: 1, playerKills: 300);
            // Cloning resets this flag to false, so it has to be turned on after that call.
            Settings.CountCloneKillsAsHeroKills = true;
            var player = battle.SpawnMainHero();

            battle.PressCtrl(InputKey.D);
            var clone = battle.Player.ActiveAgents.Single(a => a != player);
            battle.Kill(battle.SpawnTroop(battle.Enemy), clone);

            Assert.False(clone.IsHero);
            // The clone is not a hero, yet its single kill raises the main hero's total from 300
            // to 301.
            Assert.Equal(301, Battle.KillsOf(Hero.MainHero).KillAmount);
        }

        [Fact]
        public void Switch_HeroKeyOffersOnlyLiveCompanionsAndHandsOverControl()
        {
            var battle = Battle.Start();
            Cloning(method: 0, playerKills: 300);
            Settings.EnableHeroChange = true;
            var player = battle.SpawnMainHero();
            var companion = battle.SpawnCompanion();
            // A companion killed before the hotkey is pressed must not be offered as a choice.
            battle.Kill(battle.SpawnCompanion(), battle.SpawnTroop(battle.Enemy));
            // 300 kills gives one clone, which must also be left out of the choices.
            battle.PressCtrl(InputKey.D);

            battle.PressCtrl(InputKey.S);

            Assert.Equal(new object[] { companion }, MBInformationManager.MultiSelectionInquiries.Single().InquiryElements.Select(e => e.Identifier));
            MBInformationManager.AnswerMultiSelectionInquiry(0);
            Assert.Same(companion, battle.Mission.MainAgent);
            // Control moves to the chosen companion, and the former player agent is handed to the
            // AI.
            Assert.Equal((AgentControllerType.Player, AgentControllerType.AI), (companion.Controller, player.Controller));
        }

        [Fact]
        public void Switch_SoldierKeyOffersEachTroopOnceByItsHealthiestSoldier()
        {
            var battle = Battle.Start();
            Settings.EnableHeroChange = true;
            Settings.EnableSwitchToSoldier = true;
            battle.SpawnMainHero();
            var troop = Battle.Troop();
            var soldiers = new[] { 40f, 90f }.Select(health =>
            {
                // A main-party origin marks both soldiers as the player's own troops.
                var soldier = battle.Spawn(troop, battle.Player, origin: new PartyAgentOrigin(PartyBase.MainParty, troop));
                soldier.Health = health;
                return soldier;
            }).ToList();

            battle.PressCtrl(InputKey.X);

            // The two soldiers of one troop are grouped into a single entry whose title carries
            // the count.
            Assert.Equal(troop.Name + " x 2", MBInformationManager.MultiSelectionInquiries.Single().InquiryElements.Single().Title);
            MBInformationManager.AnswerMultiSelectionInquiry(0);
            // Choosing that entry gives the player the 90-health soldier rather than the 40-health
            // one.
            Assert.Same(soldiers[1], battle.Mission.MainAgent);
        }

        [Fact]
        public void Switch_EnemyKeyMovesThePlayerToTheEnemyTeam()
        {
            var battle = Battle.Start();
            Settings.EnableHeroChange = true;
            Settings.EnableSwitchToSoldier = true;
            Settings.EnableControlEnemy = true;
            battle.SpawnMainHero();
            var enemy = battle.SpawnTroop(battle.Enemy);

            battle.PressCtrl(InputKey.E);
            MBInformationManager.AnswerMultiSelectionInquiry(0);

            // The player's team also changes to the enemy team, not only the controlled agent.
            Assert.Equal((enemy, battle.Enemy, AgentControllerType.Player), (battle.Mission.MainAgent, battle.Mission.PlayerTeam, enemy.Controller));
        }

        [Fact]
        public void Switch_PlayersDeathForcesAChoiceOfAnotherUnit()
        {
            var battle = Battle.Start();
            Settings.EnableHeroChange = true;
            Settings.EnableDeadChange = true;
            var player = battle.SpawnMainHero();
            var companion = battle.SpawnCompanion();

            battle.Kill(player, battle.SpawnTroop(battle.Enemy));

            var inquiry = MBInformationManager.MultiSelectionInquiries.Single();
            // No exit button is shown, so the player has to choose a unit.
            Assert.False(inquiry.IsExitShown);
            // The first entry carries a null identifier and comes before the living companion.
            Assert.Equal(new object[] { null, companion }, inquiry.InquiryElements.Select(e => e.Identifier));
            MBInformationManager.AnswerMultiSelectionInquiry(1);
            Assert.Same(companion, battle.Mission.MainAgent);
        }

        [Fact]
        public void Promotion_EnemyClanPromotesItsBestEligibleSoldier()
        {
            var battle = Battle.Start();
            var s = BloodSoliderSettings.Instance;
            (s.EnableSoliderPromotion, s.EnableEnemySoliderPromotion, s.SoliderPromotionOnlyPlayerTeam) = (true, true, false);
            (s.PromotionLevel, s.MinScoresForPromotion, s.RenownCostMultiplier) = (2, 1, 1);
            var culture = Clan.PlayerClan.Culture;
            var clan = new Clan("enemy_clan", new TextObject("Enemy Clan")) { Renown = 100, Culture = culture };
            var party = new MobileParty("enemy_party") { LeaderHero = new Hero("enemy_lord") { Clan = clan }, ActualClan = clan };
            // Spawns a troop of the given tier on the enemy team inside the enemy clan's party,
            // then has it kill freshly spawned player-team troops the given number of times.
            Agent Veteran(int tier, int kills)
            {
                var troop = Battle.Troop(tier);
                troop.Culture = culture;
                var agent = battle.Spawn(troop, battle.Enemy, origin: new PartyGroupAgentOrigin(party.Party, troop));
                foreach (var _ in Enumerable.Range(0, kills))
                {
                    battle.Kill(battle.SpawnTroop(battle.Player), agent);
                }

                return agent;
            }

            // The test expects this soldier to be promoted, not the other tier-3 soldier with one
            // kill nor the tier-1 soldier with five kills.
            var best = Veteran(tier: 3, kills: 2);
            Veteran(tier: 3, kills: 1);
            Veteran(tier: 1, kills: 5);
            int heroes = clan.Heroes.Count;
            // The player loses, and that result is what triggers promotion for the enemy clan.
            battle.Mission.SetMissionResult(new MissionResult(playerVictory: false, playerDefeated: true));

            Assert.Contains(InformationManager.Messages, m => m.Information == $"Enemy Clan rewarded soldier {best.Name} for bravery and granted them nobility.");
            // The clan gains exactly one hero, and its renown drops from 100 to 96.
            Assert.Equal((heroes + 1, 96f), (clan.Heroes.Count, clan.Renown));
        }

        // The main hero with a bow and arrows (damage 40 and 10, speed 80), one extra missile per 100 kills.
        private static Agent Archer(Battle battle, int kills)
        {
            Settings.EnableRangedWeaponIncrease = true;
            Settings.CloseManyShooting = false;
            Settings.ShootingAmountNeedKill = 100;
            Settings.PlayerShootingAmountLimit = 50;
            Settings.ArrowAmountNeedKill = 10;
            // Resets the arrow effect so that an effect selected by an earlier test does not carry
            // over.
            Helper.ArrowEffect.SelectedIndex = 0;
            // Stores the kills under the main hero's StringId, the key the shooting tests read.
            CommonBehavior.BloodLustData[Hero.MainHero.StringId] = new BloodLustStruct(killAmount: kills);
            return battle.SpawnMainHero(BowAndArrows());
        }

        private static Equipment BowAndArrows() => Battle.Gear(Battle.Item(WeaponClass.Bow, WeaponFlags.RangedWeapon, missileDamage: 40, missileSpeed: 80),
            Battle.Item(WeaponClass.Arrow, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, stack: 20, missileDamage: 10, missileSpeed: 80));

        // One clone per 300 player kills and per 100 kills of another hero.
        private static void Cloning(int method, int playerKills)
        {
            Settings.EnableClone = true;
            Settings.CountCloneKillsAsHeroKills = false;
            (Settings.DoppelgangerPlayerNeedKill, Settings.DoppelgangerNpcNeedKill) = (300, 100);
            (Settings.DoppelgangerLimit, Settings.DoppelgangerNpcLimit) = (50, 50);
            // Selects the clone method: 0 gives clones of the hero, 1 gives non-hero soldier
            // clones, and 2 summons other lords, as the tests above show.
            Helper.CloneMethodsDropdown.SelectedIndex = method;
            CommonBehavior.BloodLustData[Hero.MainHero.StringId] = new BloodLustStruct(killAmount: playerKills);
        }
    }
}
