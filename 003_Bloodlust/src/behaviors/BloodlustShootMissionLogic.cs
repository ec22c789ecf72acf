/*
 * Adds extra arrows to ranged shots based on kill or death counts, and lets the player pick the
 * spread pattern through a hotkey menu. Each shot asks CalculateExtraShots how many extra missiles
 * to add, then hands them to MultiArrowHandler along with the pattern index held in
 * Helper.ArrowPattern. MultiArrowHandler keeps a static set of tracked missile indices and a
 * per-missile weapon map. Both are cleared when a mission is created and when the battle ends, and
 * single entries are dropped as their missile hits. The tick only watches for the hotkey and opens
 * the pattern picker.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Bloodlust.Helpers;

namespace BloodLust.behaviors
{
    public class BloodlustShootMissionLogic : MissionLogic
    {
        /// <summary>
        /// These are shortcuts to the settings singletons, and CalculateExtraShots writes back to
        /// them when a divisor is zero.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;
        private static BloodSoliderSettings SoliderSettings => BloodSoliderSettings.Instance;

        public override void OnAfterMissionCreated()
        {
            // The collections are static, so entries left over from a previous mission must be
            // cleared before new missile indices are tracked.
            Bloodlust.Helpers.MultiArrowHandler.CustomMissileIndices.Clear();
            Bloodlust.Helpers.MultiArrowHandler.MissileWeaponInfoMap.Clear();
        }
        public override void OnBattleEnded()
        {
            Bloodlust.Helpers.MultiArrowHandler.CustomMissileIndices.Clear();
            Bloodlust.Helpers.MultiArrowHandler.MissileWeaponInfoMap.Clear();
        }

        public override void OnMissileHit(Agent attacker, Agent victim, bool isCanceled, AttackCollisionData collisionData)
        {
            base.OnMissileHit(attacker, victim, isCanceled, collisionData);
            // Only missile indices recorded in the handler's set are removed, and they are removed
            // from both collections when the missile hits.
            if (Bloodlust.Helpers.MultiArrowHandler.CustomMissileIndices.Contains(collisionData.AffectorWeaponSlotOrMissileIndex))
            {
                Bloodlust.Helpers.MultiArrowHandler.CustomMissileIndices.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
                Bloodlust.Helpers.MultiArrowHandler.MissileWeaponInfoMap.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
            }
        }
        public override void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
            base.OnAgentShootMissile(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex);

            int extraShots = this.CalculateExtraShots(shooterAgent);

            // When there are zero extra shots, nothing beyond the base call happens for this shot.
            if (extraShots > 0)
            {
                int selectedPattern = Helper.ArrowPattern.SelectedIndex;
                bool success = Bloodlust.Helpers.MultiArrowHandler.SimultaneousShooting(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex, extraShots, selectedPattern);
                // The fire effect is applied only when extra shots were requested and the effect
                // selection index is 1.
                if (Helper.ArrowEffect.SelectedIndex == 1)
                {
                    Bloodlust.Helpers.MultiArrowHandler.ApplyFireArrowEffect(shooterAgent);
                }
            }
        }
        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            if (ChangeArrowMethodHotKeyPressed())
            {
                var options = new List<InquiryElement>();
                for (int i = 0; i < Helper.ArrowPatternList.Count; i++)
                {
                    // Each element's identifier is its list index, which the callback casts back
                    // and stores as the selected pattern.
                    options.Add(new InquiryElement(i, Helper.ArrowPatternList[i], null));
                }
                // Exactly one pattern must be chosen, since the minimum and maximum are both one.
                // With no negative action, cancelling leaves the current pattern unchanged.
                var multiSelectionInquiryData = new MultiSelectionInquiryData(
                    new TextObject("{=jh_select_arrow_pattern}Select Multi-Arrow Pattern").ToString(),
                    new TextObject("{=jh_select_arrow_pattern_desc}Choose a multi-arrow firing pattern").ToString(),
                    options,
                    true,
                    1,
                    1,
                    new TextObject("{=jh_confirm}Confirm").ToString(),
                    new TextObject("{=jh_cancel}Cancel").ToString(),
                    (List<InquiryElement> action) =>
                    {
                        // Guards against an empty selection before reading the first element.
                        if (action.Any())
                        {
                            int selected = (int)action.First().Identifier;
                            Helper.ArrowPattern.SelectedIndex = selected;
                        }
                    },
                    null,
                    "",
                    true
                );

                MBInformationManager.ShowMultiSelectionInquiry(multiSelectionInquiryData, true);
            }

        }

        private static bool ChangeArrowMethodHotKeyPressed() => HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.ChangeArrowMethod.SelectedValue);

        /// <summary>
        /// Soldiers are checked first and return from their own branch, so they never use hero
        /// limits. An agent that matches neither branch gets no extra shots.
        /// </summary>
        private int CalculateExtraShots(Agent shooterAgent)
        {
            if (MissionHelper.IsSolider(shooterAgent))
            {
                if (!SoliderSettings.EnableSoliderDead)
                    return 0;
                // A zero divisor is replaced with 1 in the stored settings before dividing. For
                // example, 7 deaths with an amount of 3 and a limit of 5 gives min(5, 7 / 3 = 2) =
                // 2.
                if (SoliderSettings.IncreaseRangeWeaponManyShootAmount == 0) SoliderSettings.IncreaseRangeWeaponManyShootAmount = 1;
                bool isFriendSolider = MissionHelper.IsFriendSolider(shooterAgent);
                bool isEnemySolider = MissionHelper.IsEnemySolider(shooterAgent);
                return Math.Min(SoliderSettings.IncreaseRangeWeaponManyShootLimit, MissionHelper.GetSoliderDeadAmount(shooterAgent, isEnemySolider, isFriendSolider) / SoliderSettings.IncreaseRangeWeaponManyShootAmount);
            }
            // Heroes need buff eligibility and the ranged increase setting, and CloseManyShooting
            // must be off.
            if (Helper.IsApplicableHeroForBuff(shooterAgent) && Settings.EnableRangedWeaponIncrease && !Settings.CloseManyShooting)
            {
                Hero hero = Helper.GetHero(shooterAgent);
                if (hero == null)
                    return 0;
                int limit;
                // The cap depends on who the hero is: the player, a member of the player's clan,
                // or anyone else.
                if (hero == Hero.MainHero)
                {
                    limit = Settings.PlayerShootingAmountLimit;
                }
                else if (hero.Clan == Clan.PlayerClan)
                {
                    limit = Settings.ClanShootingAmountLimit;
                }
                else
                {
                    limit = Settings.OtherHeroShootingAmountLimit;
                }
                if (Settings.ShootingAmountNeedKill == 0) Settings.ShootingAmountNeedKill = 1;
                // The division is integer division. Ten kills with ShootingAmountNeedKill at 3
                // give 3, which is cut to 2 if the limit is 2.
                return Math.Min(limit, MissionHelper.GetKillCountForHero(hero) / Settings.ShootingAmountNeedKill);
            }
            return 0;
        }
    }
}
