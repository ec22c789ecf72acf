/*
 * Takes renown away from a clan. When the loss moves the clan into another tier, it rewrites the
 * tier and raises the campaign's tier-changed event. Any exception is caught, and only its stack
 * trace is logged.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;

namespace BloodLust.helpers
{
    public class RenownDeductionHelper
    {
        public static void DeductRenown(Clan clan, float renownCost, bool shouldNotify = true)
        {
            try
            {
                // A null clan or a non-positive cost leaves the clan untouched.
                if (clan == null || renownCost <= 0f)
                {
                    return;
                }

                // Renown never goes below zero: 120 renown minus a cost of 200 leaves 0.
                clan.Renown = MathF.Max(0f, clan.Renown - renownCost);

                int newTier = Campaign.Current.Models.ClanTierModel.CalculateTier(clan);
                if (newTier != clan.Tier)
                {
                    int minTier = Campaign.Current.Models.ClanTierModel.MinClanTier;
                    int maxTier = Campaign.Current.Models.ClanTierModel.MaxClanTier;

                    // The tier is written through reflection and clamped to the tier model's
                    // minimum and maximum. The event fires only when the tier really changed.
                    clan.GetType().GetProperty("Tier")
                        .SetValue(clan, (int)MathF.Clamp(newTier, minTier, maxTier));

                    CampaignEventDispatcher.Instance.OnClanTierChanged(clan, shouldNotify);
                }
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }
    }
}
