/*
 * Wraps the previously registered agent stat model and forwards every call to it, changing only a
 * few results. At agent spawn it first lets the wrapped model set up stats and then adjusts
 * health. Human heroes may lose their kill-based health buff when that buff is limited to the
 * player's team, mounts of eligible heroes gain health from kills, and ordinary soldiers get a
 * health limit from MissionHelper. On each stat update the wrapped model runs first, then speed
 * and attack or maneuver limits are applied. The effective skill of ordinary soldiers is adjusted
 * in the same way.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using NetworkMessages.FromClient;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.models
{
    public class BloodlustAgentStatCalculateModel : AgentStatCalculateModel
    {
        /// <summary>
        /// The model this one replaced. Every override calls it first or returns its value
        /// unchanged, so the earlier logic in the chain still runs.
        /// </summary>
        private readonly AgentStatCalculateModel _previousModel;

        public override float GetEquipmentStealthBonus(Agent agent)
        {
            return _previousModel.GetEquipmentStealthBonus(agent);
        }

        public override float GetSneakAttackMultiplier(Agent agent, WeaponComponentData weapon)
        {
            return _previousModel.GetSneakAttackMultiplier(agent, weapon);
        }

        public override float GetBreatheHoldMaxDuration(Agent agent, float baseBreatheHoldMaxDuration)
        {
            return _previousModel.GetBreatheHoldMaxDuration(agent, baseBreatheHoldMaxDuration);
        }

        public BloodlustAgentStatCalculateModel(AgentStatCalculateModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override void InitializeAgentStats(Agent agent, Equipment spawnEquipment, AgentDrivenProperties agentDrivenProperties, AgentBuildData agentBuildData)
        {
            // Runs the wrapped model first so that HealthLimit and Health hold their base values
            // before the adjustments below change them.
            _previousModel.InitializeAgentStats(agent, spawnEquipment, agentDrivenProperties, agentBuildData);

           

            // Human heroes get only the team-limit check, and the return keeps them out of the
            // mount and soldier branches.
            if (agent.IsHero && agent.IsHuman)
            {
                RemoveHeroHealthBuffWhenTeamLimited(agent);
                return;
            }

           

            // Non-human agents are treated as mounts. The bonus is read from the rider, so a
            // riderless mount keeps its base health.
            if (!agent.IsHuman)
            {
                if (BloodLustSettings.Instance.EnableMountIncrease)
                {
                    var hero = agent.RiderAgent;
                    // The threshold must be positive because it divides the kill count below.
                    if (hero is not null && hero.IsHero && hero.IsApplicableHeroForBuff()
                        && BloodLustSettings.Instance.MountHealthLimitNeedKill > 0)
                    {
                        var hero1 = hero.GetHero();
                        var killCountForHero = MissionHelper.GetMountKillForHero(hero1);
                        // Each full step of MountHealthLimitNeedKill mount kills adds to the
                        // limit. If both values are integers, 25 kills with a threshold of 10 add
                        // 2. Health is then set to the new limit so the mount spawns at full
                        // health.
                        agent.HealthLimit += (killCountForHero / BloodLustSettings.Instance.MountHealthLimitNeedKill);
                        agent.Health = agent.HealthLimit;
                    }
                }

                return;
            }

            if (BloodSoliderSettings.Instance.EnableSoliderDead &&
                agent.IsHuman && !agent.IsHero)
            {
                // The friend and enemy flags are passed to MissionHelper to derive the soldier's
                // new health limit. Health is reset to that limit so the soldier starts full.
                var isFriendSolider = MissionHelper.IsFriendSolider(agent);
                var isEnemySolider = MissionHelper.IsEnemySolider(agent);

                agent.HealthLimit = MissionHelper.UpdatedHealthLimit(agent, isFriendSolider, isEnemySolider, agent.HealthLimit);
                agent.Health = agent.HealthLimit;
            }
        }

        /// <summary>
        /// Removes a hero's kill-based health bonus when HeroBuffOnlyPlayerTeam is on and the hero
        /// is not on the player's team. When the setting is off, or the hero is on the player's
        /// team, it leaves the stats alone.
        /// </summary>
        private static void RemoveHeroHealthBuffWhenTeamLimited(Agent agent)
        {
            if (!BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam || agent.IsOnPlayerTeam())
            {
                return;
            }

            float heroBuff = MissionHelper.GetHeroHealthLimitBonus(agent.GetHero());
            // A bonus of zero or less leaves nothing to remove.
            if (heroBuff <= 0f)
            {
                return;
            }

            // The limit is floored at 1 and Health is clamped to it. A limit of 150 with a bonus
            // of 60 gives 90, and health of 150 drops to 90. A bonus of 200 gives a limit of 1,
            // not a negative one.
            agent.HealthLimit = Math.Max(1f, agent.HealthLimit - heroBuff);
            agent.Health = Math.Min(agent.Health, agent.HealthLimit);
        }

        public override void InitializeMissionEquipment(Agent agent)
        {
            _previousModel.InitializeMissionEquipment(agent);
        }

        public override void UpdateAgentStats(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
            // The wrapped model computes the properties first, so the helpers below work on values
            // that are already filled in.
            _previousModel.UpdateAgentStats(agent, agentDrivenProperties);
            // Humans get speed and attack speed limits, and mounts get speed and maneuver limits.
            if (agent.IsHuman)
            {
                MissionHelper.UpdateSpeedStatus(agent, ref agentDrivenProperties);
                MissionHelper.LimitAttackSpeed(agent, ref agentDrivenProperties);
            }
            else
            {
                MissionHelper.UpdateMountSpeedStatus(agent, agentDrivenProperties);
                MissionHelper.LimitMountManeuver(agent, ref agentDrivenProperties);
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

        /// <summary>
        /// Returns the wrapped model's value unchanged. Health changes are made in
        /// InitializeAgentStats instead.
        /// </summary>
        public override float GetEffectiveMaxHealth(Agent agent)
        {
            var originalHealth = _previousModel.GetEffectiveMaxHealth(agent);
            return originalHealth;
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

        /// <summary>
        /// Only non-hero humans are changed, and only while EnableSoliderDead is on. Heroes and
        /// mounts, and every agent when the setting is off, get the wrapped model's value.
        /// </summary>
        public override int GetEffectiveSkill(Agent agent, SkillObject skill)
        {
            // 获取原始技能值
            var originalSkill = _previousModel.GetEffectiveSkill(agent, skill);

            //  skip not applicable case
            if (!BloodSoliderSettings.Instance.EnableSoliderDead || agent.IsHero 
                || !agent.IsHuman)
                return originalSkill;

            // 根据特定条件修改技能值
            originalSkill = MissionHelper.GetUpdatedSkill(agent, originalSkill);

            return originalSkill;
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
