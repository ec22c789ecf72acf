/*
 * Decorates the previous party size limit model. Member, prisoner and garrison limits grow with
 * the kill count of the hero who owns the party or settlement, gated by EnableTroop and
 * Helper.IsApplicableHero. Clan tier, villager, ship and lord party size queries are forwarded.
 * Initial troop rosters are built here rather than delegated: FindAppropriateRosterForMobileParty
 * gets a fill ratio per party type from GetInitialPartySizeRatioForMobileParty, then turns each
 * template stack's min–max range into a troop count, with a perk bonus for villager parties. That
 * builder is public static, so it works without a model instance.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Naval;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem.CharacterDevelopment;

namespace BloodLust.models
{
    /// <summary>
    /// Bloodlust 队伍规模限制模型
    /// 通过击杀数动态提升各类队伍的人数上限
    /// </summary>
    public class BloodlustPartySizeLimitModel : PartySizeLimitModel
    {
        private readonly PartySizeLimitModel _previousModel;

        public BloodlustPartySizeLimitModel(PartySizeLimitModel previousModel)
        {
            _previousModel = previousModel;
        }

        /// <summary>
        /// 获取队伍军队人数限制（根据击杀数增加）
        /// </summary>
        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            var baseResult = _previousModel.GetPartyMemberSizeLimit(party, includeDescriptions);

            // Bandit parties are skipped only when their bandit component has no PartyOwner. An
            // owned bandit party falls through and still gets the bonus if its owner is
            // applicable.
            if (party?.MobileParty == null || !BloodLustSettings.Instance.EnableTroop || 
                (party.MobileParty.IsBandit && party.MobileParty.BanditPartyComponent?.PartyOwner == null) || party.MobileParty.Owner == null)
            {
                return baseResult;
            }
            Hero owner = party.MobileParty.Owner;
            if (Helper.IsApplicableHero(owner))
            {
                int killCount = MissionHelper.GetKillCountForHero(owner);
                MissionHelper.AddResultBasedOnKillCount(ref baseResult, BloodLustSettings.Instance.TroopNumberIncreaseNeedKill, killCount, 1);
            }
            return baseResult;
        }

        /// <summary>
        /// 获取队伍俘虏人数限制（根据击杀数增加）
        /// </summary>
        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            // The wrapped model is called on both branches, so an applicable owner differs only by
            // the kill-based adjustment added afterwards.
            if (party?.Owner == null || !BloodLustSettings.Instance.EnableTroop || !Helper.IsApplicableHero(party.Owner)){
                return _previousModel.GetPartyPrisonerSizeLimit(party, includeDescriptions);
            }
            int killCount = MissionHelper.GetKillCountForHero(party.Owner);
            var result = _previousModel.GetPartyPrisonerSizeLimit(party, includeDescriptions);
            MissionHelper.AddResultBasedOnKillCount(ref result, BloodLustSettings.Instance.PartyPrisonerLimitNeedKill, killCount, 1);
            return result;
        }

        public override ExplainedNumber CalculateGarrisonPartySizeLimit(Settlement settlement, bool includeDescriptions = false)
        {
            var baseResult = _previousModel.CalculateGarrisonPartySizeLimit(settlement, includeDescriptions);
            Hero owner = settlement?.Owner;
            // A GarrisonSizeLimitIncreaseNeedKill of zero or less turns the garrison bonus off,
            // which also keeps a non-positive kill requirement from reaching MissionHelper.
            if (owner == null || !BloodLustSettings.Instance.EnableTroop || BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill <= 0 || !Helper.IsApplicableHero(owner))
            {
                return baseResult;
            }
            int killCount = MissionHelper.GetKillCountForHero(owner);
            MissionHelper.AddResultBasedOnKillCount(ref baseResult, BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill, killCount, 1);
            return baseResult;
        }

        public override int GetClanTierPartySizeEffectForHero(Hero hero)
        {
            return _previousModel.GetClanTierPartySizeEffectForHero(hero);
        }

        public override int GetNextClanTierPartySizeEffectChangeForHero(Hero hero)
        {
            return _previousModel.GetNextClanTierPartySizeEffectChangeForHero(hero);
        }

        public override int GetIdealVillagerPartySize(Village village)
        {
            return _previousModel.GetIdealVillagerPartySize(village);
        }

        /// <summary>
        /// 获取初始军队花名册（考虑村网络 Perk）
        /// </summary>
        public override TroopRoster FindAppropriateInitialRosterForMobileParty(
            MobileParty party,
            PartyTemplateObject partyTemplate)
        {
            // Routes the override through the static builder, so the same roster logic is used
            // with or without an instance.
            return FindAppropriateRosterForMobileParty(party, partyTemplate);
        }

        public static TroopRoster FindAppropriateRosterForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            // A dummy roster is filled and returned on every path, so callers get a roster object
            // even when the template cannot be used.
            TroopRoster troopRoster = TroopRoster.CreateDummyTroopRoster();
            
            if(party == null || partyTemplate?.Stacks == null)
            {
                // With no party or no template stacks, the party's existing members, if any, are
                // added, so the result mirrors the current roster instead of the template.
                if (party?.MemberRoster != null) troopRoster.Add(party.MemberRoster);
                return troopRoster;
            }
            float initialPartySizeRatio = GetInitialPartySizeRatioForMobileParty(party, partyTemplate);

            for (int i = 0; i < partyTemplate.Stacks.Count; i++)
            {
                var stacks = partyTemplate.Stacks[i];
                int minValue = stacks.MinValue;
                int maxValue = stacks.MaxValue;
                int troopCount;

                // A ratio of zero or below takes the stack minimum directly.
                if (initialPartySizeRatio <= 0.0)
                {
                    troopCount = minValue;
                }
                else if (initialPartySizeRatio <= 1.0)
                {
                    // Example: MinValue 2, MaxValue 10 at ratio 0.5 gives 2 + 8 * 0.5 = 6. At
                    // ratio 0.3 it gives 4.4, which RoundRandomized turns into 4 or 5 at random.
                    troopCount = MBRandom.RoundRandomized(minValue + (maxValue - minValue) * initialPartySizeRatio);
                }
                else
                {
                    Debug.FailedAssert("initialPartySizeRatio should not be above 1", "C:\\BuildAgent\\work\\mb3\\Source\\Bannerlord\\TaleWorlds.CampaignSystem\\GameComponents\\DefaultPartySizeLimitModel.cs", "FindAppropriateInitialRosterForMobileParty", 538);
                    // A ratio above 1 is reported through the debug assert and clamped to the
                    // stack maximum, so a stack never exceeds MaxValue before the villager bonus.
                    troopCount = maxValue;
                }

                // 村网络 Perk 加成
                if (party.IsVillager)
                {
                    var village = party.VillagerPartyComponent?.Village;
                    var villageNetworkPerk = DefaultPerks.Scouting.VillageNetwork;

                    // The bonus requires the village's bound town to have a governor who holds the
                    // scouting Village Network perk. Any missing link in that chain leaves the
                    // count unchanged.
                    if (village?.Bound?.Town?.Governor != null &&
                        village.Bound.Town.Governor.GetPerkValue(villageNetworkPerk))
                    {
                        // Multiplies by one plus the perk's SecondaryBonus and rounds to the
                        // nearest integer. For example, 6 troops with a bonus of 0.5 become 9.
                        troopCount = MathF.Round(troopCount * (1f + villageNetworkPerk.SecondaryBonus));
                    }
                }

                // Stacks that round to zero troops, or that have no character, are skipped, so
                // only real entries are added.
                if (troopCount > 0 && stacks.Character != null)
                {
                    troopRoster.AddToCounts(stacks.Character, troopCount, false);
                }
            }

            return troopRoster;
        }

        /// <summary>
        /// 计算初始军队比例（根据队伍类型）
        /// </summary>
        private static float GetInitialPartySizeRatioForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            // Bandit ratios are random. Bandit templates with ship hulls pick from a low or a high
            // band, while other bandits scale with campaign progress.
            if (party.IsBandit)
            {
                if (!partyTemplate.ShipHulls.IsEmpty())
                {
                    // There is a 40% chance of a ratio between 0 and 0.33, otherwise it falls
                    // between 0.66 and 1. Such bandits come either sparse or close to full.
                    return MBRandom.RandomFloat < 0.4f
                        ? MBRandom.RandomFloatRanged(0f, 0.33f)
                        : MBRandom.RandomFloatRanged(0.66f, 1f);
                }

                // Example: at PlayerProgress 0 the factor is 0.4, giving ratios from 0.08 to 0.32.
                // At progress 1 the factor is 1.2, giving 0.24 to 0.96.
                return (float) (0.4 + 0.8 * Campaign.Current.PlayerProgress) * MBRandom.RandomFloatRanged(0.2f, 0.8f);
            }

            // The player's own caravans start at full template size, taking each stack's maximum.
            if (party.IsCaravan && party.Owner == Hero.MainHero)
            {
                return 1f;
            }

            // Patrol parties also start full.
            if (party.IsPatrolParty)
            {
                return 1f;
            }

            // All other parties use party.RandomFloat(), which the caller reads as a fraction of
            // each stack's range.
            return party.RandomFloat();
        }

        public override List<Ship> FindAppropriateInitialShipsForMobileParty(
            MobileParty party,
            PartyTemplateObject partyTemplate)
        {
            return _previousModel.FindAppropriateInitialShipsForMobileParty(party, partyTemplate);
        }

        public override int MinimumNumberOfVillagersAtVillagerParty => _previousModel.MinimumNumberOfVillagersAtVillagerParty;

        public override int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan)
        {
            return _previousModel.GetAssumedPartySizeForLordParty(leaderHero, partyMapFaction, actualClan);
        }
    }
}
