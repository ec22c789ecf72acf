// Stand-in for the game host's API (TaleWorlds.CampaignSystem.Actions): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Actions
{
    // The hero becomes a companion of the clan.
    public static partial class AddCompanionAction
    {
        public static void Apply(Clan clan, Hero companion)
        {
            if (clan == null || companion == null)
            {
                return;
            }
            companion.CompanionOf = clan;
            companion.SetNewOccupation(Occupation.Wanderer);
        }
    }

    // The hero leaves the party it was in and joins this one's roster.
    public static partial class AddHeroToPartyAction
    {
        public static void Apply(Hero hero, MobileParty party, bool showNotification = true)
        {
            if (hero == null || party == null)
            {
                return;
            }
            var oldParty = hero.PartyBelongedTo;
            if (oldParty == party)
            {
                return;
            }
            oldParty?.MemberRoster.AddToCounts(hero.CharacterObject, -oldParty.MemberRoster.GetTroopCount(hero.CharacterObject));
            party.MemberRoster.AddToCounts(hero.CharacterObject, 1);
            hero.PartyBelongedTo = party;
            hero.ChangeState(Hero.CharacterStates.Active);
        }
    }

    // Gold passes from one hero to another (from nowhere when there is no giver).
    public static partial class GiveGoldAction
    {
        public static void ApplyBetweenCharacters(Hero giverHero, Hero recipientHero, int amount, bool disableNotification = false)
        {
            if (amount == 0)
            {
                return;
            }
            giverHero?.ChangeHeroGold(-amount);
            recipientHero?.ChangeHeroGold(amount);
        }
    }
}
