// Stand-in for the game host's API (TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    // A side of the campaign map (a clan or a kingdom) that can be at war with another.
    public partial interface IFaction
    {
        string StringId { get; }

        TextObject Name { get; }

        IFaction MapFaction { get; }

        Hero Leader { get; }

        bool IsBanditFaction { get; }

        bool IsAtWarWith(IFaction other);
    }

    // Who is at war with whom: pairs of map factions; bandit factions are at war with everyone.
    public static partial class FactionManager
    {
        private static readonly HashSet<(IFaction, IFaction)> Wars = new HashSet<(IFaction, IFaction)>();

        public static bool IsAtWarAgainstFaction(IFaction faction1, IFaction faction2)
        {
            if (faction1 == null || faction2 == null)
            {
                return false;
            }
            var map1 = faction1.MapFaction ?? faction1;
            var map2 = faction2.MapFaction ?? faction2;
            if (map1 == map2)
            {
                return false;
            }
            if (map1.IsBanditFaction || map2.IsBanditFaction)
            {
                return true;
            }
            return Wars.Contains((map1, map2)) || Wars.Contains((map2, map1));
        }

        public static void DeclareWar(IFaction faction1, IFaction faction2)
        {
            if (faction1 == null || faction2 == null)
            {
                return;
            }
            Wars.Add((faction1.MapFaction ?? faction1, faction2.MapFaction ?? faction2));
        }

        // Stand-in: a new campaign starts at peace.
        public static void Reset()
        {
            Wars.Clear();
        }
    }

    public partial class Clan : MBObjectBase, IFaction
    {
        private static int _nextId;

        private readonly List<Hero> _heroes = new List<Hero>();

        private readonly List<Hero> _companions = new List<Hero>();

        private static Clan _playerClan;

        public Clan(string stringId = null, TextObject name = null)
        {
            // An id that is not given comes from a counter kept per type, giving clan_1, clan_2
            // and so on. The clan appears in All and Kingdom.Clans only if a current campaign
            // exists when it is created. In the game, a clan is made through Clan.CreateClan.
            StringId = stringId ?? "clan_" + (++_nextId);
            Name = name ?? new TextObject(StringId);
            Campaign.Current?.Register(this);
        }

        // The player's clan; when not set, the main hero's clan.
        public static Clan PlayerClan
        {
            get => _playerClan ?? Hero.MainHero?.Clan;
            set => _playerClan = value;
        }

        public static IEnumerable<Clan> All => Campaign.Current?.Clans ?? new List<Clan>();

        public TextObject Name { get; set; }

        public CultureObject Culture { get; set; }

        public Hero Leader { get; set; }

        public Kingdom Kingdom { get; set; }

        public float Renown { get; set; }

        public float Influence { get; set; }

        public int Tier { get; set; }

        public int Gold => Leader?.Gold ?? 0;

        public bool IsNoble { get; set; }

        public bool IsMinorFaction { get; set; }

        public bool IsBanditFaction { get; set; }

        public IFaction MapFaction => (IFaction)Kingdom ?? this;

        public List<Hero> Heroes => _heroes;

        public List<Hero> Companions => _companions;

        public List<WarPartyComponent> WarPartyComponents { get; } = new List<WarPartyComponent>();

        /// <summary>
        /// Worked out on each read by scanning the campaign's settlements for this owner, so it is
        /// a new list, and editing it changes no ownership. In the game, the clan keeps this list
        /// itself.
        /// </summary>
        public List<Settlement> Settlements =>
            (Campaign.Current?.Settlements ?? new List<Settlement>()).Where(s => s.OwnerClan == this).ToList();

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWarAgainstFaction(this, other);

        internal void AddHero(Hero hero)
        {
            if (!_heroes.Contains(hero))
            {
                _heroes.Add(hero);
            }
        }

        internal void RemoveHero(Hero hero) => _heroes.Remove(hero);

        internal void AddCompanion(Hero hero)
        {
            if (!_companions.Contains(hero))
            {
                _companions.Add(hero);
            }
        }

        internal void RemoveCompanion(Hero hero) => _companions.Remove(hero);

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    public partial class Kingdom : MBObjectBase, IFaction
    {
        private static int _nextId;

        public Kingdom(string stringId = null, TextObject name = null)
        {
            StringId = stringId ?? "kingdom_" + (++_nextId);
            Name = name ?? new TextObject(StringId);
            Campaign.Current?.Register(this);
        }

        public TextObject Name { get; set; }

        public CultureObject Culture { get; set; }

        public Clan RulingClan { get; set; }

        public Hero Leader => RulingClan?.Leader;

        public bool IsBanditFaction => false;

        public IFaction MapFaction => this;

        public List<Clan> Clans =>
            (Campaign.Current?.Clans ?? new List<Clan>()).Where(c => c.Kingdom == this).ToList();

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWarAgainstFaction(this, other);

        public override string ToString() => Name?.ToString() ?? StringId;
    }
}
