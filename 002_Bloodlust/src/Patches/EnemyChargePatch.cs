/*
 * Makes enemy teams charge once deployment in a field battle is over. ApplyInitialCharge resets
 * the tactic of each qualifying team AI. While the same checks hold, the charge tactic's weight is
 * forced to ForcedChargeWeight and the game's own weighting is skipped.
 */
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

/// <summary>
/// 部署结束后，野战中的敌方队伍强制选择冲锋战术。
/// </summary>
public static class EnemyChargePatch
{
    private const float ForcedChargeWeight = 10000f;

    internal static void ApplyInitialCharge(Mission mission)
    {
        Team playerTeam = mission?.PlayerTeam;
        // Without a player team there is no side to be hostile to, so no team is touched.
        if (playerTeam == null)
        {
            return;
        }

        for (int i = 0; i < mission.Teams.Count; i++)
        {
            Team team = mission.Teams[i];
            if (ShouldForceCharge(team) && team.TeamAI != null)
            {
                team.TeamAI.ResetTactic(false);
            }
        }
    }

    /// <summary>
    /// True only in a field battle after deployment and before the mission ends, with both settings
    /// on and the team hostile to the player team.
    /// </summary>
    private static bool ShouldForceCharge(Team team) =>
        team?.Mission is { } mission &&
        mission.PlayerTeam is { } playerTeam &&
        mission.IsFieldBattle &&
        mission.IsDeploymentFinished &&
        !mission.IsMissionEnding &&
        BloodSoliderSettings.Instance.SoliderCombatEnable &&
        BloodSoliderSettings.Instance.EnemyChargeAfterDeployment &&
        team.IsEnemyOf(playerTeam);

    [HarmonyPatch(typeof(TacticCharge), "GetTacticWeight")]
    private static class TacticChargeWeightPatch
    {
        private static bool Prefix(TacticCharge __instance, ref float __result)
        {
            if (!ShouldForceCharge(((TacticComponent)__instance).Team))
            {
                return true;
            }

            __result = ForcedChargeWeight;
            return false;
        }
    }
}
