/*
 * Decides whether a newly found item beats the one a hero already has. BetterWeapon dispatches on
 * the current item's primary weapon class, and BetterArmor dispatches on the equipment slot. Each
 * goes to a private scorer that builds a weighted sum of modifier-adjusted stats, using usage 0
 * for weapons, for both items. Every scorer returns true only when the new score is strictly
 * greater, so ties keep the current item. Shields and unlisted armor slots fall back to comparing
 * ItemObject.Effectiveness, and unlisted weapon classes are never replaced.
 */
using TaleWorlds.Core;
using TaleWorlds.InputSystem;

namespace BloodLust.items
{
    public static class EquipmentComparer
    {
        /// <summary>
        /// The class is read from the hero's item, so heroEquipment must hold an item with a weapon
        /// component. The new item is scored with the formula of that class. EquipmentUpdater first
        /// checks that both items are of the same type.
        /// </summary>
        public static bool BetterWeapon(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            WeaponComponentData weaponComponentData = heroEquipment.Item.WeaponComponent.PrimaryWeapon;
            switch (weaponComponentData.WeaponClass)
            {
                case WeaponClass.Dagger:
                case WeaponClass.OneHandedAxe:
                case WeaponClass.OneHandedSword:
                    // Example with swing/thrust damage 30/20 and speeds 90/85: 0.4 × 50 + 0.3 ×
                    // 175 = 72.5.
                    return BetterOneHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedAxe:
                case WeaponClass.TwoHandedMace:
                case WeaponClass.TwoHandedSword:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.Mace:
                    return BetterMace(heroEquipment, newEquipment);
                case WeaponClass.ThrowingAxe:
                case WeaponClass.ThrowingKnife:
                case WeaponClass.Javelin:
                    // Throwing weapons use the missile damage and speed scorer rather than a melee
                    // one.
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.OneHandedPolearm:
                    // One-handed polearms are judged only on thrust.
                    return BetterOneHandPolearm(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedPolearm:
                    // Two-handed polearms use the two-handed scorer, so swing stats count for them
                    // as well.
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.Stone:
                case WeaponClass.Boulder:
                    // Stones and boulders are scored like other thrown weapons.
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.LowGripPolearm:
                    // Low-grip polearms share the thrust-only scorer with one-handed polearms.
                    return BetterOneHandPolearm(heroEquipment, newEquipment);
                case WeaponClass.Arrow:
                case WeaponClass.Bolt:
                case WeaponClass.SlingStone:
                    // Ammunition is compared on missile damage alone.
                    return BetterAmmo(heroEquipment, newEquipment);
                case WeaponClass.Bow:
                case WeaponClass.Crossbow:
                case WeaponClass.Pistol:
                case WeaponClass.Musket:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Pick:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.SmallShield:
                case WeaponClass.LargeShield:
                    // Shields have no stat scorer here and compare Effectiveness.
                    return newEquipment.Item.Effectiveness > heroEquipment.Item.Effectiveness;
                default:
                    // Any other class returns false, so the current item is kept.
                    return false;
            }
        }

        /// <summary>
        /// Damage is weighted 0.4 and speed 0.3, with swing and thrust counted equally.
        /// </summary>
        private static bool BetterOneHandedWeapon(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroSwingDamageFactor = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int heroThrustDamageFactor = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int heroSwingSpeedFactor = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int heroThrustSpeedFactor = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int newSwingDamageFactor = newEquipment.GetModifiedSwingDamageForUsage(0);
            int newThrustDamageFactor = newEquipment.GetModifiedThrustDamageForUsage(0);
            int newSwingSpeedFactor = newEquipment.GetModifiedSwingSpeedForUsage(0);
            int newThrustSpeedFactor = newEquipment.GetModifiedThrustSpeedForUsage(0);
            double heroScore = 0.4*(heroSwingDamageFactor + heroThrustDamageFactor) +
                   0.3*(heroSwingSpeedFactor + heroThrustSpeedFactor);
            double newScore = 0.4*(newSwingDamageFactor + newThrustDamageFactor) +
                   0.3*(newSwingSpeedFactor + newThrustSpeedFactor);
            return newScore > heroScore;
        }

        /// <summary>
        /// Uses the same formula as the one-handed scorer. It is a separate method, so a change to
        /// one formula leaves the other class group unaffected.
        /// </summary>
        private static bool BetterTwoHandedWeapon(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroSwingDamageFactor = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int heroThrustDamageFactor = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int heroSwingSpeedFactor = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int heroThrustSpeedFactor = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int newSwingDamageFactor = newEquipment.GetModifiedSwingDamageForUsage(0);
            int newThrustDamageFactor = newEquipment.GetModifiedThrustDamageForUsage(0);
            int newSwingSpeedFactor = newEquipment.GetModifiedSwingSpeedForUsage(0);
            int newThrustSpeedFactor = newEquipment.GetModifiedThrustSpeedForUsage(0);
            double heroScore = 0.4*(heroSwingDamageFactor + heroThrustDamageFactor) +
                              0.3*(heroSwingSpeedFactor + heroThrustSpeedFactor);
            double newScore = 0.4*(newSwingDamageFactor + newThrustDamageFactor) +
                              0.3*(newSwingSpeedFactor + newThrustSpeedFactor);
            return newScore > heroScore;
        }

        /// <summary>
        /// Example: thrust damage 25 and thrust speed 90 give 0.4 × 25 + 0.3 × 90 = 37.
        /// </summary>
        private static bool BetterOneHandPolearm(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroThrustDamageFactor = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int heroThrustSpeedFactor = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int newThrustDamageFactor = newEquipment.GetModifiedThrustDamageForUsage(0);
            int newThrustSpeedFactor = newEquipment.GetModifiedThrustSpeedForUsage(0);
            double heroScore = 0.4*heroThrustDamageFactor + 0.3*heroThrustSpeedFactor;
            double newScore = 0.4*newThrustDamageFactor + 0.3*newThrustSpeedFactor;
            return newScore > heroScore;
        }

        /// <summary>
        /// Damage and speed are summed without weights. Example: a current mace at 30 damage and 80
        /// speed scores 110, so a new one at 28 and 85 (113) wins.
        /// </summary>
        private static bool BetterMace(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int heroSwingDamageFactor = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int heroSwingSpeedFactor = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int newSwingDamageFactor = newEquipment.GetModifiedSwingDamageForUsage(0);
            int newSwingSpeedFactor = newEquipment.GetModifiedSwingSpeedForUsage(0);
            double heroScore = heroSwingDamageFactor + heroSwingSpeedFactor;
            double newScore = newSwingDamageFactor + newSwingSpeedFactor;
            return newScore > heroScore;
        }

        /// <summary>
        /// Only missile damage is compared; a tie keeps the current ammunition.
        /// </summary>
        private static bool BetterAmmo(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroMissileDamageFactor = heroEquipment.GetModifiedMissileDamageForUsage(0);
            int newMissileDamageFactor = newEquipment.GetModifiedMissileDamageForUsage(0);
            return newMissileDamageFactor > heroMissileDamageFactor;
        }

        /// <summary>
        /// Damage is weighted 0.5 and speed 0.3. Example: missile damage 60 and missile speed 70
        /// give 30 + 21 = 51.
        /// </summary>
        private static bool BetterRangeWeapon(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroMissileDamageFactor = heroEquipment.GetModifiedMissileDamageForUsage(0);
            int newMissileDamageFactor = newEquipment.GetModifiedMissileDamageForUsage(0);
            int heroMissileSpeedFactor = heroEquipment.GetModifiedMissileSpeedForUsage(0);
            int newMissileSpeedFactor = newEquipment.GetModifiedMissileSpeedForUsage(0);
            double heroScore = 0.5*heroMissileDamageFactor + 0.3*heroMissileSpeedFactor;
            double newScore = 0.5*newMissileDamageFactor + 0.3*newMissileSpeedFactor;
            return newScore > heroScore;
        }
        /// <summary>
        /// An empty current slot counts as worse than anything, and the new item is not inspected
        /// in that case. Otherwise the slot index picks the scorer. Slots not listed compare
        /// Effectiveness, which needs a non-null new item.
        /// </summary>
        public static bool BetterArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment, EquipmentIndex armorIndex)
        {
            if(heroEquipment.Item == null)
                return true;
            switch (armorIndex)
            {
                case EquipmentIndex.Head:
                    return BetterHeadArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Body:
                    return BetterBodyArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Cape:
                    return BetterCapeArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Gloves:
                    return BetterArmArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Leg:
                    return BetterLegArmor(heroEquipment, newEquipment);
                case EquipmentIndex.HorseHarness:
                    return BetterHorseArmor(heroEquipment, newEquipment);
                default:
                    return newEquipment.Item.Effectiveness > heroEquipment.Item.Effectiveness;
            }
        }
        /// <summary>
        /// Helmets are judged on head armor only.
        /// </summary>
        private static bool BetterHeadArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroHeadArmorFactor = heroEquipment.GetModifiedHeadArmor();
            int newHeadArmorFactor = newEquipment.GetModifiedHeadArmor();
            return newHeadArmorFactor > heroHeadArmorFactor;
        }
        /// <summary>
        /// Capes are scored on the plain sum of head, body, arm and leg armor. Example: 2 + 8 + 3 +
        /// 0 = 13.
        /// </summary>
        private static bool BetterCapeArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroHeadArmorFactor = heroEquipment.GetModifiedHeadArmor();
            int newHeadArmorFactor = newEquipment.GetModifiedHeadArmor();
            int heroBodyArmorFactor = heroEquipment.GetModifiedBodyArmor();
            int newBodyArmorFactor = newEquipment.GetModifiedBodyArmor();
            int heroArmArmorFactor = heroEquipment.GetModifiedArmArmor();
            int newArmArmorFactor = newEquipment.GetModifiedArmArmor();
            int heroLegArmorFactor = heroEquipment.GetModifiedLegArmor();
            int newLegArmorFactor = newEquipment.GetModifiedLegArmor();
            double heroScore = heroHeadArmorFactor + heroBodyArmorFactor + heroArmArmorFactor + heroLegArmorFactor;
            double newScore = newHeadArmorFactor + newBodyArmorFactor + newArmArmorFactor + newLegArmorFactor;
            return newScore > heroScore;
        }
        /// <summary>
        /// Body armor is scored on the same four-value total as capes, so pieces that also cover
        /// limbs gain from it.
        /// </summary>
        private static bool BetterBodyArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroHeadArmorFactor = heroEquipment.GetModifiedHeadArmor();
            int newHeadArmorFactor = newEquipment.GetModifiedHeadArmor();
            int heroBodyArmorFactor = heroEquipment.GetModifiedBodyArmor();
            int newBodyArmorFactor = newEquipment.GetModifiedBodyArmor();
            int heroLegArmorFactor = heroEquipment.GetModifiedLegArmor();
            int newLegArmorFactor = newEquipment.GetModifiedLegArmor();
            int heroArmArmorFactor = heroEquipment.GetModifiedArmArmor();
            int newArmArmorFactor = newEquipment.GetModifiedArmArmor();
            double heroScore = heroHeadArmorFactor + heroBodyArmorFactor + heroLegArmorFactor + heroArmArmorFactor;
            double newScore = newHeadArmorFactor + newBodyArmorFactor + newLegArmorFactor + newArmArmorFactor;
            return newScore > heroScore;
        }
        /// <summary>
        /// Gloves are judged on arm armor only.
        /// </summary>
        private static bool BetterArmArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroArmArmorFactor = heroEquipment.GetModifiedArmArmor();
            int newArmArmorFactor = newEquipment.GetModifiedArmArmor();
            return newArmArmorFactor > heroArmArmorFactor;
        }
        /// <summary>
        /// Leg pieces are judged on leg armor only.
        /// </summary>
        private static bool BetterLegArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroLegArmorFactor = heroEquipment.GetModifiedLegArmor();
            int newLegArmorFactor = newEquipment.GetModifiedLegArmor();
            return newLegArmorFactor > heroLegArmorFactor;
        }
        /// <summary>
        /// This is public because EquipmentUpdater.UpdateHorseArmor calls it directly, having first
        /// checked that a harness is present. It compares mount body armor only.
        /// </summary>
        public static bool BetterHorseArmor(EquipmentElement heroEquipment,
            EquipmentElement newEquipment)
        {
            int heroHorseArmorFactor = heroEquipment.GetModifiedMountBodyArmor();
            int newHorseArmorFactor = newEquipment.GetModifiedMountBodyArmor();
            return newHorseArmorFactor > heroHorseArmorFactor;
        }
        
    }
}
