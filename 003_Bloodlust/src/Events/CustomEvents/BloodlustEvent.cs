/*
 * Turns a hero's kills and hits into tallies and rewards. Each kill handler matches the KillEvent
 * signature. EventsRegister adds the record handlers to the kill list ahead of the reward
 * handlers, so within one invocation the tallies run first. Rewards read the shared settings
 * instance and kill counts from MissionHelper, and several fire only on every Nth kill through a
 * modulo test on the hero's current count. RandomUpdateEquipment sits on the all-hero kill list
 * and HitHealEvent on the hit list.
 */
using System;
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.items;
using BloodLust.mcm;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;


// ReSharper disable InconsistentNaming

namespace BloodLust.Events.CustomEvents
{
    public static class BloodlustEvent
    {

        /// <summary>
        /// Read on every call, so a changed setting takes effect on the next kill without any
        /// handler being re-subscribed.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        /// <summary>
        /// Adds one Common kill under the hero's StringId in CommonBehavior.BloodLustData. It runs
        /// once per invocation of the kill list, so a kill rate above 1 counts one kill several
        /// times.
        /// </summary>
        public static void RecordKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            var hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData,
                hero.StringId, KillType.Common);
        }

        /// <summary>
        /// This handler and the three after it count only when the matching helper recognizes the
        /// kill's source, so one kill can add to the Common tally and also to a weapon or mount
        /// tally.
        /// </summary>
        public static void RecordArrowKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Helper.KillByArrow(killingBlow)) return;
            var hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Arrow);
        }

        public static void RecordBoltKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Helper.KillByCrossbow(killingBlow)) return;
            var hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Blot);
        }

        public static void RecordThrowingKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Helper.KillByThrowing(killingBlow)) return;
            var hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Throwing);
        }

        public static void RecordMountKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Helper.KillByMount(agentHero, killingBlow)) return;
            var hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Mount);
        }

        public static void IncreaseHealthEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableHealthIncrease) return;
            var hero = Helper.GetHero(agentHero);
            var currentKillCount = MissionHelper.GetKillCountForHero(hero);
            // Fires on every Nth kill. With IncreaseHealthLimitNeedKill at 5, counts 5, 10 and 15
            // raise the limit and counts 6 through 9 do not. Only the limit rises here; current
            // health is left as it is.
            if (currentKillCount % Settings.IncreaseHealthLimitNeedKill == 0)
            {
                agentHero.HealthLimit += Settings.IncreaseHealthLimitAmount;
                if (Settings.EnableHealthIncreaseLog) Message.HealthLimitMessage(hero, Settings.IncreaseHealthLimitAmount);
            }
        }

        public static void IncreaseMountHealthEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            // Requires both the Mount switch and a mounted kill, because the limit is changed
            // through agentHero.MountAgent.
            if (!Settings.EnableMountIncrease || !Helper.KillByMount(agentHero, killingBlow)) return;
            var hero = Helper.GetHero(agentHero);
            var mountKillCount = MissionHelper.GetMountKillForHero(hero);
            // Uses the mount-kill tally rather than the overall count, and each qualifying kill
            // adds a flat 1 to the mount's limit.
            if (mountKillCount % Settings.MountHealthLimitNeedKill == 0)
            {
                agentHero.MountAgent.HealthLimit += 1;
                if (Settings.EnableMountIncreaseLog) Message.MountHealthLimitMessage(agentHero);
            }
        }

        public static void DecreaseAgeEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableAgeDecrease) return;
            var hero = Helper.GetHero(agentHero);
            var initAge = hero.IsFemale ? Settings.DecreaseAgeFemale : Settings.DecreaseAgeMale;
            var minAge = hero.IsFemale ? Settings.MinAgeFemale : Settings.MinAgeMale;
            // Proceeds only if the hero would still be above the minimum age after growing
            // younger, because moving the birthday later by initAge days lowers the age by that
            // span. A hero too close to the minimum is left unchanged rather than clamped to it.
            if (!(hero.Age > minAge + CampaignTime.Days(initAge).ToYears)) return;
            hero.SetBirthDay(hero.BirthDay + CampaignTime.Days(initAge));
            if (Settings.EnableAgeDecreaseLog)
            {
                Message.YoungerMessage(hero);
            }
        }


        public static void IncreaseGoldEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableInventoryIncrease) return;
            var hero = Helper.GetHero(agentHero);
            // Pays a flat amount on every kill, with no kill-count threshold.
            hero.ChangeHeroGold(Settings.IncreaseGold);
            if (Settings.EnableGoldIncreaseLog) Message.GoldMessage(hero);
        }

        public static void RegenerateHealth(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableHealthIncrease) return;
            // Restores a percentage of the health limit, capped at the limit. Example: Health 50,
            // HealthLimit 100 and RegenerateHealth 20 give 50 + 100 × 20 × 0.01 = 70. At Health 90
            // the sum of 110 is clamped to 100. This handler shares the EnableHealthIncrease
            // switch with the limit increase.
            var increase = agentHero.Health + (agentHero.HealthLimit * Settings.RegenerateHealth * 0.01f);
            agentHero.Health = increase >= agentHero.HealthLimit ? agentHero.HealthLimit : increase;
        }

        /// <summary>
        /// Gated by the Mount group's switch, EnableMountIncrease, and the mounted-kill check.
        /// </summary>
        public static void RegenerateMountHealth(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableMountIncrease || !Helper.KillByMount(agentHero, killingBlow)) return;
            // Applies the same formula to the mount. With MountHealthRegenerate at 10 and a mount
            // limit of 200, each mounted kill restores 20 health and never goes past the limit.
            var increase = agentHero.MountAgent.Health + (agentHero.MountAgent.HealthLimit * Settings.MountHealthRegenerate * 0.01f);
            agentHero.MountAgent.Health = increase >= agentHero.MountAgent.HealthLimit ? agentHero.MountAgent.HealthLimit : increase;
        }

        public static void AttributeIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableAttributeIncrease) return;
            var hero = Helper.GetHero(agentHero);
            var killCount = MissionHelper.GetKillCountForHero(hero);
            // Grants AttributeIncreaseAmount unspent points on each multiple of
            // AttributeIncreaseNeedKill. FocusIncrease below uses the same switch, count and log
            // flag, but it has its own interval and grants one focus point.
            if (killCount % Settings.AttributeIncreaseNeedKill == 0)
            {
                hero.HeroDeveloper.UnspentAttributePoints += Settings.AttributeIncreaseAmount;
                if(Settings.EnableAttributeIncreaseLog) Message.AttributeMessage(hero, Settings.AttributeIncreaseAmount);
            }
        }

        public static void FocusIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableAttributeIncrease) return;
            var hero = Helper.GetHero(agentHero);
            var killCount = MissionHelper.GetKillCountForHero(hero);
            if (killCount % Settings.FocusIncreaseNeedKill == 0)
            {
                hero.HeroDeveloper.UnspentFocusPoints++;
                if(Settings.EnableAttributeIncreaseLog) Message.FocusMessage(hero);
            }
        }

        public static void InfluenceIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableInfluenceIncrease) return;
            var hero = Helper.GetHero(agentHero);
            // Influence and renown go to the hero's clan rather than the hero. Both handlers share
            // the EnableInfluenceIncrease switch and its log flag.
            hero.Clan.Influence += Settings.InfluenceIncrease;
            if (Settings.EnableInfluenceIncreaseLog) Message.InfluenceMessage(hero);
        }
        public static void RenownIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableInfluenceIncrease) return;
            var hero = Helper.GetHero(agentHero);
            hero.Clan.Renown += Settings.RenownIncrease;
            if (Settings.EnableInfluenceIncreaseLog) Message.RenownMessage(hero);
        }

        public static void RandomUpdateEquipment(Agent affectorAgent, Agent affectedAgent, KillingBlow killingBlow)
        {
            // Only applicable heroes get loot, and only when the roll against EquipmentProbability
            // passes. The items come from the victim's spawn equipment, and a victim without any
            // gives nothing.
            if (!affectorAgent.IsHero || !Helper.IsApplicableHeroForBuff(affectorAgent)) return;
            if (!Settings.EnableEquipment || !Helper.IsRandom(Settings.EquipmentProbability)) return;
            var affectedEquipment = affectedAgent.SpawnEquipment;
            if (affectedEquipment == null) return;

            // Each local function hands one victim item to EquipmentUpdater, logs the hero and
            // item names in green on success, and returns whether the update happened so the loop
            // can stop.
            bool WeaponUpdateFunc(EquipmentElement heroEquipment, EquipmentElement element)
            {
                var weaponResult = EquipmentUpdater.UpdateWeapon(affectorAgent, element);
                if (weaponResult)
                {
                    var logMessage = LogTextConstants.EquipmentMessage
                        .SetTextVariable("heroName", affectorAgent.Name)
                        .SetTextVariable("itemName", element.Item.Name);
                    Log.CommonMessage(logMessage, TextColor.Green);
                }
                return weaponResult;
            }
            bool ArmorUpdateFunc(EquipmentElement heroEquipment, EquipmentElement element, int index)
            {
                var armorResult = EquipmentUpdater.UpdateArmor(affectorAgent, element, index);
                if (armorResult)
                {
                    var logMessage = LogTextConstants.EquipmentMessage
                        .SetTextVariable("heroName", affectorAgent.Name)
                        .SetTextVariable("itemName", element.Item.Name);
                    Log.CommonMessage(logMessage, TextColor.Green);
                }
                return armorResult;
            }
            bool HorseUpdateFunc(EquipmentElement heroEquipment, EquipmentElement element)
            {
                var horseResult = EquipmentUpdater.UpdateHorse(affectorAgent, element);
                if (horseResult)
                {
                    var logMessage = LogTextConstants.EquipmentMessage
                        .SetTextVariable("heroName", affectorAgent.Name)
                        .SetTextVariable("itemName", element.Item.Name);
                    Log.CommonMessage(logMessage, TextColor.Green);
                }
                return horseResult;
            }
            bool HorseArmorUpdateFunc(EquipmentElement heroEquipment, EquipmentElement element)
            {
                var horseArmorResult = EquipmentUpdater.UpdateHorseArmor(affectorAgent, element);
                if (horseArmorResult)
                {
                    var logMessage = LogTextConstants.EquipmentMessage
                        .SetTextVariable("heroName", affectorAgent.Name)
                        .SetTextVariable("itemName", element.Item.Name);
                    Log.CommonMessage(logMessage, TextColor.Green);
                }
                return horseArmorResult;
            }
            // Walks the 12 equipment slots in order and returns after the first successful update,
            // so a kill yields at most one item. Each occupied slot is tried as a weapon, then as
            // armor with its slot index, then as a horse, and slot 11 is also offered as horse
            // armor. Empty slots are skipped.
            for (var i = 0; i < 12; i++)
            {
                var affectedEquipElement = affectedEquipment[i];
                if(affectedEquipElement.Item == null) continue;

                if (affectedEquipElement.Item.HasWeaponComponent &&
                    WeaponUpdateFunc(affectedEquipElement, affectedEquipElement)) return;
                
                if (affectedEquipElement.Item.HasArmorComponent &&
                    ArmorUpdateFunc(affectedEquipElement, affectedEquipElement, i)) return;

                if (affectedEquipElement.Item.HasHorseComponent &&
                    HorseUpdateFunc(affectedEquipElement, affectedEquipElement)) return;

                if (i == 11 && HorseArmorUpdateFunc(affectedEquipElement, affectedEquipElement))
                    return;
            }
        }

        public static void HitHealEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            if (!affectorAgent.IsHero || !Helper.IsApplicableHeroForBuff(affectorAgent)) return;
            // Heals a percentage of the damage actually dealt to an enemy, capped at the health
            // limit. Example: 40 damage with AttackHeal at 25 heals 10. Zero-damage blows and hits
            // on non-enemies heal nothing.
            if (Settings.EnableHealthIncrease && Settings.AttackHeal > 0 && blow.InflictedDamage > 0 && Helper.IsEnemy(affectedAgent, affectorAgent))
            {
                var val = blow.InflictedDamage * Settings.AttackHeal * 0.01f;
                affectorAgent.Health = Math.Min(affectorAgent.HealthLimit, affectorAgent.Health + val);
            }
        }

    }
}
