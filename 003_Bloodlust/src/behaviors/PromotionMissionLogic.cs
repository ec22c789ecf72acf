/*
 * Records, during a battle mission, which human non-hero party troops at or above the configured
 * tier killed whom, and afterwards turns those records into promotions. OnAgentRemoved fills three
 * collections for the player's main party and three matching ones for troops hostile to the
 * player's team: a candidate list, each killer's non-hero victims, and each killer's defeated
 * enemy heroes. When the result is ready, a player victory opens a selection layer of scored,
 * renown-priced main-party candidates, and the agents the player picks come back through
 * PromoteSelectedAgents. Each enemy clan may promote its single best scorer if its renown covers
 * the cost. The selection layer is ticked on every mission tick and closed when the mission ends.
 */
using BloodLust.behaviors;
using HarmonyLib;
using System;
using System.Linq;
using Bannerlord.UIExtenderEx;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.ModuleManager;
using BloodLust.mcm;
using Newtonsoft.Json.Linq;

namespace BloodLust.behaviors
{
    /// <summary>
    /// Holds per-battle kill records only; a new instance starts with all six collections empty,
    /// and nothing here clears them.
    /// </summary>
    public class PromotionMissionLogic : MissionLogic
    {
        /// <summary>
        /// Main-party candidates in the order of their first recorded kill; the Contains check
        /// keeps each agent in the list only once.
        /// </summary>
        private readonly System.Collections.Generic.List<Agent> _potentialPromotionAgents = new System.Collections.Generic.List<Agent>();
        /// <summary>
        /// Enemy-team heroes each main-party killer defeated; the score counts list entries, while
        /// BuildCombatDetails shows each name once.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Hero>> _lordDefeatingAgents = new System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Hero>>();
        /// <summary>
        /// Non-hero victims per main-party killer; each victim adds its tier plus one to the
        /// killer's score.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Agent>> _agentKillTiers = new System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Agent>>();

        // Enemy promotion tracking
        private readonly System.Collections.Generic.List<Agent> _enemyPotentialPromotionAgents = new System.Collections.Generic.List<Agent>();
        /// <summary>
        /// Enemy-side twin of _lordDefeatingAgents, read only by CalculateEnemyComprehensiveScore.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Hero>> _enemyLordDefeatingAgents = new System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Hero>>();
        /// <summary>
        /// Enemy-side twin of _agentKillTiers, scored with the same tier-plus-one rule.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Agent>> _enemyAgentKillTiers = new System.Collections.Generic.Dictionary<Agent, System.Collections.Generic.List<Agent>>();

        /// <summary>
        /// agentState is not inspected, so any removal that has both an affector and a victim is
        /// recorded.
        /// </summary>
        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
            // Mounts and other non-human agents are ignored both as killers and as victims.
            if (affectorAgent == null || affectedAgent == null || !affectorAgent.IsHuman || !affectedAgent.IsHuman) return;
            if (!BloodLust.mcm.BloodSoliderSettings.Instance.EnableSoliderPromotion) return;
            // Arena fights never add to any record.
            if (Mission.Current.CombatType == Mission.MissionCombatType.ArenaCombat) return;

            // Check team restrictions before processing
            if (BloodLust.mcm.BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam &&
                !BloodLust.helpers.Helper.IsOnPlayerTeam(affectorAgent)) return;

