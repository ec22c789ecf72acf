/*
 * Registers three setting groups with an MCM fluent settings builder: skill learning rate,
 * character development, and ranged ammo. Every control is bound through a ProxyRef getter/setter
 * pair, so the menu reads and writes BloodLustSettings.Instance (or, for the dropdowns, static
 * properties on Helper and HotKeyHelper) directly, with no copy to sync back. Within a group, each
 * control's configure callback increments the method's own orderIndex parameter, which sets the
 * order of controls inside that group. Across groups, each method takes its position from the
 * class-wide static _groupIndex counter and then increments it, so the order in which callers
 * invoke these methods decides the order of the groups.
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
        /// Adds the skill learning rate group: one integer slider for the mount skill limit,
        /// bounded 300 to 1023, plus a toggle bound to EnableSkillRateEnable. orderIndex is an int
        /// passed by value, so incrementing it here never changes the caller's variable. With the
        /// default of 0, the slider's callback takes order 0 and the local counter moves to 1. No
        /// control in this group sets RequireRestart, so changes apply without restarting.
        /// </summary>
        public static void AddSkillLearningRateSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // SetGroupOrder sits in the middle of the chain, but it still runs while the group is
            // being built: it reads _groupIndex and then bumps it. For example, if _groupIndex is
            // 2 at this point, this group gets order 2 and the next group created gets 3. The
            // toggle has no SetOrder call, so the only ordered control here is the slider.
            builder.CreateGroup(
                ConfigTextConstants.SkillLearningRateText,
                groupBuilder =>
                    groupBuilder
                    .AddInteger(
                        "mountSkillLimit",
                        ConfigTextConstants.MountSkillLimit,
                        300,
                        1023,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.MountSkillLimit,
                            (value) => BloodLustSettings.Instance.MountSkillLimit = value),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false)
                    ).SetGroupOrder(_groupIndex++).AddToggle(
                        "skillRateEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableSkillRateEnable,
                            (value) => BloodLustSettings.Instance.EnableSkillRateEnable = value),
                        boolBuilder => boolBuilder.SetRequireRestart(false)
                    )
                );
        }

        /// <summary>
        /// Adds the character development group: six integer sliders for the level XP curve,
        /// starting attribute and focus points, and the rate at which they are granted per level.
        /// There is no toggle, so this group has no on/off switch of its own. With the default
        /// orderIndex of 0, the callbacks number the six sliders 0 through 5 in the order they are
        /// added, provided each callback runs as its control is added.
        /// </summary>
        public static void AddDevelopmentSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The XP curve base allows 100 to 10000 and the divisor allows 1 to 100; both sliders
            // show the same XpCurveHint. The divisor's lower bound of 1 keeps the menu from ever
            // setting it to zero. The four point sliders each span 1 to 100. SetGroupOrder comes
            // at the end of this chain, but like the other groups it takes the current _groupIndex
            // value and then increments it.
            builder.CreateGroup(
                ConfigTextConstants.DevelopmentText,
                groupBuilder =>
                    groupBuilder
                    .AddInteger(
                        "levelXpBase",
                        ConfigTextConstants.LevelXpCurveBase,
                        100,
                        10000,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.LevelXpCurveBase,
                            (value) => BloodLustSettings.Instance.LevelXpCurveBase = value),
                        integerBuilder => integerBuilder
                        .SetHintText($"{ConfigTextConstants.XpCurveHint}")
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                    )
                    .AddInteger(
                        "levelXpDivisor",
                        ConfigTextConstants.LevelXpCurveDivisor,
                        1,
                        100,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.LevelXpCurveDivisor,
                            (value) => BloodLustSettings.Instance.LevelXpCurveDivisor = value),
                        integerBuilder => integerBuilder
                        .SetHintText($"{ConfigTextConstants.XpCurveHint}")
                        .SetOrder(orderIndex++)
                        .SetRequireRestart(false)
                    )
                    .AddInteger(
                        "attrAtStart",
                        ConfigTextConstants.AttributePointsAtStart,
                        1,
                        100,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.AttributePointsAtStart,
                            (value) => BloodLustSettings.Instance.AttributePointsAtStart = value),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "lvlPerAttr",
                        ConfigTextConstants.LevelsPerAttributePoint,
                        1,
                        100,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.LevelsPerAttributePoint,
                            (value) => BloodLustSettings.Instance.LevelsPerAttributePoint = value),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "focusAtStart",
                        ConfigTextConstants.FocusPointsAtStart,
                        1,
                        100,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.FocusPointsAtStart,
                            (value) => BloodLustSettings.Instance.FocusPointsAtStart = value),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "focusPerLvl",
                        ConfigTextConstants.FocusPointsPerLevel,
                        1,
                        100,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.FocusPointsPerLevel,
                            (value) => BloodLustSettings.Instance.FocusPointsPerLevel = value),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false)
                    ).SetGroupOrder(_groupIndex++)
                );
        }
        /// <summary>
        /// Adds the ranged ammo group. Unlike the other two methods, orderIndex defaults to 1 here,
        /// so its first control is numbered 1 rather than 0. The group holds seven integer sliders,
        /// three bools, three dropdowns and a toggle bound to EnableRangedWeaponIncrease. The three
        /// dropdowns bind to static Dropdown&lt;string&gt; properties on Helper and HotKeyHelper
        /// rather than to BloodLustSettings.Instance, so their current selection lives on those
        /// properties. The 0 passed to each AddDropdown is the initially selected index.
        /// </summary>
        public static void AddAmmoSettings(ISettingsBuilder builder, int orderIndex = 1)
        {
            // Ranges differ by control. The arrow, bolt and throwing amounts span 1 to 5000, and
            // all three show Helper.ApplicableHeroText as their hint. The multi-shot amount also
            // shows that hint but starts at 100, so it cannot go below 100 from the menu. The
            // player, clan and other-hero multi-shot limits each span 1 to 500, and each has its
            // own hint naming who it applies to. Counting every control except the final toggle
            // gives thirteen ordered controls, numbered 1 through 13 with the default start, in
            // the order they are added. The toggle, like the one in the skill group, has no order
            // and becomes the group's enable switch. SetGroupOrder is applied after it, taking and
            // incrementing _groupIndex.
            builder.CreateGroup(
                ConfigTextConstants.AmmoText,
                groupBuilder =>
                    groupBuilder
                    .AddInteger(
                        "increaseArrow",
                        ConfigTextConstants.ArrowNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.ArrowAmountNeedKill,
                            (value) => BloodLustSettings.Instance.ArrowAmountNeedKill = value),
                        integerBuilder => integerBuilder.SetHintText($"{Helper.ApplicableHeroText}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "increaseBolt",
                        ConfigTextConstants.BoltNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.BoltAmountNeedKill,
                            (value) => BloodLustSettings.Instance.BoltAmountNeedKill = value),
                        integerBuilder => integerBuilder.SetHintText($"{Helper.ApplicableHeroText}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "increaseThrowing",
                        ConfigTextConstants.ThrowingNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.ThrowingAmountNeedKill,
                            (value) => BloodLustSettings.Instance.ThrowingAmountNeedKill = value),
                        integerBuilder => integerBuilder.SetHintText($"{Helper.ApplicableHeroText}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "increaseManyShooting",
                        ConfigTextConstants.ManyShootingDetail,
                        100,
                        5000,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.ShootingAmountNeedKill,
                            (value) => BloodLustSettings.Instance.ShootingAmountNeedKill = value),
                        integerBuilder => integerBuilder.SetHintText($"{Helper.ApplicableHeroText}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "PlayerManyShootingLimit",
                        ConfigTextConstants.PlayerManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.PlayerShootingAmountLimit,
                            (value) => BloodLustSettings.Instance.PlayerShootingAmountLimit = value),
                        integerBuilder => integerBuilder.SetHintText($"{ConfigTextConstants.TipPlayer}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "ClanManyShootingLimit",
                        ConfigTextConstants.ClanManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.ClanShootingAmountLimit,
                            (value) => BloodLustSettings.Instance.ClanShootingAmountLimit = value),
                        integerBuilder => integerBuilder.SetHintText($"{ConfigTextConstants.ApplicablePlayerClan}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddInteger(
                        "OtherHeroManyShootingLimit",
                        ConfigTextConstants.OtherHeroManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(
                            () => BloodLustSettings.Instance.OtherHeroShootingAmountLimit,
                            (value) => BloodLustSettings.Instance.OtherHeroShootingAmountLimit = value),
                        integerBuilder => integerBuilder.SetHintText($"{ConfigTextConstants.TipAllHero}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddBool(
                        "infiniteCatapultAmmo",
                        ConfigTextConstants.InfiniteCatapultAmmo,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.InfiniteCatapultAmmo,
                            (value) => BloodLustSettings.Instance.InfiniteCatapultAmmo = value),
                        boolBuilder => boolBuilder.SetHintText($"{ConfigTextConstants.InfiniteCatapultAmmoHint}").SetOrder(orderIndex++).SetRequireRestart(false)
                    )
                    .AddBool(
                        "closeManyShooting",
                        ConfigTextConstants.CloseManyShoot,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.CloseManyShooting,
                            (value) => BloodLustSettings.Instance.CloseManyShooting = value),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++)
                    )
                    .AddDropdown("ArrowPattern",
                        ConfigTextConstants.ArrowPattern,
                        0,
                        new ProxyRef<Dropdown<string>>(() => Helper.ArrowPattern, (o) => Helper.ArrowPattern = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("ArrowPatternChange",
                        ConfigTextConstants.ChangeArrowHotKey,
                        0,
                        new ProxyRef<Dropdown<string>>(() => HotKeyHelper.ChangeArrowMethod, (o) => HotKeyHelper.ChangeArrowMethod = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("ArrowEffect",
                        "效果类型",
                        0,
                        new ProxyRef<Dropdown<string>>(() => Helper.ArrowEffect, (o) => Helper.ArrowEffect = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddBool(
                        "enableRangeWeaponLog",
                        ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableRangedWeaponIncreaseLog,
                            (value) => BloodLustSettings.Instance.EnableRangedWeaponIncreaseLog = value),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++)
                    )
                    .AddToggle(
                        "increaseAmmoEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableRangedWeaponIncrease,
                            (value) => BloodLustSettings.Instance.EnableRangedWeaponIncrease = value),
                        boolBuilder => boolBuilder.SetRequireRestart(false)
                    ).SetGroupOrder(_groupIndex++)
                    );
        }
    }
}
