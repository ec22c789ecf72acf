/*
 * Supplies log message templates for hero, clan and equipment changes. Every getter returns a
 * fresh TextObject on each read. A caller can fill the braced placeholders on its own copy through
 * SetTextVariable before turning it into a string, without touching the text another caller gets.
 * The templates stay TextObjects rather than strings so that those placeholders are still open
 * when the caller receives them.
 */
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    public static class LogTextConstants
    {
        /// <summary>
        /// Placeholder names must match exactly: heroName, dayNum and nowAge. A placeholder that is
        /// never set stays unfilled in the output.
        /// </summary>
        public static TextObject AgeMessage => new TextObject("{=jh_ageMessage}{heroName} is younger by {dayNum} days, age now is {nowAge} years old");

        public static TextObject HealthLimitMessage => new TextObject("{=jh_healthLimitMessage}{heroName}'s maximum health +{amount}, now {heroMaxHitPoints}");

        public static TextObject GoldMessage => new TextObject("{=jh_goldMessage}{heroName} has received {IncreaseGold} Denars");

        public static TextObject AttributeMessage => new TextObject("{=jh_attributeMessage}{heroName} has gained +{amount} attribute point(s)");

        public static TextObject FocusMessage => new TextObject("{=jh_focusMessage}{heroName} gains one focus point");

        public static TextObject ArrowLimitMessage => new TextObject("{=jh_arrowMessage}{heroName} arrow limit +1");

        public static TextObject CrossBowLimitMessage => new TextObject("{=jh_crossMessage}{heroName} crossbow bolt limit +1");

        public static TextObject ThrowingLimitMessage => new TextObject("{=jh_throwingMessage}{heroName} throwing weapon limit +1");

        /// <summary>
        /// Reuses the heroMaxHitPoints placeholder name from HealthLimitMessage, so callers set
        /// that same variable name for the mount's value.
        /// </summary>
        public static TextObject MountHealthLimitMessage => new TextObject("{=jh_MountHealthLimitMessage}{heroName}'s mount health limit has increased by 1, now it is {heroMaxHitPoints}");

        /// <summary>
        /// Keyed by clanName rather than heroName, as is RenownMessage below.
        /// </summary>
        public static TextObject InfluenceMessage => new TextObject("{=jh_InfluenceMessage}{clanName}'s influence has increased by 1, now it is {influence}");

        public static TextObject RenownMessage => new TextObject("{=jh_RenownMessage}{clanName}'s renown has increased by 1, now it is {renown}");

        public static TextObject EquipmentMessage => new TextObject("{=jh_EquipmentMessage}{heroName} has equipped {itemName}");

        /// <summary>
        /// Takes two numbers, desiredCount for the limit and currentCount for the present number of
        /// clones.
        /// </summary>
        public static TextObject CloneMessage => new TextObject("{=jh_CloneMessage}Existing clone limit: {desiredCount}, current number of clones: {currentCount}, exceeded the limit!");

        /// <summary>
        /// Uses snake_case placeholders (hero_name, equipment_name), unlike the camelCase names in
        /// the rest of this class, so callers have to set these exact spellings.
        /// </summary>
        public static TextObject EquipmentUpgradeMessage => new TextObject("{=jh_BattleEquipmentUpgrade}{hero_name}'s {equipment_name} has been upgraded to lv{level} through slaying");
    }
}
