/*
 * Builds two groups of the mod's in-game settings menu through the MCM fluent builder: one for
 * levelling, attribute and focus values, and one for ranged ammo and multi-shot options. Each
 * entry binds a menu control to a getter/setter pair, so the menu reads and writes live values.
 * Most entries target BloodLustSettings.Instance, while the three dropdowns target static fields
 * on Helper and HotKeyHelper. Both methods advance the shared static _groupIndex, so the order in
 * which callers invoke them decides the order of the two groups in the menu.
 */
using BloodLust.constants;
using BloodLust.helpers;

using MCM.Abstractions.FluentBuilder;
using MCM.Common;

using TaleWorlds.InputSystem;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// orderIndex is captured by the configure lambdas, and each lambda reads it and then
        /// increments it. Entries therefore get consecutive orders in the sequence the builder runs
        /// those lambdas. With the default 0 and the entries configured in listed order,
        /// levelXpBase gets 0 and focusPerLvl gets 5. Passing a different start shifts every entry
        /// by the same amount.
        /// </summary>
        public static void AddDevelopmentSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The group's title comes from ConfigTextConstants.DevelopmentText. Every integer
            // entry passes SetRequireRestart(false), so the menu never marks these values as
            // needing a game restart after an edit.
            builder.CreateGroup(ConfigTextConstants.DevelopmentText, groupBuilder =>
            {
                // Each AddInteger call takes an id, a display label, an inclusive min and max, and
                // a ProxyRef. The ProxyRef getter reads the current settings property, and its
                // setter writes the chosen value straight back. The XP base accepts 100 to 10000,
                // and the remaining five entries accept 1 to 100. The lower bound of 1 keeps the
                // menu from offering zero for the divisor, the starting points or the per-level
                // rates. The two XP entries share one hint. lvlPerAttr and focusPerLvl set no hint
                // text.
                groupBuilder.AddInteger("levelXpBase",
                        ConfigTextConstants.LevelXpCurveBase,
                        100,
                        10000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.LevelXpCurveBase, o => BloodLustSettings.Instance.LevelXpCurveBase = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.XpCurveHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("levelXpDivisor",
                        ConfigTextConstants.LevelXpCurveDivisor,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.LevelXpCurveDivisor, o => BloodLustSettings.Instance.LevelXpCurveDivisor = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.XpCurveHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("attrAtStart",
                        ConfigTextConstants.AttributePointsAtStart,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.AttributePointsAtStart, o => BloodLustSettings.Instance.AttributePointsAtStart = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.StartingAttributesHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("lvlPerAttr",
                        ConfigTextConstants.LevelsPerAttributePoint,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.LevelsPerAttributePoint, o => BloodLustSettings.Instance.LevelsPerAttributePoint = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("focusAtStart",
                        ConfigTextConstants.FocusPointsAtStart,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.FocusPointsAtStart, o => BloodLustSettings.Instance.FocusPointsAtStart = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.StartingFocusesHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("focusPerLvl",
                        ConfigTextConstants.FocusPointsPerLevel,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.FocusPointsPerLevel, o => BloodLustSettings.Instance.FocusPointsPerLevel = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                    .SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// This method works like AddDevelopmentSettings, but the order counter starts at 1 by
        /// default. With entries configured in listed order, increaseArrow gets order 1 and
        /// enableRangeWeaponLog gets 13. The closing toggle takes no order value, so it does not
        /// advance the counter.
        /// </summary>
        public static void AddAmmoSettings(ISettingsBuilder builder, int orderIndex = 1)
        {
            // The group uses ConfigTextConstants.AmmoText as its title. Calling it after
            // AddDevelopmentSettings gives it the next _groupIndex value, which places it below
            // the development group.
            builder.CreateGroup(ConfigTextConstants.AmmoText, groupBuilder =>
            {
                // The first three per-kill amounts for arrows, bolts and throwing weapons allow 1
                // to 5000. The many-shooting amount starts at 100 instead, so values below 100
                // cannot be chosen there. The three shooting limits for the player, the clan and
                // other heroes allow 1 to 500, and each carries its own hint naming who it applies
                // to. The boolean entries bind the same way through ProxyRef<bool>. The three
                // dropdowns pass 0 as their initially selected index and bind to static
                // Dropdown<string> fields, so their selection state lives in Helper and
                // HotKeyHelper rather than in the settings instance. The final AddToggle becomes
                // the group's on/off switch, bound to EnableRangedWeaponIncrease. It uses no order
                // because it sits with the group header instead of among the ordered entries. The
                // ids such as increaseArrow or ArrowPattern identify each entry within the
                // builder, so they must stay unique across the menu.
                groupBuilder.AddInteger("increaseArrow",
                        ConfigTextConstants.ArrowNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.ArrowAmountNeedKill, o => BloodLustSettings.Instance.ArrowAmountNeedKill = o),
                        integerBuilder => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("increaseBolt",
                        ConfigTextConstants.BoltNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.BoltAmountNeedKill, o => BloodLustSettings.Instance.BoltAmountNeedKill = o),
                        integerBuilder => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("increaseThrowing",
                        ConfigTextConstants.ThrowingNumberDetail,
                        1,
                        5000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.ThrowingAmountNeedKill, o => BloodLustSettings.Instance.ThrowingAmountNeedKill = o),
                        integerBuilder => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("increaseManyShooting",
                        ConfigTextConstants.ManyShootingDetail,
                        100,
                        5000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.ShootingAmountNeedKill, o => BloodLustSettings.Instance.ShootingAmountNeedKill = o),
                        integerBuilder => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("PlayerManyShootingLimit",
                        ConfigTextConstants.PlayerManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.PlayerShootingAmountLimit, o => BloodLustSettings.Instance.PlayerShootingAmountLimit = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.TipPlayer).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("ClanManyShootingLimit",
                        ConfigTextConstants.ClanManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.ClanShootingAmountLimit, o => BloodLustSettings.Instance.ClanShootingAmountLimit = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.ApplicablePlayerClan).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddInteger("OtherHeroManyShootingLimit",
                        ConfigTextConstants.OtherHeroManyShootLimit,
                        1,
                        500,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.OtherHeroShootingAmountLimit, o => BloodLustSettings.Instance.OtherHeroShootingAmountLimit = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.TipAllHero).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("infiniteCatapultAmmo",
                        ConfigTextConstants.InfiniteCatapultAmmo,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.InfiniteCatapultAmmo, value => BloodLustSettings.Instance.InfiniteCatapultAmmo = value),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.InfiniteCatapultAmmoHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("enableNavalBallistaMultiShot",
                        ConfigTextConstants.NavalBallistaMultiShot,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableNavalBallistaMultiShot, value => BloodLustSettings.Instance.EnableNavalBallistaMultiShot = value),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.NavalBallistaMultiShotHint).SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("closeManyShooting",
                        ConfigTextConstants.CloseManyShoot,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.CloseManyShooting, o => BloodLustSettings.Instance.CloseManyShooting = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("ArrowPattern",
                        ConfigTextConstants.ArrowPattern,
                        0,
                        new ProxyRef<Dropdown<string>>(() => Helper.ArrowPattern, o => Helper.ArrowPattern = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("ArrowPatternChange",
                        ConfigTextConstants.ChangeArrowHotKey,
                        0,
                        new ProxyRef<Dropdown<string>>(() => HotKeyHelper.ChangeArrowMethod, o => HotKeyHelper.ChangeArrowMethod = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("ArrowEffect",
                        ConfigTextConstants.ArrowEffectType,
                        0,
                        new ProxyRef<Dropdown<string>>(() => Helper.ArrowEffect, o => Helper.ArrowEffect = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddBool("enableRangeWeaponLog",
                        ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableRangedWeaponIncreaseLog, o => BloodLustSettings.Instance.EnableRangedWeaponIncreaseLog = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddToggle("increaseAmmoEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableRangedWeaponIncrease, o => BloodLustSettings.Instance.EnableRangedWeaponIncrease = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false))
                    .SetGroupOrder(_groupIndex++);
            });
        }
    }
}
