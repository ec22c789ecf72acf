/*
 * Lets the player turn donated non-hero prisoners into labor cohorts at a dungeon whose settlement
 * has a Town. Each cohort holds a head count, a tier and a number of days left, and cohorts are
 * stored per settlement StringId and saved with the campaign. A dungeon menu option opens the
 * donate-prisoners screen, and the donation event takes the donated troops out of the settlement's
 * prison roster and records one cohort per troop type. Each daily settlement tick spends prisoners
 * on wall repair, counts the days down and drops expired or empty cohorts. GetActiveLaborPower and
 * GetEconomicLaborPower are public and expose the tier-weighted head count.
 */
using BloodLust.mcm;
using BloodLust.constants;
using Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace BloodLust.behaviors
{
    public class PrisonerLaborBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Wall sections at or above this hit-point ratio count as intact, so ratios just under 1.0
        /// still count as full.
        /// </summary>
        private const float WallIntegrityTolerance = 0.9999f;
        /// <summary>
        /// Keyed by settlement StringId. A list may hold several cohorts, one per troop type per
        /// donation.
        /// </summary>
        private Dictionary<string, List<PrisonerLaborCohort>> _laborCohorts = new Dictionary<string, List<PrisonerLaborCohort>>();

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, AddMenus);
            CampaignEvents.OnPrisonerDonatedToSettlementEvent.AddNonSerializedListener(this, OnPrisonerDonated);
            CampaignEvents.DailyTickSettlementEvent.AddNonSerializedListener(this, OnDailySettlementTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("BloodlustPrisonerLaborCohorts", ref _laborCohorts);
            if (_laborCohorts == null)
            {
                _laborCohorts = new Dictionary<string, List<PrisonerLaborCohort>>();
            }

            // This cleanup runs on both load and save. Null, empty or expired cohorts and empty
            // settlement entries are dropped, and tiers below 1 are raised to 1 so
            // GetTierEfficiency never sees them. The keys are copied with ToList because entries
            // are removed while looping.
            foreach (var key in _laborCohorts.Keys.ToList())
            {
                _laborCohorts[key] ??= new List<PrisonerLaborCohort>();
                _laborCohorts[key].RemoveAll(x => x == null || x.Count <= 0 || x.RemainingDays <= 0);
                foreach (var cohort in _laborCohorts[key])
                {
                    cohort.Tier = Math.Max(1, cohort.Tier);
                }

                if (_laborCohorts[key].Count == 0)
                {
                    _laborCohorts.Remove(key);
                }
            }
        }

        public int GetActiveLaborerCount(Settlement settlement)
        {
            return GetActiveCohorts(settlement).Sum(x => Math.Max(0, x.Count));
        }

        public float GetActiveLaborPower(Settlement settlement)
        {
            if (!BloodLustSettings.Instance.EnablePrisonerLabor)
            {
                return 0f;
            }

            // Each prisoner counts as its tier efficiency: at 10 percent per tier, 20 tier-3
            // prisoners give 20 × 1.2 = 24.
            return GetActiveCohorts(settlement).Sum(x => Math.Max(0, x.Count) * GetTierEfficiency(x.Tier));
        }

        /// <summary>
        /// Returns 0 when the settlement is null or besieged, or when any wall section is below the
        /// tolerance or there is no wall list. Otherwise it returns the same value as
        /// GetActiveLaborPower.
        /// </summary>
        public float GetEconomicLaborPower(Settlement settlement)
        {
            if (settlement == null || settlement.IsUnderSiege || !AreWallsIntact(settlement))
            {
                return 0f;
            }

            return GetActiveLaborPower(settlement);
        }

        public static bool AreWallsIntact(Settlement settlement)
        {
            return settlement?.SettlementWallSectionHitPointsRatioList != null
                   && settlement.SettlementWallSectionHitPointsRatioList.All(x => x >= WallIntegrityTolerance);
        }

        private IEnumerable<PrisonerLaborCohort> GetActiveCohorts(Settlement settlement)
        {
            if (settlement == null || !_laborCohorts.TryGetValue(settlement.StringId, out var cohorts))
            {
                return Enumerable.Empty<PrisonerLaborCohort>();
            }

            return cohorts.Where(x => x != null && x.Count > 0 && x.RemainingDays > 0);
        }

        /// <summary>
        /// Tier 1 is the baseline of 1.0 and each tier above it adds the configured percent, with
        /// negative settings counted as 0. Tier 3 at 10 percent yields 1 + 2 × 0.1 = 1.2.
        /// </summary>
        private static float GetTierEfficiency(int tier)
        {
            var bonusPerTier = Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborTierEfficiencyPercent) * 0.01f;
            return 1f + Math.Max(0, tier - 1) * bonusPerTier;
        }

        private void AddMenus(CampaignGameStarter starter)
        {
            starter.AddGameMenuOption(
                "town_keep_dungeon",
                "bloodlust_send_prisoners_to_labor",
                ConfigTextConstants.PrisonerLaborMenu,
                PrisonerLaborCondition,
                OpenPrisonerDonationScreen,
                false,
                2);

            starter.AddGameMenuOption(
                "castle_dungeon",
                "bloodlust_send_prisoners_to_labor",
                ConfigTextConstants.PrisonerLaborMenu,
                PrisonerLaborCondition,
                OpenPrisonerDonationScreen,
                false,
                2);
        }

        /// <summary>
        /// Returning false hides the option. When labor is enabled and the settlement has a Town,
        /// the option is shown and the tooltip previews the current effects. args.IsEnabled greys
        /// it out unless the player holds non-hero prisoners, is not at war with the settlement's
        /// faction, and the dungeon is below its prisoner limit.
        /// </summary>
        private bool PrisonerLaborCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.ManageGarrison;
            if (!BloodLustSettings.Instance.EnablePrisonerLabor)
            {
                return false;
            }

            var settlement = Settlement.CurrentSettlement;
            if (settlement?.Town == null)
            {
                return false;
            }

            var laborers = GetActiveLaborerCount(settlement);
            var power = GetActiveLaborPower(settlement);
            var hint = ConfigTextConstants.PrisonerLaborMenuHint.CopyTextObject();
            hint.SetTextVariable("LABORERS", laborers);
            hint.SetTextVariable("POWER", power.ToString("0.##"));
            hint.SetTextVariable("PROSPERITY", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborProsperityPerPrisoner)).ToString("0.##"));
            hint.SetTextVariable("CONSTRUCTION", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner)).ToString("0.##"));
            hint.SetTextVariable("TAX", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborTaxPerPrisoner)).ToString("0.##"));
            // Security and loyalty penalties are set per hundred power, so 250 power at 2 per
            // hundred previews 5.
            hint.SetTextVariable("SECURITY", ((power / 100f) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborSecurityPenaltyPerHundred)).ToString("0.##"));
            hint.SetTextVariable("LOYALTY", ((power / 100f) * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborLoyaltyPenaltyPerHundred)).ToString("0.##"));
            args.Tooltip = hint;

            var hasPrisoners = MobileParty.MainParty?.PrisonRoster?
                .GetTroopRoster()
                .Any(x => x.Number > 0 && x.Character != null && !x.Character.IsHero) == true;
            var atWar = settlement.MapFaction != null
                        && Hero.MainHero?.MapFaction != null
                        && FactionManager.IsAtWarAgainstFaction(settlement.MapFaction, Hero.MainHero.MapFaction);
            var canDonatePrisoners = settlement.Party != null && settlement.Party.NumberOfPrisoners < settlement.Party.PrisonerSizeLimit;
            args.IsEnabled = hasPrisoners && !atWar && canDonatePrisoners;
            return true;
        }

        private static void OpenPrisonerDonationScreen(MenuCallbackArgs args)
        {
            PartyScreenHelper.OpenScreenAsDonatePrisoners();
        }

        private void OnPrisonerDonated(MobileParty donatingParty, FlattenedTroopRoster donatedPrisoners, Settlement donatedSettlement)
        {
            if (!BloodLustSettings.Instance.EnablePrisonerLabor
                || donatingParty?.IsMainParty != true
                || donatedSettlement?.Town == null
                || donatedPrisoners == null)
            {
                return;
            }

            // Heroes are excluded, and the flattened roster is grouped by troop so that each
            // group's Count() is that troop's head count.
            var laborCandidates = donatedPrisoners
                .Where(x => x.Troop != null && !x.Troop.IsHero)
                .GroupBy(x => x.Troop)
                .ToList();

            var totalLaborers = laborCandidates.Sum(x => x.Count());
            if (totalLaborers <= 0)
            {
                return;
            }

            // Laborers are taken out of the settlement's prison roster, never more than it holds
            // of that troop, so from here on they exist only as cohort entries.
            var settlementPrisoners = donatedSettlement.Party?.PrisonRoster;
            if (settlementPrisoners != null)
            {
                foreach (var group in laborCandidates)
                {
                    var removeAmount = Math.Min(group.Count(), settlementPrisoners.GetTroopCount(group.Key));
                    if (removeAmount > 0)
                    {
                        settlementPrisoners.AddToCounts(group.Key, -removeAmount);
                    }
                }
            }

            if (!_laborCohorts.TryGetValue(donatedSettlement.StringId, out var cohorts))
            {
                cohorts = new List<PrisonerLaborCohort>();
                _laborCohorts[donatedSettlement.StringId] = cohorts;
            }

            var baseDays = Math.Max(1, BloodLustSettings.Instance.PrisonerLaborDays);
            var daysPerTier = Math.Max(0, BloodLustSettings.Instance.PrisonerLaborDaysPerTier);
            // minDays starts at int.MaxValue but is always lowered, because the early return above
            // guarantees at least one group.
            var minDays = int.MaxValue;
            var maxDays = 0;
            float totalPower = 0f;

            foreach (var group in laborCandidates)
            {
                var tier = Math.Max(1, group.Key.Tier);
                var count = group.Count();
                // Higher tiers work longer. With 10 base days and 2 per tier, a tier-3 group gets
                // 10 + 3 × 2 = 16 days.
                var days = baseDays + tier * daysPerTier;
                cohorts.Add(new PrisonerLaborCohort(count, days, tier));
                minDays = Math.Min(minDays, days);
                maxDays = Math.Max(maxDays, days);
                totalPower += count * GetTierEfficiency(tier);
            }

            var message = ConfigTextConstants.PrisonerLaborStarted.CopyTextObject();
            message.SetTextVariable("COUNT", totalLaborers);
            message.SetTextVariable("SETTLEMENT", donatedSettlement.Name);
            message.SetTextVariable("POWER", totalPower.ToString("0.##"));
            message.SetTextVariable("MIN_DAYS", minDays);
            message.SetTextVariable("MAX_DAYS", maxDays);
            InformationManager.DisplayMessage(new InformationMessage(message.ToString(), Colors.Green));
        }

        private void OnDailySettlementTick(Settlement settlement)
        {
            if (settlement?.Town == null || !_laborCohorts.TryGetValue(settlement.StringId, out var cohorts))
            {
                return;
            }

            var repairedSections = 0;
            float repairedHitPoints = 0f;

            // Repair runs before the day count drops, so cohorts on their last day still work. A
            // besieged settlement or a disabled feature skips repair, but the countdown continues.
            if (BloodLustSettings.Instance.EnablePrisonerLabor && !settlement.IsUnderSiege)
            {
                repairedSections = RepairWallsWithLabor(settlement, cohorts, out repairedHitPoints);
            }

            foreach (var cohort in cohorts.Where(x => x != null && x.Count > 0))
            {
                cohort.RemainingDays--;
            }

            // Only cohorts that reach zero days are reported as expired. Cohorts emptied by repair
            // are removed without being counted here.
            var expired = cohorts.Where(x => x == null || x.RemainingDays <= 0).Sum(x => x?.Count ?? 0);
            cohorts.RemoveAll(x => x == null || x.Count <= 0 || x.RemainingDays <= 0);
            if (cohorts.Count == 0)
            {
                _laborCohorts.Remove(settlement.StringId);
            }

            // The COUNT shown is the number of prisoners RepairWallsWithLabor used up this tick.
            if (repairedSections > 0)
            {
                var repairMessage = ConfigTextConstants.PrisonerLaborWallRepaired.CopyTextObject();
                repairMessage.SetTextVariable("COUNT", repairedSections);
                repairMessage.SetTextVariable("SETTLEMENT", settlement.Name);
                repairMessage.SetTextVariable("HITPOINTS", repairedHitPoints.ToString("0"));
                InformationManager.DisplayMessage(new InformationMessage(repairMessage.ToString(), Colors.Yellow));
            }

            if (expired > 0)
            {
                var message = ConfigTextConstants.PrisonerLaborExpired.CopyTextObject();
                message.SetTextVariable("COUNT", expired);
                message.SetTextVariable("SETTLEMENT", settlement.Name);
                InformationManager.DisplayMessage(new InformationMessage(message.ToString(), Colors.Gray));
            }
        }

        /// <summary>
        /// Permanently consumes prisoners, lowest tiers first, to restore missing wall hit points,
        /// and returns how many were used; repairedHitPoints reports the amount actually applied.
        /// For example, with 300 missing, 10 per prisoner, and 20 tier-1 plus 15 tier-2 prisoners
        /// at 10 percent: ceil(300/10) = 30 needs more than the 20 tier-1 prisoners, which give
        /// 200, and then ceil(100/11) = 10 tier-2 prisoners bring the total to 310, which ends the
        /// loop.
        /// </summary>
        private static int RepairWallsWithLabor(Settlement settlement, List<PrisonerLaborCohort> cohorts, out float repairedHitPoints)
        {
            repairedHitPoints = 0f;
            var maxHitPointsPerSection = settlement.MaxHitPointsOfOneWallSection;
            var repairPerPrisoner = Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborWallRepairPerPrisoner);
            if (maxHitPointsPerSection <= 0f || repairPerPrisoner <= 0f || AreWallsIntact(settlement))
            {
                return 0;
            }

            var missingWallHitPoints = settlement.SettlementWallSectionHitPointsRatioList
                .Sum(x => Math.Max(0f, 1f - x) * maxHitPointsPerSection);
            var remainingRepairHitPoints = 0f;
            var usedPrisoners = 0;

            foreach (var cohort in cohorts
                         .Where(x => x != null && x.Count > 0 && x.RemainingDays > 0)
                         .OrderBy(x => x.Tier)
                         .ToList())
            {
                var repairPerAssignedPrisoner = repairPerPrisoner * GetTierEfficiency(cohort.Tier);
                // The ceiling makes the last prisoner cover any remainder. Once enough repair is
                // pledged this becomes 0 and the loop ends.
                var neededPrisoners = (int)Math.Ceiling(Math.Max(0f, missingWallHitPoints - remainingRepairHitPoints) / repairPerAssignedPrisoner);
                var usedFromCohort = Math.Min(cohort.Count, neededPrisoners);
                if (usedFromCohort <= 0)
                {
                    break;
                }

                cohort.Count -= usedFromCohort;
                usedPrisoners += usedFromCohort;
                remainingRepairHitPoints += usedFromCohort * repairPerAssignedPrisoner;

                if (remainingRepairHitPoints >= missingWallHitPoints)
                {
                    break;
                }
            }

            // The budget is capped at the missing total, so any overshoot is dropped (310 becomes
            // 300). The budget is then spread over the sections in list order, filling each one
            // before moving to the next.
            var repairBudget = Math.Min(remainingRepairHitPoints, missingWallHitPoints);
            for (var i = 0; i < settlement.SettlementWallSectionHitPointsRatioList.Count && repairBudget > 0f; i++)
            {
                var previousRatio = settlement.SettlementWallSectionHitPointsRatioList[i];
                var missingHitPoints = Math.Max(0f, 1f - previousRatio) * maxHitPointsPerSection;
                var appliedHitPoints = Math.Min(missingHitPoints, repairBudget);
                if (appliedHitPoints <= 0f)
                {
                    continue;
                }

                // The ratio rises by the applied share of one section's maximum: a section at 0.5
                // with a maximum of 1000 that receives 300 ends at 0.8.
                settlement.SetWallSectionHitPointsRatioAtIndex(i, previousRatio + appliedHitPoints / maxHitPointsPerSection);
                repairedHitPoints += appliedHitPoints;
                repairBudget -= appliedHitPoints;
            }

            return usedPrisoners;
        }
    }
}
