// Stand-in for the game host's API (TaleWorlds.CampaignSystem.Settlements, .Settlements.Workshops, .Siege, .MapEvents, .Encounters): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.Settlements
{
    // A place on the campaign map: a town, a castle or a village. It has its own party (garrison
    // and prison), an owner, wall sections when fortified, and a siege while besieged.
    public partial class Settlement : MBObjectBase, ISiegeEventSide
    {
        private static int _nextId;

        private Hero _owner;

        public Settlement(string stringId = null, TextObject name = null)
        {
            StringId = stringId ?? "settlement_" + (++_nextId);
            Name = name ?? new TextObject(StringId);
            Party = new PartyBase(this);
            Campaign.Current?.Register(this);
        }

        public static Settlement CurrentSettlement { get; set; }

        /// <summary>
        /// With no current campaign this stub gives a new empty list; the game reads the campaign's
        /// settlement list directly, so it needs a running campaign.
        /// </summary>
        public static List<Settlement> All => Campaign.Current?.Settlements ?? new List<Settlement>();

        public TextObject Name { get; set; }

        public CultureObject Culture { get; set; }

        public PartyBase Party { get; private set; }

        public Town Town { get; internal set; }

        public Village Village { get; internal set; }

        public Clan OwnerClan { get; set; }

        // The owner hero; the owner clan's leader when none is set.
        public Hero Owner
        {
            get => _owner ?? OwnerClan?.Leader;
            set => _owner = value;
        }

        public IFaction MapFaction => OwnerClan?.MapFaction ?? Owner?.MapFaction;

        public bool IsTown => Town != null && !Town.IsCastle;

        public bool IsCastle => Town != null && Town.IsCastle;

        public SiegeEvent SiegeEvent { get; set; }

        public bool IsUnderSiege => SiegeEvent != null;

        public float MaxHitPointsOfOneWallSection { get; set; }

        public List<float> SettlementWallSectionHitPointsRatioList { get; set; } = new List<float>();

        public void SetWallSectionHitPointsRatioAtIndex(int index, float hitPointsRatio)
        {
            SettlementWallSectionHitPointsRatioList[index] = Math.Max(0f, Math.Min(1f, hitPointsRatio));
        }

        // The settlement's own party and the mobile parties inside it.
        public IEnumerable<PartyBase> GetInvolvedPartiesForEventType(MapEvent.BattleTypes battleType = MapEvent.BattleTypes.Siege)
        {
            yield return Party;
            foreach (var party in MobileParty.All.Where(p => p.CurrentSettlement == this))
            {
                yield return party.Party;
            }
        }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    // A town or castle of a settlement.
    public partial class Town
    {
        public Town(Settlement settlement, bool isCastle = false)
        {
            Settlement = settlement;
            IsCastle = isCastle;
            if (settlement != null)
            {
                settlement.Town = this;
            }
        }

        public Settlement Settlement { get; private set; }

        public bool IsCastle { get; set; }

        public bool IsTown => !IsCastle;

        public TextObject Name => Settlement?.Name;

        public PartyBase Owner => Settlement?.Party;

        public Hero Governor { get; set; }

        public IFaction MapFaction => Settlement?.MapFaction;

        public List<Workshop> Workshops { get; } = new List<Workshop>();

        public override string ToString() => Name?.ToString() ?? base.ToString();
    }

    // A village of a settlement, bound to a town or castle.
    public partial class Village
    {
        public Village(Settlement settlement, Settlement bound = null)
        {
            Settlement = settlement;
            Bound = bound;
            if (settlement != null)
            {
                settlement.Village = this;
            }
        }

        public Settlement Settlement { get; private set; }

        public Settlement Bound { get; set; }

        public TextObject Name => Settlement?.Name;

        public PartyBase Owner => Settlement?.Party;

        public override string ToString() => Name?.ToString() ?? base.ToString();
    }
}

namespace TaleWorlds.CampaignSystem.Settlements.Workshops
{
    // One production of a workshop type: the items it takes in and the items it makes, per run.
    public partial class WorkshopProduction
    {
        public WorkshopProduction(float conversionSpeed = 1f)
        {
            ConversionSpeed = conversionSpeed;
        }

        public float ConversionSpeed { get; set; }

        public List<KeyValuePair<ItemObject, int>> Inputs { get; } = new List<KeyValuePair<ItemObject, int>>();

        public List<KeyValuePair<ItemObject, int>> Outputs { get; } = new List<KeyValuePair<ItemObject, int>>();
    }

    public partial class WorkshopType
    {
        public WorkshopType(string stringId = null, TextObject name = null)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId ?? string.Empty);
        }

        public string StringId { get; set; }

        public TextObject Name { get; set; }

        public List<WorkshopProduction> Productions { get; } = new List<WorkshopProduction>();
    }

    // A workshop in a town: its type, owner and capital.
    public partial class Workshop
    {
        public Workshop(Settlement settlement, string tag = null)
        {
            Settlement = settlement;
            Tag = tag;
            settlement?.Town?.Workshops.Add(this);
        }

        public Settlement Settlement { get; private set; }

        public string Tag { get; set; }

        public WorkshopType WorkshopType { get; set; }

        public Hero Owner { get; set; }

        public TextObject Name => WorkshopType?.Name;
    }
}

