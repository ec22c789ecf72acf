/*
 * Subscribes the handlers from the custom event classes to the static event lists on
 * BloodEventManager. The order of subscription sets the order of invocation, which puts the kill
 * tallies ahead of the reward handlers. RegisterAllEvents can be called more than once: each Add
 * helper records the handler's method name in CurrentEvents and subscribes only the first time it
 * sees that name, so repeat calls do not double up handlers.
 */
using System.Collections.Generic;
using BloodLust.Events.CustomEvents;

namespace BloodLust.events
{
    public static class EventsRegister
    {

        /// <summary>
        /// All event kinds share this set, and the key is the bare method name without its class. A
        /// handler whose name is already present is skipped, even when it targets a different
        /// event.
        /// </summary>
        private static readonly HashSet<string> CurrentEvents = new HashSet<string>();
        public static void RegisterAllEvents()
        {
            // These tally handlers are subscribed first, so in each invocation of the kill list
            // they run before the reward handlers that test kill counts.
            AddKillEvent(BloodlustEvent.RecordKillCount);
            AddKillEvent(BloodlustEvent.RecordArrowKillCount);
            AddKillEvent(BloodlustEvent.RecordBoltKillCount);
            AddKillEvent(BloodlustEvent.RecordThrowingKillCount);
            AddKillEvent(BloodlustEvent.RecordMountKillCount);
            
            // HitHealEvent goes on the hit list because it needs the blow's inflicted damage,
            // which only a hit supplies.
            AddHitEvent(BloodlustEvent.HitHealEvent);


            // kill events
            AddKillEvent(BloodlustEvent.IncreaseHealthEvent);
            AddKillEvent(BloodlustEvent.DecreaseAgeEvent);
            AddKillEvent(BloodlustEvent.IncreaseGoldEvent);
            AddKillEvent(BloodlustEvent.RegenerateHealth);
            AddKillEvent(BloodlustEvent.AttributeIncrease);
            AddKillEvent(BloodlustEvent.FocusIncrease);
            AddKillEvent(BloodlustEvent.IncreaseMountHealthEvent);
            AddKillEvent(BloodlustEvent.RegenerateMountHealth);
            AddKillEvent(BloodlustEvent.InfluenceIncrease);
            AddKillEvent(BloodlustEvent.RenownIncrease);

            // all hero kill events
            AddAllHeroKillEvent(BloodlustEvent.RandomUpdateEquipment);
            
            // created events
            AddCreatedEvent(BloodlustCreatedEvents.RangeWeaponNumberIncrease);
            AddCreatedEvent(BloodlustCreatedEvents.InitMountHealthLimit);
            
            // solider killed event
            AddSoliderKillEvent(BloodlustSoliderEvent.RecordKilledCount);
            
           
            
            // solider created event
            AddSoliderCreatedEvent(BloodlustSoliderEvent.SoliderRangeWeaponNumberIncrease);
        }

        /// <summary>
        /// Each helper follows the same pattern: check the name set, add the handler to its event,
        /// then record the name.
        /// </summary>
        private static void AddKillEvent(BloodEventManager.KillEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Contains(method) == false)
            {
                BloodEventManager.KillEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }
        
        private static void AddHitEvent(BloodEventManager.HitEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Contains(method) == false)
            {
                BloodEventManager.HitEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }

        private static void AddAllHeroKillEvent(BloodEventManager.KillEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Contains(method) == false)
            {
                BloodEventManager.AllHeroKillEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }

        private static void AddSoliderKillEvent(BloodEventManager.SoliderKillEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Contains(method) == false)
            {
                BloodEventManager.SoliderKillEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }
        
        private static void AddHeroDefeatedEvent(BloodEventManager.HeroDefeatedEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Contains(method) == false)
            {
                BloodEventManager.HeroDefeatedEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }
        
        private static void AddCreatedEvent(BloodEventManager.CreatedEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            // HashSet.Add returns false for a name that is already present, so the check and the
            // insert happen in one step.
            if (CurrentEvents.Add(method))
            {
                BloodEventManager.CreatedEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }


        private static void AddSoliderCreatedEvent(BloodEventManager.SoliderCreatedEvent eventHandler)
        {
            var method = eventHandler.Method.Name;
            if (CurrentEvents.Add(method))
            {
                BloodEventManager.SoliderCreatedEvents += eventHandler;
                CurrentEvents.Add(method);
            }
        }
    }
}
