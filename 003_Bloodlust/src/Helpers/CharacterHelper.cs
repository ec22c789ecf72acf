/*
 * Raises a campaign hero's kit and development. TryEquipHero copies a template character's first
 * battle and civilian equipment sets onto the hero. AssignAttributesAndSkills spends unspent
 * attribute points and then focus points one at a time. Each point goes to a random entry still
 * under the configured cap, and a weighted coin flip chooses between the combat and daily groups.
 * AssignPerks grants each perk whose skill requirement is met, plus its alternative, when a
 * setting allows it. AddTraitVariance moves each relevant trait by at most one step. Caps and
 * switches are read from BloodLustSettings.Instance on every use.
 */
using System;
using System.Linq;
using BloodLust.constants;
using BloodLust.mcm;
using BloodLust.models;
using System.Diagnostics;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace BloodLust.helpers
{
    public static class CharacterHelper
    {
        /// <summary>
        /// Used only for the combat-versus-daily coin flip in AssignAttributes and AssignFocuses.
        /// The element picks themselves go through GetRandomElement, and trait variance uses
        /// MBRandom.
        /// </summary>
        private static readonly Random Rand = new Random();
        public static void TryEquipHero(Hero hero, CharacterObject soldier)
        {
            try
            {
                // Only the first equipment set of each kind is used. If the battle fill throws,
                // the civilian fill is skipped and only the stack trace is logged.
                hero.BattleEquipment.FillFrom(soldier.BattleEquipments.FirstOrDefault(), true);
                hero.CivilianEquipment.FillFrom(soldier.CivilianEquipments.FirstOrDefault(), true);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }
        /// <summary>
        /// With the default 0.7, about 70% of points go to combat entries while both groups still
        /// have room below their caps.
        /// </summary>
        public static void AssignAttributesAndSkills(Hero hero, float probability = 0.7f)
        {
            AssignAttributesAndSkills(hero, probability, true, true);
        }

        public static void AssignAttributesAndSkills(Hero hero, float probability, bool assignAttributes, bool assignFocuses)
        {
            // A null hero or a hero without a developer is left untouched. Attributes are always
            // spent before focuses.
            if (hero?.HeroDeveloper == null) return;
            if (assignAttributes)
            {
                AssignAttributes(hero, probability);
            }

            if (assignFocuses)
            {
                AssignFocuses(hero, probability);
            }
        }

        public static void SetLevel(this Hero hero, int level = 1)
        {
            if (hero == null || hero.HeroDeveloper == null) return;
            hero.Level = level;
            // Both the hero's Level and the developer's initial level are set, so the two values
            // stay in step.
            hero.HeroDeveloper.SetInitialLevel(level);
        }

        /// <summary>
        /// Loops until no whole attribute point is left or every candidate has reached
        /// AttributeLimit. The candidate lists are rebuilt on every pass, so an attribute drops out
        /// as soon as it hits the cap. Example: with probability 0.7 and NextDouble returning 0.5,
        /// a random combat attribute gets the point.
        /// </summary>
        private static void AssignAttributes(Hero hero, float probability = 0.7f)
        {
            while (hero.HeroDeveloper.UnspentAttributePoints >= 1)
            {
                CharacterAttribute heroAttribute = null;

                var combatAttributes = CharacterDefinitions.DefaultCombatAttributes
                    .Where(a => hero.GetAttributeValue(a) < BloodLustSettings.Instance.AttributeLimit).ToList();
                var dailyAttributes = CharacterDefinitions.DefaultDailyAttributes
                    .Where(a => hero.GetAttributeValue(a) < BloodLustSettings.Instance.AttributeLimit).ToList();
                // Returns with points still unspent once both groups are fully capped; without
                // this check the loop could never finish.
                if (combatAttributes.Count <= 0 && !(dailyAttributes.Count > 0)) return;

                if (combatAttributes.Count > 0 && dailyAttributes.Count > 0)
                {
                    heroAttribute =  Rand.NextDouble() < probability
                        ? combatAttributes.GetRandomElement()
                        : dailyAttributes.GetRandomElement();
                }
                else
                {
                    // When only one group has room, that group is used no matter what the
                    // probability is.
                    heroAttribute = combatAttributes.Count > 0 ? combatAttributes.GetRandomElement() : dailyAttributes.GetRandomElement();
                }

                // This setting overrides the coin flip whenever any combat attribute is under the
                // cap, so daily attributes only receive points after every combat attribute is
                // capped.
                if (BloodLustSettings.Instance.AutoAllocateMeleeSkills && combatAttributes.Count > 0)
                {
                    heroAttribute = combatAttributes.GetRandomElement();
                }
                
                if (heroAttribute == null) return;

                // failsafe
                if (hero.GetAttributeValue(heroAttribute) >= BloodLustSettings.Instance.AttributeLimit)
                {
                    continue; 
                }
                hero.HeroDeveloper.AddAttribute(heroAttribute, 1, true);
            }
        }
        /// <summary>
        /// Same scheme as AssignAttributes, but for focus points capped by FocusLimit. This method
        /// is public and does no null check, so the hero and its HeroDeveloper must be non-null.
        /// </summary>
        public static void AssignFocuses(Hero hero, float probability = 0.7f)
        { 
            while (hero.HeroDeveloper.UnspentFocusPoints >= 1)
            {
                SkillObject heroSkill = null;

                var combatSkills = CharacterDefinitions.DefaultCombatSkills
                    .Where(a => hero.HeroDeveloper.GetFocus(a) < BloodLustSettings.Instance.FocusLimit).ToList();
                var dailySkills = CharacterDefinitions.DefaultDailySkills
                    .Where(a => hero.HeroDeveloper.GetFocus(a) < BloodLustSettings.Instance.FocusLimit).ToList();

                if (combatSkills.Count <= 0 && !(dailySkills.Count > 0)) return;

                if (combatSkills.Count > 0 && dailySkills.Count > 0)
                {
                    heroSkill = Rand.NextDouble() < probability
                        ? combatSkills.GetRandomElement()
                        : dailySkills.GetRandomElement();
                }
                else
                {
                    heroSkill = combatSkills.Count > 0 ? combatSkills.GetRandomElement() : dailySkills.GetRandomElement();
                }

                // As with attributes, this setting sends every focus point to combat skills until
                // all of them reach FocusLimit.
                if (BloodLustSettings.Instance.AutoAllocateMeleeSkills && combatSkills.Count > 0)
                {
                    heroSkill = combatSkills.GetRandomElement();
                }

                if (heroSkill == null) return;

                // failsafe
                if (hero.HeroDeveloper.GetFocus(heroSkill) >= BloodLustSettings.Instance.FocusLimit)
                {
                    continue;
                }
                hero.HeroDeveloper.AddFocus(heroSkill, 1, true);
            }
        }

        public static void AssignPerks(Hero hero)
        {
            var settings = BloodLustSettings.Instance;
            // Uses the EnableTwoPerk setting as the on/off switch.
            AssignPerks(hero, settings.EnableTwoPerk);
        }

        public static void AssignPerks(Hero hero, bool enableTwoPerk)
        {
            if (hero == null || hero.HeroDeveloper == null || !enableTwoPerk) return;

            foreach (PerkObject perk in PerkObject.All)
            {
                // Skips perks whose required skill value the hero has not reached.
                if (!(hero.GetSkillValue(perk.Skill) >= perk.RequiredSkillValue)) continue;
                
                try
                {
                    var perkAssigned = Helper.HasPerk(hero, perk);
                    var alternativePerkAssigned = perk.AlternativePerk != null && Helper.HasPerk(hero, perk.AlternativePerk);

                    // The perk is granted if missing and then its alternative too, so the hero
                    // ends up holding both sides of each pair it qualifies for.
                    if (!perkAssigned)
                    {
                        hero.HeroDeveloper.AddPerk(perk);
                        perkAssigned = true;
                    }

                    if (perk.AlternativePerk != null && perkAssigned && !alternativePerkAssigned)
                    {
                        hero.HeroDeveloper.AddPerk(perk.AlternativePerk);
                    }
                }
                catch (Exception e)
                {
                    // Failures are caught per perk, so one bad perk does not stop the rest of the
                    // loop.
                    Log.ErrorMessage(ErrorTextConstants.PerkErrorMessage + e.Message);
                }
            }
        }

        public static void AddTraitVariance(Hero hero)
        {
            // The multiplier depends on the player's Honor, not on this hero's. Scores fall in [0,
            // 1.2) with it and [0, 1) without it. Without it, each trait has about a 10% chance to
            // drop and a 10% chance to rise. With 1.2, a drop needs RandomFloat < 0.083 (about 8%)
            // and a rise needs RandomFloat > 0.75 (about 25%).
            float traitVarianceMultiplier = Hero.MainHero.GetTraitLevel(DefaultTraits.Honor) >= 0.9f ? 1.2f:1f;
            foreach (var t in CharacterDefinitions.RelevantTraits)
            {
                var traitLevel = hero.CharacterObject.GetTraitLevel(t);
                var varianceScore = MBRandom.RandomFloat * traitVarianceMultiplier;
                traitLevel += varianceScore < 0.1f ? -1 : varianceScore > 0.9f ? 1 : 0;
                // The result is clamped to the trait's own minimum and maximum, so a trait already
                // at an end cannot step past it.
                hero.SetTraitLevel(t, MBMath.ClampInt(traitLevel, t.MinValue, t.MaxValue));
            }
        }
    }
}
