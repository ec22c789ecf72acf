/*
 * Lets the player take over a different agent during a battle mission. Hotkeys polled each tick
 * open a selection dialog listing eligible companion or summoned heroes, own-party soldiers or
 * enemy soldiers, and the death of the player's body can open a combined hero-and-soldier list.
 * The chosen row reaches SwitchPlayerControl, which returns the released body and every earlier
 * controlled body to AI, moves PlayerTeam and MainAgent to the new agent, prepares it for player
 * input, retargets follow orders and reassigns formation command. The shared state is
 * _previousControlledAgents, which collects every agent released or taken over and is pruned as
 * those agents die or leave. Release to AI happens before MainAgent changes, and command
 * assignment runs last so it sees the new team and formation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.MissionLogics;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    public class SwitchCharacterMissionLogic : MissionLogic
    {
        /// <summary>
        /// Holds every agent the player has given up or taken over in this mission, so each later
        /// switch can push all of them back to AI. Entries leave only when the agent is removed,
        /// when it is found not live during a restore pass, or when the behaviour is removed.
        /// </summary>
        private readonly HashSet<Agent> _previousControlledAgents = new HashSet<Agent>();

        /// <summary>
        /// Subscribes to main-agent changes so order control is also reassigned when MainAgent is
        /// set outside this class; OnRemoveBehavior holds the matching unsubscribe.
        /// </summary>
        public override void OnBehaviorInitialize()
        {
            base.OnBehaviorInitialize();
            if (Mission is not null)
            {
                Mission.OnMainAgentChanged += OnMainAgentChanged;
            }
        }

        public override void OnRemoveBehavior()
        {
            if (Mission is not null)
            {
                Mission.OnMainAgentChanged -= OnMainAgentChanged;
            }

            // Drops the held agent references so none of them outlive the mission behaviour.
            _previousControlledAgents.Clear();
            base.OnRemoveBehavior();
        }

        /// <summary>
        /// Gives order control to the new main agent, but only when it exists and belongs to the
        /// current player team; otherwise nothing is changed.
        /// </summary>
        private void OnMainAgentChanged(Agent oldAgent)
        {
            var playerAgent = Mission?.MainAgent;
            var playerTeam = Mission?.PlayerTeam;
            if (playerAgent is null || playerTeam is null || playerAgent.Team != playerTeam)
            {
                return;
            }

            AssignPlayerCommand(playerTeam, playerAgent);
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            // Removes the agent from the tracking set first, whatever the removal reason, so the
            // set does not keep references to agents that are gone.
            _previousControlledAgents.Remove(affectedAgent);

            // The death switch opens only when the removed agent is the player's body and both the
            // hero-change and dead-change settings are on. Exceptions are logged so a failed
            // dialog does not break the removal callback.
            if (Mission.MainAgent == affectedAgent && BloodLustSettings.Instance.EnableHeroChange && BloodLustSettings.Instance.EnableDeadChange)
            {
                try
                {
                    ShowDeathSwitchSelectionInquiry(affectedAgent);
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);

            // EnableHeroChange gates all three hotkeys, so turning it off disables soldier and
            // enemy switching as well.
            if (!BloodLustSettings.Instance.EnableHeroChange)
            {
                return;
            }

            // At most one dialog opens per tick: the hero key is checked first, then the soldier
            // key, then the enemy key, and each handled branch returns.
            if (SwitchHeroKeyPressed())
            {
                try
                {
                    ShowHeroSelectionInquiry();
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
                return;
            }

            // Soldier switching needs its own setting on top of EnableHeroChange.
            if (BloodLustSettings.Instance.EnableSwitchToSoldier && SwitchSoldierKeyPressed())
            {
                try
                {
                    ShowSoldierSelectionInquiry();
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
                return;
            }

            // Enemy control needs both EnableSwitchToSoldier and EnableControlEnemy.
            if (BloodLustSettings.Instance.EnableSwitchToSoldier && BloodLustSettings.Instance.EnableControlEnemy && SwitchEnemyKeyPressed())
            {
                try
                {
                    ShowEnemySelectionInquiry();
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Accepts a living hero that is not the current body and not a clone, and that is either a
        /// player clan companion or listed among the summoned heroes.
        /// </summary>
        private bool IsValidHeroToSwitch(Agent agent)
        {
            if (agent == null || !agent.IsHero || agent == Mission.MainAgent || agent.Health <= 0.0f || IsDoppelganger(agent))
            {
                return false;
            }

            var hero = Helper.GetHero(agent);
            return Helper.IsPlayerClanCompanion(hero) || IsSummonedHero(agent);
        }

        /// <summary>
        /// Accepts living non-hero humans whose origin combatant is the main party, so allied
        /// troops from other parties and non-human agents such as mounts are excluded.
        /// </summary>
        private bool IsValidSoldierToSwitch(Agent agent)
        {
            if (agent == null || agent.IsHero || agent == Mission.MainAgent || agent.Health <= 0.0f || IsDoppelganger(agent))
            {
                return false;
            }

            return agent.IsHuman && agent.Origin?.BattleCombatant == PartyBase.MainParty;
        }

        /// <summary>
        /// Accepts living non-hero humans on any team hostile to the player team.
        /// </summary>
        private bool IsValidEnemyToSwitch(Agent agent)
        {
            if (agent is null || agent.IsHero || agent == Mission.MainAgent || agent.Health <= 0.0f || IsDoppelganger(agent))
            {
                return false;
            }
            return agent.IsHuman && agent.Team != null && agent.Team.IsEnemyOf(Mission.PlayerTeam);
        }

        private bool IsSummonedHero(Agent agent)
        {
            // SummonedHeroes is read as a static collection on CloneMissionLogic; when it is null,
            // no agent counts as summoned.
            var summonedHeroes = BloodLust.MissionLogics.CloneMissionLogic.SummonedHeroes;
            return summonedHeroes is not null && summonedHeroes.Contains(agent);
        }

        private bool IsDoppelganger(Agent agent)
        {
            // When the current mission has no CloneMissionLogic, no agent counts as a clone.
            var cloneMissionLogic = Mission.Current.GetMissionBehavior<CloneMissionLogic>();
            return cloneMissionLogic is not null && cloneMissionLogic.IsAgentClone(agent);
        }

        private bool SwitchHeroKeyPressed()
        {
            // Each switch key requires Control held together with the key configured in
            // HotKeyHelper.
            return HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.SwitchHeroKey.SelectedValue);
        }

        private bool SwitchSoldierKeyPressed()
        {
            return HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.SwitchSoldierKey.SelectedValue);
        }

        private bool SwitchEnemyKeyPressed()
        {
            return HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.SwitchEnemyKey.SelectedValue);
        }

        private void ShowHeroSelectionInquiry()
        {
            // Candidates come only from the player team's active agents. An empty list shows a red
            // message instead of an empty dialog, and heroes are listed one row each rather than
            // grouped.
            var validHeroes = Mission.Current.PlayerTeam.ActiveAgents
                .Where(IsValidHeroToSwitch)
                .ToList();

            if (!validHeroes.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitcheableHero.ToString(), Colors.Red));
                return;
            }

            var elements = validHeroes.Select(agent => new InquiryElement(
                agent,
                agent.Name,
                new CharacterImageIdentifier(CharacterCode.CreateFrom(agent.Character)),
                true,
                Helper.GetHint(agent)
            )).ToList();

            ShowInquiry(elements, SwitchTextConstants.SwitchHeroTitle.ToString(), SwitchTextConstants.ChangeHeroDetail.ToString());
        }

        private void ShowSoldierSelectionInquiry()
        {
            var validSoldiers = Mission.Current.PlayerTeam.ActiveAgents
                .Where(IsValidSoldierToSwitch)
                .ToList();

            if (!validSoldiers.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitcheableSoldier.ToString(), Colors.Red));
                return;
            }

            // Soldiers are grouped by troop type, so a large army yields one row per type rather
            // than one per agent.
            var elements = GetGroupedSoldierInquiryElements(validSoldiers);
            ShowInquiry(elements, SwitchTextConstants.SwitchSoldierTitle.ToString(), SwitchTextConstants.SwitchSoldierDetail.ToString());
        }

        /// <summary>
        /// Built after the player's body is removed. It lists heroes under one header and grouped
        /// soldiers under another, leaving out a header whose group is empty.
        /// </summary>
        private void ShowDeathSwitchSelectionInquiry(Agent oldAgent)
        {
            var validHeroes = Mission.Current.PlayerTeam.ActiveAgents
                .Where(IsValidHeroToSwitch)
                .ToList();

            var validSoldiers = Mission.Current.PlayerTeam.ActiveAgents
                .Where(IsValidSoldierToSwitch)
                .ToList();

            if (!validHeroes.Any() && !validSoldiers.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitchableUnit.ToString(), Colors.Red));
                return;
            }

            var elements = new List<InquiryElement>();

            if (validHeroes.Any())
            {
                elements.Add(CreateHeaderElement(SwitchTextConstants.DeathSwitchHeroHeader.ToString()));
                elements.AddRange(validHeroes.Select(agent => new InquiryElement(
                    agent,
                    agent.Name,
                    new CharacterImageIdentifier(CharacterCode.CreateFrom(agent.Character)),
                    true,
                    Helper.GetHint(agent)
                )));
            }

            if (validSoldiers.Any())
            {
                elements.Add(CreateHeaderElement(SwitchTextConstants.DeathSwitchSoldierHeader.ToString()));
                elements.AddRange(GetGroupedSoldierInquiryElements(validSoldiers));
            }

            // Unlike ShowInquiry, the exit option is hidden and exactly one row must be picked;
            // the callback releases the dead agent captured here, because MainAgent no longer
            // points to it.
            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    SwitchTextConstants.DeathSwitchTitle.ToString(),
                    SwitchTextConstants.DeathSwitchDetail.ToString(),
                    elements,
                    false,
                    1,
                    1,
                    SwitchTextConstants.ChangeRoleDone.ToString(),
                    "",
                    selectedElements => SwitchPlayerControlToSelectedAgent(selectedElements, oldAgent),
                    null
                ),
                true
            );
        }

        private void ShowEnemySelectionInquiry()
        {
            // Collects from every team hostile to the player, so a battle with several enemy teams
            // offers soldiers from all of them.
            var validEnemies = new List<Agent>();

            // 遍历所有队伍
            foreach (var team in Mission.Current.Teams)
            {
                // 如果该队伍是敌对方，则添加其活跃角色
                if (team.IsEnemyOf(Mission.PlayerTeam))
                {
                    validEnemies.AddRange(team.ActiveAgents.Where(IsValidEnemyToSwitch));
                }
            }

            if (!validEnemies.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage("未找到可切换的敌方士兵！", Colors.Red));
                return;
            }

            // 分组敌人，与盟友的逻辑一致
            var elements = GetGroupedSoldierInquiryElements(validEnemies);
            // Uses literal title and detail text instead of SwitchTextConstants entries.
            ShowInquiry(elements, "选择敌方单位", "请选择要控制的敌方士兵：");
        }

        private List<InquiryElement> GetGroupedSoldierInquiryElements(List<Agent> soldiers)
        {
            // Groups by Character. Each row's identifier is the healthiest agent of that type and
            // its label is the type name followed by the count. Example: three agents of one type
            // with health 40, 90 and 65 become one row "Name x 3" that switches to the agent with
            // 90.
            return soldiers
                .GroupBy(s => s.Character)
                .Select(group =>
                {
                    var agent = group.OrderByDescending(agent => agent.Health).First();
                    var count = group.Count();
                    var name = $"{group.Key.Name} x {count}";
                    return new InquiryElement(
                        agent,
                        name,
                        new CharacterImageIdentifier(CharacterCode.CreateFrom(agent.Character)),
                        true,
                        Helper.GetHint(agent)
                    );
                })
                .ToList();
        }

        private static InquiryElement CreateHeaderElement(string title)
        {
            // Header rows have no identifier or image and are disabled, so they cannot be chosen;
            // the title doubles as the hint.
            return new InquiryElement(
                null,
                title,
                null,
                false,
                title
            );
        }

        private void ShowInquiry(List<InquiryElement> elements, string title, string detail)
        {
            // Shared dialog for the hero, soldier and enemy lists: exit shown, exactly one choice,
            // and a callback that releases whatever MainAgent is at confirmation time.
            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    title,
                    detail,
                    elements,
                    true,
                    1,
                    1,
                    SwitchTextConstants.ChangeRoleDone.ToString(),
                    "",
                    SwitchPlayerControlToSelectedAgent,
                    null
                ),
                true
            );
        }

        private void SwitchPlayerControlToSelectedAgent(List<InquiryElement> elements)
        {
            // The agent to release is looked up when the player confirms, not when the dialog
            // opened.
            SwitchPlayerControlToSelectedAgent(elements, Mission.MainAgent);
        }

        private void SwitchPlayerControlToSelectedAgent(List<InquiryElement> elements, Agent oldAgent)
        {
            // Only the first selected element is used.
            if (elements == null || !elements.Any())
            {
                return;
            }

            var newAgent = elements.First().Identifier as Agent;
            // Rejects an agent that died or left while the dialog was open; an element with a
            // non-agent or null identifier also lands here and is named "unknown".
            if (!IsLiveAgent(newAgent))
            {
                var messageHint = SwitchTextConstants.CanNotSwitchToHero;
                messageHint.SetTextVariable("heroName", newAgent?.Name ?? "unknown");
                InformationManager.DisplayMessage(new InformationMessage(messageHint.ToString(), Colors.Red));
                return;
            }

            SwitchPlayerControl(oldAgent, newAgent);
        }

        private void SwitchPlayerControl(Agent oldAgent, Agent newAgent)
        {
            // Repeats the live check because this is the point where control actually changes, and
            // requires a team so PlayerTeam can be set.
            if (!IsLiveAgent(newAgent) || newAgent.Team is null)
            {
                return;
            }

            try
            {
                var mission = Mission.Current ?? Mission;
                // Without an old agent, the current main agent is the one released; choosing the
                // body already controlled does nothing.
                var releasedAgent = oldAgent ?? mission.MainAgent;
                if (releasedAgent == newAgent)
                {
                    return;
                }

                // With no released agent, the player team stands in as the old team so the
                // same-team tests below still work.
                var oldTeam = releasedAgent?.Team ?? mission.PlayerTeam;
                var newTeam = newAgent.Team;
                // Both formations are captured before any change, because releasing to AI can move
                // the released agent into another formation.
                var oldFormation = releasedAgent?.Formation;
                var newFormation = newAgent.Formation;

                // Both agents are tracked before restoring. RestoreAgentToAi skips newAgent, and
                // the later pass skips the new agent and the one just released, so no agent is
                // reset twice in one switch.
                TrackControlledAgent(releasedAgent);
                TrackControlledAgent(newAgent);
                RestoreAgentToAi(releasedAgent, newAgent);
                RestorePreviouslyControlledAgents(newAgent, releasedAgent);

                // Taking over an agent of another team, such as an enemy, moves PlayerTeam to that
                // team.
                if (oldTeam != newTeam)
                {
                    mission.PlayerTeam = newTeam;
                }

                if (mission.MainAgent != newAgent)
                {
                    mission.MainAgent = newAgent;
                }

                // Runs after MainAgent points at the new agent, so the agent is prepared while it
                // is already the player's body.
                PrepareAgentForPlayerControl(newAgent);
                // Follow orders are retargeted only within one team; after a move to another team,
                // the old team's formations keep their orders unchanged.
                if (oldTeam == newTeam)
                {
                    RetargetFollowOrders(oldTeam, releasedAgent, newAgent);
                }
                // The old formation is always refreshed, and the new one only when it differs, so
                // a shared formation is recomputed once.
                RefreshFormation(oldFormation);
                if (newFormation != oldFormation)
                {
                    RefreshFormation(newFormation);
                }
                // Command is assigned last, after team, main agent and formations are settled.
                AssignPlayerCommand(newTeam, newAgent);

                DisplaySwitchMessage(newAgent);
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
            }
        }

        private void TrackControlledAgent(Agent agent)
        {
            // A null old agent is skipped so the set holds only real agents.
            if (agent is not null)
            {
                _previousControlledAgents.Add(agent);
            }
        }

        private void RestorePreviouslyControlledAgents(Agent currentPlayerAgent, Agent alreadyRestoredAgent)
        {
            // Iterates a copy because entries are removed inside the loop.
            foreach (var previousAgent in _previousControlledAgents.ToList())
            {
                if (!IsLiveAgent(previousAgent))
                {
                    _previousControlledAgents.Remove(previousAgent);
                    continue;
                }

                if (previousAgent == currentPlayerAgent || previousAgent == alreadyRestoredAgent)
                {
                    continue;
                }

                RestoreAgentToAi(previousAgent, currentPlayerAgent);
            }
        }

        private static bool IsLiveAgent(Agent agent)
        {
            // Live means not null, active and with health above zero.
            return agent != null && agent.IsActive() && agent.Health > 0.0f;
        }

        /// <summary>
        /// Does nothing for dead agents or the current player body. Order of steps: object use and
        /// scripted state are cleared first, then the controller becomes AI, then speed, formation
        /// and orders are set, and finally AI behaviour is reselected.
        /// </summary>
        private static void RestoreAgentToAi(Agent agent, Agent currentPlayerAgent)
        {
            if (!IsLiveAgent(agent) || agent == currentPlayerAgent)
            {
                return;
            }

            StopAgentObjectInteractions(agent);
            ClearAgentScriptedState(agent);

            if (agent.Controller != AgentControllerType.AI)
            {
                agent.Controller = AgentControllerType.AI;
            }

            // Only the player's body should lead formations remotely, so a released agent loses
            // that ability and may detach from its formation again.
            agent.SetCanLeadFormationsRemotely(false);
            agent.SetDetachableFromFormation(true);
            // Forces running and clears speed caps on both rider and mount.
            ForceRun(agent);
            agent.SetMaximumSpeedLimit(-1.0f, false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1.0f, false);
            ForceRun(agent.MountAgent);
            ReinitializeAiComponents(agent);

            // Runs before Formation is read below, because it may move the agent out of a special
            // formation.
            EnsureReleasedAgentHasCombatFormation(agent);
            var currentFormation = agent.Formation;
            if (currentFormation != null)
            {
                // Reattaches to the formation, copies its riding order, recomputes it, and then
                // runs its current movement order for this agent.
                agent.TryAttachToFormation();
                agent.SetRidingOrder(currentFormation.RidingOrder.OrderEnum);
                RefreshFormation(currentFormation);
                ApplyCurrentFormationOrderToAgent(agent);
            }

            if (agent.IsPaused)
            {
                agent.SetIsAIPaused(false);
            }

            // Alarmed watch state plus the forced cache update and behaviour selection make the AI
            // react at once instead of waiting for its next cycle.
            agent.SetWatchState(Agent.WatchState.Alarmed);
            agent.ForceUpdateCachedAndFormationValues(false, false);
            agent.ForceAiBehaviorSelection();
        }

        private static void EnsureReleasedAgentHasCombatFormation(Agent agent)
        {
            var currentFormation = agent.Formation;
            // Only agents in a special formation, meaning an index at or above
            // NumberOfRegularFormations, are moved; agents in regular formations keep theirs.
            if (agent.Team is null || currentFormation is null || !IsSpecialFormation(currentFormation))
            {
                return;
            }

            var destinationFormation = FindCombatFormationForReleasedAgent(agent);
            if (destinationFormation is null || destinationFormation == currentFormation)
            {
                return;
            }

            // Read before the agent joins, so the result reflects the team's other formations.
            var hasChargingFormation = AnyRegularFormationIsCharging(agent.Team);
            // An empty destination is first positioned at the agent so it does not form up
            // somewhere distant.
            if (destinationFormation.CountOfUnits == 0)
            {
                destinationFormation.SetPositioning(agent.GetWorldPosition(), agent.LookDirection.AsVec2);
            }

            agent.Formation = destinationFormation;

            // If any regular formation is charging, the destination charges too; otherwise a
            // stopped destination gets a move order to the agent's position so it does not stand
            // idle.
            if (hasChargingFormation || destinationFormation.GetReadonlyMovementOrderReference().OrderEnum == MovementOrder.MovementOrderEnum.Stop)
            {
                destinationFormation.SetMovementOrder(
                    hasChargingFormation ? MovementOrder.MovementOrderCharge : MovementOrder.MovementOrderMove(agent.GetWorldPosition()));
            }
        }

        /// <summary>
        /// Choice order: the preferred class formation if it has units, then the first regular
        /// formation already charging, then the preferred formation even if empty, then the largest
        /// regular formation. Example: a mounted archer whose HorseArcher formation is empty while
        /// Infantry is charging goes to Infantry.
        /// </summary>
        private static Formation FindCombatFormationForReleasedAgent(Agent agent)
        {
            if (agent.Team is null)
            {
                return null;
            }

            var preferredFormationClass = GetPreferredFormationClass(agent);
            var preferredFormation = agent.Team.GetFormation(preferredFormationClass);
            if (IsRegularFormation(preferredFormation) && preferredFormation.CountOfUnits > 0)
            {
                return preferredFormation;
            }

            var chargingFormation = agent.Team.FormationsIncludingEmpty
                .Where(IsRegularFormation)
                .FirstOrDefault(IsChargingFormation);
            if (chargingFormation is not null)
            {
                return chargingFormation;
            }

            if (IsRegularFormation(preferredFormation))
            {
                return preferredFormation;
            }

            return agent.Team.FormationsIncludingEmpty
                .Where(IsRegularFormation)
                .OrderByDescending(formation => formation.CountOfUnits)
                .FirstOrDefault();
        }

        /// <summary>
        /// Mounted and ranged gives HorseArcher, mounted alone gives Cavalry, ranged on foot gives
        /// Ranged, and anything else gives Infantry.
        /// </summary>
        private static FormationClass GetPreferredFormationClass(Agent agent)
        {
            if (agent.HasMount)
            {
                return agent.IsRangedCached ? FormationClass.HorseArcher : FormationClass.Cavalry;
            }

            return agent.IsRangedCached ? FormationClass.Ranged : FormationClass.Infantry;
        }

        private static bool AnyRegularFormationIsCharging(Team team)
        {
            return team.FormationsIncludingEmpty
                .Where(IsRegularFormation)
                .Any(IsChargingFormation);
        }

        private static bool IsChargingFormation(Formation formation)
        {
            var movementOrderEnum = formation.GetReadonlyMovementOrderReference().OrderEnum;
            // Both plain charge and charge-to-target count as charging.
            return movementOrderEnum == MovementOrder.MovementOrderEnum.Charge ||
                   movementOrderEnum == MovementOrder.MovementOrderEnum.ChargeToTarget;
        }

        private static bool IsRegularFormation(Formation formation)
        {
            return formation != null && !IsSpecialFormation(formation);
        }

        private static bool IsSpecialFormation(Formation formation)
        {
            // Compares indices as integers; an index at or above NumberOfRegularFormations marks a
            // special formation.
            return (int)formation.FormationIndex >= (int)FormationClass.NumberOfRegularFormations;
        }

        private static void PrepareAgentForPlayerControl(Agent agent)
        {
            // Does nothing for an agent that is not live.
            if (!IsLiveAgent(agent))
            {
                return;
            }

            var mission = Mission.Current;
            // Fast forward is turned off so the player gets real-time control of the new body.
            if (mission != null && mission.IsFastForward)
            {
                mission.SetFastForwardingFromUI(false);
            }

            // 如果角色正朝物品走去，禁用移动移动目标
            var stoppedMoveToGameObject = StopAgentMoveToGameObject(agent);

            //如果角色正在拿取物品，就中止
            var stoppedSpawnedItemUse = agent.IsUsingGameObject && 
                                    agent.CurrentlyUsedGameObject is SpawnedItemEntity;

            // 必须调用 DisableScriptedMovement()，否则角色不能切换为自主移动
            if (stoppedMoveToGameObject || stoppedSpawnedItemUse)
            {
                agent.DisableScriptedMovement();
            }

            ClearAgentScriptedState(agent);
            // The controller becomes Player only after scripted state is cleared, and the AI state
            // flags are reset so no AI state carries over.
            agent.Controller = AgentControllerType.Player;
            agent.AIStateFlags = Agent.AIStateFlag.None;
            ForceRun(agent);
            agent.SetMaximumSpeedLimit(-1.0f, false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1.0f, false);
            ForceRun(agent.MountAgent);

            // Removes the victory component if present, so a body taken over mid-celebration can
            // move again.
            RemoveVictoryComponent(agent);

            // 刷新队伍
            RefreshFormation(agent.Formation);
            agent.ForceUpdateCachedAndFormationValues(false, false);
        }

        private static void AssignPlayerCommand(Team team, Agent playerAgent)
        {
            // Skipped when the team has no player order controller or the agent is not on that
            // team.
            if (team?.PlayerOrderController is null || playerAgent.Team != team)
            {
                return;
            }

            var mission = Mission.Current;
            if (mission != null && mission.PlayerTeam != team)
            {
                mission.PlayerTeam = team;
            }

            team.PlayerOrderController.Owner = playerAgent;
            // Remote leading is granted only when the player is general of the team.
            playerAgent.SetCanLeadFormationsRemotely(team.IsPlayerGeneral);

            if (team.IsPlayerGeneral)
            {
                team.GeneralAgent = playerAgent;
            }

            // Takes ownership of every formation that ShouldAssignPlayerCommandToFormation
            // accepts, skipping null entries.
            foreach (var formation in team.FormationsIncludingEmpty)
            {
                if (formation == null || !ShouldAssignPlayerCommandToFormation(formation, playerAgent))
                {
                    continue;
                }

                EnsurePlayerCanCommandFormation(formation, playerAgent);
            }

            // Clears the selection and then selects all formations, so the order controller starts
            // from a known selection.
            team.PlayerOrderController.ClearSelectedFormations();
            team.PlayerOrderController.SelectAllFormations(false);
        }

        private static bool ShouldAssignPlayerCommandToFormation(Formation formation, Agent playerAgent)
        {
            // Formations of another team never qualify.
            if (formation.Team != playerAgent.Team)
            {
                return false;
            }

            // A special formation qualifies only when the player's body is in it.
            if ((int)formation.FormationIndex >= (int)FormationClass.NumberOfRegularFormations)
            {
                return formation == playerAgent.Formation;
            }

            // A regular formation qualifies if it has units, holds the player's body, or already
            // has a player owner, so empty unowned formations stay as they are.
            return formation.CountOfUnits > 0 || formation == playerAgent.Formation || formation.PlayerOwner != null;
        }

        private static void EnsurePlayerCanCommandFormation(Formation formation, Agent playerAgent)
        {
            if (formation.Team != playerAgent.Team)
            {
                return;
            }

            // Makes the player the owner and turns off AI control, so the formation takes orders
            // from the player.
            formation.PlayerOwner = playerAgent;
            formation.SetControlledByAI(false, false);
        }

        private static void RetargetFollowOrders(Team team, Agent oldAgent, Agent newAgent)
        {
            // Needs a team and an old agent that differs from the new one.
            if (team is null || oldAgent is null || oldAgent == newAgent)
            {
                return;
            }

            // Only formations with units whose Follow order targets the old agent are switched to
            // follow the new agent; every other order is left untouched.
            foreach (var formation in team.FormationsIncludingEmpty)
            {
                if (formation is null || formation.CountOfUnits <= 0)
                {
                    continue;
                }

                var movementOrder = formation.GetReadonlyMovementOrderReference();
                if (movementOrder.OrderEnum != MovementOrder.MovementOrderEnum.Follow)
                {
                    continue;
                }

                if (movementOrder._targetAgent == oldAgent)
                {
                    formation.SetMovementOrder(MovementOrder.MovementOrderFollow(newAgent));
                }
            }
        }

        private static void StopAgentObjectInteractions(Agent agent)
        {
            // 如果角色正朝物品走去，禁用移动移动目标
            StopAgentMoveToGameObject(agent);

            // 如果角色正在使用物品，必须清理物品状态
            // 否则会产生卡顿的问题
            if (!agent.IsUsingGameObject)
            {
                return;
            }

            try
            {
                agent.HandleStopUsingAction();
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns true only when a move-to-object was active and has been disabled; the agent's
        /// detachment scores are then dropped. Any exception is logged and returns false.
        /// </summary>
        private static bool StopAgentMoveToGameObject(Agent agent)
        {
            try
            {
                if (!agent.AIMoveToGameObjectIsEnabled())
                {
                    return false;
                }

                agent.AIMoveToGameObjectDisable();
                agent.Formation?.Team?.DetachmentManager?.RemoveScoresOfAgentFromDetachments(agent);
                return true;
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
                return false;
            }
        }

        private static void ClearAgentScriptedState(Agent agent)
        {
            // Resets scripted flags, scripted and combat movement, target frame, look and target
            // agents and AI weapon choices, then unpauses the AI.
            agent.SetScriptedFlags(Agent.AIScriptedFrameFlags.None);
            agent.DisableScriptedMovement();
            agent.DisableScriptedCombatMovement();
            agent.ClearTargetFrame();
            agent.ResetLookAgent();
            agent.InvalidateTargetAgent();
            agent.InvalidateAIWeaponSelections();

            if (agent.IsPaused)
            {
                agent.SetIsAIPaused(false);
            }
        }

        /// <summary>
        /// A null agent is accepted so a missing mount can be passed straight in; otherwise the Run
        /// bit is set and the Walk bit cleared.
        /// </summary>
        private static void ForceRun(Agent agent)
        {
            if (agent == null)
            {
                return;
            }

            agent.EventControlFlags |= Agent.EventControlFlag.Run;
            agent.EventControlFlags &= ~Agent.EventControlFlag.Walk;
        }

        /// <summary>
        /// Re-runs Initialize on the common and human AI components when present; errors are
        /// logged.
        /// </summary>
        private static void ReinitializeAiComponents(Agent agent)
        {
            try
            {
                agent.CommonAIComponent?.Initialize();
                agent.HumanAIComponent?.Initialize();
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
            }
        }

        private static void RemoveVictoryComponent(Agent agent)
        {
            var victoryComponent = agent.GetComponent<VictoryComponent>();
            if (victoryComponent is null)
            {
                return;
            }

            // Besides removing the component, resets action channel 1 to no action and clears the
            // target frame.
            agent.RemoveComponent(victoryComponent);

            ActionIndexCache actionIndex = ActionIndexCache.act_none;
            agent.SetActionChannel(1, ref actionIndex, ignorePriority: true);
            agent.ClearTargetFrame();
        }

        /// <summary>
        /// Null-safe; recomputes the formation after its membership changed, logging any exception.
        /// </summary>
        private static void RefreshFormation(Formation formation)
        {
            try
            {
                formation?.OnUnitAddedOrRemoved();
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs the formation's current movement order as if this agent had just joined, so it
        /// takes up that order.
        /// </summary>
        private static void ApplyCurrentFormationOrderToAgent(Agent agent)
        {
            var formation = agent.Formation;
            if (formation is null)
            {
                return;
            }

            try
            {
                var movementOrder = formation.GetReadonlyMovementOrderReference();
                agent.SetRidingOrder(formation.RidingOrder.OrderEnum);
                movementOrder.OnUnitJoinOrLeave(formation, agent, true);
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);

                // 兜底调用行为刷新，防止部分游戏版本不兼容导致异常
                var movementOrderEnum = formation.GetReadonlyMovementOrderReference().OrderEnum;
                agent.RefreshBehaviorValues(movementOrderEnum, formation.ArrangementOrder.OrderEnum);
            }
        }

        private void DisplaySwitchMessage(Agent agent)
        {
            // Shows a green message naming the agent now controlled.
            var hint = SwitchTextConstants.SwitchedToHero;
            hint.SetTextVariable("heroName", agent.Name);
            InformationManager.DisplayMessage(new InformationMessage(hint.ToString(), Colors.Green));
        }
    }
}
