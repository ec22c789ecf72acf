/*
 * Wraps the previous clan tier model and passes every call through, except the party limit and the
 * companion limit. For those two it takes the base value and, when troop bonuses are enabled and
 * the clan leader is an applicable hero, lets MissionHelper add to it from the leader's kill
 * count. Both use the same leader checks but separate kill thresholds from the settings.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace BloodLust.models
{
    public class BloodlustClanTierModel : ClanTierModel
    {
        private readonly ClanTierModel _previousModel;

        public BloodlustClanTierModel(ClanTierModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int CalculateInitialRenown(Clan clan)
        {
            return _previousModel.CalculateInitialRenown(clan);
        }

        public override int CalculateInitialInfluence(Clan clan)
        {
            return _previousModel.CalculateInitialInfluence(clan);
        }

        public override int CalculateTier(Clan clan)
        {
            return _previousModel.CalculateTier(clan);
        }

        public override (ExplainedNumber, bool) HasUpcomingTier(Clan clan, out TextObject extraExplanation,
            bool includeDescriptions = false)
        {
            return _previousModel.HasUpcomingTier(clan, out extraExplanation, includeDescriptions);
        }

        public override int GetRequiredRenownForTier(int tier)
        {
            return _previousModel.GetRequiredRenownForTier(tier);
        }

        public override int GetPartyLimitForTier(Clan clan, int clanTierToCheck)
        {
            var result = _previousModel.GetPartyLimitForTier(clan, clanTierToCheck);

            // Clans without a leader, or with troop bonuses off, keep the base limit.
            if (!BloodLustSettings.Instance.EnableTroop || clan.Leader is null) return result;

            if (!clan.Leader.IsApplicableHero()) return result;

            // Kills are counted for the current leader only, so the bonus follows whoever leads
            // the clan.
            var killCount = MissionHelper.GetKillCountForHero(clan.Leader);
            // The result is passed by ref so the helper changes it in place, with
            // PartyLimitForTierNeedKill as the kill threshold.
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.PartyLimitForTierNeedKill, killCount);
            return result;
        }

        public override int GetCompanionLimit(Clan clan)
        {
            var result = _previousModel.GetCompanionLimit(clan);

            if (!BloodLustSettings.Instance.EnableTroop || clan.Leader is null) return result;

            if (!clan.Leader.IsApplicableHero()) return result;

            var killCount = MissionHelper.GetKillCountForHero(clan.Leader);
            // Same steps as the party limit, with CompanionLimitIncreaseNeedKill as the threshold.
            // It is called without the fourth argument that the inventory and party models pass.
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.CompanionLimitIncreaseNeedKill, killCount);
            return result;
        }

        public override int MinClanTier => _previousModel.MinClanTier;

        public override int MaxClanTier => _previousModel.MaxClanTier;

        public override int MercenaryEligibleTier => _previousModel.MercenaryEligibleTier;

        public override int VassalEligibleTier => _previousModel.VassalEligibleTier;

        public override int BannerEligibleTier => _previousModel.BannerEligibleTier;

        public override int RebelClanStartingTier => _previousModel.RebelClanStartingTier;

        public override int CompanionToLordClanStartingTier => _previousModel.CompanionToLordClanStartingTier;
    }
}
