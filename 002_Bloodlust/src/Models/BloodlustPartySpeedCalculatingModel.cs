/*
 * Wraps the party speed model, passing base speed through and adding a kill-based bonus to the
 * final speed of parties whose leader Helper.IsApplicableHero accepts, when EnablePartyStatus is
 * on.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace Bloodlust.Models;

public class BloodlustPartySpeedCalculatingModel(PartySpeedModel previousModel) : PartySpeedModel
{
    private readonly PartySpeedModel _previousModel = previousModel;

    public override ExplainedNumber CalculateBaseSpeed(MobileParty party, bool includeDescriptions = false,
        int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
    {
        return _previousModel.CalculateBaseSpeed(party, includeDescriptions, additionalTroopOnFootCount,
            additionalTroopOnHorseCount);
    }

    public override ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty,
        ExplainedNumber finalSpeed)
    {
        var hero = mobileParty?.Party?.LeaderHero;
        var result = _previousModel.CalculateFinalSpeed(mobileParty, finalSpeed);
        if (BloodLustSettings.Instance.EnablePartyStatus && hero != null && Helper.IsApplicableHero(hero))
        {
            var killCountForHero = MissionHelper.GetKillCountForHero(hero);
            float partySpeedIncreaseNeedKill = BloodLustSettings.Instance.PartySpeedIncreaseNeedKill;
            // A zero requirement skips the bonus instead of dividing by zero. With 50 kills at 100
            // per step the bonus is 50/100*0.1 = 0.05.
            if (partySpeedIncreaseNeedKill != 0)
            {
                result.Add(killCountForHero / partySpeedIncreaseNeedKill * 0.1f, ConfigTextConstants.ModName);
                // The cap applies to the whole final speed, not just the bonus, so a low
                // PartySpeedLimitMax also pulls down the wrapped speed.
                result.LimitMax(BloodLustSettings.Instance.PartySpeedLimitMax);
            }
        }

        return result;
    }

    public override float BaseSpeed => _previousModel.BaseSpeed;

    public override float MinimumSpeed => _previousModel.MinimumSpeed;
}
