/*
 * Lets the player, during a battle mission, hand control to another agent: a companion or summoned
 * hero, a main-party soldier, or an enemy soldier. The choice comes from a selection inquiry
 * opened by a hotkey, or by a prompt when the player's agent is removed. The chosen agent goes
 * through SwitchPlayerControlToSelectedAgent into SwitchPlayerControl, which returns the released
 * agent and earlier controlled agents to AI, moves PlayerTeam and MainAgent, prepares the new
 * agent for player input and reassigns formation command. _previousControlledAgents is the shared
 * state that lets each later switch hand every agent involved so far back to AI.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.MissionLogics;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    /// <summary>
    /// Mission behavior that reacts to hotkeys each tick, to main-agent changes and to agent
    /// removal, and performs the control switch with formation and command bookkeeping.
    /// </summary>
    public class SwitchCharacterMissionLogic : MissionLogic
    {
        /// <summary>
        /// Every agent released or taken over by a switch. It is read by
        /// RestorePreviouslyControlledAgents. Entries are removed when the agent is removed from
        /// the mission or found dead during a restore, and the set is cleared when the behavior is
        /// removed.
        /// </summary>
        private readonly HashSet<Agent> _previousControlledAgents = new HashSet<Agent>();

        public override void OnBehaviorInitialize()
        {
            base.OnBehaviorInitialize();

            if (Mission != null)
            {
                // Subscribing here means command is reassigned whenever MainAgent changes,
                // including changes made outside this class.
                Mission.OnMainAgentChanged += OnMainAgentChanged;
            }
        }

        public override void OnRemoveBehavior()
        {
            if (Mission != null)
            {
                // Unsubscribe before clearing state so the handler cannot run against a removed
                // behavior.
                Mission.OnMainAgentChanged -= OnMainAgentChanged;
            }
            _previousControlledAgents.Clear();
            base.OnRemoveBehavior();
        }

        /// <summary>
        /// oldAgent is not used. The handler reads the new MainAgent and reassigns command only
        /// when that agent is on PlayerTeam.
        /// </summary>
        private void OnMainAgentChanged(Agent oldAgent)
        {
            Agent mainAgent = Mission?.MainAgent;
            Team playerTeam = Mission?.PlayerTeam;
            // Skips the case where the main agent is gone or sits on a different team than
            // PlayerTeam, where AssignPlayerCommand would find no matching formations.
            if (mainAgent == null || playerTeam == null || mainAgent.Team != playerTeam)
            {
                return;
            }

            AssignPlayerCommand(playerTeam, mainAgent);
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            // Dropping the agent first keeps a dead agent out of later restore passes.
            _previousControlledAgents.Remove(affectedAgent);

            // The death prompt opens only when the removed agent was the player's and both
            // hero-change and dead-change settings are on.
            if (Mission.MainAgent == affectedAgent
                && BloodLustSettings.Instance.EnableHeroChange
                && BloodLustSettings.Instance.EnableDeadChange)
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

            // The master setting gates all three hotkeys.
            if (!BloodLustSettings.Instance.EnableHeroChange)
                return;

            // The else-if chain opens at most one inquiry per tick, with priority hero, then
            // soldier, then enemy. The enemy key also needs both EnableSwitchToSoldier and
            // EnableControlEnemy.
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
            }
            else if (BloodLustSettings.Instance.EnableSwitchToSoldier && SwitchSoldierKeyPressed())
            {
                try
                {
                    ShowSoldierSelectionInquiry();
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
            }
            else if (BloodLustSettings.Instance.EnableSwitchToSoldier && BloodLustSettings.Instance.EnableControlEnemy && SwitchEnemyKeyPressed())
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
        /// A hero qualifies when it is alive, is not the current main agent and is not a clone, and
        /// it is either a player-clan companion according to Helper or an agent listed in
        /// CloneMissionLogic.SummonedHeroes.
        /// </summary>
        private bool IsValidHeroToSwitch(Agent agent)
        {
            if (agent == null
                || !agent.IsHero
                || agent == Mission.MainAgent
                || agent.Health <= 0
                || IsDoppelganger(agent))
                return false;

            var hero = Helper.GetHero(agent);
            return Helper.IsPlayerClanCompanion(hero) || IsSummonedHero(agent);
        }

        /// <summary>
        /// A soldier qualifies when it is a living, non-hero, non-clone human whose origin's battle
        /// combatant is the main party. Allied parties' troops therefore fail, and so does an agent
        /// with a null Origin, because null never equals MainParty.
        /// </summary>
        private bool IsValidSoldierToSwitch(Agent agent)
        {
            if (agent == null
                || agent.IsHero
                || agent == Mission.MainAgent
                || agent.Health <= 0
                || IsDoppelganger(agent))
            {
                return false;
            }

            return agent.IsHuman && agent.Origin?.BattleCombatant == PartyBase.MainParty;
        }

        /// <summary>
        /// An enemy qualifies when it is a living, non-hero, non-clone human on a team hostile to
        /// PlayerTeam.
        /// </summary>
        private bool IsValidEnemyToSwitch(Agent agent)
        {
            if (agent == null
                || agent.IsHero
                || agent == Mission.MainAgent
                || agent.Health <= 0
                || IsDoppelganger(agent))
            {
                return false;
            }

            return agent.IsHuman && agent.Team != null && agent.Team.IsEnemyOf(Mission.PlayerTeam);
        }

        private bool IsSummonedHero(Agent agent)
        {
            // SummonedHeroes is read statically from CloneMissionLogic, so a null list means no
            // agent counts as summoned.
            return CloneMissionLogic.SummonedHeroes != null && CloneMissionLogic.SummonedHeroes.Contains(agent);
        }

        private bool IsDoppelganger(Agent agent)
        {
            // Get clone mission logic and use its method to check if agent is a clone
            var cloneLogic = Mission.Current.GetMissionBehavior<CloneMissionLogic>();
            // Without a CloneMissionLogic in the mission, no agent is treated as a clone.
            return cloneLogic != null && cloneLogic.IsAgentClone(agent);
        }

        private bool SwitchHeroKeyPressed()
        {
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
            // Candidates come only from PlayerTeam's active agents, so heroes on allied teams are
            // never offered.
            var switchableHeroes = Mission.Current.PlayerTeam.ActiveAgents.Where(IsValidHeroToSwitch).ToList();

            if (!switchableHeroes.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitcheableHero.ToString(), Colors.Red));
                return;
            }

            // Each hero gets its own element whose identifier is the agent itself.
            // SwitchPlayerControlToSelectedAgent later casts that identifier back to Agent.
            var inquiryElements = switchableHeroes.Select(agent =>
                new InquiryElement(agent, agent.Name, new CharacterImageIdentifier(CharacterCode.CreateFrom(agent.Character)), true, Helper.GetHint(agent))
            ).ToList();

            ShowInquiry(
                inquiryElements,
                SwitchTextConstants.SwitchHeroTitle.ToString(),
                SwitchTextConstants.ChangeHeroDetail.ToString());
        }

        private void ShowSoldierSelectionInquiry()
        {
            var switchableSoldiers = Mission.Current.PlayerTeam.ActiveAgents.Where(IsValidSoldierToSwitch).ToList();

            if (!switchableSoldiers.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitcheableSoldier.ToString(), Colors.Red));
                return;
            }

            // Soldiers are grouped by character, so a long roster shows one row per troop type.
            var soldierInquiryElements = GetGroupedSoldierInquiryElements(switchableSoldiers);

            ShowInquiry(
                soldierInquiryElements,
                SwitchTextConstants.SwitchSoldierTitle.ToString(),
                SwitchTextConstants.SwitchSoldierDetail.ToString());
        }

        /// <summary>
        /// Used after the player's agent is removed. It offers heroes and soldiers in one list,
        /// each section under a header row, and passes the removed agent along as the one being
        /// released.
        /// </summary>
        private void ShowDeathSwitchSelectionInquiry(Agent oldAgent)
        {
            var switchableHeroes = Mission.Current.PlayerTeam.ActiveAgents.Where(IsValidHeroToSwitch).ToList();
            var switchableSoldiers = Mission.Current.PlayerTeam.ActiveAgents.Where(IsValidSoldierToSwitch).ToList();

            // A red message shows only when both lists are empty. If just one list is empty, that
            // section and its header are left out.
            if (!switchableHeroes.Any() && !switchableSoldiers.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitchableUnit.ToString(), Colors.Red));
                return;
            }

            var inquiryElements = new List<InquiryElement>();

            if (switchableHeroes.Any())
            {
                inquiryElements.Add(CreateHeaderElement(SwitchTextConstants.DeathSwitchHeroHeader.ToString()));
                inquiryElements.AddRange(switchableHeroes.Select(agent =>
                    new InquiryElement(agent, agent.Name, new CharacterImageIdentifier(CharacterCode.CreateFrom(agent.Character)), true, Helper.GetHint(agent))
                ));
            }

            if (switchableSoldiers.Any())
            {
                inquiryElements.Add(CreateHeaderElement(SwitchTextConstants.DeathSwitchSoldierHeader.ToString()));
                inquiryElements.AddRange(GetGroupedSoldierInquiryElements(switchableSoldiers));
            }

            // Unlike ShowInquiry, the fourth argument here is false. The two 1 arguments bound the
            // selection count to one entry.
            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    SwitchTextConstants.DeathSwitchTitle.ToString(),
                    SwitchTextConstants.DeathSwitchDetail.ToString(),
                    inquiryElements,
                    false,
                    1,
                    1,
                    SwitchTextConstants.ChangeRoleDone.ToString(),
                    "",
                    (List<InquiryElement> selectedElements) =>
                    {
                        // The removed agent is passed explicitly, so it is the agent released
                        // rather than whatever MainAgent is when the choice is confirmed.
                        SwitchPlayerControlToSelectedAgent(selectedElements, oldAgent);
                    },
                    null,
                    "",
                    true),
                true,
                false
            );
        }

        private void ShowEnemySelectionInquiry()
        {
            // Enemies are gathered across every team hostile to PlayerTeam, not just one opposing
            // team.
            var allEnemies = new List<Agent>();

            foreach (var team in Mission.Current.Teams)
            {
                if (team.IsEnemyOf(Mission.PlayerTeam))
                {
                    allEnemies.AddRange(team.ActiveAgents.Where(IsValidEnemyToSwitch));
                }
            }

            if (!allEnemies.Any())
            {
                InformationManager.DisplayMessage(new InformationMessage(SwitchTextConstants.NoSwitcheableEnemy.ToString(), Colors.Red));
                return;
            }

            var enemyInquiryElements = GetGroupedSoldierInquiryElements(allEnemies);

            ShowInquiry(
                enemyInquiryElements,
                SwitchTextConstants.SwitchEnemyTitle.ToString(),
                SwitchTextConstants.SwitchEnemyDetail.ToString());
        }

        /// <summary>
        /// Builds one element per character type. It is named "&lt;name&gt; x &lt;count&gt;" and
        /// points at the healthiest agent of that group. For example, three agents of one character
        /// with health 40, 80 and 65 give one row "x 3" whose identifier is the 80-health agent, so
        /// choosing the row switches to that agent.
        /// </summary>
        private List<InquiryElement> GetGroupedSoldierInquiryElements(List<Agent> soldiers)
        {
            return soldiers.GroupBy(s => s.Character)
                .Select(group =>
                {
                    Agent agentWithMostHealth = group.OrderByDescending(agent => agent.Health).First();
                    int count = group.Count();
                    string groupName = $"{group.Key.Name} x {count}";

                    return new InquiryElement(
                        agentWithMostHealth,
                        groupName,
                        new CharacterImageIdentifier(CharacterCode.CreateFrom(agentWithMostHealth.Character)),
                        true,
                        Helper.GetHint(agentWithMostHealth)
                    );
                }).ToList();
        }

        /// <summary>
        /// Header rows carry a null identifier and false as the fourth argument. If one came back
        /// selected, the null cast would fail IsLiveAgent and the "unknown" name message would
        /// show.
        /// </summary>
        private static InquiryElement CreateHeaderElement(string title)
        {
            return new InquiryElement(
                null,
                title,
                null,
                false,
                title);
        }

        /// <summary>
        /// Passes the single-argument callback, so the agent released is MainAgent at the moment
        /// the player confirms.
        /// </summary>
        private void ShowInquiry(List<InquiryElement> elements, string title, string detail)
        {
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
                    null,
                    "",
                    true),
                true,
                false
            );
        }

        private void SwitchPlayerControlToSelectedAgent(List<InquiryElement> elements)
        {
            SwitchPlayerControlToSelectedAgent(elements, Mission.MainAgent);
        }

        /// <summary>
        /// Only the first selected element is used. A null or empty selection returns silently, for
        /// example when nothing was chosen.
        /// </summary>
        private void SwitchPlayerControlToSelectedAgent(List<InquiryElement> elements, Agent oldAgent)
        {
            if (elements == null || !elements.Any())
            {
                return;
            }

            // The `as` cast yields null for a header row or any non-Agent identifier, which the
            // live check below then rejects.
            var selectedAgent = elements.First().Identifier as Agent;
            // Covers an agent that died or left the mission while the inquiry was open.
            if (!IsLiveAgent(selectedAgent))
            {
                TextObject text = SwitchTextConstants.CanNotSwitchToHero;
                text.SetTextVariable("heroName", selectedAgent?.Name ?? "unknown");
                InformationManager.DisplayMessage(new InformationMessage(text.ToString(), Colors.Red));
                return;
            }

            SwitchPlayerControl(oldAgent, selectedAgent);
        }

        /// <summary>
        /// Order matters here. Agents are tracked and returned to AI before PlayerTeam and
        /// MainAgent change, and command is assigned only after the new agent is prepared. Any
        /// exception is logged and the rest of the switch is skipped, which can leave it partly
        /// applied.
        /// </summary>
        private void SwitchPlayerControl(Agent oldAgent, Agent newAgent)
        {
            // A live agent without a team is refused, because team and formation steps below
            // depend on it.
            if (!IsLiveAgent(newAgent) || newAgent.Team == null)
            {
                return;
            }

            try
            {
                // Falls back to this behavior's own Mission when Mission.Current is null.
                Mission currentMission = Mission.Current ?? Mission;
                // With no explicit old agent, the current main agent is the one released.
                Agent releasingAgent = oldAgent ?? currentMission.MainAgent;
                // Switching to the agent already released would undo itself, so it is a no-op.
                if (releasingAgent == newAgent)
                {
                    return;
                }
                // With no releasing agent, or one without a team, PlayerTeam stands in as the team
                // being left.
                Team releasingTeam = releasingAgent?.Team ?? currentMission.PlayerTeam;

                Team newTeam = newAgent.Team;
                // Both formations are captured before control moves, so each can be refreshed
                // after the agent changes hands.
                Formation releasingFormation = releasingAgent?.Formation;
                Formation newFormation = newAgent.Formation;

                // Tracking both agents lets a later switch return the new agent to AI as well.
                TrackControlledAgent(releasingAgent);
                TrackControlledAgent(newAgent);
                // The released agent is restored first. The restore pass then skips it and the new
                // agent, so neither is handled twice.
                RestoreAgentToAi(releasingAgent, newAgent);
                RestorePreviouslyControlledAgents(newAgent, releasingAgent);

                // PlayerTeam changes only on a cross-team switch, such as taking an enemy soldier.
                if (releasingTeam != newTeam)
                {
                    currentMission.PlayerTeam = newTeam;
                }

                if (currentMission.MainAgent != newAgent)
                {
                    currentMission.MainAgent = newAgent;
                }

                // Runs after MainAgent is set, so fast-forward is stopped and the controller set
                // on the agent the player now holds.
                PrepareAgentForPlayerControl(newAgent);

                // Follow orders are retargeted only within one team, since formations on another
                // team never followed the released agent as player.
                if (releasingTeam == newTeam)
                {
                    RetargetFollowOrders(releasingTeam, releasingAgent, newAgent);
                }

                // The released formation is refreshed always, and the new one only when it
                // differs, so a shared formation is not refreshed twice.
                RefreshFormation(releasingFormation);
                if (newFormation != releasingFormation)
                {
                    RefreshFormation(newFormation);
                }

                // Also repairs PlayerTeam if it drifted and hands formation ownership to the new
                // agent.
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
            if (agent != null)
            {
                _previousControlledAgents.Add(agent);
            }
        }

        /// <summary>
        /// Returns every tracked living agent except the new player agent and the one just released
        /// to AI. Dead or inactive entries are pruned along the way.
        /// </summary>
        private void RestorePreviouslyControlledAgents(Agent currentPlayerAgent, Agent alreadyRestoredAgent)
        {
            // Iterates over a copy because entries are removed from the set inside the loop.
            foreach (Agent previousAgent in _previousControlledAgents.ToList())
            {
                if (!IsLiveAgent(previousAgent))
                {
                    _previousControlledAgents.Remove(previousAgent);
                    continue;
                }

                if (previousAgent != currentPlayerAgent && previousAgent != alreadyRestoredAgent)
                {
                    RestoreAgentToAi(previousAgent, currentPlayerAgent);
                }
            }
        }

        /// <summary>
        /// Shared liveness test: non-null, active and with health above zero.
        /// </summary>
        private static bool IsLiveAgent(Agent agent)
        {
            return agent != null && agent.IsActive() && agent.Health > 0f;
        }

        /// <summary>
        /// Hands an agent back to AI. It stops object use and scripted state, sets the AI
        /// controller, allows detaching and running, moves it out of a special formation if needed,
        /// then reattaches it and reapplies its formation's orders. The agent is left alarmed so
        /// the AI re-picks a behavior at once.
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

            // A released agent no longer leads formations remotely. AssignPlayerCommand grants
            // that only to the new player agent.
            agent.SetCanLeadFormationsRemotely(false);
            agent.SetDetachableFromFormation(true);
            ForceRun(agent);
            // -1 is passed for both rider and mount.
            agent.SetMaximumSpeedLimit(-1f, false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1f, false);
            ForceRun(agent.MountAgent);
            ReinitializeAiComponents(agent);
            // This must run before the formation is read below, so the agent attaches to and takes
            // orders from its combat formation.
            EnsureReleasedAgentHasCombatFormation(agent);

            var formation = agent.Formation;
            if (formation != null)
            {
                agent.TryAttachToFormation();
                agent.SetRidingOrder(formation.RidingOrder.OrderEnum);
                RefreshFormation(formation);
                ApplyCurrentFormationOrderToAgent(agent);
            }

            if (agent.IsPaused)
            {
                agent.SetIsAIPaused(false);
            }

            // Alarmed watch state, together with the forced updates that follow, makes the AI
            // choose a fresh behavior now rather than on its next cycle.
            agent.SetWatchState(Agent.WatchState.Alarmed);
            agent.ForceUpdateCachedAndFormationValues(false, false);
            agent.ForceAiBehaviorSelection();
        }

        /// <summary>
        /// Acts only on an agent sitting in a special formation, meaning an index at or above
        /// NumberOfRegularFormations. Such an agent is moved into a regular formation picked by
        /// FindCombatFormationForReleasedAgent.
        /// </summary>
        private static void EnsureReleasedAgentHasCombatFormation(Agent agent)
        {
            Formation currentFormation = agent.Formation;
            if (agent.Team == null || currentFormation == null || !IsSpecialFormation(currentFormation))
            {
                return;
            }

            Formation targetFormation = FindCombatFormationForReleasedAgent(agent);
            if (targetFormation == null || targetFormation == currentFormation)
            {
                return;
            }

            // Checked before the agent moves, so the team's charge state reflects the formations
            // as they were.
            bool shouldResumeCharge = AnyRegularFormationIsCharging(agent.Team);
            // An empty target formation is positioned at the agent, facing the agent's look
            // direction, before the agent joins it.
            if (targetFormation.CountOfUnits == 0)
            {
                targetFormation.SetPositioning(agent.GetWorldPosition(), agent.LookDirection.AsVec2);
            }

            agent.Formation = targetFormation;

            // A charge is issued if any regular formation is charging. Otherwise a stopped target
            // gets a move order to the agent's position. Any other existing order is kept.
            if (shouldResumeCharge || targetFormation.GetReadonlyMovementOrderReference().OrderEnum == MovementOrder.MovementOrderEnum.Stop)
            {
                targetFormation.SetMovementOrder(shouldResumeCharge
                    ? MovementOrder.MovementOrderCharge
                    : MovementOrder.MovementOrderMove(agent.GetWorldPosition()));
            }
        }

        /// <summary>
        /// Picks a formation in this order: the preferred class if it has units, then the first
        /// charging regular formation, then the preferred class even if empty, then the regular
        /// formation with most units. For example, a mounted archer whose HorseArcher formation is
        /// empty, while Infantry is charging, goes to Infantry.
        /// </summary>
        private static Formation FindCombatFormationForReleasedAgent(Agent agent)
        {
            if (agent.Team == null)
            {
                return null;
            }

            FormationClass preferredClass = GetPreferredFormationClass(agent);
            Formation preferredFormation = agent.Team.GetFormation(preferredClass);
            if (IsRegularFormation(preferredFormation) && preferredFormation.CountOfUnits > 0)
            {
                return preferredFormation;
            }

            Formation chargingFormation = agent.Team.FormationsIncludingEmpty
                .Where(IsRegularFormation)
                .FirstOrDefault(IsChargingFormation);
            if (chargingFormation != null)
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
        /// Mount and cached ranged status map the agent to one of four classes: HorseArcher,
        /// Cavalry, Ranged or Infantry.
        /// </summary>
        private static FormationClass GetPreferredFormationClass(Agent agent)
        {
            if (agent.HasMount)
            {
                return agent.IsRangedCached
                    ? FormationClass.HorseArcher
                    : FormationClass.Cavalry;
            }

            return agent.IsRangedCached
                ? FormationClass.Ranged
                : FormationClass.Infantry;
        }

        private static bool AnyRegularFormationIsCharging(Team team)
        {
            return team.FormationsIncludingEmpty.Where(IsRegularFormation).Any(IsChargingFormation);
        }

        private static bool IsChargingFormation(Formation formation)
        {
            // Both Charge and ChargeToTarget count as charging.
            MovementOrder.MovementOrderEnum order = formation.GetReadonlyMovementOrderReference().OrderEnum;
            return order == MovementOrder.MovementOrderEnum.Charge
                || order == MovementOrder.MovementOrderEnum.ChargeToTarget;
        }

        private static bool IsRegularFormation(Formation formation)
        {
            return formation != null && !IsSpecialFormation(formation);
        }

        /// <summary>
        /// Relies on regular formation classes sorting before NumberOfRegularFormations.
        /// </summary>
        private static bool IsSpecialFormation(Formation formation)
        {
            return formation.FormationIndex >= FormationClass.NumberOfRegularFormations;
        }

        /// <summary>
        /// Readies an agent for player input. It turns off fast-forward, stops any AI walk toward a
        /// game object, clears scripted state, sets the player controller with empty AI state
        /// flags, forces running and removes a VictoryComponent.
        /// </summary>
        private static void PrepareAgentForPlayerControl(Agent agent)
        {
            if (!IsLiveAgent(agent))
            {
                return;
            }

            Mission currentMission = Mission.Current;
            if (currentMission != null && currentMission.IsFastForward)
            {
                currentMission.SetFastForwardingFromUI(false);
            }

            // Scripted movement is also disabled when the agent is using a SpawnedItemEntity, not
            // only when a move-to-object was cleared.
            bool clearedMoveToObject = StopAgentMoveToGameObject(agent);
            bool usingGuardItem = agent.IsUsingGameObject
                && agent.CurrentlyUsedGameObject is SpawnedItemEntity;
            if (clearedMoveToObject || usingGuardItem)
            {
                agent.DisableScriptedMovement();
            }

            ClearAgentScriptedState(agent);

            agent.Controller = AgentControllerType.Player;
            agent.AIStateFlags = Agent.AIStateFlag.None;
            ForceRun(agent);
            agent.SetMaximumSpeedLimit(-1f, false);
            agent.MountAgent?.SetMaximumSpeedLimit(-1f, false);
            ForceRun(agent.MountAgent);
            RemoveVictoryComponent(agent);

            RefreshFormation(agent.Formation);
            agent.ForceUpdateCachedAndFormationValues(false, false);
        }

        /// <summary>
        /// Makes playerAgent owner of the team's order controller and of each qualifying formation.
        /// Nothing happens unless the team has a PlayerOrderController and the agent is on that
        /// team.
        /// </summary>
        private static void AssignPlayerCommand(Team team, Agent playerAgent)
        {
            if (team?.PlayerOrderController == null || playerAgent.Team != team)
            {
                return;
            }

            Mission missionForPlayerCommand = Mission.Current;
            if (missionForPlayerCommand != null && missionForPlayerCommand.PlayerTeam != team)
            {
                missionForPlayerCommand.PlayerTeam = team;
            }

            team.PlayerOrderController.Owner = playerAgent;
            // Remote formation leadership and the general slot go to the agent only when the team
            // is player-general.
            playerAgent.SetCanLeadFormationsRemotely(team.IsPlayerGeneral);

            if (team.IsPlayerGeneral)
            {
                team.GeneralAgent = playerAgent;
            }

            foreach (Formation formation in team.FormationsIncludingEmpty)
            {
                if (formation != null && ShouldAssignPlayerCommandToFormation(formation, playerAgent))
                {
                    EnsurePlayerCanCommandFormation(formation, playerAgent);
                }
            }

            // Clearing then selecting all leaves every commandable formation selected for the new
            // owner.
            team.PlayerOrderController.ClearSelectedFormations();
            team.PlayerOrderController.SelectAllFormations(false);
        }

        /// <summary>
        /// A special formation qualifies only if it is the player's own. A regular one qualifies if
        /// it has units, is the player's, or already has a player owner.
        /// </summary>
        private static bool ShouldAssignPlayerCommandToFormation(Formation formation, Agent playerAgent)
        {
            if (formation.Team != playerAgent.Team)
            {
                return false;
            }

            if (formation.FormationIndex >= FormationClass.NumberOfRegularFormations)
            {
                return formation == playerAgent.Formation;
            }

            return formation.CountOfUnits > 0 || formation == playerAgent.Formation || formation.PlayerOwner != null;
        }

        private static void EnsurePlayerCanCommandFormation(Formation formation, Agent playerAgent)
        {
            if (formation.Team != playerAgent.Team)
            {
                return;
            }

            // Taking ownership and switching off AI control makes the formation obey the new
            // player.
            formation.PlayerOwner = playerAgent;
            formation.SetControlledByAI(false, false);
        }

        /// <summary>
        /// Formations with units that follow the released agent are told to follow the new one
        /// instead. For example, a cavalry group following the old hero now follows the newly
        /// controlled soldier. Empty formations are skipped.
        /// </summary>
        private static void RetargetFollowOrders(Team team, Agent oldAgent, Agent newAgent)
        {
            if (team == null || oldAgent == null || oldAgent == newAgent)
            {
                return;
            }

            foreach (Formation formation in team.FormationsIncludingEmpty)
            {
                if (formation == null || formation.CountOfUnits <= 0)
                {
                    continue;
                }

                MovementOrder order = formation.GetReadonlyMovementOrderReference();
                // Reads the order's _targetAgent field to compare the follow target.
                if (order.OrderEnum == MovementOrder.MovementOrderEnum.Follow
                    && order._targetAgent == oldAgent)
                {
                    formation.SetMovementOrder(MovementOrder.MovementOrderFollow(newAgent));
                }
            }
        }

        /// <summary>
        /// Cancels a pending walk to a game object and then stops any use in progress. A failure in
        /// the stop action is logged.
        /// </summary>
        private static void StopAgentObjectInteractions(Agent agent)
        {
            StopAgentMoveToGameObject(agent);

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
        /// Returns true only when a move-to-object was active and was disabled. In that case the
        /// agent's detachment scores are removed as well, so it is not pulled back. Exceptions are
        /// logged and reported as false.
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

        /// <summary>
        /// Clears scripted flags, scripted movement, target frame, look agent, target agent and
        /// weapon choices, and unpauses the AI, so neither AI nor player inherits old scripted
        /// goals.
        /// </summary>
        private static void ClearAgentScriptedState(Agent agent)
        {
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
        /// Sets the Run bit and clears Walk. A null agent is ignored so it can be called on a
        /// missing mount.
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
        /// Null components are skipped. An exception from Initialize is logged, not rethrown.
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

        /// <summary>
        /// When the component exists, it is removed, act_none is set on action channel 1 and the
        /// target frame is cleared.
        /// </summary>
        private static void RemoveVictoryComponent(Agent agent)
        {
            VictoryComponent victoryComponent = agent.GetComponent<VictoryComponent>();
            if (victoryComponent == null)
            {
                return;
            }

            agent.RemoveComponent(victoryComponent);
            var actionIndex = ActionIndexCache.act_none;
            agent.SetActionChannel(
                1,
                ref actionIndex,
                true,
                0uL,
                0f,
                1f,
                -0.2f,
                0.4f,
                0f,
                false,
                -0.2f);
            agent.ClearTargetFrame();
        }

        /// <summary>
        /// Null-safe and exception-logging, so one bad formation does not abort a switch.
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
        /// Reapplies the formation's riding and movement orders to the agent. If that throws, it
        /// falls back to refreshing behavior values from the formation's current movement and
        /// arrangement orders.
        /// </summary>
        private static void ApplyCurrentFormationOrderToAgent(Agent agent)
        {
            Formation formation = agent.Formation;
            if (formation == null)
            {
                return;
            }

            try
            {
                MovementOrder movementOrder = formation.GetReadonlyMovementOrderReference();
                agent.SetRidingOrder(formation.RidingOrder.OrderEnum);
                movementOrder.OnUnitJoinOrLeave(formation, agent, true);
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
                MovementOrder.MovementOrderEnum fallbackMovementOrder =
                    formation.GetReadonlyMovementOrderReference().OrderEnum;
                agent.RefreshBehaviorValues(
                    fallbackMovementOrder,
                    formation.ArrangementOrder.OrderEnum);
            }
        }

        /// <summary>
        /// Announces the switch in green using the agent's name.
        /// </summary>
        private void DisplaySwitchMessage(Agent agent)
        {
            TextObject text = SwitchTextConstants.SwitchedToHero;
            text.SetTextVariable("heroName", agent.Name);
            InformationManager.DisplayMessage(new InformationMessage(text.ToString(), Colors.Green));
        }
    }
}
