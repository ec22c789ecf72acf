/*
 * Sets up throwaway battles for the tests. Start launches a new campaign, turns off both
 * only-player-team buff switches, binds the hot keys, empties the inquiry and message queues and
 * opens a mission, and the constructor then adds the two teams. Spawn and its shortcuts put agents
 * on either team. Troop, Item, Horse and Gear make new game objects whose ids come from one static
 * counter. Kill and PressCtrl drive the mission the way a deadly hit or a key press would.
 */
using BloodLust;
using BloodLust.behaviors;
using BloodLust.helpers;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Tests
{
    // A fresh campaign and a field battle opened as the host opens one: the player's team
    // (defenders) against an enemy team, no kills recorded, player-clan heroes buffed.
    internal sealed class Battle
    {
        /// <summary>
        /// Shared by every factory here and never reset, so ids stay unique across all battles in a
        /// run: a Troop call after an Item call that got item_4 yields troop_5.
        /// </summary>
        private static int _nextId;

        /// <summary>
        /// The defender team is added first and made the player's team, so Player is the side the
        /// mission treats as the player's own.
        /// </summary>
        private Battle(ModuleLauncher launcher, Mission mission)
        {
            Launcher = launcher;
            Mission = mission;
            Player = mission.AddTeam(BattleSideEnum.Defender);
            Enemy = mission.AddTeam(BattleSideEnum.Attacker);
            mission.PlayerTeam = Player;
        }

        public ModuleLauncher Launcher { get; }

        public Mission Mission { get; }

        public Team Player { get; }

        public Team Enemy { get; }

        /// <summary>
        /// hostBehaviors are passed to the mission as it starts, so a test can add a host
        /// controller such as a town one.
        /// </summary>
        public static Battle Start(MissionMode mode = MissionMode.Battle, params MissionBehavior[] hostBehaviors)
        {
            ModuleLauncher launcher = ModuleLauncher.StartCampaign();
            Helper.ApplicableHeroes.SelectedIndex = 1;
            BloodLust.mcm.BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam = false;
            BloodLust.mcm.BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam = false;
            // With these fixed combinations, PressCtrl with S, X, E, D or F triggers the matching
            // mod action.
            HotKeyHelper.SwitchHeroKey.SelectedValue = "Ctrl+S";
            HotKeyHelper.SwitchSoldierKey.SelectedValue = "Ctrl+X";
            HotKeyHelper.SwitchEnemyKey.SelectedValue = "Ctrl+E";
            HotKeyHelper.CloneKey.SelectedValue = "Ctrl+D";
            HotKeyHelper.ChangeArrowMethod.SelectedValue = "Ctrl+F";
            // Queues can still hold entries from earlier campaigns; clearing them lets a test read
            // only what its own battle produced.
            MBInformationManager.MultiSelectionInquiries.Clear();
            InformationManager.Messages.Clear();
            return new Battle(launcher, launcher.StartMission(mode, Mission.MissionCombatType.Combat, hostBehaviors));
        }

        /// <summary>
        /// A null equipment becomes an empty Equipment; player selects the player controller,
        /// otherwise AI; origin is passed on even when null.
        /// </summary>
        public Agent Spawn(BasicCharacterObject character, Team team, Equipment equipment = null, bool player = false, IAgentOriginBase origin = null)
        {
            var data = new AgentBuildData(character).Team(team).Equipment(equipment ?? new Equipment())
                .Controller(player ? AgentControllerType.Player : AgentControllerType.AI).TroopOrigin(origin);
            return Mission.SpawnAgent(data);
        }

        public Agent SpawnMainHero(Equipment equipment = null) => Spawn(Hero.MainHero.CharacterObject, Player, equipment, player: true);

        // A companion of the player's clan, on the player's team.
        public Agent SpawnCompanion(Equipment equipment = null)
        {
            // The counter is incremented before use, so the first companion is companion_1 and
            // repeated companions never share an id.
            var hero = new Hero("companion_" + ++_nextId) { Clan = Clan.PlayerClan };
            return Spawn(hero.CharacterObject, Player, equipment);
        }

        public Agent SpawnTroop(Team team, int tier = 1, Equipment equipment = null, IAgentOriginBase origin = null) =>
            Spawn(Troop(tier), team, equipment, origin: origin);

        public static CharacterObject Troop(int tier = 1)
        {
            string id = "troop_" + ++_nextId;
            return new CharacterObject(id) { Tier = tier, Name = new TextObject(id) };
        }

        public static ItemObject Item(WeaponClass weaponClass, WeaponFlags flags = WeaponFlags.MeleeWeapon, short stack = 0, int missileDamage = 0, int missileSpeed = 0)
        {
            var item = new ItemObject("item_" + ++_nextId);
            item.WeaponComponent = new WeaponComponent(item);
            item.WeaponComponent.Weapons.Add(new WeaponComponentData(weaponClass, flags)
            {
                MaxDataValue = stack, MissileDamage = missileDamage, MissileSpeed = missileSpeed
            });
            return item;
        }

        public static ItemObject Horse()
        {
            var horse = new ItemObject("horse_" + ++_nextId);
            horse.HorseComponent = new HorseComponent(horse);
            return horse;
        }

        // Weapons fill the weapon slots in order; a horse goes to the horse slot.
        public static Equipment Gear(params ItemObject[] items)
        {
            var equipment = new Equipment(false);
            int slot = 0;
            foreach (ItemObject item in items)
            {
                // Only weapons use up slot numbers, so Gear(sword, horse, bow) puts the sword in
                // slot 0, the horse in the horse slot and the bow in slot 1.
                equipment[item.HasHorseComponent ? (int)EquipmentIndex.Horse : slot++] = new EquipmentElement(item);
            }

            return equipment;
        }

        // A deadly blow with a weapon of the class (Undefined: no weapon, as a charging mount).
        public void Kill(Agent victim, Agent killer, WeaponClass weaponClass = WeaponClass.OneHandedSword)
        {
            var weapon = weaponClass == WeaponClass.Undefined ? MissionWeapon.Invalid : new MissionWeapon(Item(weaponClass), null, null);
            // 10000 damage makes the blow deadly; the damage tests call HitAgent directly with
            // smaller values.
            Mission.HitAgent(victim, killer, weapon, new AttackCollisionData { InflictedDamage = 10000 });
        }

        // Ctrl and the key held during one mission frame.
        public void PressCtrl(InputKey key)
        {
            Input.SetKeyDown(InputKey.LeftControl, true);
            Input.SetKeyDown(key, true);
            // One short tick lets the mission behaviours read the keys while both are down.
            Mission.Tick(0.01f);
            Input.SetKeyDown(key, false);
            Input.SetKeyDown(InputKey.LeftControl, false);
            // Keys are released in reverse order and the frame is ended, so the next press starts
            // with every key up.
            Input.EndFrame();
        }

        /// <summary>
        /// Uses the indexer on the hero's StringId, so the hero must already have a kill record.
        /// </summary>
        public static BloodLustStruct KillsOf(Hero hero) => CommonBehavior.BloodLustData[hero.StringId];
    }
}
