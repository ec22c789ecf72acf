// Stand-in for the game host's API (TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public enum GameAccelerationMode
    {
        Default,
        Fast
    }

    public partial class CampaignOptions
    {
        public GameAccelerationMode AccelerationMode { get; set; } = GameAccelerationMode.Default;
    }

    // The running campaign: the world (heroes, clans, kingdoms, settlements, parties), its clock,
    // its options, the models and the behaviours that the starter registered.
    public partial class Campaign : GameType
    {
        public static Campaign Current { get; set; }

        public Campaign()
        {
            Current = this;
            CampaignEvents.Reset();
            FactionManager.Reset();
            Hero.MainHero = null;
            Hero.OneToOneConversationHero = null;
            Clan.PlayerClan = null;
            MobileParty.MainParty = null;
            Settlement.CurrentSettlement = null;
            Models = new GameModels();
            Options = new CampaignOptions();
        }

        public GameModels Models { get; set; }

        public CampaignOptions Options { get; set; }

        // Progress of the player through the campaign, from 0 (start) to 1.
        public float PlayerProgress { get; set; }

        public CampaignTime CurrentTime { get; set; } = CampaignTime.Zero;

        public MobileParty MainParty => MobileParty.MainParty;

        public List<Hero> AllHeroes { get; } = new List<Hero>();

        public List<Hero> AliveHeroes => AllHeroes.Where(h => h.IsAlive).ToList();

        public List<Hero> DeadOrDisabledHeroes => AllHeroes.Where(h => !h.IsAlive).ToList();

        public List<Clan> Clans { get; } = new List<Clan>();

        public List<Kingdom> Kingdoms { get; } = new List<Kingdom>();

        public List<Settlement> Settlements { get; } = new List<Settlement>();

        public List<MobileParty> MobileParties { get; } = new List<MobileParty>();

        // The starter that the campaign was started with (set by the launcher through Game.Starter).
        public CampaignGameStarter Starter => Game.Current?.Starter as CampaignGameStarter;

        public IEnumerable<CampaignBehaviorBase> CampaignBehaviors =>
            (IEnumerable<CampaignBehaviorBase>)Starter?.CampaignBehaviors ?? Array.Empty<CampaignBehaviorBase>();

        public T GetCampaignBehavior<T>()
        {
            return CampaignBehaviors.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetCampaignBehaviors<T>()
        {
            return CampaignBehaviors.OfType<T>().ToList();
        }

        // Stand-in: the clock moves one day, then the daily events fire (campaign, each alive hero,
        // each settlement), as the host does at the turn of a day.
        public void AdvanceDay()
        {
            CurrentTime = CurrentTime + CampaignTime.Days(1f);
            CampaignEvents.DailyTickEvent.Invoke();
            foreach (var hero in AliveHeroes)
            {
                CampaignEvents.DailyTickHeroEvent.Invoke(hero);
            }
            foreach (var settlement in Settlements.ToList())
            {
                CampaignEvents.DailyTickSettlementEvent.Invoke(settlement);
            }
        }

        internal void Register(Hero hero)
        {
            if (hero != null && !AllHeroes.Contains(hero))
            {
                AllHeroes.Add(hero);
            }
        }

        internal void Register(Clan clan)
        {
            if (clan != null && !Clans.Contains(clan))
            {
                Clans.Add(clan);
            }
        }

        internal void Register(Kingdom kingdom)
        {
            if (kingdom != null && !Kingdoms.Contains(kingdom))
            {
                Kingdoms.Add(kingdom);
            }
        }

        internal void Register(Settlement settlement)
        {
            if (settlement != null && !Settlements.Contains(settlement))
            {
                Settlements.Add(settlement);
            }
        }

        internal void Register(MobileParty party)
        {
            if (party != null && !MobileParties.Contains(party))
            {
                MobileParties.Add(party);
            }
        }
    }

    // Campaign.Current.Models: each kind answers with the last model of that type that the game
    // starter holds (the host's defaults come first, then the ones the modules add).
    public partial class GameModels
    {
        public IEnumerable<GameModel> All =>
            (IEnumerable<GameModel>)Game.Current?.Starter?.Models ?? Array.Empty<GameModel>();

        public T GetModel<T>() where T : GameModel
        {
            return All.OfType<T>().LastOrDefault();
        }

        public CharacterDevelopmentModel CharacterDevelopmentModel => GetModel<CharacterDevelopmentModel>();

        public ClanTierModel ClanTierModel => GetModel<ClanTierModel>();

        public PartySizeLimitModel PartySizeLimitModel => GetModel<PartySizeLimitModel>();

        public CharacterStatsModel CharacterStatsModel => GetModel<CharacterStatsModel>();

        public InventoryCapacityModel InventoryCapacityModel => GetModel<InventoryCapacityModel>();

        public PrisonerRecruitmentCalculationModel PrisonerRecruitmentCalculationModel => GetModel<PrisonerRecruitmentCalculationModel>();

        public MapVisibilityModel MapVisibilityModel => GetModel<MapVisibilityModel>();

        public SiegeEventModel SiegeEventModel => GetModel<SiegeEventModel>();

        public PartyMoraleModel PartyMoraleModel => GetModel<PartyMoraleModel>();

        public PartySpeedModel PartySpeedCalculatingModel => GetModel<PartySpeedModel>();

        public PartyHealingModel PartyHealingModel => GetModel<PartyHealingModel>();

        public WorkshopModel WorkshopModel => GetModel<WorkshopModel>();

        public BuildingConstructionModel BuildingConstructionModel => GetModel<BuildingConstructionModel>();

        public SettlementTaxModel SettlementTaxModel => GetModel<SettlementTaxModel>();

        public DefaultSettlementSecurityModel SettlementSecurityModel => GetModel<DefaultSettlementSecurityModel>();

        public DefaultSettlementProsperityModel SettlementProsperityModel => GetModel<DefaultSettlementProsperityModel>();

        public DefaultSettlementFoodModel SettlementFoodModel => GetModel<DefaultSettlementFoodModel>();

        public DefaultSettlementGarrisonModel SettlementGarrisonModel => GetModel<DefaultSettlementGarrisonModel>();

        public DefaultSettlementLoyaltyModel SettlementLoyaltyModel => GetModel<DefaultSettlementLoyaltyModel>();

        public DefaultSettlementMilitiaModel SettlementMilitiaModel => GetModel<DefaultSettlementMilitiaModel>();
    }

    // A point of campaign time, kept in days.
    public partial struct CampaignTime : IComparable<CampaignTime>
    {
        /// <summary>
        /// The stub counts 365 days to a year, unlike Bannerlord, whose campaign year has 84 days
        /// (four seasons of 21). Years, ToYears and any age or span built from them come out other
        /// here than in the game. For example, Years(1f) is 365 days here but 84 in the game.
        /// </summary>
        public const float DaysInYear = 365f;

        private readonly double _days;

        private CampaignTime(double days)
        {
            _days = days;
        }

        public static CampaignTime Zero => new CampaignTime(0d);

        public static CampaignTime Now => Campaign.Current?.CurrentTime ?? Zero;

        public static CampaignTime Days(float days) => new CampaignTime(days);

        public static CampaignTime Years(float years) => new CampaignTime(years * (double)DaysInYear);

        public float ToYears => (float)(_days / DaysInYear);

        public bool IsPast => _days < Now._days;

        public bool IsFuture => _days > Now._days;

        public static CampaignTime operator +(CampaignTime a, CampaignTime b) => new CampaignTime(a._days + b._days);

        public static CampaignTime operator -(CampaignTime a, CampaignTime b) => new CampaignTime(a._days - b._days);

        public static bool operator <(CampaignTime a, CampaignTime b) => a._days < b._days;

        public static bool operator >(CampaignTime a, CampaignTime b) => a._days > b._days;

        public static bool operator <=(CampaignTime a, CampaignTime b) => a._days <= b._days;

        public static bool operator >=(CampaignTime a, CampaignTime b) => a._days >= b._days;

        public static bool operator ==(CampaignTime a, CampaignTime b) => a._days == b._days;

        public static bool operator !=(CampaignTime a, CampaignTime b) => a._days != b._days;

        public int CompareTo(CampaignTime other) => _days.CompareTo(other._days);

        public override bool Equals(object obj) => obj is CampaignTime other && other._days == _days;

        public override int GetHashCode() => _days.GetHashCode();

        public override string ToString() => $"day {_days:0.##}";
    }

    // Base of the campaign behaviours that modules add through the starter.
    public abstract partial class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    // The store that a behaviour's SyncData reads from (on load) or writes to (on save).
    public partial interface IDataStore
    {
        bool SyncData<T>(string key, ref T data);
    }
}
