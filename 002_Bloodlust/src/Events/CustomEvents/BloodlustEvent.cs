/*
 * Kill and hit handlers that reward a hero agent in battle. Each kill handler takes the killer,
 * the victim and the killing blow, and gets the killer's Hero through Helper.GetHero. It then
 * either records a kill in CommonBehavior.BloodLustData or applies one bonus when the matching
 * BloodLustSettings switch is on. Several bonuses fire only on every Nth kill, using a count read
 * back through MissionHelper. HitHealEvent runs per hit and heals the attacker by a share of the
 * damage dealt, while RandomUpdateEquipment may give the hero an upgrade based on the victim's
 * gear and logs it through WriteIfUpdated.
 */
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.items;
using BloodLust.mcm;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.Events.CustomEvents
{
    public static class BloodlustEvent
    {
        /// <summary>
        /// Looked up through BloodLustSettings.Instance on every access, so each handler reads the
        /// current instance on each kill.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        /// <summary>
        /// Counts every kill by the hero as KillType.Common under the hero's StringId, with no
        /// weapon check.
        /// </summary>
        public static void RecordKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            Hero hero = Helper.GetHero(agentHero);
            Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Common, 1);
        }

        /// <summary>
        /// Adds to the Arrow tally only when Helper.KillByArrow accepts the blow. The bolt,
        /// throwing and mount recorders below follow the same pattern, each with its own check and
        /// KillType.
        /// </summary>
        public static void RecordArrowKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Helper.KillByArrow(killingBlow))
            {
                Hero hero = Helper.GetHero(agentHero);
                Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Arrow, 1);
            }
        }

        public static void RecordBoltKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {            
            if (Helper.KillByCrossbow(killingBlow))
            {
                Hero hero = Helper.GetHero(agentHero);
                Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Blot, 1);
            }
        }

        public static void RecordThrowingKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Helper.KillByThrowing(killingBlow))
            {
                Hero hero = Helper.GetHero(agentHero);
                Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Throwing, 1);
            }
        }

        /// <summary>
        /// The mount check is the only one here that also receives the killer agent, not just the
        /// blow.
        /// </summary>
        public static void RecordMountKillCount(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Helper.KillByMount(agentHero, killingBlow))
            {
                Hero hero = Helper.GetHero(agentHero);
                Helper.UpdateKillCount(CommonBehavior.BloodLustData, hero.StringId, KillType.Mount, 1);
            }
        }

        public static void IncreaseHealthEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableHealthIncrease)
            {
                return;
            }

            Hero hero = Helper.GetHero(agentHero);

            int killCount = MissionHelper.GetKillCountForHero(hero);
            // Raises the agent's HealthLimit on every Nth kill, where N is
            // IncreaseHealthLimitNeedKill and must be nonzero. With N = 4, kill counts 4, 8 and 12
            // each add IncreaseHealthLimitAmount. Only the limit changes, not current health.
            if (killCount % Settings.IncreaseHealthLimitNeedKill == 0)
            {
                agentHero.HealthLimit += Settings.IncreaseHealthLimitAmount;
                if (Settings.EnableHealthIncreaseLog)
                {
                    Message.HealthLimitMessage(hero, Settings.IncreaseHealthLimitAmount);
                }
            }
        }

        public static void IncreaseMountHealthEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Settings.EnableMountIncrease && Helper.KillByMount(agentHero, killingBlow))
            {
                Hero hero = Helper.GetHero(agentHero);

                int mountKillCount = MissionHelper.GetMountKillForHero(hero);
                // Fires on every Nth mount kill and needs a nonzero MountHealthLimitNeedKill. The
                // limit rises by 1 before the message shows it.
                if (mountKillCount % Settings.MountHealthLimitNeedKill == 0)
                {
                    agentHero.MountAgent.HealthLimit++;

                    if (Settings.EnableMountIncreaseLog)
                    {
                        Message.MountHealthLimitMessage(agentHero.MountAgent);
                    }
                }
            }
        }

        public static void DecreaseAgeEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (!Settings.EnableAgeDecrease)
            {
                return;
            }

            Hero hero = Helper.GetHero(agentHero);
            // Each sex has its own step in days and its own age floor.
            int decreaseDays = hero.IsFemale ? Settings.DecreaseAgeFemale : Settings.DecreaseAgeMale;
            int minAge = hero.IsFemale ? Settings.MinAgeFemale : Settings.MinAgeMale;
            // Keeps the hero above the floor after the change. With a floor of 20 and a step worth
            // 0.5 years, a hero aged 20.3 is skipped, while one aged 21 becomes 20.5. Moving the
            // birthday later by the step is what makes the hero younger.
            if (hero.Age > minAge + CampaignTime.Days(decreaseDays).ToYears)
            {
                hero.SetBirthDay(hero.BirthDay + CampaignTime.Days(decreaseDays));
                if (Settings.EnableAgeDecreaseLog)
                {
                    Message.YoungerMessage(hero);
                }
            }
        }

        public static void IncreaseGoldEvent(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            // Gold is gated by the EnableInventoryIncrease switch but logged under
            // EnableGoldIncreaseLog, and the flat IncreaseGold amount is paid on every kill with
            // no kill-count step.
            if (Settings.EnableInventoryIncrease)
            {
                Hero hero = Helper.GetHero(agentHero);
                hero.ChangeHeroGold(Settings.IncreaseGold);

                if (Settings.EnableGoldIncreaseLog)
                {
                    Message.GoldMessage(hero);
                }
            }
        }

        public static void RegenerateHealth(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            // Shares the EnableHealthIncrease switch with IncreaseHealthEvent and HitHealEvent.
            if (Settings.EnableHealthIncrease)
            {
                // Heals a percentage of the health limit, not of the damage. With HealthLimit 120,
                // RegenerateHealth 10 and Health 110, the sum 122 is clamped to 120.
                float heroHealth = agentHero.Health + (agentHero.HealthLimit * Settings.RegenerateHealth * 0.01f);
                agentHero.Health = heroHealth >= agentHero.HealthLimit ? agentHero.HealthLimit : heroHealth;
            }
        }

        public static void RegenerateMountHealth(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Settings.EnableMountIncrease && Helper.KillByMount(agentHero, killingBlow))
            {
                // Same percentage rule on the mount, using MountHealthRegenerate, behind the Mount
                // group's switch.
                float mountHealth = agentHero.MountAgent.Health + (agentHero.MountAgent.HealthLimit * Settings.MountHealthRegenerate * 0.01f);
                agentHero.MountAgent.Health = mountHealth >= agentHero.MountAgent.HealthLimit ? agentHero.MountAgent.HealthLimit : mountHealth;
            }
        }

        public static void AttributeIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Settings.EnableAttributeIncrease)
            {
                Hero hero = Helper.GetHero(agentHero);
                int killCount = MissionHelper.GetKillCountForHero(hero);
                // With AttributeIncreaseNeedKill 5, kill counts 5, 10 and 15 each add
                // AttributeIncreaseAmount unspent attribute points. The setting must be nonzero.
                if (killCount % Settings.AttributeIncreaseNeedKill == 0)
                {
                    hero.HeroDeveloper.UnspentAttributePoints += Settings.AttributeIncreaseAmount;
                    if (Settings.EnableAttributeIncreaseLog)
                    {
                        Message.AttributeMessage(hero, Settings.AttributeIncreaseAmount);
                    }
                }
            }
        }

        public static void FocusIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            // Uses the attribute switches, not a focus-specific one, and grants exactly one
            // unspent focus point on every FocusIncreaseNeedKill-th kill.
            if (Settings.EnableAttributeIncrease)
            {
                Hero hero = Helper.GetHero(agentHero);
                int killCount = MissionHelper.GetKillCountForHero(hero);
                if (killCount % Settings.FocusIncreaseNeedKill == 0)
                {
                    hero.HeroDeveloper.UnspentFocusPoints++;
                    if (Settings.EnableAttributeIncreaseLog)
                    {
                        Message.FocusMessage(hero);
                    }
                }
            }
        }

        public static void InfluenceIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            if (Settings.EnableInfluenceIncrease)
            {
                Hero hero = Helper.GetHero(agentHero);
                // Influence goes to the hero's clan on every kill, so the kills of all clan heroes
                // feed one pool.
                hero.Clan.Influence += Settings.InfluenceIncrease;
                if (Settings.EnableInfluenceIncreaseLog)
                {
                    Message.InfluenceMessage(hero);
                }
            }
        }

        public static void RenownIncrease(Agent agentHero, Agent affectedCharacter, KillingBlow killingBlow)
        {
            // Renown is governed by the influence switch and the influence log switch.
            if (Settings.EnableInfluenceIncrease)
            {
                Hero hero = Helper.GetHero(agentHero);
                hero.Clan.Renown += Settings.RenownIncrease;
                if (Settings.EnableInfluenceIncreaseLog)
                {
                    Message.RenownMessage(hero);
                }
            }
        }

        /// <summary>
        /// Gives the killing hero a chance, set by EquipmentProbability, to gain an upgrade derived
        /// from the victim's spawn equipment. Slots 0 to 11 are scanned in order, and each item is
        /// offered to the updater that matches its components. The first successful update ends the
        /// scan, so at most one change happens per kill.
        /// </summary>
        public static void RandomUpdateEquipment(Agent affectorAgent, Agent affectedAgent, KillingBlow killingBlow)
        {
            // Heroes that fail the buff check return before the settings and the random roll are
            // consulted.
            if (!affectorAgent.IsHero || !Helper.IsApplicableHeroForBuff(affectorAgent))
            {
                return;
            }

            if (!Settings.EnableEquipment || !Helper.IsRandom(Settings.EquipmentProbability))
            {
                return;
            }

            Equipment equipment = affectedAgent.SpawnEquipment;
            if (equipment == null)
            {
                return;
            }

            for (int i = 0; i < 12; ++i)
            {
                var element = equipment[i];

                if (element.Item != null)
                {
                    if (element.Item.HasWeaponComponent && WriteIfUpdated(affectorAgent, e => EquipmentUpdater.UpdateWeapon(affectorAgent, e), element, element))
                    {
                        break;
                    }
                    // Only the armor updater receives the slot index.
                    if (element.Item.HasArmorComponent && WriteIfUpdated(affectorAgent, e => EquipmentUpdater.UpdateArmor(affectorAgent, e, i), element, element))
                    {
                        break;
                    }
                    if (element.Item.HasHorseComponent && WriteIfUpdated(affectorAgent, e => EquipmentUpdater.UpdateHorse(affectorAgent, e), element, element))
                    {
                        break;
                    }
                    // Slot 11, the last one, is also tried with the horse armor updater whatever
                    // the item's components, but only after the checks above have not succeeded.
                    if (i == 11 && WriteIfUpdated(affectorAgent, e => EquipmentUpdater.UpdateHorseArmor(affectorAgent, e), element, element))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the update on the victim's element. On success it logs a green line naming the hero
        /// and the victim's item, and the returned flag tells the caller to stop scanning.
        /// </summary>
        private static bool WriteIfUpdated(Agent affectorAgent, Func<EquipmentElement, bool> updateFunc, EquipmentElement heroEquipment, EquipmentElement element)
        {
            var isSuccessUpdate = updateFunc(element);
            if (isSuccessUpdate)
            {
                TextObject text = LogTextConstants.EquipmentMessage
                    .SetTextVariable("heroName", affectorAgent.Name)
                    .SetTextVariable("itemName", element.Item.Name);

                Log.CommonMessage(text, TextColor.Green);
            }            
            return isSuccessUpdate;
        }

        /// <summary>
        /// Per-hit handler with the victim first and the attacker second. It heals the attacker
        /// hero by AttackHeal percent of the damage dealt to an enemy, so 40 damage at AttackHeal
        /// 25 restores 10 health, capped at HealthLimit. Zero-damage hits and hits on non-enemies
        /// heal nothing.
        /// </summary>
        public static void HitHealEvent(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            if (!affectorAgent.IsHero || !Helper.IsApplicableHeroForBuff(affectorAgent))
            {
                return;
            }

            if (Settings.EnableHealthIncrease && Settings.AttackHeal > 0 && blow.InflictedDamage > 0 && Helper.IsEnemy(affectedAgent, affectorAgent))
            {
                float healAmount = ((float)blow.InflictedDamage * (float)Settings.AttackHeal) * 0.01f;
                affectorAgent.Health = Math.Min(affectorAgent.HealthLimit, affectorAgent.Health + healAmount);
            }
        }
    }
}
