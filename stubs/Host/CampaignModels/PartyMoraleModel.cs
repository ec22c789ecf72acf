// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class PartyMoraleModel : GameModel
    {
        public abstract float HighMoraleValue { get; }

        public abstract int GetDailyStarvationMoralePenalty(PartyBase party);

        public abstract int GetDailyNoWageMoralePenalty(MobileParty party);

        public abstract float GetStandardBaseMorale(PartyBase party);

        public abstract float GetVictoryMoraleChange(PartyBase party);

        public abstract float GetDefeatMoraleChange(PartyBase party);

        public abstract ExplainedNumber GetEffectivePartyMorale(MobileParty party, bool includeDescription = false);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: morale starts at a standard base; victories raise it and defeats, hunger and unpaid wages lower it.
    public partial class DefaultPartyMoraleModel : PartyMoraleModel
    {
        public const float StandardBaseMorale = 50f;

        public override float HighMoraleValue => 70f;

        public override int GetDailyStarvationMoralePenalty(PartyBase party)
        {
            return -5;
        }

        public override int GetDailyNoWageMoralePenalty(MobileParty party)
        {
            return -3;
        }

        public override float GetStandardBaseMorale(PartyBase party)
        {
            return StandardBaseMorale;
        }

        public override float GetVictoryMoraleChange(PartyBase party)
        {
            return 10f;
        }

        public override float GetDefeatMoraleChange(PartyBase party)
        {
            return -20f;
        }

        public override ExplainedNumber GetEffectivePartyMorale(MobileParty party, bool includeDescription = false)
        {
            // Only the base value counts in this stub; the game's model adds factors such as food
            // and recent events.
            var result = new ExplainedNumber(GetStandardBaseMorale(party?.Party), includeDescription, new TextObject("Base"));
            result.LimitMin(0f);
            result.LimitMax(100f);
            return result;
        }
    }
}
