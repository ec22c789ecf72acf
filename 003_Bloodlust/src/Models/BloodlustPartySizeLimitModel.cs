/*
 * Wraps the previous party size model and adds kill-based bonuses to the member, prisoner and
 * garrison limits. It builds initial troop rosters itself rather than calling the wrapped model.
 * Each limit takes the wrapped model's value and, when troop bonuses are on and the owner is an
 * applicable hero, lets MissionHelper add to it from the owner's kill count. Roster building picks
 * a size ratio from the kind of party, scales each template stack between its minimum and maximum,
 * boosts villager stacks through a governor perk, and adds non-empty counts to a fresh roster.
 */
using System;
using System.Collections.Generic;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Naval;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;

namespace BloodLust.models
{
    public class BloodlustPartySizeLimitModel : PartySizeLimitModel
    {
        private readonly PartySizeLimitModel _previousModel;

        public BloodlustPartySizeLimitModel(PartySizeLimitModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            var result = _previousModel.GetPartyMemberSizeLimit(party, includeDescriptions);

            // Skips a missing mobile party, a bandit party with no party owner, and any party
            // without an owner. A bandit party that has a party owner can still gain the bonus.
            if (party?.MobileParty is null || !BloodLustSettings.Instance.EnableTroop
                || (party.MobileParty.IsBandit && party.MobileParty.BanditPartyComponent?.PartyOwner is null)
                || party.MobileParty.Owner is null)
            {
                return result;
            }

            var owner = party.MobileParty.Owner;
            if (!owner.IsApplicableHero()) return result;

            var killCount = MissionHelper.GetKillCountForHero(owner);
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.TroopNumberIncreaseNeedKill, killCount, 1);

            return result;
        }

        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            // Here the owner is read from the party base, and each branch calls the wrapped model
            // exactly once.
            if (party?.Owner is null || !BloodLustSettings.Instance.EnableTroop
                || !party.Owner.IsApplicableHero())
            {
                return _previousModel.GetPartyPrisonerSizeLimit(party, includeDescriptions);
            }

            var killCount = MissionHelper.GetKillCountForHero(party.Owner);
            var result = _previousModel.GetPartyPrisonerSizeLimit(party, includeDescriptions);
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.PartyPrisonerLimitNeedKill,
                killCount, 1);
            return result;

        }

        public override ExplainedNumber CalculateGarrisonPartySizeLimit(Settlement settlement,
            bool includeDescriptions = false)
        {
            var result = _previousModel.CalculateGarrisonPartySizeLimit(settlement, includeDescriptions);

            var owner = settlement?.Owner;

            // Unlike the other limits, a threshold of zero or less turns the garrison bonus off
            // here instead of being passed to the helper.
            if (owner is null || !BloodLustSettings.Instance.EnableTroop ||
                BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill <= 0
                || !owner.IsApplicableHero())
            {
                return result;
            }

            var killCount = MissionHelper.GetKillCountForHero(owner);
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill, killCount, 1);

            return result;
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

        public override TroopRoster FindAppropriateInitialRosterForMobileParty(MobileParty party,
            PartyTemplateObject partyTemplate)
        {
            // Delegates to the public static builder so the same roster logic can run without a
            // model instance.
            return FindAppropriateRosterForMobileParty(party, partyTemplate);
        }

        public static TroopRoster FindAppropriateRosterForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            // A fresh roster is filled here, and template stacks that end with zero troops are
            // never added.
            var troopRoster = TroopRoster.CreateDummyTroopRoster();
            float partySizeRatioForMobileParty = GetInitialPartySizeRatioForMobileParty(party, partyTemplate);

            foreach (var templateStack in partyTemplate.Stacks)
            {
                int min = templateStack.MinValue;
                int max = templateStack.MaxValue;
                int troopCount;
                // A ratio of 0 or less takes the minimum, and a ratio up to 1 interpolates: min
                // 10, max 30 and ratio 0.5 give 20. A ratio above 1 reports a failed assertion and
                // takes the maximum.
                if ((double)partySizeRatioForMobileParty <= 0.0)
                    troopCount = min;
                else if ((double)partySizeRatioForMobileParty <= 1.0)
                    troopCount = MBRandom.RoundRandomized((float)min + (float)(max - min) * partySizeRatioForMobileParty);
                else
                {
                    Debug.FailedAssert("initialPartySizeRatio should not be above 1", 
                        "C:\\BuildAgent\\work\\mb3\\Source\\Bannerlord\\TaleWorlds.CampaignSystem\\GameComponents\\DefaultPartySizeLimitModel.cs", 
                        "FindAppropriateInitialRosterForMobileParty", 538);
                    troopCount = max;
                }
                // Villager parties get VillageNetwork's secondary bonus when the bound town's
                // governor has that perk. The count is multiplied by one plus the bonus and
                // rounded.
                if (party.IsVillager)
                {
                    Village village = party.VillagerPartyComponent.Village;
                    if (village.Bound?.Town?.Governor is not null && 
                        village.Bound.Town.Governor.GetPerkValue(DefaultPerks.Scouting.VillageNetwork))
                        troopCount = MathF.Round((float)troopCount * (1f + DefaultPerks.Scouting.VillageNetwork.SecondaryBonus));
                }
                if (troopCount > 0)
                {
                    var character = templateStack.Character;
                    troopRoster.AddToCounts(character, troopCount);
                }
            }
            return troopRoster;
        }

        /// <summary>
        /// Main-hero caravans and patrol parties get 1, so each of their stacks is filled to its
        /// maximum. Other non-bandit parties use the party's own random value.
        /// </summary>
        private static float GetInitialPartySizeRatioForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            if (party.IsBandit)
            {
                if (partyTemplate.ShipHulls.IsEmpty()) 
                {
                    // Bandits without ships scale a random factor in 0.2–0.8 by player progress.
                    // With progress 0.5 the multiplier 0.4 + 0.8 × 0.5 = 0.8 gives ratios from
                    // 0.16 to 0.64. With progress of at most 1 the ratio stays at or below 0.96.
                    return (float)((double)(0.400000005960464 + 0.800000011920929 * Campaign.Current.PlayerProgress) * (double)MBRandom.RandomFloatRanged(0.2f, 0.8f));
                } else
                {
                    // Bandit fleets come out either large or small. A random draw of at least 0.4
                    // gives a ratio in 0.66–1, otherwise the ratio is in 0–0.33.
                    if ((double)MBRandom.RandomFloat >= 0.400000005960464)
                        return MBRandom.RandomFloatRanged(0.66f, 1f);
                    return MBRandom.RandomFloatRanged(0f, 0.33f);
                }
            } else if (party.IsCaravan && party.Owner == Hero.MainHero)
            {
                return 1f;
            } else
            {
                if(party.IsPatrolParty) return 1f;

                return party.RandomFloat();
            }
        }

        public override List<Ship> FindAppropriateInitialShipsForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            return _previousModel.FindAppropriateInitialShipsForMobileParty(party, partyTemplate);
        }

        public override int MinimumNumberOfVillagersAtVillagerParty { get; }

        public override int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan)
        {
            return _previousModel.GetAssumedPartySizeForLordParty(leaderHero, partyMapFaction, actualClan);
        }
    }
}
