/*
 * Stops AI soldiers from panicking or retreating according to the combat settings. Every patch
 * funnels into ShouldPreventTeamRetreat, which decides per team from the mission type, the player
 * team and the settings. In field battles, panic and the coordinated retreat tactic are blocked.
 * Sieges also block agent retreat, the wall-breach retreat decision and retreat orders to AI
 * formations. The formation patch has no attribute, so ApplyMissionPatches must install it once a
 * mission exists.
 */
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

/// <summary>
/// 防止 AI 逃跑。对玩家所在队伍与敌方队伍分别生效。
/// 恐慌 / 主动恐慌方法查找：Harmony 对 CommonAIComponent.CanPanic / Panic 做前缀跳过。
/// </summary>
public static class NoRetreatPatch
{
    /// <summary>
    /// Set after SetMovementOrder is patched, so later missions do not patch it again.
    /// </summary>
    private static bool _missionPatchesApplied;

    internal static void ApplyMissionPatches(Harmony harmony, Mission mission)
    {
        // Only the mission that is current is patched; a null or non-current mission is ignored.
        if (_missionPatchesApplied || mission == null || Mission.Current != mission)
        {
            return;
        }

        harmony.Patch(
            AccessTools.Method(typeof(Formation), nameof(Formation.SetMovementOrder)),
            new HarmonyMethod(typeof(SiegeFormationRetreatPatch), "Prefix"));

        _missionPatchesApplied = true;
    }

    /// <summary>
    /// Reads the Agent field of an AgentComponent directly, which gives the panic and retreat
    /// patches the owning agent.
    /// </summary>
    private static readonly AccessTools.FieldRef<AgentComponent, Agent> GetAgent =
        AccessTools.FieldRefAccess<AgentComponent, Agent>("Agent");

    private static bool ShouldPreventPanic(CommonAIComponent component)
    {
        if (component == null)
        {
            return false;
        }

        return ShouldPreventRetreat(GetAgent(component));
    }

    internal static bool ShouldPreventRetreat(Agent agent)
    {
        // Only active, AI-controlled humans are held; player-controlled and non-human agents are
        // left alone.
        if (agent == null ||
            !agent.IsHuman ||
            !agent.IsAIControlled ||
            !agent.IsActive())
        {
            return false;
        }

        return ShouldPreventTeamRetreat(agent.Team);
    }

    private static bool ShouldPreventTeamRetreat(Team team)
    {
        BloodSoliderSettings s = BloodSoliderSettings.Instance;
        if (!s.SoliderCombatEnable)
        {
            return false;
        }

        Mission mission = team?.Mission;
        Team playerTeam = mission?.PlayerTeam;
        // Nothing is blocked before deployment finishes or once the mission has ended or is
        // ending.
        if (team == null ||
            mission == null ||
            playerTeam == null ||
            !mission.IsDeploymentFinished ||
            mission.MissionEnded ||
            mission.MissionIsEnding ||
            mission.IsMissionEnding)
        {
            return false;
        }

        // In a field battle, the player team follows PlayerNoRunning and hostile teams follow
        // EnemyNoRunning. An allied team that is not the player team is never held.
        if (mission.IsFieldBattle)
        {
            if (team == playerTeam)
            {
                return s.PlayerNoRunning;
            }

            return s.EnemyNoRunning && team.IsEnemyOf(playerTeam);
        }

        // In a siege, only hostile teams are held, and only with EnemyNoRunningInSiege on; other
        // mission kinds return false.
        return mission.IsSiegeBattle && s.EnemyNoRunningInSiege && team.IsEnemyOf(playerTeam);
    }

    private static bool ShouldPreventSiegeRetreat(Team team) =>
        team?.Mission?.IsSiegeBattle == true && ShouldPreventTeamRetreat(team);

    [HarmonyPatch(typeof(CommonAIComponent), nameof(CommonAIComponent.CanPanic))]
    private static class CanPanicPatch
    {
        private static bool Prefix(CommonAIComponent __instance, ref bool __result)
        {
            if (!ShouldPreventPanic(__instance))
            {
                return true;
            }

            __result = false;
            return false;
        }
    }

    [HarmonyPatch(typeof(CommonAIComponent), nameof(CommonAIComponent.Panic))]
    private static class PanicPatch
    {
        private static bool Prefix(CommonAIComponent __instance) =>
            !ShouldPreventPanic(__instance);
    }

    [HarmonyPatch(typeof(CommonAIComponent), nameof(CommonAIComponent.Retreat))]
    private static class SiegeAgentRetreatPatch
    {
        /// <summary>
        /// Lets the original retreat run unless the agent exists, its team qualifies under the
        /// siege rules, and the agent itself passes the per-agent checks.
        /// </summary>
        private static bool Prefix(CommonAIComponent __instance) =>
            GetAgent(__instance) is not { } agent ||
            !ShouldPreventSiegeRetreat(agent.Team) ||
            !ShouldPreventRetreat(agent);
    }

    [HarmonyPatch(typeof(TacticBreachWalls), "ShouldRetreat")]
    private static class SiegeAssaultRetreatDecisionPatch
    {
        private static bool Prefix(TacticBreachWalls __instance, ref bool __result)
        {
            if (!ShouldPreventSiegeRetreat(((TacticComponent)__instance).Team))
            {
                return true;
            }

            __result = false;
            return false;
        }
    }

    private static class SiegeFormationRetreatPatch
    {
        /// <summary>
        /// Drops only retreat orders given to AI-controlled formations of qualifying siege teams;
        /// every other order passes through.
        /// </summary>
        private static bool Prefix(Formation __instance, MovementOrder input) =>
            input.OrderType != OrderType.Retreat ||
            !__instance.IsAIControlled ||
            !ShouldPreventSiegeRetreat(__instance.Team);
    }

    [HarmonyPatch(typeof(TacticCoordinatedRetreat), "GetTacticWeight")]
    private static class CoordinatedRetreatWeightPatch
    {
        private static bool Prefix(TacticCoordinatedRetreat __instance, ref float __result)
        {
            // Only in a qualifying field battle is the coordinated retreat weight replaced by -1;
            // sieges are covered by the other patches.
            if (__instance.Team?.Mission?.IsFieldBattle != true ||
                !ShouldPreventTeamRetreat(((TacticComponent)__instance).Team))
            {
                return true;
            }

            __result = -1f;
            return false;
        }
    }
}