            // Only troops spawned from a party can qualify, and heroes are never candidates
            // themselves.
            if (affectorAgent.Origin is PartyGroupAgentOrigin origin && !affectorAgent.IsHero)
            {
                // The tier threshold is checked when the kill happens; for friendly troops
                // IsValidAgent checks it again when the result is ready.
                if (affectorAgent.Character is CharacterObject character && character.Tier >= BloodLust.mcm.BloodSoliderSettings.Instance.PromotionLevel)
                {
                    // Friendly promotion logic
                    if (origin.Party == PartyBase.MainParty && BloodLust.mcm.BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion)
                    {
                        if (!_potentialPromotionAgents.Contains(affectorAgent)) _potentialPromotionAgents.Add(affectorAgent);
                        // No team check is made for non-hero victims, so any human non-hero victim
                        // counts toward the kill score.
                        if (!affectedAgent.IsHero)
                        {
                            if (!_agentKillTiers.ContainsKey(affectorAgent)) _agentKillTiers[affectorAgent] = new System.Collections.Generic.List<Agent>();
                            _agentKillTiers[affectorAgent].Add(affectedAgent);
                        }

                        // A hero victim counts only if they were on an enemy team and
                        // Helper.GetHero resolves a Hero for them.
                        if (affectedAgent.IsHero && affectedAgent.Team.IsEnemyOf(affectorAgent.Team))
                        {
                            Hero hero = BloodLust.helpers.Helper.GetHero(affectedAgent);
                            if (hero != null)
                            {
                                if (!_lordDefeatingAgents.ContainsKey(affectorAgent)) _lordDefeatingAgents[affectorAgent] = new System.Collections.Generic.List<Hero>();
                                _lordDefeatingAgents[affectorAgent].Add(hero);
                            }
                        }
                    }
                    // Enemy promotion logic
                    else if (!BloodLust.mcm.BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam &&
                             affectorAgent.Team.IsEnemyOf(Mission.Current.PlayerTeam) &&
                             BloodLust.mcm.BloodSoliderSettings.Instance.EnableEnemySoliderPromotion)
                    {
                        // Reached only for troops outside the main party whose team is hostile to
                        // the player's team, so troops from allied parties record nothing.
                        if (!_enemyPotentialPromotionAgents.Contains(affectorAgent)) _enemyPotentialPromotionAgents.Add(affectorAgent);
                        if (!affectedAgent.IsHero)
                        {
                            if (!_enemyAgentKillTiers.ContainsKey(affectorAgent)) _enemyAgentKillTiers[affectorAgent] = new System.Collections.Generic.List<Agent>();
                            _enemyAgentKillTiers[affectorAgent].Add(affectedAgent);
                        }

                        if (affectedAgent.IsHero && affectedAgent.Team.IsEnemyOf(affectorAgent.Team))
                        {
                            Hero hero = BloodLust.helpers.Helper.GetHero(affectedAgent);
                            if (hero != null)
                            {
                                if (!_enemyLordDefeatingAgents.ContainsKey(affectorAgent)) _enemyLordDefeatingAgents[affectorAgent] = new System.Collections.Generic.List<Hero>();
                                _enemyLordDefeatingAgents[affectorAgent].Add(hero);
                            }
                        }
                    }
                }
            }
        }

