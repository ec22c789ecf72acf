/*
 * Records which agents are currently live clones of one hero, and how many clones have been added
 * for that hero in total.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace BloodLust.MissionLogics
{
    public class HeroCloneInfo
    {
        public HeroCloneInfo(Hero hero) => Hero = hero;
        public Hero Hero { get; }
        public List<Agent> Clones { get; } = new List<Agent>();
        public int TotalSpawnedCount { get; private set; } = 0;
        public void AddClone(Agent agent)
        {
            Clones.Add(agent);
            TotalSpawnedCount++;
        }
        /// <summary>
        /// Removing a clone only shrinks Clones; TotalSpawnedCount still counts every past
        /// addition.
        /// </summary>
        public bool RemoveClone(Agent agent) => Clones.Remove(agent);
        public int CurrentCloneCount => Clones.Count;
    }
}
