/*
 * Prefix on SimpleAgentOrigin.SetKilled that skips the call when the current mission's
 * CloneMissionLogic reports the origin as belonging to a clone. Outside a mission, without that
 * logic, or for any other origin, the game's SetKilled runs.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.MountAndBlade;
using BloodLust.MissionLogics;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(SimpleAgentOrigin), nameof(SimpleAgentOrigin.SetKilled))]
    public class SimpleAgentOriginPatch
    {
        public static bool Prefix(SimpleAgentOrigin __instance)
        {
            // 当前战斗
            Mission mission = Mission.Current;
            if (mission == null) return true; // 不是战斗，不拦截

            // 拿到 CloneMissionLogic 实例
            var cloneLogic = mission.GetMissionBehavior<CloneMissionLogic>();
            if (cloneLogic != null)
            {
                // ★ 如果是克隆体，直接跳过 SetKilled()
                if (cloneLogic.IsOriginFromClone(__instance))
                {
                    return false;
                }
            }

            // 普通士兵不拦截
            return true;
        }
    }
}
