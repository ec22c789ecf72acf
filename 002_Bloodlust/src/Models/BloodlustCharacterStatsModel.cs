/*
 * Wraps an earlier character stats model and adds a kill-based bonus to hero max hitpoints.
 * MaxHitpoints takes the inner result and looks up the hero's kill count through MissionHelper.
 * When the health-increase setting is on and the kills-per-step setting is non-zero, it adds the
 * bonus to the explained number under the mod's name. Other calls forward unchanged.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.models
{
    public class BloodlustCharacterStatsModel : CharacterStatsModel
    {
        private readonly CharacterStatsModel _previousModel;

        public BloodlustCharacterStatsModel(CharacterStatsModel previousModel)
        {
            this._previousModel = previousModel;
        }

        public override ExplainedNumber MaxHitpoints(CharacterObject character, bool includeDescriptions = false)
        {
            ExplainedNumber baseResult = _previousModel.MaxHitpoints(character, includeDescriptions);
            // A null character or a non-hero gets the inner value unchanged.
            if (character == null || !character.IsHero)
            {
                return baseResult;
            }

            int killCount = MissionHelper.GetKillCountForHero(character.HeroObject);
            if (killCount > 0 && ShouldApplyHealthIncrease(character, killCount))
            {
                ApplyHealthIncrease(ref baseResult, killCount);
            }

            return baseResult;
        }

        private static bool ShouldApplyHealthIncrease(CharacterObject character, int killCount)
        {
            // The non-zero check on IncreaseHealthLimitNeedKill guards the division in
            // ApplyHealthIncrease, so this check must run first.
            return character != null && character.HeroObject != null
                && !killCount.Equals(null)
                && BloodLustSettings.Instance.EnableHealthIncrease
                && BloodLustSettings.Instance.IncreaseHealthLimitNeedKill != 0;
        }

        private static void ApplyHealthIncrease(ref ExplainedNumber __result, int killCount)
        {
            // The division is integer and happens before the multiply: 23 kills with 10 needed and
            // an amount of 5 gives 23/10 = 2, times 5 = 10 hitpoints, while 9 kills add nothing.
            // The result is passed by ref, so the Add lands on the value MaxHitpoints returns.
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

        public override int MaxCharacterTier => this._previousModel.MaxCharacterTier;
    }
}
