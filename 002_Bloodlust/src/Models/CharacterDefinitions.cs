/*
 * Groups the game's default attributes, skills and traits into shared static lists: a full combat
 * set, a narrower attack set, a daily non-combat set, a soldier set and a set of traits. Each list
 * is built once when the class is first used.
 */
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Library;


namespace BloodLust.models
{
    public static class CharacterDefinitions
    {
        #region Definitions

        /// <summary>
        /// Readonly fixes only the field's reference, so any caller can still change the list's
        /// contents, and every caller shares the same instance.
        /// </summary>
        public static readonly MBList<CharacterAttribute> DefaultCombatAttributes = new MBList<CharacterAttribute> {
            DefaultCharacterAttributes.Control, DefaultCharacterAttributes.Endurance, DefaultCharacterAttributes.Vigor
        };

        /// <summary>
        /// The attack set keeps Vigor and Endurance but leaves out Control, which the full combat
        /// set includes.
        /// </summary>
        public static readonly MBList<CharacterAttribute> DefaultAttackCombatAttributes = new MBList<CharacterAttribute> {
            DefaultCharacterAttributes.Vigor, DefaultCharacterAttributes.Endurance
        };

        public static readonly MBList<CharacterAttribute> DefaultDailyAttributes = new MBList<CharacterAttribute> {
            DefaultCharacterAttributes.Cunning, DefaultCharacterAttributes.Social, DefaultCharacterAttributes.Intelligence
        };

        /// <summary>
        /// Melee and movement part of the combat skills: Bow, Crossbow and Throwing are left out,
        /// while Crafting stays.
        /// </summary>
        public static readonly MBList<SkillObject> DefaultAttackCombatSkills = new MBList<SkillObject> {
            DefaultSkills.OneHanded, DefaultSkills.TwoHanded, DefaultSkills.Polearm, DefaultSkills.Riding,
            DefaultSkills.Athletics, DefaultSkills.Crafting
        };

        public static readonly MBList<SkillObject> DefaultCombatSkills = new MBList<SkillObject> {
            DefaultSkills.OneHanded, DefaultSkills.TwoHanded, DefaultSkills.Polearm, DefaultSkills.Bow,
            DefaultSkills.Crossbow, DefaultSkills.Throwing, DefaultSkills.Riding, DefaultSkills.Athletics,
            DefaultSkills.Crafting
        };

        public static readonly MBList<SkillObject> DefaultDailySkills = new MBList<SkillObject> {
            DefaultSkills.Scouting, DefaultSkills.Tactics, DefaultSkills.Roguery, DefaultSkills.Charm,
            DefaultSkills.Leadership, DefaultSkills.Trade, DefaultSkills.Steward, DefaultSkills.Medicine,
            DefaultSkills.Engineering
        };

        /// <summary>
        /// Same as the combat skills minus Crafting, which leaves eight weapon and movement skills.
        /// </summary>
        public static readonly MBList<SkillObject> DefaultSoliderSkills = new MBList<SkillObject> {
            DefaultSkills.OneHanded, DefaultSkills.TwoHanded, DefaultSkills.Polearm, DefaultSkills.Bow,
            DefaultSkills.Crossbow, DefaultSkills.Throwing, DefaultSkills.Riding, DefaultSkills.Athletics
        };

        public static readonly MBList<TraitObject> RelevantTraits = new MBList<TraitObject> {
            DefaultTraits.Honor, DefaultTraits.Mercy, DefaultTraits.Generosity, DefaultTraits.Valor,
            DefaultTraits.Calculating
        };
        #endregion
    }
}
