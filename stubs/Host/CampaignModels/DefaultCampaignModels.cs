// Stand-in for the game host's API (TaleWorlds.CampaignSystem.GameComponents): written from the mod's callers.
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    // The host's default campaign models, one of each kind, added first by the campaign starter.
    public static partial class DefaultCampaignModels
    {
        /// <summary>
        /// Gives twenty models, each a new instance on every call; the game registers many more
        /// kinds of default model than these.
        /// </summary>
        public static IEnumerable<GameModel> All()
        {
            return new List<GameModel>
            {
                new DefaultCharacterDevelopmentModel(),
                new DefaultPartySizeLimitModel(),
                new DefaultCharacterStatsModel(),
                new DefaultClanTierModel(),
                new DefaultInventoryCapacityModel(),
                new DefaultPrisonerRecruitmentCalculationModel(),
                new DefaultMapVisibilityModel(),
                new DefaultSiegeEventModel(),
                new DefaultPartyMoraleModel(),
                new DefaultPartySpeedModel(),
                new DefaultPartyHealingModel(),
                new DefaultWorkshopModel(),
                new DefaultBuildingConstructionModel(),
                new DefaultSettlementTaxModel(),
                new DefaultSettlementSecurityModel(),
                new DefaultSettlementProsperityModel(),
                new DefaultSettlementFoodModel(),
                new DefaultSettlementGarrisonModel(),
                new DefaultSettlementLoyaltyModel(),
                new DefaultSettlementMilitiaModel(),
            };
        }
    }
}
