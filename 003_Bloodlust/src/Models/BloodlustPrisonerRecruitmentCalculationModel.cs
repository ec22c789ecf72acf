/*
 * Wraps the previously registered prisoner recruitment model and forwards every call to it
 * unchanged, except the hourly conformity change, which gains an extra bonus for the player's own
 * party. The bonus grows with the player hero's kill count from MissionHelper and is scaled down
 * by the PrisonerJoinRate setting. It is added as a separately labelled entry, so the explanation
 * of the value shows where the bonus came from.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace BloodLust.models
{
    public class BloodlustPrisonerRecruitmentCalculationModel : PrisonerRecruitmentCalculationModel
    {
        private readonly PrisonerRecruitmentCalculationModel _previousModel;

        public BloodlustPrisonerRecruitmentCalculationModel(PrisonerRecruitmentCalculationModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int GetConformityNeededToRecruitPrisoner(CharacterObject character)
        {
            var result = this._previousModel.GetConformityNeededToRecruitPrisoner(character);
            return result;
        }

        public override ExplainedNumber GetConformityChangePerHour(PartyBase party, CharacterObject character)
        {
            ExplainedNumber result = _previousModel.GetConformityChangePerHour(party, character);
            
            // The bonus applies only when the party is the main party and is led by the main hero;
            // any other party gets the previous model's value as is.
            if (party != null && party == PartyBase.MainParty && party.LeaderHero == Hero.MainHero)
            {
                var killStats = MissionHelper.GetKillCountForHero(Hero.MainHero);
                // Integer division truncates: 47 kills at a rate of 10 gives 4, and fewer kills
                // than the rate gives 0.
                int bloodlustBonus = (killStats) / BloodLustSettings.Instance.PrisonerJoinRate;
                result.Add((float)bloodlustBonus, ConfigTextConstants.ModName);
            }

            return result;
        }

        public override int GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num)
        {
            var result = _previousModel.GetPrisonerRecruitmentMoraleEffect(party, character, num);
            return result;
        }

        public override bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            var result = _previousModel.IsPrisonerRecruitable(party, character, out conformityNeeded);
            return result;
        }

        public override bool ShouldPartyRecruitPrisoners(PartyBase party)
        {
            var result = _previousModel.ShouldPartyRecruitPrisoners(party);
            return result;
        }

        public override int CalculateRecruitableNumber(PartyBase party, CharacterObject character)
        {
            var result = this._previousModel.CalculateRecruitableNumber(party, character);
            return result;
        }
        
        
    }
}
