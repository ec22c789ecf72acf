/*
 * Adds extra missiles to ranged shots, with the count based on soldier deaths or a hero's kill
 * count, and lets the player pick the firing pattern during battle. On each shot,
 * CalculateExtraShots gives the count, and MultiArrowHandler fires that many extra missiles in the
 * selected pattern. The handler's static missile index set and weapon info map are emptied when
 * the mission is created and when the battle ends. An index's entries are removed when that
 * missile hits. A control-plus-key hotkey, polled every tick, opens a dialog that writes the
 * chosen pattern into Helper.ArrowPattern.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using Bloodlust.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    public class BloodlustShootMissionLogic : MissionLogic
    {

        /// <summary>
        /// Both settings are read through their Instance property on each use rather than stored in
        /// this class.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;
        private static BloodSoliderSettings SoliderSettings => BloodSoliderSettings.Instance;

        public override void OnAfterMissionCreated()
        {
            // Init multi arrows
            MultiArrowHandler.CustomMissileIndices.Clear();
            // Both collections live on the MultiArrowHandler type, so they are emptied here and
            // again at battle end to keep indices from another mission out of this one.
            MultiArrowHandler.MissileWeaponInfoMap.Clear();
        }

        public override void OnBattleEnded()
        {
            // Clear all multi arrows
            MultiArrowHandler.CustomMissileIndices.Clear();
            MultiArrowHandler.MissileWeaponInfoMap.Clear();
        }

        public override void OnMissileHit(Agent attacker, Agent victim, bool isCanceled, AttackCollisionData collisionData)
        {
            base.OnMissileHit(attacker, victim, isCanceled, collisionData);
            // Clear multi arrow
            if (MultiArrowHandler.CustomMissileIndices.Contains(collisionData.AffectorWeaponSlotOrMissileIndex))
            {
                // A missile index is only tracked until its first hit, and removing it from both
                // collections keeps the two in step.
                MultiArrowHandler.CustomMissileIndices.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
                MultiArrowHandler.MissileWeaponInfoMap.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
            }
        }

        public override void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
            base.OnAgentShootMissile(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex);

            // Calculate extra shots
            int extraShots = CalculateExtraShots(shooterAgent);

            // Fire extra shots
            if (extraShots > 0)
            {
                // The pattern is read at shot time, so a choice made through the hotkey dialog
                // applies from the next shot on.
                int arrowPatternIndex = Helper.ArrowPattern.SelectedIndex;
                MultiArrowHandler.SimultaneousShooting(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex, extraShots, arrowPatternIndex);

                // Flame Effect for enemy piercing arrows
                if (Helper.ArrowEffect.SelectedIndex == 1)
                {
                    // Only runs when extra shots were fired and the effect option at index 1 is
                    // selected.
                    MultiArrowHandler.ApplyFireArrowEffect(shooterAgent);
                }
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);

            // Switch arrow shooting method
            if (ChangeArrowMethodHotKeyPressed())
            {
                // Each entry's identifier is its position in ArrowPatternList, which the callback
                // casts back to int and stores as the selected index.
                List<InquiryElement> elementList = new List<InquiryElement>();
                for (int i = 0; i < Helper.ArrowPatternList.Count; i++)
                {
                    elementList.Add(new InquiryElement(i, Helper.ArrowPatternList[i], null));
                }
                // The dialog requires exactly one selection, with minimum and maximum both 1. No
                // cancel callback is passed, so cancelling leaves the pattern unchanged.
                MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(new TextObject("{=jh_select_arrow_pattern}Select Multi-Arrow Pattern").ToString(), new TextObject("{=jh_select_arrow_pattern_desc}Choose a multi-arrow firing pattern").ToString(), elementList, true, 1, 1, new TextObject("{=jh_confirm}Confirm").ToString(), new TextObject("{=jh_cancel}Cancel").ToString(), action =>
                {
                    // Guards against an empty selection before reading its first element.
                    if (action.Any())
                    {
                        int idx = (int)action.First().Identifier;
                        Helper.ArrowPattern.SelectedIndex = idx;
                    }
                }, null, "", true), true, false);
            }
        }

        private static bool ChangeArrowMethodHotKeyPressed() => HotKeyHelper.IsControlAndKeyPressed(HotKeyHelper.ChangeArrowMethod.SelectedValue);

        /// <summary>
        /// Soldiers are tested first, so an agent passing both tests takes the soldier path. Agents
        /// matching neither get no extra shots.
        /// </summary>
        internal static int CalculateExtraShots(Agent shooterAgent)
        {
            if (MissionHelper.IsSolider(shooterAgent))
            {
                if (!SoliderSettings.EnableSoliderDead)
                {
                    return 0;
                }
                // A zero divisor is replaced by 1 and written back into the settings so the
                // division below cannot divide by zero.
                if (SoliderSettings.IncreaseRangeWeaponManyShootAmount == 0)
                {
                    SoliderSettings.IncreaseRangeWeaponManyShootAmount = 1;
                }
                bool isFriend = MissionHelper.IsFriendSolider(shooterAgent);
                bool isEnemy = MissionHelper.IsEnemySolider(shooterAgent);
                // Integer division floors the result. With 7 deaths counted, an amount of 3 and a
                // limit of 5, 7 / 3 = 2, so 2 extra shots are fired.
                return Math.Min(SoliderSettings.IncreaseRangeWeaponManyShootLimit, MissionHelper.GetSoliderDeadAmount(shooterAgent, isEnemy, isFriend) / SoliderSettings.IncreaseRangeWeaponManyShootAmount);
            }
            else if (Helper.IsApplicableHeroForBuff(shooterAgent))
            {
                if (!Settings.EnableRangedWeaponIncrease || Settings.CloseManyShooting)
                {
                    return 0;
                }
                Hero hero = Helper.GetHero(shooterAgent);
                if (hero == null)
                {
                    return 0;
                }
                // The cap depends on who the hero is: the player, a member of the player's clan,
                // or any other hero.
                int shootLimit;
                if (hero == Hero.MainHero)
                {
                    shootLimit = Settings.PlayerShootingAmountLimit;
                }
                else if (hero.Clan == Clan.PlayerClan)
                {
                    shootLimit = Settings.ClanShootingAmountLimit;
                }
                else
                {
                    shootLimit = Settings.OtherHeroShootingAmountLimit;
                }
                // The same zero guard as on the soldier path, applied to the kills needed per
                // shot.
                if (Settings.ShootingAmountNeedKill == 0)
                {
                    Settings.ShootingAmountNeedKill = 1;
                }
                // For example, 10 kills with 4 needed per shot gives 10 / 4 = 2, which a limit of
                // 1 caps to 1 extra shot.
                return Math.Min(shootLimit, MissionHelper.GetKillCountForHero(hero) / Settings.ShootingAmountNeedKill);

            }
            return 0;
        }
    }
}
