// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class InventoryCapacityModel : GameModel
    {
        public abstract ExplainedNumber CalculateInventoryCapacity(MobileParty mobileParty, bool isCurrentlyAtSea, bool includeDescriptions = false, int additionalManOnFoot = 0, int additionalSpareMounts = 0, int additionalPackAnimals = 0, bool includeFollowers = false);

        public abstract float GetItemEffectiveWeight(EquipmentElement equipmentElement, MobileParty mobileParty, bool isCurrentlyAtSea, out TextObject description);

        public abstract ExplainedNumber CalculateTotalWeightCarried(MobileParty mobileParty, bool isCurrentlyAtSea, bool includeDescriptions = false);

        public abstract int GetItemAverageWeight();
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: a base capacity plus a share per man, spare mount and pack animal.
    public partial class DefaultInventoryCapacityModel : InventoryCapacityModel
    {
        public const int BaseCapacity = 100;

        public const int CapacityPerMan = 10;

        public const int CapacityPerSpareMount = 20;

        public const int CapacityPerPackAnimal = 40;

        public override ExplainedNumber CalculateInventoryCapacity(MobileParty mobileParty, bool isCurrentlyAtSea, bool includeDescriptions = false, int additionalManOnFoot = 0, int additionalSpareMounts = 0, int additionalPackAnimals = 0, bool includeFollowers = false)
        {
            var result = new ExplainedNumber(BaseCapacity, includeDescriptions, new TextObject("Base"));
            int men = additionalManOnFoot;
            var roster = mobileParty?.MemberRoster;
            if (roster != null)
            {
                foreach (var element in roster.GetTroopRoster())
                {
                    men += Math.Max(0, element.Number);
                }
            }

            if (men > 0)
            {
                result.Add(men * CapacityPerMan, new TextObject("Troops"));
            }

            if (additionalSpareMounts > 0)
            {
                result.Add(additionalSpareMounts * CapacityPerSpareMount, new TextObject("Spare mounts"));
            }

            if (additionalPackAnimals > 0)
            {
                result.Add(additionalPackAnimals * CapacityPerPackAnimal, new TextObject("Pack animals"));
            }

            return result;
        }

        public override float GetItemEffectiveWeight(EquipmentElement equipmentElement, MobileParty mobileParty, bool isCurrentlyAtSea, out TextObject description)
        {
            description = null;
            // This stub ignores the item and gives every item a weight of 1 with no description,
            // while the game's own model takes the weight from the item itself.
            return GetItemAverageWeight();
        }

        public override ExplainedNumber CalculateTotalWeightCarried(MobileParty mobileParty, bool isCurrentlyAtSea, bool includeDescriptions = false)
        {
            // Always zero in this stub, whereas the game's model adds up the weight of the items
            // the party carries.
            return new ExplainedNumber(0f, includeDescriptions);
        }

        public override int GetItemAverageWeight()
        {
            return 1;
        }
    }
}
