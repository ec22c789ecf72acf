using System.Linq;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.views;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.AgentOrigins;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ScreenSystem;

namespace Bloodlust.Tests
{
    // A battle (Battle.cs) with friendly promotion on (cost = score, lords made from the templates
    // of the launcher's world culture) in which main-party soldiers score kills, then the player wins.
    internal sealed class PromotionBattle
    {
        private PromotionBattle(float renown)
        {
            Battle = Battle.Start();
            BloodSoliderSettings settings = BloodSoliderSettings.Instance;
            settings.EnableSoliderPromotion = true;
            settings.EnableFriendlySoliderPromotion = true;
            settings.EnableEnemySoliderPromotion = false;
            settings.SoliderPromotionOnlyPlayerTeam = true;
            settings.PromotionLevel = 1;
            settings.MinScoresForPromotion = 1;
            settings.RenownCostMultiplier = 1;
            settings.PromotionIsAlwaysFemale = false;
            Helper.PromotionHeroOccupations.SelectedIndex = 0;
            Clan.PlayerClan.Renown = renown;
        }

        public Battle Battle { get; }

        public static PromotionBattle Start(float renown) => new PromotionBattle(renown);

        // A tier-2 main-party soldier on the player's team that kills tier-1 enemies (2 points each).
        public Agent Soldier(int kills, bool female = false)
        {
            CharacterObject troop = Battle.Troop(2);
            troop.Name = new TextObject("Soldier " + troop.StringId);
            troop.IsFemale = female;
            troop.Culture = Clan.PlayerClan.Culture;
            Agent soldier = Battle.Spawn(troop, Battle.Player, origin: new PartyGroupAgentOrigin(PartyBase.MainParty, troop));
            for (int i = 0; i < kills; i++)
            {
                Battle.Kill(Battle.SpawnTroop(Battle.Enemy), soldier);
            }

            return soldier;
        }

        public void Win() => Battle.Mission.SetMissionResult(new MissionResult(true));

        // The popup's view model, or null when no popup is open.
        public static PromotionSelectionVM Popup() =>
            ScreenManager.TopScreen.Layers.OfType<GauntletLayer>().SelectMany(l => l.Movies)
                .SingleOrDefault(m => m.MovieName == "BloodlustPromotionSelection")?.DataSource as PromotionSelectionVM;
    }
}
