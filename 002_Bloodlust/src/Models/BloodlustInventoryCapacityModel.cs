/*
 * Decorates the previous inventory capacity model. The wrapped model always computes capacity
 * first. For the player's own party, that result is then adjusted from the main hero's kill count
 * when EnableInventoryIncrease is set. Item weights, the total weight carried and the average item
 * weight pass straight through, so only capacity can differ from the wrapped model.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

using BloodLust.mcm;
using BloodLust.helpers;

namespace BloodLust.models
{
    public class BloodlustInventoryCapacityModel : InventoryCapacityModel
    {
        private readonly InventoryCapacityModel _previousModel;
        
        public BloodlustInventoryCapacityModel(InventoryCapacityModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override ExplainedNumber CalculateInventoryCapacity(
            MobileParty mobileParty,
            bool isCurrentlyAtSea,
            bool includeDescriptions = false,
            int additionalManOnFoot = 0,
            int additionalSpareMounts = 0,
            int additionalPackAnimals = 0,
            bool includeFollowers = false)
        {
            // Every argument, including the extra men, mounts and pack animals, is forwarded
            // unchanged, so the bonus applies on top of the full vanilla figure.
            var result = _previousModel.CalculateInventoryCapacity(
                mobileParty, 
                isCurrentlyAtSea, 
                includeDescriptions, 
                additionalManOnFoot, 
                additionalSpareMounts, 
                additionalPackAnimals, 
                includeFollowers
            );

            // Null parties, bandit parties, parties owned by anyone other than Hero.MainHero, and
            // a disabled setting all keep the wrapped capacity. mobileParty is null-checked before
            // any of its properties are read.
            if (!BloodLustSettings.Instance.EnableInventoryIncrease || mobileParty == null || mobileParty.IsBandit || mobileParty.Owner != Hero.MainHero)
            {
                return result;
            }
            int killCount = MissionHelper.GetKillCountForHero(Hero.MainHero);
            // Kills are read from Hero.MainHero, which the check above guarantees is the owner.
            // InventoryCapacityNeedKill is the kill requirement, and InventoryCapacityIncrease is
            // passed as the amount argument.
            MissionHelper.AddResultBasedOnKillCount(ref result, BloodLustSettings.Instance.InventoryCapacityNeedKill, killCount, BloodLustSettings.Instance.InventoryCapacityIncrease);
            return result;
        }

        // 实现其他抽象方法
        public override float GetItemEffectiveWeight(
            EquipmentElement equipmentElement,
            MobileParty mobileParty,
            bool isCurrentlyAtSea,
            out TextObject description)
        {
            return _previousModel.GetItemEffectiveWeight(equipmentElement, mobileParty, isCurrentlyAtSea, out description);
        }

        public override ExplainedNumber CalculateTotalWeightCarried(
            MobileParty mobileParty,
            bool isCurrentlyAtSea,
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
