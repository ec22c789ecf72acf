/*
 * Runs kill, hit and spawn events in a battle from Battle.Start. It checks their effects on the
 * CommonBehavior records, the main hero, the player clan and the spawned agents. Each test sets
 * the BloodLustSettings or BloodSoliderSettings values it relies on, spawns agents, and calls
 * battle.Kill or HitAgent. SetRewards, LootAt and DieThreeTimes hold setup shared by several
 * tests.
 */
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    // Kill events (BloodlustEvent via BloodEventManager), created events and soldier events.
    public class KillEventTests
    {
        /// <summary>
        /// Both settings objects are process-wide instances, so values set by one test stay until
        /// another test sets them.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        private static BloodSoliderSettings Soldiers => BloodSoliderSettings.Instance;

        [Fact]
        public void KillEvents_CountEachKindInItsOwnCounter()
        {
            var battle = Battle.Start();
            var hero = battle.SpawnMainHero(Battle.Gear(Battle.Horse()));

            foreach (var weaponClass in new[] { WeaponClass.OneHandedSword, WeaponClass.Bow, WeaponClass.Crossbow, WeaponClass.Javelin, WeaponClass.Undefined })
            {
                battle.Kill(battle.SpawnTroop(battle.Enemy), hero, weaponClass);
            }

            var kills = Battle.KillsOf(Hero.MainHero);
            // Every kill adds to KillAmount, giving 5. Bow, crossbow and javelin kills each have
            // their own counter. The Undefined weapon class, with the hero on a horse, counts as a
            // mount kill. The sword kill counts only in the total.
            Assert.Equal((5, 1, 1, 1, 1), (kills.KillAmount, kills.ArrowKillAmount, kills.BoltKillAmount, kills.ThrowingKillAmount, kills.MountKillAmount));
        }

        [Fact]
        public void KillEvents_RewardTheHeroAndMount()
        {
            var battle = Battle.Start();
            SetRewards(true);
            var agent = battle.SpawnMainHero(Battle.Gear(Battle.Horse()));
            agent.Health = 50;
            agent.MountAgent.Health = 50;
            // Starting values are captured after spawning, so the asserts measure only what the
            // one kill changed.
            float limit = agent.HealthLimit;
            float age = Hero.MainHero.Age;
            var developer = Hero.MainHero.HeroDeveloper;
            int attributes = developer.UnspentAttributePoints, focus = developer.UnspentFocusPoints;

            battle.Kill(battle.SpawnTroop(battle.Enemy), agent, WeaponClass.Undefined);

            // One kill adds 5 to the limit, then heals 10 % of the new limit. With a limit of 100
            // that gives 105, and health 50 + 10.5 = 60.5.
            Assert.Equal((limit + 5, 50 + (limit + 5) * 0.1f), (agent.HealthLimit, agent.Health));
            // The mount gains 1 limit per kill, 100 to 101, and heals 10 % of 101.
            Assert.Equal((101f, 50 + 101 * 0.1f), (agent.MountAgent.HealthLimit, agent.MountAgent.Health));
            Assert.True(Hero.MainHero.Age < age);
            // Gold goes from the 1000 it holds with rewards off to 2000, adding IncreaseGold.
            Assert.Equal(2000, Hero.MainHero.Gold);
            // Attributes rise by AttributeIncreaseAmount (2) and focus by 1, each after the single
            // required kill.
            Assert.Equal((attributes + 2, focus + 1), (developer.UnspentAttributePoints, developer.UnspentFocusPoints));
            // Influence and renown start at 0 in this battle, as the rewards-off test shows, so
            // they equal the amounts set.
            Assert.Equal((3f, 4f), (Clan.PlayerClan.Influence, Clan.PlayerClan.Renown));
        }

        [Fact]
        public void KillEvents_GiveNothingWhenTheirSettingsAreOff()
        {
            var battle = Battle.Start();
            SetRewards(false);
            var agent = battle.SpawnMainHero(Battle.Gear(Battle.Horse()));
            agent.Health = 50;
            agent.MountAgent.Health = 50;
            float limit = agent.HealthLimit;
            float age = Hero.MainHero.Age;
            int attributes = Hero.MainHero.HeroDeveloper.UnspentAttributePoints;

            battle.Kill(battle.SpawnTroop(battle.Enemy), agent, WeaponClass.Undefined);

            Assert.Equal((limit, 50f, age, 1000), (agent.HealthLimit, agent.Health, Hero.MainHero.Age, Hero.MainHero.Gold));
            Assert.Equal((100f, 50f), (agent.MountAgent.HealthLimit, agent.MountAgent.Health));
            Assert.Equal((attributes, 0f, 0f), (Hero.MainHero.HeroDeveloper.UnspentAttributePoints, Clan.PlayerClan.Influence, Clan.PlayerClan.Renown));
        }

        // The message is about the mount, so it is given the mount, and shows the raised limit.
        [Fact]
        public void KillEvents_MountKillShowsTheMountHealthMessage()
        {
            var battle = Battle.Start();
            SetRewards(false);
            Settings.EnableMountIncrease = true;
            Settings.EnableMountIncreaseLog = true;
            Settings.MountHealthLimitNeedKill = 1;
            var agent = battle.SpawnMainHero(Battle.Gear(Battle.Horse()));
            // Cleared so only messages from this kill are searched.
            InformationManager.Messages.Clear();

            battle.Kill(battle.SpawnTroop(battle.Enemy), agent, WeaponClass.Undefined);

            Assert.Contains(InformationManager.Messages, m => m.Information == "Player's mount health limit has increased by 1, now it is 101");
            Assert.Equal(101f, agent.MountAgent.HealthLimit);
        }

        [Fact]
        public void KillEvents_HitHealsTheHeroByAShareOfTheDamage()
        {
            var battle = Battle.Start();
            Settings.EnableHealthIncrease = true;
            Settings.AttackHeal = 10;
            var agent = battle.SpawnMainHero();
            agent.Health = 50;

            battle.Mission.HitAgent(battle.SpawnTroop(battle.Enemy), agent, MissionWeapon.Invalid, new AttackCollisionData { InflictedDamage = 40 });

            // AttackHeal 10 gives back 10 % of the 40 damage: 50 + 4 = 54.
            Assert.Equal(54f, agent.Health);
        }

        [Fact]
        public void KillEvents_HeroTakesBetterArmourFromTheVictim()
        {
            var battle = Battle.Start();
            LootAt(100);
            var victimGear = HelmetGear(out var helmet);
            var agent = battle.SpawnMainHero();

            battle.Kill(battle.SpawnTroop(battle.Enemy, equipment: victimGear), agent);

            Assert.Same(helmet, Hero.MainHero.BattleEquipment[EquipmentIndex.Head].Item);
            // The helmet must replace both the hero's stored battle equipment and the live agent's
            // spawn equipment.
            Assert.Same(helmet, agent.SpawnEquipment[EquipmentIndex.Head].Item);
        }

        // A 0 % chance never loots, however many kills.
        [Fact]
        public void KillEvents_ZeroEquipmentChanceNeverTakesGear()
        {
            var battle = Battle.Start();
            LootAt(0);
            var victimGear = HelmetGear(out _);
            var agent = battle.SpawnMainHero();

            // With a 0 % chance, 1000 kills must leave the head slot as empty as it started.
            for (int i = 0; i < 1000; i++)
            {
                battle.Kill(battle.SpawnTroop(battle.Enemy, equipment: victimGear), agent);
            }

            Assert.Null(Hero.MainHero.BattleEquipment[EquipmentIndex.Head].Item);
        }

        // Shields have no damage stats, so the item's Effectiveness decides.
        [Fact]
        public void KillEvents_HeroTakesAMoreEffectiveShieldFromTheVictim()
        {
            var battle = Battle.Start();
            LootAt(100);
            var worn = Battle.Item(WeaponClass.SmallShield, WeaponFlags.None);
            var better = Battle.Item(WeaponClass.SmallShield, WeaponFlags.None);
            (worn.Effectiveness, better.Effectiveness) = (50, 80);
            // The hero's stored equipment also holds the worn shield, so the victim's shield is
            // compared against it.
            Hero.MainHero.BattleEquipment[EquipmentIndex.WeaponItemBeginSlot] = new EquipmentElement(worn);
            var agent = battle.SpawnMainHero(Battle.Gear(worn));

            battle.Kill(battle.SpawnTroop(battle.Enemy, equipment: Battle.Gear(better)), agent);

            Assert.Same(better, Hero.MainHero.BattleEquipment[EquipmentIndex.WeaponItemBeginSlot].Item);
        }

        // Better gear is worn at the chance given, and none is excluded.
        private static void LootAt(int probability)
        {
            SetRewards(false);
            Settings.EnableEquipment = true;
            Settings.EquipmentProbability = probability;
            Settings.OnlyAddItem = false;
            // An empty exclusion list lets any item be looted.
            Settings.EquipmentExclude = "";
        }

        // A victim's gear that holds a helmet of head armour 30.
        private static Equipment HelmetGear(out ItemObject helmet)
        {
            helmet = new ItemObject("helmet") { ArmorComponent = new ArmorComponent { HeadArmor = 30 } };
            var victimGear = new Equipment(false);
            victimGear[EquipmentIndex.Head] = new EquipmentElement(helmet);
            return victimGear;
        }

        [Fact]
        public void CreatedEvents_HeroAmmunitionGrowsWithKillsInItsFirstStackOnly()
        {
            var battle = Battle.Start();
            Settings.EnableRangedWeaponIncrease = true;
            Settings.ArrowAmountNeedKill = 10;
            CommonBehavior.BloodLustData[Hero.MainHero.StringId] = new BloodLustStruct(arrowKillAmount: 25);
            var arrows = Battle.Item(WeaponClass.Arrow, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, stack: 20);

            var agent = battle.SpawnMainHero(Battle.Gear(Battle.Item(WeaponClass.Bow, WeaponFlags.RangedWeapon), arrows, arrows));

            // 25 arrow kills in steps of 10 give 2 extra arrows, so the first stack goes from 20
            // to 22. The second stack of the same item stays at 20.
            Assert.Equal((22, 20), ((int)agent.Equipment[1].Amount, (int)agent.Equipment[2].Amount));
        }

        [Fact]
        public void SoldierEvents_TallyDeathsPerTroopAndKillsPerKiller()
        {
            var battle = Battle.Start();
            var friendTroop = Battle.Troop();
            var killer = battle.SpawnTroop(battle.Enemy);

            battle.Kill(battle.Spawn(friendTroop, battle.Player), killer);
            battle.Kill(battle.Spawn(friendTroop, battle.Player), killer);

            // Deaths are tallied under the dead troop's id in the player-side dictionary; kills
            // are tallied under the killer's troop id in the enemy dictionary.
            Assert.Equal(2, CommonBehavior.BloodLustMainHeroSolider[friendTroop.StringId].KilledAmount);
            Assert.Equal(2, CommonBehavior.BloodLustEnemySolider[killer.Character.StringId].KillAmount);
        }

        [Fact]
        public void SoldierEvents_DeathsStrengthenTheTroopsNextSoldiers()
        {
            var battle = Battle.Start();
            var troop = DieThreeTimes(battle);
            // Thresholds are set after the deaths and before the spawn, since the bonuses are
            // applied when a soldier spawns.
            Soldiers.IncreaseHealthLimitNeedKilledAmount = 1;
            Soldiers.IncreaseSkillNeedKilledAmount = 1;
            Soldiers.IncreaseRangeWeaponLimitAmount = 1;
            troop.SetSkillValue(DefaultSkills.OneHanded, 20);

            var soldier = battle.Spawn(troop, battle.Player, Battle.Gear(Battle.Item(WeaponClass.Javelin, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, stack: 5)));

            // Three deaths at one per step give a health limit and full health of 103, and the 5
            // javelins become 8.
            Assert.Equal((103f, 103f, 8), (soldier.HealthLimit, soldier.Health, (int)soldier.Equipment[0].Amount));
            // The one-handed skill of 20 gains the same 3.
            Assert.Equal(23, MissionGameModels.Current.AgentStatCalculateModel.GetEffectiveSkill(soldier, DefaultSkills.OneHanded));
        }

        // The armour offered on the soldier settings page is applied.
        [Fact]
        public void SoldierEvents_DeathsAddArmourToTheTroopsNextSoldiers()
        {
            var battle = Battle.Start();
            var troop = DieThreeTimes(battle);
            Soldiers.IncreaseArmorNeedKilledAmount = 1;

            var props = battle.Spawn(troop, battle.Player).AgentDrivenProperties;

            // Three deaths at one per step add 3 armour to each body part.
            Assert.Equal((3f, 3f, 3f, 3f), (props.ArmorHead, props.ArmorTorso, props.ArmorArms, props.ArmorLegs));
        }

        // Three soldiers of one player-side troop die; soldier buffs go by deaths.
        private static CharacterObject DieThreeTimes(Battle battle)
        {
            // Death tracking is switched on and applied to player-side troops, so these deaths are
            // recorded for the troop.
            Soldiers.EnableSoliderDead = true;
            Soldiers.ApplyFriendlySolider = true;
            Helper.ApplicableSoliderMethod.SelectedIndex = 0;
            var troop = Battle.Troop();
            var enemy = battle.SpawnTroop(battle.Enemy);
            foreach (var _ in Enumerable.Range(0, 3))
            {
                battle.Kill(battle.Spawn(troop, battle.Player), enemy);
            }

            return troop;
        }

        /// <summary>
        /// Only the Enable flags depend on on. The amounts are always set, so the rewards-off test
        /// shows the flags alone stop every reward. AttackHeal 0 keeps hit healing out of the
        /// health figures, and equipment looting stays off.
        /// </summary>
        private static void SetRewards(bool on)
        {
            Settings.EnableHealthIncrease = on;
            Settings.IncreaseHealthLimitNeedKill = 1;
            Settings.IncreaseHealthLimitAmount = 5;
            Settings.RegenerateHealth = 10;
            Settings.AttackHeal = 0;
            Settings.EnableAgeDecrease = on;
            Settings.DecreaseAgeMale = 100;
            Settings.MinAgeMale = 18;
            Settings.EnableInventoryIncrease = on;
            Settings.IncreaseGold = 1000;
            Settings.EnableAttributeIncrease = on;
            Settings.AttributeIncreaseNeedKill = 1;
            Settings.AttributeIncreaseAmount = 2;
            Settings.FocusIncreaseNeedKill = 1;
            Settings.EnableMountIncrease = on;
            Settings.MountHealthLimitNeedKill = 1;
            Settings.MountHealthRegenerate = 10;
            Settings.EnableInfluenceIncrease = on;
            Settings.InfluenceIncrease = 3;
            Settings.RenownIncrease = 4;
            Settings.EnableEquipment = false;
        }
    }
}
