/*
 * Checks each Harmony patch by calling the game method it changes and observing the altered
 * result. Every test gets a fresh campaign from the field initializer. StartBattle builds a
 * mission with an attacker player team and a defender enemy team, while Spawn, GiveTactics and
 * SetKills supply agents, team AI tactics and kill counts. Settings are assigned on the shared
 * singletons before the call they affect, and some tests toggle one between two calls to compare
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using Bloodlust.Launcher;
using NavalDLC.Missions.MissionLogics;
using NavalDLC.Missions.Objects.UsableMachines;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ModuleManager;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace Bloodlust.Tests
{
    // Each Harmony patch of 002_Bloodlust/src/Patches, seen on the host's own method: PatchAll runs
    // at the campaign start, NoRetreatPatch's formation patch when the first mission starts.
    public class PatchTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts its own campaign.
        /// </summary>
        private readonly ModuleLauncher _launcher = ModuleLauncher.StartCampaign();

        private static BloodSoliderSettings Soldiers => BloodSoliderSettings.Instance;

        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        // A battle with the player's team (attackers) and an enemy team (defenders).
        private Mission StartBattle(bool siege = false)
        {
            Mission mission = _launcher.StartMission();
            // The two flags are set as a pair so exactly one of them is true.
            mission.IsFieldBattle = !siege;
            mission.IsSiegeBattle = siege;
            // The attacker team becomes PlayerTeam; the defender added next is the team the tests
            // read back as PlayerEnemyTeam.
            mission.PlayerTeam = mission.AddTeam(BattleSideEnum.Attacker);
            mission.AddTeam(BattleSideEnum.Defender);
            return mission;
        }

        /// <summary>
        /// Without a character a plain troop is used. Every agent joins its team's infantry
        /// formation, and the origin may stay null.
        /// </summary>
        private static Agent Spawn(Mission mission, Team team, BasicCharacterObject character = null, IAgentOriginBase origin = null) =>
            mission.SpawnAgent(new AgentBuildData(character ?? new CharacterObject("troop"))
                .Team(team).Formation(team.GetFormation(FormationClass.Infantry)).TroopOrigin(origin));

        private static TeamAIComponent GiveTactics(Team team, params TacticComponent[] tactics)
        {
            // A new TeamAIComponent replaces any earlier one, so the only tactics on offer are
            // those passed in.
            team.TeamAI = new TeamAIComponent(team.Mission, team);
            foreach (TacticComponent tactic in tactics)
            {
                team.TeamAI.AddTacticOption(tactic);
            }
            return team.TeamAI;
        }

        /// <summary>
        /// A new struct replaces the whole entry, so every count other than KillAmount starts from
        /// its default.
        /// </summary>
        private static void SetKills(Hero hero, int kills) =>
            CommonBehavior.BloodLustData[hero.StringId] = new BloodLustStruct { KillAmount = kills };

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void NoRetreat_FieldBattle_AiSoldiersHoldAndCoordinatedRetreatIsNotChosen(bool playerNoRunning, bool enemyNoRunning)
        {
            Soldiers.SoliderCombatEnable = true;
            Soldiers.PlayerNoRunning = playerNoRunning;
            Soldiers.EnemyNoRunning = enemyNoRunning;
            // The forced charge after deployment is off, so the tactic seen after the tick comes
            // only from the no-running rules.
            Soldiers.EnemyChargeAfterDeployment = false;
            Mission mission = StartBattle();
            Team enemyTeam = mission.PlayerEnemyTeam;
            Agent ally = Spawn(mission, mission.PlayerTeam);
            Agent enemy = Spawn(mission, enemyTeam);
            // InitialUnitCount 10 against a single enemy is what lets the coordinated retreat be
            // picked when the enemy may run.
            TeamAIComponent enemyAI = GiveTactics(enemyTeam, new TacticCharge(enemyTeam), new TacticCoordinatedRetreat(enemyTeam) { InitialUnitCount = 10 });
            mission.FinishDeployment();
            // Zero morale would panic both soldiers; only the side whose no-running flag is off is
            // expected to panic.
            ally.CommonAIComponent.Morale = 0f;
            enemy.CommonAIComponent.Morale = 0f;

            mission.Tick(0.1f);

            Assert.Equal(!playerNoRunning, ally.CommonAIComponent.IsPanicked);
            Assert.Equal(!enemyNoRunning, enemy.CommonAIComponent.IsPanicked);
            Assert.Equal(enemyNoRunning ? typeof(TacticCharge) : typeof(TacticCoordinatedRetreat), enemyAI.CurrentTactic.GetType());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NoRetreat_Siege_EnemyFormationsDropRetreatOrders(bool enemyNoRunningInSiege)
        {
            Soldiers.SoliderCombatEnable = true;
            Soldiers.EnemyNoRunningInSiege = enemyNoRunningInSiege;
            Mission mission = StartBattle(siege: true);
            Team enemyTeam = mission.PlayerEnemyTeam;
            Agent enemy = Spawn(mission, enemyTeam);
            Formation formation = enemy.Formation;
            GiveTactics(enemyTeam, new TacticBreachWalls(enemyTeam) { InitialUnitCount = 10 });
            mission.FinishDeployment();

            mission.Tick(0.1f);
            // After the first tick the enemy formation is charging when the setting is on and
            // retreating when it is off.
            Assert.Equal(enemyNoRunningInSiege ? OrderType.Charge : OrderType.Retreat, formation.GetReadonlyMovementOrderReference().OrderType);
            // Stop and then Retreat: with the setting on, the retreat order ends up as
            // StandYourGround.
            formation.SetMovementOrder(MovementOrder.MovementOrderStop);
            formation.SetMovementOrder(MovementOrder.MovementOrderRetreat);
            Assert.Equal(enemyNoRunningInSiege ? OrderType.StandYourGround : OrderType.Retreat, formation.GetReadonlyMovementOrderReference().OrderType);

            // Zero morale makes the agent retreat only when the setting is off.
            enemy.CommonAIComponent.Morale = 0f;
            mission.Tick(0.1f);
            Assert.Equal(!enemyNoRunningInSiege, enemy.CommonAIComponent.IsRetreating);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EnemyCharge_AfterDeploymentTheEnemyChoosesCharge(bool enemyChargeAfterDeployment)
        {
            Soldiers.SoliderCombatEnable = true;
            Soldiers.EnemyNoRunning = false;
            Soldiers.EnemyChargeAfterDeployment = enemyChargeAfterDeployment;
            Mission mission = StartBattle();
            Team enemyTeam = mission.PlayerEnemyTeam;
            Spawn(mission, enemyTeam);
            TeamAIComponent enemyAI = GiveTactics(enemyTeam, new TacticCharge(enemyTeam), new TacticCoordinatedRetreat(enemyTeam) { InitialUnitCount = 10 });
            // The tactic chosen here before deployment stays afterwards unless the setting forces
            // a charge when deployment finishes.
            enemyAI.ResetTactic(false);

            mission.FinishDeployment();

            Assert.Equal(enemyChargeAfterDeployment ? typeof(TacticCharge) : typeof(TacticCoordinatedRetreat), enemyAI.CurrentTactic.GetType());
        }

        [Fact]
        public void InfiniteCatapultAmmo_PlayerSideCatapultsKeepTheirAmmo()
        {
            Settings.InfiniteCatapultAmmo = true;
            Mission mission = StartBattle(siege: true);
            // Fires one shot from a weapon holding five rounds and returns it so the remaining
            // count can be read.
            RangedSiegeWeapon Fire(RangedSiegeWeapon weapon, BattleSideEnum side)
            {
                weapon.Mission = mission;
                weapon.Side = side;
                weapon.AmmoCount = 5;
                weapon.Shoot();
                return weapon;
            }

            // Only attacker-side mangonels and trebuchets keep all 5 rounds. The ballista and a
            // defender-side mangonel drop to 4.
            Assert.Equal(5, Fire(new Mangonel(), BattleSideEnum.Attacker).AmmoCount);
            Assert.Equal(5, Fire(new Trebuchet(), BattleSideEnum.Attacker).AmmoCount);
            Assert.Equal(4, Fire(new Ballista(), BattleSideEnum.Attacker).AmmoCount);
            Assert.Equal(4, Fire(new Mangonel(), BattleSideEnum.Defender).AmmoCount);
        }

        [Fact]
        public void NavalBallistaMultiShot_ShipBallistaShotIsMultiplied()
        {
            Settings.EnableNavalBallistaMultiShot = true;
            Settings.EnableRangedWeaponIncrease = true;
            Settings.CloseManyShooting = false;
            Settings.HeroBuffOnlyPlayerTeam = false;
            // 10 kills at one extra shot per kill, capped at 3, give 3 extras. The ship ballista
            // therefore puts out 4 missiles, all tracked by NavalShipsLogic, while its ammo drops
            // by just one.
            Settings.PlayerShootingAmountLimit = 3;
            Settings.ShootingAmountNeedKill = 1;
            Helper.ApplicableHeroes.SelectedIndex = 0;
            SetKills(Hero.MainHero, 10);
            Mission mission = StartBattle();
            var shipsLogic = new NavalShipsLogic();
            mission.AddMissionBehavior(shipsLogic);
            Agent pilot = Spawn(mission, mission.PlayerTeam, Hero.MainHero.CharacterObject);
            var shipBallista = new ShipBallista { Mission = mission, PilotAgent = pilot, AmmoCount = 5, ShootingDirection = new Vec3(1f, 0f, 0f) };
            var ballista = new Ballista { Mission = mission, PilotAgent = pilot, AmmoCount = 5, ShootingDirection = new Vec3(1f, 0f, 0f) };

            shipBallista.Shoot();
            Assert.Equal(4, mission.MissilesList.Count);
            Assert.Equal(4, shipsLogic.ShipSiegeEngineMissiles.Count);
            Assert.Equal(4, shipBallista.AmmoCount);

            // The land ballista is not multiplied and adds exactly one missile, for a total of 5.
            ballista.Shoot();
            Assert.Equal(5, mission.MissilesList.Count);
        }

        [Theory]
        [InlineData(WeaponClass.Arrow, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, false, 0f)]
        [InlineData(WeaponClass.Javelin, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, false, 0f)]
        [InlineData(WeaponClass.Arrow, WeaponFlags.RangedWeapon | WeaponFlags.Consumable, true, 20f)]
        [InlineData(WeaponClass.OneHandedSword, WeaponFlags.MeleeWeapon, false, 2f)]
        public void WeaponWeight_AmmunitionAndThrownWeaponsWeighNothingUnlessRbmIsActive(WeaponClass weaponClass, WeaponFlags flags, bool rbmActive, float expected)
        {
            // The active module list is shared, so the RBM entry is removed before the case and
            // again in finally, even when the assertion fails.
            ModuleHelper.ActiveModules.RemoveAll(m => m.Id == "RBM");
            if (rbmActive)
            {
                ModuleHelper.ActiveModules.Add(new ModuleInfo("RBM"));
            }
            var item = new ItemObject("weapon") { Weight = 2f, WeaponComponent = new WeaponComponent() };
            // Weight 2 and MaxDataValue 10: ammunition counts 2 × 10 = 20 with RBM active and 0
            // without it, while the melee sword keeps its 2.
            item.WeaponComponent.Weapons.Add(new WeaponComponentData(weaponClass, flags) { MaxDataValue = 10 });

            try
            {
                Assert.Equal(expected, new MissionWeapon(item, null, null).GetWeight());
            }
            finally
            {
                ModuleHelper.ActiveModules.RemoveAll(m => m.Id == "RBM");
            }
        }

        [Fact]
        public void SimpleAgentOrigin_ACloneDeathDoesNotMarkItsOriginKilled()
        {
            Settings.EnableClone = true;
            // 10 kills at one clone per 10, with a limit of 1, give the enemy lord exactly one
            // clone on the first tick.
            Settings.DoppelgangerNpcNeedKill = 10;
            Settings.DoppelgangerNpcLimit = 1;
            var lord = new Hero("enemy_lord");
            SetKills(lord, 10);
            Mission mission = StartBattle();
            Agent original = Spawn(mission, mission.PlayerEnemyTeam, lord.CharacterObject, new SimpleAgentOrigin(lord.CharacterObject));

            mission.Tick(0.1f);
            Agent clone = Assert.Single(mission.Agents, a => a != original && a.IsHero);
            var cloneOrigin = Assert.IsType<SimpleAgentOrigin>(clone.Origin);
            // The clone is removed first. Its origin must stay unkilled while the original's
            // origin is marked killed, which also shows the clone has an origin object of its own.
            mission.RemoveAgent(clone, null, AgentState.Killed, default);
            mission.RemoveAgent(original, null, AgentState.Killed, default);

            Assert.False(cloneOrigin.IsKilled);
            Assert.True(((SimpleAgentOrigin)original.Origin).IsKilled);
        }

        [Fact]
        public void AgentHumanAILogic_AgentLeavingAiControlIsUnhookedFromPickUpHandlers()
        {
            Mission mission = StartBattle();
            mission.AddMissionBehavior(new AgentHumanAILogic());
            Agent agent = Spawn(mission, mission.PlayerTeam);
            // The handlers are hooked while the agent is AI-controlled; handing it to the player
            // clears both the wield and mount handlers.
            Assert.NotNull(agent.OnAgentWieldedItemChange);

            agent.Controller = AgentControllerType.Player;

            Assert.Null(agent.OnAgentWieldedItemChange);
            Assert.Null(agent.OnAgentMountedStateChanged);
        }

        [Fact]
        public void HeroDeveloperGetFocusFactor_ZeroAtSkillLimitAndRaisedByKills()
        {
            Hero hero = Hero.MainHero;
            SkillObject skill = DefaultSkills.OneHanded;
            Helper.ApplicableHeroes.SelectedIndex = 0;
            Settings.SkillLimit = 300;
            Settings.SkillLearningRateNeedKill = 500;
            // 1000 kills at one step per 500 raise the focus factor by 2 when the setting is on.
            SetKills(hero, 1000);
            hero.HeroDeveloper.AddFocus(skill, 2, false);
            hero.HeroDeveloper.SetInitialSkillLevel(skill, 10);

            Settings.EnableSkillRateEnable = false;
            float plain = hero.HeroDeveloper.GetFocusFactor(skill);
            Settings.EnableSkillRateEnable = true;
            Assert.Equal(plain + 2f, hero.HeroDeveloper.GetFocusFactor(skill), 3);

            // At level 300, equal to SkillLimit, the factor is 0, and 1000 more XP leave the skill
            // at 300.
            hero.HeroDeveloper.SetInitialSkillLevel(skill, 300);
            hero.HeroDeveloper.AddSkillXp(skill, 1000f);
            Assert.Equal(0f, hero.HeroDeveloper.GetFocusFactor(skill));
            Assert.Equal(300, hero.GetSkillValue(skill));
        }

        [Fact]
        public void FixWorkshopWarehouse_NoRosterGivesZeroInsteadOfFailing()
        {
            // The behaviour starts with no warehouse for the town, so every count and weight below
            // must come back as 0 without throwing.
            var workshops = new WorkshopsCampaignBehavior();
            _launcher.Starter.AddBehavior(workshops);
            IWorkshopWarehouseCampaignBehavior warehouse = workshops;
            var workshop = new Workshop(_launcher.Town.Settlement) { WorkshopType = new WorkshopType("smithy") };
            var iron = new ItemObject("iron") { Weight = 3f };
            var production = new WorkshopProduction(1f);
            production.Inputs.Add(new KeyValuePair<ItemObject, int>(iron, 1));
            production.Outputs.Add(new KeyValuePair<ItemObject, int>(iron, 1));
            workshop.WorkshopType.Productions.Add(production);

            Assert.Equal(0, warehouse.GetInputCount(workshop));
            Assert.Equal(0, warehouse.GetOutputCount(workshop));
            Assert.Equal(0f, warehouse.GetOutputDailyChange(workshop).ResultNumber);
            Assert.Equal(0f, warehouse.GetInputDailyChange(workshop).ResultNumber);
            Assert.Equal(0f, warehouse.GetWarehouseItemRosterWeight(_launcher.Town.Settlement));

            // Once a warehouse holds 2 iron, the input count becomes 2 and the roster weight 2 × 3
            // = 6.
            workshops.AddWarehouse(_launcher.Town.Settlement).AddToCounts(iron, 2);
            Assert.Equal(2, warehouse.GetInputCount(workshop));
            Assert.Equal(6f, warehouse.GetWarehouseItemRosterWeight(_launcher.Town.Settlement));
        }
    }
}
