/*
 * Adds the SettlementMilitia setting to a settlement's militia change when
 * Helper.IsApplicableSettlement accepts it and settlement effects are enabled. Unlike the
 * town-based models, the check is made on the settlement itself.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using BloodLustModel = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustSettlementMilitiaModel : DefaultSettlementMilitiaModel
{
    public override ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
    {
        var res = base.CalculateMilitiaChange(settlement, includeDescriptions);
        try
        {
            if (!Helper.IsApplicableSettlement(settlement) || !BloodLustModel.Instance.EnableSettlement) return res;
            res.Add(BloodLustModel.Instance.SettlementMilitia, ConfigTextConstants.ModName);
        }
        catch (System.Exception ex)
        {
            // Failures are logged by message and the base change is returned.
            BloodLust.helpers.Log.ErrorMessage(ex.Message);
        }

        return res;
    }
}
