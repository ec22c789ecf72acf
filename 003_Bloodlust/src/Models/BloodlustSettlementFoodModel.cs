/*
 * Adds a flat SettlementFood amount from settings to a town's daily food stock change. This
 * happens only when settlement effects are enabled and the town passes Helper.IsApplicableTown.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustSettlementFoodModel : DefaultSettlementFoodModel
{
    public override ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false)
    {
        // The base value is computed outside the try, so a failure in the bonus logs the message
        // and still returns it unchanged.
        var res = base.CalculateTownFoodStocksChange(town, includeMarketStocks, includeDescriptions);
        try
        {
            if (!Helper.IsApplicableTown(town) || !BloodLustConfig.Instance.EnableSettlement) return res;
            res.Add(BloodLustConfig.Instance.SettlementFood, ConfigTextConstants.ModName);
        }
        catch (System.Exception ex)
        {
            BloodLust.helpers.Log.ErrorMessage(ex.Message);
        }

        return res;
    }
}
