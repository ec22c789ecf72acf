// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class PrisonerRecruitmentCalculationModel : GameModel
    {
        public abstract int GetConformityNeededToRecruitPrisoner(CharacterObject character);

        public abstract ExplainedNumber GetConformityChangePerHour(PartyBase party, CharacterObject character);

        public abstract float GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num);

        public abstract bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded);

        public abstract bool ShouldPartyRecruitPrisoners(PartyBase party);

        public abstract int CalculateRecruitableNumber(PartyBase party, CharacterObject character);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: higher-tier prisoners need more conformity; regular (non-hero) prisoners can be recruited.
    public partial class DefaultPrisonerRecruitmentCalculationModel : PrisonerRecruitmentCalculationModel
    {
        public const int ConformityPerTier = 25;

        public const float BaseConformityPerHour = 10f;

        public override int GetConformityNeededToRecruitPrisoner(CharacterObject character)
        {
            return ConformityPerTier * (Math.Max(0, character?.Tier ?? 0) + 1);
        }

        public override ExplainedNumber GetConformityChangePerHour(PartyBase party, CharacterObject character)
        {
            // A fixed rate that ignores both the party and the character, whereas the game's model
            // varies the rate with them.
            return new ExplainedNumber(BaseConformityPerHour, false, new TextObject("Base"));
        }

        // Recruiting former enemies lowers morale by half a point per recruit.
        public override float GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num)
        {
            return -0.5f * Math.Max(0, num);
        }

        public override bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            conformityNeeded = GetConformityNeededToRecruitPrisoner(character);
            return character != null && !character.IsHero;
        }

        public override bool ShouldPartyRecruitPrisoners(PartyBase party)
        {
            return party?.MobileParty != null;
        }

        // The number of that regular character held in the party's prison roster.
        public override int CalculateRecruitableNumber(PartyBase party, CharacterObject character)
        {
            if (party?.PrisonRoster == null || character == null || character.IsHero)
            {
                return 0;
            }

            int count = 0;
            foreach (var element in party.PrisonRoster.GetTroopRoster())
            {
                if (element.Character == character)
                {
                    count += Math.Max(0, element.Number);
                }
            }

            return count;
        }
    }
}
