// Stand-in for the game host's API (TaleWorlds.CampaignSystem.Party, .Party.PartyComponents, .Roster, .Naval): written from the mod's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Naval;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Party
{
    // A party that moves on the campaign map: its troops, prisoners and items, its leader and
    // owner, and what kind of party it is.
    public partial class MobileParty
    {
        private static int _nextId;

        private Hero _owner;

        private PartyComponent _partyComponent;

        public MobileParty(string stringId = null, TextObject name = null)
        {
            StringId = stringId ?? "party_" + (++_nextId);
            Name = name ?? new TextObject(StringId);
            Party = new PartyBase(this);
            Campaign.Current?.Register(this);
        }

        public static MobileParty MainParty { get; set; }

        public static List<MobileParty> All => Campaign.Current?.MobileParties ?? new List<MobileParty>();

        public string StringId { get; set; }

        public TextObject Name { get; set; }

        public PartyBase Party { get; private set; }

        public TroopRoster MemberRoster => Party.MemberRoster;

        public TroopRoster PrisonRoster => Party.PrisonRoster;

        public ItemRoster ItemRoster => Party.ItemRoster;

        public Hero LeaderHero { get; set; }

        // The hero the party belongs to; the leader when no owner is set.
        public Hero Owner
        {
            get => _owner ?? LeaderHero;
            set => _owner = value;
        }

        public Clan ActualClan { get; set; }

        public IFaction MapFaction => ActualClan?.MapFaction ?? Owner?.MapFaction;

        public Settlement CurrentSettlement { get; set; }

        public MapEvent MapEvent { get; set; }

        public bool IsActive { get; set; } = true;

        public bool IsCaravan { get; set; }

        public bool IsPatrolParty { get; set; }

        public bool IsMainParty => this == MainParty;

        public PartyComponent PartyComponent
        {
            get => _partyComponent;
            set
            {
                _partyComponent = value;
                if (value != null)
                {
                    value.MobileParty = this;
                }
            }
        }

        public BanditPartyComponent BanditPartyComponent => _partyComponent as BanditPartyComponent;

        public VillagerPartyComponent VillagerPartyComponent => _partyComponent as VillagerPartyComponent;

        public WarPartyComponent WarPartyComponent => _partyComponent as WarPartyComponent;

        public bool IsBandit => BanditPartyComponent != null;

        public bool IsVillager => VillagerPartyComponent != null;

        // A number in [0, 1) that stays the same for this party.
        public float RandomFloat()
        {
            int seed = 17;
            foreach (char c in StringId ?? string.Empty)
            {
                seed = unchecked(seed * 31 + c);
            }
            return (float)new Random(seed).NextDouble();
        }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    // The troops, prisoners and items of a mobile party or of a settlement.
    public partial class PartyBase
    {
        public PartyBase(MobileParty mobileParty)
        {
            MobileParty = mobileParty;
        }

        public PartyBase(Settlement settlement)
        {
            Settlement = settlement;
        }

        public static PartyBase MainParty => MobileParty.MainParty?.Party;

        public MobileParty MobileParty { get; private set; }

        public Settlement Settlement { get; private set; }

        public TroopRoster MemberRoster { get; } = new TroopRoster();

        public TroopRoster PrisonRoster { get; } = new TroopRoster();

        public ItemRoster ItemRoster { get; } = new ItemRoster();

        public TextObject Name => MobileParty?.Name ?? Settlement?.Name;

        public Hero LeaderHero => MobileParty?.LeaderHero ?? Settlement?.Owner;

        public Hero Owner => MobileParty != null ? MobileParty.Owner : Settlement?.Owner;

        public IFaction MapFaction => MobileParty != null ? MobileParty.MapFaction : Settlement?.MapFaction;

        public bool IsActive => MobileParty?.IsActive ?? true;

        public int NumberOfPrisoners => PrisonRoster.TotalManCount;

        // The limits come from the campaign's party size limit model.
        public int PartySizeLimit =>
            (int)Math.Round(Campaign.Current?.Models?.PartySizeLimitModel?.GetPartyMemberSizeLimit(this).ResultNumber ?? 0f);

        public int PrisonerSizeLimit =>
            (int)Math.Round(Campaign.Current?.Models?.PartySizeLimitModel?.GetPartyPrisonerSizeLimit(this).ResultNumber ?? 0f);

        public override string ToString() => Name?.ToString() ?? base.ToString();
    }

    // A kind of party (war party, bandits, villagers, ...).
    public abstract partial class PartyComponent
    {
        public MobileParty MobileParty { get; internal set; }

        public PartyBase Party => MobileParty?.Party;
    }

    // A group of troops that a party template gives: a troop and how many (between min and max).
    public partial class PartyTemplateStack
    {
        public PartyTemplateStack(CharacterObject character, int minValue, int maxValue)
        {
            Character = character;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public CharacterObject Character { get; set; }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }
    }

    // What a new party starts with: troop stacks and ship hulls.
    public partial class PartyTemplateObject
    {
        public PartyTemplateObject(string stringId = null)
        {
            StringId = stringId;
        }

        public string StringId { get; set; }

        public MBList<PartyTemplateStack> Stacks { get; set; } = new MBList<PartyTemplateStack>();

        public MBList<Ship> ShipHulls { get; set; } = new MBList<Ship>();
    }
}

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public partial class WarPartyComponent : PartyComponent
    {
        public WarPartyComponent(MobileParty mobileParty, Clan clan)
        {
            Clan = clan;
            if (mobileParty != null)
            {
                mobileParty.PartyComponent = this;
                mobileParty.ActualClan = clan;
            }
            if (clan != null && !clan.WarPartyComponents.Contains(this))
            {
                clan.WarPartyComponents.Add(this);
            }
        }

        public Clan Clan { get; set; }
    }

    public partial class BanditPartyComponent : PartyComponent
    {
        public BanditPartyComponent(MobileParty mobileParty, Hero partyOwner = null)
        {
            PartyOwner = partyOwner;
            if (mobileParty != null)
            {
                mobileParty.PartyComponent = this;
            }
        }

        public Hero PartyOwner { get; set; }
    }

    public partial class VillagerPartyComponent : PartyComponent
    {
        public VillagerPartyComponent(MobileParty mobileParty, Village village)
        {
            Village = village;
            if (mobileParty != null)
            {
                mobileParty.PartyComponent = this;
            }
        }

        public Village Village { get; set; }
    }
}

