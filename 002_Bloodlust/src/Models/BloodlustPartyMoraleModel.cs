/*
 * Wraps the party morale model, forwarding each member and adding to a party's effective morale a
 * bonus from its leader's kill count when Helper.IsApplicableHero accepts the leader.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

namespace Bloodlust.Models;

public class BloodlustPartyMoraleModel(PartyMoraleModel previousModel) : PartyMoraleModel
{
    private readonly PartyMoraleModel _previousModel = previousModel;

    public override int GetDailyStarvationMoralePenalty(PartyBase party)
    {
        return _previousModel.GetDailyStarvationMoralePenalty(party);
    }

    public override int GetDailyNoWageMoralePenalty(MobileParty party)
    {
        return _previousModel.GetDailyNoWageMoralePenalty(party);
    }

    public override float GetStandardBaseMorale(PartyBase party)
    {
        return _previousModel.GetStandardBaseMorale(party);
    }

    public override float GetVictoryMoraleChange(PartyBase party)
    {
        return _previousModel.GetVictoryMoraleChange(party);
    }

    public override float GetDefeatMoraleChange(PartyBase party)
    {
        return _previousModel.GetDefeatMoraleChange(party);
    }

    public override ExplainedNumber GetEffectivePartyMorale(MobileParty party, bool includeDescription = false)
    {
        var result = _previousModel.GetEffectivePartyMorale(party, includeDescription);
        if (party?.LeaderHero != null)
        {
            var leaderHero = party.LeaderHero;
            if (Helper.IsApplicableHero(leaderHero))
            {
                var killCountForHero = MissionHelper.GetKillCountForHero(leaderHero);
                // A requirement of 0 is replaced with 300 and written back to the settings before
                // it serves as the divisor, so after this runs the setting no longer holds zero.
                if (BloodLustSettings.Instance.MoraleIncreaseNeedKill == 0)
                {
                    BloodLustSettings.Instance.MoraleIncreaseNeedKill = 300;
                }

                // The bonus is kills divided by the requirement and is listed under the mod's name
                // in the explanation; for instance 600 kills at 300 per point adds 2 morale.
                result.Add(killCountForHero / BloodLustSettings.Instance.MoraleIncreaseNeedKill,
                    ConfigTextConstants.ModName);
            }
        }

        return result;
    }

    public override float HighMoraleValue => _previousModel.HighMoraleValue;
}
