/*
 * Two small checks. The party size model installed at campaign start must be the module's own type
 * and report the same villager minimum as a fresh DefaultPartySizeLimitModel. Log.ErrorMessage
 * must post its text in red.
 */
using System.Linq;
using BloodLust.helpers;
using Bloodlust.Launcher;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using Xunit;

namespace Bloodlust.Tests
{
    public class SlipTests
    {
        [Fact]
        public void PartySizeLimit_VillagerMinimumIsTheWrappedModels()
        {
            ModuleLauncher.StartCampaign();

            var model = Campaign.Current.Models.PartySizeLimitModel;

            Assert.Equal("BloodlustPartySizeLimitModel", model.GetType().Name);
            Assert.Equal(new TaleWorlds.CampaignSystem.GameComponents.DefaultPartySizeLimitModel().MinimumNumberOfVillagersAtVillagerParty,
                model.MinimumNumberOfVillagersAtVillagerParty);
        }

        [Fact]
        public void Log_ErrorTextIsShownInRed()
        {
            Log.ErrorMessage(new TextObject("broken"));

            // Last() is used because other messages may already be in the shared list.
            InformationMessage message = InformationManager.Messages.Last();
            Assert.Equal("broken", message.Information);
            Assert.Equal(TextColor.Red.ToString(), message.Color.ToString());
        }
    }
}