namespace TaleWorlds.CampaignSystem.Naval
{
    // A ship of a party's fleet.
    public partial class Ship
    {
        public Ship(string stringId = null, TextObject name = null)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId ?? string.Empty);
        }

        public string StringId { get; set; }

        public TextObject Name { get; set; }
    }
}

namespace TaleWorlds.CampaignSystem.Roster
{
    using TaleWorlds.CampaignSystem.Party;

    // One line of a troop roster: a troop, how many of it, how many wounded, its experience.
    public partial struct TroopRosterElement
    {
        public TroopRosterElement(CharacterObject character)
        {
            Character = character;
            Number = 0;
            WoundedNumber = 0;
            Xp = 0;
        }

        public CharacterObject Character { get; set; }

        public int Number { get; set; }

        public int WoundedNumber { get; set; }

        public int Xp { get; set; }
    }

    // The troops of a party, one element per troop kind.
    public partial class TroopRoster
    {
        private readonly List<TroopRosterElement> _elements = new List<TroopRosterElement>();

        public static TroopRoster CreateDummyTroopRoster() => new TroopRoster();

        public int Count => _elements.Count;

        public int TotalManCount => _elements.Sum(e => e.Number);

        public MBList<TroopRosterElement> GetTroopRoster()
        {
            var list = new MBList<TroopRosterElement>();
            list.AddRange(_elements);
            return list;
        }

        public int FindIndexOfTroop(CharacterObject character) => _elements.FindIndex(e => e.Character == character);

        public bool Contains(CharacterObject character) => FindIndexOfTroop(character) >= 0;

        public int GetTroopCount(CharacterObject troop)
        {
            int index = FindIndexOfTroop(troop);
            return index >= 0 ? _elements[index].Number : 0;
        }

        // Adds (or, with a negative count, removes) troops; a line that reaches zero goes away.
        public int AddToCounts(CharacterObject character, int count, bool insertAtFront = false, int woundedCount = 0,
            int xpChange = 0, bool removeDepleted = true, int index = -1)
        {
            if (character == null)
            {
                return -1;
            }
            int at = FindIndexOfTroop(character);
            if (at < 0)
            {
                if (count <= 0 && woundedCount <= 0)
                {
                    return -1;
                }
                var element = new TroopRosterElement(character);
                if (insertAtFront)
                {
                    _elements.Insert(0, element);
                    at = 0;
                }
                else if (index >= 0 && index <= _elements.Count)
                {
                    _elements.Insert(index, element);
                    at = index;
                }
                else
                {
                    _elements.Add(element);
                    at = _elements.Count - 1;
                }
            }
            var current = _elements[at];
            current.Number = Math.Max(0, current.Number + count);
            current.WoundedNumber = Math.Max(0, Math.Min(current.Number, current.WoundedNumber + woundedCount));
            current.Xp = Math.Max(0, current.Xp + xpChange);
            _elements[at] = current;
            if (current.Number == 0 && removeDepleted)
            {
                _elements.RemoveAt(at);
                return -1;
            }
            return at;
        }

