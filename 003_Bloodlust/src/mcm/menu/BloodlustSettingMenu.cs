/*
 * Registers the mod's settings with the MCM fluent builder: one call creates a base builder stored
 * as XML under a named folder, and each Add method then attaches one titled group of sliders and
 * checkboxes to that builder. Every entry binds through a ProxyRef whose getter and setter lambdas
 * read and write a property on BloodLustSettings.Instance, so the menu edits that shared settings
 * object directly rather than keeping its own copy. The static _groupIndex gives each group its
 * position, so the order in which callers invoke the Add methods becomes the order the groups
 * appear. Instance must be non-null whenever the menu runs those lambdas; the null-forgiving
 * operator only silences the compiler, so a null instance would throw at that point.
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
        /// Shared by every Add method and incremented once per group, for example 0 for the first
        /// group added and 1 for the second; nothing here resets it, so groups added to a later
        /// builder continue the count instead of restarting at 0.
        /// </summary>
        private static int _groupIndex;

        /// <summary>
        /// Callers must build the base settings with this first and then pass the result to the Add
        /// methods, which call CreateGroup on it without a null check.
        /// </summary>
        public static ISettingsBuilder CreateBaseSettingsBuilder(string id, string folderName, string displayName)
        {
            // The null-conditional means a null result from Create is returned as null instead of
            // throwing, so callers must check for it. The same folderName is used as both the
            // folder and the subfolder.
            return BaseSettingsBuilder.Create(id, displayName)?.SetFormat("xml").SetFolderName(folderName).SetSubFolder(folderName);
        }

        /// <summary>
        /// The orderIndex parameter is captured by every callback below, so each callback run reads
        /// the current value and increments the one shared variable. With the default 0 and the
        /// eight callbacks each run once in sequence, the entries get orders 0 through 7. A caller
        /// can pass a different start value to shift them.
        /// </summary>
        public static void AddHealthLimitSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Integer limits are min then max: kills needed 30 to 10000, health gain 1 to 10,
            // attack heal, regeneration and shield repair 0 to 100, auto-heal kills 0 to 1000.
            // Every entry sets SetRequireRestart(false), so edits take effect without restarting.
            // The shield entry uses its own hint text, while the other integer entries share
            // Helper.ApplicableHeroText. The enable flag is added with AddToggle and the log flag
            // with AddBool.
            builder.CreateGroup(
                        ConfigTextConstants.HealthLimitText,
                        groupBuilder => groupBuilder.AddInteger(
                            "needKillCount",
                            ConfigTextConstants.HealthLimitNeedKillDetail,
                            30,
                            10000,
                            new ProxyRef<int>(() => BloodLustSettings.Instance!.IncreaseHealthLimitNeedKill, o => BloodLustSettings.Instance!.IncreaseHealthLimitNeedKill = o),
                            integerBuilder =>
                                integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("increaseHealthLimit",
                             ConfigTextConstants.HealthLimitIncreaseAmount,
                             1,
                             10,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.IncreaseHealthLimitAmount, o => BloodLustSettings.Instance!.IncreaseHealthLimitAmount = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("attackHeal",
                             ConfigTextConstants.AttackHeal,
                             0,
                             100,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.AttackHeal, o => BloodLustSettings.Instance!.AttackHeal = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("regenerateHealth",
                             ConfigTextConstants.RegenerateHealthDetail,
                             0,
                             100,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.RegenerateHealth, o => BloodLustSettings.Instance!.RegenerateHealth = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("autoHeal",
                             ConfigTextConstants.AutoHealDetail,
                             0,
                             1000,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.AutoHealNeedKill, o => BloodLustSettings.Instance!.AutoHealNeedKill = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("autoShieldRepair",
                             ConfigTextConstants.AutoShieldRepairDetail,
                             0,
                             100,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.AutoShieldRepair, o => BloodLustSettings.Instance!.AutoShieldRepair = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(ConfigTextConstants.AutoShieldRepairHint).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddToggle("healthIncreaseEnable",
                             ConfigTextConstants.EnableOrCloseText,
                             new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableHealthIncrease, o => BloodLustSettings.Instance!.EnableHealthIncrease = o),
                             boolBuilder =>
                                 boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                        .AddBool("enableHealthLimitLog",
                             ConfigTextConstants.EnableLog,
                             new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableHealthIncreaseLog, o => BloodLustSettings.Instance!.EnableHealthIncreaseLog = o),
                             boolBuilder =>
                                 boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                        .SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// Builds the same kind of group as the health settings, with the same order-counter
        /// behaviour, taking the next _groupIndex value. If it is called after
        /// AddHealthLimitSettings, this group therefore appears below the health group.
        /// </summary>
        public static void AddAgeSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Male and female values are configured separately. The decrease amounts range from 1
            // to 100 and the minimum ages from 18 to 50. The shared enable toggle and log flag
            // come last, so with a start of 0 they get orders 4 and 5.
            builder.CreateGroup(
                    ConfigTextConstants.AgeText,
                    groupBuilder => groupBuilder.AddInteger("decreaseAgeMale",
                             ConfigTextConstants.AgeDetailMale,
                             1,
                             100,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.DecreaseAgeMale, o => BloodLustSettings.Instance!.DecreaseAgeMale = o),
                             integerBuilder =>
                                    integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("minAgeMale",
                             ConfigTextConstants.MinAgeMale,
                             18,
                             50,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.MinAgeMale, o => BloodLustSettings.Instance!.MinAgeMale = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("decreaseAgeFemale",
                             ConfigTextConstants.AgeDetailFemale,
                             1,
                             100,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.DecreaseAgeFemale, o => BloodLustSettings.Instance!.DecreaseAgeFemale = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddInteger("minAgeFemale",
                             ConfigTextConstants.MinAgeFemale,
                             18,
                             50,
                             new ProxyRef<int>(() => BloodLustSettings.Instance!.MinAgeFemale, o => BloodLustSettings.Instance!.MinAgeFemale = o),
                             integerBuilder =>
                                 integerBuilder.SetHintText(Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                         .AddToggle("decreaseAgeEnable",
                             ConfigTextConstants.EnableOrCloseText,
                             new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableAgeDecrease, o => BloodLustSettings.Instance!.EnableAgeDecrease = o),
                             boolBuilder =>
                                 boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                        .AddBool("enableAgeDecreaseLog",
                             ConfigTextConstants.EnableLog,
                             new ProxyRef<bool>(() => BloodLustSettings.Instance!.EnableAgeDecreaseLog, o => BloodLustSettings.Instance!.EnableAgeDecreaseLog = o),
                             boolBuilder =>
                                 boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                        .SetGroupOrder(_groupIndex++));
        }
    }
}
