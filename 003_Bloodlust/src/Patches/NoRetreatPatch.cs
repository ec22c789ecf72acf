/*
 * Harmony prefixes that, while both SoliderCombatEnable and EnemyNoRunning are on, stop agents
 * from panicking or retreating and stop formations from choosing the retreat behavior. Agent-level
 * patches ask ShouldSkipPatch whether the agent is exempt; formation-level patches ask
 * ShouldSkipFormationPatch. An exempt case or a disabled setting returns true, so the game's
 * method runs as usual. Apart from the siege attacker exemption, nothing here checks which side an
 * agent belongs to.
 */
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches
{
    public static class NoRetreatPatch
    {
        // 工具方法：是否跳过
        private static bool ShouldSkipPatch(CommonAIComponent component)
        {
            if (component == null) return true;
            var agent = GetAgent(component);
            if (agent == null) return true;
            if (agent.CurrentlyUsedGameObject != null) return true;
            
            var mission = agent.Mission;
            if (mission != null && mission.IsSiegeBattle && agent.Team != null)
            {
                if (agent.Team.Side == BattleSideEnum.Attacker)
                {
                    if (agent.Team.TeamAI is TeamAISiegeComponent ai)
                    {
                        var navId = agent.GetCurrentNavigationFaceId();
                        if (ai.IsPrimarySiegeWeaponNavmeshFaceId(navId))
                        {
                            return true; // 豁免主攻城器械附近
                        }
                        if ((navId % 10) == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private static bool ShouldSkipFormationPatch(Formation formation)
        {
            // A null formation is exempt as well as one with detachments.
            if (formation == null) return true;
            if (formation.Detachments != null && formation.Detachments.Count > 0)
            {
                // 有分离部队，跳过强制无撤退
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Field reference to AgentComponent's Agent member, read by name through AccessTools so
        /// the owning agent of a CommonAIComponent can be reached.
        /// </summary>
        private static readonly AccessTools.FieldRef<AgentComponent, Agent> GetAgent = AccessTools.FieldRefAccess<AgentComponent, Agent>("Agent");

        [HarmonyPatch(typeof(CommonAIComponent), "CanPanic")]
        public class CanPanicPatch
        {
            static bool Prefix(CommonAIComponent __instance, ref bool __result)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipPatch(__instance)) return true;
                    // Reporting false and skipping the original means a non-exempt agent is never
                    // considered able to panic.
                    __result = false;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(CommonAIComponent), "Panic")]
        public class PanicPatch
        {
            static bool Prefix(CommonAIComponent __instance)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipPatch(__instance)) return true;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(CommonAIComponent), "Retreat")]
        public class RetreatPatch
        {
            static bool Prefix(CommonAIComponent __instance)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipPatch(__instance)) return true;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(CommonAIComponent), "OnTickParallel")]
        public class OnTickParallelPatch
        {
            static void Prefix(CommonAIComponent __instance)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipPatch(__instance)) return;
                    // Morale is raised to a floor of 0.02 before the game's tick runs: a morale of
                    // 0 becomes 0.02, while 0.5 is left as is.
                    if (__instance.Morale < 0.02f)
                    {
                        __instance.Morale = 0.02f;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(MissionAgentPanicHandler), "OnAgentPanicked")]
        public class MissionAgentPanicHandlerPatch
        {
            static bool Prefix(Agent agent)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    // A null agent, or one without a CommonAIComponent, passes null here, which
                    // ShouldSkipPatch treats as exempt, so the game's handler runs.
                    var comp = agent?.CommonAIComponent;
                    if (ShouldSkipPatch(comp)) return true;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(BehaviorRetreat), "GetAiWeight")]
        public class BehaviorRetreatWeightPatch
        {
            static bool Prefix(BehaviorRetreat __instance, ref float __result)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipFormationPatch(__instance.Formation)) return true;
                    // Returns a weight of 0.0001 in place of the game's value, so retreat scores
                    // near zero whenever the formation is not exempt.
                    __result = 0.0001f;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(BehaviorRetreat), "TickOccasionally")]
        public class BehaviorRetreatTickPatch
        {
            static bool Prefix(BehaviorRetreat __instance)
            {
                if (BloodSoliderSettings.Instance.SoliderCombatEnable && BloodSoliderSettings.Instance.EnemyNoRunning)
                {
                    if (ShouldSkipFormationPatch(__instance.Formation)) return true;
                    // Skipping TickOccasionally means a non-exempt formation that still ends up in
                    // this behavior runs none of the retreat behavior's periodic logic.
                    return false;
                }
                return true;
            }
        }
    }
}
