/*
 * Adds the SettlementProsperity setting, on top of the default calculation, to the prosperity
 * change of towns that pass Helper.IsApplicableTown while settlement effects are enabled.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustSettlementProsperityModel : DefaultSettlementProsperityModel
{
    public override ExplainedNumber CalculateProsperityChange(Town fortification, bool includeDescriptions = false)
    {
        var res = base.CalculateProsperityChange(fortification, includeDescriptions);
        try
        {
            if (!Helper.IsApplicableTown(fortification) || !BloodLustConfig.Instance.EnableSettlement) return res;
            res.Add(BloodLustConfig.Instance.SettlementProsperity, 
                ConfigTextConstants.ModName);
        }
        catch (System.Exception ex)
        {
            // Any exception while adding the bonus is logged, and the default value computed
            // before the try is returned.
            BloodLust.helpers.Log.ErrorMessage(ex.Message);
        }

        return res;
    }
}
