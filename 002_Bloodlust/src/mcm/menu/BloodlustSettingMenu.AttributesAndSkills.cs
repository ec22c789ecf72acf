/*
 * Registers three settings groups on an MCM fluent settings builder, one per method, and binds
 * each control to a property of BloodLustSettings.Instance through a ProxyRef getter and setter
 * pair. Each method takes the builder and a starting orderIndex. Its configuring lambdas capture
 * that parameter and advance it once per ordered setting, so item positions within a group run on
 * from the value passed in. Group positions come from the class-level _groupIndex counter, which
 * each method advances once through SetGroupOrder, so the order in which callers invoke these
 * methods decides the order in which the groups appear.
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
        /// Builds the attribute group: kill thresholds for attribute and focus increases, the
        /// amount per increase, caps for level, attribute, focus and skill, a log switch and the
        /// group's enable toggle.
        /// </summary>
        public static void AddAttributeSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(ConfigTextConstants.AttributeText, (groupBuilder) =>
            {
                // The ProxyRef lambdas read BloodLustSettings.Instance again on every get and set,
                // so the menu edits whatever object Instance returns at that moment, not one
                // captured when the menu was built. The two numbers after the label are the slider
                // minimum and maximum, here 100 to 10000 kills.
                groupBuilder
                    .AddInteger("increaseAttribute", ConfigTextConstants.AttributeNumber,100,10000, (new ProxyRef<int>(
                    () => BloodLustSettings.Instance.AttributeIncreaseNeedKill,
                    v => BloodLustSettings.Instance.AttributeIncreaseNeedKill = v)), integerBuilder =>
                    {
                        // orderIndex++ yields the current value and then advances the captured
                        // parameter. With the default 0 and the lambdas run in chain order, this
                        // setting takes 0, the amount takes 1, focus takes 2 and the level limit
                        // takes 3.
                        integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false);
                    })
                    .AddInteger("increaseAttributeAmount", ConfigTextConstants.AttributeAmount, 1, 10, (new ProxyRef<int>(
                    () => BloodLustSettings.Instance.AttributeIncreaseAmount,
                    v => BloodLustSettings.Instance.AttributeIncreaseAmount = v)), integerBuilder =>
                    {
                        // The amount is limited to 1 to 10, so this control can never store zero
                        // or a negative step.
                        integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false);
                    })
                    .AddInteger("increaseFocus", ConfigTextConstants.FocusNumber, 50, 10000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.FocusIncreaseNeedKill,
                        v => BloodLustSettings.Instance.FocusIncreaseNeedKill = v)), integerBuilder =>
                        {
                            integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .AddInteger("levelLimit", ConfigTextConstants.LevelLimit, 62, 5000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.LevelLimit,
                        v => BloodLustSettings.Instance.LevelLimit = v)), integerBuilder =>
                        {
                            // The level, attribute and focus caps set no hint text, unlike the
                            // kill-threshold settings above, which show Helper.ApplicableHeroText.
                            integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .AddInteger("attributeLimit", ConfigTextConstants.AttributeLimit, 10, 10000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.AttributeLimit,
                        v => BloodLustSettings.Instance.AttributeLimit = v)), integerBuilder =>
                        {
                            integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .AddInteger("focusLimit", ConfigTextConstants.FocusLimit, 5, 10000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.FocusLimit,
                        v => BloodLustSettings.Instance.FocusLimit = v)), integerBuilder =>
                        {
                            integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .AddInteger("skillLimit", ConfigTextConstants.SkillLimit, 300, 100000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.SkillLimit,
                        v => BloodLustSettings.Instance.SkillLimit = v)), integerBuilder =>
                        {
                            // skillLimit is the only setting in this file marked
                            // SetRequireRestart(true), and its TipRestart hint tells the user so.
                            // Its range also reaches 100000, ten times the other caps.
                            integerBuilder.SetHintText(ConfigTextConstants.TipRestart).SetOrder(orderIndex++).SetRequireRestart(true);
                        })
                    .AddBool("enableAttributeLog", ConfigTextConstants.EnableLog, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableAttributeIncreaseLog,
                        v => BloodLustSettings.Instance.EnableAttributeIncreaseLog = v)), boolBuilder =>
                        {
                            // Bool settings draw from the same captured counter, so the log switch
                            // is ordered after the seven integers.
                            boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .SetGroupOrder(_groupIndex++)
                    .AddToggle("increaseAttributeEnable", ConfigTextConstants.EnableOrCloseText, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableAttributeIncrease,
                        v => BloodLustSettings.Instance.EnableAttributeIncrease = v)), boolBuilder =>
                        {
                            // The toggle is added with AddToggle and takes no SetOrder, so it uses
                            // no orderIndex value. The SetGroupOrder call just before it advances
                            // _groupIndex once for this group.
                            boolBuilder.SetRequireRestart(false);
                        });
            });
        }

        /// <summary>
        /// Builds the auto-allocation group: switches for attributes, focus, the player, melee
        /// skills and the two-perk option, plus a 0 to 100 rate, all applied without a restart.
        /// </summary>
        public static void AddAutoAllocationSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(ConfigTextConstants.AutoAllocateTitle, (groupBuilder) =>
            {
                groupBuilder
                    .AddBool("autoAllocateAttribute", ConfigTextConstants.AutoAllocateAttribute, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.AutoAllocateAttribute,
                        v => BloodLustSettings.Instance.AutoAllocateAttribute = v)), boolBuilder =>
                        {
                            boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddBool("autoAllocateFocus", ConfigTextConstants.AutoAllocateFocus, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.AutoAllocateFocus,
                        v => BloodLustSettings.Instance.AutoAllocateFocus = v)), boolBuilder =>
                        {
                            boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddBool("autoAllocatePlayer", ConfigTextConstants.AutoAllocatePlayer, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.AutoAllocatePlayer,
                        v => BloodLustSettings.Instance.AutoAllocatePlayer = v)), boolBuilder =>
                        {
                            // autoAllocatePlayer is the only item in this group that carries hint
                            // text.
                            boolBuilder.SetHintText(ConfigTextConstants.AutoAllocatePlayerHint).SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddInteger("autoAllocateRate", ConfigTextConstants.AutoAllocateRate, 0, 100, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.AutoAllocateRate,
                        v => BloodLustSettings.Instance.AutoAllocateRate = v)), integerBuilder =>
                        {
                            // The range starts at 0, so a rate of zero is a value the menu can
                            // store.
                            integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddBool("autoAllocateMeleeSkills", ConfigTextConstants.AutoAllocateMeleeSkills, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.AutoAllocateMeleeSkills,
                        v => BloodLustSettings.Instance.AutoAllocateMeleeSkills = v)), integerBuilder =>
                        {
                            integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddBool("enableTwoPerk", ConfigTextConstants.TwoPerk, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableTwoPerk,
                        v => BloodLustSettings.Instance.EnableTwoPerk = v)), integerBuilder =>
                        {
                            integerBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                        })
                    .AddToggle("enableAutoAllocate", ConfigTextConstants.EnableOrCloseText, (new ProxyRef<bool>(
                            () => BloodLustSettings.Instance.EnableAutoAllocate,
                            v => BloodLustSettings.Instance.EnableAutoAllocate = v)), boolBuilder =>
                        {
                            // Here SetGroupOrder is chained after the toggle instead of before it.
                            // It is still called once for the group, so _groupIndex advances by
                            // one, as in the other two methods.
                            boolBuilder.SetRequireRestart(false);
                        }).SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Builds the skill learning rate group from a kill threshold and a mount skill cap,
        /// switched on and off by its own toggle.
        /// </summary>
        public static void AddSkillLearningRateSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(ConfigTextConstants.SkillLearningRateText, (groupBuilder) =>
            {
                groupBuilder
                    .AddInteger("skillLearningRateNeedKill", ConfigTextConstants.SkillLearningRate, 1, 100000, (new ProxyRef<int>(
                        () => BloodLustSettings.Instance.SkillLearningRateNeedKill,
                        v => BloodLustSettings.Instance.SkillLearningRateNeedKill = v)), integerBuilder =>
                        {
                            // The minimum of 1 keeps this control from storing zero or a negative
                            // kill count. The same SkillLearningRateHint is reused on the group
                            // toggle below.
                            integerBuilder.SetHintText(ConfigTextConstants.SkillLearningRateHint).SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .AddInteger("mountSkillLimit", ConfigTextConstants.MountSkillLimit, 300, 1023, (new ProxyRef<int>(
                            () => BloodLustSettings.Instance.MountSkillLimit,
                            v => BloodLustSettings.Instance.MountSkillLimit = v)), integerBuilder =>
                        {
                            // mountSkillLimit shares skillLimit's minimum of 300 but is capped at
                            // 1023 instead of 100000. Unlike skillLimit, it applies without a
                            // restart.
                            integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false);
                        })
                    .SetGroupOrder(_groupIndex++)
                    .AddToggle("skillRateEnable", ConfigTextConstants.SkillLearningRateBonusEnabled, (new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableSkillRateEnable,
                        v => BloodLustSettings.Instance.EnableSkillRateEnable = v)), boolBuilder =>
                        {
                            // The toggle label comes from SkillLearningRateBonusEnabled rather
                            // than the EnableOrCloseText shared by the other two groups' toggles.
                            boolBuilder.SetHintText(ConfigTextConstants.SkillLearningRateHint).SetRequireRestart(false);
                        });
            });
        }
    }
}
