/*
 * Applies an item picked up during a mission to a hero's battle equipment. Each public Update
 * method resolves the hero from the agent and checks the target slot against the exclusion setting
 * and EquipmentComparer. On success, OnlyAddItem puts only the new item into the party's item
 * roster. Otherwise the old item goes into the roster and the new one is written to both the
 * agent's SpawnEquipment and the hero's BattleEquipment. The methods return true whenever the item
 * was accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.items
{
    public static class EquipmentUpdater
    {
        /// <summary>
        /// Scanned in this order by UpdateWeapon, and the first slot that qualifies takes the item.
        /// </summary>
        private static readonly EquipmentIndex[] WeaponSlots =
        {
            EquipmentIndex.Weapon0,
            EquipmentIndex.Weapon1,
            EquipmentIndex.Weapon2,
            EquipmentIndex.Weapon3
        };

        /// <summary>
        /// These classes count as one interchangeable type in IsSameTypeWeapon and as throwing
        /// weapons for filling empty slots.
        /// </summary>
        private static readonly List<WeaponClass> ThrowingWeaponClasses = new List<WeaponClass>()
        {
            WeaponClass.Stone,
            WeaponClass.Boulder,
            WeaponClass.ThrowingAxe,
            WeaponClass.ThrowingKnife,
            WeaponClass.Javelin
        };

        private static bool IsTooDifficult(ItemObject item, CharacterObject hero)
        {
            // A difficulty of 0 is never too hard. Otherwise the skill must be at least the
            // difficulty. Example: difficulty 50 with skill 40 is too hard.
            return item.Difficulty > 0 && item.Difficulty > hero.GetSkillValue(item.RelevantSkill);
        }

        private static bool IsThrowingWeapon(EquipmentElement element)
        {
            if (element.Item == null || element.Item.WeaponComponent == null)
            {
                return false;
            }

            WeaponClass primaryWeaponClass = element.Item.WeaponComponent.PrimaryWeapon.WeaponClass;
            return ThrowingWeaponClasses.Contains(primaryWeaponClass);
        }

        private static bool IsSameTypeWeapon(EquipmentElement element1, EquipmentElement element2)
        {
            if (element1.Item?.WeaponComponent == null || element2.Item?.WeaponComponent == null)
            {
                return false;
            }

            // A couchable weapon and a non-couchable one never count as the same type, in either
            // order.
            if (MissionHelper.IsWeaponCouch(element1.Item) && !MissionHelper.IsWeaponCouch(element2.Item))
                return false;

            if (MissionHelper.IsWeaponCouch(element2.Item) && !MissionHelper.IsWeaponCouch(element1.Item))
                return false;

            WeaponClass firstWeaponClass = element1.Item.WeaponComponent.PrimaryWeapon.WeaponClass;
            WeaponClass secondWeaponClass = element2.Item.WeaponComponent.PrimaryWeapon.WeaponClass;
            // Example: a javelin and a throwing axe match through the throwing list even though
            // their classes differ.
            return firstWeaponClass == secondWeaponClass 
                || (ThrowingWeaponClasses.Contains(firstWeaponClass) && ThrowingWeaponClasses.Contains(secondWeaponClass));
        }

        private static bool IsEquipmentExclude(EquipmentElement element)
        {
            if (element.Item == null)
                return false;

            if (BloodLustSettings.Instance.EquipmentExclude.Length <= 0)
                return false;
            
            // The setting is a list of name fragments. Full-width commas are turned into ASCII
            // commas so either separator works, and empty entries are dropped. Example:
            // "Lance,Shield" matches an item named "Heavy Lance". The caller checks the currently
            // equipped item, so a matched item is never swapped out.
            var equipmentExclude = BloodLustSettings.Instance.EquipmentExclude.Replace("，", ",");
            var whiteListedEquipmentList = equipmentExclude.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            return whiteListedEquipmentList.Count(equipment => element.Item.Name.ToString().Contains(equipment)) > 0;
        }

        /// <summary>
        /// index is cast to EquipmentIndex and must be an armor slot. Armor skips the difficulty
        /// check that weapons and empty horse slots get.
        /// </summary>
        public static bool UpdateArmor(Agent heroAgent, EquipmentElement element, int index)
        {
            if (element.Item == null)
            {
                return false;
            }

            Hero hero = Helper.GetHero(heroAgent);
            if (hero == null || IsEquipmentExclude(hero.BattleEquipment[index]))
                return false;

            if (EquipmentComparer.BetterArmor(hero.BattleEquipment[index], element, (EquipmentIndex) index))
            {
                if (BloodLustSettings.Instance.OnlyAddItem)
                {
                    UpdatePartyItem(hero, element);
                }
                else
                {
                    // The old item is added to the roster before it is overwritten, so it ends up
                    // in the party's inventory. An empty slot adds nothing.
                    UpdatePartyItem(hero, hero.BattleEquipment[index]);
                    heroAgent.SpawnEquipment[index] = element;
                    hero.BattleEquipment[index] = element;                    
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// A harness is only taken when a horse is equipped and that horse is not excluded. An
        /// empty harness slot accepts any harness. element is not null-checked here.
        /// </summary>
        public static bool UpdateHorseArmor(Agent heroAgent, EquipmentElement element)
        {
            Hero hero = Helper.GetHero(heroAgent);
            if (hero == null)
                return false;

            ItemObject currentHorseArmor = hero.BattleEquipment[EquipmentIndex.HorseHarness].Item;
            if (hero.BattleEquipment[EquipmentIndex.Horse].Item == null || IsEquipmentExclude(hero.BattleEquipment[EquipmentIndex.Horse]) ||
                (currentHorseArmor != null && !EquipmentComparer.BetterHorseArmor(hero.BattleEquipment[EquipmentIndex.HorseHarness], element)))
            {
                return false;
            }

            if (BloodLustSettings.Instance.OnlyAddItem)
            {
                UpdatePartyItem(hero, element);
            }
            else
            {
                UpdatePartyItem(hero, hero.BattleEquipment[EquipmentIndex.HorseHarness]);
                heroAgent.SpawnEquipment[EquipmentIndex.HorseHarness] = element;
                hero.BattleEquipment[EquipmentIndex.HorseHarness] = element;                
            }
            return true;
        }

        private static void UpdatePartyItem(Hero hero, EquipmentElement heroElement)
        {
            // Adds one copy. A null item, or a hero with no party or roster, is skipped silently.
            if (heroElement.Item != null) hero.PartyBelongedTo?.Party?.ItemRoster?.AddToCounts(heroElement.Item,1);
        }
        
        public static bool UpdateWeapon(Agent agent, EquipmentElement element)
        {
            if (element.Item == null)
            {
                return false;
            }

            Hero hero = Helper.GetHero(agent);
            if (hero == null)
                return false;

            foreach (var weaponEquipmentIndex in WeaponSlots)
            {
                ItemObject heroItem = hero.BattleEquipment[weaponEquipmentIndex].Item;
                // With this setting on, an empty slot accepts only throwing weapons, with no
                // difficulty check; other items move on to the next slot. With it off, the else
                // branch below gets an empty slot, IsSameTypeWeapon returns false, and the slot
                // stays empty.
                if (heroItem == null && BloodLustSettings.Instance.EquipmentThrowingByEmpty)
                {
                    if(IsThrowingWeapon(element))
                    {
                        if (BloodLustSettings.Instance.OnlyAddItem)
                        {
                            UpdatePartyItem(hero, element);
                        }
                        else
                        {
                            UpdatePartyItem(hero, hero.BattleEquipment[weaponEquipmentIndex]);
                            agent.SpawnEquipment[weaponEquipmentIndex] = element;
                            hero.BattleEquipment[weaponEquipmentIndex] = element;                            
                        }
                        return true;
                    }
                }
                else
                if (IsSameTypeWeapon(element, hero.BattleEquipment[weaponEquipmentIndex]) &&
                    !IsEquipmentExclude(hero.BattleEquipment[weaponEquipmentIndex]) &&
                    EquipmentComparer.BetterWeapon(hero.BattleEquipment[weaponEquipmentIndex], element) 
                    && !IsTooDifficult(element.Item, hero.CharacterObject))
                {
                    if (BloodLustSettings.Instance.OnlyAddItem)
                    {
                        UpdatePartyItem(hero, element);
                    }
                    else
                    {
                        UpdatePartyItem(hero, hero.BattleEquipment[weaponEquipmentIndex]);
                        agent.SpawnEquipment[weaponEquipmentIndex] = element;
                        hero.BattleEquipment[weaponEquipmentIndex] = element;                        
                    }
                    return true;
                }
            }

            return false;
        }
        public static bool UpdateHorse(Agent agent, EquipmentElement element)
        {
            Hero hero = Helper.GetHero(agent);
            if (hero != null) {
                ItemObject heroItem = hero.BattleEquipment[EquipmentIndex.Horse].Item;
                // && binds tighter than ||, so there are two cases. An empty horse slot is filled
                // only when EquipmentHorse is on and the horse is not too difficult. An occupied
                // slot is replaced when its horse is not excluded and the new one has higher
                // Effectiveness, without a difficulty check. element.Item is read unchecked, so
                // callers must pass a real item.
                if (heroItem == null && BloodLustSettings.Instance.EquipmentHorse && !IsTooDifficult(element.Item, hero.CharacterObject) ||
                    heroItem != null && !IsEquipmentExclude(hero.BattleEquipment[EquipmentIndex.Horse]) &&
                    element.Item.Effectiveness > heroItem.Effectiveness)
                {
                    if (BloodLustSettings.Instance.OnlyAddItem)
                    {
                        UpdatePartyItem(hero, element);
                    }
                    else
                    {
                        UpdatePartyItem(hero, hero.BattleEquipment[EquipmentIndex.Horse]);
                        agent.SpawnEquipment[EquipmentIndex.Horse] = element;
                        hero.BattleEquipment[EquipmentIndex.Horse] = element;                        
                    }
                    return true;
                }
            }

            return false;
        }
    }
}
