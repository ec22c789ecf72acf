// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Naval;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class PartySizeLimitModel : GameModel
    {
        public abstract int MinimumNumberOfVillagersAtVillagerParty { get; }

        public abstract ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false);

        public abstract ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false);

        public abstract ExplainedNumber CalculateGarrisonPartySizeLimit(Settlement settlement, bool includeDescriptions = false);

        public abstract int GetClanTierPartySizeEffectForHero(Hero hero);

        public abstract int GetNextClanTierPartySizeEffectChangeForHero(Hero hero);

        public abstract int GetIdealVillagerPartySize(Village village);

        public abstract TroopRoster FindAppropriateInitialRosterForMobileParty(MobileParty party, PartyTemplateObject partyTemplate);

        public abstract List<Ship> FindAppropriateInitialShipsForMobileParty(MobileParty party, PartyTemplateObject partyTemplate);

        public abstract int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: a party holds a base number of troops plus a bonus per clan tier of its leader.
    public partial class DefaultPartySizeLimitModel : PartySizeLimitModel
    {
        public const int BasePartySize = 20;

        public const int PartySizePerClanTier = 15;

        public const int BasePrisonerSize = 10;

        public const int PrisonerSizePerClanTier = 5;

        public const int TownGarrisonSize = 200;

        public const int CastleGarrisonSize = 150;

        public override int MinimumNumberOfVillagersAtVillagerParty => 4;

        public override ExplainedNumber GetPartyMemberSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            // The game's model also raises the limit through skills and perks; this stub adds only
            // the clan tier bonus.
            var result = new ExplainedNumber(BasePartySize, includeDescriptions, new TextObject("Base"));
            int tierEffect = GetClanTierPartySizeEffectForHero(party?.LeaderHero);
            if (tierEffect != 0)
            {
                result.Add(tierEffect, new TextObject("Clan tier"));
            }

            return result;
        }

        public override ExplainedNumber GetPartyPrisonerSizeLimit(PartyBase party, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(BasePrisonerSize, includeDescriptions, new TextObject("Base"));
            int tier = party?.LeaderHero?.Clan?.Tier ?? 0;
            if (tier > 0)
            {
                result.Add(tier * PrisonerSizePerClanTier, new TextObject("Clan tier"));
            }

            return result;
        }

        public override ExplainedNumber CalculateGarrisonPartySizeLimit(Settlement settlement, bool includeDescriptions = false)
        {
            int size = settlement != null && settlement.IsTown ? TownGarrisonSize : CastleGarrisonSize;
            return new ExplainedNumber(size, includeDescriptions, new TextObject("Base"));
        }

        public override int GetClanTierPartySizeEffectForHero(Hero hero)
        {
            return Math.Max(0, hero?.Clan?.Tier ?? 0) * PartySizePerClanTier;
        }

        public override int GetNextClanTierPartySizeEffectChangeForHero(Hero hero)
        {
            return hero?.Clan != null ? PartySizePerClanTier : 0;
        }

        public override int GetIdealVillagerPartySize(Village village)
        {
            return MinimumNumberOfVillagersAtVillagerParty * 3;
        }

        // Each template stack at its minimum count.
        public override TroopRoster FindAppropriateInitialRosterForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            TroopRoster roster = TroopRoster.CreateDummyTroopRoster();
            if (partyTemplate?.Stacks == null)
            {
                return roster;
            }

            foreach (var stack in partyTemplate.Stacks)
            {
                if (stack.Character != null && stack.MinValue > 0)
                {
                    // Each stack is taken at its minimum count; the game instead picks a count
                    // between each stack's minimum and maximum.
                    roster.AddToCounts(stack.Character, stack.MinValue, false);
                }
            }

            return roster;
        }

        public override List<Ship> FindAppropriateInitialShipsForMobileParty(MobileParty party, PartyTemplateObject partyTemplate)
        {
            return new List<Ship>();
        }

        public override int GetAssumedPartySizeForLordParty(Hero leaderHero, IFaction partyMapFaction, Clan actualClan)
        {
            return BasePartySize + Math.Max(0, actualClan?.Tier ?? 0) * PartySizePerClanTier;
        }
    }
}
