/*
 * Holds fixed, shared groupings of the game's default character attributes, skills and traits,
 * split into combat sets and non-combat sets for other code to iterate over.
 */
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace BloodLust.models
{
    public static class CharacterDefinitions
    {
        /// <summary>
        /// The fields are readonly only as references; the lists themselves can still be modified,
        /// and any change is seen by every user of these static sets.
        /// </summary>
        public static readonly MBList<CharacterAttribute> DefaultCombatAttributes = new MBList<CharacterAttribute>()
        {
             DefaultCharacterAttributes.Control,
             DefaultCharacterAttributes.Endurance,
             DefaultCharacterAttributes.Vigor
        };
        /// <summary>
        /// Same as DefaultCombatAttributes without Control, with Vigor listed first.
        /// </summary>
        public static readonly MBList<CharacterAttribute> DefaultAttackCombatAttributes = new MBList<CharacterAttribute>()
        {
             DefaultCharacterAttributes.Vigor,
             DefaultCharacterAttributes.Endurance,
        };
        /// <summary>
        /// Non-combat attributes, sharing no entry with either combat attribute set.
        /// </summary>
        public static readonly MBList<CharacterAttribute> DefaultDailyAttributes = new MBList<CharacterAttribute>()
        {
          DefaultCharacterAttributes.Cunning,
          DefaultCharacterAttributes.Social,
          DefaultCharacterAttributes.Intelligence
        };
        /// <summary>
        /// Melee subset of DefaultCombatSkills: Bow, Crossbow and Throwing are left out, while
        /// Riding, Athletics and Crafting are kept.
        /// </summary>
        public static readonly MBList<SkillObject> DefaultAttackCombatSkills = new MBList<SkillObject>()
        {
             DefaultSkills.OneHanded,
             DefaultSkills.TwoHanded,
             DefaultSkills.Polearm,

             DefaultSkills.Riding,
             DefaultSkills.Athletics,

             DefaultSkills.Crafting
        };
        public static readonly MBList<SkillObject> DefaultCombatSkills = new MBList<SkillObject>()
        {
             DefaultSkills.OneHanded,
             DefaultSkills.TwoHanded,
             DefaultSkills.Polearm,
             DefaultSkills.Bow,
             DefaultSkills.Crossbow,
             DefaultSkills.Throwing,
             DefaultSkills.Riding,
             DefaultSkills.Athletics,

             DefaultSkills.Crafting
        };
        /// <summary>
        /// Non-combat skills; none of them appears in the combat or soldier skill sets.
        /// </summary>
        public static readonly MBList<SkillObject> DefaultDailySkills = new MBList<SkillObject>()
        {
             DefaultSkills.Scouting,
             DefaultSkills.Tactics,
             DefaultSkills.Roguery,
             DefaultSkills.Charm,
             DefaultSkills.Leadership,
             DefaultSkills.Trade,
             DefaultSkills.Steward,
             DefaultSkills.Medicine,
             DefaultSkills.Engineering
        };
        /// <summary>
        /// Identical to DefaultCombatSkills except that Crafting is omitted.
        /// </summary>
        public static readonly MBList<SkillObject> DefaultSoliderSkills = new MBList<SkillObject>()
        {
             DefaultSkills.OneHanded,
             DefaultSkills.TwoHanded,
             DefaultSkills.Polearm,
             DefaultSkills.Bow,
             DefaultSkills.Crossbow,
             DefaultSkills.Throwing,
             DefaultSkills.Riding,
             DefaultSkills.Athletics
        };
        /// <summary>
        /// The only trait grouping here; it holds five traits from DefaultTraits.
        /// </summary>
        public static readonly MBList<TraitObject> RelevantTraits = new MBList<TraitObject>()
        {
          DefaultTraits.Honor,
          DefaultTraits.Mercy,
          DefaultTraits.Generosity,
          DefaultTraits.Valor,
          DefaultTraits.Calculating
        };
    }
}
