/*
 * Supplies localized prefixes for error messages. Each getter builds a new TextObject and converts
 * it to a string on every read, so the text follows whatever language is active at that moment.
 */
namespace BloodLust.constants
{
    public static class ErrorTextConstants
    {
        /// <summary>
        /// The "{=id}" prefix is the localization key; the English text after it is the fallback
        /// shown when no translation for that key is loaded.
        /// </summary>
        public static string PerkErrorMessage => new TaleWorlds.Localization.TextObject("{=bloodlust_error001}Allocation of perk errored, specific information:").ToString();

        public static string AttributeErrorMessage => new TaleWorlds.Localization.TextObject("{=bloodlust_error002}Error in attribute assignment, details:").ToString();

        public static string CloneDeleteErrorMessage => new TaleWorlds.Localization.TextObject("{=bloodlust_error003}Error occurred while deleting clone! Error message:").ToString();
    }
}
