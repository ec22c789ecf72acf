// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class SettlementTaxModel : GameModel
    {
        public abstract float SettlementCommissionRateTown { get; }

        public abstract float SettlementCommissionRateVillage { get; }

        public abstract int SettlementCommissionDecreaseSecurityThreshold { get; }

        public abstract int MaximumDecreaseBasedOnSecuritySecurity { get; }

        public abstract float GetTownTaxRatio(Town town);

        public abstract float GetVillageTaxRatio(Village village);

        public abstract float GetTownCommissionChangeBasedOnSecurity(Town town, float commission);

        public abstract ExplainedNumber CalculateTownTax(Town town, bool includeDescriptions = false);

        public abstract int CalculateVillageTaxFromIncome(Village village, int marketIncome);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: a town pays a base tax scaled by its tax ratio; a village pays a share of its market income.
    public partial class DefaultSettlementTaxModel : SettlementTaxModel
    {
        public const float BaseTownTax = 100f;

        public override float SettlementCommissionRateTown => 0.07f;

        public override float SettlementCommissionRateVillage => 0.7f;

        public override int SettlementCommissionDecreaseSecurityThreshold => 75;

        public override int MaximumDecreaseBasedOnSecuritySecurity => 10;

        public override float GetTownTaxRatio(Town town)
        {
            return 1f;
        }

        public override float GetVillageTaxRatio(Village village)
        {
            return 1f;
        }

        public override float GetTownCommissionChangeBasedOnSecurity(Town town, float commission)
        {
            return commission;
        }

        public override ExplainedNumber CalculateTownTax(Town town, bool includeDescriptions = false)
        {
            // Always the same base tax in this stub; the game's model scales a town's tax with its
            // prosperity.
            return new ExplainedNumber(BaseTownTax * GetTownTaxRatio(town), includeDescriptions, new TextObject("Base"));
        }

        public override int CalculateVillageTaxFromIncome(Village village, int marketIncome)
        {
            return (int)Math.Round(marketIncome * SettlementCommissionRateVillage * GetVillageTaxRatio(village));
        }
    }
}
