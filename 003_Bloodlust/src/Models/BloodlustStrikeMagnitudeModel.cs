/*
 * Wraps the previously registered strike magnitude model and forwards every calculation to it,
 * except missile hits that have an entry in MultiArrowHandler's missile info map. For those hits,
 * the magnitude is recomputed from the stored base damages and base speed, and it scales with the
 * square of the actual missile speed over the base speed. Each map entry is used once: it is
 * removed on the hit that reads it, so a later lookup with the same index falls back to the
 * previous model.
 */
using System.Collections.Generic;
using Bloodlust.Helpers;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace BloodLust.models
{
    public class BloodlustStrikeMagnitudeModel : StrikeMagnitudeCalculationModel
    {
        /// <summary>
        /// The model that was active before this one; every unmodified calculation is delegated to
        /// it, so it must not be null.
        /// </summary>
        private readonly StrikeMagnitudeCalculationModel _previousModel;
        public BloodlustStrikeMagnitudeModel(StrikeMagnitudeCalculationModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float CalculateStrikeMagnitudeForSwing(in AttackInformation attackInformation, 
            in AttackCollisionData collisionData, 
            in MissionWeapon weapon, 
            float swingSpeed, 
            float impactPointAsPercent, 
            float extraLinearSpeed)
        {
            float result = _previousModel.CalculateStrikeMagnitudeForSwing(attackInformation, collisionData, weapon, swingSpeed, impactPointAsPercent, extraLinearSpeed);
            return result;
        }

        public override float CalculateAdjustedArmorForBlow(in AttackInformation attackInformation, 
            in AttackCollisionData collisionData, 
            float baseArmor, 
            BasicCharacterObject attackerCharacter, 
            BasicCharacterObject attackerCaptainCharacter, 
            BasicCharacterObject victimCharacter, 
            BasicCharacterObject victimCaptainCharacter, 
            WeaponComponentData weaponComponent)
        {
            return _previousModel.CalculateAdjustedArmorForBlow(attackInformation, collisionData, baseArmor, attackerCharacter, attackerCaptainCharacter, victimCharacter, victimCaptainCharacter, weaponComponent); ;
        }

        public override float CalculateStrikeMagnitudeForUnarmedAttack(in AttackInformation attackInformation, 
            in AttackCollisionData collisionData, 
            float progressEffect, 
            float momentumRemaining)
        {
            return _previousModel.CalculateStrikeMagnitudeForUnarmedAttack(attackInformation, collisionData, progressEffect, momentumRemaining); ;
        }

        public override float CalculateStrikeMagnitudeForMissile(in AttackInformation attackInformation, 
            in AttackCollisionData collisionData, 
            in MissionWeapon weapon, 
            float missileSpeed)
        {
            // The map is static, so its contents are shared with every other user of
            // MultiArrowHandler.
            Dictionary<int, MultiArrowHandler.MissileExtraInfo> missileInfoMap = MultiArrowHandler.MissileWeaponInfoMap;

            MultiArrowHandler.MissileExtraInfo wepInfo;
            // The lookup key is the collision's weapon slot or missile index, so the entry must be
            // in the map before the missile hits for the custom formula to apply.
            if (missileInfoMap.TryGetValue(collisionData.AffectorWeaponSlotOrMissileIndex, out wepInfo))
            {
                // The damage base adds the launcher's base damage to the ammunition's base damage.
                float num2 = wepInfo.WeaponBaseDamage + wepInfo.AmmoBaseDamage;

                // Use the stored base firing speed, if it's 0 (or negative, which it never should be), default to 1
                float divSpeed = wepInfo.WeaponBaseSpeed;
                if (divSpeed <= 0f) divSpeed = 1f;
                
                // KE = v² / u² * x, where u is the "base" unmodified speed and v is the modified speed (accounting for horse speed, etc)
                float speedModifier = missileSpeed / divSpeed;
                // Worked example: base damages 10 and 5 give 15; a base speed of 50 and a missile
                // speed of 60 give a ratio of 1.2, which squares to 1.44, so the magnitude is
                // 21.6.
                float result = (speedModifier * speedModifier) * num2;

                // Removing the entry keeps it from being reused by a later collision that shares
                // the same index.
                missileInfoMap.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
                // Any negative magnitude is clamped to zero.
                return result > 0f ? result : 0;
            }
            // With no stored entry, the magnitude comes entirely from the previous model.
            float result2 = _previousModel.CalculateStrikeMagnitudeForMissile(attackInformation, collisionData, weapon, missileSpeed); 
                
            return result2; 
        }

        public override float CalculateStrikeMagnitudeForThrust(in AttackInformation attackInformation, 
            in AttackCollisionData collisionData, 
            in MissionWeapon weapon, 
            float thrustSpeed, 
            float extraLinearSpeed, 
            bool isThrown = false)
        {
            return _previousModel.CalculateStrikeMagnitudeForThrust(attackInformation, collisionData, weapon, thrustSpeed, extraLinearSpeed, isThrown);
        }

        public override float ComputeRawDamage(DamageTypes damageType, 
            float magnitude, 
            float armorEffectiveness, 
            float absorbedDamageRatio)
        {
            return _previousModel.ComputeRawDamage(damageType, magnitude, armorEffectiveness, absorbedDamageRatio); ;
        }

        public override float GetBluntDamageFactorByDamageType(DamageTypes damageType)
        {
            return _previousModel.GetBluntDamageFactorByDamageType(damageType);
        }

        public override float CalculateHorseArcheryFactor(BasicCharacterObject characterObject)
        {
            return _previousModel.CalculateHorseArcheryFactor(characterObject);
        }
    }
}
