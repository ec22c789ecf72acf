/*
 * Applies upgrades to a hero's battle equipment from a candidate EquipmentElement, covering armor
 * slots, the horse harness, weapon slots and the horse. Each public method resolves the agent to a
 * hero and checks the equipped item against the exclusion list from the mod settings. It then
 * judges the candidate through EquipmentComparer, or by Effectiveness for horses. With OnlyAddItem
 * set, the candidate only goes into the party's item roster. Otherwise the old item moves into
 * that roster and the candidate is written to the same index in both the agent's SpawnEquipment
 * and the hero's BattleEquipment. The bool result reports whether either action happened.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using System.Linq;

using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using System.Collections.Generic;

namespace BloodLust.items
{
    public static class EquipmentUpdater
    {
        #region define equipment index array
        // weapon index
        private static readonly EquipmentIndex[] WeaponSlots =
        {
            EquipmentIndex.WeaponItemBeginSlot,
            EquipmentIndex.Weapon1,
            EquipmentIndex.Weapon2,
            EquipmentIndex.Weapon3
        };

        // throw weapon
        private static readonly List<WeaponClass> ThrowingWeaponClasses = new List<WeaponClass>
        {
            WeaponClass.Javelin,
            WeaponClass.ThrowingAxe,
            WeaponClass.ThrowingKnife,
            WeaponClass.Stone,
            WeaponClass.Boulder
        };
        #endregion

        #region weapon equipment method
        private static bool IsTooDifficult(ItemObject item, CharacterObject hero)
        {
            // A difficulty of 0 or less never blocks an item. Otherwise the hero's skill in the
            // item's relevant skill must reach the difficulty: at difficulty 75, skill 60 blocks
            // the item and skill 75 allows it.
            return item.Difficulty > 0 && item.Difficulty > hero.GetSkillValue(item.RelevantSkill);
        }

        private static bool IsThrowingWeapon(EquipmentElement element)
        {
            // Empty elements and non-weapons are not throwing weapons.
            if (element.Item == null || element.Item.WeaponComponent == null) return false;
            WeaponClass weaponClass = element.Item.WeaponComponent.PrimaryWeapon.WeaponClass;
            return ThrowingWeaponClasses.Contains(weaponClass);
        }

        private static bool IsSameTypeWeapon(EquipmentElement element1, EquipmentElement element2)
        {
            // Items that are not weapons never match. Both items must agree on couching, so a
            // couchable weapon is only exchanged for another couchable one.
            if (element1.Item?.WeaponComponent == null || element2.Item?.WeaponComponent == null) return false;
            if (MissionHelper.IsWeaponCouch(element1.Item) && !MissionHelper.IsWeaponCouch(element2.Item)) return false;
            if (MissionHelper.IsWeaponCouch(element2.Item) && !MissionHelper.IsWeaponCouch(element1.Item)) return false;

            WeaponClass weaponClass1 = element1.Item.WeaponComponent.PrimaryWeapon.WeaponClass;
            WeaponClass weaponClass2 = element2.Item.WeaponComponent.PrimaryWeapon.WeaponClass;

            // Any two throwing classes count as the same type, so a javelin can replace a throwing
            // axe.
            return weaponClass1 == weaponClass2 ||
                   (ThrowingWeaponClasses.Contains(weaponClass1) && ThrowingWeaponClasses.Contains(weaponClass2));
        }
        #endregion

        #region exclusion check weapon method
        private static bool IsEquipmentExclude(EquipmentElement element)
        {
            if (element.Item != null && BloodLustSettings.Instance.EquipmentExclude.Length > 0)
            {
                // The full-width comma is turned into an ASCII comma so either separator works,
                // and empty entries are dropped. Entries are not trimmed, so "Lance, Shield" looks
                // for " Shield". An item is excluded when its display name contains any entry as a
                // case-sensitive substring.
                var equipmentExcludes = BloodLustSettings.Instance.EquipmentExclude.Replace("，", ",");
                var excludes = equipmentExcludes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                return excludes.Count(e => element.Item.Name.ToString().Contains(e)) > 0;
            }
            return false;
        }
        #endregion

        #region main equipment updater method
        // update hero armor
        public static bool UpdateArmor(Agent heroAgent, EquipmentElement element, int index)
        {
            // The index serves both as the BattleEquipment position and, cast, as the slot that
            // picks the comparison. An excluded equipped item is never replaced.
            if (element.Item == null) return false;
            Hero hero = Helper.GetHero(heroAgent);
            if (hero == null || IsEquipmentExclude(hero.BattleEquipment[index])) return false;
            if (EquipmentComparer.BetterArmor(hero.BattleEquipment[index], element, (EquipmentIndex)index))
            {
                // With OnlyAddItem, the equipment is left untouched and the candidate goes to the
                // party roster, yet the result is still true.
                if (BloodLustSettings.Instance.OnlyAddItem) UpdatePartyItem(hero, element);
                else
                {
                    // The old item is added to the roster before the slot is overwritten, because
                    // after the assignment it can no longer be read.
                    UpdatePartyItem(hero, hero.BattleEquipment[index]);
                    heroAgent.SpawnEquipment[index] = element;
                    hero.BattleEquipment[index] = element;
                }
                return true;
            }
            return false;
        }

        // update horse armor
        public static bool UpdateHorseArmor(Agent heroAgent, 
            EquipmentElement element)
        {
            Hero hero = Helper.GetHero(heroAgent);
            if (hero != null)
            {
                ItemObject horseArmorItem = hero.BattleEquipment[EquipmentIndex.HorseHarness].Item;
                // A harness is only taken when a horse is equipped, and the exclusion check reads
                // the horse slot. An empty harness slot accepts the candidate without any
                // comparison.
                if (hero.BattleEquipment[EquipmentIndex.Horse].Item == null ||
                    IsEquipmentExclude(hero.BattleEquipment[EquipmentIndex.Horse]) || (horseArmorItem
                    != null && !EquipmentComparer.BetterHorseArmor(
                    hero.BattleEquipment[EquipmentIndex.HorseHarness], element)))
                {
                    return false;    
                }   
                if (BloodLustSettings.Instance.OnlyAddItem) UpdatePartyItem(hero, element);
                else
                {
                    // When the harness slot is empty, this adds nothing to the roster.
                    UpdatePartyItem(hero, hero.BattleEquipment[EquipmentIndex.HorseHarness]);
                    heroAgent.SpawnEquipment[EquipmentIndex.HorseHarness] = element;
                    hero.BattleEquipment[EquipmentIndex.HorseHarness] = element;
                }
                return true;
            }
            return false;

        }
        #endregion

        // update party item
        private static void UpdatePartyItem(Hero hero, EquipmentElement heroElement)
        {
            if (heroElement.Item != null)
            {
                // If the hero has no party, party or roster, nothing is added and no error is
                // raised. Callers still go on to overwrite the slot.
                hero.PartyBelongedTo?.Party?.ItemRoster?.AddToCounts(heroElement.Item, 1);
            }
        }

        #region update weapon method
        // update hero weapon
        public static bool UpdateWeapon(Agent agent, EquipmentElement element)
        {
            // Weapon slots are tried in WeaponSlots order, and the first slot that accepts the
            // candidate ends the loop. Each call therefore places or stores at most one item.
            if (element.Item == null) return false;
            Hero hero = Helper.GetHero(agent);
            if (hero == null) return false;
            // if no available weapon just get the weapon one by one
            foreach (var index in WeaponSlots)
            {
                ItemObject weapon = hero.BattleEquipment[index].Item;

                // no weapon equipped in slot
                if (weapon == null)
                {
                    // An empty slot is only filled when EquipmentThrowingByEmpty is on and the
                    // candidate is a throwing weapon. Any other candidate skips empty slots.
                    if (BloodLustSettings.Instance.EquipmentThrowingByEmpty)
                    {
                        if (IsThrowingWeapon(element))
                        {
                            if (BloodLustSettings.Instance.OnlyAddItem)
                            {
                                UpdatePartyItem(hero, element);
                            }
                            else
                            {
                                // The slot is empty here, so this roster call adds nothing.
                                UpdatePartyItem(hero, hero.BattleEquipment[index]);
                                agent.SpawnEquipment[index] = element;
                                hero.BattleEquipment[index] = element;
                            }
                            return true;
                        }
                    }
                }
                // weapon equipped
                else
                {
                    // non possessed weapon can replaced
                    if (IsSameTypeWeapon(element, hero.BattleEquipment[index]) && !
                        IsEquipmentExclude(hero.BattleEquipment[index]) && EquipmentComparer.BetterWeapon(
                        hero.BattleEquipment[index], element) && !IsTooDifficult(
                        element.Item, hero.CharacterObject))
                    {
                        // This is reached only when all four checks pass in order: same weapon
                        // type, equipped item not excluded, better score keyed on the equipped
                        // item's class, and hero skill meeting the candidate's difficulty.
                        if (BloodLustSettings.Instance.OnlyAddItem)
                        {
                            UpdatePartyItem(hero, element);
                        }
                        else
                        {
                            UpdatePartyItem(hero, hero.BattleEquipment[index]);
                            agent.SpawnEquipment[index] = element;
                            hero.BattleEquipment[index] = element;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        // update hero horse
        public static bool UpdateHorse(Agent agent, EquipmentElement element)
        {
            Hero hero = Helper.GetHero(agent);
            if (hero != null)
            {
                ItemObject horseItem = hero.BattleEquipment[EquipmentIndex.Horse].Item;
                // An empty horse slot accepts the candidate when EquipmentHorse is on and the hero
                // meets its difficulty. An equipped horse is replaced only if it is not excluded
                // and the candidate has higher Effectiveness. Difficulty is not checked in that
                // replacement case.
                if ((horseItem == null && BloodLustSettings.Instance.EquipmentHorse && !IsTooDifficult(
                    element.Item, hero.CharacterObject)) ||
                    (horseItem != null && !IsEquipmentExclude(hero.BattleEquipment[EquipmentIndex.Horse]
                    ) && element.Item.Effectiveness > horseItem.Effectiveness))
                {
                    if (BloodLustSettings.Instance.OnlyAddItem) UpdatePartyItem(hero, element);
                    else
                    {
                        // The old horse is moved to the roster first, then replaced in both the
                        // spawn and battle equipment.
                        UpdatePartyItem(hero, hero.BattleEquipment[EquipmentIndex.Horse]);
                        agent.SpawnEquipment[EquipmentIndex.Horse] = element;
                        hero.BattleEquipment[EquipmentIndex.Horse] = element;
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