        public override void OnMissionResultReady(MissionResult missionResult)
        {
            // The selection layer is offered only after a player victory.
            if (missionResult.PlayerVictory && BloodLust.mcm.BloodSoliderSettings.Instance.EnableSoliderPromotion)
            {
                // Handle friendly soldier promotion
                if (BloodLust.mcm.BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion)
                {
                    ShowPromotionSelectionInquiry();
                }
            }

            // Handle enemy soldier promotion
            if (!BloodLust.mcm.BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam &&
                BloodLust.mcm.BloodSoliderSettings.Instance.EnableSoliderPromotion &&
                BloodLust.mcm.BloodSoliderSettings.Instance.EnableEnemySoliderPromotion)
            {
                // Enemy promotions run whatever the battle outcome, provided the three settings
                // allow them.
                HandleEnemyPromotions();
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            // Advances the selection layer every frame while the mission is running.
            BloodLust.views.PromotionSelectionLayer.Tick();
        }

        protected override void OnEndMission()
        {
            // Closes any selection layer opened by ShowPromotionSelectionInquiry before the base
            // mission teardown runs.
            BloodLust.views.PromotionSelectionLayer.Close();
            base.OnEndMission();
        }

        private void HandleEnemyPromotions()
        {
            if (_enemyPotentialPromotionAgents.Count == 0) return;

            // The first Where ensures the cast and the owner chain used in GroupBy are never null.
            // Minor factions and the player's own clan are dropped, so each remaining group is one
            // lord clan's troops.
            var enemyClanAgentGroups = _enemyPotentialPromotionAgents
                .Where(agent => (agent?.Origin as PartyGroupAgentOrigin)?.Party?.Owner?.Clan != null)
                .GroupBy(agent => ((PartyGroupAgentOrigin)agent.Origin).Party.Owner.Clan)
                .Where(group => group.Key != null && !group.Key.IsMinorFaction && group.Key != Clan.PlayerClan);

            foreach (var group in enemyClanAgentGroups)
            {
                Clan clan = group.Key;
                // Takes the highest score at or above MinScoresForPromotion. On a tie, the
                // ordering keeps the agent that first entered the candidate list.
                var bestEnemyAgent = group.Select(agent => new { Agent = agent, Score = CalculateEnemyComprehensiveScore(agent) })
                    .Where(x => x.Score >= BloodLust.mcm.BloodSoliderSettings.Instance.MinScoresForPromotion)
                    .OrderByDescending(x => x.Score)
                    .FirstOrDefault();

                if (bestEnemyAgent != null)
                {
                    // The cost here is compared without flooring, but the cast below truncates it.
                    // For example, a score of 17 with a multiplier of 1.5 requires 25.5 renown and
                    // deducts 25.
                    float renownCost = CalculateRenownCost(bestEnemyAgent.Score);
                    if (clan.Renown >= renownCost)
                    {
                        // The score is doubled before it is passed on, as in the friendly path.
                        BloodLust.helpers.PromotionHelper.PromoteAISoldier(bestEnemyAgent.Score * 2, bestEnemyAgent.Agent, clan);
                        BloodLust.helpers.RenownDeductionHelper.DeductRenown(clan, (int)renownCost, true);
                        var message = new TextObject("{=enemy_promotion_message}{CLAN_NAME}嘉奖了士兵{SOLDIER_NAME}的英勇，将其册封为贵族。")
                            .SetTextVariable("CLAN_NAME", clan.Name)
                            .SetTextVariable("SOLDIER_NAME", bestEnemyAgent.Agent.Character.Name);
                        // Red text marks the message as an enemy event.
                        TaleWorlds.Library.InformationManager.DisplayMessage(new TaleWorlds.Library.InformationMessage(message.ToString(), Colors.Red));
                    }
                }
            }
        }
        private void ShowPromotionSelectionInquiry()
        {
            var eligibleAgents = GetEligibleAgents();

            // Without eligible agents the battle ends with no layer and no message.
            if (eligibleAgents.Count == 0)
            {
                return;
            }

            var promotionCandidates = GetPromotionCandidates(eligibleAgents);

            if (promotionCandidates.Count == 0)
            {
                return;
            }

            // The layer receives a callback; PromoteSelectedAgents runs with whichever agents the
            // player confirms.
            BloodLust.views.PromotionSelectionLayer.Show(promotionCandidates, PromoteSelectedAgents);
        }

        // Get all eligible agents, scored and sorted in descending order (no limit)
        private System.Collections.Generic.List<Agent> GetEligibleAgents()
        {
            return GetComprehensiveScoringAgents();
        }




        // Get list of high-score soldiers sorted by comprehensive score in descending order
        private System.Collections.Generic.List<Agent> GetComprehensiveScoringAgents()
        {
            // Agents are filtered through IsValidAgent first, then by the minimum score, and are
            // returned best first.
            return _potentialPromotionAgents
                .Where(IsValidAgent)
                .Select(agent => new { Agent = agent, Score = CalculateComprehensiveScore(agent) })
                .Where(x => x.Score >= BloodLust.mcm.BloodSoliderSettings.Instance.MinScoresForPromotion)
                .OrderByDescending(x => x.Score)
                .Select(x => x.Agent)
                .ToList();
        }

        /// <summary>
        /// Example: victims of tiers 2, 2 and 4 give 3+3+5 = 11, and one defeated lord adds 10, for
        /// a total of 21.
        /// </summary>
        private int CalculateComprehensiveScore(Agent agent)
        {
            int lordKillScore = _lordDefeatingAgents.ContainsKey(agent) ? _lordDefeatingAgents[agent].Count : 0;
            int lordBonus = lordKillScore * 10;
            int killScore = CalculateKillScore(agent);
            return killScore + lordBonus;
        }

        private int CalculateKillScore(Agent agent)
        {
            if (!_agentKillTiers.ContainsKey(agent)) return 0;

            int killScore = 0;
            foreach (var killedAgent in _agentKillTiers[agent])
            {
                if (killedAgent.Character is CharacterObject character)
                {
                    // The +1 makes even a tier-0 victim worth a point; a victim whose Character is
                    // not a CharacterObject adds nothing.
                    killScore += character.Tier + 1;
                }
            }
            return killScore;
        }

        /// <summary>
        /// Same formula as CalculateComprehensiveScore, applied to the enemy-side records.
        /// </summary>
        private int CalculateEnemyComprehensiveScore(Agent agent)
        {
            int lordKillScore = _enemyLordDefeatingAgents.ContainsKey(agent) ? _enemyLordDefeatingAgents[agent].Count : 0;
            int lordBonus = lordKillScore * 10;
            int killScore = CalculateEnemyKillScore(agent);
            return killScore + lordBonus;
        }

        private int CalculateEnemyKillScore(Agent agent)
        {
            if (!_enemyAgentKillTiers.ContainsKey(agent)) return 0;

            int killScore = 0;
            foreach (var killedAgent in _enemyAgentKillTiers[agent])
            {
                if (killedAgent.Character is CharacterObject character)
                {
                    killScore += character.Tier + 1;
                }
            }
            return killScore;
        }

        private bool IsValidAgent(Agent agent)
        {
            // Agents that are no longer active, or that left the main party, are dropped even if
            // their kills were recorded.
            return agent.Character is CharacterObject character && character.Tier >= BloodLust.mcm.BloodSoliderSettings.Instance.PromotionLevel && agent.IsActive() &&
                   agent.Origin is PartyGroupAgentOrigin origin && origin.Party == PartyBase.MainParty;
        }

        // Renown cost calculation method
        private float CalculateRenownCost(int score)
        {
            // With a multiplier of 0 every promotion costs no renown.
            float multiplier = BloodLust.mcm.BloodSoliderSettings.Instance.RenownCostMultiplier;
            return score * multiplier;
        }

        // Get candidate data with scores and renown costs
        private System.Collections.Generic.List<BloodLust.views.PromotionCandidateData> GetPromotionCandidates(System.Collections.Generic.List<Agent> agents)
        {
            // Renown is read once, so each candidate's affordability is judged against the full
            // total, not what is left after the others. PromoteSelectedAgents checks renown again
            // for each agent.
            float availableRenown = Clan.PlayerClan.Renown;
            // The result is ordered by score, with ties broken alphabetically by agent name.
            return agents.Select(agent =>
            {
                int score = CalculateComprehensiveScore(agent);
                // The cost is floored here and in PromoteSelectedAgents, so the shown and charged
                // costs match. For example, 21 × 1.5 = 31.5 becomes 31.
                int renownCost = (int)Math.Floor(CalculateRenownCost(score));
                bool canAfford = renownCost <= availableRenown;
                int lordKillScore = _lordDefeatingAgents.ContainsKey(agent) ? _lordDefeatingAgents[agent].Count : 0;
                string hint = BloodLust.helpers.Helper.GetPromotionHint(agent, _lordDefeatingAgents, _agentKillTiers);

                if (!canAfford)
                {
                    hint += "\n" + new TextObject("{=insufficient_renown}Insufficient renown ({REQUIRED} required, {AVAILABLE} available)")
                        .SetTextVariable("REQUIRED", renownCost.ToString())
                        .SetTextVariable("AVAILABLE", availableRenown.ToString("F1"))
                        .ToString();
                }

                // agent.KillCount is the engine's own counter, so it can differ from the number of
                // entries in _agentKillTiers.
                return new BloodLust.views.PromotionCandidateData(
                    agent,
                    score,
                    agent.KillCount,
                    lordKillScore,
                    renownCost,
                    canAfford,
                    BuildCombatDetails(agent),
                    hint);
            }).OrderByDescending(x => x.Score)
            .ThenBy(x => x.Agent.Name.ToString())
            .ToList();
        }

        private string BuildCombatDetails(Agent agent)
        {
            var segments = new System.Collections.Generic.List<string>();

            if (_agentKillTiers.TryGetValue(agent, out var soldierKills) && soldierKills.Count > 0)
            {
                // Victims are grouped by tier, highest first. For example, victims of T3, T3 and
                // T1 become "T3 x 2 / T1 x 1"; victims without a CharacterObject count as T0.
                string breakdown = string.Join(" / ", soldierKills
                    .Select(killed => (killed.Character as CharacterObject)?.Tier ?? 0)
                    .GroupBy(tier => tier)
                    .OrderByDescending(group => group.Key)
                    .Select(group => $"T{group.Key} x {group.Count()}"));

                segments.Add(new TextObject("{=promotion_ui_kill_breakdown}Kill breakdown: {BREAKDOWN}")
                    .SetTextVariable("BREAKDOWN", breakdown)
                    .ToString());
            }

            if (_lordDefeatingAgents.TryGetValue(agent, out var lordKills) && lordKills.Count > 0)
            {
                // Distinct collapses repeated names, so a lord recorded twice is listed once.
                string lordNames = string.Join(", ", lordKills.Select(hero => hero.Name.ToString()).Distinct());
                segments.Add(new TextObject("{=promotion_lord_names}Defeated Lords: {LORDS}")
                    .SetTextVariable("LORDS", lordNames)
                    .ToString());
            }

            // When both lists are empty, a fallback text is returned instead of an empty string.
            return segments.Count > 0 ? string.Join(" / ", segments) : new TextObject("{=promotion_ui_no_record}No detailed combat record").ToString();
        }

        private void PromoteSelectedAgents(System.Collections.Generic.List<Agent> agents)
        {
            // Agents are handled in the order given. Renown is checked live for each one, so
            // earlier promotions can leave later choices unaffordable; those are skipped with a
            // notice.
            foreach (var agent in agents)
            {
                int comprehensiveScore = CalculateComprehensiveScore(agent);
                int renownCost = (int)Math.Floor(CalculateRenownCost(comprehensiveScore));

                if (Clan.PlayerClan.Renown < renownCost)
                {
                    MBInformationManager.AddQuickInformation(
                        new TextObject("{=insufficient_renown_promote}Insufficient renown to promote {NAME} ({REQUIRED} required, {AVAILABLE} available)")
                        .SetTextVariable("NAME", agent.Name)
                        .SetTextVariable("REQUIRED", renownCost.ToString())
                        .SetTextVariable("AVAILABLE", Clan.PlayerClan.Renown.ToString("F1")));
                    continue;
                }

                Clan playerClan = Clan.PlayerClan;
                // Picker index 0 gives a Lord, and any other index gives a Wanderer.
                Occupation occupation = BloodLust.helpers.Helper.PromotionHeroOccupations.SelectedIndex == 0 ? Occupation.Lord : Occupation.Wanderer;
                // The doubled score mirrors PromoteAISoldier in the enemy path.
                BloodLust.helpers.PromotionHelper.PromoteFriendlySolider(comprehensiveScore * 2, agent, playerClan, false, occupation);
                // Renown is deducted only after the promotion call, using the same floored cost
                // the layer displayed.
                BloodLust.helpers.RenownDeductionHelper.DeductRenown(playerClan, renownCost, true);

                MBInformationManager.AddQuickInformation(
                    new TextObject("{=promotion_success}Promoted {NAME} for {RENOUN} renown")
                    .SetTextVariable("NAME", agent.Name)
                    .SetTextVariable("RENOUN", renownCost.ToString()));
            }
        }
    }
}
