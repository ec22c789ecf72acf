/*
 * Skips the game's SetKilled for agent origins that the mission's CloneMissionLogic reports as
 * coming from clones. Without a mission or without that logic, the original always runs.
 */
using BloodLust.MissionLogics;
using HarmonyLib;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

[HarmonyPatch(typeof(SimpleAgentOrigin), "SetKilled")]
public class SimpleAgentOriginPatch
{
    /// <summary>
    /// 克隆出来的士兵在战场上死亡时, 不执行原版的 SetKilled。
    /// </summary>
    /// <param name="__instance">SimpleAgentOrigin instance</param>
    /// <returns>false 表示阻断游戏原版的 SetKilled 执行</returns>
    public static bool Prefix(SimpleAgentOrigin __instance)
    {
        Mission mission = Mission.Current;
        if (mission == null) return true;

        // The lookup is repeated on each call because the behavior belongs to the current mission.
        CloneMissionLogic cloneLogic = mission.GetMissionBehavior<CloneMissionLogic>();
        if (cloneLogic != null && cloneLogic.IsOriginFromClone(__instance))
        {
            return false;
        }

        return true;
    }
}
