/*
 * Wraps the previous battle morale model and forwards every call to it, except where the
 * EnemyNoRunning setting stops morale loss and panic. While that setting is on, an agent being
 * killed or knocked out causes no morale change. No agent may panic from low morale either. Ship,
 * ramming and formation morale queries always pass straight through.
 */
using BloodLust.mcm;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace BloodLust.models
{
    public class BloodlustBattleMoraleModel : BattleMoraleModel
    {
        /// <summary>
        /// The model this one replaced. Every call that has no setting check goes straight to it.
        /// </summary>
        private readonly BattleMoraleModel _previousModel;

        public BloodlustBattleMoraleModel(BattleMoraleModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override (float, float) CalculateMaxMoraleChangeDueToAgentPanicked(Agent agent)
        {
            return _previousModel.CalculateMaxMoraleChangeDueToAgentPanicked(agent);
        }

        public override (float, float) CalculateMaxMoraleChangeDueToAgentIncapacitated(Agent affectedAgent, 
            AgentState affectedAgentState, 
            Agent affectorAgent, in KillingBlow killingBlow)
        {
            // This check does not look at the affected agent's side. The zero change therefore
            // applies to casualties on both sides, and the wrapped model is not consulted at all.
            if(BloodSoliderSettings.Instance.EnemyNoRunning) return (0f, 0f);

            return _previousModel.CalculateMaxMoraleChangeDueToAgentIncapacitated(affectedAgent, 
                affectedAgentState, affectorAgent, in killingBlow);
        }

        public override float CalculateMoraleChangeOnShipSunk(IShipOrigin shipOrigin)
        {
            return _previousModel.CalculateMoraleChangeOnShipSunk(shipOrigin);
        }

        public override float CalculateMoraleOnRamming(Agent agent, IShipOrigin rammingShip, 
            IShipOrigin rammedShip)
        {
            return _previousModel.CalculateMoraleOnRamming(agent, rammingShip, rammedShip);
        }

        public override float CalculateMoraleOnShipsConnected(Agent agent, IShipOrigin ownerShip, 
            IShipOrigin targetShip)
        {
            return _previousModel.CalculateMoraleOnShipsConnected(agent, ownerShip, targetShip);
        }

        public override float CalculateMoraleChangeToCharacter(Agent agent, float maxMoraleChange)
        {
            return _previousModel.CalculateMoraleChangeToCharacter(agent, maxMoraleChange);
        }

        public override float GetEffectiveInitialMorale(Agent agent, float baseMorale)
        {
            return _previousModel.GetEffectiveInitialMorale(agent, baseMorale);
        }

        public override bool CanPanicDueToMorale(Agent agent)
        {
            // Like the incapacitation override, this ignores the agent's side. With the setting
            // on, every agent is kept from panicking before the wrapped model is asked.
            if (BloodSoliderSettings.Instance.EnemyNoRunning) return false;

            return _previousModel.CanPanicDueToMorale(agent);
        }

        public override float CalculateCasualtiesFactor(BattleSideEnum battleSide)
        {
            return _previousModel.CalculateCasualtiesFactor(battleSide);
        }

        public override float GetAverageMorale(Formation formation)
        {
            return _previousModel.GetAverageMorale(formation);
        }
    }
}
