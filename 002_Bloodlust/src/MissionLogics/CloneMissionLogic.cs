/*
 * Spawns extra AI agents beside heroes during a battle mission, in one of three ways picked by a
 * settings dropdown: copies of the hero itself, soldier agents built from a cached, renamed copy
 * of the hero's character, or randomly chosen lords and wanderers. The tick handler drives
 * everything: the clone hotkey spawns the player's remaining allowance, and a one-second timer
 * tops up every other hero on the field. Each hero's spawns are recorded in a HeroCloneInfo keyed
 * by StringId, and the agents themselves go into _allClones or the static SummonedHeroes list.
 * OnAgentRemoved reads that state to stop tracking dead spawns, fade them out when their hero
 * falls, and optionally credit their kills to the hero. Player spawns are gathered into one reused
 * formation that the player is set to command.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.MissionLogics
{
    /// <summary>
    /// Mission behaviour that spawns copies of heroes on hotkey (player) or once a second (other
    /// heroes). It tracks them so they vanish with their original and can credit kills to it. All
    /// state is cleared when the mission ends.
    /// </summary>
    public class CloneMissionLogic : MissionLogic
    {
        /// <summary>
        /// Agents of all summoned heroes
        /// </summary>
        public static readonly List<Agent> SummonedHeroes = new();

        /// <summary>
        /// Per-hero spawn records keyed by Hero.StringId, so every agent of the same hero shares
        /// one record and one limit.
        /// </summary>
        private readonly Dictionary<string, HeroCloneInfo> _heroClones = new();
        /// <summary>
        /// Agents spawned as hero copies or soldier copies; summoned random heroes are not added
        /// here and live in SummonedHeroes instead.
        /// </summary>
        private readonly HashSet<Agent> _allClones = new();
        /// <summary>
        /// Cached character copies used as soldier-clone characters and as agent origins, keyed by
        /// hero StringId or, without a hero, by the character's StringId.
        /// </summary>
        private readonly Dictionary<string, CharacterObject> _soldierClonePrototypes = new();
        /// <summary>
        /// Formation chosen once for the player's spawns and reused while it still belongs to the
        /// same team.
        /// </summary>
        private Formation _playerCloneFormation;
        /// <summary>
        /// Next time SpawnNpcClones may run; moved one second ahead each time it fires.
        /// </summary>
        private MissionTime _nextCheckTime;
        private bool _initialSpawnComplete;
        private readonly string _defaultFormationName = "Square";
        /// <summary>
        /// Shared by all instances; used only to shuffle candidate heroes in SpawnRandomHeroes.
        /// </summary>
        private static readonly Random _random = new();

        public static class FormationTypes
        {
            public const string ShieldWall = "ShieldWall";
            public const string Line = "Line";
            public const string Circle = "Circle";
            public const string Square = "Square";
            public const string Scatter = "Scatter";
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);

            // Both checks run on every tick, so turning the setting off mid-mission stops new
            // spawns but leaves existing clones on the field.
            if (!BloodLustSettings.Instance.EnableClone || MissionHelper.IsTournamentMission())
                return;

            // Initial setup on first tick
            if (!_initialSpawnComplete)
            {
                _initialSpawnComplete = true;
            }

            // Handle hotkey press for Player
            if (CloneHotKeyPressed())
            {
                // Runs on every tick the hotkey reads as pressed; once the player's count reaches
                // the limit from GetCloneCount, HandlePlayerClone returns without spawning.
                HandlePlayerClone();
            }

            // Periodic check for all Heroes
            if (_nextCheckTime.IsPast)
            {
                // The timer is pushed forward before the spawn attempt, so a throwing spawn still
                // waits a full second before the next try instead of retrying every tick.
                _nextCheckTime = MissionTime.SecondsFromNow(1f); // Check every second
                try
                {
                    SpawnNpcClones();
                }
                catch (Exception e)
                {
                    // Only the exception message is shown; the tick carries on and the next
                    // periodic check runs normally.
                    Log.ErrorMessage(
                        new TextObject("{=bl_npc_clone_failed}Failed to spawn NPC clones: {ERROR}")
                            .SetTextVariable("ERROR", e.Message)
                            .ToString());
                }
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            if (affectedAgent == null) return;

            // Summoned random heroes are never put in _allClones, so they need the separate
            // SummonedHeroes check to count as clones here.
            var isClone = IsAgentClone(affectedAgent) || SummonedHeroes.Contains(affectedAgent);

            if (isClone)
            {
                // Remove from tracking dictionaries
                _allClones.Remove(affectedAgent);
                // Only the first HeroCloneInfo holding the agent is updated, since each spawned
                // agent is added to exactly one hero's record.
                RemoveAgentFromCloneInfo(affectedAgent);
            }
            else if (affectedAgent.IsHero && affectedAgent.Character != null)
            {
                // A real hero with no HeroCloneInfo has never been processed for spawning, so
                // there is nothing to fade out.
                var hero = Helper.GetHero(affectedAgent);
                if (hero != null && _heroClones.TryGetValue(hero.StringId, out var info))
                {
                    // Death of a real hero - kill all their clones
                    var clonesToRemove = info.Clones.ToList(); // Avoid collection modification issue
                    foreach (var clone in clonesToRemove)
                    {
                        if (clone.IsActive())
                        {
                            // Inactive clones are skipped because they have already left the
                            // mission. FadeOut with hideInstantly hides each clone at once rather
                            // than waiting for a fade.
                            clone.FadeOut(hideInstantly: true);
                        }
                    }
                }
            }
            // SummonedHeroes is static and shared, so every removed agent is taken out of it
            // whatever branch ran above.
            SummonedHeroes.Remove(affectedAgent);

            // Kill credit applies only when an enemy of the victim was killed by a tracked clone.
            // Clone membership is checked through _allClones, so kills by summoned random heroes
            // never reach the lookup below.
            if (!BloodLustSettings.Instance.CountCloneKillsAsHeroKills)
                return;

            if (affectorAgent == null) return;
            if (!affectedAgent.IsEnemyOf(affectorAgent))
                return;
            if (!IsAgentClone(affectorAgent))
                return;
            // Finds the hero whose record owns the killing clone; if none does, no credit is
            // given.
            var cloneInfo = _heroClones.Values.FirstOrDefault(x => x.Clones.Contains(affectorAgent));
            var hero2 = cloneInfo?.Hero;
            if (hero2 == null) return;

            // Credit is added only while the dropdown is on the troop-clone method (index 1). Each
            // kill counts as one, with one extra tally in the arrow, bolt, throwing or mount
            // column when the helper checks match the killing blow.
            if (Helper.CloneMethodsDropdown.SelectedIndex == 1)
            {
                MissionHelper.AddKillCount(hero2, 1, arrowCount: Helper.KillByArrow(killingBlow) ? 1 : 0,
                    boltCount: Helper.KillByCrossbow(killingBlow) ? 1 : 0, throwingCount: Helper.KillByThrowing(killingBlow) ? 1 : 0,
                    mountKillAmount: Helper.KillByMount(affectorAgent, killingBlow) ? 1 : 0);
            }
        }

        public override void OnBattleEnded()
        {
            // The mission can keep ticking after the battle, so the clone counts are kept until
            // OnEndMission resets them; a reset here would spawn a fresh set of clones.
            base.OnBattleEnded();
        }
        protected override void OnEndMission()
        {
            // Runs at mission end rather than battle end; see OnBattleEnded for why.
            ResetState();
            base.OnEndMission();
        }

        private void ResetState()
        {
            _heroClones.Clear();
            _allClones.Clear();
            _soldierClonePrototypes.Clear();
            _playerCloneFormation = null;
            // SummonedHeroes is static and outlives this behaviour, so it has to be emptied here
            // or agents of a finished mission would stay in it.
            SummonedHeroes.Clear();
            _initialSpawnComplete = false;
        }

        public bool IsAgentClone(Agent agent)
        {
            // Reads only _allClones, so summoned random heroes report false here.
            return agent != null && _allClones.Contains(agent);
        }

        private void RemoveAgentFromCloneInfo(Agent agent)
        {
            if (agent == null) return;
            foreach (var info in _heroClones.Values)
            {
                if (info.Clones.Contains(agent))
                {
                    info.RemoveClone(agent);
                    break;
                }
            }
        }


        /// <summary>
        /// Spawns whatever is left of the player's allowance, in one batch, using the method picked
        /// in the dropdown.
        /// </summary>
        private void HandlePlayerClone()
        {
            var mainAgent = Agent.Main;
            if (mainAgent?.Character == null || !mainAgent.IsActive())
                return;

            var hero = Helper.GetHero(mainAgent);
            if (hero == null)
            {
                return;
            }

            var info = GetOrCreateHeroCloneInfo(hero);
            // The limit is compared with the count HeroCloneInfo keeps. Example: a limit of 5 with
            // 2 already counted gives toSpawn = 3, so three agents are spawned in one press.
            var totalCloneLimit = MissionHelper.GetCloneCount(hero);

            if (info.TotalSpawnedCount >= totalCloneLimit)
                return;

            var toSpawn = totalCloneLimit - info.TotalSpawnedCount;

            var numberToSpawn = toSpawn;

            if (numberToSpawn <= 0) return;

            // 0 spawns copies of the player's hero, 1 spawns soldier agents from the cached
            // prototype, and 2 summons random lords or wanderers. Any other index only logs an
            // error.
            switch (Helper.CloneMethodsDropdown.SelectedIndex)
            {
                case 0:
                    SpawnPlayerHeroClones(mainAgent, info, numberToSpawn);
                    break;
                case 1:
                    SpawnPlayerTroopClones(mainAgent, info, numberToSpawn);
                    break;
                case 2:
                    SpawnPlayerSummonedHeroes(mainAgent, info, numberToSpawn);
                    break;
                default:
                    Log.ErrorMessage(
                        new TextObject("{=bl_clone_method_unknown}Unknown clone method index: {INDEX}")
                            .SetTextVariable("INDEX", Helper.CloneMethodsDropdown.SelectedIndex)
                            .ToString());
                    break;
            }
        }

        /// <summary>
        /// Copies the player's hero agent count times in a row in front of them. Every copy joins
        /// the shared player clone formation.
        /// </summary>
        private void SpawnPlayerHeroClones(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent?.Character == null || !mainAgent.IsActive() || count <= 0) return;

            var hero = Helper.GetHero(mainAgent);
            if (hero == null) return;

            for (var i = 0; i < count; i++)
            {
                var spawnPosition = CalculateSpawnPosition(i, count, mainAgent, _defaultFormationName);
                var newClone = SpawnSingleHeroAgent(hero, mainAgent, spawnPosition, GetPlayerCloneFormation(mainAgent));

                if (newClone == null) continue;
                info.AddClone(newClone);
                // Hero copies are put in _allClones here by the caller, while soldier copies are
                // added inside SpawnClonesAsSoldiers.
                _allClones.Add(newClone);
            }
        }

        private void SpawnPlayerTroopClones(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent == null || !mainAgent.IsActive() || count <= 0) return;

            // The hero may be null here. The prototype is then built from the main agent's own
            // character, keyed by that character's StringId.
            var hero = Helper.GetHero(mainAgent);
            var character = GetOrCreateSoldierClonePrototype(hero, mainAgent.Character as CharacterObject);

            if (character == null)
            {
                // A red on-screen message is shown and nothing is spawned when neither a hero nor
                // a CharacterObject could be found for the player agent.
                InformationManager.DisplayMessage(new InformationMessage(new TextObject("{=bl_clone_no_hero}No hero prototype is available for cloning.").ToString(), Colors.Red));
                return;
            }

            var targetFormation = GetPlayerCloneFormation(mainAgent);
            var newClones = SpawnClonesAsSoldiers(mainAgent, character, targetFormation, count);
            foreach (var clone in newClones)
            {
                info.AddClone(clone);
            }
        }

        /// <summary>
        /// Random heroes are recorded in the player's HeroCloneInfo, so they use up the same
        /// allowance as the other clone methods.
        /// </summary>
        private void SpawnPlayerSummonedHeroes(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent == null || info == null || count <= 0) return;

            var mainFormation = GetPlayerCloneFormation(mainAgent);
            var newClones = SpawnRandomHeroes(mainAgent, mainFormation, count);
            foreach (var clone in newClones)
            {
                info.AddClone(clone);
            }
        }

        /// <summary>
        /// Tops up clones for every active hero agent other than the player's, copying each hero in
        /// place. The copies join the formation of the agent being copied.
        /// </summary>
        private void SpawnNpcClones()
        {
            // Helper.GetHero maps agents to heroes. Distinct makes a hero with several active
            // agents get processed once per check.
            var availableHeroes = Mission.Current.Agents
                .Where(a => a.IsHero && a.IsActive() && a != Agent.Main)
                .Select(Helper.GetHero)
                .Where(h => h != null)
                .Distinct()
                .ToList();

            foreach (var hero in availableHeroes)
            {
                var info = GetOrCreateHeroCloneInfo(hero);
                var totalCloneLimit = MissionHelper.GetCloneCount(hero);

                if (info.TotalSpawnedCount >= totalCloneLimit)
                    continue;

                // The first active agent found for the hero gives the position, facing, team and
                // formation used for its copies.
                var agentModel = Mission.Current.Agents.FirstOrDefault(a =>
                    a.IsHero && Helper.GetHero(a) == hero && a.IsActive() && a.Character != null);

                if (agentModel == null) continue;

                // Same arithmetic as for the player: limit minus the counted total, spread over a
                // centred row by CalculateSpawnPosition.
                var cloneLimit = totalCloneLimit - info.TotalSpawnedCount;
                for (var c = 0; c < cloneLimit; c++)
                {
                    var spawnPosition = CalculateSpawnPosition(c, cloneLimit, agentModel, _defaultFormationName);
                    var clone = SpawnSingleHeroAgent(hero, agentModel, spawnPosition, agentModel.Formation);
                    if (clone == null) continue;
                    info.AddClone(clone);
                    _allClones.Add(clone);
                }
            }
        }

        /// <summary>
        /// Spawns one AI agent that looks like the hero, on mainAgent's team and facing where
        /// mainAgent looks. Returns null when the hero or its character is missing, or when
        /// spawning throws.
        /// </summary>
        private Agent SpawnSingleHeroAgent(Hero hero, Agent mainAgent, Vec3 spawnPosition, Formation formation = null)
        {
            if (hero == null || mainAgent == null) return null;

            var character = hero.CharacterObject;
            if (character == null) return null;

            try
            {
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);
                // The hero's first battle equipment is used, with any banner in the extra weapon
                // slot removed.
                var equipment = PrepareEquipmentWithoutBanner(character);
                // Checked before SpawnAgent, because the new agent would otherwise be counted in
                // the formation. This flag lets AttachAgentToFormation turn a retreat into a
                // charge.
                var shouldChargeIfEmpty = formation == null || formation.CountOfUnits <= 0;

                // The origin refers to the cached prototype character, not the hero's own
                // CharacterObject, while the agent is built and dressed from the hero's character.
                var agentBuildData = new AgentBuildData(character)
                    .TroopOrigin(CreateSafeCloneOrigin(character, mainAgent, hero))
                    .Team(mainAgent.Team)
                    .Formation(formation)
                    .InitialPosition(ref spawnFrame.origin)
                    .InitialDirection(mainAgent.LookDirection.AsVec2.Normalized())
                    .Equipment(equipment)
                    .BodyProperties(character.GetBodyPropertiesMax())
                    .ClothingColor1(mainAgent.ClothingColor1)
                    .ClothingColor2(mainAgent.ClothingColor2)
                    .NoHorses(!mainAgent.HasMount)
                    .Controller(AgentControllerType.AI);

                var newAgent = Mission.SpawnAgent(agentBuildData, false);
                if (newAgent != null)
                {
                    PrepareSpawnedAgentForCombat(newAgent, formation, shouldChargeIfEmpty);
                    // Copies start at 30% of their health limit; for example a limit of 120 gives
                    // 36 health.
                    newAgent.Health = newAgent.HealthLimit * 0.3f;
                }

                return newAgent;
            }
            catch (Exception e)
            {
                Log.ErrorMessage(
                    new TextObject("{=bl_hero_clone_failed}Failed to spawn a hero clone: {ERROR}")
                        .SetTextVariable("ERROR", e.Message)
                        .ToString());
                return null;
            }
        }

        /// <summary>
        /// Uses the character's FirstBattleEquipment; returns null if the character is null.
        /// </summary>
        private Equipment PrepareEquipmentWithoutBanner(CharacterObject character)
        {
            return PrepareEquipmentWithoutBanner(character?.FirstBattleEquipment);
        }

        private Equipment PrepareEquipmentWithoutBanner(Equipment sourceEquipment)
        {
            if (sourceEquipment == null)
                return null;

            // The banner is removed from the result of Clone() rather than from sourceEquipment
            // itself.
            var equipment = sourceEquipment.Clone();
            var bannerSlot = equipment[EquipmentIndex.ExtraWeaponSlot];
            // The extra weapon slot is emptied only when it holds a banner item with a
            // BannerComponent; any other item there is kept.
            if (!bannerSlot.IsEmpty && bannerSlot.Item != null && bannerSlot.Item.IsBannerItem &&
                bannerSlot.Item.BannerComponent != null)
            {
                equipment.AddEquipmentToSlotWithoutAgent(EquipmentIndex.ExtraWeaponSlot, EquipmentElement.Invalid);
            }

            return equipment;
        }

        /// <summary>
        /// Builds the origin for a spawned hero-like agent. The party comes from the model agent's
        /// combatant, or is the main party when the model is on the player team.
        /// </summary>
        private IAgentOriginBase CreateSafeCloneOrigin(CharacterObject displayedCharacter, Agent modelAgent,
            Hero ownerHero)
        {
            var originCharacter = GetOrCreateSoldierClonePrototype(ownerHero, displayedCharacter) ?? displayedCharacter;

            var party = modelAgent?.Origin?.BattleCombatant as PartyBase;
            if (party == null && modelAgent?.Team == Mission.Current?.PlayerTeam)
                party = PartyBase.MainParty;

            // Without a party, a SimpleAgentOrigin is used, at the character's level or level 1
            // when there is no character.
            return party != null
                ? new PartyAgentOrigin(party, originCharacter, -1, default(UniqueTroopDescriptor), false, true)
                : new SimpleAgentOrigin(originCharacter, originCharacter?.Level ?? 1, null, default(UniqueTroopDescriptor));
        }

        /// <summary>
        /// Readies a fresh agent to fight at once: visible, alarmed, weapons drawn, with no
        /// scripted target or movement. The speed limit is passed as -1 with isMultiplier false for
        /// both rider and mount before the agent joins the formation.
        /// </summary>
        private static void PrepareSpawnedAgentForCombat(Agent agent, Formation formation,
            bool chargeIfFormationWasEmpty)
        {
            if (agent == null) return;

            agent.FadeIn();
            agent.SetWatchState(Agent.WatchState.Alarmed);
            agent.WieldInitialWeapons(Agent.WeaponWieldActionType.InstantAfterPickUp);
            agent.ClearTargetFrame();
            agent.DisableScriptedMovement();
            agent.DisableScriptedCombatMovement();
            agent.SetMaximumSpeedLimit(-1f, isMultiplier: false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1f, isMultiplier: false);
            AttachAgentToFormation(agent, formation, chargeIfFormationWasEmpty);
        }


        /// <summary>
        /// Matches by reference against the origins of tracked agents in _allClones, so origins of
        /// summoned random heroes return false.
        /// </summary>
        public bool IsOriginFromClone(IAgentOriginBase origin)
        {
            if (origin == null) return false;
            return _allClones.Any(clone => clone?.Origin == origin);
        }

        /// <summary>
        /// Spawns count soldier agents that copy the model agent's body, age, sex, gear and colours
        /// under the given character, and tracks each one in _allClones. Returns only the agents
        /// that actually spawned.
        /// </summary>
        private List<Agent> SpawnClonesAsSoldiers(Agent agentModel, CharacterObject character, Formation formation, int count)
        {
            var spawned = new List<Agent>();
            if (agentModel == null || character == null || count <= 0) return spawned;

            for (var i = 0; i < count; i++)
            {
                var spawnPosition = CalculateSpawnPosition(i, count, agentModel, _defaultFormationName);
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);
                // The model agent's live spawn equipment is preferred; the character's first
                // battle equipment is used only when that yields null. A banner is removed in both
                // cases.
                var equipment = PrepareEquipmentWithoutBanner(agentModel.SpawnEquipment) ??
                                PrepareEquipmentWithoutBanner(character);
                // No horses are spawned in siege missions, even when the model agent is mounted.
                var shouldSpawnMount = agentModel.HasMount && !MissionHelper.IsSiegeMission();
                var agentBuildData = new AgentBuildData(character)
                    .Monster(agentModel.Monster)
                    .BodyProperties(agentModel.BodyPropertiesValue)
                    .Age(Math.Max(18, (int)Math.Round(agentModel.Age)))
                    .IsFemale(agentModel.IsFemale)
                    .Team(agentModel.Team)
                    .Formation(formation)
                    .InitialPosition(ref spawnFrame.origin)
                    .InitialDirection(agentModel.LookDirection.AsVec2.Normalized())
                    .Equipment(equipment)
                    .ClothingColor1(agentModel.ClothingColor1)
                    .ClothingColor2(agentModel.ClothingColor2)
                    .NoHorses(!shouldSpawnMount)
                    .FixedEquipment(true)
                    .Controller(AgentControllerType.AI);

                if (shouldSpawnMount)
                {
                    var mountKey = agentModel.HorseCreationKey;
                    // Without a horse key on the model agent, one is generated from the item in
                    // the ArmorItemEndSlot slot, seeded by the character. With no such item, no
                    // mount key is set.
                    if (string.IsNullOrEmpty(mountKey))
                    {
                        var horseItem = equipment?[EquipmentIndex.ArmorItemEndSlot].Item;
                        if (horseItem != null)
                            mountKey = MountCreationKey.GetRandomMountKeyString(horseItem, character.GetMountKeySeed());
                    }

                    if (!string.IsNullOrEmpty(mountKey))
                        agentBuildData.MountKey(mountKey);
                }

                if (agentModel.Origin?.BattleCombatant is PartyBase party)
                {
                    var descriptor = default(UniqueTroopDescriptor);
                    if (party.MobileParty != null)
                        descriptor = new UniqueTroopDescriptor(FlattenedTroopRoster.GenerateUniqueNoFromParty(party.MobileParty, i));
                    agentBuildData.TroopOrigin(new PartyAgentOrigin(party, character, -1, descriptor, false, true));
                }
                else
                {
                    agentBuildData.TroopOrigin(new SimpleAgentOrigin(character, character.Level, null, default(UniqueTroopDescriptor)));
                }

                try
                {
                    // Taken before the spawn so the new agent isn't counted; see
                    // SpawnSingleHeroAgent.
                    var shouldChargeIfEmpty = formation == null || formation.CountOfUnits <= 0;
                    var spawnedAgent = Mission.SpawnAgent(agentBuildData, false);
                    if (spawnedAgent == null) continue;

                    PrepareSpawnedAgentForCombat(spawnedAgent, formation, shouldChargeIfEmpty);
                    // Soldier copies start at full health, unlike hero copies, which start at 30%.
                    spawnedAgent.Health = spawnedAgent.HealthLimit;
                    spawned.Add(spawnedAgent);
                    _allClones.Add(spawnedAgent);
                }
                catch (Exception e)
                {
                    // A failed spawn is logged and skipped; the loop goes on with the next index.
                    Log.ErrorMessage(
                        new TextObject("{=bl_soldier_clone_failed}Failed to spawn a soldier clone: {ERROR}")
                            .SetTextVariable("ERROR", e.Message)
                            .ToString());
                }
            }

            if (formation != null)
            {
                // With _defaultFormationName set to "Square", this picks the line arrangement,
                // after which the formation is told to form wide.
                var orderEnum = _defaultFormationName == FormationTypes.ShieldWall
                    ? ArrangementOrder.ArrangementOrderShieldWall
                    : ArrangementOrder.ArrangementOrderLine;

                formation.SetArrangementOrder(orderEnum);
                formation.SetFormOrder(FormOrder.FormOrderWide, automaticOffhand: true);
            }

            return spawned;
        }

        /// <summary>
        /// Summons up to count random living lords or wanderers who are not children, not in a map
        /// event, not the model's character and not in the player's party. Candidates are shuffled
        /// with _random before taking count.
        /// </summary>
        private List<Agent> SpawnRandomHeroes(Agent agentModel, Formation formation, int count)
        {
            var spawned = new List<Agent>();
            var sampleHeroes = Hero.AllAliveHeroes
                .Where(h =>
                {
                    if (!h.IsLord && !h.IsWanderer) return false;
                    if (h.IsChild || h.CharacterObject == null || h.PartyBelongedTo?.MapEvent != null ||
                        h.CharacterObject == agentModel.Character) return false;
                    return !PartyBase.MainParty.MemberRoster.Contains(h.CharacterObject);
                })
                .OrderBy(_ => _random.Next())
                .Take(count).ToList();

            // Fewer candidates than count means fewer spawns. With none at all, a red message is
            // shown and an empty list is returned.
            if (sampleHeroes.Count == 0)
            {
                InformationManager.DisplayMessage(new InformationMessage(new TextObject("{=bl_summon_no_hero}No valid random hero is available to summon.").ToString(), Colors.Red));
                return spawned;
            }

            for (var i = 0; i < sampleHeroes.Count; i++)
            {
                var spawnPosition = CalculateSpawnPosition(i, sampleHeroes.Count, agentModel, _defaultFormationName);
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);
                var character = sampleHeroes[i].CharacterObject;
                var agentBuildData = new AgentBuildData(character)
                    .BodyProperties(character.GetBodyPropertiesMax())
                    .Team(agentModel.Team)
                    .Formation(formation)
                    .InitialPosition(ref spawnFrame.origin)
                    .InitialDirection(agentModel.LookDirection.AsVec2.Normalized())
                    .Equipment(character.FirstBattleEquipment)
                    .TroopOrigin(CreateSafeCloneOrigin(character, agentModel, sampleHeroes[i]))
                    .ClothingColor1(character.Culture.Color)
                    .ClothingColor2(character.Culture.Color2)
                    .Controller(AgentControllerType.AI);

                try
                {
                    var shouldChargeIfEmpty = formation == null || formation.CountOfUnits <= 0;
                    var newAgent = Mission.SpawnAgent(agentBuildData, false);
                    if (newAgent == null) continue;

                    PrepareSpawnedAgentForCombat(newAgent, formation, shouldChargeIfEmpty);
                    // Summoned heroes are tracked only in SummonedHeroes. No health is set here,
                    // unlike the two copy methods.
                    SummonedHeroes.Add(newAgent);
                    spawned.Add(newAgent);
                }
                catch (Exception e)
                {
                    Log.ErrorMessage(
                        new TextObject("{=bl_summon_hero_failed}Failed to summon a random hero: {ERROR}")
                            .SetTextVariable("ERROR", e.Message)
                            .ToString());
                }
            }

            return spawned;
        }

        /// <summary>
        /// Places agents in a row across the model's facing, 5 units ahead of it, with 2-unit
        /// spacing centred on the middle index. Example: with 3 agents the side offsets are -2, 0
        /// and +2; with 4 they are -3, -1, +1 and +3.
        /// </summary>
        private Vec3 CalculateSpawnPosition(int index, int totalCount, Agent modelAgent, string formationType)
        {
            var lineSpacing = 2.0f;
            var agentData = modelAgent.Position;
            var lookDir = modelAgent.LookDirection.NormalizedCopy();

            // (-y, x) turns the look direction a quarter turn in the horizontal plane, giving the
            // sideways axis of the row.
            var offsetDir = new Vec3(-lookDir.y, lookDir.x).NormalizedCopy();
            var totalOffset = offsetDir * ((index - (totalCount - 1) / 2f) * lineSpacing);
            return agentData + (lookDir * 5) + totalOffset;
        }

        private HeroCloneInfo GetOrCreateHeroCloneInfo(Hero hero)
        {
            // Keyed by StringId, so a hero seen again later in the mission keeps its existing
            // record and count.
            if (!_heroClones.TryGetValue(hero.StringId, out var info))
            {
                info = new HeroCloneInfo(hero);
                _heroClones[hero.StringId] = info;
            }

            return info;
        }


        /// <summary>
        /// Returns a character copy made once per key with CharacterObject.CreateFrom and cached.
        /// It is renamed to the hero's name, or the source character's name, on every call, cached
        /// or not.
        /// </summary>
        private CharacterObject GetOrCreateSoldierClonePrototype(Hero hero, CharacterObject fallbackCharacter)
        {
            var sourceCharacter = hero?.CharacterObject ?? fallbackCharacter;
            if (sourceCharacter == null) return null;

            // The hero's StringId is preferred so all agents of one hero share one prototype; the
            // character's StringId is used only without a hero.
            var prototypeKey = hero?.StringId ?? sourceCharacter.StringId;
            if (_soldierClonePrototypes.TryGetValue(prototypeKey, out var cachedCharacter))
            {
                SetBasicCharacterName(cachedCharacter, hero?.Name ?? sourceCharacter.Name);
                return cachedCharacter;
            }

            var clonedCharacter = CharacterObject.CreateFrom(sourceCharacter, null);
            SetBasicCharacterName(clonedCharacter, hero?.Name ?? sourceCharacter.Name);
            _soldierClonePrototypes[prototypeKey] = clonedCharacter;
            return clonedCharacter;
        }

        private static void SetBasicCharacterName(CharacterObject character, TextObject name)
        {
            if (character == null || name == null) return;

            // Writes the private _basicName field by reflection. If no such field is found, field
            // is null and the name stays unchanged.
            var field = typeof(BasicCharacterObject).GetField("_basicName",
                BindingFlags.Instance | BindingFlags.NonPublic);
            field?.SetValue(character, name);
        }

        private static bool CloneHotKeyPressed()
        {
            // Reads the key chosen in the CloneKey setting together with the Control check in
            // HotKeyHelper.
            return HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.CloneKey.SelectedValue);
        }

        /// <summary>
        /// Picks a random non-hero soldier from the party's highest tier present. Example: troops
        /// at tiers 3, 5 and 5 leave only the two tier-5 entries, and one is chosen with MBRandom.
        /// </summary>
        private CharacterObject GetRandomTroopToClone(PartyBase party)
        {
            if (party?.MemberRoster == null) return null;

            var highestTierGroup = party.MemberRoster.GetTroopRoster()
                .Where(e => e.Character != null && !e.Character.IsHero && e.Character.IsSoldier)
                .GroupBy(e => e.Character.Tier)
                .OrderByDescending(g => g.Key)
                .FirstOrDefault();

            var validTroops = highestTierGroup?.Select(e => e.Character).ToList();
            if (validTroops == null || validTroops.Count == 0) return null;

            var index = MBRandom.RandomInt(validTroops.Count);
            return validTroops[index];
        }

        /// <summary>
        /// Returns the formation for the player's spawns: the cached one while it is still on the
        /// team. Otherwise it picks the highest-indexed empty formation that is not the player's
        /// and holds no player troop.
        /// </summary>
        private Formation GetPlayerCloneFormation(Agent modelAgent)
        {
            var team = modelAgent.Team ?? Mission.Current.PlayerTeam;
            var mainAgent = Mission.Current?.MainAgent ?? Agent.Main ?? modelAgent;
            var playerFormation = mainAgent.Formation ?? modelAgent.Formation;

            // A cached formation on a different team is dropped, and a new one is chosen from the
            // current team.
            if (_playerCloneFormation != null && _playerCloneFormation.Team == team)
            {
                EnsurePlayerCanCommandFormation(_playerCloneFormation, mainAgent);
                return _playerCloneFormation;
            }

            _playerCloneFormation = team.FormationsIncludingEmpty
                .Where(f => f != playerFormation && f.CountOfUnits <= 0)
                .Where(f => !f.IsPlayerTroopInFormation)
                .OrderByDescending(f => (int)f.FormationIndex)
                .FirstOrDefault();

            if (_playerCloneFormation == null)
            {
                // With no empty formation, the least-populated eligible one is used, ties going to
                // the higher index. After that come the player's own formation, then the team's
                // infantry formation.
                _playerCloneFormation = team.FormationsIncludingEmpty
                    .Where(f => f != playerFormation && !f.IsPlayerTroopInFormation)
                    .OrderBy(f => f.CountOfUnits)
                    .ThenByDescending(f => (int)f.FormationIndex)
                    .FirstOrDefault() ?? playerFormation ?? team.GetFormation(FormationClass.Infantry);
            }

            EnsurePlayerCanCommandFormation(_playerCloneFormation, mainAgent);
            return _playerCloneFormation;
        }

        /// <summary>
        /// Moves the agent into the formation and makes sure the player commands it. A retreat
        /// order is turned into a charge only when the formation was empty before this spawn.
        /// </summary>
        private static void AttachAgentToFormation(Agent agent, Formation formation,
            bool chargeIfFormationWasEmpty = false)
        {
            if (agent == null || formation == null)
                return;

            EnsurePlayerCanCommandFormation(formation, Mission.Current?.MainAgent ?? Agent.Main);

            if (agent.Formation != formation)
                agent.Formation = formation;

            if (chargeIfFormationWasEmpty && formation.GetReadonlyMovementOrderReference().OrderEnum == MovementOrder.MovementOrderEnum.Retreat)
                formation.SetMovementOrder(MovementOrder.MovementOrderCharge);
        }

        /// <summary>
        /// Acts only on player-team formations: the player agent becomes owner, AI control is
        /// switched off, and the team's order controller is owned by the player.
        /// </summary>
        private static void EnsurePlayerCanCommandFormation(Formation formation, Agent playerAgent)
        {
            if (formation == null || playerAgent == null || formation.Team != Mission.Current?.PlayerTeam)
                return;

            formation.PlayerOwner = playerAgent;
            formation.SetControlledByAI(false);
            if (formation.Team.PlayerOrderController != null)
                formation.Team.PlayerOrderController.Owner = playerAgent;
        }
    }
}
