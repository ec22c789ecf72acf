using System;
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Models
{
    public class BloodlustSettlementProsperityModel : DefaultSettlementProsperityModel
    {
        public override ExplainedNumber CalculateProsperityChange(Town fortification, bool includeDescriptions = false)
        {
            var result = base.CalculateProsperityChange(fortification, includeDescriptions);
            try
            {
                if (Helper.IsApplicableTown(fortification) && BloodLustSettings.Instance.EnableSettlement)
                {
                    result.Add(BloodLustSettings.Instance.SettlementProsperity, ConfigTextConstants.ModName);
                }

                // Runs regardless of the check above, so labor raises prosperity even with
                // settlement tweaks off. It uses economic labor, the same measure as construction
                // and tax.
                var labor = Campaign.Current?.GetCampaignBehavior<PrisonerLaborBehavior>()?.GetEconomicLaborPower(fortification.Settlement) ?? 0f;
                // The bonus is per prisoner, and a negative setting counts as zero. For example,
                // 40 labor at 0.25 adds 10.
                var prosperityBonus = labor * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborProsperityPerPrisoner);
                if (prosperityBonus > 0f)
                {
                    result.Add(prosperityBonus, ConfigTextConstants.PrisonerLaborEffect);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.Message);
            }

            return result;
        }
    }
}
