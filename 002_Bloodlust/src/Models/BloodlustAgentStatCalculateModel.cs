/*
 * Wraps an earlier agent stat model, forwards most calls to it, and then adjusts health, armor,
 * skill and movement. InitializeAgentStats lets the inner model set spawn stats first and then
 * takes one of three paths. Human heroes may lose a health bonus when the hero buff is limited to
 * the player's team. Mounts may gain health from their hero rider's mount kills. Non-hero humans
 * may get health and armor changes from MissionHelper. UpdateAgentStats and GetEffectiveSkill
 * follow the same order: inner result first, then this class's change.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.models
{
    public class BloodlustAgentStatCalculateModel : AgentStatCalculateModel
    {
        /// <summary>
        /// Every override calls the wrapped model first or only, so it must be set before any stat
        /// is computed.
        /// </summary>
        private readonly AgentStatCalculateModel _previousModel;

        public override float GetEquipmentStealthBonus(Agent agent)
        {
            return this._previousModel.GetEquipmentStealthBonus(agent);
        }

        public override float GetSneakAttackMultiplier(Agent agent, WeaponComponentData weapon)
        {
            return this._previousModel.GetSneakAttackMultiplier(agent, weapon);
        }

        public override float GetBreatheHoldMaxDuration(Agent agent, float baseBreatheHoldMaxDuration)
        {
            return this._previousModel.GetBreatheHoldMaxDuration(agent, baseBreatheHoldMaxDuration);
        }

        public BloodlustAgentStatCalculateModel(AgentStatCalculateModel previousModel)
        {
            this._previousModel = previousModel;
        }

        public override void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData)
        {
            // The inner model runs first, so the changes below start from its HealthLimit and
            // properties instead of being overwritten by it.
            this._previousModel.InitializeAgentStats(agent, spawnEquipment, agentDrivenProperties, agentBuildData);
            // The branches are exclusive: human heroes, then any non-human agent, then non-hero
            // humans when the setting is on.
            if (agent.IsHero && agent.IsHuman)
            {
                RemoveHeroHealthBuffWhenTeamLimited(agent);
            } else if (!agent.IsHuman)
            {
                if (BloodLustSettings.Instance.EnableMountIncrease)
                {
                    Agent rider = agent.RiderAgent;
                    // Only a hero rider that passes IsApplicableHeroForBuff counts. A zero or
                    // negative kills-per-point setting skips the bonus, which also keeps the
                    // division below from dividing by zero.
                    if (rider != null && rider.IsHero 
                        && Helper.IsApplicableHeroForBuff(rider) 
                        && BloodLustSettings.Instance.MountHealthLimitNeedKill > 0)
                    {
                        Hero hero = Helper.GetHero(rider);
                        int mountKillCount = MissionHelper.GetMountKillForHero(hero);
                        // Integer division: 25 mount kills with 10 needed per point adds 2 to
                        // HealthLimit, and fewer kills than the setting add nothing.
                        agent.HealthLimit += mountKillCount / BloodLustSettings.Instance.MountHealthLimitNeedKill;
                        // Health is raised together with the limit so the mount starts at full
                        // health.
                        agent.Health = agent.HealthLimit;
                    }
                }
            }
            else if (BloodSoliderSettings.Instance.EnableSoliderDead && agent.IsHuman && !agent.IsHero)
            {
                bool isFriendSolider = MissionHelper.IsFriendSolider(agent);
                bool isEnemySolider = MissionHelper.IsEnemySolider(agent);
                // The friend and enemy flags are computed once and passed to both the health and
                // the armor update, so both updates use the same classification.
                agent.HealthLimit = MissionHelper.UpdatedHealthLimit(agent, isFriendSolider, isEnemySolider, agent.HealthLimit);
                MissionHelper.UpdateArmor(agent, ref agentDrivenProperties, isFriendSolider, isEnemySolider);
                agent.Health = agent.HealthLimit;
            }
        }


        /// <summary>
        /// Takes a hero's health bonus back off when the buff is restricted to the player's team
        /// and this hero is not on it. Otherwise it leaves the agent alone.
        /// </summary>
        private static void RemoveHeroHealthBuffWhenTeamLimited(Agent agent)
        {
            if (!BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam
                || Helper.IsOnPlayerTeam(agent))
            {
                return;
            }

            float bonus = MissionHelper.GetHeroHealthLimitBonus(Helper.GetHero(agent));
            if (bonus <= 0f)
            {
                return;
            }

            // The limit is floored at 1, so a limit of 150 with a bonus of 200 becomes 1, not -50.
            // Health is then clamped so it cannot exceed the new limit.
            agent.HealthLimit = Math.Max(1f, agent.HealthLimit - bonus);
            agent.Health = Math.Min(agent.Health, agent.HealthLimit);
        }

        public override void InitializeMissionEquipment(Agent agent)
        {
            _previousModel.InitializeMissionEquipment(agent);
        }

        public override void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
            // The limits below work on the properties the inner model has just set.
            _previousModel.UpdateAgentStats(agent, agentDrivenProperties);

            // Humans get the speed and attack-speed limits; every other agent gets the mount speed
            // and maneuver limits.
            if (agent.IsHuman)
            {
                // 限制速度
                MissionHelper.UpdateSpeedStatus(agent, ref agentDrivenProperties);
                MissionHelper.LimitAttackSpeed(agent,  ref agentDrivenProperties);
            }
            else
            {
                MissionHelper.UpdateMountSpeedStatus(agent, agentDrivenProperties);
                MissionHelper.LimitMountManeuver(agent,  ref agentDrivenProperties);
            }
        }

        public override float GetDifficultyModifier()
        {
            return _previousModel.GetDifficultyModifier();
        }

        public override bool CanAgentRideMount(Agent agent, Agent targetMount)
        {
            return _previousModel.CanAgentRideMount(agent, targetMount);
        }

        public override bool HasHeavyArmor(Agent agent)
        {
            return _previousModel.HasHeavyArmor(agent);
        }

        public override float GetEffectiveMaxHealth(Agent agent)
        {
            float result = _previousModel.GetEffectiveMaxHealth(agent);

            return result;
        }

        public override float GetEnvironmentSpeedFactor(Agent agent)
        {
            return _previousModel.GetEnvironmentSpeedFactor(agent);
        }

        public override float GetWeaponInaccuracy(Agent agent, WeaponComponentData weapon, int weaponSkill)
        {
            return _previousModel.GetWeaponInaccuracy(agent, weapon, weaponSkill);
        }

        public override float GetDetachmentCostMultiplierOfAgent(Agent agent, IDetachment detachment)
        {
            return _previousModel.GetDetachmentCostMultiplierOfAgent(agent, detachment);
        }

        public override float GetInteractionDistance(Agent agent)
        {
            return _previousModel.GetInteractionDistance(agent);
        }

        public override float GetMaxCameraZoom(Agent agent)
        {
            return _previousModel.GetMaxCameraZoom(agent);
        }

        public override int GetEffectiveSkill(Agent agent, SkillObject skill)
        {
            int result = _previousModel.GetEffectiveSkill(agent, skill);
            // Heroes, non-humans, and every agent when EnableSoliderDead is off keep the inner
            // skill. Only non-hero humans go through GetUpdatedSkill.
            if (!BloodSoliderSettings.Instance.EnableSoliderDead || agent.IsHero || !agent.IsHuman) return result;
            result = MissionHelper.GetUpdatedSkill(agent, result);
            return result;
        }

        public override int GetEffectiveSkillForWeapon(Agent agent, WeaponComponentData weapon)
        {
            return _previousModel.GetEffectiveSkillForWeapon(agent, weapon);
        }

        public override float GetWeaponDamageMultiplier(Agent agent, WeaponComponentData weapon)
        {
            return _previousModel.GetWeaponDamageMultiplier(agent, weapon);
        }

        public override float GetKnockBackResistance(Agent agent)
        {
            return _previousModel.GetKnockBackResistance(agent);
        }

        public override float GetKnockDownResistance(Agent agent, StrikeType strikeType = StrikeType.Invalid)
        {
            return _previousModel.GetKnockDownResistance(agent, strikeType);
        }

        public override float GetDismountResistance(Agent agent)
        {
            return _previousModel.GetDismountResistance(agent);
        }

        public override string GetMissionDebugInfoForAgent(Agent agent)
        {
            return _previousModel.GetMissionDebugInfoForAgent(agent);
        }

    }
}
