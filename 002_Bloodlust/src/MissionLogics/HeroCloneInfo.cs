using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace BloodLust.MissionLogics
{
    /// <summary>
    /// Stores information about a hero's clones including the original hero and all active clone agents.
    /// </summary>
    public class HeroCloneInfo
    {
        /// <summary>
        /// The original hero that clones are based on.
        /// </summary>
        public Hero Hero { get; }
        
        /// <summary>
        /// List of active clone agents for this hero.
        /// </summary>
        public List<Agent> Clones { get; } = new List<Agent>();
        
        /// <summary>
        /// Total number of clones that have been spawned for this hero.
        /// </summary>
        public int TotalSpawnedCount { get; private set; } = 0;
        
        public HeroCloneInfo(Hero hero)
        {
            Hero = hero;
        }
        
        /// <summary>
        /// Adding the same agent twice lists it twice and counts two spawns.
        /// </summary>
        public void AddClone(Agent agent)
        {
            Clones.Add(agent);
            TotalSpawnedCount++;
        }
        
        /// <summary>
        /// Leaves TotalSpawnedCount unchanged: three adds and one remove give CurrentCloneCount 2
        /// and TotalSpawnedCount 3. Returns false if the agent is absent.
        /// </summary>
        public bool RemoveClone(Agent agent)
        {
            return Clones.Remove(agent);
        }
        
        public int CurrentCloneCount => Clones.Count;
    }
}
