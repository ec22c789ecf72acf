/*
 * Attaches the mod's handlers to a set of static multicast events and raises them.
 * RegisterAllEvents subscribes each handler once, keyed by its method name in a set shared by
 * every event kind. The order of those calls fixes the order in which handlers run within one
 * event. Callers raise an event through BloodEventManager's Execute methods, each of which invokes
 * its event only if a handler is attached.
 */
using BloodLust.events;
using BloodLust.helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade;

namespace BloodLust.events
{
    public static class EventsRegister
    {
        /// <summary>
        /// One set covers all event kinds. Two handlers with the same method name, even in
        /// different classes or for different events, register only once, and calling
        /// RegisterAllEvents again adds nothing.
        /// </summary>
        private static readonly HashSet<string> CurrentEvents = new HashSet<string>();

        /// <summary>
        /// The Record kill handlers are added before the bonus handlers, so they run first on each
        /// kill. RandomUpdateEquipment goes on the separate all-hero kill event, and the soldier
        /// handlers go on their own events.
        /// </summary>
        public static void RegisterAllEvents()
        {
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RecordKillCount);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RecordArrowKillCount);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RecordBoltKillCount);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RecordThrowingKillCount);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RecordMountKillCount);
            AddHitEvent(Events.CustomEvents.BloodlustEvent.HitHealEvent);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.IncreaseHealthEvent);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.DecreaseAgeEvent);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.IncreaseGoldEvent);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RegenerateHealth);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.AttributeIncrease);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.FocusIncrease);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.IncreaseMountHealthEvent);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RegenerateMountHealth);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.InfluenceIncrease);
            AddKillEvent(Events.CustomEvents.BloodlustEvent.RenownIncrease);
            AddAllHeroKillEvent(Events.CustomEvents.BloodlustEvent.RandomUpdateEquipment);
            AddCreatedEvent(Events.CustomEvents.BloodlustCreatedEvents.RangeWeaponNumberIncrease);
            AddCreatedEvent(Events.CustomEvents.BloodlustCreatedEvents.InitMountHealthLimit);

            AddSoliderKillEvent(Events.CustomEvents.BloodlustSoliderEvent.RecordKilledCount);
            AddSoliderCreatedEvent(Events.CustomEvents.BloodlustSoliderEvent.SoliderRangeWeaponNumberIncrease);
        }

        private static void AddKillEvent(BloodEventManager.KillEvent eventHandler)
        {
            // Subscribing and adding the name stay together, so the set always matches what is
            // attached. A second handler with this name is silently ignored.
            var eventName = eventHandler.Method.Name;
            if (!CurrentEvents.Contains(eventName))
            {
                BloodEventManager.KillEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }         
        }

        private static void AddHitEvent(BloodEventManager.HitEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            if (!CurrentEvents.Contains(eventName))
            {
                BloodEventManager.HitEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }

        private static void AddAllHeroKillEvent(BloodEventManager.KillEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            if (!CurrentEvents.Contains(eventName))
            {
                BloodEventManager.AllHeroKillEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }

        private static void AddSoliderKillEvent(BloodEventManager.SoliderKillEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            if (!CurrentEvents.Contains(eventName))
            {
                BloodEventManager.SoliderKillEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }

        private static void AddHeroDefeatedEvent(BloodEventManager.HeroDefeatedEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            if (!CurrentEvents.Contains(eventName))
            {
                BloodEventManager.HeroDefeatedEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }

        private static void AddCreatedEvent(BloodEventManager.CreatedEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            // HashSet.Add both tests and inserts, returning false for a name already present, so
            // the later Add leaves the set unchanged.
            if (CurrentEvents.Add(eventName))
            {
                BloodEventManager.CreatedEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }

        private static void AddSoliderCreatedEvent(BloodEventManager.SoliderCreatedEvent eventHandler)
        {
            var eventName = eventHandler.Method.Name;
            if (CurrentEvents.Add(eventName))
            {
                BloodEventManager.SoliderCreatedEvents += eventHandler;
                CurrentEvents.Add(eventName);
            }
        }
    }

    /// <summary>
    /// Holds the static events and their delegate types. Because the events are static,
    /// subscriptions last for the life of the process and are shared by every mission.
    /// </summary>
    public static class BloodEventManager
    {
        public delegate void KillEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow);
        public delegate void HitEnemyEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData);
        public delegate void CreatedEvent(Agent agent);
        public delegate void HeroDefeatedEvent(Agent affectorAgent, Agent affectedAgent);
        public delegate void HitEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData);
        public delegate void SoliderCreatedEvent(Agent agent);
        public delegate void SoliderKillEvent(Agent affector, Agent affected, KillingBlow killingBlow);

        public static event KillEvent KillEvents;
        public static event KillEvent AllHeroKillEvents;
        public static event SoliderKillEvent SoliderKillEvents;
        public static event CreatedEvent CreatedEvents;
        public static event HeroDefeatedEvent HeroDefeatedEvents;
        public static event SoliderCreatedEvent SoliderCreatedEvents;
        public static event HitEvent HitEvents;

        /// <summary>
        /// Runs every kill handler once, or OtherHeroKillRate times when the killer is a hero
        /// accepted by Helper.IsNotPlayerButClanCompanion. With a rate of 3 each handler runs three
        /// times, so counts and bonuses triple, and a rate of 0 or less runs none.
        /// </summary>
        public static void ExecuteAllKillEvents(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            var number = 1;
            // Non-hero killers skip the hero lookup and run the handlers once.
            if (agentHero.IsHero)
            {
                if (Helper.IsNotPlayerButClanCompanion(Helper.GetHero(agentHero)))
                {
                    number = mcm.BloodLustSettings.Instance.OtherHeroKillRate;
                }
            }

            for (var i = 0; i < number; i++)
            {
                KillEvents?.Invoke(agentHero, affectedCharacter, killingBlow);
            }
        }

        /// <summary>
        /// Unlike the kill path, this runs once whatever the killer.
        /// </summary>
        public static void ExecuteAllHeroKillEvents(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            AllHeroKillEvents?.Invoke(agentHero, affectedCharacter, killingBlow);
        }

        public static void ExecuteAllSoliderKillEvents(Agent affector, Agent affected, KillingBlow killingBlow)
        {
            SoliderKillEvents?.Invoke(affector, affected, killingBlow);
        }

        public static void ExecuteAllHeroDefeatedEvents(Agent affectorAgent, Agent affectedAgent)
        {
            HeroDefeatedEvents?.Invoke(affectorAgent, affectedAgent);
        }

        /// <summary>
        /// Created and soldier-created events pass only the new agent.
        /// </summary>
        public static void ExecuteAllCreatedEvents(Agent agent)
        {
            CreatedEvents?.Invoke(agent);
        }

        /// <summary>
        /// The in arguments are handed to each handler by read-only reference.
        /// </summary>
        public static void ExecuteAllHitEvents(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            HitEvents?.Invoke(affectedAgent, affectorAgent, affectorWeapon, blow, attackCollisionData);
        }

        public static void ExecuteAllSoliderCreatedEvents(Agent agent)
        {
            SoliderCreatedEvents?.Invoke(agent);
        }
    }
}
