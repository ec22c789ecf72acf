// Stand-in for the game host's API (TaleWorlds.MountAndBlade battle models): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace TaleWorlds.MountAndBlade
{
    public abstract partial class AgentStatCalculateModel : GameModel
    {
        public abstract float GetEquipmentStealthBonus(Agent agent);

        public abstract float GetSneakAttackMultiplier(Agent agent, WeaponComponentData weapon);

        public abstract float GetBreatheHoldMaxDuration(Agent agent, float baseBreatheHoldMaxDuration);

        public abstract void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData);

        public abstract void InitializeMissionEquipment(Agent agent);

        public abstract void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties);

        public abstract float GetDifficultyModifier();

        public abstract bool CanAgentRideMount(Agent agent, Agent targetMount);

        public abstract bool HasHeavyArmor(Agent agent);

        public abstract float GetEffectiveMaxHealth(Agent agent);

        public abstract float GetEnvironmentSpeedFactor(Agent agent);

        public abstract float GetWeaponInaccuracy(Agent agent, WeaponComponentData weapon, int weaponSkill);

        public abstract float GetDetachmentCostMultiplierOfAgent(Agent agent, IDetachment detachment);

        public abstract float GetInteractionDistance(Agent agent);

        public abstract float GetMaxCameraZoom(Agent agent);

        public abstract int GetEffectiveSkill(Agent agent, SkillObject skill);

        public abstract int GetEffectiveSkillForWeapon(Agent agent, WeaponComponentData weapon);

        public abstract float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon);

        public abstract float GetKnockBackResistance(Agent agent);

        public abstract float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid);

        public abstract float GetDismountResistance(Agent agent);

        public virtual string GetMissionDebugInfoForAgent(Agent agent) => string.Empty;
    }

    // The host's default battle models: plain answers that leave values as they come.
    public partial class DefaultAgentStatCalculateModel : AgentStatCalculateModel
    {
        public override float GetEquipmentStealthBonus(Agent agent) => 0f;

        public override float GetSneakAttackMultiplier(Agent agent, WeaponComponentData weapon) => 1f;

        public override float GetBreatheHoldMaxDuration(Agent agent, float baseBreatheHoldMaxDuration) => baseBreatheHoldMaxDuration;

        public override void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData)
        {
            // The agent's build data and spawn equipment are ignored here, and only health is set,
            // unlike the game's model, which also fills the driven properties from the agent's
            // equipment and skills when the agent spawns.
            agent.HealthLimit = GetEffectiveMaxHealth(agent);
            agent.Health = agent.HealthLimit;
        }

        public override void InitializeMissionEquipment(Agent agent)
        {
        }

        // The driven speeds are worked out afresh on every update: an unchanged agent has the base 1.
        public override void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
            // Every driven speed here is a fixed 1 and the agent's skills, equipment and mount are
            // ignored, unlike the game's own DefaultAgentStatCalculateModel, which works these
            // multipliers out from the agent's skills, armour weight, weapons and horse on each
            // update.
            agentDrivenProperties.MaxSpeedMultiplier = 1f;
            agentDrivenProperties.CombatMaxSpeedMultiplier = 1f;
            agentDrivenProperties.SwingSpeedMultiplier = 1f;
            agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier = 1f;
            agentDrivenProperties.ReloadSpeed = 1f;
            agentDrivenProperties.MountSpeed = 1f;
            agentDrivenProperties.MountManeuver = 1f;
            agentDrivenProperties.MountChargeDamage = 1f;
        }

        public override float GetDifficultyModifier() => 1f;

        public override bool CanAgentRideMount(Agent agent, Agent targetMount) => agent != null && agent.IsHuman && targetMount != null && targetMount.IsMount && targetMount.RiderAgent == null;

        public override bool HasHeavyArmor(Agent agent) => false;

        public override float GetEffectiveMaxHealth(Agent agent) => agent.IsHuman && agent.Character != null ? agent.Character.MaxHitPoints : agent.HealthLimit;

        public override float GetEnvironmentSpeedFactor(Agent agent) => 1f;

        public override float GetWeaponInaccuracy(Agent agent, WeaponComponentData weapon, int weaponSkill) => Math.Max(0f, 1f - weaponSkill * 0.002f);

        public override float GetDetachmentCostMultiplierOfAgent(Agent agent, IDetachment detachment) => 1f;

        public override float GetInteractionDistance(Agent agent) => 1.5f;

        public override float GetMaxCameraZoom(Agent agent) => 1f;

        public override int GetEffectiveSkill(Agent agent, SkillObject skill) => agent?.Character != null && skill != null ? agent.Character.GetSkillValue(skill) : 0;

        public override int GetEffectiveSkillForWeapon(Agent agent, WeaponComponentData weapon) => GetEffectiveSkill(agent, weapon?.RelevantSkill);

        public override float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon) => 1f;

        public override float GetKnockBackResistance(Agent agent) => 0f;

        public override float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid) => 0f;

        public override float GetDismountResistance(Agent agent) => 0f;
    }

    public partial class DefaultAgentApplyDamageModel : AgentApplyDamageModel
    {
        public override float CalculateSailFireDamage(Agent attackerAgent, IShipOrigin shipOrigin, float baseDamage, bool damageFromShipMachine) => baseDamage;

        public override float CalculateHullFireDamage(float baseFireDamage, IShipOrigin shipOrigin) => baseFireDamage;

        public override bool CanWeaponDealSneakAttack(in AttackInformation attackInformation, WeaponComponentData weapon) => false;

        public override float ApplyDamageScaling(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage) => baseDamage;

        public override float ApplyDamageReductions(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage) => baseDamage;

        public override float ApplyGeneralDamageModifiers(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage) => baseDamage;

        public override void DecideMissileWeaponFlags(Agent attackerAgent, in MissionWeapon missileWeapon, ref WeaponFlags missileWeaponFlags)
        {
        }

        public override void CalculateDefendedBlowStunMultipliers(Agent attackerAgent, Agent defenderAgent, CombatCollisionResult collisionResult, WeaponComponentData attackerWeapon, WeaponComponentData defenderWeapon, ref float attackerStunPeriod, ref float defenderStunPeriod)
        {
        }

        public override float CalculateAlternativeAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, WeaponComponentData weapon) => 0f;

        public override bool IsDamageIgnored(in AttackInformation attackInformation, in AttackCollisionData collisionData) => false;

        public override void DecideWeaponCollisionReaction(in Blow registeredBlow, in AttackCollisionData collisionData, Agent attacker, Agent defender, in MissionWeapon attackerWeapon, bool isFatalHit, bool isShruggedOff, float momentumRemaining, out MeleeCollisionReaction colReaction)
        {
            colReaction = isFatalHit && momentumRemaining > 0f ? MeleeCollisionReaction.SlicedThrough : MeleeCollisionReaction.Bounced;
        }

        public override float CalculatePassiveAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage) => baseDamage;

        public override float CalculateRemainingMomentum(float originalMomentum, in Blow b, in AttackCollisionData collisionData, Agent attacker, Agent victim, in MissionWeapon attackerWeapon, bool isCrushThrough) => isCrushThrough ? originalMomentum : 0f;

        public override bool ShouldMissilePassThroughAfterShieldBreak(Agent attackerAgent, WeaponComponentData attackerWeapon) => false;

        public override float ApplyDamageAmplifications(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage) => baseDamage;

        public override float CalculateStaggerThresholdDamage(Agent defenderAgent, in Blow blow) => 10f;

        public override MeleeCollisionReaction DecidePassiveAttackCollisionReaction(Agent attacker, Agent defender, bool isFatalHit) => isFatalHit ? MeleeCollisionReaction.SlicedThrough : MeleeCollisionReaction.Bounced;

        public override float CalculateShieldDamage(in AttackInformation attackInformation, float baseDamage) => baseDamage;

        public override float GetDamageMultiplierForBodyPart(BoneBodyPartType bodyPart, DamageTypes type, bool isHuman, bool isMissile) => bodyPart == BoneBodyPartType.Head && isHuman ? 1.2f : 1f;

        public override bool CanWeaponIgnoreFriendlyFireChecks(WeaponComponentData weapon) => false;

        /// <summary>
        /// In this stub, these checks and the knock-back, knock-down, dismount and rearing
        /// decisions below always answer false, and the penetration values are always 0, whatever
        /// the weapon or blow. The game's model decides them from the weapon's flags and the blow's
        /// strength, so no blow here ever knocks back, knocks down, dismounts or rears.
        /// </summary>
        public override bool CanWeaponDismount(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => false;

        public override bool CanWeaponKnockback(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => false;

        public override bool CanWeaponKnockDown(Agent attackerAgent, Agent victimAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => false;

        public override bool DecideCrushedThrough(Agent attackerAgent, Agent defenderAgent, float totalAttackEnergy, Agent.UsageDirection attackDirection, StrikeType strikeType, WeaponComponentData defendItem, bool isPassiveUsageHit) => false;

        public override bool DecideAgentShrugOffBlow(Agent victimAgent, in AttackCollisionData collisionData, in Blow blow) => false;

        public override bool DecideAgentDismountedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow) => false;

        public override bool DecideAgentKnockedBackByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow) => false;

        public override bool DecideAgentKnockedDownByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow) => false;

        public override bool DecideMountRearedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow) => false;

        public override float GetDismountPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => 0f;

        public override float GetKnockBackPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => 0f;

        public override float GetKnockDownPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData) => 0f;

        public override float GetHorseChargePenetration() => 0f;
    }

    public partial class DefaultStrikeMagnitudeModel : StrikeMagnitudeCalculationModel
    {
        public override float CalculateStrikeMagnitudeForSwing(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float swingSpeed, float impactPointAsPercent, float extraLinearSpeed) => swingSpeed + extraLinearSpeed;

        public override float CalculateBaseBlowMagnitudeForPassiveUsage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float extraLinearSpeed) => extraLinearSpeed;

        public override float CalculateAdjustedArmorForBlow(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseArmor, BasicCharacterObject attackerCharacter, BasicCharacterObject attackerCaptainCharacter, BasicCharacterObject victimCharacter, BasicCharacterObject victimCaptainCharacter, WeaponComponentData weaponComponent) => baseArmor;

        public override float CalculateStrikeMagnitudeForUnarmedAttack(in AttackInformation attackInformation, in AttackCollisionData collisionData, float progressEffect, float momentumRemaining) => progressEffect * momentumRemaining;

        public override float CalculateStrikeMagnitudeForMissile(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float missileSpeed)
        {
            float baseSpeed = weapon.GetModifiedMissileSpeedForCurrentUsage();
            if (baseSpeed <= 0f)
            {
                baseSpeed = missileSpeed > 0f ? missileSpeed : 1f;
            }

            float ratio = missileSpeed / baseSpeed;
            return ratio * ratio * weapon.GetModifiedMissileDamageForCurrentUsage();
        }

        public override float CalculateStrikeMagnitudeForThrust(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float thrustSpeed, float extraLinearSpeed, bool isThrown = false) => thrustSpeed + extraLinearSpeed;

        public override float ComputeRawDamage(DamageTypes damageType, float magnitude, float armorEffectiveness, float absorbedDamageRatio) => Math.Max(0f, magnitude - armorEffectiveness) * (1f - absorbedDamageRatio);

        public override float GetBluntDamageFactorByDamageType(DamageTypes damageType) => 1f;

        public override float CalculateHorseArcheryFactor(BasicCharacterObject characterObject) => 1f;
    }

    public partial class DefaultBattleMoraleModel : BattleMoraleModel
    {
        public override (float, float) CalculateMaxMoraleChangeDueToAgentPanicked(Agent agent) => (-1f, 1f);

        public override (float, float) CalculateMaxMoraleChangeDueToAgentIncapacitated(Agent affectedAgent, AgentState affectedAgentState, Agent affectorAgent, in KillingBlow killingBlow) => (-1f, 1f);

        public override float CalculateMoraleChangeOnShipSunk(IShipOrigin shipOrigin) => -10f;

        public override float CalculateMoraleOnRamming(Agent agent, IShipOrigin rammingShip, IShipOrigin rammedShip) => 0f;

        public override float CalculateMoraleOnShipsConnected(Agent agent, IShipOrigin ownerShip, IShipOrigin targetShip) => 0f;

        public override float CalculateMoraleChangeToCharacter(Agent agent, float maxMoraleChange) => maxMoraleChange;

        public override float GetEffectiveInitialMorale(Agent agent, float baseMorale) => baseMorale;

        public override bool CanPanicDueToMorale(Agent agent) => agent != null && agent.IsHuman && !agent.IsHero && !agent.IsPlayerUnit;

        public override float CalculateCasualtiesFactor(BattleSideEnum battleSide) => 1f;

        public override float GetAverageMorale(Formation formation)
        {
            if (formation == null || formation.CountOfUnits == 0)
            {
                return 0f;
            }

            return formation.Units.Average(u => u.CommonAIComponent?.Morale ?? 0f);
        }
    }

    public static partial class DefaultMissionModels
    {
        public static IEnumerable<GameModel> All()
        {
            yield return new DefaultAgentStatCalculateModel();
            yield return new DefaultAgentApplyDamageModel();
            yield return new DefaultStrikeMagnitudeModel();
            yield return new DefaultBattleMoraleModel();
        }
    }

    // Answers each battle model kind with the last model of that kind that the game starter
    // holds, as the host does once the modules have added theirs.
    public partial class MissionGameModels
    {
        private static readonly MissionGameModels _defaults = new MissionGameModels(DefaultMissionModels.All().ToList());

        private readonly IEnumerable<GameModel> _models;

        public MissionGameModels(IEnumerable<GameModel> models)
        {
            _models = models;
        }

        public static MissionGameModels Current
        {
            get
            {
                IEnumerable<GameModel> models = Game.Current?.Starter?.Models;
                return models != null ? new MissionGameModels(models) : _defaults;
            }
        }

        public AgentStatCalculateModel AgentStatCalculateModel => Last<AgentStatCalculateModel>();

        public AgentApplyDamageModel AgentApplyDamageModel => Last<AgentApplyDamageModel>();

        public StrikeMagnitudeCalculationModel StrikeMagnitudeCalculationModel => Last<StrikeMagnitudeCalculationModel>();

        public BattleMoraleModel BattleMoraleModel => Last<BattleMoraleModel>();

        private T Last<T>() where T : GameModel => _models.OfType<T>().LastOrDefault() ?? _defaults._models.OfType<T>().LastOrDefault();
    }
}

