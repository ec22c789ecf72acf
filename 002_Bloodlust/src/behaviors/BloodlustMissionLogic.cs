/*
 * Routes mission callbacks to the BloodEventManager event lists. The list is chosen by whether the
 * agents involved are heroes, soldiers, enemies or humans. Agent creation, hits and removals are
 * each checked against these roles, and one removal can run several lists in turn. Each call goes
 * through ExceptionUtil.CatchException or a try block. The mount status table in MissionHelper is
 * emptied when the logic is created.
 */
using BloodLust.events;
using BloodLust.helpers;
using Bloodlust.Patches;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.behaviors
{
    public class BloodlustMissionLogic : MissionLogic
    {
        public override void OnAgentBuild(Agent agent, Banner banner)
        {
            // Heroes are checked first, so an agent that would pass both tests only gets the hero
            // creation events.
            if (Helper.IsHero(agent))
            {
                Action<Agent> eventAction = BloodEventManager.ExecuteAllCreatedEvents;
                ExceptionUtil.CatchException(eventAction, agent);
            }
            else if (MissionHelper.IsSolider(agent))
            {
                Action<Agent> eventAction2 = BloodEventManager.ExecuteAllSoliderCreatedEvents;
                ExceptionUtil.CatchException(eventAction2, agent);
            }
        }

        public override void OnDeploymentFinished()
        {
            // Apply initial charge at battle start
            Bloodlust.Patches.EnemyChargePatch.ApplyInitialCharge(TaleWorlds.MountAndBlade.Mission.Current);
        }

        public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            // Only hits dealt by a hero run the hit events. An exception they throw is written to
            // the log as its stack trace, and the hit callback returns normally.
            if (Helper.IsHero(affectorAgent))
            {
                try
                {
                    BloodEventManager.ExecuteAllHitEvents(affectedAgent, affectorAgent, affectorWeapon, blow, attackCollisionData);
                }
                catch (Exception ex)
                {
                    Log.ErrorMessage(ex.StackTrace);
                }
            }

        }

        public override void OnCreated()
        {
            // clear old data
            MissionHelper.MountAgentStatus.Clear();
        }

        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            // Removals with no killer, or where an agent removed itself, run no events. The checks
            // below are independent, so a hero killing a human enemy can run the hero kill, kill
            // and soldier kill lists for the same removal.
            if(affectorAgent == null || affectedAgent == null || affectorAgent == affectedAgent) return;

            // Enemy killed by hero
            if (Helper.IsEnemy(affectedAgent, affectorAgent) && Helper.IsHero(affectorAgent))
            {
                Action<Agent, Agent, KillingBlow> eventAction = BloodEventManager.ExecuteAllHeroKillEvents;
                ExceptionUtil.CatchException(eventAction, affectorAgent, affectedAgent, killingBlow);
            }
  
            // Enemy killed by buffed hero
            if (Helper.IsEnemy(affectedAgent, affectorAgent) && Helper.IsApplicableHeroForBuff(affectorAgent))
            {
                Action<Agent, Agent, KillingBlow> eventAction = BloodEventManager.ExecuteAllKillEvents;
                ExceptionUtil.CatchException(eventAction, affectorAgent, affectedAgent, killingBlow);
            }

            // Player Hero Dead
            if (Helper.IsHero(affectedAgent) && Helper.isSolider(affectorAgent))
            {
                Action<Agent, Agent> eventAction = BloodEventManager.ExecuteAllHeroDefeatedEvents;
                ExceptionUtil.CatchException(eventAction, affectorAgent, affectedAgent);
            }

            // Runs for any human-on-human removal, whatever the sides, with the removed agent
            // passed first.
            if(affectorAgent.IsHuman && affectedAgent.IsHuman)
            {
                Action<Agent, Agent, KillingBlow> eventAction = BloodEventManager.ExecuteAllSoliderKillEvents;
                ExceptionUtil.CatchException(eventAction, affectedAgent, affectorAgent, killingBlow);
            }
        }
    }
}
