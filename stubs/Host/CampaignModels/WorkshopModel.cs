// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class WorkshopModel : GameModel
    {
        public abstract int DaysForPlayerSaveWorkshopFromBankruptcy { get; }

        public abstract int CapitalLowLimit { get; }

        public abstract int InitialCapital { get; }

        public abstract int DailyExpense { get; }

        public abstract int WarehouseCapacity { get; }

        public abstract int DefaultWorkshopCountInSettlement { get; }

        public abstract int MaximumWorkshopsPlayerCanHave { get; }

        public abstract int GetMaxWorkshopCountForClanTier(int tier);

        public abstract int GetCostForPlayer(Workshop workshop);

        public abstract int GetCostForNotable(Workshop workshop);

        public abstract ExplainedNumber GetEffectiveConversionSpeedOfProduction(Workshop workshop, float speed, bool includeDescriptions);

        public abstract Hero GetNotableOwnerForWorkshop(Workshop workshop);

        public abstract int GetConvertProductionCost(WorkshopType workshopType);

        public abstract bool CanPlayerSellWorkshop(Workshop workshop, out TextObject explanation);

        public abstract float GetTradeXpPerWarehouseProduction(EquipmentElement production);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: one more workshop per clan tier; a workshop costs its initial capital.
    public partial class DefaultWorkshopModel : WorkshopModel
    {
        public override int DaysForPlayerSaveWorkshopFromBankruptcy => 3;

        public override int CapitalLowLimit => 5000;

        public override int InitialCapital => 10000;

        public override int DailyExpense => 100;

        public override int WarehouseCapacity => 6000;

        public override int DefaultWorkshopCountInSettlement => 4;

        public override int MaximumWorkshopsPlayerCanHave => GetMaxWorkshopCountForClanTier(6);

        public override int GetMaxWorkshopCountForClanTier(int tier)
        {
            return Math.Max(0, tier) + 1;
        }

        /// <summary>
        /// Every workshop costs the same fixed InitialCapital here, and the workshop argument is
        /// never read. In the host's model, the price depends on the workshop.
        /// </summary>
        public override int GetCostForPlayer(Workshop workshop)
        {
            return InitialCapital;
        }

        public override int GetCostForNotable(Workshop workshop)
        {
            return InitialCapital / 2;
        }

        public override ExplainedNumber GetEffectiveConversionSpeedOfProduction(Workshop workshop, float speed, bool includeDescriptions)
        {
            return new ExplainedNumber(speed, includeDescriptions, new TextObject("Base"));
        }

        /// <summary>
        /// In this stub no notable is ever picked, since the method always returns null. The host's
        /// model chooses one of the settlement's notables as the owner.
        /// </summary>
        public override Hero GetNotableOwnerForWorkshop(Workshop workshop)
        {
            return null;
        }

        public override int GetConvertProductionCost(WorkshopType workshopType)
        {
            return 2000;
        }

        public override bool CanPlayerSellWorkshop(Workshop workshop, out TextObject explanation)
        {
            explanation = null;
            return workshop != null;
        }

        public override float GetTradeXpPerWarehouseProduction(EquipmentElement production)
        {
            return 1f;
        }
    }
}
