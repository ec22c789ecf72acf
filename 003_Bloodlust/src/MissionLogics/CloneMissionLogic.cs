/*
 * Spawns AI-controlled copies of heroes during a battle and keeps track of them until the mission
 * ends. Each tick a hotkey check tops up the player's clones by one of three methods picked in a
 * dropdown. Once per second the code tops up clones for every other active hero agent. The
 * per-hero records in _heroClones, the _allClones set and the static SummonedHeroes list hold the
 * spawned agents. OnAgentRemoved prunes those collections, fades a hero's clones when the hero
 * leaves, and can credit clone kills to the hero. The spawn paths share helpers for placement and
 * combat readiness, and OnEndMission clears the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BloodLust.helpers;
using BloodLust.mcm;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using TaleWorlds.Library;

namespace BloodLust.MissionLogics
{
    /// <summary>
    /// Mission logic that owns every clone it spawns, through the collections below, for the
    /// lifetime of one mission.
    /// </summary>
    public class CloneMissionLogic : MissionLogic
    {
        #region 字段和属性

        /// <summary>
        /// Due time of the next NPC clone check. OnMissionTick pushes it one second ahead each time
        /// it passes.
        /// </summary>
        private MissionTime _nextCheckTime;
        /// <summary>
        /// One record per hero, keyed by Hero.StringId. Its TotalSpawnedCount is compared with
        /// MissionHelper.GetCloneCount to decide how many more clones to spawn.
        /// </summary>
        private readonly Dictionary<string, HeroCloneInfo> _heroClones = new Dictionary<string, HeroCloneInfo>();
        /// <summary>
        /// Hero clones and soldier clones are added here; summoned random heroes are not.
        /// IsAgentClone, the kill credit check and IsOriginFromClone all read this set.
        /// </summary>
        private readonly HashSet<Agent> _allClones = new HashSet<Agent>();
        /// <summary>
        /// Copies of characters made with CharacterObject.CreateFrom. They are keyed by hero
        /// StringId, or by character StringId when there is no hero, so each source is copied once
        /// per mission.
        /// </summary>
        private readonly Dictionary<string, CharacterObject> _soldierClonePrototypes = new Dictionary<string, CharacterObject>();
        /// <summary>
        /// Static, so it outlives a single logic instance. It is cleared in ResetState when the
        /// mission ends.
        /// </summary>
        public static readonly List<Agent> SummonedHeroes = new List<Agent>();
        /// <summary>
        /// Compared with ShieldWall when the soldier clones' arrangement is chosen. With the Square
        /// default, that check selects the line arrangement.
        /// </summary>
        private readonly string _defaultFormationName = FormationTypes.Square;
        private bool _initialSpawnComplete = false;
        /// <summary>
        /// Shared generator used only to shuffle the candidate heroes in SpawnRandomHeroes.
        /// </summary>
        private static readonly Random _random = new Random();


        #endregion

        #region 任务逻辑生命周期

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            // The whole feature is off when the setting is disabled or the mission is a
            // tournament. Then neither the hotkey nor the periodic check runs.
            if (!BloodLustSettings.Instance.EnableClone || MissionHelper.IsTournamentMission()) return;

            if (!_initialSpawnComplete) _initialSpawnComplete = true;

            // The hotkey is polled every tick, unlike the NPC check, so a press is not missed
            // between one-second checks.
            if (CloneHotKeyPressed()) HandlePlayerClone();

            if (_nextCheckTime.IsPast)
            {
                // The next due time is set before spawning, so a spawn that throws is retried a
                // second later rather than on every tick.
                _nextCheckTime = MissionTime.SecondsFromNow(1.0f);
                try { SpawnNpcClones(); }
                catch (Exception ex) { Log.ErrorMessage($"异常：SpawnNpcClones失败 - {ex.Message}"); }
            }
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            // The clone bookkeeping below runs first, so a removed clone leaves every collection
            // even when kill counting is switched off.
            if (affectedAgent == null) return;

            // 1. 清理NPC分身
            bool isClone = IsAgentClone(affectedAgent) || SummonedHeroes.Contains(affectedAgent);
            // Agents in SummonedHeroes count as clones here, so they are also looked up in the
            // hero records that SpawnPlayerSummonedHeroes added them to.
            if (isClone)
            {
                _allClones.Remove(affectedAgent);
                RemoveAgentFromCloneInfo(affectedAgent);
            }
            else if (affectedAgent.IsHero && affectedAgent.Character != null)
            {
                // 本体英雄离场时，淡出其所有分身
                Hero hero = Helper.GetHero(affectedAgent);
                if (hero != null && _heroClones.TryGetValue(hero.StringId, out var info))
                {
                    // The clones are copied to a list first, so the loop is unaffected if
                    // info.Clones changes while agents fade out.
                    var clonesToRemove = info.Clones.ToList();
                    foreach (var clone in clonesToRemove)
                    {
                        if (clone.IsActive())
                        {
                            clone.FadeOut(true, false);
                        }
                    }
                }
            }
            // This runs for every removed agent, whether it was handled as a clone or not.
            SummonedHeroes.Remove(affectedAgent);

            // 2. 统计击杀（可选）
            if (!BloodLustSettings.Instance.CountCloneKillsAsHeroKills) return;
            if (affectorAgent == null) return;
            // Credit needs the victim to be an enemy of the killer and the killer to be in
            // _allClones. Summoned heroes are never in that set, so their kills are not credited
            // here.
            if (!affectedAgent.IsEnemyOf(affectorAgent) || !IsAgentClone(affectorAgent)) return;

            // Linear search over every hero record to find the one that owns the killing clone.
            var cloneInfo = _heroClones.Values.FirstOrDefault(x => x.Clones.Contains(affectorAgent));
            var hero_ = cloneInfo?.Hero;
            if (hero_ == null) return;

            // Kills are credited only while the dropdown is on index 1, troop clones. Each
            // weapon-type count is 1 or 0 depending on what the killing blow shows.
            if (Helper.CloneMethodsDropdown.SelectedIndex == 1)
        {
                // 使用MissionHelper统一处理击杀（克隆击杀视为本体击杀）
                MissionHelper.AddKillCount(
                    hero_,
                    kills: 1,
                    bowKills: Helper.KillByArrow(killingBlow) ? 1 : 0,
                    crossbowKills: Helper.KillByCrossbow(killingBlow) ? 1 : 0,
                    throwKills: Helper.KillByThrowing(killingBlow) ? 1 : 0,
                    horseKills: Helper.KillByMount(affectorAgent, killingBlow) ? 1 : 0);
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
            // State is reset before the base call, so the static SummonedHeroes list does not
            // carry agents into the next mission.
            ResetState();
            base.OnEndMission();
        }

        #endregion

        #region 状态管理
        /// <summary>
        /// This also clears the static SummonedHeroes list, which is shared by every instance of
        /// this logic.
        /// </summary>
        private void ResetState()
        {
            _heroClones.Clear();
            _allClones.Clear();
            _soldierClonePrototypes.Clear();
            SummonedHeroes.Clear();
            _initialSpawnComplete = false;
        }

        public bool IsAgentClone(Agent agent)
        {
            return agent != null && _allClones.Contains(agent);
        }

        /// <summary>
        /// A clone sits in one hero record, so the search stops at the first match.
        /// </summary>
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
        #endregion

        #region 克隆逻辑核心

        /// <summary>
        /// Tops up the player's clones to the desired total. For example, a desired total of 5 with
        /// 2 already counted spawns 3 more. Once the count reaches the total, further presses do
        /// nothing.
        /// </summary>
        private void HandlePlayerClone()
        {
            var mainAgent = Agent.Main;
            if (mainAgent?.Character == null || !mainAgent.IsActive()) return;

            var hero = Helper.GetHero(mainAgent);
            if (hero == null) return;

            var info = GetOrCreateHeroCloneInfo(hero);
            int desiredTotal = MissionHelper.GetCloneCount(hero);

            if (info.TotalSpawnedCount >= desiredTotal) return;

            int remaining = desiredTotal - info.TotalSpawnedCount;
            int toSpawn = remaining;
            if (toSpawn <= 0) return;

            // The dropdown index picks the method: 0 copies the hero itself, 1 spawns
            // soldier-style copies, and 2 summons other random heroes.
            switch (Helper.CloneMethodsDropdown.SelectedIndex)
            {
                case 0: // 英雄克隆
                    SpawnPlayerHeroClones(mainAgent, info, toSpawn);
                    break;
                case 1: // 部队克隆
                    SpawnPlayerTroopClones(mainAgent, info, toSpawn);
                    break;
                case 2: // 召唤英雄
                    SpawnPlayerSummonedHeroes(mainAgent, info, toSpawn);
                    break;
                default:
                    Log.ErrorMessage($"未知的克隆方法索引：{Helper.CloneMethodsDropdown.SelectedIndex}");
                    break;
            }
        }

        private void SpawnPlayerHeroClones(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent?.Character == null || !mainAgent.IsActive() || count <= 0) return;

            var mainHero = Helper.GetHero(mainAgent);
            if (mainHero == null) return;

            for (int i = 0; i < count; i++)
            {
                var spawnPosition = CalculateSpawnPosition(i, count, mainAgent, _defaultFormationName);
                // Hero clones of the player go into a formation from GetCommandableFormation, so
                // the player can give them orders. SpawnSingleHeroAgent returns null on failure,
                // and nothing is recorded then.
                var clone = SpawnSingleHeroAgent(mainHero, mainAgent, spawnPosition, GetCommandableFormation(mainAgent, mainHero.CharacterObject));
                if (clone != null)
                {
                    info.AddClone(clone);
                    _allClones.Add(clone);
                }
            }
        }

        private void SpawnPlayerTroopClones(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent == null || !mainAgent.IsActive() || count <= 0) return;

            var ownerHero = Helper.GetHero(mainAgent);
            // Troop clones use a renamed copy of the hero's character rather than the hero itself.
            // The copy comes from the cache, or from the agent's character when GetHero returns
            // null.
            var cloneCharacter = GetOrCreateSoldierClonePrototype(ownerHero, mainAgent.Character as CharacterObject);
            if (cloneCharacter == null)
            {
                InformationManager.DisplayMessage(new InformationMessage("没有找到可供克隆的英雄原型。", Colors.Red));
                return;
            }

            // 创建部队克隆
            var formation = GetCommandableFormation(mainAgent, cloneCharacter);
            // SpawnClonesAsSoldiers adds each spawned agent to _allClones itself, so here only the
            // hero record is updated.
            var clones = SpawnClonesAsSoldiers(mainAgent, cloneCharacter, formation, count);
            foreach (var clone in clones)
            {
                info.AddClone(clone);
            }
        }

        private void SpawnPlayerSummonedHeroes(Agent mainAgent, HeroCloneInfo info, int count)
        {
            if (mainAgent == null || info == null || count <= 0) return;
            // 创建召唤英雄分身
            var formation = GetCommandableFormation(mainAgent, mainAgent.Character);
            // Summoned heroes are recorded in SummonedHeroes and in the player's hero record, but
            // not in _allClones.
            var clones = SpawnRandomHeroes(mainAgent, formation, count);
            foreach (var clone in clones)
            {
                info.AddClone(clone);
            }
        }

        /// <summary>
        /// Tops up clones for every active hero agent except the player's. Heroes are
        /// de-duplicated, so a hero is handled once per check even if several of its agents exist.
        /// </summary>
        private void SpawnNpcClones()
        {
            var mainHeroes = Mission.Current.Agents
                .Where(a => a.IsHero && a.IsActive() && a != Agent.Main)
                .Select(Helper.GetHero)
                .Where(h => h != null)
                .Distinct()
                .ToList();

            foreach (var hero in mainHeroes)
            {
                var info = GetOrCreateHeroCloneInfo(hero);
                int desiredTotal = MissionHelper.GetCloneCount(hero);
                if (info.TotalSpawnedCount >= desiredTotal) continue;

                // The first active agent of the hero is used as the model for position, team,
                // clothing and formation.
                var mainAgent = Mission.Current.Agents
                    .FirstOrDefault(a => a.IsHero
                                         && Helper.GetHero(a) == hero
                                         && a.IsActive()
                                         && a.Character != null);
                if (mainAgent == null) continue; // 没有存活本体时跳过

                int total = desiredTotal - info.TotalSpawnedCount;
                for (int i = 0; i < total; i++)
                {
                    var spawnPosition = CalculateSpawnPosition(i, total, mainAgent, _defaultFormationName);
                    // NPC clones join the model agent's own formation instead of a
                    // player-commandable one.
                    var clone = SpawnSingleHeroAgent(hero, mainAgent, spawnPosition, mainAgent.Formation);
                    if (clone != null)
                    {
                        info.AddClone(clone);
                        _allClones.Add(clone);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns one AI copy of a hero beside the model agent, on the model's team. Returns null
        /// when the hero or its character is missing, or when spawning throws.
        /// </summary>
        private Agent SpawnSingleHeroAgent(Hero hero, Agent mainAgent, Vec3 spawnPosition, Formation formation = null)
        {
            if (hero == null || mainAgent == null) return null;
            CharacterObject character = hero.CharacterObject;
            if (character == null) return null;

            try
            {
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);
                Equipment equipment = PrepareEquipmentWithoutBanner(character);
                // The formation is checked before spawning, because the new agent itself raises
                // CountOfUnits. A formation that started empty may get a charge order in
                // AttachAgentToFormation.
                bool chargeIfFormationWasEmpty = formation == null || formation.CountOfUnits <= 0;
                // The troop origin points at the cached renamed copy, not at the hero's own
                // character. The copy gets a horse only when the model agent is mounted.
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
                    .NoHorses(!mainAgent.HasMount) // 如果本体骑马，克隆有马
                    .Controller(AgentControllerType.AI);

                Agent spawned = Mission.SpawnAgent(agentBuildData);
                if (spawned != null)
                {
                    PrepareSpawnedAgentForCombat(spawned, formation, chargeIfFormationWasEmpty);
                    // Hero clones start at 30% of their health limit. For example, a limit of 100
                    // gives 30.
                    spawned.Health = spawned.HealthLimit * 0.3f;
                }
                return spawned;
            }
            catch (Exception ex)
            {
                Log.ErrorMessage($"生成英雄分身失败: {ex.Message}");
                return null;
            }
        }

        private Equipment PrepareEquipmentWithoutBanner(CharacterObject character)
        {
            return PrepareEquipmentWithoutBanner(character?.FirstBattleEquipment);
        }

        /// <summary>
        /// Returns a copy of the equipment with any banner item removed from the extra weapon slot.
        /// A null source returns null.
        /// </summary>
        private Equipment PrepareEquipmentWithoutBanner(Equipment sourceEquipment)
        {
            if (sourceEquipment == null) return null;

            // The working copy is changed, so the character's own battle equipment keeps its
            // banner.
            Equipment equipment = sourceEquipment.Clone(false);
            EquipmentElement banner = equipment[EquipmentIndex.ExtraWeaponSlot];
            if (!banner.IsEmpty && banner.Item != null && banner.Item.IsBannerItem && banner.Item.BannerComponent != null)
            {
                equipment.AddEquipmentToSlotWithoutAgent(EquipmentIndex.ExtraWeaponSlot, EquipmentElement.Invalid);
            }
            return equipment;
        }

        /// <summary>
        /// Builds the troop origin for a spawned copy. It uses the cached renamed character, or the
        /// displayed character when no copy can be made.
        /// </summary>
        private IAgentOriginBase CreateSafeCloneOrigin(CharacterObject displayedCharacter, Agent modelAgent, Hero ownerHero)
        {
            var prototypeCharacter = GetOrCreateSoldierClonePrototype(ownerHero, displayedCharacter) ?? displayedCharacter;
            PartyBase party = modelAgent?.Origin?.BattleCombatant as PartyBase;
            // A model agent with no party origin on the player's team is tied to the main party.
            if (party == null && modelAgent?.Team == Mission.Current?.PlayerTeam)
            {
                party = PartyBase.MainParty;
            }

            if (party != null)
            {
                return new PartyAgentOrigin(party, prototypeCharacter);
            }

            // With no party, a plain origin is used. Its level falls back to 1 when the character
            // is null.
            return new SimpleAgentOrigin(
                prototypeCharacter,
                prototypeCharacter?.Level ?? 1,
                null,
                default(UniqueTroopDescriptor));
        }

        /// <summary>
        /// Makes a new agent visible, alarmed and armed, with its scripted movement turned off. It
        /// then joins the given formation.
        /// </summary>
        private static void PrepareSpawnedAgentForCombat(Agent agent, Formation formation, bool chargeIfFormationWasEmpty)
        {
            if (agent == null) return;

            agent.FadeIn();
            agent.SetWatchState(Agent.WatchState.Alarmed);
            agent.WieldInitialWeapons(Agent.WeaponWieldActionType.InstantAfterPickUp);
            agent.ClearTargetFrame();
            agent.DisableScriptedMovement();
            agent.DisableScriptedCombatMovement();
            agent.SetMaximumSpeedLimit(-1f, false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1f, false);
            AttachAgentToFormation(agent, formation, chargeIfFormationWasEmpty);
        }

        /// <summary>
        /// Matches an origin by reference against every agent in _allClones, one by one. Summoned
        /// heroes never match.
        /// </summary>
        public bool IsOriginFromClone(IAgentOriginBase origin)
        {
            if (origin == null) return false;
            foreach (var clone in _allClones)
            {
                if (clone?.Origin == origin) return true;
            }
            return false;
        }

        /// <summary>
        /// Spawns count soldier-style copies of the model agent and adds each one to _allClones. An
        /// agent that fails to spawn is logged and skipped, so the list can be shorter than count.
        /// </summary>
        private List<Agent> SpawnClonesAsSoldiers(Agent agentModel, CharacterObject character, Formation formation, int count)
        {
            var result = new List<Agent>();
            if (agentModel == null || character == null || count <= 0) return result;

            for (int i = 0; i < count; i++)
            {
                var spawnPosition = CalculateSpawnPosition(i, count, agentModel, _defaultFormationName);
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);

                // The model agent's current spawn equipment is preferred, and the character's
                // first battle equipment is used only when that is null.
                Equipment equipment = PrepareEquipmentWithoutBanner(agentModel.SpawnEquipment)
                                       ?? PrepareEquipmentWithoutBanner(character);

                // Horses are kept only for a mounted model outside sieges.
                bool keepHorses = agentModel.HasMount && !MissionHelper.IsSiegeMission();

                // The copy takes the model's body, sex and clothing colours. Age is rounded and
                // raised to at least 18, so 17.4 becomes 18 and 30.6 becomes 31.
                var buildData = new AgentBuildData(character)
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
                    .NoHorses(!keepHorses)
                    .FixedEquipment(true)
                    .Controller(AgentControllerType.AI);

                if (keepHorses)
                {
                    // The model's own mount key is reused. Without one, a key is made from the
                    // item in the ArmorItemEndSlot slot, seeded by the character.
                    string horseKey = agentModel.HorseCreationKey;
                    if (string.IsNullOrEmpty(horseKey))
                    {
                        ItemObject horseItem = equipment?[EquipmentIndex.ArmorItemEndSlot].Item;
                        if (horseItem != null)
                        {
                            horseKey = MountCreationKey.GetRandomMountKeyString(
                                horseItem,
                                character.GetMountKeySeed());
                        }
                    }
                    if (!string.IsNullOrEmpty(horseKey))
                    {
                        buildData.MountKey(horseKey);
                    }
                }

                // Copies of a party-born model join that party's origin. The loop index i is the
                // seed for a unique troop number when the party is a mobile party.
                var originParty = agentModel.Origin?.BattleCombatant as PartyBase;
                if (originParty != null)
                {
                    var descriptor = default(UniqueTroopDescriptor);
                    if (originParty.MobileParty != null)
                    {
                        descriptor = new UniqueTroopDescriptor(
                            FlattenedTroopRoster.GenerateUniqueNoFromParty(originParty.MobileParty, i));
                    }

                    buildData.TroopOrigin(
                        new PartyAgentOrigin(originParty, character, -1, descriptor, false));
                }
                else
                {
                    buildData.TroopOrigin(
                        new SimpleAgentOrigin(
                            character,
                            character.Level,
                            null,
                            default(UniqueTroopDescriptor)));
                }

                try
                {
                    bool chargeIfFormationWasEmpty = formation == null || formation.CountOfUnits <= 0;
                    Agent spawned = Mission.SpawnAgent(buildData);
                    if (spawned != null)
                    {
                        PrepareSpawnedAgentForCombat(spawned, formation, chargeIfFormationWasEmpty);
                        // Soldier clones start at full health, unlike hero clones.
                        spawned.Health = spawned.HealthLimit;
                        result.Add(spawned);
                        _allClones.Add(spawned);
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage($"生成士兵克隆失败: {ex.Message}");
                }
            }

            // 应用编队设置
            if (formation != null)
            {
                // The arrangement is applied once, after the loop, to the formation all copies
                // joined.
                var arrangement = _defaultFormationName == FormationTypes.ShieldWall ? ArrangementOrder.ArrangementOrderShieldWall : ArrangementOrder.ArrangementOrderLine;
                formation.SetArrangementOrder(arrangement);
                formation.SetFormOrder(FormOrder.FormOrderWide, true);
            }

            return result;
        }

        /// <summary>
        /// Summons up to count other alive lords or wanderers who are adults, are not in a map
        /// event and are not in the player's party. The shuffle and Take can return fewer heroes
        /// than requested.
        /// </summary>
        private List<Agent> SpawnRandomHeroes(Agent agentModel, Formation formation, int count)
        {
            var result = new List<Agent>();
            var heroes = Hero.AllAliveHeroes
                .Where(h => (h.IsLord || h.IsWanderer)
                            && !h.IsChild
                            && h.CharacterObject != null
                            && h.PartyBelongedTo?.MapEvent == null
                            && h.CharacterObject != agentModel.Character
                            && !PartyBase.MainParty.MemberRoster.Contains(h.CharacterObject)) // 排除玩家同队英雄
                .OrderBy(_ => _random.Next())
                .Take(count)
                .ToList();

            if (heroes.Count == 0)
            {
                InformationManager.DisplayMessage(new InformationMessage("没有找到可以召唤的有效随机英雄。", Colors.Red));
                return result;
            }

            for (int i = 0; i < heroes.Count; i++)
            {
                // Positions are spread over the number of heroes actually found, not the requested
                // count.
                var spawnPosition = CalculateSpawnPosition(i, heroes.Count, agentModel, _defaultFormationName);
                var spawnFrame = new MatrixFrame(Mat3.Identity, spawnPosition);

                var character = heroes[i].CharacterObject;
                // Summoned heroes use their own battle equipment and culture colours, and their
                // health is left as spawned.
                var buildData = new AgentBuildData(character)
                    .BodyProperties(character.GetBodyPropertiesMax())
                    .Team(agentModel.Team)
                    .Formation(formation)
                    .InitialPosition(ref spawnFrame.origin)
                    .InitialDirection(agentModel.LookDirection.AsVec2.Normalized())
                    .Equipment(character.FirstBattleEquipment)
                    .TroopOrigin(CreateSafeCloneOrigin(character, agentModel, heroes[i]))
                    .ClothingColor1(character.Culture.Color)
                    .ClothingColor2(character.Culture.Color2)
                    .Controller(AgentControllerType.AI);

                try
                {
                    bool chargeIfFormationWasEmpty = formation == null || formation.CountOfUnits <= 0;
                    Agent spawned = Mission.SpawnAgent(buildData);
                    if (spawned != null)
                    {
                        PrepareSpawnedAgentForCombat(spawned, formation, chargeIfFormationWasEmpty);
                        SummonedHeroes.Add(spawned);
                        result.Add(spawned);
                    }
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage($"召唤随机英雄失败: {ex.Message}");
                }
            }
            return result;
        }

        /// <summary>
        /// Places clone index ahead of the model and offsets it sideways, centred on the model.
        /// With 3 clones the offsets are -2, 0 and +2. With 4 they are -3, -1, 1 and 3. Every clone
        /// is 5 units along the look direction, which includes its vertical part.
        /// </summary>
        private Vec3 CalculateSpawnPosition(int index, int totalCount, Agent modelAgent, string formationType)
        {
            const float spacing = 2f; // 每个分身之间的横向间距
            Vec3 basePosition = modelAgent.Position; // 本体位置
            Vec3 lookDirection = modelAgent.LookDirection.NormalizedCopy();

            // The look direction is rotated a quarter turn in the horizontal plane, giving the
            // sideways axis for the spacing.
            Vec3 rightDirection = new Vec3(-lookDirection.y, lookDirection.x, 0f).NormalizedCopy();

            return basePosition + lookDirection * 5f + rightDirection * ((index - (totalCount - 1) / 2f) * spacing);
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// Callers pass a non-null hero. A record is created on first use and then reused for the
        /// rest of the mission.
        /// </summary>
        private HeroCloneInfo GetOrCreateHeroCloneInfo(Hero hero)
        {
            if (!_heroClones.TryGetValue(hero.StringId, out var info))
            {
                info = new HeroCloneInfo(hero);
                _heroClones[hero.StringId] = info;
            }
            return info;
        }

        /// <summary>
        /// Makes or reuses a copy of the hero's character, or of the fallback when there is no
        /// hero. Returns null only when both are null.
        /// </summary>
        private CharacterObject GetOrCreateSoldierClonePrototype(Hero hero, CharacterObject fallbackCharacter)
        {
            CharacterObject sourceCharacter = hero?.CharacterObject ?? fallbackCharacter;
            if (sourceCharacter == null) return null;

            string key = hero?.StringId ?? sourceCharacter.StringId;
            if (_soldierClonePrototypes.TryGetValue(key, out var cached))
            {
                // The name is set again on every cache hit, so the copy follows the current hero
                // name.
                SetBasicCharacterName(cached, hero?.Name ?? sourceCharacter.Name);
                return cached;
            }

            var prototype = CharacterObject.CreateFrom(sourceCharacter);
            SetBasicCharacterName(prototype, hero?.Name ?? sourceCharacter.Name);
            _soldierClonePrototypes[key] = prototype;
            return prototype;
        }

        /// <summary>
        /// Writes the private _basicName field by reflection. If the field is not found, the call
        /// does nothing.
        /// </summary>
        private static void SetBasicCharacterName(CharacterObject character, TextObject name)
        {
            if (character == null || name == null) return;
            typeof(BasicCharacterObject)
                .GetField("_basicName", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.SetValue(character, name);
        }

        private static bool CloneHotKeyPressed()
        {
            return HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.CloneKey.SelectedValue);
        }

        /// <summary>
        /// Picks a random non-hero soldier from the party's highest tier. For example, with roster
        /// entries of tiers 3, 5 and 5, one of the two tier-5 entries is chosen. Returns null when
        /// none qualify.
        /// </summary>
        private CharacterObject GetRandomTroopToClone(PartyBase party)
        {
            if (party?.MemberRoster == null) return null;
            var validTroops = party.MemberRoster.GetTroopRoster()
                .Where(e => e.Character != null && !e.Character.IsHero && e.Character.IsSoldier)
                .GroupBy(e => e.Character.Tier)
                .OrderByDescending(g => g.Key)
                .FirstOrDefault()?.Select(e => e.Character).ToList();

            if (validTroops == null || validTroops.Count == 0) return null;
            int index = MBRandom.RandomInt(validTroops.Count);
            return validTroops[index];
        }

        /// <summary>
        /// Picks a formation in a fixed order of preference. On the player's team that order is:
        /// the largest non-empty formation owned by the player and without the player in it, then
        /// the largest such formation not AI-controlled, then an empty formation of the clone's
        /// troop class, then any empty formation. After that it tries the model's own formation,
        /// then the largest non-empty formation not AI-controlled, and last the formation with the
        /// fewest units. Each pick is handed to the player.
        /// </summary>
        private static Formation GetCommandableFormation(Agent modelAgent, BasicCharacterObject cloneCharacter = null)
        {
            var team = modelAgent.Team ?? Mission.Current.PlayerTeam;
            var playerAgent = Mission.Current?.MainAgent ?? Agent.Main;

            if (team == Mission.Current?.PlayerTeam)
            {
                var playerFormation = team.FormationsIncludingEmpty
                    .Where(f => f.PlayerOwner == playerAgent && !f.IsPlayerTroopInFormation && f.CountOfUnits > 0)
                    .OrderByDescending(f => f.CountOfUnits)
                    .FirstOrDefault();
                if (playerFormation != null)
                {
                    EnsurePlayerCanCommandFormation(playerFormation, playerAgent);
                    return playerFormation;
                }

                var idlePlayerFormation = team.FormationsIncludingEmpty
                    .Where(f => !f.IsAIControlled && !f.IsPlayerTroopInFormation && f.CountOfUnits > 0)
                    .OrderByDescending(f => f.CountOfUnits)
                    .FirstOrDefault();
                if (idlePlayerFormation != null)
                {
                    EnsurePlayerCanCommandFormation(idlePlayerFormation, playerAgent);
                    return idlePlayerFormation;
                }

                var troopClass = FormationClass.Infantry;
                try
                {
                    if (cloneCharacter != null)
                    {
                        // If the troop class lookup throws, the clone falls back to infantry.
                        troopClass = Mission.Current.GetAgentTroopClass(team.Side, cloneCharacter).DefaultClass();
                    }
                }
                catch
                {
                    troopClass = FormationClass.Infantry;
                }

                var formation = team.GetFormation(troopClass);
                if (formation != null && formation.CountOfUnits <= 0 && !formation.IsPlayerTroopInFormation)
                {
                    EnsurePlayerCanCommandFormation(formation, playerAgent);
                    return formation;
                }

                var emptyPlayerFormation = team.FormationsIncludingEmpty
                    .FirstOrDefault(f => f.CountOfUnits <= 0 && !f.IsPlayerTroopInFormation);
                if (emptyPlayerFormation != null)
                {
                    EnsurePlayerCanCommandFormation(emptyPlayerFormation, playerAgent);
                    return emptyPlayerFormation;
                }
            }

            // Teams other than the player's skip the steps above and start here.
            if (modelAgent.Formation != null)
            {
                EnsurePlayerCanCommandFormation(modelAgent.Formation, playerAgent);
                return modelAgent.Formation;
            }

            var activeFormation = team.FormationsIncludingEmpty
                .Where(f => !f.IsAIControlled && f.CountOfUnits > 0)
                .OrderByDescending(f => f.CountOfUnits)
                .FirstOrDefault();

            if (activeFormation != null)
            {
                EnsurePlayerCanCommandFormation(activeFormation, playerAgent);
                return activeFormation;
            }

            // FirstOrDefault can yield null here. EnsurePlayerCanCommandFormation returns early on
            // null.
            var fallback = team.FormationsIncludingEmpty.OrderBy(f => f.CountOfUnits).FirstOrDefault();
            EnsurePlayerCanCommandFormation(fallback, playerAgent);
            return fallback;
        }

        /// <summary>
        /// Does nothing without an agent or formation. An assigned formation is given to the player
        /// first.
        /// </summary>
        private static void AttachAgentToFormation(Agent agent, Formation formation, bool chargeIfFormationWasEmpty = false)
        {
            if (agent == null || formation == null) return;
            EnsurePlayerCanCommandFormation(formation, Mission.Current?.MainAgent ?? Agent.Main);
            if (agent.Formation != formation)
            {
                agent.Formation = formation;
            }

            // A retreat order is replaced by a charge only when the formation was empty before
            // this spawn. Formations that already had units keep their orders.
            if (chargeIfFormationWasEmpty
                && formation.GetReadonlyMovementOrderReference().OrderEnum == MovementOrder.MovementOrderEnum.Retreat)
            {
                formation.SetMovementOrder(MovementOrder.MovementOrderCharge);
            }
        }

        /// <summary>
        /// Acts only on formations of the player's team. It makes the player the owner, turns off
        /// AI control, and gives the team's order controller to the player.
        /// </summary>
        private static void EnsurePlayerCanCommandFormation(Formation formation, Agent playerAgent)
        {
            if (formation == null || playerAgent == null || formation.Team != Mission.Current?.PlayerTeam) return;

            formation.PlayerOwner = playerAgent;
            formation.SetControlledByAI(false, false);
            if (formation.Team.PlayerOrderController != null)
            {
                formation.Team.PlayerOrderController.Owner = playerAgent;
            }
        }
        #endregion

        /// <summary>
        /// Formation names. Only Square, the default, and ShieldWall, in the arrangement check, are
        /// read by the logic above.
        /// </summary>
        public static class FormationTypes
        {
            public const string ShieldWall = "盾墙";
            public const string Line = "线阵";
            public const string Circle = "圆阵";
            public const string Square = "方阵";
            public const string Scatter = "分散";
        }
    }
}
