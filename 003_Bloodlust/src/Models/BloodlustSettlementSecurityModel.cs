/*
 * Extends the default settlement security model. When a town passes Helper.IsApplicableTown and
 * the settlement option is enabled, the configured SettlementSecurity amount is added to the base
 * change as a line labelled with the mod name.
 */
using System;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;

namespace Bloodlust.Models
{
    public class BloodlustSettlementSecurityModel : DefaultSettlementSecurityModel
    {
        public override ExplainedNumber CalculateSecurityChange(Town town, bool includeDescriptions = false)
        {
            var explainedNumber = base.CalculateSecurityChange(town, includeDescriptions);
            try
            {
                if (!Helper.IsApplicableTown(town) || !BloodLust.mcm.BloodLustSettings.Instance.EnableSettlement)
                    return explainedNumber;

                explainedNumber.Add(BloodLust.mcm.BloodLustSettings.Instance.SettlementSecurity,
                    BloodLust.constants.ConfigTextConstants.ModName);
            }
            catch (Exception e)
            {
                // Exceptions are only logged, and explainedNumber is still returned as it stands.
                Log.ErrorMessage(e.Message);
            }

            return explainedNumber;
        }
    }
}
