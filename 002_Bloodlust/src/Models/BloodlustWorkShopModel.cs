/*
 * Wraps the workshop model and forwards everything except the workshop cap per clan tier, which
 * gains extra slots from the main hero's kill count when EnableTroop is on.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace Bloodlust.Models;

public class BloodlustWorkShopModel(WorkshopModel previousModel) : WorkshopModel
{
    private readonly WorkshopModel _previousModel = previousModel;

    /// <summary>
    /// The tier only reaches the wrapped model; the bonus is identical for every tier and is read
    /// from Hero.MainHero whichever clan is being asked about.
    /// </summary>
    public override int GetMaxWorkshopCountForClanTier(int tier)
    {
        var defaultMaxCountForTier = _previousModel.GetMaxWorkshopCountForClanTier(tier);
        if (BloodLustSettings.Instance.EnableTroop)
        {
            var killCountForHero = MissionHelper.GetKillCountForHero(Hero.MainHero);
            if (killCountForHero > 0)
            {
                // The division is integer, so the cap rises by one slot per full
                // WorkshopLimitNeedKill kills: 250 kills at 100 per slot adds 2. A requirement of
                // zero or less adds nothing.
                if (BloodLustSettings.Instance.WorkshopLimitNeedKill > 0)
                {
                    defaultMaxCountForTier += killCountForHero / BloodLustSettings.Instance.WorkshopLimitNeedKill;
                }
            }
        }

        return defaultMaxCountForTier;
    }

    /// <summary>
    /// The remaining members pass straight through to the wrapped model.
    /// </summary>
    public override int GetCostForPlayer(Workshop workshop)
    {
        return _previousModel.GetCostForPlayer(workshop);
    }

    public override int GetCostForNotable(Workshop workshop)
    {
        return _previousModel.GetCostForNotable(workshop);
    }

    public override ExplainedNumber GetEffectiveConversionSpeedOfProduction(Workshop workshop, float speed,
        bool includeDescriptions)
    {
        return _previousModel.GetEffectiveConversionSpeedOfProduction(workshop, speed, includeDescriptions);
    }

    public override Hero GetNotableOwnerForWorkshop(Workshop workshop)
    {
        return _previousModel.GetNotableOwnerForWorkshop(workshop);
    }

    public override int GetConvertProductionCost(WorkshopType workshopType)
    {
        return _previousModel.GetConvertProductionCost(workshopType);
    }

    public override bool CanPlayerSellWorkshop(Workshop workshop, out TextObject explanation)
    {
        return _previousModel.CanPlayerSellWorkshop(workshop, out explanation);
    }

    public override float GetTradeXpPerWarehouseProduction(EquipmentElement production)
    {
        return _previousModel.GetTradeXpPerWarehouseProduction(production);
    }

    public override int DaysForPlayerSaveWorkshopFromBankruptcy => _previousModel.DaysForPlayerSaveWorkshopFromBankruptcy;

    public override int CapitalLowLimit => _previousModel.CapitalLowLimit;

    public override int InitialCapital => _previousModel.InitialCapital;

    public override int DailyExpense => _previousModel.DailyExpense;

    public override int WarehouseCapacity => _previousModel.WarehouseCapacity;

    public override int DefaultWorkshopCountInSettlement => _previousModel.DefaultWorkshopCountInSettlement;

    public override int MaximumWorkshopsPlayerCanHave => _previousModel.MaximumWorkshopsPlayerCanHave;
}
