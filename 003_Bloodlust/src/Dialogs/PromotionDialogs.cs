/*
 * Registers a two-step conversation: a player option in the hero's main options leads to a
 * confirmation reply, which then returns the conversation to those same options.
 */
namespace BloodLust.Dialogs
{
    using BloodLust.helpers;
    using TaleWorlds.CampaignSystem;
    using TaleWorlds.Localization;

    public static class PromotionDialogs
    {
        public static void AddDialogs(CampaignGameStarter campaignGameStarter)
        {
            // The condition and consequence delegates come from PromotionHelper, and priority 100
            // orders this line among the other "hero_main_options" entries.
            campaignGameStarter.AddPlayerLine("bloodlust_change_name", "hero_main_options", "companion_change_name_confirm", "{=Bloodlust_change_name}(Bloodlust Ennoblement) I wish to bestow upon you a new name", PromotionHelper.GetNameChangeCondition, PromotionHelper.GetNameChanceConsequence, 100, null, null);
            campaignGameStarter.AddDialogLine("companion_change_name_confirm", "companion_change_name_confirm", "hero_main_options", "{=Bloodlust_change_finish}Thank you, my lord", null, null, 100, null);
        }
    }
}
