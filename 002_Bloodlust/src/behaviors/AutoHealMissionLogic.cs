/*
 * Once per second during a mission, after deployment ends, tops up the health and shield hit
 * points of every active hero agent that Helper.IsApplicableHeroForBuff accepts, by fixed amounts
 * from the mod settings. The tick returns early, and leaves the timer as it is, when the feature
 * is off or when both amounts are zero or less.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    public class AutoHealMissionLogic : MissionLogic
    {
        /// <summary>
        /// Time the next heal pulse may run. It is first set one second after deployment finishes
        /// and is pushed one second ahead on each pulse.
        /// </summary>
        private MissionTime _nextHealTime;

        public override void OnDeploymentFinished()
        {
            _nextHealTime = MissionTime.SecondsFromNow(1.0f);
        }

        public override void OnMissionTick(float dt)
        {
            if (!BloodLustSettings.Instance.EnableHealthIncrease)
                return;
            
            if (BloodLustSettings.Instance.AutoHealNeedKill <= 0 && BloodLustSettings.Instance.AutoShieldRepair <= 0)
                return;
            
            if (!_nextHealTime.IsPast)
                return;
            
            _nextHealTime = MissionTime.SecondsFromNow(1.0f);
            
            var healAmount = (float)BloodLustSettings.Instance.AutoHealNeedKill;
            var shieldRepairAmount = (short)BloodLustSettings.Instance.AutoShieldRepair;
            
            foreach (Agent agent in Mission.Current.Agents)
            {
                if (agent.IsHero && agent.IsActive() && Helper.IsApplicableHeroForBuff(agent))
                {
                    if (healAmount > 0)
                    {
                        var targetHp = agent.Health + healAmount;
                        // Health is clamped to HealthLimit: 90 health plus 20 with a limit of 100
                        // gives 100.
                        agent.Health = MathF.Min(targetHp, agent.HealthLimit);
                    }
                    
                    if (shieldRepairAmount > 0)
                    {
                        RepairShields(agent, shieldRepairAmount);
                    }
                }
            }
        }
        
        private static void RepairShields(Agent agent, short repairAmount)
        {
            if (agent.Equipment == null) return;
            
            for (var i = EquipmentIndex.WeaponItemBeginSlot; i < EquipmentIndex.NumAllWeaponSlots; i++)
            {
                var weapon = agent.Equipment[i];
                if (weapon.IsEmpty) continue;
                if (!weapon.IsShield()) continue;
                
                var currentHp = weapon.HitPoints;
                var maxHp = weapon.ModifiedMaxHitPoints;
                
                // Shields at zero hit points stay broken and full ones are skipped. For example,
                // 50 plus 30 with a maximum of 70 becomes 70.
                if (currentHp > 0 && currentHp < maxHp)
                {
                    var newHp = (short)MathF.Min(currentHp + repairAmount, maxHp);
                    agent.ChangeWeaponHitPoints(i, newHp);
                }
            }
        }
    }
}
