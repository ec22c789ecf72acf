/*
 * Wraps the previous character stats model and adds a kill-based bonus to heroes' maximum hit
 * points. The wrapped model computes the base value first. Then, for a hero with at least one kill
 * and the setting enabled, a line labelled with the mod's name is added to the explained number.
 * Tier and wounded-limit queries pass straight through.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;

namespace BloodLust.models
{
    public class BloodlustCharacterStatsModel : CharacterStatsModel
    {
        private readonly CharacterStatsModel _previousModel;

        public BloodlustCharacterStatsModel(CharacterStatsModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override ExplainedNumber MaxHitpoints(CharacterObject character, bool includeDescriptions = false)
        {
            var result = _previousModel.MaxHitpoints(character, includeDescriptions);

            // Null characters and non-heroes keep the base value.
            if (character is null || !character.IsHero) return result;

            // 获取击杀数
            var killCount = MissionHelper.GetKillCountForHero(character.HeroObject);
            if (killCount > 0 && ShouldApplyHealthIncrease(character, killCount))
            {
                ApplyHealthIncrease(ref result, killCount);
            }

            return result;
        }

        /// <summary>
        /// The non-zero threshold check prevents division by zero: a threshold of 0 turns the bonus
        /// off.
        /// </summary>
        private static bool ShouldApplyHealthIncrease(CharacterObject character, int killCount)
        {
            return character is not null && character.HeroObject is not 
                null && !killCount.Equals(null) && BloodLustSettings.Instance.EnableHealthIncrease
                && BloodLustSettings.Instance.IncreaseHealthLimitNeedKill != 0;
        }

        private static void ApplyHealthIncrease(ref ExplainedNumber __result, int killCount)
        {
            // The bonus is the kill count divided by the threshold, times the amount. With integer
            // settings, 25 kills, a threshold of 10 and an amount of 5 add 10.
            __result.Add(killCount / BloodLustSettings.Instance.IncreaseHealthLimitNeedKill
                            * BloodLustSettings.Instance.IncreaseHealthLimitAmount, 
                        ConfigTextConstants.ModName);
        }

        public override int WoundedHitPointLimit(Hero hero)
        {
            return _previousModel.WoundedHitPointLimit(hero);
        }

        public override int GetTier(CharacterObject character)
        {
            return _previousModel.GetTier(character);
        }

        public override int MaxCharacterTier => _previousModel.MaxCharacterTier;
    }
}
