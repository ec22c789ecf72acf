using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Engine.Screens;
using TaleWorlds.MountAndBlade;

namespace BloodLust.Events.CustomEvents
{
    /// <summary>
    /// Provides methods for handling Bloodlust-related events, including 
    /// range weapon management and mount health adjustments.
    /// </summary>
    public static class BloodlustCreatedEvents
    {
        /// <summary>
        /// Gets the settings instance for configuring range weapon and mount behavior.
        /// </summary>
        private static BloodLustSettings Settings => BloodLust.mcm.BloodLustSettings.Instance;

        /// <summary>
        /// Increases the number of throwing, arrow, and bolt weapons for the hero agent's equipment.
        /// </summary>
        /// <param name="agentHero">The hero agent whose ranged weapon count is being adjusted.</param>
        public static void RangeWeaponNumberIncrease(Agent agentHero)
        {
            // Only applicable heroes are buffed, and only while the ranged setting is on.
            if (!agentHero.IsHero() || !agentHero.IsApplicableHeroForBuff() || !Settings.EnableRangedWeaponIncrease) return;

            if (agentHero.Equipment == null || !agentHero.Equipment.HasAnyWeapon()) return;

            if (!agentHero.Equipment.HasRangedWeapon(WeaponClass.Undefined)) return;

            Hero hero = agentHero.GetHero();

            // Each flag is false for the first slot of its kind and true for every later slot of
            // that kind passed to the helper.
            bool isThrow = false;
            bool isArrow = false;
            bool isBolt = false;
            for (EquipmentIndex index = EquipmentIndex.WeaponItemBeginSlot; index < EquipmentIndex.NumAllWeaponSlots; ++index)
            {
                var weaponData = agentHero.Equipment[index].CurrentUsageItem;
                if (weaponData == null) continue;

                int killAmount;
                if (weaponData.IsThrowWeapon())
                {
                    // The base count comes from the spawn equipment, not the current stack.
                    var defaultCount = agentHero.SpawnEquipment[index].GetModifiedStackCountForUsage(0);
                    killAmount = hero.GetThrowingKillForHero();
                    // This is integer division: 25 kills with a setting of 10 gives 2. The setting
                    // must be non-zero, and the result is cast to short.
                    killAmount /= Settings.ThrowingAmountNeedKill;

                    var curCount = Helper.GetThrowingCount(agentHero, defaultCount, (short)killAmount, isThrow);
                    isThrow = true;
                    agentHero.SetWeaponAmountInSlot(index, curCount, false);
                }
                else if (weaponData.IsArrow())
                {
                    var defaultCount = agentHero.SpawnEquipment[index].GetModifiedStackCountForUsage(0);
                    killAmount = hero.GetArrowKillForHero();
                    killAmount /= Settings.ArrowAmountNeedKill;

                    var curCount = Helper.GetArrowCount(agentHero, defaultCount, (short)killAmount, isArrow);
                    isArrow = true;
                    agentHero.SetWeaponAmountInSlot(index, curCount, false);
                }
                else if (weaponData.IsBolt())
                {
                    var defaultCount = agentHero.SpawnEquipment[index].GetModifiedStackCountForUsage(0);
                    killAmount = hero.GetBoltKillForHero();
                    killAmount /= Settings.BoltAmountNeedKill;

                    var curCount = Helper.GetBoltCount(agentHero, defaultCount, (short)killAmount, isBolt);
                    isBolt = true;
                    agentHero.SetWeaponAmountInSlot(index, curCount, false);
                }
            }
        }

        /// <summary>
        /// Increases the health limit of the mount associated with the specified agent.
        /// </summary>
        /// <param name="agent">The agent whose mount health limit is being adjusted.</param>
        public static void InitMountHealthLimit(Agent agent)
        {
            if (!Settings.EnableMountIncrease) return;
            // This takes the mount agent. Only mounts ridden by an applicable hero are changed.
            if (agent?.RiderAgent == null || !agent.RiderAgent.IsApplicableHeroForBuff()) return;

            Hero hero = agent.RiderAgent.GetHero();
            var killAmount = hero.GetMountKillForHero();
            // This uses float division: 30 kills with a setting of 10 add 3 to the limit, and
            // health is then refilled to the new limit.
            agent.HealthLimit += (float)killAmount / Settings.MountHealthLimitNeedKill;
            agent.Health = agent.HealthLimit;
        }
    }
}
