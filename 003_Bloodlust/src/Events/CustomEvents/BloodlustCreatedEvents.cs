/*
 * Raises a hero's battle resources from stored kill counts. For each weapon slot of an eligible
 * hero holding throwing weapons, arrows or bolts, it takes the original stack size from the spawn
 * equipment. It adds kill-based steps through the agent count helpers and writes the result back
 * into the slot. For a mount ridden by an eligible hero, mount kills raise the mount's health
 * limit, and the mount is then healed to that limit. Every setting is read through the shared
 * settings instance.
 */
using BloodLust.behaviors;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.LinQuick;
using TaleWorlds.MountAndBlade;

namespace BloodLust.Events.CustomEvents
{
    public static class BloodlustCreatedEvents
    {
        /// <summary>
        /// Reads the settings instance again on every access instead of keeping a copy.
        /// </summary>
        private static BloodLust.mcm.BloodLustSettings Settings { get => BloodLust.mcm.BloodLustSettings.Instance; }

        public static void RangeWeaponNumberIncrease(Agent agentHero)
        {
            if (!Helper.IsHero(agentHero)
                || !agentHero.IsApplicableHeroForBuff()
                  || !Settings.EnableRangedWeaponIncrease)
                return;
            if (agentHero.Equipment == null || !agentHero.Equipment.HasAnyWeapon())
                return;
            if (!agentHero.Equipment.HasRangedWeapon(WeaponClass.Undefined))
                return;

            Hero hero = agentHero.GetHero();

            // These flags record whether a slot of each ammo type has already been handled in this
            // loop. Each flag is passed to its count helper, so a second stack of the same type
            // can be computed differently from the first.
            bool isThrowStack = false;
            bool isArrowStack = false;
            bool isBoltStack = false;
            for (EquipmentIndex equipmentIndex = EquipmentIndex.WeaponItemBeginSlot; equipmentIndex < EquipmentIndex.NumAllWeaponSlots; ++equipmentIndex)
            {
                var weaponComponentData = agentHero.Equipment[equipmentIndex].CurrentUsageItem;
                if (weaponComponentData == null) continue;
                //投掷
                if (weaponComponentData.IsThrowWeapon())
                {
                    // Starts from the spawn loadout's stack count rather than the current
                    // equipment amount, so the bonus is applied to the original count.
                    short num = agentHero.SpawnEquipment[equipmentIndex].GetModifiedStackCountForUsage(0);

                    int killCount = MissionHelper.GetThrowingKillForHero(hero);
                    // Integer division turns kills into whole steps, e.g. 25 throwing kills with a
                    // setting of 10 gives 2 steps.
                    killCount /= Settings.ThrowingAmountNeedKill;
                   
                    num =agentHero.GetThrowingCount(num, (short)killCount,isThrowStack);
                    isThrowStack = true;

                    agentHero.SetWeaponAmountInSlot(equipmentIndex, num, false);
                    // Skips the remaining checks so one slot is only ever treated as a single ammo
                    // type.
                    continue;
                }
                //箭矢
                if (weaponComponentData.IsArrow())
                {
                    short num = agentHero.SpawnEquipment[equipmentIndex].GetModifiedStackCountForUsage(0);

                    int killCount = MissionHelper.GetArrowKillForHero(hero);
                    // Same step rule as throwing: 19 arrow kills with a setting of 10 gives 1
                    // step.
                    killCount /= Settings.ArrowAmountNeedKill;
                    
                    num = agentHero.GetArrowCount(num, (short)killCount,isArrowStack);
                    isArrowStack = true;

                    agentHero.SetWeaponAmountInSlot(equipmentIndex, num, false);
                    continue;
                }

                //弩箭
                if (weaponComponentData.IsBolt())
                {
                    short num = agentHero.SpawnEquipment[equipmentIndex].GetModifiedStackCountForUsage(0);

                    int killCount = MissionHelper.GetBoltKillForHero(hero);
                    killCount /= Settings.BoltAmountNeedKill;
                    
                    num =agentHero.GetBoltCount(num,(short)killCount,isBoltStack);
                    isBoltStack = true;

                    agentHero.SetWeaponAmountInSlot(equipmentIndex, num, false);
                }
            }
        }

        public static void InitMountHealthLimit(Agent agent)
        {
            if (Settings.EnableMountIncrease && agent?.RiderAgent?.IsApplicableHeroForBuff() == true)
            {
                Hero hero = agent.RiderAgent.GetHero();
                int killCount = MissionHelper.GetMountKillForHero(hero);
                // Float division lets partial steps count, e.g. 30 mount kills with a setting of
                // 20 adds 1.5 to the health limit.
                agent.HealthLimit += killCount / (float)Settings.MountHealthLimitNeedKill;
                // Sets current health to the raised limit so the mount starts the battle at full
                // health.
                agent.Health = agent.HealthLimit;
            }
        }

    }


}
