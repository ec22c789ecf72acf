/*
 * Wraps the previous prisoner recruitment model and forwards every query except the hourly
 * conformity change. For the main party while it is led by the main hero, that rate gets an extra
 * entry: the hero's kill count divided by the PrisonerJoinRate setting, labeled with the mod name
 * so it appears as its own line in the explanation. Every other party gets the wrapped model's
 * value unchanged.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

using BloodLust.helpers;
using BloodLust.mcm;

namespace BloodLust.models
{
    public class BloodlustPrisonerRecruitmentCalculationModel : PrisonerRecruitmentCalculationModel
    {
        private readonly PrisonerRecruitmentCalculationModel _previousModel;

        public BloodlustPrisonerRecruitmentCalculationModel(PrisonerRecruitmentCalculationModel previousModel)
        {
            _previousModel = previousModel;
        }

        // 俘虏转化所需忠诚
        public override int GetConformityNeededToRecruitPrisoner(CharacterObject character)
        {
            return _previousModel.GetConformityNeededToRecruitPrisoner(character);
        }

        // 俘虏忠诚变化率（击杀数增加速率）
        public override ExplainedNumber GetConformityChangePerHour(PartyBase party, CharacterObject character)
        {
            var result = _previousModel.GetConformityChangePerHour(party, character);

            // Both checks are needed, because the main party can be led by someone other than the
            // main hero, and then no bonus is added.
            if (party != null && party == PartyBase.MainParty && party.LeaderHero == TaleWorlds.CampaignSystem.Hero.MainHero)
            {
                int killCount = MissionHelper.GetKillCountForHero(TaleWorlds.CampaignSystem.Hero.MainHero);
                // Example: 120 kills with a PrisonerJoinRate of 40 adds 3 conformity per hour. The
                // bonus keeps rising with kills, and no cap is applied here.
                result.Add(
                    (float)(killCount/BloodLustSettings.Instance.PrisonerJoinRate),
                    BloodLust.constants.ConfigTextConstants.ModName
                );
            }
            return result;
        }

        // 招募俘虏士气影响
        public override float GetPrisonerRecruitmentMoraleEffect(PartyBase party, CharacterObject character, int num)
        {
            return _previousModel.GetPrisonerRecruitmentMoraleEffect(party, character, num);
        }

        // 是否可招募俘虏
        public override bool IsPrisonerRecruitable(PartyBase party, CharacterObject character, out int conformityNeeded)
        {
            return _previousModel.IsPrisonerRecruitable(party, character, out conformityNeeded);
        }

        public override bool ShouldPartyRecruitPrisoners(PartyBase party)
        {
            return _previousModel.ShouldPartyRecruitPrisoners(party);
        }

        // 可招募数量
        public override int CalculateRecruitableNumber(PartyBase party, CharacterObject character)
        {
            return _previousModel.CalculateRecruitableNumber(party, character);
        }
    }
}
