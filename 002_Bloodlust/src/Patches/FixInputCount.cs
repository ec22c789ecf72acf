/*
 * Three Harmony prefixes guard the explicitly implemented warehouse queries of
 * WorkshopsCampaignBehavior for input count, output count and daily output change. Each asks the
 * shared helper whether the settlement's warehouse roster is missing. If it is, the prefix
 * supplies zero and returns false so Harmony skips the original method; otherwise it returns true
 * and the original runs.
 */
using System.Reflection;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;

namespace Bloodlust.Patches;

[HarmonyPatch]
public static class FixInputCount
{
    /// <summary>
    /// The target is an explicit interface implementation, so it is looked up by its
    /// interface-qualified name rather than the short method name.
    /// </summary>
    private static MethodBase TargetMethod()
    {
        return AccessTools.Method(typeof(WorkshopsCampaignBehavior),
            "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetInputCount");
    }

    /// <summary>
    /// Harmony binds __instance and __result by their special names and workshop by matching the
    /// target's parameter name.
    /// </summary>
    private static bool Prefix(WorkshopsCampaignBehavior __instance, Workshop workshop, ref int __result)
    {
        if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
        {
            __result = 0;
            return false;
        }

        return true;
    }
}

[HarmonyPatch]
public static class FixOutputCount
{
    private static MethodBase TargetMethod()
    {
        return AccessTools.Method(typeof(WorkshopsCampaignBehavior),
            "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetOutputCount");
    }

    private static bool Prefix(WorkshopsCampaignBehavior __instance, Workshop workshop, ref int __result)
    {
        if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
        {
            __result = 0;
            return false;
        }

        return true;
    }
}

[HarmonyPatch]
public static class FixOutputDailyChange
{
    private static MethodBase TargetMethod()
    {
        return AccessTools.Method(typeof(WorkshopsCampaignBehavior),
            "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetOutputDailyChange");
    }

    private static bool Prefix(WorkshopsCampaignBehavior __instance, Workshop workshop,
        ref ExplainedNumber __result)
    {
        if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
        {
            __result = new ExplainedNumber(0f);
            return false;
        }

        return true;
    }
}

public static class FixHelper
{
    /// <summary>
    /// Calls the private GetWarehouseRoster through reflection, looking it up again on every call.
    /// Any exception counts as a missing roster, so the prefixes also return zero whenever the
    /// lookup or the call throws.
    /// </summary>
    public static bool IsRosterNull(WorkshopsCampaignBehavior behavior, Settlement settlement)
    {
        try
        {
            var method = AccessTools.Method(typeof(WorkshopsCampaignBehavior), "GetWarehouseRoster");
            var result = method.Invoke(behavior, new object[] { settlement });
            return result == null;
        }
        catch
        {
            return true;
        }
    }
}
