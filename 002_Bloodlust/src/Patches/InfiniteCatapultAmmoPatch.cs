/*
 * Skips ConsumeAmmo, so no ammo is spent, when the setting is on and the firing weapon is a
 * Mangonel or Trebuchet on the player team's side. Every other weapon or side runs the original,
 * and so does a mission with no player team.
 */
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

/// <summary>
/// 开启后，玩家一方的投石机与配重投石机射击时不消耗弹药。
/// </summary>
[HarmonyPatch(typeof(RangedSiegeWeapon), "ConsumeAmmo")]
internal static class InfiniteCatapultAmmoPatch
{
    private static bool Prefix(RangedSiegeWeapon __instance)
    {
        if (!BloodLustSettings.Instance.InfiniteCatapultAmmo)
            return true;

        Mission mission = Mission.Current;
        if (mission?.PlayerTeam == null || __instance.Side != mission.PlayerTeam.Side)
            return true;

        bool isCatapult = __instance is Mangonel or Trebuchet;
        if (!isCatapult)
            return true;

        return false;
    }
}
