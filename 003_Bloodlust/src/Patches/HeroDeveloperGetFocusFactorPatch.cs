/*
 * Postfix on the hero focus factor that first caps learning at a global skill limit. Then, when
 * the kill-rate option is on and the hero qualifies, it adds a bonus scaled by the hero's recorded
 * kills. Each early return either leaves the game's factor as it stands or forces it to 0; only
 * the final line raises it.
 */
using BloodLust.helpers;
using HarmonyLib;
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace Bloodlust.Patches
{
    [HarmonyPatch(typeof(HeroDeveloper), nameof(HeroDeveloper.GetFocusFactor))]
    internal static class HeroDeveloperGetFocusFactorPatch
    {
        private static void Postfix(HeroDeveloper __instance, SkillObject skill, ref float __result)
        {
            Hero hero = __instance?.Hero;
            if (hero == null || skill == null)
            {
                return;
            }

            // 读取 MCM 配置
            BloodLustSettings cfg = BloodLustSettings.Instance;
            // A configured limit of 0 or below becomes 1, so any hero with a skill value of 1 or
            // more gets a factor of 0.
            int skillLimit      = Math.Max(1, cfg.SkillLimit); // 全局永久加点上限
            int ridingSkillLimit = cfg.MountSkillLimit;  // 骑术永久加点上限

            // ★ 关键：到达或超过上限 → 直接把 focusFactor 抹成 0
            int currentSkillValue = hero.GetSkillValue(skill);
            if (currentSkillValue >= skillLimit)
            {
                __result = 0f;
                return;
            }

            // Keeps a non-positive factor from the game at 0, so a kill bonus is never added on
            // top of a blocked skill.
            if (__result <= 0f)
            {
                __result = 0f;
                return;
            }

            // === 从这里开始，才是原有的“杀敌 + 等级限制”逻辑 ===
            // 额外开关：如果没开 EnableSkillRateEnable 或英雄不适用，就本方法直接返回
            if (!cfg.EnableSkillRateEnable || !Helper.IsApplicableHero(hero))
            {
                return;
            }

            // 骑术达到上限时锁定
            if (skill == DefaultSkills.Riding)
            {
                if (currentSkillValue >= ridingSkillLimit)
                {
                    __result = 0f;
                    return;
                }
            }

            // 通用技能杀敌加成逻辑
            int baseLimit = TaleWorlds.Library.MathF.Round(
                Campaign.Current.Models
                    .CharacterDevelopmentModel
                    .CalculateLearningLimit(
                        hero.CharacterAttributes,
                        __instance.GetFocus(skill),
                        skill,
                        false)
                    .ResultNumber);

            // 只有当当前技能值低于游戏允许的上限时，才加这个杀敌经验加成
            // 也就是说：已经卡在 limit 上的话，就不再加无意义的杀敌加成了
            if (currentSkillValue >= baseLimit)
            {
                return;
            }

            // 每「SkillLearningRateNeedKill」杀敌 +1 点 focusFactor
            int needKillsPerPoint = Math.Max(1, cfg.SkillLearningRateNeedKill);
            // Float division gives fractional bonuses: with 25 kills and 10 kills per point, the
            // factor rises by 2.5.
            __result += MissionHelper.GetKillCountForHero(hero) / (float)needKillsPerPoint;
        }
    }
}
