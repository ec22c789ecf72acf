/*
 * Adds a rename option to the conversation with a hero. A player line is offered from the hero's
 * main options menu. When chosen, the NPC answers with a fixed thanks and the conversation returns
 * to that same menu. PromotionHelper decides whether the option appears and what picking it does.
 */
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Core.ViewModelCollection.ImageIdentifiers;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.InputSystem;
using TaleWorlds.LinQuick;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Conversation;

using Helpers;

namespace BloodLust.Dialogs
{
    public static class PromotionDialogs
    {
        /// <summary>
        /// Both lines must be registered together. The player line's output token,
        /// "companion_change_name_confirm", is the input token of the NPC line, so the NPC line can
        /// only follow the rename choice. Its null condition and consequence mean the reply always
        /// plays and changes nothing.
        /// </summary>
        public static void AddDialogs(CampaignGameStarter campaignGameStarter)
        {
            //rename
            campaignGameStarter.AddPlayerLine("bloodlust_change_name",
                "hero_main_options",
                "companion_change_name_confirm",
                "{=Bloodlust_change_name}(Bloodlust Ennoblement) I wish to bestow upon you a new name",
                PromotionHelper.GetNameChangeCondition,
                PromotionHelper.GetNameChanceConsequence);
            // Sending the output token back to "hero_main_options" lets the player pick other
            // options after renaming.
            campaignGameStarter.AddDialogLine("companion_change_name_confirm",
                "companion_change_name_confirm",
                "hero_main_options",
                "{=Bloodlust_change_finish}Thank you, my lord",
                null,
                null);
        }
    }
}
