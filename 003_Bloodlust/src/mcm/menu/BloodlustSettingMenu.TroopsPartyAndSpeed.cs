/*
 * Builds three Mod Configuration Menu groups for kill-driven troop, party-status and speed
 * settings. Each method opens one group with the fluent settings builder. Every entry is a
 * ProxyRef whose getter and setter lambdas read and write a property on the
 * BloodLustSettings.Instance singleton, so edits in the menu go straight to that object. Each
 * group takes its position from the class's shared _groupIndex counter, so the order in which
 * callers invoke these methods decides the order of the groups in the menu.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// Adds the troop group: eight integer sliders bound to kill thresholds and limits,
        /// followed by an on/off toggle for EnableTroop. orderIndex is a by-value parameter, so the
        /// post-increments only number the entries inside this group and never change the caller's
        /// variable. With the default of 0, the eight sliders get orders 0 through 7.
        /// </summary>
        public static void AddTroopSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The lambdas use Instance! to silence the null warning, and they run only when the
            // menu reads or writes a value, so BloodLustSettings.Instance must be set by then. The
            // two numbers after each label are the slider minimum and maximum, for example 5 to
            // 10000 for TroopNumberIncreaseNeedKill. MoraleIncreaseNeedKill has the highest floor
            // at 100, while the companion, tier, join-rate and workshop values may go down to 1.
            // The toggle gets no SetOrder call and so takes no orderIndex value.
            // SetRequireRestart(false) on every entry lets changes apply without a game restart.
            builder.CreateGroup(ConfigTextConstants.TroopText, groupBuilder => groupBuilder
                .AddInteger("troopNumber", ConfigTextConstants.TroopNumber, 5, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.TroopNumberIncreaseNeedKill, o => BloodLustSettings.Instance!.TroopNumberIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipAll)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("garrisonSizeLimit", ConfigTextConstants.GarrisonNumber, 5, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.GarrisonSizeLimitIncreaseNeedKill, o => BloodLustSettings.Instance!.GarrisonSizeLimitIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipAllHero)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("companionNumber", ConfigTextConstants.CompanionNumber, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.CompanionLimitIncreaseNeedKill, o => BloodLustSettings.Instance!.CompanionLimitIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("prisonerNumber", ConfigTextConstants.PrisonerNumber, 5, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartyPrisonerLimitNeedKill, o => BloodLustSettings.Instance!.PartyPrisonerLimitNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("troopTierNumber", ConfigTextConstants.PartyLimitForTier, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartyLimitForTierNeedKill, o => BloodLustSettings.Instance!.PartyLimitForTierNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("PrisonerJoinRate", ConfigTextConstants.PrisonerJoinRate, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PrisonerJoinRate, o => BloodLustSettings.Instance!.PrisonerJoinRate = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("moraleIncreaseNeedKill", ConfigTextConstants.MoraleIncreaseNeedKill, 100, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.MoraleIncreaseNeedKill, o => BloodLustSettings.Instance!.MoraleIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("workshopLimit", ConfigTextConstants.WorkshopLimit, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance!.WorkshopLimitNeedKill, o => BloodLustSettings.Instance!.WorkshopLimitNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddToggle("troopEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableTroop, o => BloodLustSettings.Instance!.EnableTroop = o), boolBuilder => boolBuilder
                    .SetRequireRestart(false))
                .SetGroupOrder(_groupIndex++)
            );
        }

        /// <summary>
        /// Adds the party-status group: five integer sliders for healing, speed and view distance,
        /// followed by the EnablePartyStatus toggle. As in the troop group, each slider consumes
        /// one orderIndex value. With the default start of 0, the sliders are numbered 0 through 4.
        /// </summary>
        public static void AddPartyStatusSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The "NeedKill" sliders for healing, speed and view run from 20 up to 3000 or 5000.
            // PartySpeedLimitMax and PartyViewDistanceDetailLimit are bound as caps instead, so
            // they have much smaller ranges: 6 to 50 for the speed cap and 10 to 1000 for the view
            // cap. Every entry in this group uses the TipPlayer hint text. Using _groupIndex++
            // here moves this group one position after any group built earlier through the same
            // counter.
            builder.CreateGroup(ConfigTextConstants.PartyStatusText, groupBuilder => groupBuilder
                .AddInteger("partyHealing", ConfigTextConstants.PartyHealingDetail, 20, 3000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartyHealingIncreaseNeedKill, o => BloodLustSettings.Instance!.PartyHealingIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("partySpeed", ConfigTextConstants.PartySpeedDetail, 20, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartySpeedIncreaseNeedKill, o => BloodLustSettings.Instance!.PartySpeedIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("partySpeedMax", ConfigTextConstants.PartySpeedLimitMax, 6, 50, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartySpeedLimitMax, o => BloodLustSettings.Instance!.PartySpeedLimitMax = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("partyView", ConfigTextConstants.PartyViewDistanceDetail, 20, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartyViewDistanceNeedKill, o => BloodLustSettings.Instance!.PartyViewDistanceNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("partyViewLimit", ConfigTextConstants.PartyViewDistanceDetailLimit, 10, 1000, new ProxyRef<int>(() => BloodLustSettings.Instance!.PartyViewDistanceDetailLimit, o => BloodLustSettings.Instance!.PartyViewDistanceDetailLimit = o), integerBuilder => integerBuilder
                    .SetHintText(ConfigTextConstants.TipPlayer)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddToggle("partyStatus", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnablePartyStatus, o => BloodLustSettings.Instance!.EnablePartyStatus = o), boolBuilder => boolBuilder
                    .SetRequireRestart(false))
                .SetGroupOrder(_groupIndex++)
            );
        }

        /// <summary>
        /// Adds the speed group: four integer kill thresholds for walk, mount, swing and thrust
        /// speed, one float cap, and the EnableSpeedIncrease toggle. The float entry also consumes
        /// an orderIndex value, so with the default start of 0 the five numbered entries get orders
        /// 0 through 4.
        /// </summary>
        public static void AddSpeedSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The four thresholds share the same range of 15 to 5000, and each one shows
            // Helper.ApplicableHeroText as its hint instead of a ConfigTextConstants tip.
            // LimitSpeedWalk is a float property, but it is added through AddFloatingInteger with
            // bounds 1 to 10, so the menu offers it as a floating-integer setting within that
            // range. Its ProxyRef<float> writes the chosen value straight back to the settings
            // instance. The id strings passed as the first argument, such as "walkSpeedNumber",
            // identify each setting to the builder.
            builder.CreateGroup(ConfigTextConstants.SpeedText, groupBuilder => groupBuilder
                .AddInteger("walkSpeedNumber", ConfigTextConstants.WalkSpeedDetail, 15, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.WalkSpeedIncreaseNeedKill, o => BloodLustSettings.Instance!.WalkSpeedIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(Helper.ApplicableHeroText)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("mountSpeedNumber", ConfigTextConstants.MountSpeedDetail, 15, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.MountSpeedIncreaseNeedKill, o => BloodLustSettings.Instance!.MountSpeedIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(Helper.ApplicableHeroText)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("swingSpeedNumber", ConfigTextConstants.SwingSpeedDetail, 15, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.SwingSpeedIncreaseNeedKill, o => BloodLustSettings.Instance!.SwingSpeedIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(Helper.ApplicableHeroText)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddInteger("thrustSpeedNumber", ConfigTextConstants.ThrustOrRangedSpeedDetail, 15, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance!.ThrustSpeedIncreaseNeedKill, o => BloodLustSettings.Instance!.ThrustSpeedIncreaseNeedKill = o), integerBuilder => integerBuilder
                    .SetHintText(Helper.ApplicableHeroText)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddFloatingInteger("limitSpeedWalk", ConfigTextConstants.LimitSpeedWalk, 1, 10, new ProxyRef<float>(() => BloodLustSettings.Instance!.LimitSpeedWalk, o => BloodLustSettings.Instance!.LimitSpeedWalk = o), floatBuilder => floatBuilder
                    .SetHintText(ConfigTextConstants.LimitSpeedHint)
                    .SetOrder(orderIndex++)
                    .SetRequireRestart(false))
                .AddToggle("speedEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableSpeedIncrease, o => BloodLustSettings.Instance!.EnableSpeedIncrease = o), boolBuilder => boolBuilder
                    .SetRequireRestart(false))
                .SetGroupOrder(_groupIndex++)
            );
        }
    }
}
