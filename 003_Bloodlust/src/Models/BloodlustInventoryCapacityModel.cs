/*
 * Wraps the previous inventory capacity model and adds kill-based carrying capacity to parties
 * owned by the main hero. The wrapped model computes the base capacity with every argument passed
 * through. When the setting is enabled and the party is not a bandit party, MissionHelper adds to
 * that capacity using the main hero's kill count, the InventoryCapacityNeedKill threshold and
 * InventoryCapacityIncrease. Weight queries pass through unchanged.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using System.Diagnostics.CodeAnalysis;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.Library;

namespace BloodLust.models
{
    public class BloodlustInventoryCapacityModel : InventoryCapacityModel
    {
        private readonly InventoryCapacityModel _previousModel;

        public BloodlustInventoryCapacityModel(InventoryCapacityModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override ExplainedNumber CalculateInventoryCapacity(MobileParty mobileParty,
            bool isCurrentlyAtSea, bool includeDescriptions = false, int additionalManOnFoot = 0,
            int additionalSpareMounts = 0, int additionalPackAnimals = 0, bool includeFollowers = false)
        {
            ExplainedNumber result
                = _previousModel.CalculateInventoryCapacity(mobileParty, isCurrentlyAtSea, includeDescriptions,
                    additionalManOnFoot, additionalSpareMounts, additionalPackAnimals, includeFollowers);

            // A disabled setting, a null party or a bandit party returns the base capacity.
            if (!(BloodLustSettings.Instance.EnableInventoryIncrease
                && mobileParty is not null
                && !mobileParty.IsBandit)) return result;

            // Only the main hero's parties benefit. Other lords' parties keep the base value
            // however many kills their owners have.
            if (mobileParty.Owner != Hero.MainHero) return result;

            // Kills are read from the main hero directly, which after the check above is the party
            // owner.
            var killCount = MissionHelper.GetKillCountForHero(Hero.MainHero);
            MissionHelper.AddResultBasedOnKillCount(ref result,
                BloodLustSettings.Instance.InventoryCapacityNeedKill, killCount,
                BloodLustSettings.Instance.InventoryCapacityIncrease);
            return result;
        }

        public override float GetItemEffectiveWeight(EquipmentElement equipmentElement, MobileParty mobileParty,
            bool isCurrentlyAtSea, out TextObject description)
        {
            return _previousModel.GetItemEffectiveWeight(equipmentElement, mobileParty, isCurrentlyAtSea, out description);

        }

        public override ExplainedNumber CalculateTotalWeightCarried(MobileParty mobileParty, bool isCurrentlyAtSea,
            bool includeDescriptions = false)
        {
            return _previousModel.CalculateTotalWeightCarried(mobileParty, isCurrentlyAtSea, includeDescriptions);
        }

        public override int GetItemAverageWeight()
        {
            return _previousModel.GetItemAverageWeight();
        }
    }
}
