/*
 * Wraps the previous tax model and changes only the town tax calculation. Commission rates, tax
 * ratios, security-based commission changes and village tax all come straight from the wrapped
 * model. Town tax gets an extra labelled entry equal to economic prisoner labor times a
 * per-prisoner setting clamped at zero. There is no try/catch here, so exceptions propagate to the
 * caller.
 */
using System;
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Models
{
    public class BloodlustSettlementTaxModel : SettlementTaxModel
    {
        /// <summary>
        /// This is the model being delegated to. It must be non-null, because every member
        /// dereferences it.
        /// </summary>
        private readonly SettlementTaxModel _previousModel;

        public BloodlustSettlementTaxModel(SettlementTaxModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float SettlementCommissionRateTown => _previousModel.SettlementCommissionRateTown;

        public override float SettlementCommissionRateVillage => _previousModel.SettlementCommissionRateVillage;

        public override int SettlementCommissionDecreaseSecurityThreshold => _previousModel.SettlementCommissionDecreaseSecurityThreshold;

        public override int MaximumDecreaseBasedOnSecuritySecurity => _previousModel.MaximumDecreaseBasedOnSecuritySecurity;

        public override float GetTownTaxRatio(Town town)
        {
            return _previousModel.GetTownTaxRatio(town);
        }

        public override float GetVillageTaxRatio(Village village)
        {
            return _previousModel.GetVillageTaxRatio(village);
        }

        public override float GetTownCommissionChangeBasedOnSecurity(Town town, float commission)
        {
            return _previousModel.GetTownCommissionChangeBasedOnSecurity(town, commission);
        }

        public override ExplainedNumber CalculateTownTax(Town town, bool includeDescriptions = false)
        {
            ExplainedNumber result = _previousModel.CalculateTownTax(town, includeDescriptions);

            // A missing campaign or behavior gives 0 labor and leaves the tax unchanged.
            float labor = Campaign.Current?.GetCampaignBehavior<PrisonerLaborBehavior>()?.GetEconomicLaborPower(town.Settlement) ?? 0f;
            // For example, 120 labor times a setting of 0.5 adds 60 to the town's tax. This bonus
            // is not gated by the settlement feature switch.
            float taxBonus = labor * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborTaxPerPrisoner);
            if (taxBonus > 0f)
            {
                result.Add(taxBonus, ConfigTextConstants.PrisonerLaborEffect);
            }

            return result;
        }

        /// <summary>
        /// Village tax is delegated untouched, so prisoner labor only affects town tax.
        /// </summary>
        public override int CalculateVillageTaxFromIncome(Village village, int marketIncome)
        {
            return _previousModel.CalculateVillageTaxFromIncome(village, marketIncome);
        }
    }
}
