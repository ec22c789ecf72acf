/*
 * Adds the SettlementGarrison setting to a settlement's base garrison change. The settlement must
 * be a town that passes Helper.IsApplicableTown, with settlement effects enabled.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustSettlementGarrisonModel : DefaultSettlementGarrisonModel
{
    public override ExplainedNumber CalculateBaseGarrisonChange(Settlement settlement, bool includeDescriptions = false)
    {
        var res = base.CalculateBaseGarrisonChange(settlement, includeDescriptions);
        try
        {
            // IsTown is tested first so settlement.Town is only read for towns; any exception is
            // logged and the base value returned.
            if (settlement.IsTown && Helper.IsApplicableTown(settlement.Town) && BloodLustConfig.Instance.EnableSettlement)
            {
                res.Add(BloodLustConfig.Instance.SettlementGarrison, 
                    ConfigTextConstants.ModName);
            }
        }
        catch (System.Exception ex)
        {
            BloodLust.helpers.Log.ErrorMessage(ex.Message);
        }

        return res;
    }
}
