/*
 * Per-troop handlers for soldier kills and soldier spawns. RecordKilledCount tallies deaths and
 * kills by character StringId into separate enemy and player-side stores on CommonBehavior.
 * SoliderRangeWeaponNumberIncrease uses a dead count from MissionHelper to give a spawning troop
 * extra ammunition in its first ranged slot.
 */
using BloodLust.helpers;
using BloodLust.mcm;

namespace BloodLust.Events.CustomEvents
{
    public static class BloodlustSoliderEvent
    {
        public static void RecordKilledCount(TaleWorlds.MountAndBlade.Agent affectedAgent,
            TaleWorlds.MountAndBlade.Agent affectorAgent, TaleWorlds.MountAndBlade.KillingBlow killingBlow)
        {
            var affectedIsEnemy = MissionHelper.IsEnemySolider(affectedAgent);
            var affectedIsMain = MissionHelper.IsFriendSolider(affectedAgent);
            var affectorIsEnemy = MissionHelper.IsEnemySolider(affectorAgent);
            var affectorIsMain = MissionHelper.IsFriendSolider(affectorAgent);
            // With SoliderBuffOnlyPlayerTeam on, both enemy flags are cleared, so only the
            // player-side store is updated. An agent that is on neither side is never recorded.
            if (Settings.SoliderBuffOnlyPlayerTeam)
            {
                affectedIsEnemy = false;
                affectorIsEnemy = false;
            }

            // The victim gets a Killed entry and the killer a Common entry, each in its own side's
            // store, keyed by troop type rather than by individual agent.
            if (affectedIsEnemy)
            {
                Helper.UpdateKillCount(behaviors.CommonBehavior.BloodLustEnemySolider,
                    affectedAgent.Character.StringId, KillType.Killed);
            }

            if (affectedIsMain)
            {
                Helper.UpdateKillCount(behaviors.CommonBehavior.BloodLustMainHeroSolider,
                    affectedAgent.Character.StringId, KillType.Killed);
            }

            if (affectorIsEnemy)
            {
                Helper.UpdateKillCount(behaviors.CommonBehavior.BloodLustEnemySolider,
                    affectorAgent.Character.StringId, KillType.Common);
            }

            if (affectorIsMain)
            {
                Helper.UpdateKillCount(behaviors.CommonBehavior.BloodLustMainHeroSolider,
                    affectorAgent.Character.StringId, KillType.Common);
            }
        }

        private static BloodSoliderSettings Settings => BloodSoliderSettings.Instance;

        public static void SoliderRangeWeaponNumberIncrease(TaleWorlds.MountAndBlade.Agent solider)
        {
            if (!Helper.IsHero(solider) && solider.IsHuman && Settings.EnableSoliderDead)
            {
                // Only non-hero humans that carry at least one ranged weapon go past this point.
                if (solider.Equipment == null || solider.Equipment.HasAnyWeapon() == false) return;
                if (!solider.Equipment.HasRangedWeapon(TaleWorlds.Core.WeaponClass.Undefined)) return;
                var have = false;
                // Adjusts only the first ranged slot. Once it is set, have is true and the loop
                // returns at the next occupied slot; a melee weapon in an earlier slot is simply
                // passed over.
                for (var i = TaleWorlds.Core.EquipmentIndex.WeaponItemBeginSlot;
                    i < TaleWorlds.Core.EquipmentIndex.NonWeaponItemBeginSlot;
                    i += 1)
                {
                    var currentWeapon = solider.Equipment[i].CurrentUsageItem;
                    if (currentWeapon == null) continue;
                    if (have) return;

                    if (Helper.IsRangedWeapon(currentWeapon))
                    {
                        var isFriend = MissionHelper.IsFriendSolider(solider);
                        var isEnemy = MissionHelper.IsEnemySolider(solider);
                        // The new amount is the spawn stack plus one for each
                        // IncreaseRangeWeaponLimitAmount dead, using integer division. Example: a
                        // spawn stack of 20 and 35 dead with a step of 10 gives 20 + 3 = 23.
                        var originAmount = solider.SpawnEquipment[i].GetModifiedStackCountForUsage(0);
                        var soliderDeadAmount = MissionHelper.GetSoliderDeadAmount(solider, isEnemy, isFriend);
                        var addAmount = soliderDeadAmount / Settings.IncreaseRangeWeaponLimitAmount;
                        have = true;
                        solider.SetWeaponAmountInSlot(i, (short)(originAmount + addAmount), false);
                    }
                }
            }
        }
    }
}
