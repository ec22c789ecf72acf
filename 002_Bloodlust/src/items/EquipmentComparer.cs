/*
 * Decides whether a candidate item beats the one a hero already has in a slot, and returns true
 * only when the candidate's score is strictly higher, so equal scores never count as an upgrade.
 * Weapons are routed by the equipped item's primary weapon class, and armor by the slot index, to
 * helpers that either compare one stat or build a weighted sum. Most of these read the modified
 * stats of each EquipmentElement at usage 0, while shields, banners and unlisted armor slots
 * compare the base item's Effectiveness. The class holds no state and only reads its two
 * arguments.
 */
using System;

using TaleWorlds.Core;
using TaleWorlds.SaveSystem;

namespace BloodLust.items
{
    public static class EquipmentComparer
    {
        // determine whether new weapon is better than existing
        public static bool BetterWeapon(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // Only the equipped item's class picks the formula, and the candidate's class is not
            // read here. Daggers, one-handed swords and axes use swing plus thrust. Two-handed
            // swords, axes and maces, picks and two-handed polearms use the two-handed helper.
            // One-handed and low-grip polearms are judged on thrust alone and maces on swing
            // alone. Arrows, bolts and cartridges use missile damage, and thrown, bow, crossbow
            // and firearm classes use missile damage and speed.
            switch (heroEquipment.Item.WeaponComponent.PrimaryWeapon.WeaponClass)
            {
                case WeaponClass.Dagger:
                    return BetterOneHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.OneHandedSword:
                    return BetterOneHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedSword:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.OneHandedAxe:
                    return BetterOneHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedAxe:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.Mace:
                    return BetterMace(heroEquipment, newEquipment);
                case WeaponClass.Pick:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedMace:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.OneHandedPolearm:
                    return BetterOneHandPolearm(heroEquipment, newEquipment);
                case WeaponClass.TwoHandedPolearm:
                    return BetterTwoHandedWeapon(heroEquipment, newEquipment);
                case WeaponClass.LowGripPolearm:
                    return BetterOneHandPolearm(heroEquipment, newEquipment);
                case WeaponClass.Arrow:
                    return BetterAmmo(heroEquipment, newEquipment);
                case WeaponClass.Bolt:
                    return BetterAmmo(heroEquipment, newEquipment);
                case WeaponClass.Cartridge:
                    return BetterAmmo(heroEquipment, newEquipment);
                case WeaponClass.Javelin:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.ThrowingAxe:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.ThrowingKnife:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Stone:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Boulder:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Crossbow:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Pistol:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Musket:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                case WeaponClass.Bow:
                    return BetterRangeWeapon(heroEquipment, newEquipment);
                // Shields and banners compare the base item's Effectiveness instead of the
                // element's modified stats.
                case WeaponClass.SmallShield:
                case WeaponClass.LargeShield:
                    return newEquipment.Item.Effectiveness > heroEquipment.Item.Effectiveness;
                case WeaponClass.Banner:
                    return newEquipment.Item.Effectiveness > heroEquipment.Item.Effectiveness;
                // An undefined class falls through to false, so such an equipped item is never
                // reported as beaten.
                case WeaponClass.Undefined:
                    break;
                default:
                    break;
            }
            return false;
        }

        // Melee weapon calculation
        private static bool BetterOneHandedWeapon(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int swingDamage1 = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int thrustDamage1 = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int swingSpeed1 = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int thrustSpeed1 = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int swingDamage2 = newEquipment.GetModifiedSwingDamageForUsage(0);
            int thrustDamage2 = newEquipment.GetModifiedThrustDamageForUsage(0);
            int swingSpeed2 = newEquipment.GetModifiedSwingSpeedForUsage(0);
            int thrustSpeed2 = newEquipment.GetModifiedThrustSpeedForUsage(0);
            // Damage weighs 0.4 and speed 0.3. For example, swing 80, thrust 30 and speeds 90 and
            // 95 give 0.4*110 + 0.3*185 = 44 + 55.5 = 99.5. A candidate with swing 90, thrust 25
            // and speeds 85 and 90 gives 46 + 52.5 = 98.5. That candidate loses despite its higher
            // swing damage.
            double edge1 = 0.4 * (swingDamage1 + thrustDamage1) + 0.3 * (swingSpeed1 + thrustSpeed1);
            double edge2 = 0.4 * (swingDamage2 + thrustDamage2) + 0.3 * (swingSpeed2 + thrustSpeed2);
            return (edge2 > edge1); ;
        }

