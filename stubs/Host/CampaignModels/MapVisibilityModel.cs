// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class MapVisibilityModel : GameModel
    {
        public abstract float MaximumSeeingRange();

        public abstract ExplainedNumber GetPartySpottingRange(MobileParty party, bool includeDescriptions = false);

        public abstract float GetPartySeeingRangeBase(MobileParty party);

        public abstract float GetPartySpottingRatioForMainPartySeeingRange(MobileParty party);

        public abstract float GetHideoutSpottingDistance();
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: every party sees a base range, capped by the maximum seeing range.
    public partial class DefaultMapVisibilityModel : MapVisibilityModel
    {
        public const float BaseSeeingRange = 12f;

        public override float MaximumSeeingRange()
        {
            return 25f;
        }

        public override ExplainedNumber GetPartySpottingRange(MobileParty party, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(GetPartySeeingRangeBase(party), includeDescriptions, new TextObject("Base"));
            result.LimitMax(MaximumSeeingRange());
            return result;
        }

        public override float GetPartySeeingRangeBase(MobileParty party)
        {
            // Every party gets the same base range in this stub, unlike the game's model, which
            // varies it by party.
            return BaseSeeingRange;
        }

        public override float GetPartySpottingRatioForMainPartySeeingRange(MobileParty party)
        {
            return 1f;
        }

        public override float GetHideoutSpottingDistance()
        {
            return 4f;
        }
    }
}
