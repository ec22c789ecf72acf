// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class PartyHealingModel : GameModel
    {
        public abstract float GetSurgeryChance(PartyBase party);

        public abstract float GetSurvivalChance(PartyBase party, CharacterObject character, DamageTypes damageType, bool canDamageKillEvenIfBlunt, PartyBase enemyParty = null);

        public abstract int GetSkillXpFromHealingTroop(PartyBase party);

        public abstract ExplainedNumber GetDailyHealingForRegulars(PartyBase partyBase, bool isPrisoner, bool includeDescriptions = false);

        public abstract ExplainedNumber GetDailyHealingHpForHeroes(PartyBase partyBase, bool isPrisoners, bool includeDescriptions = false);

        public abstract ExplainedNumber GetBattleEndHealingAmount(PartyBase partyBase, Hero hero);

        public abstract float GetSiegeBombardmentHitSurgeryChance(PartyBase party);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: fixed daily healing, halved for prisoners; heroes survive wounds more often than regulars.
    public partial class DefaultPartyHealingModel : PartyHealingModel
    {
        public const float HeroSurvivalChance = 0.9f;

        public const float RegularSurvivalChance = 0.5f;

        public const float DailyHealingForRegulars = 5f;

        public const float DailyHealingHpForHeroes = 10f;

        public override float GetSurgeryChance(PartyBase party)
        {
            return 0.15f;
        }

        public override float GetSurvivalChance(PartyBase party, CharacterObject character, DamageTypes damageType, bool canDamageKillEvenIfBlunt, PartyBase enemyParty = null)
        {
            // Only whether the character is a hero matters here, and the damage type and parties
            // are ignored; the game's model also weighs the party's medicine skill and perks.
            return character != null && character.IsHero ? HeroSurvivalChance : RegularSurvivalChance;
        }

        public override int GetSkillXpFromHealingTroop(PartyBase party)
        {
            return 5;
        }

        public override ExplainedNumber GetDailyHealingForRegulars(PartyBase partyBase, bool isPrisoner, bool includeDescriptions = false)
        {
            float amount = isPrisoner ? DailyHealingForRegulars / 2f : DailyHealingForRegulars;
            return new ExplainedNumber(amount, includeDescriptions, new TextObject("Base"));
        }

        public override ExplainedNumber GetDailyHealingHpForHeroes(PartyBase partyBase, bool isPrisoners, bool includeDescriptions = false)
        {
            float amount = isPrisoners ? DailyHealingHpForHeroes / 2f : DailyHealingHpForHeroes;
            return new ExplainedNumber(amount, includeDescriptions, new TextObject("Base"));
        }

        public override ExplainedNumber GetBattleEndHealingAmount(PartyBase partyBase, Hero hero)
        {
            // Always zero in this stub, whereas the game's model can grant healing at battle end
            // through perks.
            return new ExplainedNumber(0f);
        }

        public override float GetSiegeBombardmentHitSurgeryChance(PartyBase party)
        {
            return GetSurgeryChance(party);
        }
    }
}
