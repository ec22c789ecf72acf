/*
 * Routes mission callbacks to BloodEventManager event groups, depending on whether the agents
 * involved are heroes, soldiers or enemies. Agent creation, hits and removals each choose a group
 * through Helper and MissionHelper checks. Most dispatches go through
 * ExceptionUtil.CatchException. When a setting is on, the end of deployment also orders enemy
 * formations to charge, and mission creation clears the shared MissionHelper.MountAgentStatus.
 */
using BloodLust.events;
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    public class BloodlustMissionLogic : MissionLogic
    {
        public override void OnAgentBuild(Agent agent, Banner banner)
        {
            // Heroes return after their creation events, so they never also receive the soldier
            // creation events.
            if (Helper.IsHero(agent))
            {
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllCreatedEvents, agent);
                return;
            }
            if (MissionHelper.IsSolider(agent))
            {
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllSoliderCreatedEvents, agent);
            }
        }

        public override void OnDeploymentFinished()
        {
            if (BloodSoliderSettings.Instance.EnemyChargeAfterDeployment)
            {
                foreach (var formation in Mission.Current.PlayerEnemyTeam.FormationsIncludingEmpty)
                {
                    // Empty formations are skipped, and only formations with units get the charge
                    // order.
                    if (formation.CountOfUnits > 0)
                    {
                        formation.SetMovementOrder(MovementOrder.MovementOrderCharge);
                    }
                }
            }
        }

        public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent,in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            // Only hits dealt by a hero dispatch events. Exceptions are caught here, and only
            // their stack trace is logged.
            if (Helper.IsHero(affectorAgent))
            {
                try
                {
                    BloodEventManager.ExecuteAllHitEvents(affectedAgent, affectorAgent,in affectorWeapon,in blow,in attackCollisionData);
                }
                catch (Exception e)
                {
                    Log.ErrorMessage(e.StackTrace);
                }

            }
        }

        public override void OnCreated()
        {
            // MountAgentStatus is reached through the type, so it is shared state and is emptied
            // when each mission is created.
            MissionHelper.MountAgentStatus.Clear();
        }


        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            // Removals with no known killer, or with the agent as its own killer, fire no events.
            if (affectorAgent == null||affectedAgent==null)
            {
                return;
            }
            if (affectorAgent == affectedAgent)
            {
                return;
            }
            // The four checks are independent, so one removal can fire several groups. For
            // example, a hero killing an enemy human can reach the hero-kill check and the
            // soldier-kill check.
            if (Helper.IsEnemy(affectedAgent, affectorAgent) && Helper.IsHero(affectorAgent))
            {
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllHeroKillEvents, affectorAgent, affectedAgent, killingBlow);
            }
            if (Helper.IsEnemy(affectedAgent, affectorAgent) && Helper.IsApplicableHeroForBuff(affectorAgent))
            {
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllKillEvents, affectorAgent, affectedAgent, killingBlow);
            }
            if (Helper.IsHero(affectedAgent) && Helper.isSolider(affectorAgent))
            {
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllHeroDefeatedEvents, affectorAgent, affectedAgent);
            }
            if (affectorAgent.IsHuman && affectedAgent.IsHuman)
            {
                // Unlike the other calls, this one passes the victim before the killer.
                ExceptionUtil.CatchException(BloodEventManager.ExecuteAllSoliderKillEvents, affectedAgent, affectorAgent,killingBlow);
            }

        }

    }
}
