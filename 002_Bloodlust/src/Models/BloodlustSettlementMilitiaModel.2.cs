using System;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Models
{
    public class BloodlustSettlementMilitiaModel : DefaultSettlementMilitiaModel
    {
        /// <summary>
        /// This model receives any settlement, not only a town, so it is checked with
        /// IsApplicableSettlement.
        /// </summary>
        public override ExplainedNumber CalculateMilitiaChange(Settlement settlement, bool includeDescriptions = false)
        {
            var result = base.CalculateMilitiaChange(settlement, includeDescriptions);

            try
            {
                // sanity check first
                if (!Helper.IsApplicableSettlement(settlement) || !BloodLustSettings.Instance.EnableSettlement)
                {
                    return result;
                }

                result.Add(BloodLustSettings.Instance.SettlementMilitia, ConfigTextConstants.ModName);
            }
            catch (Exception ex)
            {
                // Failures are logged by message and the base change is returned.
                Log.ErrorMessage(ex.Message);
            }

            return result;
        }
    }
}
