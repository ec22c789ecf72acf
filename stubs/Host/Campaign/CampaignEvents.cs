// Stand-in for the game host's API (TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem
{
    // A campaign event: listeners are kept with their owner, in the order they were added, and
    // Invoke calls each of them (the host fires the event; a test or the launcher may too).
    public partial class MbEvent
    {
        /// <summary>
        /// Each event keeps its listeners in a list paired with their owner, and ClearListeners
        /// removes those whose owner is the same object reference. Invoke runs over a copy of that
        /// list, so a listener added or removed while the event fires takes effect only from the
        /// next call. CampaignEventDispatcher passes each report straight to the matching static
        /// event on CampaignEvents.
        /// </summary>
        private readonly List<KeyValuePair<object, Action>> _listeners = new List<KeyValuePair<object, Action>>();

        public void AddNonSerializedListener(object owner, Action action)
        {
            if (action != null)
            {
                _listeners.Add(new KeyValuePair<object, Action>(owner, action));
            }
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(l => l.Key == owner);
        }

        public int ListenerCount => _listeners.Count;

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList())
            {
                listener.Value();
            }
        }
    }

    public partial class MbEvent<T>
    {
        private readonly List<KeyValuePair<object, Action<T>>> _listeners = new List<KeyValuePair<object, Action<T>>>();

        public void AddNonSerializedListener(object owner, Action<T> action)
        {
            if (action != null)
            {
                _listeners.Add(new KeyValuePair<object, Action<T>>(owner, action));
            }
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(l => l.Key == owner);
        }

        public int ListenerCount => _listeners.Count;

        public void Invoke(T t)
        {
            foreach (var listener in _listeners.ToList())
            {
                listener.Value(t);
            }
        }
    }

    public partial class MbEvent<T1, T2>
    {
        private readonly List<KeyValuePair<object, Action<T1, T2>>> _listeners = new List<KeyValuePair<object, Action<T1, T2>>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2> action)
        {
            if (action != null)
            {
                _listeners.Add(new KeyValuePair<object, Action<T1, T2>>(owner, action));
            }
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(l => l.Key == owner);
        }

        public int ListenerCount => _listeners.Count;

        public void Invoke(T1 t1, T2 t2)
        {
            foreach (var listener in _listeners.ToList())
            {
                listener.Value(t1, t2);
            }
        }
    }

    public partial class MbEvent<T1, T2, T3>
    {
        private readonly List<KeyValuePair<object, Action<T1, T2, T3>>> _listeners = new List<KeyValuePair<object, Action<T1, T2, T3>>>();

        public void AddNonSerializedListener(object owner, Action<T1, T2, T3> action)
        {
            if (action != null)
            {
                _listeners.Add(new KeyValuePair<object, Action<T1, T2, T3>>(owner, action));
            }
        }

        public void ClearListeners(object owner)
        {
            _listeners.RemoveAll(l => l.Key == owner);
        }

        public int ListenerCount => _listeners.Count;

        public void Invoke(T1 t1, T2 t2, T3 t3)
        {
            foreach (var listener in _listeners.ToList())
            {
                listener.Value(t1, t2, t3);
            }
        }
    }

    // The campaign's events. A new campaign starts with none of the old listeners.
    public static partial class CampaignEvents
    {
        public static MbEvent DailyTickEvent { get; private set; } = new MbEvent();

        public static MbEvent<Hero> DailyTickHeroEvent { get; private set; } = new MbEvent<Hero>();

        public static MbEvent<Settlement> DailyTickSettlementEvent { get; private set; } = new MbEvent<Settlement>();

        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent { get; private set; } = new MbEvent<CampaignGameStarter>();

        public static MbEvent OnCharacterCreationIsOverEvent { get; private set; } = new MbEvent();

        public static MbEvent<MobileParty, FlattenedTroopRoster, Settlement> OnPrisonerDonatedToSettlementEvent { get; private set; } = new MbEvent<MobileParty, FlattenedTroopRoster, Settlement>();

        public static MbEvent<Hero, bool> HeroCreated { get; private set; } = new MbEvent<Hero, bool>();

        public static MbEvent<Clan, bool> ClanTierChanged { get; private set; } = new MbEvent<Clan, bool>();

        // Stand-in: drop every listener (a new campaign starts clean).
        public static void Reset()
        {
            DailyTickEvent = new MbEvent();
            DailyTickHeroEvent = new MbEvent<Hero>();
            DailyTickSettlementEvent = new MbEvent<Settlement>();
            OnSessionLaunchedEvent = new MbEvent<CampaignGameStarter>();
            OnCharacterCreationIsOverEvent = new MbEvent();
            OnPrisonerDonatedToSettlementEvent = new MbEvent<MobileParty, FlattenedTroopRoster, Settlement>();
            HeroCreated = new MbEvent<Hero, bool>();
            ClanTierChanged = new MbEvent<Clan, bool>();
        }
    }

    // Where the host's systems report what happened; each call fires the matching event.
    public partial class CampaignEventDispatcher
    {
        public static CampaignEventDispatcher Instance { get; } = new CampaignEventDispatcher();

        public void OnHeroCreated(Hero hero, bool isBornNaturally = false)
        {
            CampaignEvents.HeroCreated.Invoke(hero, isBornNaturally);
        }

        public void OnClanTierChanged(Clan clan, bool shouldNotify = true)
        {
            CampaignEvents.ClanTierChanged.Invoke(clan, shouldNotify);
        }

        public void OnSessionLaunched(CampaignGameStarter campaignGameStarter)
        {
            CampaignEvents.OnSessionLaunchedEvent.Invoke(campaignGameStarter);
        }

        public void OnCharacterCreationIsOver()
        {
            CampaignEvents.OnCharacterCreationIsOverEvent.Invoke();
        }

        public void OnPrisonerDonatedToSettlement(MobileParty donatingParty, FlattenedTroopRoster donatedPrisoners, Settlement donatedSettlement)
        {
            CampaignEvents.OnPrisonerDonatedToSettlementEvent.Invoke(donatingParty, donatedPrisoners, donatedSettlement);
        }
    }
}