namespace TaleWorlds.MountAndBlade.ComponentInterfaces
{
    public abstract partial class AgentApplyDamageModel : GameModel
    {
        public abstract float CalculateSailFireDamage(Agent attackerAgent, IShipOrigin shipOrigin, float baseDamage, bool damageFromShipMachine);

        public abstract float CalculateHullFireDamage(float baseFireDamage, IShipOrigin shipOrigin);

        public abstract bool CanWeaponDealSneakAttack(in AttackInformation attackInformation, WeaponComponentData weapon);

        public abstract float ApplyDamageScaling(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage);

        public abstract float ApplyDamageReductions(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage);

        public abstract float ApplyGeneralDamageModifiers(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage);

        public abstract void DecideMissileWeaponFlags(Agent attackerAgent, in MissionWeapon missileWeapon, ref WeaponFlags missileWeaponFlags);

        public abstract void CalculateDefendedBlowStunMultipliers(Agent attackerAgent, Agent defenderAgent, CombatCollisionResult collisionResult, WeaponComponentData attackerWeapon, WeaponComponentData defenderWeapon, ref float attackerStunPeriod, ref float defenderStunPeriod);

        public abstract float CalculateAlternativeAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, WeaponComponentData weapon);

        public abstract bool IsDamageIgnored(in AttackInformation attackInformation, in AttackCollisionData collisionData);