        /// <summary>
        /// Uses the same 0.4 damage and 0.3 speed weighting as the one-handed helper, so both
        /// return the same answer for the same stats.
        /// </summary>
        private static bool BetterTwoHandedWeapon(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int swingDamage1 = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int thrustDamage1 = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int swingSpeed1 = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int thrustSpeed1 = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int swingDamage2 = newEquipment.GetModifiedSwingDamageForUsage(0);
            int thrustDamage2 = newEquipment.GetModifiedThrustDamageForUsage(0);
            int swingSpeed2 = newEquipment.GetModifiedSwingSpeedForUsage(0);
            int thrustSpeed2 = newEquipment.GetModifiedThrustSpeedForUsage(0);
            double edge1 = 0.4 * (swingDamage1 + thrustDamage1) + 0.3 * (swingSpeed1 + thrustSpeed1);
            double edge2 = 0.4 * (swingDamage2 + thrustDamage2) + 0.3 * (swingSpeed2 + thrustSpeed2);
            return (edge2 > edge1);
        }

        private static bool BetterOneHandPolearm(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int thrustDamage1 = heroEquipment.GetModifiedThrustDamageForUsage(0);
            int thrustSpeed1 = heroEquipment.GetModifiedThrustSpeedForUsage(0);
            int thrustDamage2 = newEquipment.GetModifiedThrustDamageForUsage(0);
            int thrustSpeed2 = newEquipment.GetModifiedThrustSpeedForUsage(0);
            // Swing values are ignored, because these polearms are scored on thrust only. For
            // example, thrust damage 40 and thrust speed 90 score 16 + 27 = 43.
            double edge1 = 0.4 * thrustDamage1 + 0.3 * thrustSpeed1;
            double edge2 = 0.4 * thrustDamage2 + 0.3 * thrustSpeed2;
            return (edge2 > edge1);
        }

        private static bool BetterMace(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int swingDamage1 = heroEquipment.GetModifiedSwingDamageForUsage(0);
            int swingSpeed1 = heroEquipment.GetModifiedSwingSpeedForUsage(0);
            int swingDamage2 = newEquipment.GetModifiedSwingDamageForUsage(0);
            int swingSpeed2 = newEquipment.GetModifiedSwingSpeedForUsage(0);
            // Damage and speed are added unweighted, so they count equally. For example, 30 + 80 =
            // 110 beats 35 + 70 = 105, even though the second mace hits harder.
            double edge1 = swingDamage1 + swingSpeed1;
            double edge2 = swingDamage2 + swingSpeed2;
            return (edge2 > edge1);
        }

        //Range weapon calculation
        private static bool BetterAmmo(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int ammo1 = heroEquipment.GetModifiedMissileDamageForUsage(0);
            int ammo2 = newEquipment.GetModifiedMissileDamageForUsage(0);
            // Ammunition is compared on missile damage alone. Equal damage returns false.
            return (ammo2 > ammo1);
        }

        private static bool BetterRangeWeapon(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int missileDamage1 = heroEquipment.GetModifiedMissileDamageForUsage(0);
            int missileDamage2 = newEquipment.GetModifiedMissileDamageForUsage(0);
            int missileSpeed1 = heroEquipment.GetModifiedMissileSpeedForUsage(0);
            int missileSpeed2 = newEquipment.GetModifiedMissileSpeedForUsage(0);
            // Damage weighs 0.5 and speed 0.3. For example, damage 60 and speed 80 score 30 + 24 =
            // 54, while damage 70 and speed 60 score 35 + 18 = 53. The faster missile wins.
            double edge1 = 0.5 * missileDamage1 + 0.3 * missileSpeed1;
            double edge2 = 0.5 * missileDamage2 + 0.3 * missileSpeed2;
            return (edge2 > edge1);
        }

