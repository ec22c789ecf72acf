/*
 * Handlers for ordinary troops rather than heroes, driven by BloodSoliderSettings.
 * RecordKilledCount tallies kills and deaths per troop StringId in CommonBehavior's enemy or
 * player-side store. SoliderRangeWeaponNumberIncrease runs on the troop-created event and adds
 * ranged ammunition based on a death count taken from MissionHelper.
 */
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.Events.CustomEvents
{
    public static class BloodlustSoliderEvent
    {
        private static BloodSoliderSettings Settings => BloodSoliderSettings.Instance;

        /// <summary>
        /// Skips heroes, non-humans, and troops with no ranged weapon, then changes only the first
        /// weapon slot whose current usage is ranged. The new amount is the spawn stack plus the
        /// dead count divided by IncreaseRangeWeaponLimitAmount (integer division, nonzero
        /// divisor), so 30 arrows, 25 deaths and a limit of 10 give 32.
        /// </summary>
        public static void SoliderRangeWeaponNumberIncrease(Agent solider)
        {

            if (Helper.IsHero(solider) || !solider.IsHuman || !Settings.EnableSoliderDead)
            {
                return;
            }

            if (solider.Equipment == null || !solider.Equipment.HasAnyWeapon())
            {
                return;
            }

            if (!solider.Equipment.HasRangedWeapon(WeaponClass.Undefined))
            {
                return;
            }

            bool isUpdated = false;
            for (EquipmentIndex equipment = EquipmentIndex.WeaponItemBeginSlot; equipment < EquipmentIndex.NumAllWeaponSlots; equipment++)
            {
                WeaponComponentData currentUsageItem = solider.Equipment[equipment].CurrentUsageItem;

                if (currentUsageItem == null)
                {
                    continue;
                }

                if (isUpdated)
                {
                    break;
                }
                if (Helper.IsRangedWeapon(currentUsageItem))
                {
                    bool isFriend = MissionHelper.IsFriendSolider(solider);
                    bool isEnemy = MissionHelper.IsEnemySolider(solider);

                    // Starts from the spawn stack, not what remains, so calling again with the
                    // same dead count sets the same amount instead of adding on top.
                    short amount_current = solider.SpawnEquipment[equipment].GetModifiedStackCountForUsage(0);
                    int amount_killed = MissionHelper.GetSoliderDeadAmount(solider, isEnemy, isFriend);
                    int amount_add = amount_killed / Settings.IncreaseRangeWeaponLimitAmount;

                    isUpdated = true;
                    solider.SetWeaponAmountInSlot(equipment, (short)(amount_current + amount_add), false);
                }
            }
        }

        /// <summary>
        /// The first agent, affectedAgent, is tallied as Killed and the second as Common, each
        /// keyed by Character.StringId, so all troops of one type share a tally. With
        /// SoliderBuffOnlyPlayerTeam set, the enemy-side tallies are skipped.
        /// </summary>
        public static void RecordKilledCount(Agent affectedAgent, Agent affectorAgent, KillingBlow killingBlow)
        {
            bool isEnemy_affected = MissionHelper.IsEnemySolider(affectedAgent);
            bool isFriend_affected = MissionHelper.IsFriendSolider(affectedAgent);
            bool isEnemy_affector = MissionHelper.IsEnemySolider(affectorAgent);
            bool isFriend_affector = MissionHelper.IsFriendSolider(affectorAgent);

            if (Settings.SoliderBuffOnlyPlayerTeam)
            {
                isEnemy_affected = false;
                isEnemy_affector = false;
            }

            if (isEnemy_affected)
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustEnemySolider, affectedAgent.Character.StringId, KillType.Killed, 1);
            }

            if (isFriend_affected)
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustMainHeroSolider, affectedAgent.Character.StringId, KillType.Killed, 1);
            }

            if (isEnemy_affector)
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustEnemySolider, affectorAgent.Character.StringId, KillType.Common, 1);
            }

            if (isFriend_affector)
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustMainHeroSolider, affectorAgent.Character.StringId, KillType.Common, 1);
            }
        }
    }
}
