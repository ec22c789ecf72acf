// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class PartySpeedModel : GameModel
    {
        public abstract float BaseSpeed { get; }

        public abstract float MinimumSpeed { get; }

        public abstract ExplainedNumber CalculateBaseSpeed(MobileParty party, bool includeDescriptions = false, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0);

        public abstract ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: a base speed, slowed by the number of men (at most 2 points) and sped up by the share on horseback.
    public partial class DefaultPartySpeedModel : PartySpeedModel
    {
        public const float SizePenaltyPerMan = 0.01f;

        public const float MaxSizePenalty = 2f;

        public const float FullyMountedBonus = 1f;

        public override float BaseSpeed => 5f;

        public override float MinimumSpeed => 1f;

        public override ExplainedNumber CalculateBaseSpeed(MobileParty party, bool includeDescriptions = false, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
        {
            // Only party size and the mounted share count here; the game's model also slows a
            // party that carries more than it can, which this stub ignores.
            var result = new ExplainedNumber(BaseSpeed, includeDescriptions, new TextObject("Base"));
            int men = Math.Max(0, additionalTroopOnFootCount) + Math.Max(0, additionalTroopOnHorseCount);
            var roster = party?.MemberRoster;
            if (roster != null)
            {
                foreach (var element in roster.GetTroopRoster())
                {
                    men += Math.Max(0, element.Number);
                }
            }

            if (men > 0)
            {
                result.Add(-Math.Min(MaxSizePenalty, men * SizePenaltyPerMan), new TextObject("Party size"));
                if (additionalTroopOnHorseCount > 0)
                {
                    result.Add(FullyMountedBonus * additionalTroopOnHorseCount / men, new TextObject("Mounted troops"));
                }
            }

            return result;
        }

        public override ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed)
        {
            // Only the minimum is applied in this stub; the game's final speed also reflects
            // terrain and other conditions.
            finalSpeed.LimitMin(MinimumSpeed);
            return finalSpeed;
        }
    }
}
