// Stand-in for the game host's API (TaleWorlds.CampaignSystem.CampaignBehaviors): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Workshops;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    // What the workshop warehouses answer: how many of a workshop's inputs and outputs the
    // settlement's warehouse holds, how they change per day, and the warehouse's weight.
    public partial interface IWorkshopWarehouseCampaignBehavior
    {
        int GetInputCount(Workshop workshop);

        int GetOutputCount(Workshop workshop);

        ExplainedNumber GetOutputDailyChange(Workshop workshop);

        ExplainedNumber GetInputDailyChange(Workshop workshop);

        float GetWarehouseItemRosterWeight(Settlement settlement);
    }

    // The host's workshop behaviour: it keeps one warehouse (an item roster) per settlement where
    // the player has one. The answers read the settlement's warehouse as it is; a settlement
    // without one has no roster.
    public partial class WorkshopsCampaignBehavior : CampaignBehaviorBase, IWorkshopWarehouseCampaignBehavior
    {
        private Dictionary<Settlement, ItemRoster> _warehouseRosterPerSettlement = new Dictionary<Settlement, ItemRoster>();

        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // Stand-in: give a settlement a warehouse (an empty one unless a roster is given).
        public ItemRoster AddWarehouse(Settlement settlement, ItemRoster roster = null)
        {
            roster = roster ?? new ItemRoster();
            _warehouseRosterPerSettlement[settlement] = roster;
            return roster;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ItemRoster GetWarehouseRoster(Settlement settlement)
        {
            return settlement != null && _warehouseRosterPerSettlement.TryGetValue(settlement, out var roster) ? roster : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int IWorkshopWarehouseCampaignBehavior.GetInputCount(Workshop workshop)
        {
            var roster = GetWarehouseRoster(workshop.Settlement);
            return Productions(workshop).SelectMany(p => p.Inputs).Select(i => i.Key).Distinct().Sum(item => roster.GetItemNumber(item));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int IWorkshopWarehouseCampaignBehavior.GetOutputCount(Workshop workshop)
        {
            var roster = GetWarehouseRoster(workshop.Settlement);
            return Productions(workshop).SelectMany(p => p.Outputs).Select(i => i.Key).Distinct().Sum(item => roster.GetItemNumber(item));
        }

        // Per day each production makes its outputs at its conversion speed (as the campaign's
        // workshop model scales it).
        [MethodImpl(MethodImplOptions.NoInlining)]
        ExplainedNumber IWorkshopWarehouseCampaignBehavior.GetOutputDailyChange(Workshop workshop)
        {
            var result = new ExplainedNumber(0f, false, null);
            foreach (var production in Productions(workshop))
            {
                result.Add(EffectiveSpeed(workshop, production) * production.Outputs.Sum(o => o.Value), workshop.Name);
            }
            return result;
        }

        // Per day each production takes in its inputs at its conversion speed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        ExplainedNumber IWorkshopWarehouseCampaignBehavior.GetInputDailyChange(Workshop workshop)
        {
            var result = new ExplainedNumber(0f, false, null);
            foreach (var production in Productions(workshop))
            {
                result.Add(-EffectiveSpeed(workshop, production) * production.Inputs.Sum(i => i.Value), workshop.Name);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float IWorkshopWarehouseCampaignBehavior.GetWarehouseItemRosterWeight(Settlement settlement)
        {
            return GetWarehouseItemRosterWeight(settlement);
        }

        // The total weight of the items in the settlement's warehouse.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetWarehouseItemRosterWeight(Settlement settlement)
        {
            var roster = GetWarehouseRoster(settlement);
            return roster.Items.Sum(i => (i.Key?.Weight ?? 0f) * i.Value);
        }

        private static IEnumerable<WorkshopProduction> Productions(Workshop workshop)
        {
            return workshop?.WorkshopType?.Productions ?? Enumerable.Empty<WorkshopProduction>();
        }

        private static float EffectiveSpeed(Workshop workshop, WorkshopProduction production)
        {
            var model = Campaign.Current?.Models?.WorkshopModel;
            return model != null
                ? model.GetEffectiveConversionSpeedOfProduction(workshop, production.ConversionSpeed, false).ResultNumber
                : production.ConversionSpeed;
        }
    }
}
