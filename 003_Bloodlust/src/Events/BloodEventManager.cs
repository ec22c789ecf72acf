/*
 * Holds static multicast events for combat moments: kills, hits, hero defeats and agent creation.
 * Handlers subscribe to the public events, and mission code calls the matching Execute method.
 * That method invokes every subscribed handler in subscription order, and the null-conditional
 * call makes it do nothing when no handler is subscribed. The subscriptions live in static fields,
 * so every caller shares them.
 */
using TaleWorlds.MountAndBlade;

namespace BloodLust.events
{
    public static class BloodEventManager
    {
        public delegate void KillEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow);
        public delegate void HeroDefeatedEvent(Agent affectorAgent, Agent affectedAgent);
        /// <summary>
        /// The in modifier passes the weapon, blow and collision structs by read-only reference, so
        /// handlers can read them but cannot reassign them.
        /// </summary>
        public delegate void HitEnemyEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData);
        public delegate void SoliderKillEvent(Agent affector, Agent affected, KillingBlow killingBlow);
        public delegate void CreatedEvent(Agent agent);
        public delegate void SoliderCreatedEvent(Agent agent);

        public delegate void HitEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData);

        public static event KillEvent KillEvents;
        public static event KillEvent AllHeroKillEvents;
        public static event SoliderKillEvent SoliderKillEvents;

        public static event CreatedEvent CreatedEvents;

        public static event HeroDefeatedEvent HeroDefeatedEvents;

        public static event SoliderCreatedEvent SoliderCreatedEvents;

        public static event HitEvent HitEvents;



        /// <summary>
        /// Runs the whole KillEvents list once by default. When the killer is a hero who is a clan
        /// companion rather than the player, it runs the list OtherHeroKillRate times, so every
        /// kill handler repeats, tallies and rewards alike. Example: a rate of 3 records three
        /// kills and grants gold three times for one actual kill. A rate of 0 or less runs nothing.
        /// </summary>
        public static void ExecuteAllKillEvents(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            var rate = 1;
            if (agentHero.IsHero && helpers.Helper.IsNotPlayerButClanCompanion(helpers.Helper.GetHero(agentHero)))
            {
                rate = mcm.BloodLustSettings.Instance.OtherHeroKillRate;
            }

            for (var i = 0; i < rate; i++)
            {
                KillEvents?.Invoke(agentHero, affectedCharacter, killingBlow);
            }
        }

        /// <summary>
        /// Unlike ExecuteAllKillEvents, this method and the Execute methods after it invoke their
        /// list exactly once, with no rate multiplier.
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
        
        public static void ExecuteAllCreatedEvents(Agent agent)
        {
            CreatedEvents?.Invoke(agent);
        }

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
