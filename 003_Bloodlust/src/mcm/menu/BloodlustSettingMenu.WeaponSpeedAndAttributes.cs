/*
 * Builds three groups of the mod's in-game settings menu using MCM's fluent builder: weapon speed
 * limits, attribute and focus growth, and automatic point allocation. Each control is bound
 * through a ProxyRef whose getter and setter lambdas read or write a property on
 * BloodLustSettings.Instance at access time, so the menu edits the live settings object rather
 * than a copy. Within a group, controls are ordered by the captured orderIndex parameter. Groups
 * are ordered by the shared static _groupIndex counter, which each method increments once, so the
 * order in which callers invoke these methods sets the order the groups appear in.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// Adds the weapon speed limit group, with one float control for each of the six weapon
        /// classes; orderIndex is the first display order used inside the group and defaults to 0.
        /// </summary>
        public static void AddWeaponSpeedLimitSettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = 0)
        {
            // Each control's configuration lambda uses the captured orderIndex and then increments
            // it. If the lambdas run in the order written, the default orderIndex of 0 gives the
            // six controls orders 0 through 5 and leaves orderIndex at 6. Every control accepts
            // values from 1 to 10, shows the same LimitSpeedHint text and is marked as not needing
            // a restart. The group takes the current _groupIndex and then bumps it for the next
            // group.
            builder.CreateGroup(ConfigTextConstants.WeaponSpeedLimitText, (groupBuilder) => groupBuilder
                .AddFloatingInteger("limitOneHanded", ConfigTextConstants.LimitSpeedOneHanded, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedOneHanded, (o) => BloodLustSettings.Instance.LimitSpeedOneHanded = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddFloatingInteger("limitTwoHanded", ConfigTextConstants.LimitSpeedTwoHanded, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedTwoHanded, (o) => BloodLustSettings.Instance.LimitSpeedTwoHanded = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddFloatingInteger("limitPolearm", ConfigTextConstants.LimitSpeedPolearm, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedPolearm, (o) => BloodLustSettings.Instance.LimitSpeedPolearm = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddFloatingInteger("limitBow", ConfigTextConstants.LimitSpeedBow, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedBow, (o) => BloodLustSettings.Instance.LimitSpeedBow = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddFloatingInteger("limitCrossbow", ConfigTextConstants.LimitSpeedCrossbow, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedCrossbow, (o) => BloodLustSettings.Instance.LimitSpeedCrossbow = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddFloatingInteger("limitThrowing", ConfigTextConstants.LimitSpeedThrowing, 1f, 10f, new ProxyRef<float>(() => BloodLustSettings.Instance.LimitSpeedThrowing, (o) => BloodLustSettings.Instance.LimitSpeedThrowing = o), (floatBuilder) => floatBuilder.SetHintText(ConfigTextConstants.LimitSpeedHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// Adds the attribute and focus growth group: kill-count thresholds, the amount added per
        /// increase, caps on level, attribute, focus and skill, a log switch, and the group's
        /// enable toggle bound to EnableAttributeIncrease.
        /// </summary>
        public static void AddAttributeSettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = 0)
        {
            // The integer ranges are fixed here. The attribute kill threshold runs 100 to 10000,
            // the amount per increase 1 to 10 and the focus kill threshold 50 to 10000. The level
            // cap runs 62 to 5000, the attribute cap 10 to 10000, the focus cap 5 to 10000 and the
            // skill cap 300 to 100000. Only the three growth settings carry the
            // Helper.ApplicableHeroText hint. The skill cap is the one control in this file
            // flagged SetRequireRestart(true), and its hint is TipRestart. The toggle gets no
            // SetOrder call, so it takes no orderIndex number, and the seven numbered controls
            // advance orderIndex by seven.
            builder.CreateGroup(ConfigTextConstants.AttributeText, (groupBuilder) => groupBuilder
                .AddInteger("increaseAttribute", ConfigTextConstants.AttributeNumber, 100, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.AttributeIncreaseNeedKill, (o) => BloodLustSettings.Instance.AttributeIncreaseNeedKill = o), (integerBuilder) => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("increaseAttributeAmount", ConfigTextConstants.AttributeAmount, 1, 10, new ProxyRef<int>(() => BloodLustSettings.Instance.AttributeIncreaseAmount, (o) => BloodLustSettings.Instance.AttributeIncreaseAmount = o), (integerBuilder) => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("increaseFocus", ConfigTextConstants.FocusNumber, 50, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.FocusIncreaseNeedKill, (o) => BloodLustSettings.Instance.FocusIncreaseNeedKill = o), (integerBuilder) => integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("levelLimit", ConfigTextConstants.LevelLimit, 62, 5000, new ProxyRef<int>(() => BloodLustSettings.Instance.LevelLimit, (o) => BloodLustSettings.Instance.LevelLimit = o), (integerBuilder) => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("attributeLimit", ConfigTextConstants.AttributeLimit, 10, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.AttributeLimit, (o) => BloodLustSettings.Instance.AttributeLimit = o), (integerBuilder) => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("focusLimit", ConfigTextConstants.FocusLimit, 5, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.FocusLimit, (o) => BloodLustSettings.Instance.FocusLimit = o), (integerBuilder) => integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("skillLimit", ConfigTextConstants.SkillLimit, 300, 100000, new ProxyRef<int>(() => BloodLustSettings.Instance.SkillLimit, (o) => BloodLustSettings.Instance.SkillLimit = o), (integerBuilder) => integerBuilder.SetHintText(ConfigTextConstants.TipRestart).SetOrder(orderIndex++).SetRequireRestart(true))
                .AddBool("enableAttributeLog", ConfigTextConstants.EnableLog, new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableAttributeIncreaseLog, (o) => BloodLustSettings.Instance.EnableAttributeIncreaseLog = o), (boolBuilder) => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .SetGroupOrder(_groupIndex++)
                .AddToggle("increaseAttributeEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableAttributeIncrease, (o) => BloodLustSettings.Instance.EnableAttributeIncrease = o), (boolBuilder) => boolBuilder.SetRequireRestart(false))
            );
        }

        /// <summary>
        /// Adds the automatic allocation group, covering attribute, focus, player and melee-skill
        /// allocation, the two-perk switch, an allocation rate and the group's enable toggle bound
        /// to EnableAutoAllocate.
        /// </summary>
        public static void AddAutoAllocationSettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = 0)
        {
            // AutoAllocateRate is limited to the range 0 to 100. Only the player option shows a
            // hint, AutoAllocatePlayerHint. None of the controls here require a restart. The six
            // numbered controls each take and advance orderIndex, while the toggle is not given an
            // order. As in the other two groups, SetGroupOrder reads _groupIndex and increments
            // it.
            builder.CreateGroup(ConfigTextConstants.AutoAllocateTitle, (groupBuilder) => groupBuilder
                .AddBool("autoAllocateAttribute", ConfigTextConstants.AutoAllocateAttribute, new ProxyRef<bool>(() => BloodLustSettings.Instance.AutoAllocateAttribute, (o) => BloodLustSettings.Instance.AutoAllocateAttribute = o), (boolBuilder) => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("autoAllocateFocus", ConfigTextConstants.AutoAllocateFocus, new ProxyRef<bool>(() => BloodLustSettings.Instance.AutoAllocateFocus, (o) => BloodLustSettings.Instance.AutoAllocateFocus = o), (boolBuilder) => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("autoAllocatePlayer", ConfigTextConstants.AutoAllocatePlayer, new ProxyRef<bool>(() => BloodLustSettings.Instance.AutoAllocatePlayer, (o) => BloodLustSettings.Instance.AutoAllocatePlayer = o), (boolBuilder) => boolBuilder.SetHintText(ConfigTextConstants.AutoAllocatePlayerHint).SetRequireRestart(false).SetOrder(orderIndex++))
                .AddInteger("autoAllocateRate", ConfigTextConstants.AutoAllocateRate, 0, 100, new ProxyRef<int>(() => BloodLustSettings.Instance.AutoAllocateRate, (o) => BloodLustSettings.Instance.AutoAllocateRate = o), (integerBuilder) => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("autoAllocateMeleeSkills", ConfigTextConstants.AutoAllocateMeleeSkills, new ProxyRef<bool>(() => BloodLustSettings.Instance.AutoAllocateMeleeSkills, (o) => BloodLustSettings.Instance.AutoAllocateMeleeSkills = o), (integerBuilder) => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("enableTwoPerk", ConfigTextConstants.TwoPerk, new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableTwoPerk, (o) => BloodLustSettings.Instance.EnableTwoPerk = o), (integerBuilder) => integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddToggle("enableAutoAllocate", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableAutoAllocate, (o) => BloodLustSettings.Instance.EnableAutoAllocate = o), (boolBuilder) => boolBuilder.SetRequireRestart(false))
                .SetGroupOrder(_groupIndex++)
            );
        }
    }
}
