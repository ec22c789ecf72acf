/*
 * Restores health and shield hit points of qualifying hero agents once a second during a mission.
 * The timer is armed when deployment finishes. Each tick that finds it past re-arms it and walks
 * the mission's agents. Each qualifying agent gets the configured heal amount, capped at its
 * health limit, and the repair amount is passed to the shield routine.
 */
using System.Linq;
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
        /// Next moment a heal pass may run. Each pass pushes it one second ahead, so a pass happens
        /// at most once per second whatever the frame rate.
        /// </summary>
        private MissionTime _nextHealTime;

        public override void OnDeploymentFinished() => _nextHealTime = MissionTime.SecondsFromNow(1);

        public override void OnMissionTick(float dt)
        {
            if (!BloodLustSettings.Instance.EnableHealthIncrease ||
                (BloodLustSettings.Instance.AutoHealNeedKill <= 0 && BloodLustSettings.Instance.AutoShieldRepair <= 0))
                return;

            if (!_nextHealTime.IsPast)
                return;

            _nextHealTime = MissionTime.SecondsFromNow(1);
            var healAmount = BloodLustSettings.Instance.AutoHealNeedKill;
            var repairAmount = (short)BloodLustSettings.Instance.AutoShieldRepair;

            foreach (var agent in Mission.Current.Agents)
            {
                if (!agent.IsHero || !agent.IsActive())
                    continue;
                if (!Helper.IsApplicableHeroForBuff(agent))
                    continue;

                if (healAmount > 0f)
                {
                    var newHealth = agent.Health + healAmount;
                    agent.Health = MathF.Min(newHealth, agent.HealthLimit);
                }

                if (repairAmount > 0)
                {
                    RepairShields(agent, repairAmount);
                }
            }
        }

        private static void RepairShields(Agent agent, short repairAmount)
        {
            if (agent.Equipment == null)
                return;

            for (EquipmentIndex slot = EquipmentIndex.Weapon0; slot <= EquipmentIndex.ExtraWeaponSlot; slot++)
            {
                MissionWeapon weapon = agent.Equipment[slot];
                if (weapon.IsEmpty || !weapon.IsShield())
                    continue;

                short currentHitPoints = weapon.HitPoints;
                short maxHitPoints = weapon.ModifiedMaxHitPoints;

                // Broken shields (zero or fewer hit points) stay broken and full ones are left
                // alone. For example, 80 of 100 with a repair of 30 becomes 100, not 110.
                if (currentHitPoints <= 0 || currentHitPoints >= maxHitPoints)
                    continue;

                short newHitPoints = (short)MathF.Min(currentHitPoints + repairAmount, maxHitPoints);
                agent.ChangeWeaponHitPoints(slot, newHitPoints);
            }
        }
    }
}
