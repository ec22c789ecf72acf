/*
 * Wraps the previous map visibility model and forwards all of its queries except party spotting
 * range. For an applicable owner with party status effects enabled, that range is raised from the
 * owner's kill count and then capped at the PartyViewDistanceDetailLimit setting.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm;

namespace BloodLust.models
{
    public class BloodlustMapVisibilityModel : MapVisibilityModel
    {
        private readonly MapVisibilityModel _previousModel;

        public BloodlustMapVisibilityModel(MapVisibilityModel previousModel)
        {
            _previousModel = previousModel;
        }

        // 必须实现的抽象方法
        public override float MaximumSeeingRange()
        {
            return _previousModel.MaximumSeeingRange();
        }

        public override ExplainedNumber GetPartySpottingRange(MobileParty party, bool includeDescriptions = false)
        {
            var result = _previousModel.GetPartySpottingRange(party, includeDescriptions);

            // party?.Owner covers both a null party and an ownerless one, so
            // Helper.IsApplicableHero only ever sees a real hero.
            if (!BloodLustSettings.Instance.EnablePartyStatus || party?.Owner == null || !Helper.IsApplicableHero(party.Owner))
            {
                return result;
            }
            int killCount = MissionHelper.GetKillCountForHero(party.Owner);
            // With zero kills the helper call is skipped, but the cap below still runs.
            if(killCount > 0)
            {
                MissionHelper.AddResultBasedOnKillCount(ref result, BloodLustSettings.Instance.PartyViewDistanceNeedKill, killCount, 1);
            }
            // The cap applies to every applicable party even without kills, so a vanilla range
            // above the setting is lowered to it as well.
            result.LimitMax(BloodLustSettings.Instance.PartyViewDistanceDetailLimit, null);
            return result;
        }

        public override float GetPartySeeingRangeBase(MobileParty party)
        {
            return _previousModel.GetPartySeeingRangeBase(party);
        }

        public override float GetPartySpottingRatioForMainPartySeeingRange(MobileParty party)
        {
            return _previousModel.GetPartySpottingRatioForMainPartySeeingRange(party);
        }

        public override float GetHideoutSpottingDistance()
        {
            return _previousModel.GetHideoutSpottingDistance();
        }
    }
}
