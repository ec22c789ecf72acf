/*
 * Wraps the clan tier model that was active before it and forwards every renown, influence, tier
 * and eligibility query to that model unchanged. Only the party limit and the companion limit
 * change. Each one first asks the wrapped model. Then, if the troop feature is on in
 * BloodLustSettings and the clan leader passes Helper.IsApplicableHero, MissionHelper adjusts the
 * value from the leader's kill count. The wrapped model has to be supplied at construction,
 * because every member calls through it.
 */
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Localization;

using BloodLust.helpers;

namespace BloodLust.models
{
    public class BloodlustClanTierModel : ClanTierModel
    {
        /// <summary>
        /// This is the model being decorated; if it were null, every override would throw, so the
        /// constructor must receive an existing instance.
        /// </summary>
        private readonly ClanTierModel _previousModel;

        public BloodlustClanTierModel(ClanTierModel previousModel)
        {
            _previousModel = previousModel;
        }
        // 必须重写 abstract 成员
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
        public override (ExplainedNumber, bool) HasUpcomingTier(Clan clan, out TextObject extraExplanation, bool includeDescriptions = false)
        {
            return _previousModel.HasUpcomingTier(clan, out extraExplanation, includeDescriptions);
        }

        // 必须重写 abstract 属性
        public override int MinClanTier => _previousModel.MinClanTier;
        public override int MaxClanTier => _previousModel.MaxClanTier;
        public override int MercenaryEligibleTier => _previousModel.MercenaryEligibleTier;
        public override int VassalEligibleTier => _previousModel.VassalEligibleTier;
        public override int BannerEligibleTier => _previousModel.BannerEligibleTier;
        public override int RebelClanStartingTier => _previousModel.RebelClanStartingTier;
        public override int CompanionToLordClanStartingTier => _previousModel.CompanionToLordClanStartingTier;


        public override int GetRequiredRenownForTier(int tier)
        {
            return _previousModel.GetRequiredRenownForTier(tier);
        }

        /// <summary>
        /// Starts from the wrapped model's party limit for the requested tier and only adjusts it
        /// afterwards, so vanilla tier scaling is kept.
        /// </summary>
        public override int GetPartyLimitForTier(Clan clan, int clanTierToCheck)
        {
            int result = _previousModel.GetPartyLimitForTier(clan, clanTierToCheck);
            // The limit stays unmodified when the feature is off, the clan has no leader, or the
            // leader is not applicable. The null check runs first, so IsApplicableHero is never
            // called with null.
            if (!BloodLustSettings.Instance.EnableTroop || (clan.Leader == null || !Helper.IsApplicableHero(clan.Leader))){ return result; }
            int killCount = MissionHelper.GetKillCountForHero(clan.Leader);
            // result is passed by ref, so MissionHelper changes it in place.
            // PartyLimitForTierNeedKill is the kill requirement passed along, and no amount
            // argument is given.
            MissionHelper.AddResultBasedOnKillCount(ref result, BloodLustSettings.Instance.PartyLimitForTierNeedKill, killCount);
            return result;
        }

        public override int GetCompanionLimit(Clan clan)
        {
            int result = _previousModel.GetCompanionLimit(clan);
            // Uses the same gate and flow as GetPartyLimitForTier, but the kill requirement is
            // CompanionLimitIncreaseNeedKill.
            if (!BloodLustSettings.Instance.EnableTroop || (clan.Leader == null || !Helper.IsApplicableHero(clan.Leader))) { return result; }
            int killCount = MissionHelper.GetKillCountForHero(clan.Leader);
            MissionHelper.AddResultBasedOnKillCount(ref result, BloodLustSettings.Instance.CompanionLimitIncreaseNeedKill, killCount);
            return result;
        }
    }
}
