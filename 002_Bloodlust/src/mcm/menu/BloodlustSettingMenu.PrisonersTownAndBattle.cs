/*
 * Registers three MCM settings groups (prisoner labor, town menu and battle team limits) on a
 * settings builder passed in by the caller. Each option is bound through a ProxyRef whose getter
 * and setter lambdas read and write a property on BloodLustSettings.Instance, so the menu works
 * directly on that settings object. Inside a group, options are ordered by the method's orderIndex
 * parameter. Across groups, order comes from the class-level _groupIndex counter, which every
 * method here advances once, so the order in which callers invoke these methods decides where each
 * group appears.
 */
using MCM.Abstractions.Base;
using MCM.Abstractions.Base.PerCampaign;
using MCM.Abstractions.FluentBuilder;
using MCM.Common;
using BloodLust.constants;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// Adds the prisoner labor group: nine numeric options for durations, rates and penalties,
        /// followed by the EnablePrisonerLabor toggle. orderIndex is a by-value parameter that the
        /// option lambdas capture and post-increment. Each option therefore gets the next slot when
        /// its lambda runs. If they run in the order written and the default start of 0 is used,
        /// the nine numeric options receive orders 0 through 8. The toggle never calls SetOrder and
        /// has no hint text.
        /// </summary>
        public static void AddPrisonerLaborSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The min and max arguments set each option's allowed range. PrisonerLaborDays runs
            // from 1 to 365, so it can never be zero. PrisonerLaborDaysPerTier runs from 0 to 30.
            // The efficiency and tax values run from 0 to 100, wall repair from 0 to 5000, and
            // prosperity, construction and both per-hundred penalties from 0 to 10. The first
            // string of each Add call is the id MCM uses to identify that option. Every option is
            // marked as not requiring a restart, so changed values reach
            // BloodLustSettings.Instance through the setter while the game is running.
            var prisonerLabor = builder
                .CreateGroup(ConfigTextConstants.PrisonerLabor, groupBuilder =>
                    groupBuilder.AddInteger("prisonerLaborDays", ConfigTextConstants.PrisonerLaborDays, 1, 365,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.PrisonerLaborDays,
                            o => BloodLustSettings.Instance.PrisonerLaborDays = o),
                        integerBuilder =>
                            integerBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborDaysHint)
                                .SetRequireRestart(false))
                    .AddInteger("prisonerLaborDaysPerTier", ConfigTextConstants.PrisonerLaborDaysPerTier, 0, 30,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.PrisonerLaborDaysPerTier,
                            o => BloodLustSettings.Instance.PrisonerLaborDaysPerTier = o),
                        integerBuilder =>
                            integerBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborDaysPerTierHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborTierEfficiency", ConfigTextConstants.PrisonerLaborTierEfficiency, 0f, 100f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborTierEfficiencyPercent,
                            o => BloodLustSettings.Instance.PrisonerLaborTierEfficiencyPercent = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborTierEfficiencyHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborProsperity", ConfigTextConstants.PrisonerLaborProsperity, 0f, 10f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborProsperityPerPrisoner,
                            o => BloodLustSettings.Instance.PrisonerLaborProsperityPerPrisoner = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborProsperityHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborConstruction", ConfigTextConstants.PrisonerLaborConstruction, 0f, 10f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner,
                            o => BloodLustSettings.Instance.PrisonerLaborConstructionPerPrisoner = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborConstructionHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborTax", ConfigTextConstants.PrisonerLaborTax, 0f, 100f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborTaxPerPrisoner,
                            o => BloodLustSettings.Instance.PrisonerLaborTaxPerPrisoner = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborTaxHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborWallRepair", ConfigTextConstants.PrisonerLaborWallRepair, 0f, 5000f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborWallRepairPerPrisoner,
                            o => BloodLustSettings.Instance.PrisonerLaborWallRepairPerPrisoner = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborWallRepairHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborSecurityPenalty", ConfigTextConstants.PrisonerLaborSecurityPenalty, 0f, 10f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborSecurityPenaltyPerHundred,
                            o => BloodLustSettings.Instance.PrisonerLaborSecurityPenaltyPerHundred = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborSecurityPenaltyHint)
                                .SetRequireRestart(false))
                    .AddFloatingInteger("prisonerLaborLoyaltyPenalty", ConfigTextConstants.PrisonerLaborLoyaltyPenalty, 0f, 10f,
                        new ProxyRef<float>(
                            () => BloodLustSettings.Instance.PrisonerLaborLoyaltyPenaltyPerHundred,
                            o => BloodLustSettings.Instance.PrisonerLaborLoyaltyPenaltyPerHundred = o),
                        floatBuilder =>
                            floatBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.PrisonerLaborLoyaltyPenaltyHint)
                                .SetRequireRestart(false))
                    .AddToggle("prisonerLabor", ConfigTextConstants.EnablePrisonerLabor, 
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnablePrisonerLabor,
                            o => BloodLustSettings.Instance.EnablePrisonerLabor = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false))
                    .SetGroupOrder(_groupIndex++)
                );
        }

        /// <summary>
        /// Adds the town menu group of four toggles: leaderboard, set kill count, export data and
        /// import data. Each one is bound to its matching Enable property on
        /// BloodLustSettings.Instance. With the default starting index of 0, and the lambdas
        /// running in order, the toggles take orders 0 through 3.
        /// </summary>
        public static void AddTownMenuSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The toggles are chained in the order they should appear, and each one sets its hint
            // text before advancing orderIndex. SetGroupOrder is called last in the chain, so this
            // group takes the current _groupIndex and then bumps it for whichever group is
            // registered next.
            var townMenuSettings = builder
                .CreateGroup(ConfigTextConstants.TownMenuSettings, groupBuilder =>
                    groupBuilder.AddBool("enableTownMenuLeaderboard", ConfigTextConstants.TownMenuLeaderboard,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableTownMenuLeaderboard,
                            o => BloodLustSettings.Instance.EnableTownMenuLeaderboard = o),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.TownMenuLeaderboardHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("enableTownMenuSetKillCount", ConfigTextConstants.TownMenuSetKillCount,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableTownMenuSetKillCount,
                            o => BloodLustSettings.Instance.EnableTownMenuSetKillCount = o),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.TownMenuSetKillCountHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("enableTownMenuExportData", ConfigTextConstants.TownMenuExportData,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableTownMenuExportData,
                            o => BloodLustSettings.Instance.EnableTownMenuExportData = o),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.TownMenuExportDataHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("enableTownMenuImportData", ConfigTextConstants.TownMenuImportData,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableTownMenuImportData,
                            o => BloodLustSettings.Instance.EnableTownMenuImportData = o),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.TownMenuImportDataHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .SetGroupOrder(_groupIndex++)
                    );
        }
        
        /// <summary>
        /// Adds the battle team limit group with two toggles. One is for protecting the clan from
        /// civilian friendly fire; the other restricts the hero buff to the player's team. With the
        /// default starting index, their orders are 0 and 1.
        /// </summary>
        public static void AddBattleTeamLimitSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The builder's return value is discarded here, because registering the group on the
            // builder is the only effect needed. Like the other two methods, this one consumes one
            // _groupIndex value, so calling it more than once would register a second group and
            // shift the order of any groups added after it.
            builder
                .CreateGroup(ConfigTextConstants.BattleTeamLimitText, groupBuilder =>
                    groupBuilder.AddBool("protectClanFromCivilianFriendlyFire", ConfigTextConstants.ProtectClanFromCivilianFriendlyFire,
                            new ProxyRef<bool>(
                                () => BloodLustSettings.Instance.ProtectClanFromCivilianFriendlyFire,
                                o => BloodLustSettings.Instance.ProtectClanFromCivilianFriendlyFire = o),
                            boolBuilder => boolBuilder
                                .SetHintText(ConfigTextConstants.ProtectClanFromCivilianFriendlyFireHint).SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddBool("heroBuffOnlyPlayerTeam", ConfigTextConstants.HeroBuffOnlyPlayerTeam,
                            new ProxyRef<bool>(
                                () => BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam,
                                o => BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam = o),
                            boolBuilder => boolBuilder
                                .SetHintText(ConfigTextConstants.HeroBuffOnlyPlayerTeamHint).SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .SetGroupOrder(_groupIndex++));
        }

    }
}
