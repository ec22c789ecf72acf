using System;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Models
{
    public class BloodlustSettlementFoodModel : DefaultSettlementFoodModel
    {
        public override ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false)
        {
            var result = base.CalculateTownFoodStocksChange(town, includeMarketStocks, includeDescriptions);

            // Any exception is logged by message only, and the result is returned as it stands at
            // that point.
            try
            {
                // sanity check first
                if (!Helper.IsApplicableTown(town) || !BloodLustSettings.Instance.EnableSettlement)
                {
                    return result;
                }

                // Unlike the prisoner labor effects, this flat amount is not clamped, so a
                // negative setting lowers food.
                result.Add(BloodLustSettings.Instance.SettlementFood, ConfigTextConstants.ModName);
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.Message);
            }

            return result;
        }
    }
}
