/*
 * Wraps the damage model that held this role before and hands nearly every decision straight to
 * that inner model. Two calls add rules on top. IsDamageIgnored lets a civilian friendly-fire
 * check veto damage before the inner model is asked. ApplyDamageAmplifications takes the inner
 * model's amplified damage and may then zero fall damage on the player, zero damage between
 * friendly teams, and cap horse-charge damage. Settings come from BloodSoliderSettings and
 * BloodLustSettings at each call rather than being cached.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;
using static TaleWorlds.MountAndBlade.ArrangementOrder;
using static TaleWorlds.MountAndBlade.Blow;
using static TaleWorlds.MountAndBlade.BoneBodyPartType;

namespace BloodLust.models
{
    /// <summary>
    /// Any override added here should forward to _previousModel unless it is meant to replace the
    /// inner behaviour, since that is how every untouched rule keeps working.
    /// </summary>
    public class BloodlustAgentApplyDamageModel : AgentApplyDamageModel
    {

        /// <summary>
        /// The wrapped model is set once in the constructor, and every forwarding override
        /// dereferences it, so it must not be null.
        /// </summary>
        private readonly AgentApplyDamageModel _previousModel;

        /// <summary>
        /// The caller passes in whatever model held this role before, so all behaviour this class
        /// does not change still comes from that model.
        /// </summary>
        public BloodlustAgentApplyDamageModel(AgentApplyDamageModel previousModel)
        {
            this._previousModel = previousModel;
        }

        /// <summary>
        /// A pure forward, like most overrides here: the result is the inner model's value,
        /// unchanged.
        /// </summary>
        public override float CalculateSailFireDamage(Agent attackerAgent, IShipOrigin shipOrigin, float baseDamage, bool damageFromShipMachine)
        {
            return _previousModel.CalculateSailFireDamage(attackerAgent, shipOrigin, baseDamage, damageFromShipMachine);
        }

        public override float CalculateHullFireDamage(float baseFireDamage, IShipOrigin shipOrigin)
        {
            return _previousModel.CalculateHullFireDamage(baseFireDamage, shipOrigin);
        }

        public override bool CanWeaponDealSneakAttack(in AttackInformation attackInformation, WeaponComponentData weapon)
        {
            return _previousModel.CanWeaponDealSneakAttack(attackInformation, weapon);
        }

        public override float ApplyDamageScaling(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyDamageScaling(attackInformation, collisionData, baseDamage);
        }

        public override float ApplyDamageReductions(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyDamageReductions(attackInformation, collisionData, baseDamage);
        }

        public override float ApplyGeneralDamageModifiers(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyGeneralDamageModifiers(attackInformation, collisionData, baseDamage);
        }

        public override void DecideMissileWeaponFlags(Agent attackerAgent, in MissionWeapon missileWeapon, ref WeaponFlags missileWeaponFlags)
        {
            _previousModel.DecideMissileWeaponFlags(attackerAgent, missileWeapon, ref missileWeaponFlags);
        }

        public override void CalculateDefendedBlowStunMultipliers(
            Agent attackerAgent, Agent defenderAgent,
            CombatCollisionResult collisionResult,
            WeaponComponentData attackerWeapon,
            WeaponComponentData defenderWeapon,
            ref float attackerStunPeriod, ref float defenderStunPeriod)
        {
            _previousModel.CalculateDefendedBlowStunMultipliers(attackerAgent, defenderAgent, collisionResult, attackerWeapon, defenderWeapon, ref attackerStunPeriod, ref defenderStunPeriod);
        }

        public override float CalculateAlternativeAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, WeaponComponentData weapon)
        {
            return _previousModel.CalculateAlternativeAttackDamage(attackInformation, collisionData, weapon);
        }

        public override bool IsDamageIgnored(in AttackInformation attackInformation, in AttackCollisionData collisionData)
        {
            // Short-circuit order matters. When the civilian check returns true, the inner model
            // is not called at all. When it returns false, the inner model alone decides.
            return CivilianFriendlyFireProtection.ShouldIgnore(attackInformation) ||
                   _previousModel.IsDamageIgnored(attackInformation, collisionData);
        }

        public override void DecideWeaponCollisionReaction(in Blow registeredBlow, in AttackCollisionData collisionData, Agent attacker, Agent defender, in MissionWeapon attackerWeapon, bool isFatalHit, bool isShruggedOff, float momentumRemaining, out MeleeCollisionReaction colReaction)
        {
            // colReaction is an out parameter, so only the inner model sets it. The in arguments
            // pass the blow and collision data by read-only reference.
            _previousModel.DecideWeaponCollisionReaction(in registeredBlow, in collisionData, attacker, defender, attackerWeapon, isFatalHit, isShruggedOff, momentumRemaining, out colReaction);
        }

        public override float CalculatePassiveAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.CalculatePassiveAttackDamage(attackInformation, collisionData, baseDamage);
        }

        public override float CalculateRemainingMomentum(float originalMomentum, in Blow b, in AttackCollisionData collisionData, Agent attacker, Agent victim, in MissionWeapon attackerWeapon, bool isCrushThrough)
        {
            return _previousModel.CalculateRemainingMomentum(originalMomentum, in b, in collisionData, attacker, victim, in attackerWeapon, isCrushThrough);
        }

        public override bool ShouldMissilePassThroughAfterShieldBreak(Agent attackerAgent, WeaponComponentData attackerWeapon)
        {
            return _previousModel.ShouldMissilePassThroughAfterShieldBreak(attackerAgent, attackerWeapon);
        }

        /// <summary>
        /// Runs the inner amplification first and then applies this mod's rules to that result, so
        /// a zero or cap set here replaces whatever the inner model produced.
        /// </summary>
        public override float ApplyDamageAmplifications(in AttackInformation attackInformation,
            in AttackCollisionData collisionData, float baseDamage)
        {
            // Every later rule works on this output, not on baseDamage.
            float damage = _previousModel.ApplyDamageAmplifications(attackInformation, collisionData, baseDamage);

            Agent attacker = null;
            Agent victim = null;
            // With no victim agent there is nothing to adjust, so the inner result goes back as
            // is.
            if (attackInformation.VictimAgent != null)
            {
                // When the hitting agent is a mount, the rules below treat its rider as the
                // attacker. A riderless mount leaves attacker null, and the human check further
                // down then returns the damage unchanged.
                attacker = attackInformation.IsAttackerAgentMount
                    ? attackInformation.AttackerAgent.RiderAgent
                    : attackInformation.AttackerAgent;
                // Likewise, a hit on a mount is judged as a hit on its rider, so a horse carrying
                // the player counts as the player for the fall rule and for the friend check.
                victim = attackInformation.IsVictimAgentMount
                    ? attackInformation.VictimAgent.RiderAgent
                    : attackInformation.VictimAgent;
            }
            else
            {
                return damage;
            }

            // An exception from the settings or agent lookups is caught. The catch returns
            // whatever damage held at that moment, so some rules may already have been applied,
            // for example fall damage already zeroed.
            try
            {
                // 摔落伤害设为0
                // A fall has no other attacker, so this rule comes before the check below.
                if (BloodSoliderSettings.Instance.SoliderCombatEnable
                    && BloodSoliderSettings.Instance.AvoidFallDamage
                    && victim.IsPlayer())
                {
                    if (collisionData.IsFallDamage)
                    {
                        // The damage is zeroed rather than reduced. The later rules cannot raise
                        // it again, because the friend rule also sets zero and the cap only
                        // lowers.
                        damage = 0;
                    }
                }

                // The other hits are adjusted only between two distinct human agents that both
                // have teams. Anything else keeps its damage and also skips the horse-charge cap.
                if (attacker == null || victim == null || !attacker.IsHuman || !victim.IsHuman
                    || attacker == victim || attacker.Team == null || victim.Team == null)
                {
                    return damage;
                }

                // Both settings must be on and the teams friendly. IsFriendOf is asked from the
                // attacker's team toward the victim's.
                if (BloodSoliderSettings.Instance.SoliderCombatEnable
                    && BloodSoliderSettings.Instance.CloseFriendDamage
                    && attacker.Team.IsFriendOf(victim.Team))
                {
                    damage = 0;
                }

                // The cap runs after the friend rule, so a friendly horse charge stays at 0. With
                // a limit of 50, an 80-point charge becomes 50 and a 30-point one stays 30.
                if (collisionData.IsHorseCharge)
                {
                    int limit = BloodLustSettings.Instance.MountChargeDamageLimit;
                    // A limit of 0 or below turns the cap off. The int limit is widened to float
                    // for the comparison, so a limit of 50 caps 50.5 down to 50.
                    if (limit > 0 && damage > limit)
                    {
                        damage = limit;
                    }
                }
                return damage;
            }
            catch (Exception)
            {
                // May already include the inner model's amplification and any rule applied before
                // the failure.
                return damage;
            }
        }

        public override float CalculateStaggerThresholdDamage(Agent defenderAgent, in Blow blow)
        {
            return _previousModel.CalculateStaggerThresholdDamage(defenderAgent, in blow);
        }

        public override MeleeCollisionReaction DecidePassiveAttackCollisionReaction(Agent attacker, Agent defender, bool isFatalHit)
        {
            return _previousModel.DecidePassiveAttackCollisionReaction(attacker, defender, isFatalHit);
        }

        public override float CalculateShieldDamage(in AttackInformation attackInformation, float baseDamage)
        {
            return _previousModel.CalculateShieldDamage(attackInformation, baseDamage);
        }

        /// <summary>
        /// Body-part multipliers come only from the inner model; this class changes damage only in
        /// ApplyDamageAmplifications and IsDamageIgnored.
        /// </summary>
        public override float GetDamageMultiplierForBodyPart(BoneBodyPartType bodyPart, DamageTypes type, bool isHuman, bool isMissile)
        {
            return _previousModel.GetDamageMultiplierForBodyPart(bodyPart, type, isHuman, isMissile);
        }

        public override bool CanWeaponIgnoreFriendlyFireChecks(WeaponComponentData weapon)
        {
            return _previousModel.CanWeaponIgnoreFriendlyFireChecks(weapon);
        }

        public override bool CanWeaponDismount(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.CanWeaponDismount(attackerAgent, attackerWeapon, in blow, in collisionData);
        }

        public override bool CanWeaponKnockback(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.CanWeaponKnockback(attackerAgent, attackerWeapon, in blow, in collisionData);
        }

        public override bool CanWeaponKnockDown(Agent attackerAgent, Agent victimAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.CanWeaponKnockDown(attackerAgent, victimAgent, attackerWeapon, in blow, in collisionData);
        }

        public override bool DecideCrushedThrough(Agent attackerAgent, Agent defenderAgent, float totalAttackEnergy, Agent.UsageDirection attackDirection, StrikeType strikeType, WeaponComponentData defendItem, bool isPassiveUsageHit)
        {
            return _previousModel.DecideCrushedThrough(attackerAgent, defenderAgent, totalAttackEnergy, attackDirection, strikeType, defendItem, isPassiveUsageHit);
        }

        public override bool DecideAgentShrugOffBlow(Agent victimAgent, in AttackCollisionData collisionData, in Blow blow)
        {
            return _previousModel.DecideAgentShrugOffBlow(victimAgent, in collisionData, in blow);
        }

        public override bool DecideAgentDismountedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow)
        {
            return _previousModel.DecideAgentDismountedByBlow(attackerAgent, victimAgent, in collisionData, attackerWeapon, in blow);
        }

        public override bool DecideAgentKnockedBackByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow)
        {
            return _previousModel.DecideAgentKnockedBackByBlow(attackerAgent, victimAgent, in collisionData, attackerWeapon, in blow);
        }

        public override bool DecideAgentKnockedDownByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow)
        {
            return _previousModel.DecideAgentKnockedDownByBlow(attackerAgent, victimAgent, in collisionData, attackerWeapon, in blow);
        }

        public override bool DecideMountRearedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow)
        {
            return _previousModel.DecideMountRearedByBlow(attackerAgent, victimAgent, in collisionData, attackerWeapon, in blow);
        }

        public override float GetDismountPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.GetDismountPenetration(attackerAgent, attackerWeapon, in blow, in collisionData);
        }

        public override float GetKnockBackPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.GetKnockBackPenetration(attackerAgent, attackerWeapon, in blow, in collisionData);
        }

        public override float GetKnockDownPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData)
        {
            return _previousModel.GetKnockDownPenetration(attackerAgent, attackerWeapon, in blow, in collisionData);
        }

        public override float GetHorseChargePenetration()
        {
            return _previousModel.GetHorseChargePenetration();
        }
    }
}
