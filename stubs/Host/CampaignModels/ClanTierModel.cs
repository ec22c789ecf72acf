// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class ClanTierModel : GameModel
    {
        public abstract int MinClanTier { get; }

        public abstract int MaxClanTier { get; }

        public abstract int MercenaryEligibleTier { get; }

        public abstract int VassalEligibleTier { get; }

        public abstract int BannerEligibleTier { get; }

        public abstract int RebelClanStartingTier { get; }

        public abstract int CompanionToLordClanStartingTier { get; }

        public abstract int CalculateInitialRenown(Clan clan);

        public abstract int CalculateInitialInfluence(Clan clan);

        public abstract int CalculateTier(Clan clan);

        public abstract (ExplainedNumber, bool) HasUpcomingTier(Clan clan, out TextObject extraExplanation, bool includeDescriptions = false);

        public abstract int GetRequiredRenownForTier(int tier);

        public abstract int GetPartyLimitForTier(Clan clan, int clanTierToCheck);

        public abstract int GetCompanionLimit(Clan clan);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: tiers 0 to 6; tier t needs 100 * t^2 renown; more parties and companions per tier.
    public partial class DefaultClanTierModel : ClanTierModel
    {
        public override int MinClanTier => 0;

        public override int MaxClanTier => 6;

        public override int MercenaryEligibleTier => 1;

        public override int VassalEligibleTier => 2;

        public override int BannerEligibleTier => 0;

        public override int RebelClanStartingTier => 3;

        public override int CompanionToLordClanStartingTier => 2;

        public override int CalculateInitialRenown(Clan clan)
        {
            return GetRequiredRenownForTier(clan?.Tier ?? MinClanTier);
        }

        public override int CalculateInitialInfluence(Clan clan)
        {
            return 50 * Math.Max(0, clan?.Tier ?? 0);
        }

        // The highest tier whose renown requirement the clan's renown meets.
        public override int CalculateTier(Clan clan)
        {
            float renown = clan?.Renown ?? 0f;
            int tier = MinClanTier;
            while (tier < MaxClanTier && renown >= GetRequiredRenownForTier(tier + 1))
            {
                tier++;
            }

            return tier;
        }

        // The renown still needed for the next tier, and whether there is a next tier.
        public override (ExplainedNumber, bool) HasUpcomingTier(Clan clan, out TextObject extraExplanation, bool includeDescriptions = false)
        {
            int currentTier = CalculateTier(clan);
            bool hasNext = currentTier < MaxClanTier;
            extraExplanation = new TextObject(hasNext ? "Renown needed for the next tier" : "Highest tier reached");
            var needed = new ExplainedNumber(0f, includeDescriptions);
            if (hasNext)
            {
                needed.Add(Math.Max(0f, GetRequiredRenownForTier(currentTier + 1) - (clan?.Renown ?? 0f)), new TextObject("Renown"));
            }

            return (needed, hasNext);
        }

        /// <summary>
        /// Tier t needs 100 * t^2 renown here, for example 400 for tier 2 and 3600 for tier 6; the
        /// game uses its own table of limits, 0, 50, 150, 350, 900, 2350 and 6150.
        /// </summary>
        public override int GetRequiredRenownForTier(int tier)
        {
            if (tier <= 0)
            {
                return 0;
            }

            return 100 * tier * tier;
        }

        public override int GetPartyLimitForTier(Clan clan, int clanTierToCheck)
        {
            return 1 + Math.Max(0, clanTierToCheck) / 2;
        }

        public override int GetCompanionLimit(Clan clan)
        {
            return 3 + Math.Max(0, clan?.Tier ?? 0);
        }
    }
}
