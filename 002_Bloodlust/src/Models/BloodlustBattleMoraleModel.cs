/*
 * Wraps an earlier battle morale model and forwards every morale calculation to it unchanged
 * except the panic check. CanPanicDueToMorale first asks NoRetreatPatch.ShouldPreventRetreat about
 * the agent. A true answer keeps the agent from panicking whatever the inner model would say; only
 * otherwise is the inner model asked.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;

namespace BloodLust.models
{
    public class BloodlustBattleMoraleModel : BattleMoraleModel
    {
        /// <summary>
        /// The wrapped model, set in the constructor and used by every override.
        /// </summary>
        private readonly BattleMoraleModel _previousModel;

        public BloodlustBattleMoraleModel(BattleMoraleModel previousModel)
        {
            _previousModel = previousModel;
        }

        /// <summary>
        /// The morale pair comes straight from the inner model; nothing here changes how much
        /// morale a panic costs.
        /// </summary>
        public override (float, float) CalculateMaxMoraleChangeDueToAgentPanicked(Agent agent)
        {
            return _previousModel.CalculateMaxMoraleChangeDueToAgentPanicked(agent);
        }

        public override (float, float) CalculateMaxMoraleChangeDueToAgentIncapacitated(Agent affectedAgent, AgentState affectedAgentState, Agent affectorAgent, in KillingBlow killingBlow)
        {
            return _previousModel.CalculateMaxMoraleChangeDueToAgentIncapacitated(affectedAgent, affectedAgentState, affectorAgent, in killingBlow);
        }

        public override float CalculateMoraleChangeOnShipSunk(IShipOrigin shipOrigin)
        {
            return _previousModel.CalculateMoraleChangeOnShipSunk(shipOrigin);
        }

        public override float CalculateMoraleOnRamming(Agent agent, IShipOrigin rammingShip, IShipOrigin rammedShip)
        {
            return _previousModel.CalculateMoraleOnRamming(agent, rammingShip, rammedShip);
        }

        public override float CalculateMoraleOnShipsConnected(Agent agent, IShipOrigin ownerShip, IShipOrigin targetShip)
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
            // This is checked before the inner model so the retreat rule wins. When it returns
            // true, the inner CanPanicDueToMorale is never called.
            if (Bloodlust.Patches.NoRetreatPatch.ShouldPreventRetreat(agent))
            {
                return false;
            }

            return _previousModel.CanPanicDueToMorale(agent);
        }

        public override float CalculateCasualtiesFactor(BattleSideEnum battleSide)
        {
            // The casualty factor is the inner model's; retreat prevention does not alter it.
            return _previousModel.CalculateCasualtiesFactor(battleSide);
        }

        public override float GetAverageMorale(Formation formation)
        {
            return _previousModel.GetAverageMorale(formation);
        }
    }
}
