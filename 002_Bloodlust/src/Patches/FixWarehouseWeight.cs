/*
 * Returns a warehouse roster weight of zero and skips the original whenever FixHelper.IsRosterNull
 * reports true for the settlement; otherwise the game's own calculation runs.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Patches;

[HarmonyPatch(typeof(TaleWorlds.CampaignSystem.CampaignBehaviors.WorkshopsCampaignBehavior),
    "GetWarehouseItemRosterWeight")]
public static class FixWarehouseWeight
{
    private static bool Prefix(WorkshopsCampaignBehavior __instance, Settlement settlement, ref float __result)
    {
        if (FixHelper.IsRosterNull(__instance, settlement))
        {
            __result = 0f;
            return false;
        }

        return true;
    }
}
