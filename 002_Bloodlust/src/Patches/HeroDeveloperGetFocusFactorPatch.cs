/*
 * Adjusts the focus factor after the game computes it. The SkillLimit cap and the zero-factor rule
 * apply to every hero. The riding cap and the kill-based bonus need EnableSkillRateEnable on and
 * Helper.IsApplicableHero to accept the hero.
 */
using System;
using BloodLust;
using BloodLust.helpers;
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace Bloodlust.Patches;

/// <summary>
/// 按英雄的击杀数提高技能学习效率；达到技能上限或骑术上限时不再获得经验。
/// </summary>
[HarmonyPatch(typeof(HeroDeveloper), nameof(HeroDeveloper.GetFocusFactor))]
internal static class HeroDeveloperGetFocusFactorPatch
{
    private static void Postfix(HeroDeveloper __instance, SkillObject skill, ref float __result)
    {
        Hero hero = __instance?.Hero;
        if (__instance == null || hero == null || skill == null)
        {
            return;
        }

        BloodLustSettings s = BloodLustSettings.Instance;
        // Math.Max keeps the cap at 1 or more, so a SkillLimit of 0 still lets a hero reach skill
        // 1.
        int baseSkillLimit = Math.Max(1, s.SkillLimit);
        int originalSkillValue = hero.GetSkillValue(skill);
        if (originalSkillValue >= baseSkillLimit)
        {
            __result = 0f;
            return;
        }

        // A factor already at or below zero stays zero and gets no bonus.
        if (__result <= 0f)
        {
            __result = 0f;
            return;
        }

        if (!s.EnableSkillRateEnable || !Helper.IsApplicableHero(hero))
        {
            return;
        }

        if (skill == DefaultSkills.Riding && originalSkillValue >= s.MountSkillLimit)
        {
            __result = 0f;
            return;
        }

        // At or past the learning limit the game's own factor is kept, without the bonus.
        int learningLimit = MathF.Round(Campaign.Current.Models.CharacterDevelopmentModel.CalculateLearningLimit(hero.CharacterAttributes, __instance.GetFocus(skill), skill, false).ResultNumber);
        if (originalSkillValue >= learningLimit)
        {
            return;
        }

        // Adds kills divided by needKills: 250 kills with needKills 500 adds 0.5. A non-positive
        // setting falls back to 500, so the division never uses zero.
        int needKills = s.SkillLearningRateNeedKill > 0 ? s.SkillLearningRateNeedKill : 500;
        __result += (float)MissionHelper.GetKillCountForHero(hero) / (float)needKills;
    }
}