        // armor calculation
        public static bool BetterArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment, EquipmentIndex armorIndex)
        {
            // An empty slot counts as beaten by any candidate, and no scores are computed.
            if (heroEquipment.Item == null)
            {
                return true;
            }
            // Gloves are scored on arm armor and the horse harness on mount body armor. Any other
            // index falls back to the base item's Effectiveness.
            switch (armorIndex)
            {
                case EquipmentIndex.Head:
                    return BetterHeadArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Body:
                    return BetterBodyArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Cape:
                    return BetterCapeArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Leg:
                    return BetterLegArmor(heroEquipment, newEquipment);
                case EquipmentIndex.Gloves:
                    return BetterArmArmor(heroEquipment, newEquipment);
                case EquipmentIndex.HorseHarness:
                    return BetterHorseArmor(heroEquipment, newEquipment);
                default:
                    return (newEquipment.Item.Effectiveness > heroEquipment.Item.Effectiveness);
            }
        }

        private static bool BetterHeadArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            int headArmor1 = heroEquipment.GetModifiedHeadArmor();
            int headArmor2 = newEquipment.GetModifiedHeadArmor();
            return (headArmor2 > headArmor1);
        }

        private static bool BetterCapeArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // The cape score, like the body score, adds head, body, arm and leg armor, so coverage
            // of every part counts. For example, 0 + 10 + 5 + 0 = 15 beats a cape scoring 12 on
            // body armor alone.
            int headArmor1 = heroEquipment.GetModifiedHeadArmor();
            int headArmor2 = newEquipment.GetModifiedHeadArmor();
            int bodyArmor1 = heroEquipment.GetModifiedBodyArmor();
            int bodyArmor2 = newEquipment.GetModifiedBodyArmor();
            int armArmor1 = heroEquipment.GetModifiedArmArmor();
            int armArmor2 = newEquipment.GetModifiedArmArmor();
            int legArmor1 = heroEquipment.GetModifiedLegArmor();
            int legArmor2 = newEquipment.GetModifiedLegArmor();
            double edge1 = headArmor1 + bodyArmor1 + armArmor1 + legArmor1;
            double edge2 = headArmor2 + bodyArmor2 + armArmor2 + legArmor2;
            return (edge2 > edge1);
        }

        
        private static bool BetterBodyArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // Sums the same four armor values as the cape score, in a different order. Both
            // therefore rank items identically.
            int headArmor1 = heroEquipment.GetModifiedHeadArmor();
            int headArmor2 = newEquipment.GetModifiedHeadArmor();
            int bodyArmor1 = heroEquipment.GetModifiedBodyArmor();
            int bodyArmor2 = newEquipment.GetModifiedBodyArmor();
            int legArmor1 = heroEquipment.GetModifiedLegArmor();
            int legArmor2 = newEquipment.GetModifiedLegArmor();
            int armArmor1 = heroEquipment.GetModifiedArmArmor();
            int armArmor2 = newEquipment.GetModifiedArmArmor();
            double edge1 = headArmor1 + bodyArmor1 + armArmor1 + legArmor1;
            double edge2 = headArmor2 + bodyArmor2 + armArmor2 + legArmor2;
            return (edge2 > edge1);
        }

        private static bool BetterArmArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // Only arm armor is compared, so other protection on gloves does not matter.
            int armArmor1 = heroEquipment.GetModifiedArmArmor();
            int armArmor2 = newEquipment.GetModifiedArmArmor();
            return (armArmor2 > armArmor1);
        }

        private static bool BetterLegArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // Only leg armor is compared.
            int legArmor1 = heroEquipment.GetModifiedLegArmor();
            int legArmor2 = newEquipment.GetModifiedLegArmor();
            return (legArmor2 > legArmor1);
        }

        // horse armor calculation
        public static bool BetterHorseArmor(EquipmentElement heroEquipment, EquipmentElement newEquipment)
        {
            // Public so the updater can call it directly for harnesses; only mount body armor is
            // compared.
            int mount1 = heroEquipment.GetModifiedMountBodyArmor();
            int mount2 = newEquipment.GetModifiedMountBodyArmor();
            return (mount2 > mount1);
        }
    }
}