        // Adds every line of another roster to this one.
        public void Add(TroopRoster troopRoster)
        {
            if (troopRoster == null)
            {
                return;
            }
            foreach (var element in troopRoster._elements.ToList())
            {
                AddToCounts(element.Character, element.Number, false, element.WoundedNumber, element.Xp);
            }
        }

        public void Clear() => _elements.Clear();
    }

    // One soldier of a flattened roster.
    public partial struct FlattenedTroopRosterElement
    {
        public FlattenedTroopRosterElement(CharacterObject troop, bool isWounded = false, int xp = 0, UniqueTroopDescriptor descriptor = default)
        {
            Troop = troop;
            IsWounded = isWounded;
            Xp = xp;
            Descriptor = descriptor;
        }

        public CharacterObject Troop { get; set; }

        public bool IsWounded { get; set; }

        public int Xp { get; set; }

        public UniqueTroopDescriptor Descriptor { get; set; }
    }

    // A roster with one element per soldier.
    public partial class FlattenedTroopRoster : IEnumerable<FlattenedTroopRosterElement>
    {
        private readonly List<FlattenedTroopRosterElement> _elements = new List<FlattenedTroopRosterElement>();

        private int _nextUniqueNo;

        public FlattenedTroopRoster(int capacity = 4)
        {
            _elements.Capacity = Math.Max(0, capacity);
        }

        public int Count => _elements.Count;

        public void Add(CharacterObject troop, bool isWounded = false, int xp = 0)
        {
            _elements.Add(new FlattenedTroopRosterElement(troop, isWounded, xp, new UniqueTroopDescriptor(++_nextUniqueNo)));
        }

        public void Add(IEnumerable<CharacterObject> troops)
        {
            foreach (var troop in troops)
            {
                Add(troop);
            }
        }

        public void Clear() => _elements.Clear();

        public IEnumerator<FlattenedTroopRosterElement> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // A troop number that is unique for the party: the party's id hash combined with the index.
        public static int GenerateUniqueNoFromParty(MobileParty party, int troopIndex)
        {
            int hash = 17;
            foreach (char c in party?.StringId ?? string.Empty)
            {
                hash = unchecked(hash * 31 + c);
            }
            return unchecked((hash & 0x7FFF) * 0x10000 + (troopIndex & 0xFFFF));
        }
    }

    // The items of a party: a count per item.
    public partial class ItemRoster
    {
        /// <summary>
        /// Keys the count by the item alone, so copies of one item with different modifiers share
        /// one line in this stub. The game's ItemRoster is different: its lines are
        /// ItemRosterElements keyed by an EquipmentElement, which is an item and its modifier.
        /// </summary>
        private readonly List<KeyValuePair<ItemObject, int>> _items = new List<KeyValuePair<ItemObject, int>>();

        public int Count => _items.Count;

        public int GetItemNumber(ItemObject item)
        {
            int index = _items.FindIndex(i => i.Key == item);
            return index >= 0 ? _items[index].Value : 0;
        }

        public IEnumerable<KeyValuePair<ItemObject, int>> Items => _items;

        // Adds (or, with a negative number, removes) items; returns the item's line or -1 when it goes away.
        public int AddToCounts(ItemObject item, int number)
        {
            if (item == null || number == 0)
            {
                return -1;
            }
            int index = _items.FindIndex(i => i.Key == item);
            int newCount = Math.Max(0, (index >= 0 ? _items[index].Value : 0) + number);
            if (index < 0)
            {
                if (newCount == 0)
                {
                    return -1;
                }
                _items.Add(new KeyValuePair<ItemObject, int>(item, newCount));
                return _items.Count - 1;
            }
            if (newCount == 0)
            {
                _items.RemoveAt(index);
                return -1;
            }
            _items[index] = new KeyValuePair<ItemObject, int>(item, newCount);
            return index;
        }

        public void Clear() => _items.Clear();
    }
}
