/*
 * Tracks which human, non-hero party soldiers at or above the configured tier bring down other
 * humans in a non-arena mission, and keeps separate records for main-party soldiers and soldiers
 * of teams hostile to the player. OnAgentRemoved fills three collections per side: candidates,
 * non-hero victims and defeated enemy heroes. When the result is ready, the player gets a
 * selection layer of scored main-party candidates on victory. Independently of the outcome, each
 * eligible enemy clan may promote its top scorer automatically. A score is the sum of victim tier
 * plus one per non-hero victim, plus 10 per defeated lord; renown cost is score times a configured
 * multiplier.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.views;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.Agent;

namespace BloodLust.behaviors
{
    /// <summary>
    /// Mission logic whose tracking state lives in the instance fields below for as long as this
    /// instance exists; the selection layer is ticked and closed through the mission callbacks.
    /// </summary>
    public class PromotionMissionLogic : MissionLogic
    {
        /// <summary>
        /// Main-party soldiers that qualified at least once; the Contains check keeps each agent
        /// listed once.
        /// </summary>
        private readonly List<Agent> _potentialPromotionAgents = new List<Agent>();
        /// <summary>
        /// Maps a main-party soldier to the enemy heroes it brought down; each entry adds 10 to its
        /// score.
        /// </summary>
        private readonly Dictionary<Agent, List<Hero>> _lordDefeatingAgents = new Dictionary<Agent, List<Hero>>();
        /// <summary>
        /// Maps a main-party soldier to its non-hero victims; a key exists only after at least one
        /// such victim.
        /// </summary>
        private readonly Dictionary<Agent, List<Agent>> _agentKillTiers = new Dictionary<Agent, List<Agent>>();
        /// <summary>
        /// Enemy-side counterpart of the candidate list, filled only when enemy promotion is
        /// allowed.
        /// </summary>
        private readonly List<Agent> _enemyPotentialPromotionAgents = new List<Agent>();
        private readonly Dictionary<Agent, List<Hero>> _enemyLordDefeatingAgents = new Dictionary<Agent, List<Hero>>();
        private readonly Dictionary<Agent, List<Agent>> _enemyAgentKillTiers = new Dictionary<Agent, List<Agent>>();

        /// <summary>
        /// Runs once per removed agent; agentState is not checked, so any removal with a human
        /// affector is recorded, not only deaths.
        /// </summary>
        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState,
                KillingBlow blow)
        {
            // Mounts and other non-human agents are ignored on both sides of the blow.
            if (affectorAgent == null || affectedAgent == null || !affectorAgent.IsHuman || !affectedAgent.IsHuman)
            {
                return;
            }

            if (!BloodSoliderSettings.Instance.EnableSoliderPromotion)
            {
                return;
            }

            if (Mission.Current.CombatType == Mission.MissionCombatType.ArenaCombat)
            {
                return;
            }

            // With the player-team-only setting on, enemy killers stop here, so the enemy branch
            // further down is reached only when that setting is off.
            if (BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam &&
                    !Helper.IsOnPlayerTeam(affectorAgent))
            {
                return;
            }

            // Heroes never become candidates; only soldiers whose origin is a party group are
            // tracked.
            if (affectorAgent.Origin is PartyGroupAgentOrigin affectorPartyGroupOrigin &&
                    !affectorAgent.IsHero)
            {
                // Tier is checked at the time of the kill; IsValidAgent checks it again when
                // candidates are built.
                if (affectorAgent.Character is CharacterObject agentCharacter &&
                        agentCharacter.Tier >= BloodSoliderSettings.Instance.PromotionLevel)
                {
                    // Soldiers of allied parties on the player team match neither this branch nor
                    // the enemy branch, so they are not tracked.
                    if (affectorPartyGroupOrigin.Party == PartyBase.MainParty &&
                            BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion)
                    {
                        if (!_potentialPromotionAgents.Contains(affectorAgent))
                        {
                            _potentialPromotionAgents.Add(affectorAgent);
                        }

                        // Non-hero victims are recorded whatever their team, so a kill on the own
                        // side also raises the score.
                        if (!affectedAgent.IsHero)
                        {
                            if (!_agentKillTiers.ContainsKey(affectorAgent))
                            {
                                _agentKillTiers[affectorAgent] = new List<Agent>();
                            }
                            _agentKillTiers[affectorAgent].Add(affectedAgent);
                        }

                        // A hero victim counts only when it is hostile to the killer's team;
                        // friendly heroes add nothing to either list.
                        if (affectedAgent.IsHero && affectedAgent.Team.IsEnemyOf(affectorAgent.Team))
                        {
                            // When no hero can be resolved for the agent, the kill is dropped
                            // rather than stored as null.
                            var lordHero = Helper.GetHero(affectedAgent);
                            if (lordHero != null)
                            {
                                if (!_lordDefeatingAgents.ContainsKey(affectorAgent))
                                {
                                    _lordDefeatingAgents[affectorAgent] = new List<Hero>();
                                }
                                _lordDefeatingAgents[affectorAgent].Add(lordHero);
                            }
                        }
                    }
                    else if (!BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam &&
                            affectorAgent.Team.IsEnemyOf(Mission.Current.PlayerTeam) &&
                            BloodSoliderSettings.Instance.EnableEnemySoliderPromotion)
                    {
                        if (!_enemyPotentialPromotionAgents.Contains(affectorAgent))
                        {
                            _enemyPotentialPromotionAgents.Add(affectorAgent);
                        }

                        if (!affectedAgent.IsHero)
                        {
                            if (!_enemyAgentKillTiers.ContainsKey(affectorAgent))
                            {
                                _enemyAgentKillTiers[affectorAgent] = new List<Agent>();
                            }
                            _enemyAgentKillTiers[affectorAgent].Add(affectedAgent);
                        }

                        if (affectedAgent.IsHero && affectedAgent.Team.IsEnemyOf(affectorAgent.Team))
                        {
                            var lordHero = Helper.GetHero(affectedAgent);
                            if (lordHero != null)
                            {
                                if (!_enemyLordDefeatingAgents.ContainsKey(affectorAgent))
                                {
                                    _enemyLordDefeatingAgents[affectorAgent] = new List<Hero>();
                                }
                                _enemyLordDefeatingAgents[affectorAgent].Add(lordHero);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Friendly promotion is offered only on player victory, while enemy promotion runs for any
        /// outcome; both can run for the same result.
        /// </summary>
        public override void OnMissionResultReady(MissionResult missionResult)
        {
            if (missionResult == null)
            {
                return;
            }

            var settings = BloodSoliderSettings.Instance;

            if (missionResult.PlayerVictory && settings.EnableSoliderPromotion && 
                settings.EnableFriendlySoliderPromotion)
            {
                ShowPromotionSelectionInquiry();
            }

            if (!settings.SoliderPromotionOnlyPlayerTeam && settings.EnableSoliderPromotion && 
                settings.EnableEnemySoliderPromotion)
            {
                HandleEnemyPromotions();
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            // Advances the selection layer each frame so it can react while the mission is still
            // running.
            PromotionSelectionLayer.Tick();
        }

        protected override void OnEndMission()
        {
            // Closes the layer before base teardown so no selection UI outlives the mission.
            PromotionSelectionLayer.Close();
            base.OnEndMission();
        }

        /// <summary>
        /// Promotes at most one soldier per clan, and only if that clan can pay the renown cost.
        /// </summary>
        private void HandleEnemyPromotions()
        {
            if (_enemyPotentialPromotionAgents == null || _enemyPotentialPromotionAgents.Count == 0)
            {
                return;
            }

            // Group enemy agents by their clan
            var enemyClanGroups = _enemyPotentialPromotionAgents
                .Where(agent => (agent?.Origin as PartyGroupAgentOrigin)?.Party?.Owner?.Clan != null)
                .GroupBy(agent => ((PartyGroupAgentOrigin)agent.Origin).Party.Owner.Clan)
                .Where(group => group.Key != null && !group.Key.IsMinorFaction && 
                               group.Key != Clan.PlayerClan); // Exclude player clan

            // Minor factions and the player clan are already filtered out, so every group here is
            // an eligible enemy clan.
            foreach (var group in enemyClanGroups)
            {
                var clan = group.Key;
                
                // Example: victims of tier 3 and tier 1 give 4 + 2 = 6, plus one lord gives 16;
                // with a minimum of 10 this agent qualifies. On equal scores the earlier-listed
                // agent wins, because the sort keeps the original order.
                var bestEligibleAgent = group
                    .Select(agent => new
                    {
                        Agent = agent,
                        Score = CalculateEnemyComprehensiveScore(agent)
                    })
                    .Where(x => x.Score >= BloodSoliderSettings.Instance.MinScoresForPromotion)
                    .OrderByDescending(x => x.Score)
                    .FirstOrDefault();

                if (bestEligibleAgent != null)
                {
                    // The cost stays a float for the comparison and is truncated to int when
                    // deducted; for example, score 10 with a multiplier of 1.25 requires 12.5
                    // renown and deducts 12.
                    var renownCost = CalculateRenownCost(bestEligibleAgent.Score);

                    if (clan.Renown >= renownCost)
                    {
                        // Passes twice the score to the promotion helper.
                        PromotionHelper.PromoteAISoldier(bestEligibleAgent.Score * 2, bestEligibleAgent.Agent, clan);

                        RenownDeductionHelper.DeductRenown(clan, (int)renownCost, true);

                        var promotionMessage = new TextObject("{=enemy_promotion_message}{CLAN_NAME} rewarded soldier {SOLDIER_NAME} for bravery and granted them nobility.")
                            .SetTextVariable("CLAN_NAME", clan.Name)
                            .SetTextVariable("SOLDIER_NAME", bestEligibleAgent.Agent.Character.Name);
                        // Red marks the message as coming from the enemy side.
                        InformationManager.DisplayMessage(new InformationMessage(promotionMessage.ToString(), Colors.Red));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selection layer only when at least one candidate exists; unaffordable
        /// candidates are still shown, with a note in their hint.
        /// </summary>
        private void ShowPromotionSelectionInquiry()
        {
            var eligibleAgents = GetEligibleAgents();
            if (eligibleAgents.Count == 0)
            {
                return;
            }

            var candidates = GetPromotionCandidates(eligibleAgents);
            if (candidates.Count == 0)
            {
                return;
            }

            PromotionSelectionLayer.Show(candidates, PromoteSelectedAgents);
        }

        /// <summary>
        /// Thin wrapper over the scoring query below.
        /// </summary>
        private List<Agent> GetEligibleAgents()
        {
            return GetComprehensiveScoringAgents();
        }

        /// <summary>
        /// Re-validates each recorded agent, drops those under the minimum score and sorts the rest
        /// by descending score.
        /// </summary>
        private List<Agent> GetComprehensiveScoringAgents()
        {
            return _potentialPromotionAgents
                .Where(IsValidAgent)
                .Select(agent => new
                {
                    Agent = agent,
                    Score = CalculateComprehensiveScore(agent)
                })
                .Where(x => x.Score >= BloodSoliderSettings.Instance.MinScoresForPromotion)
                .OrderByDescending(x => x.Score)
                .Select(x => x.Agent)
                .ToList();
        }

        /// <summary>
        /// Score is the tier points from non-hero kills plus 10 for each recorded lord kill.
        /// </summary>
        private int CalculateComprehensiveScore(Agent agent)
        {
            var lordKills = _lordDefeatingAgents.ContainsKey(agent) ? _lordDefeatingAgents[agent].Count : 0;
            var lordKillsScore = lordKills * 10;

            var killScore = CalculateKillScore(agent);

            return killScore + lordKillsScore;
        }

        /// <summary>
        /// Each victim adds its tier plus one, so tier-0 victims still count 1; victims without a
        /// CharacterObject add nothing. Example: tiers 2, 2, 0 give 3 + 3 + 1 = 7.
        /// </summary>
        private int CalculateKillScore(Agent agent)
        {
            if (!_agentKillTiers.ContainsKey(agent))
            {
                return 0;
            }

            var totalScore = 0;
            var killedAgents = _agentKillTiers[agent];

            foreach (var killedAgent in killedAgents)
            {
                if (killedAgent.Character is CharacterObject killedCharacter)
                {
                    totalScore += killedCharacter.Tier + 1;
                }
            }

            return totalScore;
        }

        /// <summary>
        /// Same formula as the friendly score, read from the enemy dictionaries.
        /// </summary>
        private int CalculateEnemyComprehensiveScore(Agent agent)
        {
            var lordKills = _enemyLordDefeatingAgents.ContainsKey(agent) ? _enemyLordDefeatingAgents[agent].Count : 0;
            var lordKillsScore = lordKills * 10;

            var killScore = CalculateEnemyKillScore(agent);

            return killScore + lordKillsScore;
        }

        private int CalculateEnemyKillScore(Agent agent)
        {
            if (!_enemyAgentKillTiers.ContainsKey(agent))
            {
                return 0;
            }

            var totalScore = 0;
            var killedAgents = _enemyAgentKillTiers[agent];

            foreach (var killedAgent in killedAgents)
            {
                if (killedAgent.Character is CharacterObject killedCharacter)
                {
                    totalScore += killedCharacter.Tier + 1;
                }
            }

            return totalScore;
        }

        /// <summary>
        /// Agents killed, knocked out or gone by the end fail IsActive and are dropped, as are
        /// agents now below the tier threshold.
        /// </summary>
        private bool IsValidAgent(Agent agent)
        {
            return agent.Character is CharacterObject character &&
                   character.Tier >= BloodSoliderSettings.Instance.PromotionLevel &&
                   agent.IsActive() &&
                   agent.Origin is PartyGroupAgentOrigin partyOrigin &&
                   partyOrigin.Party == PartyBase.MainParty;
        }

        /// <summary>
        /// Returns the unrounded product; callers decide whether to floor or truncate it.
        /// </summary>
        private float CalculateRenownCost(int score)
        {
            var multiplier = BloodSoliderSettings.Instance.RenownCostMultiplier;
            return score * multiplier;
        }

        private List<PromotionCandidateData> GetPromotionCandidates(List<Agent> agents)
        {
            // Renown is read once here, so all affordability flags in this list use the same
            // snapshot.
            var availableRenown = Clan.PlayerClan.Renown;

            return agents
                .Select(agent =>
                {
                    var score = CalculateComprehensiveScore(agent);
                    // Floors the cost: score 7 with a multiplier of 1.5 gives 10.5, shown and
                    // charged as 10.
                    var renownCost = (int)System.Math.Floor(CalculateRenownCost(score));
                    var isAffordable = renownCost <= availableRenown;
                    var lordKills = _lordDefeatingAgents.ContainsKey(agent) ? _lordDefeatingAgents[agent].Count : 0;
                    var hint = Helper.GetPromotionHint(agent, _lordDefeatingAgents, _agentKillTiers);
                    // The shortfall text is appended to the hint, so it appears only for
                    // unaffordable candidates.
                    if (!isAffordable)
                    {
                        hint += "\n" + new TextObject("{=insufficient_renown}Insufficient renown ({REQUIRED} required, {AVAILABLE} available)")
                            .SetTextVariable("REQUIRED", renownCost.ToString())
                            .SetTextVariable("AVAILABLE", availableRenown.ToString("F1"));
                    }

                    return new PromotionCandidateData(
                        agent,
                        score,
                        agent.KillCount,
                        lordKills,
                        renownCost,
                        isAffordable,
                        BuildCombatDetails(agent),
                        hint);
                })
                .OrderByDescending(x => x.Score)
                .ThenBy(x => x.Agent.Name.ToString())
                .ToList();
        }

        /// <summary>
        /// Builds the one-line combat summary shown for a candidate, or a fallback text when
        /// nothing is recorded.
        /// </summary>
        private string BuildCombatDetails(Agent agent)
        {
            var parts = new List<string>();

            if (_agentKillTiers.TryGetValue(agent, out var killedAgents) && killedAgents.Count > 0)
            {
                // Example: victims of tiers 3, 3 and 1 give "T3 x 2 / T1 x 1"; victims without a
                // CharacterObject group under T0.
                var breakdown = string.Join(" / ", killedAgents
                    .GroupBy(killed => (killed.Character as CharacterObject)?.Tier ?? 0)
                    .OrderByDescending(group => group.Key)
                    .Select(group => $"T{group.Key} x {group.Count()}"));
                parts.Add(new TextObject("{=promotion_ui_kill_breakdown}Kill breakdown: {BREAKDOWN}")
                    .SetTextVariable("BREAKDOWN", breakdown)
                    .ToString());
            }

            if (_lordDefeatingAgents.TryGetValue(agent, out var lords) && lords.Count > 0)
            {
                // Duplicate hero names are collapsed, so each lord appears once even if recorded
                // more than once.
                var names = string.Join(", ", lords.Select(hero => hero.Name.ToString()).Distinct());
                parts.Add(new TextObject("{=promotion_lord_names}Defeated Lords: {LORDS}")
                    .SetTextVariable("LORDS", names)
                    .ToString());
            }

            // Sections are joined with the same " / " separator used inside the breakdown.
            return parts.Count > 0 ? string.Join(" / ", parts) : new TextObject("{=promotion_ui_no_record}No detailed combat record").ToString();
        }

        /// <summary>
        /// Called back by the selection layer with the chosen agents; affordability is checked
        /// again against live renown.
        /// </summary>
        private void PromoteSelectedAgents(List<Agent> agents)
        {
            foreach (var agent in agents)
            {
                var score = CalculateComprehensiveScore(agent);
                var renownCost = (int)System.Math.Floor(CalculateRenownCost(score));

                // Renown is read again on each pass, so deductions for earlier agents in this loop
                // can make later ones unaffordable; those are skipped with a message.
                if (Clan.PlayerClan.Renown < renownCost)
                {
                    MBInformationManager.AddQuickInformation(
                        new TextObject("{=insufficient_renown_promote}Insufficient renown to promote {NAME} ({REQUIRED} required, {AVAILABLE} available)")
                            .SetTextVariable("NAME", agent.Name)
                            .SetTextVariable("REQUIRED", renownCost.ToString())
                            .SetTextVariable("AVAILABLE", Clan.PlayerClan.Renown.ToString("F1"))
                    );
                    continue;
                }

                var clan = Clan.PlayerClan;
                // Index 0 of the occupation setting gives Lord; any other index gives Wanderer.
                var occupation = Helper.PromotionHeroOccupations.SelectedIndex == 0 ?
                    Occupation.Lord : Occupation.Wanderer;

                PromotionHelper.PromoteFriendlySolider(score * 2, agent, clan,
                    false, occupation);

                // Renown is deducted only after the promotion call, using the same floored cost
                // that was checked.
                RenownDeductionHelper.DeductRenown(clan, renownCost, true);

                MBInformationManager.AddQuickInformation(
                    new TextObject("{=promotion_success}Promoted {NAME} for {RENOUN} renown")
                        .SetTextVariable("NAME", agent.Name)
                        .SetTextVariable("RENOUN", renownCost.ToString())
                );
            }
        }
    }
}
