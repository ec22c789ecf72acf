/*
 * Builds two groups of the mod settings menu through the MCM fluent builder: one for troop,
 * garrison, companion, prisoner, tier, morale and workshop thresholds, and one for party healing,
 * speed and view distance. Each entry is an integer slider or an on/off toggle bound through a
 * ProxyRef getter and setter pair to a property of BloodLustSettings.Instance, so edits in the
 * menu go straight into that settings object. Both methods advance the class's static _groupIndex
 * once when their group is built. The order in which the caller invokes them, and any other group
 * builders that share that counter, decides where each group appears.
 */
using BloodLust.constants;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace BloodLust.mcm.menu;

public static partial class BloodlustSettingMenu
{
    /// <summary>
    /// Adds the troop group to the given builder. orderIndex is passed by value, so the caller's
    /// variable is not advanced. With the default of 0, the eight integer entries get orders 0
    /// through 7 in the sequence written. The toggle gets no explicit order.
    /// </summary>
    public static void AddTroopSettings(ISettingsBuilder builder, int orderIndex = 0)
    {
        // The lambda runs when CreateGroup builds the group, and orderIndex is captured by the
        // closure. Each SetOrder(orderIndex++) therefore hands out the current value and then
        // bumps it. Reordering the AddInteger calls reorders the entries on screen.
        builder.CreateGroup(ConfigTextConstants.TroopText, groupBuilder =>
        {
            // Each ProxyRef reads and writes BloodLustSettings.Instance on every access rather
            // than holding a copy. Menu changes land in the live settings object, and values set
            // elsewhere show up the next time the menu reads them. minValue and maxValue bound
            // what the slider can produce, so the settings property never receives a value outside
            // that range from this menu. For example, the troop entry accepts 5 to 10000, while
            // the companion entry accepts 1 to 10000. SetRequireRestart(false) marks each change
            // as taking effect without a game restart.
            groupBuilder
                .AddInteger(
                    id: "troopNumber",
                    label: ConfigTextConstants.TroopNumber,
                    minValue: 5, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.TroopNumberIncreaseNeedKill,
                        o => BloodLustSettings.Instance.TroopNumberIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAll)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "garrisonSizeLimit",
                    label: ConfigTextConstants.GarrisonNumber,
                    minValue: 5, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill,
                        o => BloodLustSettings.Instance.GarrisonSizeLimitIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "companionNumber",
                    label: ConfigTextConstants.CompanionNumber,
                    minValue: 1, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.CompanionLimitIncreaseNeedKill,
                        o => BloodLustSettings.Instance.CompanionLimitIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "prisonerNumber",
                    label: ConfigTextConstants.PrisonerNumber,
                    minValue: 5, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartyPrisonerLimitNeedKill,
                        o => BloodLustSettings.Instance.PartyPrisonerLimitNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "troopTierNumber",
                    label: ConfigTextConstants.PartyLimitForTier,
                    minValue: 1, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartyLimitForTierNeedKill,
                        o => BloodLustSettings.Instance.PartyLimitForTierNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "PrisonerJoinRate",
                    label: ConfigTextConstants.PrisonerJoinRate,
                    minValue: 1, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PrisonerJoinRate,
                        o => BloodLustSettings.Instance.PrisonerJoinRate = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "moraleIncreaseNeedKill",
                    label: ConfigTextConstants.MoraleIncreaseNeedKill,
                    minValue: 100, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.MoraleIncreaseNeedKill,
                        o => BloodLustSettings.Instance.MoraleIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "workshopLimit",
                    label: ConfigTextConstants.WorkshopLimit,
                    minValue: 1, maxValue: 10000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.WorkshopLimitNeedKill,
                        o => BloodLustSettings.Instance.WorkshopLimitNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddToggle(
                    id: "troopEnable",
                    label: ConfigTextConstants.EnableOrCloseText,
                    new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableTroop,
                        o => BloodLustSettings.Instance.EnableTroop = o),
                    boolBuilder => boolBuilder
                        .SetRequireRestart(false)
                )
                .SetGroupOrder(_groupIndex++);
        });
    }

    /// <summary>
    /// Adds the party status group, using the same by-value orderIndex scheme as the troop group.
    /// With the default of 0, the five integer entries get orders 0 through 4, and the enable
    /// toggle is left unordered. The group is placed using the next value of _groupIndex at the
    /// time this runs.
    /// </summary>
    public static void AddPartyStatusSettings(ISettingsBuilder builder, int orderIndex = 0)
    {
        // The group is built from PartyStatusText and holds five sliders plus the
        // EnablePartyStatus toggle. The toggle reuses the same label as the troop group's toggle,
        // and the two are told apart only by their ids and their groups.
        builder.CreateGroup(ConfigTextConstants.PartyStatusText, groupBuilder =>
        {
            // The sliders come in pairs of a per-kill threshold and a cap.
            // PartySpeedIncreaseNeedKill (20 to 5000) is paired with PartySpeedLimitMax (6 to 50),
            // and PartyViewDistanceNeedKill (20 to 5000) is paired with
            // PartyViewDistanceDetailLimit (10 to 1000). PartyHealingIncreaseNeedKill stands alone
            // with a range of 20 to 3000. All five use the TipPlayer hint text, unlike the troop
            // group, which mixes TipAll, TipAllHero and TipPlayer.
            groupBuilder
                .AddInteger(
                    id: "partyHealing",
                    label: ConfigTextConstants.PartyHealingDetail,
                    minValue: 20, maxValue: 3000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartyHealingIncreaseNeedKill,
                        o => BloodLustSettings.Instance.PartyHealingIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "partySpeed",
                    label: ConfigTextConstants.PartySpeedDetail,
                    minValue: 20, maxValue: 5000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartySpeedIncreaseNeedKill,
                        o => BloodLustSettings.Instance.PartySpeedIncreaseNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "partySpeedMax",
                    label: ConfigTextConstants.PartySpeedLimitMax,
                    minValue: 6, maxValue: 50,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartySpeedLimitMax,
                        o => BloodLustSettings.Instance.PartySpeedLimitMax = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "partyView",
                    label: ConfigTextConstants.PartyViewDistanceDetail,
                    minValue: 20, maxValue: 5000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartyViewDistanceNeedKill,
                        o => BloodLustSettings.Instance.PartyViewDistanceNeedKill = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddInteger(
                    id: "partyViewLimit",
                    label: ConfigTextConstants.PartyViewDistanceDetailLimit,
                    minValue: 10, maxValue: 1000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.PartyViewDistanceDetailLimit,
                        o => BloodLustSettings.Instance.PartyViewDistanceDetailLimit = o
                    ),
                    integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                )
                .AddToggle(
                    id: "partyStatus",
                    label: ConfigTextConstants.EnableOrCloseText,
                    new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnablePartyStatus,
                        o => BloodLustSettings.Instance.EnablePartyStatus = o),
                    boolBuilder => boolBuilder
                        .SetRequireRestart(false)
                )
                .SetGroupOrder(_groupIndex++);
        });
    }
}