        public abstract void DecideWeaponCollisionReaction(in Blow registeredBlow, in AttackCollisionData collisionData, Agent attacker, Agent defender, in MissionWeapon attackerWeapon, bool isFatalHit, bool isShruggedOff, float momentumRemaining, out MeleeCollisionReaction colReaction);

        public abstract float CalculatePassiveAttackDamage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage);

        public abstract float CalculateRemainingMomentum(float originalMomentum, in Blow b, in AttackCollisionData collisionData, Agent attacker, Agent victim, in MissionWeapon attackerWeapon, bool isCrushThrough);

        public abstract bool ShouldMissilePassThroughAfterShieldBreak(Agent attackerAgent, WeaponComponentData attackerWeapon);

        public abstract float ApplyDamageAmplifications(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseDamage);

        public abstract float CalculateStaggerThresholdDamage(Agent defenderAgent, in Blow blow);

        public abstract MeleeCollisionReaction DecidePassiveAttackCollisionReaction(Agent attacker, Agent defender, bool isFatalHit);

        public abstract float CalculateShieldDamage(in AttackInformation attackInformation, float baseDamage);

        public abstract float GetDamageMultiplierForBodyPart(BoneBodyPartType bodyPart, DamageTypes type, bool isHuman, bool isMissile);

        public abstract bool CanWeaponIgnoreFriendlyFireChecks(WeaponComponentData weapon);

        public abstract bool CanWeaponDismount(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract bool CanWeaponKnockback(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract bool CanWeaponKnockDown(Agent attackerAgent, Agent victimAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract bool DecideCrushedThrough(Agent attackerAgent, Agent defenderAgent, float totalAttackEnergy, Agent.UsageDirection attackDirection, StrikeType strikeType, WeaponComponentData defendItem, bool isPassiveUsageHit);

        public abstract bool DecideAgentShrugOffBlow(Agent victimAgent, in AttackCollisionData collisionData, in Blow blow);

        public abstract bool DecideAgentDismountedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow);

        public abstract bool DecideAgentKnockedBackByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow);

        public abstract bool DecideAgentKnockedDownByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow);

        public abstract bool DecideMountRearedByBlow(Agent attackerAgent, Agent victimAgent, in AttackCollisionData collisionData, WeaponComponentData attackerWeapon, in Blow blow);

        public abstract float GetDismountPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract float GetKnockBackPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract float GetKnockDownPenetration(Agent attackerAgent, WeaponComponentData attackerWeapon, in Blow blow, in AttackCollisionData collisionData);

        public abstract float GetHorseChargePenetration();
    }

    public abstract partial class StrikeMagnitudeCalculationModel : GameModel
    {
        public abstract float CalculateStrikeMagnitudeForSwing(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float swingSpeed, float impactPointAsPercent, float extraLinearSpeed);

        public abstract float CalculateBaseBlowMagnitudeForPassiveUsage(in AttackInformation attackInformation, in AttackCollisionData collisionData, float extraLinearSpeed);

        public abstract float CalculateAdjustedArmorForBlow(in AttackInformation attackInformation, in AttackCollisionData collisionData, float baseArmor, BasicCharacterObject attackerCharacter, BasicCharacterObject attackerCaptainCharacter, BasicCharacterObject victimCharacter, BasicCharacterObject victimCaptainCharacter, WeaponComponentData weaponComponent);

        public abstract float CalculateStrikeMagnitudeForUnarmedAttack(in AttackInformation attackInformation, in AttackCollisionData collisionData, float progressEffect, float momentumRemaining);

        public abstract float CalculateStrikeMagnitudeForMissile(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float missileSpeed);

        public abstract float CalculateStrikeMagnitudeForThrust(in AttackInformation attackInformation, in AttackCollisionData collisionData, in MissionWeapon weapon, float thrustSpeed, float extraLinearSpeed, bool isThrown = false);

        public abstract float ComputeRawDamage(DamageTypes damageType, float magnitude, float armorEffectiveness, float absorbedDamageRatio);

        public abstract float GetBluntDamageFactorByDamageType(DamageTypes damageType);

        public abstract float CalculateHorseArcheryFactor(BasicCharacterObject characterObject);
    }

    public abstract partial class BattleMoraleModel : GameModel
    {
        public abstract (float, float) CalculateMaxMoraleChangeDueToAgentPanicked(Agent agent);

        public abstract (float, float) CalculateMaxMoraleChangeDueToAgentIncapacitated(Agent affectedAgent, AgentState affectedAgentState, Agent affectorAgent, in KillingBlow killingBlow);

        public abstract float CalculateMoraleChangeOnShipSunk(IShipOrigin shipOrigin);

        public abstract float CalculateMoraleOnRamming(Agent agent, IShipOrigin rammingShip, IShipOrigin rammedShip);

        public abstract float CalculateMoraleOnShipsConnected(Agent agent, IShipOrigin ownerShip, IShipOrigin targetShip);

        public abstract float CalculateMoraleChangeToCharacter(Agent agent, float maxMoraleChange);

        public abstract float GetEffectiveInitialMorale(Agent agent, float baseMorale);

        public abstract bool CanPanicDueToMorale(Agent agent);

        public abstract float CalculateCasualtiesFactor(BattleSideEnum battleSide);

        public abstract float GetAverageMorale(Formation formation);
    }
}
