/*
 * Adds the SettlementLoyalty setting to the daily loyalty change of towns that pass
 * Helper.IsApplicableTown while settlement effects are enabled.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustSettlementLoyaltyModel : DefaultSettlementLoyaltyModel
{
    public override ExplainedNumber CalculateLoyaltyChange(Town town, bool includeDescriptions = false)
    {
        // Computed before the try, so errors in the bonus only log and fall back to this base
        // value.
        var res = base.CalculateLoyaltyChange(town, includeDescriptions);
        try
        {
            if (!Helper.IsApplicableTown(town) || !BloodLustConfig.Instance.EnableSettlement) return res;
            res.Add(BloodLustConfig.Instance.SettlementLoyalty, 
                ConfigTextConstants.ModName);
        }
        catch (System.Exception ex)
        {
            BloodLust.helpers.Log.ErrorMessage(ex.Message);
        }

        return res;
    }
}
