/*
 * Replaces the workshop behavior's input daily change with zero and skips the game's computation
 * whenever FixHelper.IsRosterNull reports true for the workshop's settlement; otherwise the
 * original runs.
 */
using System.Reflection;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;

namespace Bloodlust.Patches;

[HarmonyPatch]
public static class FixInputDailyChange
{
    /// <summary>
    /// The target is an explicit interface implementation, so it is looked up by its full
    /// interface-qualified name.
    /// </summary>
    private static MethodBase TargetMethod() =>
        AccessTools.Method(typeof(WorkshopsCampaignBehavior),
            "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetInputDailyChange");

    private static bool Prefix(WorkshopsCampaignBehavior __instance, Workshop workshop, ref ExplainedNumber __result)
    {
        if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
        {
            __result = new ExplainedNumber(0f, false, null);
            return false;
        }

        return true;
    }
}
