/*
 * Postfix on MissionWeapon.GetWeight that leaves the game's weight untouched when an active module
 * has the id RBM. Otherwise it sets the weight to 0 for any weapon whose current usage item
 * Helper.IsRangedWeapon accepts.
 */
using System.Linq;
using BloodLust.helpers;
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.ModuleManager;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(MissionWeapon), nameof(MissionWeapon.GetWeight))]
    public static class WeaponWeightPatch
    {
        /// <summary>
        /// 修改指定武器的重量计算，确保远程武器重量为0
        /// </summary>
        /// <param name="__result">原方法返回的结果（需要修改的值）</param>
        /// <param name="__instance">被调用的MissionWeapon实例</param>
        [HarmonyPostfix]

        public static void Postfix(ref float __result, MissionWeapon __instance)
        {
            // 检查是否安装了 RBM 模组
            // 如果安装了，则不修改武器重量
            if (ModuleHelper.GetActiveModules().Any(m => m.Id == "RBM"))
            {
                return;
            }
            // 检查是否为远程武器
            bool isRangedWeapon = __instance.CurrentUsageItem != null && Helper.IsRangedWeapon(__instance.CurrentUsageItem);
            // 若为远程武器，设置重量为0
            if (__instance.CurrentUsageItem != null && isRangedWeapon)
            {
                // Weapons with no current usage item keep the game's weight.
                __result = 0f;
            }

        }
    }
}
