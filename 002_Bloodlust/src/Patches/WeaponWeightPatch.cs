/*
 * Sets a ranged weapon's weight to zero after the game computes it, unless the module with the id
 * checked here is active. Weapons with no current usage item keep their weight.
 */
using System.Linq;
using BloodLust.helpers;
using HarmonyLib;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ModuleManager;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(MissionWeapon), nameof(MissionWeapon.GetWeight))]
    public static class WeaponWeightPatch
    {
        [HarmonyPostfix]
        public static void Postfix(ref float __result, MissionWeapon __instance)
        {
            if (ModuleHelper.GetActiveModules().Any(m => m.Id == "RBM"))
                return;

            if (__instance.CurrentUsageItem != null && Helper.IsRangedWeapon(__instance.CurrentUsageItem))
            {
                __result = 0;
            }
        }
    }
}
