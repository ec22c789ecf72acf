/*
 * Adds a flat configured amount to the base garrison change of qualifying towns, on top of the
 * default calculation. Settlements that are not towns keep the base value. An exception is logged
 * and the base value is returned rather than thrown.
 */
using System;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;

namespace Bloodlust.Models
{
    public class BloodlustSettlementGarrisonModel : DefaultSettlementGarrisonModel
    {
        public override ExplainedNumber CalculateBaseGarrisonChange(Settlement settlement, bool includeDescriptions = false)
        {
            var baseLimit = base.CalculateBaseGarrisonChange(settlement, includeDescriptions);
            try
            {
                // IsTown is tested first, so settlement.Town is only passed to the helper for town
                // settlements.
                if (!settlement.IsTown ||
                    !Helper.IsApplicableTown(settlement.Town) ||
                    !BloodLustSettings.Instance.EnableSettlement)
                {
                    return baseLimit;
                }

                // The configured value is added as-is, so a negative setting reduces garrison
                // growth.
                baseLimit.Add(BloodLustSettings.Instance.SettlementGarrison, ConfigTextConstants.ModName);
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.Message);
            }

            return baseLimit;
        }
    }
}
