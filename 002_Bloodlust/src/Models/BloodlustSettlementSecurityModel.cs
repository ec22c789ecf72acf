/*
 * Adjusts a town's daily security change. A flat configured amount is added for qualifying towns
 * when the settlement feature is on. A penalty scaled by active prisoner labor is then subtracted
 * regardless of those checks. Exceptions are logged and whatever was computed is returned.
 */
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
    public class BloodlustSettlementSecurityModel : DefaultSettlementSecurityModel
    {
        public override ExplainedNumber CalculateSecurityChange(Town town, bool includeDescriptions = false)
        {
            var result = base.CalculateSecurityChange(town, includeDescriptions);
            try
            {
                if (Helper.IsApplicableTown(town) &&
                    BloodLustSettings.Instance.EnableSettlement)
                {
                    result.Add(BloodLustSettings.Instance.SettlementSecurity, ConfigTextConstants.ModName);
                }

                // Like loyalty, security reads active labor power, not economic labor power. It
                // falls back to 0 when the campaign or the behavior is absent.
                var labor = Campaign.Current?.GetCampaignBehavior<PrisonerLaborBehavior>()?.GetActiveLaborPower(town.Settlement) ?? 0f;
                // The setting is a penalty per hundred labor. For example, 150 labor with a
                // setting of 4 gives (150 / 100) * 4 = 6 security lost per day.
                var securityPenalty = (labor / 100f) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborSecurityPenaltyPerHundred);
                if (securityPenalty > 0f)
                {
                    result.Add(-securityPenalty, ConfigTextConstants.PrisonerLaborEffect);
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
