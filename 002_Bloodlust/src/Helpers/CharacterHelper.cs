/*
 * Sets up hero characters. It copies a soldier's first battle and civilian equipment sets, sets
 * the level, and spends unspent attribute and focus points on weighted random picks capped by the
 * settings limits. It also grants every perk whose skill requirement is met, together with its
 * alternative, and randomly nudges trait levels. The allocation and perk entry points read
 * BloodLustSettings.Instance and return early when the hero or its HeroDeveloper is null or a
 * switch is off.
 */
using System;
using System.Linq;
using BloodLust.constants;
using BloodLust.mcm;
using BloodLust.models;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace BloodLust.helpers
{
    public static class CharacterHelper
    {
        /// <summary>
        /// Shared by the attribute and focus loops for the weighted combat-versus-daily choice;
        /// trait variance draws from MBRandom instead.
        /// </summary>
        private static readonly Random Rand = new Random();

        /// <summary>
        /// If the battle copy throws, the civilian copy is skipped; the exception's stack trace is
        /// logged and not rethrown. A soldier with no equipment sets hands FillFrom a null from
        /// FirstOrDefault.
        /// </summary>
        public static void TryEquipHero(Hero hero, CharacterObject soldier)
        {
            try
            {
                hero.BattleEquipment.FillFrom(soldier.BattleEquipments.FirstOrDefault());
                hero.CivilianEquipment.FillFrom(soldier.CivilianEquipments.FirstOrDefault());
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }

        /// <summary>
        /// Passes the setting flags as arguments, and the overload checks the same settings again,
        /// so here each category depends only on the settings.
        /// </summary>
        public static void AssignAttributesAndSkills(Hero hero, float probability = 0.7f)
        {
            var settings = BloodLustSettings.Instance;
            AssignAttributesAndSkills(hero, probability, settings.AutoAllocateAttribute,
                settings.AutoAllocateFocus);
        }

        public static void AssignAttributesAndSkills(Hero hero, float probability, bool assignAttributes,
            bool assignFocuses)
        {
            // A category runs only when its argument, its matching setting and the master
            // EnableAutoAllocate switch are all true.
            if (hero?.HeroDeveloper == null || !BloodLustSettings.Instance.EnableAutoAllocate) return;
            if (assignAttributes && BloodLustSettings.Instance.AutoAllocateAttribute) AssignAttributes(hero, probability);

            if (assignFocuses && BloodLustSettings.Instance.AutoAllocateFocus) AssignFocuses(hero, probability);
        }

        /// <summary>
        /// Writes both Hero.Level and the developer's initial level so they agree; a null hero or
        /// HeroDeveloper makes this a no-op.
        /// </summary>
        public static void SetLevel(this Hero hero, int level = 1)
        {
            if (hero is not {HeroDeveloper: { }}) return;
            hero.Level = level;
            hero.HeroDeveloper.SetInitialLevel(level);
        }

        /// <summary>
        /// Spends one point per pass until none remain or every attribute in both pools has reached
        /// AttributeLimit. With probability 0.7 and both pools non-empty, about 70% of points go to
        /// a combat attribute and 30% to a daily one.
        /// </summary>
        private static void AssignAttributes(Hero hero, float probability = 0.7f)
        {
            while (hero.HeroDeveloper.UnspentAttributePoints >= 1)
            {
                CharacterAttribute characterAttribute = null;

                var combatAttribute = CharacterDefinitions.DefaultCombatAttributes
                    .Where(a => hero.GetAttributeValue(a) < BloodLustSettings.Instance.AttributeLimit).ToList();

                var teamAttribute = CharacterDefinitions.DefaultDailyAttributes
                    .Where(a => hero.GetAttributeValue(a) < BloodLustSettings.Instance.AttributeLimit).ToList();

                // Exits when every attribute is capped, so leftover points stay unspent.
                if (combatAttribute.Count <= 0 && teamAttribute.Count <= 0) break;

                if (combatAttribute.Count > 0 && teamAttribute.Count > 0)
                    characterAttribute = Rand.NextDouble() < probability
                        ? combatAttribute.GetRandomElement()
                        : teamAttribute.GetRandomElement();
                else
                    characterAttribute = combatAttribute.Count > 0
                        ? combatAttribute.GetRandomElement()
                        : teamAttribute.GetRandomElement();

                // When AutoAllocateMeleeSkills is on, this replaces the weighted pick above, so
                // daily attributes are used only once all combat ones are capped.
                if (BloodLustSettings.Instance.AutoAllocateMeleeSkills && combatAttribute.Count > 0)
                    characterAttribute = combatAttribute.GetRandomElement();

                if (characterAttribute == null) break;

                // Re-checks the cap before adding, although both pools were already filtered below
                // AttributeLimit.
                if (hero.GetAttributeValue(characterAttribute) < BloodLustSettings.Instance.AttributeLimit)
                    hero.HeroDeveloper.AddAttribute(characterAttribute, 1, true);
            }
        }

        /// <summary>
        /// Public entry that repeats the master and focus setting gates, so it can be called
        /// directly without the combined method.
        /// </summary>
        public static void AssignFocuses(Hero hero, float probability = 0.7f)
        {
            if (hero?.HeroDeveloper == null || !BloodLustSettings.Instance.EnableAutoAllocate ||
                !BloodLustSettings.Instance.AutoAllocateFocus) return;


            // Same loop as for attributes, applied to focus points with FocusLimit as the
            // per-skill cap.
            while (hero.HeroDeveloper.UnspentFocusPoints >= 1)
            {
                SkillObject combatSkill = null;

                var meleeSkills = CharacterDefinitions.DefaultCombatSkills
                    .Where(a => hero.HeroDeveloper.GetFocus(a) < BloodLustSettings.Instance.FocusLimit).ToList();

                var dailySkills = CharacterDefinitions.DefaultDailySkills
                    .Where(a => hero.HeroDeveloper.GetFocus(a) < BloodLustSettings.Instance.FocusLimit).ToList();

                if (meleeSkills.Count <= 0 && dailySkills.Count <= 0) break;
                if (meleeSkills.Count > 0 && dailySkills.Count > 0)
                    combatSkill = Rand.NextDouble() < probability
                        ? meleeSkills.GetRandomElement()
                        : dailySkills.GetRandomElement();
                else
                    combatSkill = meleeSkills.Count > 0
                        ? meleeSkills.GetRandomElement()
                        : dailySkills.GetRandomElement();

                // Overrides the weighted pick when melee allocation is forced, mirroring the
                // attribute loop.
                if (BloodLustSettings.Instance.AutoAllocateMeleeSkills && meleeSkills.Count > 0)
                    combatSkill = meleeSkills.GetRandomElement();

                if (combatSkill == null) break;

                if (hero.HeroDeveloper.GetFocus(combatSkill) < BloodLustSettings.Instance.FocusLimit)
                    hero.HeroDeveloper.AddFocus(combatSkill, 1, true);
            }
        }

        public static void AssignPerks(Hero hero)
        {
            var settings = BloodLustSettings.Instance;
            AssignPerks(hero, settings.EnableTwoPerk);
        }

        /// <summary>
        /// Only runs when enableTwoPerk is true, so both sides of each perk pair are granted, not
        /// just one.
        /// </summary>
        public static void AssignPerks(Hero hero, bool enableTwoPerk)
        {
            if (hero == null || hero.HeroDeveloper == null || !enableTwoPerk) return;

            // Iterates a snapshot of the list, so AddPerk calls cannot change what is being
            // enumerated.
            foreach (var perk in PerkObject.All.ToList())
            {
                if (!(hero.GetSkillValue(perk.Skill) >= perk.RequiredSkillValue)) continue;

                try
                {
                    var hasPrimary = Helper.HasPerk(hero, perk);

                    var hasAlternative = perk.AlternativePerk != null && Helper.HasPerk(hero, perk.AlternativePerk);

                    // Adds the primary first, then the alternative if it is missing; a perk
                    // already owned only gains its alternative. A failure on one perk is logged
                    // and the loop moves on to the next.
                    if (!hasPrimary)
                    {
                        hero.HeroDeveloper.AddPerk(perk);
                        hasPrimary = true;
                    }

                    if (perk.AlternativePerk != null && hasPrimary && !hasAlternative)
                        hero.HeroDeveloper.AddPerk(perk.AlternativePerk);
                }
                catch (Exception e)
                {
                    Log.ErrorMessage(ErrorTextConstants.PerkErrorMessage + e.Message);
                }
            }
        }

        public static void AddTraitVariance(Hero hero)
        {
            // Based on the main hero's Honor, not on the target hero's. At 1.2 the random value
            // spans [0, 1.2).
            var honorEffect = Hero.MainHero.GetTraitLevel(DefaultTraits.Honor) >= 0.9 ? 1.2f : 1f;
            foreach (var trait in CharacterDefinitions.RelevantTraits)
            {
                var characterLevel = hero.CharacterObject.GetTraitLevel(trait);
                var randomValue = MBRandom.RandomFloat * honorEffect;
                // At multiplier 1, each trait has about a 10% chance of -1 and 10% of +1. At 1.2,
                // -1 needs a raw value below 0.083 (about 8.3%) and +1 needs one above 0.75 (25%).
                // The result is then clamped to the trait's range.
                characterLevel += randomValue < 0.1 ? -1 : randomValue > 0.9 ? 1 : 0;

                hero.SetTraitLevel(trait,
                    TaleWorlds.Library.MBMath.ClampInt(characterLevel, trait.MinValue, trait.MaxValue));
            }
        }
    }
}
