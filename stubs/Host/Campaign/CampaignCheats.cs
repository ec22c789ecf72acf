// Stand-in for the game host's API (TaleWorlds.CampaignSystem, Helpers): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem
{
    // What the console's campaign commands share: the cheat-mode gate, help detection, splitting
    // arguments on '|', and finding a campaign object by name or id.
    public static partial class CampaignCheats
    {
        public static string ErrorType = string.Empty;

        // The host's cheat-mode setting; off unless the launcher turns it on.
        public static bool CheatModeEnabled { get; set; }

        public static bool CheckCheatUsage(ref string ErrorType)
        {
            if (Campaign.Current == null)
            {
                ErrorType = "Campaign was not started.";
                return false;
            }
            if (!CheatModeEnabled)
            {
                ErrorType = "Cheat mode is disabled!";
                return false;
            }
            ErrorType = string.Empty;
            return true;
        }

        public static bool CheckHelp(List<string> strings)
        {
            return strings != null && strings.Count > 0 && string.Equals(strings[0], "help", StringComparison.OrdinalIgnoreCase);
        }

        // The arguments joined with spaces, then split on '|', each part trimmed; empty parts dropped.
        public static List<string> GetSeparatedNames(List<string> strings, bool removeEmptySpaces = false)
        {
            var joined = string.Join(" ", strings ?? new List<string>());
            var parts = joined.Split('|').Select(p => p.Trim());
            if (removeEmptySpaces)
            {
                parts = parts.Select(p => p.Replace(" ", string.Empty));
            }
            return parts.Where(p => p.Length > 0).ToList();
        }

        // Finds the one campaign object of type T whose name or string id is the given text
        // (ignoring case). None or several give an error text instead.
        public static bool TryGetObject<T>(string stringName, out T obj, out string errorMessage, Func<T, bool> predicate = null) where T : class
        {
            obj = null;
            errorMessage = string.Empty;
            var typeName = typeof(T).Name;
            var candidates = Candidates<T>().Where(o => predicate == null || predicate(o)).ToList();
            var byId = candidates.Where(o => string.Equals(IdOf(o), stringName, StringComparison.OrdinalIgnoreCase)).ToList();
            var matches = byId.Count > 0
                ? byId
                : candidates.Where(o => string.Equals(NameOf(o), stringName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0)
            {
                errorMessage = $"{typeName} is not found: {stringName}";
                return false;
            }
            if (matches.Count > 1)
            {
                errorMessage = $"There is more than one {typeName} named {stringName}. Use the id: " +
                               string.Join(", ", matches.Select(IdOf));
                return false;
            }
            obj = matches[0];
            return true;
        }

        private static IEnumerable<T> Candidates<T>() where T : class
        {
            var campaign = Campaign.Current;
            if (campaign == null)
            {
                return Enumerable.Empty<T>();
            }
            return campaign.AllHeroes.Cast<object>()
                .Concat(campaign.Clans)
                .Concat(campaign.Kingdoms)
                .Concat(campaign.Settlements)
                .Concat(campaign.MobileParties)
                .OfType<T>();
        }

        private static string IdOf(object o)
        {
            switch (o)
            {
                case Hero hero: return hero.StringId;
                case Clan clan: return clan.StringId;
                case Kingdom kingdom: return kingdom.StringId;
                case Settlement settlement: return settlement.StringId;
                case MobileParty party: return party.StringId;
                default: return o?.ToString();
            }
        }

        private static string NameOf(object o)
        {
            switch (o)
            {
                case Hero hero: return hero.Name?.ToString();
                case Clan clan: return clan.Name?.ToString();
                case Kingdom kingdom: return kingdom.Name?.ToString();
                case Settlement settlement: return settlement.Name?.ToString();
                case MobileParty party: return party.Name?.ToString();
                default: return o?.ToString();
            }
        }
    }
}

namespace Helpers
{
    // The party screen. Without a screen, opening it records the request; DonatePrisoners stands
    // in for the player pressing "done" on the donation screen.
    public static partial class PartyScreenHelper
    {
        public static bool IsDonatePrisonersScreenOpen { get; private set; }

        public static void OpenScreenAsDonatePrisoners()
        {
            IsDonatePrisonersScreenOpen = true;
        }

        // Stand-in: the main party gives these prisoners (all its non-hero prisoners when none are
        // given) to the current settlement's prison; the host then reports the donation.
        public static FlattenedTroopRoster DonatePrisoners(TroopRoster prisoners = null)
        {
            IsDonatePrisonersScreenOpen = false;
            var mainParty = MobileParty.MainParty;
            var settlement = Settlement.CurrentSettlement;
            var donated = new FlattenedTroopRoster();
            if (mainParty == null || settlement == null)
            {
                return donated;
            }
            if (prisoners == null)
            {
                prisoners = new TroopRoster();
                foreach (var element in mainParty.PrisonRoster.GetTroopRoster().Where(e => e.Character != null && !e.Character.IsHero))
                {
                    prisoners.AddToCounts(element.Character, element.Number);
                }
            }
            foreach (var element in prisoners.GetTroopRoster())
            {
                int count = Math.Min(element.Number, mainParty.PrisonRoster.GetTroopCount(element.Character));
                if (count <= 0)
                {
                    continue;
                }
                mainParty.PrisonRoster.AddToCounts(element.Character, -count);
                settlement.Party.PrisonRoster.AddToCounts(element.Character, count);
                for (int i = 0; i < count; i++)
                {
                    donated.Add(element.Character);
                }
            }
            CampaignEventDispatcher.Instance.OnPrisonerDonatedToSettlement(mainParty, donated, settlement);
            return donated;
        }
    }
}
