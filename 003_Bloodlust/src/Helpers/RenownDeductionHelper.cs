/*
 * Lowers a clan's renown by a cost, never below zero, and then recomputes the tier with the
 * campaign's tier model. If the tier changed, it writes the new tier through reflection, clamped
 * to the model's range, and raises the tier-changed event. Any exception is caught and its stack
 * trace is logged.
 */
using System;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;

namespace BloodLust.helpers
{

    public class RenownDeductionHelper
    {
        /// <summary>
        /// 按指定数量减少氏族声望点数
        /// </summary>
        /// <param name="clan">目标氏族（必须非null）</param>
        /// <param name="renownCost">要减少的声望点数（必须为正数）</param>
        /// <param name="shouldNotify">是否显示等级变动提示</param>
        public static void DeductRenown(Clan clan, float renownCost, bool shouldNotify = true)
        {
            try
            {
                // A null clan or a non-positive cost does nothing.
                if (clan == null || renownCost <= 0) return;

                // 计算新声望（保证不低于0）
                clan.Renown = MathF.Max(0, clan.Renown - renownCost);

                // 更新氏族等级
                int newTier = Campaign.Current.Models.ClanTierModel.CalculateTier(clan);
                // The tier is written only when it differs, so the event fires only on a real
                // change.
                if (newTier != clan.Tier)
                {
                    int minTier = Campaign.Current.Models.ClanTierModel.MinClanTier;
                    int maxTier = Campaign.Current.Models.ClanTierModel.MaxClanTier;
                    // Tier is written through reflection on the property named Tier. Clamping
                    // keeps it inside the model's range, e.g. with a range of 0 to 6, a computed 7
                    // is stored as 6.
                    clan.GetType().GetProperty("Tier").SetValue(clan, (int)MathF.Clamp((float)newTier, (float)minTier, (float)maxTier));
                    CampaignEventDispatcher.Instance.OnClanTierChanged(clan, shouldNotify);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(ex.StackTrace);
            }
        }
    }
}
