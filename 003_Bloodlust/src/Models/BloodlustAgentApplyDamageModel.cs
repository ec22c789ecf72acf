/*
 * Wraps another damage model and forwards every calculation to it, except the damage-amplification
 * step. That step starts from the inner model's result and then applies mod settings in a fixed
 * order: it zeroes fall damage to the player, zeroes damage between friendly human teams, and caps
 * horse-charge damage at a configured limit. The inner model is passed to the constructor and held
 * for the object's lifetime. Every other override passes its arguments through unchanged,
 * including `in`, `ref` and `out` parameters. An exception thrown inside the amplification rules
 * is swallowed, and the damage value reached so far is returned.
 */
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;
using TaleWorlds.Core;

namespace BloodLust.models
{
    public class BloodlustAgentApplyDamageModel : AgentApplyDamageModel
    {
        /// <summary>
        /// Each override dereferences this field, so it must be non-null for the wrapper to work at
        /// all.
        /// </summary>
        private readonly AgentApplyDamageModel _previousModel;

        /// <summary>
        /// The model passed in keeps all of its own behaviour; this class only adds rules on top of
        /// the amplified damage it returns.
        /// </summary>
        public BloodlustAgentApplyDamageModel(AgentApplyDamageModel previousModel)
        {
            _previousModel = previousModel;
        }

        /// <summary>
        /// Sail and hull fire damage are passed through untouched, so these rules never alter naval
        /// fire damage.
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
            return _previousModel.CanWeaponDealSneakAttack(in attackInformation, weapon);
        }

        /// <summary>
        /// Scaling, reductions and general modifiers are forwarded as is; ApplyDamageAmplifications
        /// is the only place where the Bloodlust rules change a number.
        /// </summary>
        public override float ApplyDamageScaling(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyDamageScaling(in attackInformation, in collisionData, baseDamage);
        }

        public override float ApplyDamageReductions(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyDamageReductions(in attackInformation, in collisionData, baseDamage);
        }

        public override float ApplyGeneralDamageModifiers(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.ApplyGeneralDamageModifiers(in attackInformation, in collisionData, baseDamage);
        }

        /// <summary>
        /// The flags are passed by `ref`, so any change the inner model makes reaches the caller
        /// directly.
        /// </summary>
        public override void DecideMissileWeaponFlags(Agent attackerAgent, in MissionWeapon missileWeapon, ref WeaponFlags missileWeaponFlags)
        {
            _previousModel.DecideMissileWeaponFlags(attackerAgent, in missileWeapon, ref missileWeaponFlags);
        }

        /// <summary>
        /// Both stun periods go through by `ref`, so the inner model alone decides them.
        /// </summary>
        public override void CalculateDefendedBlowStunMultipliers(Agent attackerAgent, Agent defenderAgent, CombatCollisionResult collisionResult, WeaponComponentData attackerWeapon, WeaponComponentData defenderWeapon, ref float attackerStunPeriod, ref float defenderStunPeriod)
        {
            _previousModel.CalculateDefendedBlowStunMultipliers(attackerAgent, defenderAgent, collisionResult, attackerWeapon, defenderWeapon, ref attackerStunPeriod, ref defenderStunPeriod);
        }

