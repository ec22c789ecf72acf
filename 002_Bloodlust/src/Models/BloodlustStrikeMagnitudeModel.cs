/*
 * Decorates the previous strike magnitude model and forwards every calculation except missile
 * strikes. A missile whose slot-or-missile index appears in MultiArrowHandler.MissileWeaponInfoMap
 * gets its magnitude from the damage and speed stored there. That damage is scaled by the square
 * of the missile's actual speed over the launching weapon's base speed. The map entry is removed
 * once read, so each recorded entry is used for one hit. Missiles not in the map, and all melee,
 * unarmed, armor and damage calculations, use the wrapped model.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Bloodlust.Helpers;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;

namespace BloodLust.models
{
    /// <summary>
    /// Bloodlust 伤害计算模型
    /// </summary>
    public class BloodlustStrikeMagnitudeModel : TaleWorlds.MountAndBlade.ComponentInterfaces.StrikeMagnitudeCalculationModel
    {
        private readonly TaleWorlds.MountAndBlade.ComponentInterfaces.StrikeMagnitudeCalculationModel _previousModel;

        public BloodlustStrikeMagnitudeModel(TaleWorlds.MountAndBlade.ComponentInterfaces.StrikeMagnitudeCalculationModel previousModel)
        {
            _previousModel = previousModel;
        }
        // 必须重写 abstract 方法
        public override float CalculateStrikeMagnitudeForSwing(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float swingSpeed, float impactPointAsPercent, float extraLinearSpeed)
        {
            return _previousModel.CalculateStrikeMagnitudeForSwing(attackInformation, collisionData, weapon, swingSpeed, impactPointAsPercent, extraLinearSpeed);
        }
        public override float CalculateBaseBlowMagnitudeForPassiveUsage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float extraLinearSpeed)
        {
            return _previousModel.CalculateBaseBlowMagnitudeForPassiveUsage(attackInformation, collisionData, extraLinearSpeed);
        }
        public override float CalculateAdjustedArmorForBlow(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseArmor, BasicCharacterObject attackerCharacter, BasicCharacterObject attackerCaptainCharacter, BasicCharacterObject victimCharacter, BasicCharacterObject victimCaptainCharacter, WeaponComponentData weaponComponent)
        {
            return _previousModel.CalculateAdjustedArmorForBlow(attackInformation, collisionData, baseArmor, attackerCharacter, attackerCaptainCharacter, victimCharacter, victimCaptainCharacter, weaponComponent);
        }
        public override float CalculateStrikeMagnitudeForUnarmedAttack(in AttackInformation attackInformation, in AttackCollisionData collisionData, float progressEffect, float momentumRemaining)
        {
            return _previousModel.CalculateStrikeMagnitudeForUnarmedAttack(attackInformation, collisionData, progressEffect, momentumRemaining);
        }
        public override float CalculateStrikeMagnitudeForMissile(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float missileSpeed)
        {
            // The lookup key is AffectorWeaponSlotOrMissileIndex from the collision, so an entry
            // must already be stored under that same index when the hit is computed.
            if (MultiArrowHandler.MissileWeaponInfoMap.TryGetValue(collisionData.AffectorWeaponSlotOrMissileIndex, out var info))
            {
                // The base value is the stored weapon damage plus the stored ammo damage. The
                // weapon argument is not consulted on this path.
                float missileDamage = info.WeaponBaseDamage + info.AmmoBaseDamage;
                // 获取初始速度,防止除零
                float baseSpeed = info.WeaponBaseSpeed;
                // A zero or negative base speed becomes 1, so the ratio never divides by zero. The
                // raw missile speed itself then serves as the ratio.
                if (baseSpeed <= 0f) baseSpeed = 1f;

                // 计算比例 (Speed / BaseSpeed)
                float ratio = missileSpeed / baseSpeed;

                // 计算最终伤害 (应用二次比例)
                float finalDamage = ratio * ratio * missileDamage;
                // Example: weapon 40 plus ammo 10 gives 50 damage. With base speed 50, a hit at
                // speed 40 gives ratio 0.8 and 0.64 * 50 = 32, and a hit at 60 gives 1.44 * 50 =
                // 72. Removing the entry means a later collision with the same index falls back to
                // the wrapped model unless the entry is stored again.
                MultiArrowHandler.MissileWeaponInfoMap.Remove(collisionData.AffectorWeaponSlotOrMissileIndex);
                // The squared ratio is never negative, so only a non-positive stored damage
                // reaches the 0 branch.
                if (finalDamage > 0)
                    return finalDamage;
                else
                    return 0f;
            }
            // With no stored info, the wrapped model computes the missile magnitude as usual.
            return _previousModel.CalculateStrikeMagnitudeForMissile(attackInformation, collisionData, weapon, missileSpeed);
        }
        public override float CalculateStrikeMagnitudeForThrust(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float thrustSpeed, float extraLinearSpeed, bool isThrown = false)
        {
            return _previousModel.CalculateStrikeMagnitudeForThrust(attackInformation, collisionData, weapon, thrustSpeed, extraLinearSpeed, isThrown);
        }

        public override float ComputeRawDamage(DamageTypes damageType, float magnitude, float armorEffectiveness, float absorbedDamageRatio)
        {
            return _previousModel.ComputeRawDamage(damageType, magnitude, armorEffectiveness, absorbedDamageRatio);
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
