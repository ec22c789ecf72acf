// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class BuildingConstructionModel : GameModel
    {
        public abstract int TownBoostCost { get; }

        public abstract int TownBoostBonus { get; }

        public abstract int CastleBoostCost { get; }

        public abstract int CastleBoostBonus { get; }

        public abstract ExplainedNumber CalculateDailyConstructionPower(Town town, bool includeDescriptions = false);

        public abstract int CalculateDailyConstructionPowerWithoutBoost(Town town);

        public abstract int GetBoostCost(Town town);

        public abstract int GetBoostAmount(Town town);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: towns build faster than castles; boosts cost and give more in towns.
    public partial class DefaultBuildingConstructionModel : BuildingConstructionModel
    {
        public const int TownConstructionPower = 20;

        public const int CastleConstructionPower = 10;

        public override int TownBoostCost => 500;

        public override int TownBoostBonus => 50;

        public override int CastleBoostCost => 250;

        public override int CastleBoostBonus => 20;

        public override ExplainedNumber CalculateDailyConstructionPower(Town town, bool includeDescriptions = false)
        {
            return new ExplainedNumber(CalculateDailyConstructionPowerWithoutBoost(town), includeDescriptions, new TextObject("Base"));
        }

        /// <summary>
        /// A fixed 20 for a town and 10 for a castle, or for a null town or one with no settlement;
        /// the game's model works this out from the town's state instead.
        /// </summary>
        public override int CalculateDailyConstructionPowerWithoutBoost(Town town)
        {
            return IsTown(town) ? TownConstructionPower : CastleConstructionPower;
        }

        public override int GetBoostCost(Town town)
        {
            return IsTown(town) ? TownBoostCost : CastleBoostCost;
        }

        public override int GetBoostAmount(Town town)
        {
            return IsTown(town) ? TownBoostBonus : CastleBoostBonus;
        }

        private static bool IsTown(Town town)
        {
            return town?.Settlement != null && town.Settlement.IsTown;
        }
    }
}