        public override float CalculateAlternativeAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, WeaponComponentData weapon)
        {
            return _previousModel.CalculateAlternativeAttackDamage(in attackInformation, in collisionData, weapon);
        }

        public override bool IsDamageIgnored(in AttackInformation attackInformation, in AttackCollisionData collisionData)
        {
            return _previousModel.IsDamageIgnored(in attackInformation, in collisionData);
        }

        /// <summary>
        /// The inner call assigns `colReaction`, which meets the `out` requirement without a local
        /// default.
        /// </summary>
        public override void DecideWeaponCollisionReaction(in Blow registeredBlow, in AttackCollisionData collisionData, Agent attacker, Agent defender, in MissionWeapon attackerWeapon, bool isFatalHit, bool isShruggedOff, float momentumRemaining, out MeleeCollisionReaction colReaction)
        {
            _previousModel.DecideWeaponCollisionReaction(in registeredBlow, in collisionData, attacker, defender, in attackerWeapon, isFatalHit, isShruggedOff, momentumRemaining, out colReaction);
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
        /// Example with enemy human combatants, a cap of 50 and a horse charge: the inner model
        /// returns 80, neither zeroing rule fires, and the cap lowers 80 to 50. If the same charge
        /// hits a friendly victim with friendly protection on, the damage is zeroed first, and the
        /// cap test 0 &gt; 50 fails, so 0 is returned.
        /// </summary>
        public override float ApplyDamageAmplifications(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage)
        {
            // The inner model's amplified value is taken first, so each rule below acts on the
            // result of any earlier model in the chain.
            float damageAmount = _previousModel.ApplyDamageAmplifications(in attackInformation, in collisionData, baseDamage);
            Agent agentAttacker = null;
            Agent agentVictim = null;

            // With no victim agent, none of the rules can apply, and the inner result is returned
            // unchanged.
            if (attackInformation.VictimAgent == null)
            {
                return damageAmount;
            }
            else
            {

                // When a mount attacks or is hit, its rider stands in for it, so a rider is
                // protected, or capped, when the horse under them is involved. If RiderAgent is
                // null, the null checks below skip the rules.
                agentAttacker = attackInformation.IsAttackerAgentMount ? attackInformation.AttackerAgent.RiderAgent : attackInformation.AttackerAgent;
                agentVictim = attackInformation.IsVictimAgentMount ? attackInformation.VictimAgent.RiderAgent : attackInformation.VictimAgent;
            }
            // A failure while reading settings or agent data ends the rules early; the catch falls
            // through to return whatever `damageAmount` holds at that point.
            try
            {
                // The player is spared from a fall when the master switch and this option are on,
                // whoever the attacker is.
                if (agentVictim != null && mcm.BloodSoliderSettings.Instance.SoliderCombatEnable && mcm.BloodSoliderSettings.Instance.AvoidFallDamage)
                {
                    // Only hits flagged as fall damage are cleared; every other hit on the player
                    // passes through this check unchanged.
                    if (helpers.Helper.IsPlayer(agentVictim) && collisionData.IsFallDamage)
                    {
                        damageAmount = 0;
                    }
                }
                // The other two rules need two distinct human agents that both have a team.
                // Self-inflicted hits, where attacker and victim are the same agent, are never
                // changed here.
                if (agentAttacker != null && agentVictim != null && agentAttacker.IsHuman && agentVictim.IsHuman && agentAttacker != agentVictim 
                    && agentAttacker.Team != null && agentVictim.Team != null)                
                {
                    // Friendly damage is set to zero, not scaled, and only when both the master
                    // combat switch and the CloseFriendDamage option are on.
                    if (mcm.BloodSoliderSettings.Instance.SoliderCombatEnable && mcm.BloodSoliderSettings.Instance.CloseFriendDamage)
                    {
                        if (agentAttacker.Team.IsFriendOf(agentVictim.Team))
                        {
                            damageAmount = 0;
                        }
                    }
                    // The horse-charge cap reads a different settings object and is not gated by
                    // the master combat switch. Because the attacking mount was replaced by its
                    // rider above, a charge passes the IsHuman test through that rider.
                    if (collisionData.IsHorseCharge)
                    {
                        var mcharge = mcm.BloodLustSettings.Instance.MountChargeDamageLimit;
                        // A limit of zero or less turns the cap off. A positive limit only lowers
                        // damage: with a limit of 50, a hit of 80 becomes 50, while a hit of 30
                        // stays 30.
                        if (mcharge > 0 && damageAmount > mcharge)
                        {
                            damageAmount = mcharge;
                        }
                    }
                }
                // Both the normal path and the exception path return the same variable, so a rule
                // that already ran before a throw still takes effect.
                return damageAmount;
            }
            catch (System.Exception)
            {
            }
            return damageAmount;
        }

        /// <summary>
        /// The stagger threshold is left to the inner model; a blow capped or zeroed above is
        /// judged against the threshold like any other.
        /// </summary>
        public override float CalculateStaggerThresholdDamage(Agent defenderAgent, in Blow blow)
        {
            return _previousModel.CalculateStaggerThresholdDamage(defenderAgent, in blow);
        }

        public override float CalculatePassiveAttackDamage(BasicCharacterObject attackerCharacter, in AttackCollisionData collisionData, float baseDamage)
        {
            return _previousModel.CalculatePassiveAttackDamage(attackerCharacter, in collisionData, baseDamage);
        }

        public override MeleeCollisionReaction DecidePassiveAttackCollisionReaction(Agent attacker, Agent defender, bool isFatalHit)
        {
            return _previousModel.DecidePassiveAttackCollisionReaction(attacker, defender, isFatalHit);
        }

        public override float CalculateShieldDamage(in AttackInformation attackInformation, float baseDamage)
        {
            return _previousModel.CalculateShieldDamage(in attackInformation, baseDamage);
        }

        /// <summary>
        /// Body-part multipliers are forwarded unchanged for humans and mounts alike.
        /// </summary>
        public override float GetDamageMultiplierForBodyPart(BoneBodyPartType bodyPart, DamageTypes type, bool isHuman, bool isMissile)
        {
            return _previousModel.GetDamageMultiplierForBodyPart(bodyPart, type, isHuman, isMissile);
        }

        /// <summary>
        /// The inner model decides which weapons skip friendly-fire checks; the friendly-damage
        /// rule above works on damage amounts, not on this flag.
        /// </summary>
        public override bool CanWeaponIgnoreFriendlyFireChecks(WeaponComponentData weapon)
        {
            return _previousModel.CanWeaponIgnoreFriendlyFireChecks(weapon);
        }

        /// <summary>
        /// The dismount, knockback and knockdown decisions, together with their penetration values,
        /// all come straight from the inner model.
        /// </summary>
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

        /// <summary>
        /// Horse-charge penetration is forwarded unchanged; only the resulting damage is capped in
        /// ApplyDamageAmplifications.
        /// </summary>
        public override float GetHorseChargePenetration()
        {
            return _previousModel.GetHorseChargePenetration();
        }
    }
}
