/*
 * Wraps the previous map visibility model and changes only the party spotting range. For a party
 * whose owner is an applicable hero, MissionHelper adds a kill-based amount to the wrapped model's
 * range, and the result is then capped at PartyViewDistanceDetailLimit. All other queries pass
 * through.
 */
using BloodLust.helpers;
using BloodLust.mcm;
using NetworkMessages.FromClient;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.Localization;
using TaleWorlds.Library;

namespace BloodLust.models
{
    public class BloodlustMapVisibilityModel : MapVisibilityModel
    {
        private readonly MapVisibilityModel _previousModel;

        public BloodlustMapVisibilityModel(MapVisibilityModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float MaximumSeeingRange()
        {
            return _previousModel.MaximumSeeingRange();
        }

        public override ExplainedNumber GetPartySpottingRange(MobileParty party, bool includeDescriptions = false)
        {
            ExplainedNumber result = _previousModel.GetPartySpottingRange(party, includeDescriptions);

            // The range stays untouched when the setting is off, the party is null or the party
            // has no owner. These early returns also skip the cap below.
            if (!(BloodLustSettings.Instance.EnablePartyStatus && party is not null) || party.Owner is null) 
                return result;

           if(!party.Owner.IsApplicableHero()) return result;

            var killCount = MissionHelper.GetKillCountForHero(party.Owner);
            // The helper is called only when there is at least one kill, with 1 passed as the last
            // argument, as the party size model does.
            if (killCount > 0)
                MissionHelper.AddResultBasedOnKillCount(ref result,
                    BloodLustSettings.Instance.PartyViewDistanceNeedKill, killCount, 1);

            // The cap applies to the whole range, base included. An applicable owner with no kills
            // still has a base range above the limit cut down to it.
            result.LimitMax(BloodLustSettings.Instance.PartyViewDistanceDetailLimit);

            return result;
        }

        public override float GetPartySpottingRangeBase(MobileParty party)
        {
            return _previousModel.GetPartySpottingRangeBase(party);
        }

        public override float GetPartyRelativeInspectionRange(IMapPoint party)
        {
            return _previousModel.GetPartyRelativeInspectionRange(party);
        }

        public override float GetPartySpottingDifficulty(MobileParty spotterParty, MobileParty party)
        {
            return _previousModel.GetPartySpottingDifficulty(spotterParty, party);
        }

        public override float GetHideoutSpottingDistance()
        {
            return _previousModel.GetHideoutSpottingDistance();
        }
    }
}
