/*
 * Prefix on siege weapon ammo consumption. With the infinite catapult ammo setting on, mangonels
 * and trebuchets on the player team's side skip ConsumeAmmo, so their ammo is not reduced; every
 * other case runs the game's method.
 */
using HarmonyLib;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(RangedSiegeWeapon), "ConsumeAmmo")]
    internal static class InfiniteCatapultAmmoPatch
    {
        private static bool Prefix(RangedSiegeWeapon __instance)
        {
            // 只要关了「投石车无限弹药」这个选项，就直接按原版逻辑走
            if (!BloodLust.mcm.BloodLustSettings.Instance.InfiniteCatapultAmmo)
                return true;

            Mission mission = Mission.Current;
            if (mission?.PlayerTeam == null || __instance.Side != mission.PlayerTeam.Side)
                return true;

            // 只对 Mangonel / Trebuchet 做“单次不吃弹”
            bool isThrowingEngine = __instance is Mangonel || __instance is TaleWorlds.MountAndBlade.Trebuchet;

            return !isThrowingEngine;
        }
    }
}
