/*
 * Restores health and shield durability for buff-eligible heroes once per second during a mission.
 * The end of deployment arms the timer. Each tick returns early unless the feature is enabled and
 * a heal or repair amount is positive. It then re-arms the timer and walks every agent, raising
 * health up to its limit and passing shields to RepairShields.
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
        /// The next time a heal pass may run. It is re-armed one second ahead each time a pass
        /// starts, so passes are spaced at least one second apart.
        /// </summary>
        private MissionTime _nextHealTime;

        public override void OnDeploymentFinished()
        {
            this._nextHealTime = MissionTime.SecondsFromNow(1f);
        }

        public override void OnMissionTick(float dt)
        {
            if (!BloodLustSettings.Instance.EnableHealthIncrease || (BloodLustSettings.Instance.AutoHealNeedKill <= 0f && BloodLustSettings.Instance.AutoShieldRepair <= 0))
            {
                return;
            }
            if (!this._nextHealTime.IsPast)
            {
                return;
            }
            this._nextHealTime = MissionTime.SecondsFromNow(1f);

            float healAmount = BloodLustSettings.Instance.AutoHealNeedKill;
            short shieldRepairAmount = (short)BloodLustSettings.Instance.AutoShieldRepair;

            foreach (var item in Mission.Current.Agents)
            {
                // Only active hero agents are considered, and they must also pass the
                // buff-eligibility check below.
                if (!item.IsHero || !item.IsActive())
                {
                    continue;
                }
                if (!Helper.IsApplicableHeroForBuff(item))
                {
                    continue;
                }
                if (healAmount > 0f)
                {
                    float newHealth = item.Health + healAmount;
                    // Health is clamped to HealthLimit. With a heal of 5, health 98 and limit 100,
                    // health becomes 100, not 103.
                    item.Health = MathF.Min(newHealth, item.HealthLimit);
                }
                if (shieldRepairAmount > 0)
                {
                    RepairShields(item, shieldRepairAmount);
                }
            }
        }

        private static void RepairShields(Agent agent, short repairAmount)
        {
            if (agent.Equipment == null)
            {
                return;
            }

            // Every weapon slot is scanned, because a shield can sit in any of them.
            for (EquipmentIndex equipmentIndex = EquipmentIndex.WeaponItemBeginSlot; equipmentIndex < EquipmentIndex.NumAllWeaponSlots; equipmentIndex++)
            {
                MissionWeapon weapon = agent.Equipment[equipmentIndex];
                if (weapon.IsEmpty || !weapon.IsShield())
                {
                    continue;
                }
                short currentHealth = weapon.HitPoints;
                short maxHealth = weapon.ModifiedMaxHitPoints;
                // Shields at zero hit points stay broken, and full ones are skipped. A shield at
                // 40 of 50 with a repair of 15 becomes min(55, 50) = 50.
                if (currentHealth > 0 && currentHealth < maxHealth)
                {
                    short newHealth = (short)MathF.Min(currentHealth + repairAmount, maxHealth);
                    agent.ChangeWeaponHitPoints(equipmentIndex, newHealth);
                }
            }
        }
    }
}
