/*
 * Checks that the stat, damage and morale models the mod installs change what a running mission
 * reports. Each test starts a battle, sets the options it needs on the shared settings instances
 * and, where needed, writes a kill record straight into CommonBehavior.BloodLustData. It then
 * spawns agents or strikes blows and reads the result back from the agents, the returned blow or
 * the current morale model. Options are set after Battle.Start because Start itself resets some of
 * them.
 */
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using SandBox.Missions.MissionLogics.Towns;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    // The battle models SubModule registers, as the stand-in's mission consults them.
    public class BattleModelTests
    {
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        private static BloodSoliderSettings Soldiers => BloodSoliderSettings.Instance;

        [Fact]
        public void StatModel_HeroSpeedsGrowWithKillsUpToTheLimits()
        {
            var battle = Battle.Start();
            Settings.EnableSpeedIncrease = true;
            (Settings.WalkSpeedIncreaseNeedKill, Settings.SwingSpeedIncreaseNeedKill, Settings.ThrustSpeedIncreaseNeedKill) = (30, 50, 50);
            (Settings.LimitSpeedWalk, Settings.LimitSpeedOneHanded) = (2f, 1.02f);
            // 300 kills against thresholds of 30 for walking and 50 for swing and thrust: the walk
            // multiplier lands at 1.1, below its limit of 2, while swing and thrust are held to
            // the one-handed limit of 1.02.
            CommonBehavior.BloodLustData[Hero.MainHero.StringId] = new BloodLustStruct(killAmount: 300);
            var sword = Battle.Item(WeaponClass.OneHandedSword);
            sword.PrimaryWeapon.RelevantSkill = DefaultSkills.OneHanded;

            var agent = battle.SpawnMainHero(Battle.Gear(sword));
            // The sword is wielded before the properties are read, so the swing and thrust values
            // reflect a weapon in hand.
            agent.WieldInitialWeapons();

            var props = agent.AgentDrivenProperties;
            Assert.Equal((1.1, 1.02, 1.02), (R(props.MaxSpeedMultiplier), R(props.SwingSpeedMultiplier), R(props.ThrustOrRangedReadySpeedMultiplier)));
        }

        [Fact]
        public void StatModel_HeroMountGainsHealthAndSpeedWithinTheManoeuvreLimit()
        {
            var battle = Battle.Start();
            (Settings.EnableMountIncrease, Settings.EnableSpeedIncrease) = (true, true);
            (Settings.MountHealthLimitNeedKill, Settings.MountSpeedIncreaseNeedKill, Settings.MountChargeDamageNeedKill) = (10, 25, 25);
            // A manoeuvre limit of 0 holds MountManeuver at 0 whatever the kills would give.
            Settings.MountManeuverLimit = 0;
            // 25 mount kills make two full steps of the 10-kill health threshold and one full step
            // of the 25-kill speed and charge thresholds, which matches the expected 102 health
            // and 1.01 multipliers.
            CommonBehavior.BloodLustData[Hero.MainHero.StringId] = new BloodLustStruct(mountKillAmount: 25);

            var mount = battle.SpawnMainHero(Battle.Gear(Battle.Horse())).MountAgent;

            // Health equals the raised limit, so the mount starts the battle at its new maximum.
            Assert.Equal((102f, 102f), (mount.HealthLimit, mount.Health));
            var props = mount.AgentDrivenProperties;
            Assert.Equal((1.01, 1.01, 0), (R(props.MountSpeed), R(props.MountChargeDamage), R(props.MountManeuver)));
        }

        [Fact]
        public void StatModel_HeroHealthBonusStaysOnThePlayersTeamOnly()
        {
            var battle = Battle.Start();
            Settings.HeroBuffOnlyPlayerTeam = true;
            Settings.EnableHealthIncrease = true;
            (Settings.IncreaseHealthLimitNeedKill, Settings.IncreaseHealthLimitAmount) = (80, 10);
            var hero = new Hero("bonus_companion") { Clan = Clan.PlayerClan };
            // 160 kills at 80 per step give two steps of 10 health, which is the 20-point gap
            // asserted below.
            CommonBehavior.BloodLustData[hero.StringId] = new BloodLustStruct(killAmount: 160);

            var friend = battle.Spawn(hero.CharacterObject, battle.Player);
            // The same hero spawned on the enemy side is the control: with HeroBuffOnlyPlayerTeam
            // on, it gets no bonus.
            var foe = battle.Spawn(hero.CharacterObject, battle.Enemy);

            Assert.Equal(20f, friend.HealthLimit - foe.HealthLimit);
            // The foe still starts at full health for its own, lower limit.
            Assert.Equal(foe.HealthLimit, foe.Health);
        }

        [Theory]
        [InlineData(false, false, false, 30)]
        [InlineData(true, false, false, 0)]
        [InlineData(false, true, false, 0)]
        [InlineData(false, false, true, 20)]
        public void DamageModel_ClearsFriendlyHitsAndPlayerFallsAndCapsHorseCharges(bool friendly, bool fall, bool horseCharge, int damage)
        {
            var battle = Battle.Start();
            (Soldiers.SoliderCombatEnable, Soldiers.CloseFriendDamage, Soldiers.AvoidFallDamage) = (true, true, true);
            Settings.MountChargeDamageLimit = 20;
            var player = battle.SpawnMainHero();
            var attacker = battle.SpawnTroop(friendly ? battle.Player : battle.Enemy);

            // No weapon is used, so rows differ only in the attacker's team and the blow's flags.
            var blow = battle.Mission.HitAgent(player, attacker, MissionWeapon.Invalid, new AttackCollisionData { InflictedDamage = 30, IsFallDamage = fall, IsHorseCharge = horseCharge });

            Assert.Equal(damage, blow.InflictedDamage);
        }

        [Fact]
        public void DamageModel_ClearsThePlayersOwnFall()
        {
            var battle = Battle.Start();
            (Soldiers.SoliderCombatEnable, Soldiers.AvoidFallDamage) = (true, true);
            var player = battle.SpawnMainHero();

            // The player is both victim and attacker, so a fall is cleared even with no other
            // agent involved.
            var blow = battle.Mission.HitAgent(player, player, MissionWeapon.Invalid, new AttackCollisionData { InflictedDamage = 30, IsFallDamage = true });

            Assert.Equal(0, blow.InflictedDamage);
        }

        [Fact]
        public void DamageModel_ClanMembersTakeNoFriendlyHitsInTownFights()
        {
            // StartUp mode with a TownCenterMissionController sets up the civilian town fight that
            // the clan-protection setting covers.
            var battle = Battle.Start(MissionMode.StartUp, new TownCenterMissionController());
            Settings.ProtectClanFromCivilianFriendlyFire = true;
            // With the general friendly-damage switch off, clan protection is the only thing that
            // can bring a friendly hit to 0.
            Soldiers.CloseFriendDamage = false;
            var player = battle.SpawnMainHero();
            var companion = battle.SpawnCompanion();

            var friendly = battle.Mission.HitAgent(companion, player, MissionWeapon.Invalid, new AttackCollisionData { InflictedDamage = 30 });
            var hostile = battle.Mission.HitAgent(companion, battle.SpawnTroop(battle.Enemy), MissionWeapon.Invalid, new AttackCollisionData { InflictedDamage = 30 });

            // The companion hit by the player takes nothing, while the same 30 from an enemy troop
            // lands in full.
            Assert.Equal((0, 30), (friendly.InflictedDamage, hostile.InflictedDamage));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void MoraleModel_EnemiesThatMayNotRunCannotPanic(bool enemyNoRunning, bool canPanic)
        {
            var battle = Battle.Start();
            (Soldiers.SoliderCombatEnable, Soldiers.EnemyNoRunning) = (true, enemyNoRunning);
            var enemy = battle.SpawnTroop(battle.Enemy);
            // The morale question is asked only after deployment is finished.
            battle.Mission.FinishDeployment();

            Assert.Equal(canPanic, MissionGameModels.Current.BattleMoraleModel.CanPanicDueToMorale(enemy));
        }

        /// <summary>
        /// Rounds to 3 places because float multipliers such as 1.1f widen to doubles like
        /// 1.100000023, which would not equal 1.1.
        /// </summary>
        private static double R(float value) => System.Math.Round(value, 3);
    }
}
