/*
 * Turns prisoners the player donates to a town or castle dungeon into labor cohorts that work for
 * a set number of days. A dungeon menu option opens the donation screen. The donation event then
 * takes the non-hero prisoners back out of the settlement's prison roster and records them per
 * settlement as cohorts by troop and tier. Each daily settlement tick first spends laborers to
 * repair damaged wall sections, then counts down each active cohort's days and drops finished or
 * empty ones. Other code reads labor power through the public getters, and the cohort map is saved
 * and restored with the campaign.
 */
using BloodLust.constants;
using BloodLust.mcm;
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
        private const float WallIntegrityTolerance = 0.9999f;

        /// <summary>
        /// Cohorts are keyed by settlement StringId. A key whose list empties is removed by the
        /// load cleanup and by the daily tick.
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
                _laborCohorts = new Dictionary<string, List<PrisonerLaborCohort>>();

            // Keys are copied with ToList because entries are removed inside the loop. Each list
            // is pruned of null, empty or exhausted cohorts, tiers below 1 are raised to 1, and
            // keys left empty are dropped.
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

        /// <summary>
        /// Power weights each laborer by its cohort's tier efficiency. It returns 0 when the
        /// feature is switched off, while GetActiveLaborerCount still counts the laborers.
        /// </summary>
        public float GetActiveLaborPower(Settlement settlement)
        {
            if (!BloodLustSettings.Instance.EnablePrisonerLabor)
                return 0f;

            return GetActiveCohorts(settlement)
                .Sum(x => Math.Max(0, x.Count) * GetTierEfficiency(x.Tier));
        }

        /// <summary>
        /// Economic power is zero while the settlement is besieged or any wall section is below the
        /// integrity tolerance, so damaged walls halt economic output until they are repaired.
        /// </summary>
        public float GetEconomicLaborPower(Settlement settlement)
        {
            if (settlement == null || settlement.IsUnderSiege || !AreWallsIntact(settlement))
                return 0f;

            return GetActiveLaborPower(settlement);
        }

        public static bool AreWallsIntact(Settlement settlement)
        {
            // A section ratio of 0.9999 or above counts as intact. A null settlement or ratio list
            // counts as not intact.
            return settlement?.SettlementWallSectionHitPointsRatioList != null &&
                settlement.SettlementWallSectionHitPointsRatioList.All(x => x >= WallIntegrityTolerance);
        }

        private IEnumerable<PrisonerLaborCohort> GetActiveCohorts(Settlement settlement)
        {
            if (settlement == null || !_laborCohorts.TryGetValue(settlement.StringId, out var cohorts))
                return Enumerable.Empty<PrisonerLaborCohort>();

            return cohorts.Where(x => x != null && x.Count > 0 && x.RemainingDays > 0);
        }

        private static float GetTierEfficiency(int tier)
        {
            // The setting is a percent added per tier above 1. With 10, the bonus is 0.1 and tier
            // 4 yields 1 + 3 × 0.1 = 1.3; tier 1 or lower yields 1.
            var bonus = Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborTierEfficiencyPercent) * 0.01f;
            return 1f + Math.Max(0, tier - 1) * bonus;
        }

        private void AddMenus(CampaignGameStarter starter)
        {
            starter.AddGameMenuOption("town_keep_dungeon", "bloodlust_send_prisoners_to_labor", ConfigTextConstants.PrisonerLaborMenu,
                PrisonerLaborCondition, OpenPrisonerDonationScreen, false, 2);
            starter.AddGameMenuOption("castle_dungeon", "bloodlust_send_prisoners_to_labor", ConfigTextConstants.PrisonerLaborMenu,
                PrisonerLaborCondition, OpenPrisonerDonationScreen, false, 2);
        }

        private bool PrisonerLaborCondition(MenuCallbackArgs args)
        {
            // The leave type is set before any early return, so it is assigned even when the
            // condition returns false.
            args.optionLeaveType = GameMenuOption.LeaveType.DonatePrisoners;

            if (!BloodLustSettings.Instance.EnablePrisonerLabor)
                return false;

            var settlement = Settlement.CurrentSettlement;
            if (settlement?.Town == null)
                return false;

            var laborers = GetActiveLaborerCount(settlement);
            var power = GetActiveLaborPower(settlement);
            var hint = ConfigTextConstants.PrisonerLaborMenuHint.CopyTextObject();
            hint.SetTextVariable("LABORERS", laborers);
            hint.SetTextVariable("POWER", power.ToString("0.##"));
            // Tooltip figures scale the current power by the per-prisoner settings, while security
            // and loyalty use per-hundred rates. With power 50 and a loyalty rate of 2, LOYALTY
            // shows 1.
            hint.SetTextVariable("PROSPERITY", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborProsperityPerPrisoner)).ToString("0.##"));
            hint.SetTextVariable("CONSTRUCTION", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner)).ToString("0.##"));
            hint.SetTextVariable("TAX", (power * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborTaxPerPrisoner)).ToString("0.##"));
            hint.SetTextVariable("SECURITY", (power / 100f * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborSecurityPenaltyPerHundred)).ToString("0.##"));
            hint.SetTextVariable("LOYALTY", (power / 100f * Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborLoyaltyPenaltyPerHundred)).ToString("0.##"));
            args.Tooltip = hint;

            var hasNonHeroPrisoners = MobileParty.MainParty?.PrisonRoster?.GetTroopRoster()
                .Any(x => x.Number > 0 && x.Character != null && !x.Character.IsHero) == true;
            var sameFaction = settlement.MapFaction != null && Hero.MainHero?.MapFaction != null &&
                FactionManager.IsAtWarAgainstFaction(settlement.MapFaction, Hero.MainHero.MapFaction);
            var hasPrisonSpace = settlement.Party != null && settlement.Party.NumberOfPrisoners < settlement.Party.PrisonerSizeLimit;

            // Returning true keeps the option listed. It is disabled unless the player holds
            // non-hero prisoners, the settlement's faction is not at war with the player's, and
            // the settlement prison has room.
            args.IsEnabled = hasNonHeroPrisoners && !sameFaction && hasPrisonSpace;
            return true;
        }

        private static void OpenPrisonerDonationScreen(MenuCallbackArgs args)
        {
            PartyScreenHelper.OpenScreenAsDonatePrisoners();
        }

        private void OnPrisonerDonated(MobileParty donatingParty, FlattenedTroopRoster donatedPrisoners, Settlement donatedSettlement)
        {
            if (!BloodLustSettings.Instance.EnablePrisonerLabor ||
                donatingParty?.IsMainParty != true ||
                donatedSettlement?.Town == null ||
                donatedPrisoners == null)
                return;

            // Only non-hero troops become laborers. Grouping by troop gives one cohort per troop
            // type, sized by the number of flattened entries.
            var toCohort = donatedPrisoners
                .Where(x => x.Troop != null && !x.Troop.IsHero)
                .GroupBy(x => x.Troop)
                .ToList();
            var count = toCohort.Sum(x => x.Count());
            if (count <= 0)
                return;

            // The donated prisoners are taken back out of the settlement's prison roster, never
            // more than the roster holds for that troop, so they are held as cohorts instead of as
            // settlement prisoners.
            var settlementRoster = donatedSettlement.Party?.PrisonRoster;
            if (settlementRoster != null)
            {
                foreach (var group in toCohort)
                {
                    var removeCount = Math.Min(group.Count(), settlementRoster.GetTroopCount(group.Key));
                    if (removeCount > 0)
                    {
                        settlementRoster.AddToCounts(group.Key, -removeCount, insertAtFront: false);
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
            // minDays starts at int.MaxValue so the first cohort sets it. Since count is above 0,
            // at least one cohort is added, so the message never shows that starting value.
            var minDays = int.MaxValue;
            var maxDays = 0;
            float addedPower = 0f;
            foreach (var group in toCohort)
            {
                var tier = Math.Max(1, group.Key.Tier);
                var laborerCount = group.Count();
                // Duration grows with tier: with a base of 10 and 2 days per tier, a tier 3 cohort
                // works 16 days. The base is at least 1 and the per-tier amount at least 0.
                var days = baseDays + tier * daysPerTier;
                cohorts.Add(new PrisonerLaborCohort(laborerCount, days, tier));
                minDays = Math.Min(minDays, days);
                maxDays = Math.Max(maxDays, days);
                addedPower += laborerCount * GetTierEfficiency(tier);
            }

            var message = ConfigTextConstants.PrisonerLaborStarted.CopyTextObject();
            message.SetTextVariable("COUNT", count);
            message.SetTextVariable("SETTLEMENT", donatedSettlement.Name);
            message.SetTextVariable("POWER", addedPower.ToString("0.##"));
            message.SetTextVariable("MIN_DAYS", minDays);
            message.SetTextVariable("MAX_DAYS", maxDays);
            InformationManager.DisplayMessage(new InformationMessage(message.ToString(), Colors.Green));
        }

        private void OnDailySettlementTick(Settlement settlement)
        {
            if (settlement?.Town == null || !_laborCohorts.TryGetValue(settlement.StringId, out var cohorts))
                return;

            var wallsRepaired = 0;
            float wallHitPointsRepaired = 0f;
            // Repair runs before the day countdown, so a cohort on its last day still works.
            // Repair is skipped while besieged or when the feature is off, though the days keep
            // counting down.
            if (BloodLustSettings.Instance.EnablePrisonerLabor && !settlement.IsUnderSiege)
            {
                wallsRepaired = RepairWallsWithLabor(settlement, cohorts, out wallHitPointsRepaired);
            }

            foreach (var cohort in cohorts.Where(x => x != null && x.Count > 0))
            {
                cohort.RemainingDays--;
            }

            // Only cohorts whose days ran out are reported as expired. Cohorts emptied by wall
            // repair are removed without being counted here.
            var expired = cohorts.Where(x => x == null || x.RemainingDays <= 0).Sum(x => x?.Count ?? 0);
            cohorts.RemoveAll(x => x == null || x.Count <= 0 || x.RemainingDays <= 0);
            if (cohorts.Count == 0)
            {
                _laborCohorts.Remove(settlement.StringId);
            }

            // The COUNT reported is the number of laborers spent, not the number of wall sections.
            if (wallsRepaired > 0)
            {
                var message = ConfigTextConstants.PrisonerLaborWallRepaired.CopyTextObject();
                message.SetTextVariable("COUNT", wallsRepaired);
                message.SetTextVariable("SETTLEMENT", settlement.Name);
                message.SetTextVariable("HITPOINTS", wallHitPointsRepaired.ToString("0"));
                InformationManager.DisplayMessage(new InformationMessage(message.ToString(), Colors.Yellow));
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
        /// Spends laborers from cohorts, lowest tier first, until their repair covers all missing
        /// wall hit points, then spreads that repair across sections in index order. The laborers
        /// spent are subtracted from their cohorts' counts.
        /// </summary>
        private static int RepairWallsWithLabor(Settlement settlement, List<PrisonerLaborCohort> cohorts, out float repairedHitPoints)
        {
            repairedHitPoints = 0f;
            var hitPointsPerSection = settlement.MaxHitPointsOfOneWallSection;
            var repairPerPrisoner = Math.Max(0f, BloodLustSettings.Instance.PrisonerLaborWallRepairPerPrisoner);
            if (hitPointsPerSection <= 0f || repairPerPrisoner <= 0f || AreWallsIntact(settlement))
                return 0;

            var hitPointsNeeded = settlement.SettlementWallSectionHitPointsRatioList.Sum(x => Math.Max(0f, 1f - x) * hitPointsPerSection);
            float hitPointsAvailable = 0f;
            int laborersUsed = 0;
            foreach (var cohort in cohorts.Where(x => x != null && x.Count > 0 && x.RemainingDays > 0).OrderBy(x => x.Tier).ToList())
            {
                var repairPerLaborer = repairPerPrisoner * GetTierEfficiency(cohort.Tier);
                // Laborers are taken by rounding up what is still missing. With 70 hit points
                // needed and 10 per laborer, both at tier 1, a first cohort of 4 is fully spent,
                // leaving 30 for the next cohort.
                var usableLaborers = (int)Math.Ceiling(Math.Max(0f, hitPointsNeeded - hitPointsAvailable) / repairPerLaborer);
                var consumed = Math.Min(cohort.Count, usableLaborers);
                if (consumed <= 0)
                    break;

                cohort.Count -= consumed;
                laborersUsed += consumed;
                hitPointsAvailable += consumed * repairPerLaborer;
                if (hitPointsAvailable >= hitPointsNeeded)
                    break;
            }

            // Any surplus from rounding up is discarded. With a section maximum of 100 and ratios
            // 0.5, 1.0 and 0.8, 70 points raise the first and third sections to 1.0.
            var hitPointsToDistribute = Math.Min(hitPointsAvailable, hitPointsNeeded);
            for (var i = 0; i < settlement.SettlementWallSectionHitPointsRatioList.Count && hitPointsToDistribute > 0f; i++)
            {
                var ratio = settlement.SettlementWallSectionHitPointsRatioList[i];
                var missing = Math.Max(0f, 1f - ratio) * hitPointsPerSection;
                var repair = Math.Min(missing, hitPointsToDistribute);
                if (repair <= 0f)
                    continue;

                settlement.SetWallSectionHitPointsRatioAtIndex(i, ratio + repair / hitPointsPerSection);
                repairedHitPoints += repair;
                hitPointsToDistribute -= repair;
            }

            return laborersUsed;
        }
    }
}
