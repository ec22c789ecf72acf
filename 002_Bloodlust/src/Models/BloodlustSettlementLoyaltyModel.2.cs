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
    public class BloodlustSettlementLoyaltyModel : DefaultSettlementLoyaltyModel
    {
        public override ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
        {
            var result = base.CalculateLoyaltyChange(town, includeDescriptions);
            try
            {
                if (Helper.IsApplicableTown(town) &&
                    BloodLustSettings.Instance.EnableSettlement)
                {
                    result.Add(BloodLustSettings.Instance.SettlementLoyalty, ConfigTextConstants.ModName);
                }

                // This penalty sits outside the check above, so it applies even when settlement
                // tweaks are off or the town is not applicable. It uses active labor, not economic
                // labor.
                var labor = Campaign.Current?.GetCampaignBehavior<PrisonerLaborBehavior>()?.GetActiveLaborPower(town.Settlement) ?? 0f;
                // The penalty is per hundred laborers, and a negative setting counts as zero. For
                // example, 250 labor with a setting of 2 gives 250 / 100 * 2 = 5.
                var loyaltyPenalty = (labor / 100f) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborLoyaltyPenaltyPerHundred);
                if (loyaltyPenalty > 0f)
                {
                    result.Add(-loyaltyPenalty, ConfigTextConstants.PrisonerLaborEffect);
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