namespace TaleWorlds.CampaignSystem.Siege
{
    public enum SiegeBombardTargets
    {
        None,
        Wall,
        RangedEngines,
        People
    }

    // A kind of siege engine.
    public partial class SiegeEngineType
    {
        public SiegeEngineType(string stringId = null, TextObject name = null)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId ?? string.Empty);
        }

        public string StringId { get; set; }

        public TextObject Name { get; set; }

        public float BaseHitPoints { get; set; }

        public float Damage { get; set; }
    }

    // A besieging side's plan.
    public partial class SiegeStrategy
    {
        public SiegeStrategy(string stringId = null, TextObject name = null)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId ?? string.Empty);
        }

        public string StringId { get; set; }

        public TextObject Name { get; set; }
    }

    // One side of a siege (the besiegers' camp or the besieged settlement).
    public partial interface ISiegeEventSide
    {
        IEnumerable<PartyBase> GetInvolvedPartiesForEventType(MapEvent.BattleTypes battleType = MapEvent.BattleTypes.Siege);
    }

    // The besiegers' camp: the parties that lay the siege and the engines they build.
    public partial class BesiegerCamp : ISiegeEventSide
    {
        public BesiegerCamp(SiegeEvent siegeEvent = null)
        {
            SiegeEvent = siegeEvent;
        }

        public SiegeEvent SiegeEvent { get; set; }

        public MobileParty LeaderParty { get; set; }

        public List<MobileParty> Parties { get; } = new List<MobileParty>();

        public SiegeStrategy SiegeStrategy { get; set; }

        public IEnumerable<PartyBase> GetInvolvedPartiesForEventType(MapEvent.BattleTypes battleType = MapEvent.BattleTypes.Siege)
        {
            return Parties.Select(p => p.Party).ToList();
        }
    }

    // A siege of a settlement by a camp.
    public partial class SiegeEvent
    {
        public SiegeEvent(Settlement besiegedSettlement, MobileParty besiegerParty = null)
        {
            BesiegedSettlement = besiegedSettlement;
            BesiegerCamp = new BesiegerCamp(this) { LeaderParty = besiegerParty };
            if (besiegerParty != null)
            {
                BesiegerCamp.Parties.Add(besiegerParty);
            }
            if (besiegedSettlement != null)
            {
                besiegedSettlement.SiegeEvent = this;
            }
        }

        public Settlement BesiegedSettlement { get; private set; }

        public BesiegerCamp BesiegerCamp { get; private set; }

        public ISiegeEventSide GetSiegeEventSide(BattleSideEnum side)
        {
            return side == BattleSideEnum.Attacker ? (ISiegeEventSide)BesiegerCamp : BesiegedSettlement;
        }
    }
}

namespace TaleWorlds.CampaignSystem.MapEvents
{
    // A battle (or raid, siege assault, ...) on the campaign map.
    public partial class MapEvent
    {
        public enum BattleTypes
        {
            None,
            FieldBattle,
            Raid,
            Siege,
            Hideout,
            SallyOut,
            SiegeOutside
        }

        public MapEvent(BattleTypes eventType = BattleTypes.FieldBattle, Settlement mapEventSettlement = null)
        {
            EventType = eventType;
            MapEventSettlement = mapEventSettlement;
        }

        public BattleTypes EventType { get; set; }

        public Settlement MapEventSettlement { get; set; }

        public bool IsFieldBattle => EventType == BattleTypes.FieldBattle;
    }
}

namespace TaleWorlds.CampaignSystem.Encounters
{
    // The player's current encounter on the map (a battle or a settlement visit).
    public partial class PlayerEncounter
    {
        public static PlayerEncounter Current { get; set; }

        public static MapEvent Battle => Current?.MapEvent;

        public Settlement Settlement { get; set; }

        public MapEvent MapEvent { get; set; }
    }
}
