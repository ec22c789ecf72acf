/*
 * Wraps the previous party morale model and passes every member through except effective morale.
 * That result gains a bonus scaled by the leading hero's kill count when the hero passes
 * Helper.IsApplicableHero.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Library;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustPartyMoraleModel : PartyMoraleModel
{
    private readonly PartyMoraleModel _previousModel;

    public BloodlustPartyMoraleModel(PartyMoraleModel previousModel)
    {
        _previousModel = previousModel;
    }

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
        var res = _previousModel.GetEffectivePartyMorale(party, includeDescription);
        
        // Parties without a leader, or a null party, keep the previous model's morale.
        if(party?.LeaderHero == null) // Is this party a hero leading
            return res;
        
        var hero = party.LeaderHero;
        if(!Helper.IsApplicableHero(hero))
            return res;
        
        int killCount = MissionHelper.GetKillCountForHero(hero);
        // A zero requirement is replaced with 300 and written back to the settings instance, so
        // the division below never uses zero.
        if (BloodLustConfig.Instance.MoraleIncreaseNeedKill == 0)
            BloodLustConfig.Instance.MoraleIncreaseNeedKill = 300;
        
        // The bonus is kills divided by the requirement and is shown under the mod's name; 600
        // kills with a requirement of 300 adds 2.
        res.Add(killCount / BloodLustConfig.Instance.MoraleIncreaseNeedKill, 
            ConfigTextConstants.ModName);

        return res;
    }

    public override float HighMoraleValue => _previousModel.HighMoraleValue;
}
