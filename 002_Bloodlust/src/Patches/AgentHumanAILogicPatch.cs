/*
 * Before the game handles a human agent leaving AI control, this detaches the AI component's
 * pick-up handler from the agent's wielded-item and mounted-state events, so neither event calls
 * it afterwards. The prefix returns nothing, so the original method always runs after it.
 */
using System;
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

/// <summary>
/// 游戏原版会在英雄退出接管机器时调用 HumanAIComponent.DisablePickUpForAgentIfNeeded，
/// 该方法依赖 PathFaceRecord 等运行时表，坐在载具上的 AI 尚未完成初始化时会为空并触发异常。
/// </summary>
[HarmonyPatch(typeof(AgentHumanAILogic), "OnAgentControllerChanged")]
internal static class AgentHumanAILogicPatch
{
    /// <summary>
    /// Acts only when oldController was AI and the current controller is not. Any exception is
    /// swallowed so the original handler still runs.
    /// </summary>
    private static void Prefix(Agent agent, AgentControllerType oldController)
    {
        try
        {
            if (agent == null || !agent.IsHuman)
            {
                return;
            }

            if (agent.Controller == AgentControllerType.AI)
            {
                return;
            }

            if (oldController != AgentControllerType.AI || agent.HumanAIComponent == null)
            {
                return;
            }

            if (agent.OnAgentWieldedItemChange != null)
            {
                agent.OnAgentWieldedItemChange -= new Action(agent.HumanAIComponent.DisablePickUpForAgentIfNeeded);
            }

            if (agent.OnAgentMountedStateChanged != null)
            {
                agent.OnAgentMountedStateChanged -= new Action(agent.HumanAIComponent.DisablePickUpForAgentIfNeeded);
            }
        }
        catch
        {
        }
    }
}
