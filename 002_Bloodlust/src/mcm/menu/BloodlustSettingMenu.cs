/*
 * Builds the mod's settings menu by adding groups of sliders, toggles and a button to a fluent
 * settings builder. Each numeric or boolean entry is tied to a property of
 * BloodLustSettings.Instance through getter and setter delegates, so the menu reads and writes
 * that singleton directly. A caller first gets a builder from CreateBaseSettingsBuilder, then
 * passes it to the Add methods. The static _groupIndex counter is shared by the health and age
 * methods, so the order of those calls decides the order of their groups.
 */
using BloodLust.constants;
using BloodLust.helpers;

using System;

using Bloodlust.Feedback;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// Next group order for the health and age groups; each of those methods uses it and then
        /// increments it. It is never reset, so the first group added gets 0, the next 1, and
        /// calling a method again keeps counting.
        /// </summary>
        private static int _groupIndex = 0;

        /// <summary>
        /// Adds a group with one button that calls FeedbackController.Open when pressed; it has no
        /// stored value to persist.
        /// </summary>
        public static void AddFeedbackSettings(ISettingsBuilder builder)
        {
            builder.CreateGroup(FeedbackTexts.Group, groupBuilder =>
            {
                // The button's value is a StorageRef holding the Open action. Its group order of
                // -2 is lower than any order _groupIndex produces, since that counter starts at 0.
                groupBuilder.AddButton(
                    "bloodlustFeedback",
                    FeedbackTexts.Button,
                    new StorageRef(new Action(FeedbackController.Open)),
                    FeedbackTexts.Button,
                    delegate (ISettingsPropertyButtonBuilder buttonBuilder)
                    {
                        // The feedback button has no stored value, so changing nothing here needs
                        // a restart.
                        buttonBuilder
                            .SetHintText(FeedbackTexts.ButtonHint)
                            .SetRequireRestart(false);
                    }
                ).SetGroupOrder(-2);
            });
        }

        /// <summary>
        /// Returns null when BaseSettingsBuilder.Create returns null, because of the ?. below, so
        /// callers must check the result before adding groups.
        /// </summary>
        public static ISettingsBuilder CreateBaseSettingsBuilder(string id, string folderName, string displayName)
        {
            // The same folderName is used as both the folder and the subfolder, and settings are
            // saved in xml format.
            return BaseSettingsBuilder
                .Create(id, displayName)
                ?.SetFormat("xml")
                .SetFolderName(folderName)
                .SetSubFolder(folderName);
        }

        /// <summary>
        /// Adds the health group: kill count and amount for raising the health limit, heal on
        /// attack, regeneration, auto heal, auto shield repair, a group toggle and a log switch.
        /// orderIndex is captured by every builder callback below and incremented in each one, so
        /// with the default 0 and callbacks run in the order added, the eight entries get orders 0
        /// to 7.
        /// </summary>
        public static void AddHealthLimitSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(ConfigTextConstants.HealthLimitText, groupBuilder =>
            {
                // Each AddInteger gets an id, a display text, a minimum and maximum, and a
                // ProxyRef. For example needKillCount only allows values from 30 to 10000. The
                // ProxyRef getter and setter read and write the current BloodLustSettings.Instance
                // each time they are called.
                groupBuilder
                    .AddInteger(
                        "needKillCount",
                        ConfigTextConstants.HealthLimitNeedKillDetail,
                        30,
                        10000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.IncreaseHealthLimitNeedKill, o => BloodLustSettings.Instance.IncreaseHealthLimitNeedKill = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            // orderIndex++ takes the current value and then increments the
                            // captured parameter, so the next entry's callback sees the next
                            // number.
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "increaseHealthLimit",
                        ConfigTextConstants.HealthLimitIncreaseAmount,
                        1,
                        10,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.IncreaseHealthLimitAmount, o => BloodLustSettings.Instance.IncreaseHealthLimitAmount = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "attackHeal",
                        ConfigTextConstants.AttackHeal,
                        0,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.AttackHeal, o => BloodLustSettings.Instance.AttackHeal = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "regenerateHealth",
                        ConfigTextConstants.RegenerateHealthDetail,
                        0,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.RegenerateHealth, o => BloodLustSettings.Instance.RegenerateHealth = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "autoHeal",
                        ConfigTextConstants.AutoHealDetail,
                        0,
                        1000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.AutoHealNeedKill, o => BloodLustSettings.Instance.AutoHealNeedKill = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "autoShieldRepair",
                        ConfigTextConstants.AutoShieldRepairDetail,
                        0,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.AutoShieldRepair, o => BloodLustSettings.Instance.AutoShieldRepair = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            // Shield repair uses its own hint text instead of the shared hero hint
                            // used by the other entries in this group.
                            integerBuilder
                                .SetHintText(ConfigTextConstants.AutoShieldRepairHint)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddToggle(
                        "healthIncreaseEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableHealthIncrease, o => BloodLustSettings.Instance.EnableHealthIncrease = o),
                        delegate (ISettingsPropertyGroupToggleBuilder boolBuilder)
                        {
                            // AddToggle adds a group toggle, not a plain bool. It is bound to
                            // EnableHealthIncrease and switches the whole health group on or off.
                            boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++);
                        }
                    )
                    .AddBool(
                        "enableHealthLimitLog",
                        ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableHealthIncreaseLog, o => BloodLustSettings.Instance.EnableHealthIncreaseLog = o),
                        delegate (ISettingsPropertyBoolBuilder boolBuilder)
                        {
                            // The log switch is a plain bool that follows the group toggle in
                            // order. The group then takes the current _groupIndex and increments
                            // it.
                            boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++);
                        }
                    )
                    .SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Adds the age group with the same pattern as the health group. It has a decrease amount
        /// and a minimum age for each sex, then a group toggle and a log switch. With the default
        /// orderIndex of 0 its six entries get orders 0 to 5.
        /// </summary>
        public static void AddAgeSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(ConfigTextConstants.AgeText, groupBuilder =>
            {
                // Decrease amounts range from 1 to 100, and minimum ages from 18 to 50, for both
                // sexes.
                groupBuilder
                    .AddInteger(
                        "decreaseAgeMale",
                        ConfigTextConstants.AgeDetailMale,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DecreaseAgeMale, o => BloodLustSettings.Instance.DecreaseAgeMale = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            // All age entries apply without a restart, so a changed value takes
                            // effect through the ProxyRef setter as soon as the menu writes it.
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "minAgeMale",
                        ConfigTextConstants.MinAgeMale,
                        18,
                        50,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.MinAgeMale, o => BloodLustSettings.Instance.MinAgeMale = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "decreaseAgeFemale",
                        ConfigTextConstants.AgeDetailFemale,
                        1,
                        100,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DecreaseAgeFemale, o => BloodLustSettings.Instance.DecreaseAgeFemale = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddInteger(
                        "minAgeFemale",
                        ConfigTextConstants.MinAgeFemale,
                        18,
                        50,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.MinAgeFemale, o => BloodLustSettings.Instance.MinAgeFemale = o),
                        delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                        {
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                    )
                    .AddToggle(
                "decreaseAgeEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableAgeDecrease, o => BloodLustSettings.Instance.EnableAgeDecrease = o),
                        delegate (ISettingsPropertyGroupToggleBuilder boolBuilder)
                        {
                            // The age group toggle is bound to EnableAgeDecrease. Because it uses
                            // the shared orderIndex, it comes after the four integers.
                            boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++);
                        }
                    )
                    .AddBool(
                        "enableAgeDecreaseLog",
                        ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableAgeDecreaseLog, o => BloodLustSettings.Instance.EnableAgeDecreaseLog = o),
                        delegate (ISettingsPropertyBoolBuilder boolBuilder)
                        {
                            // This group takes its order from the same _groupIndex as the health
                            // group. If AddHealthLimitSettings ran first, health gets 0 and age
                            // gets 1.
                            boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++);
                        }
                    )
                    .SetGroupOrder(_groupIndex++);
            });
        }
    }
}
