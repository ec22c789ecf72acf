/*
 * Wraps the previous party speed model and leaves base speed untouched. Final speed gets a
 * kill-count bonus for parties led by an applicable hero while party status is enabled.
 */
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Library;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustPartySpeedCalculatingModel : PartySpeedModel
{
    private readonly PartySpeedModel _previousModel;

    public BloodlustPartySpeedCalculatingModel(PartySpeedModel previousModel)
    {
        _previousModel = previousModel;
    }

    public override ExplainedNumber CalculateBaseSpeed(MobileParty party, bool includeDescriptions = false,
        int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
    {
        return _previousModel.CalculateBaseSpeed(party, includeDescriptions, additionalTroopOnFootCount, additionalTroopOnHorseCount);
    }

    public override ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed)
    {
        // Null-conditional access lets a null party or a party without a leader skip the bonus.
        var hero = mobileParty?.Party?.LeaderHero;
        var res = _previousModel.CalculateFinalSpeed(mobileParty, finalSpeed);
        if (BloodLustConfig.Instance.EnablePartyStatus && 
            hero != null && 
            Helper.IsApplicableHero(hero))
        {
            int killCount = MissionHelper.GetKillCountForHero(hero);
            float needKill = BloodLustConfig.Instance.PartySpeedIncreaseNeedKill;
            // A zero requirement disables the bonus rather than dividing by zero.
            if (needKill != 0)
            {
                // Each requirement's worth of kills adds 0.1 speed: 500 kills at 100 needed adds
                // 0.5.
                res.Add(((float)killCount) / needKill * 0.1f,
                    ConfigTextConstants.ModName);
                // The cap applies to the whole final speed, not just the bonus, and only when the
                // bonus was added.
                res.LimitMax(BloodLustConfig.Instance.PartySpeedLimitMax);
            }
        }
        return res;
    }
    
    public override float BaseSpeed => _previousModel.BaseSpeed;

    public override float MinimumSpeed => _previousModel.MinimumSpeed;
}
