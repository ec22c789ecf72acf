/*
 * When a human agent stops being AI-controlled, this Harmony prefix unsubscribes its
 * HumanAIComponent's DisablePickUpForAgentIfNeeded handler from the agent's wielded-item and
 * mounted-state events before the game's own OnAgentControllerChanged runs.
 */
using HarmonyLib;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Core;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(AgentHumanAILogic), "OnAgentControllerChanged")]
    static class AgentHumanAILogicPatch
    {
        /// <summary>
        /// The prefix returns void, so the game's method always runs afterwards; this code only
        /// edits the agent's event subscriptions.
        /// </summary>
        static void Prefix(Agent agent, AgentControllerType oldController)
        {
            try
            {
                if (agent == null || !agent.IsHuman)
                {
                    return;
                }

                // 只在从 AI 控制变为非 AI 控制时处理
                if (!((agent.Controller != AgentControllerType.AI) && (oldController == AgentControllerType.AI)))
                {
                    return;
                }

                if (agent.HumanAIComponent == null)
                {
                    return;
                }

                // 直接从委托列表里移除相关方法，避免后续事件还去调用本体
                if (agent.OnAgentWieldedItemChange != null)
                {
                    // Removing a handler that was never added leaves the delegate unchanged, so a
                    // second switch away from AI needs no extra check.
                    agent.OnAgentWieldedItemChange -= agent.HumanAIComponent.DisablePickUpForAgentIfNeeded;
                }

                if (agent.OnAgentMountedStateChanged != null)
                {
                    agent.OnAgentMountedStateChanged -= agent.HumanAIComponent.DisablePickUpForAgentIfNeeded;
                }
            }
            catch
            {
                // 吞异常：避免游戏因为这个方法里的 NRE 直接崩掉
            }

        }
    }

}
