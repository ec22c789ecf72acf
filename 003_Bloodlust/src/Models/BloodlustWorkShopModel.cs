/*
 * Wraps the previous workshop model and passes every member through except the per-tier workshop
 * count. That count grows with the main hero's kill count when troop effects are enabled. Costs,
 * capital, expenses and MaximumWorkshopsPlayerCanHave come unchanged from the previous model.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace Bloodlust.Models;

using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

public class BloodlustWorkShopModel : WorkshopModel
{
    private readonly WorkshopModel _previousModel;

    public BloodlustWorkShopModel(WorkshopModel previousModel)
    {
        _previousModel = previousModel;
    }

    public override int GetMaxWorkshopCountForClanTier(int tier)
    {
        int storeLot = _previousModel.GetMaxWorkshopCountForClanTier(tier);

        // The bonus is gated by the EnableTroop switch and adds the same amount, based on the main
        // hero's kills, to every clan tier asked about.
        if(BloodLustConfig.Instance.EnableTroop)
        {
            int clanKillCount = MissionHelper.GetKillCountForHero(Hero.MainHero);
            // Both checks keep the integer division below off zero and negative requirements; 250
            // kills with 100 needed adds 2 workshops, and the remainder is dropped.
            if (clanKillCount > 0 && BloodLustConfig.Instance.WorkshopLimitNeedKill > 0)
            {
                storeLot += clanKillCount / BloodLustConfig.Instance.WorkshopLimitNeedKill;
            }
        }

        return storeLot;
    }

    public override int GetCostForPlayer(Workshop workshop)
    {
        return _previousModel.GetCostForPlayer(workshop);
    }

    public override int GetCostForNotable(Workshop workshop)
    {
        return _previousModel.GetCostForNotable(workshop);
    }

    public override ExplainedNumber GetEffectiveConversionSpeedOfProduction(Workshop workshop, float speed, bool includeDescriptions)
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

    public override int DaysForPlayerSaveWorkshopFromBankruptcy => _previousModel.DaysForPlayerSaveWorkshopFromBankruptcy;

    public override int CapitalLowLimit => _previousModel.CapitalLowLimit;

    public override int InitialCapital => _previousModel.InitialCapital;

    public override int DailyExpense => _previousModel.DailyExpense;

    public override int WarehouseCapacity => _previousModel.WarehouseCapacity;

    public override int DefaultWorkshopCountInSettlement => _previousModel.DefaultWorkshopCountInSettlement;

    /// <summary>
    /// Not raised by the kill bonus; only the per-tier count changes.
    /// </summary>
    public override int MaximumWorkshopsPlayerCanHave => _previousModel.MaximumWorkshopsPlayerCanHave;

    public override bool CanPlayerSellWorkshop(Workshop workshop, out TextObject explanation)
    {
        return _previousModel.CanPlayerSellWorkshop(workshop, out explanation);
    }

    public override float GetTradeXpPerWarehouseProduction(EquipmentElement production)
    {
        return _previousModel.GetTradeXpPerWarehouseProduction(production);
    }
}
