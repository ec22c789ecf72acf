/*
 * Five Harmony prefixes guard the workshop campaign behavior's warehouse queries: input and output
 * daily change, input and output count, and warehouse roster weight. Each asks FixHelper whether
 * the settlement's warehouse roster is missing. If it is, the prefix writes a zero result and
 * returns false, so the game's method is skipped. Otherwise it returns true and the game's method
 * runs unchanged. Four of the targets are explicit interface implementations, so their
 * TargetMethod finds them by the interface-qualified member name instead of through the attribute.
 */
using HarmonyLib;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace Bloodlust.Patches
{
    [HarmonyPatch]
    public static class FixInputDailyChange
    {
        /// <summary>
        /// Explicit interface implementations are compiled under the interface-qualified name, so
        /// this string must match it exactly, namespace included.
        /// </summary>
        private static MethodBase TargetMethod() =>
            AccessTools.Method(
                typeof(WorkshopsCampaignBehavior),
                "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetInputDailyChange",
                null
            );

        private static bool Prefix(
            WorkshopsCampaignBehavior __instance,
            Workshop workshop,
            ref ExplainedNumber __result)
        {
            if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
            {
                // With no roster, the daily change is reported as 0 with explanations turned off
                // (the false argument). Returning false then skips the game's own calculation.
                __result = new ExplainedNumber(0f, false, null);
                return false;
            }
            return true;
        }
    }

    // 修补 GetWarehouseItemRosterWeight 方法
    [HarmonyPatch(typeof(WorkshopsCampaignBehavior), "GetWarehouseItemRosterWeight")]
    public static class FixWarehouseWeight
    {
        /// <summary>
        /// This method is not an interface member, so the attribute names it directly; the same
        /// zero-and-skip rule applies, with 0f as the weight.
        /// </summary>
        private static bool Prefix(
            WorkshopsCampaignBehavior __instance,
            Settlement settlement,
            ref float __result)
        {
            if (FixHelper.IsRosterNull(__instance, settlement))
            {
                __result = 0f;
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch]
    public static class FixInputCount
    {
        private static MethodBase TargetMethod() =>
            AccessTools.Method(
                typeof(WorkshopsCampaignBehavior),
                "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetInputCount",
                null
            );

        private static bool Prefix(
            WorkshopsCampaignBehavior __instance,
            Workshop workshop,
            ref int __result)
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
        private static MethodBase TargetMethod() =>
            AccessTools.Method(
                typeof(WorkshopsCampaignBehavior),
                "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetOutputCount",
                null
            );

        private static bool Prefix(
            WorkshopsCampaignBehavior __instance,
            Workshop workshop,
            ref int __result)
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
        private static MethodBase TargetMethod() =>
            AccessTools.Method(
                typeof(WorkshopsCampaignBehavior),
                "TaleWorlds.CampaignSystem.CampaignBehaviors.IWorkshopWarehouseCampaignBehavior.GetOutputDailyChange",
                null
            );

        private static bool Prefix(
            WorkshopsCampaignBehavior __instance,
            Workshop workshop,
            ref ExplainedNumber __result)
        {
            if (FixHelper.IsRosterNull(__instance, workshop.Settlement))
            {
                __result = new ExplainedNumber(0f, false, null);
                return false;
            }
            return true;
        }
    }
    public static class FixHelper
    {
        /// <summary>
        /// Looks up GetWarehouseRoster by name on every call and invokes it on the given behavior
        /// with the settlement as its only argument. Returns true when the call yields null. Also
        /// returns true when anything throws along the way, including a null lookup result or an
        /// exception from the invoked method, so callers treat any failure as an empty warehouse
        /// and return zero.
        /// </summary>
        public static bool IsRosterNull(WorkshopsCampaignBehavior behavior, Settlement settlement)
        {
            try
            {
                var mi = AccessTools.Method(typeof(WorkshopsCampaignBehavior), "GetWarehouseRoster");
                object result = mi.Invoke(behavior, new object[] { settlement });
                return result == null;
            }
            catch
            {
                return true;
            }
        }
    }
}
