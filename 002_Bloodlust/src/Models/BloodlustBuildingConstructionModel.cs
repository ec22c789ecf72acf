/*
 * Wraps the previous construction model and adds prisoner labor to a town's daily construction
 * power. Boost costs and boost amounts pass through unchanged. Both power methods take the
 * economic labor power that PrisonerLaborBehavior reports for the town's settlement and multiply
 * it by a per-prisoner setting clamped at zero. One method adds the result as a labelled entry,
 * the other rounds it onto the integer total.
 */
using System;
using BloodLust.behaviors;
using BloodLust.mcm;
using BloodLust.constants;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace Bloodlust.Models
{
    public class BloodlustBuildingConstructionModel : BuildingConstructionModel
    {
        /// <summary>
        /// This is the model being wrapped. Every member calls it without a null check, so the
        /// constructor must receive a non-null model.
        /// </summary>
        private readonly BuildingConstructionModel _previousModel;

        public BloodlustBuildingConstructionModel(BuildingConstructionModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int TownBoostCost => _previousModel.TownBoostCost;

        public override int TownBoostBonus => _previousModel.TownBoostBonus;

        public override int CastleBoostCost => _previousModel.CastleBoostCost;

        public override int CastleBoostBonus => _previousModel.CastleBoostBonus;

        public override ExplainedNumber CalculateDailyConstructionPower(Town town, bool includeDescriptions = false)
        {
            ExplainedNumber result = _previousModel.CalculateDailyConstructionPower(town, includeDescriptions);
            // Math.Max turns a negative setting into zero, so labor can never lower construction.
            // For example, 40 labor power times 0.5 gives 20.
            float additionalPower = GetLaborPower(town) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner);
            // Skipping a zero amount keeps an empty prisoner-labor line out of the explanation.
            if (additionalPower > 0f)
            {
                result.Add(additionalPower, ConfigTextConstants.PrisonerLaborEffect);
            }

            return result;
        }

        public override int CalculateDailyConstructionPowerWithoutBoost(Town town)
        {
            int total = _previousModel.CalculateDailyConstructionPowerWithoutBoost(town);
            float additionalPower = GetLaborPower(town) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner);
            // Math.Round uses banker's rounding by default. So 1.75 becomes 2, while 2.5 becomes 2
            // rather than 3.
            return total + (int)Math.Round(additionalPower);
        }

        public override int GetBoostCost(Town town)
        {
            return _previousModel.GetBoostCost(town);
        }

        public override int GetBoostAmount(Town town)
        {
            return _previousModel.GetBoostAmount(town);
        }

        private static float GetLaborPower(Town town)
        {
            // This yields 0 when no campaign is running or the behavior is not registered, which
            // leaves both power values at the wrapped model's figures.
            return Campaign.Current?.GetCampaignBehavior<PrisonerLaborBehavior>()?.GetEconomicLaborPower(town.Settlement) ?? 0f;
        }
    }
}
