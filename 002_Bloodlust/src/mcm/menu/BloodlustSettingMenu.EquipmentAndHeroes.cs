/*
 * Builds three Mod Configuration Menu groups (equipment changes, hero switching and enemy hero
 * death) through MCM's fluent settings builder. Each method registers one group on the builder it
 * is given. Every entry is bound through a ProxyRef to a property of BloodLustSettings.Instance or
 * of HotKeyHelper, so the menu reads and writes those properties directly. The item order comes
 * from the method's orderIndex argument, and the group order comes from the class-wide _groupIndex
 * counter, so the order in which callers invoke these methods sets the order of the groups.
 */
using MCM.Abstractions.FluentBuilder;
using MCM.Common;
using MCM.Abstractions.Base.Global;
using BloodLust.constants;
using BloodLust.helpers;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        #region Equipment change settings

        /// <summary>
        /// Adds the equipment group: a 0–100 probability, an exclusion text, three bool switches
        /// and an enable toggle. orderIndex is the first sort position; each ordered entry takes
        /// the current value and then raises it by one. With the default of 0, and the callbacks
        /// run in chain order, the entries get positions 0 through 4.
        /// </summary>
        public static void AddEquipmentSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The group title is a plain string constant. The lambda below fills the group, and
            // every entry in it shares the captured orderIndex variable, so the increments carry
            // from one entry to the next.
            builder.CreateGroup(
                ConfigTextConstants.EquipmentText,
                groupBuilder =>
                {
                    // Each ProxyRef getter and setter reads BloodLustSettings.Instance again on
                    // every call rather than holding one instance. Because of this, edits land on
                    // whatever instance is current at that moment. The exclusion getter passes the
                    // stored value and ConfigTextConstants.DefaultEquipmentExclude through
                    // Helper.DefaultString, so the text shown can differ from the stored field,
                    // while the setter writes the edited text back unchanged. The trailing toggle
                    // calls no SetOrder, so it does not use an orderIndex value. None of the
                    // entries asks for a restart.
                    groupBuilder
                        .AddInteger(
                            "equipmentProbability",
                            ConfigTextConstants.EquipmentProbability,
                            0,
                            100,
                            new ProxyRef<int>(() => BloodLustSettings.Instance.EquipmentProbability,
                                o => BloodLustSettings.Instance.EquipmentProbability = o),
                            integerBuilder => integerBuilder
                                .SetHintText(ConfigTextConstants.TipAllHero)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddText(
                            "equipmentExclude",
                            ConfigTextConstants.EquipmentExclude,
                            new ProxyRef<string>(() =>
                                    BloodLust.helpers.Helper.DefaultString(BloodLustSettings.Instance.EquipmentExclude,
                                        ConfigTextConstants.DefaultEquipmentExclude),
                                o => BloodLustSettings.Instance.EquipmentExclude = o),
                        integerBuilder => integerBuilder
                            .SetHintText(ConfigTextConstants.TipAllHero)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    .AddBool(
                            "equipmentMount",
                            ConfigTextConstants.EquipmentMount,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EquipmentHorse,
                                o => BloodLustSettings.Instance.EquipmentHorse = o),
                            integerBuilder => integerBuilder
                                .SetHintText(ConfigTextConstants.TipAllHero)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddBool(
                            "equipmentThrowingByEmpty",
                            ConfigTextConstants.EquipmentThrowing,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EquipmentThrowingByEmpty,
                                o => BloodLustSettings.Instance.EquipmentThrowingByEmpty = o),
                            integerBuilder => integerBuilder
                                .SetHintText(ConfigTextConstants.TipAllHero)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddBool(
                            "onlyAddItem",
                            ConfigTextConstants.OnlyAddItem,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.OnlyAddItem,
                                o => BloodLustSettings.Instance.OnlyAddItem = o),
                            integerBuilder => integerBuilder
                                .SetHintText(ConfigTextConstants.TipAllHero)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddToggle(
                            "equipmentEnable",
                            ConfigTextConstants.EnableOrCloseText,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableEquipment,
                                o => BloodLustSettings.Instance.EnableEquipment = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false))
                        .SetGroupOrder(_groupIndex++);
                });
        }

        #endregion

        #region HeroChanges setting

        /// <summary>
        /// Adds the hero-switching group: three hotkey dropdowns, two bool switches and a toggle
        /// bound to EnableHeroChange. Ordered entries take consecutive positions starting at
        /// orderIndex. With the default of 0, the keys are 0, 1 and 2, the dead-change switch is 3
        /// and the switch-to-soldier option is 4. The toggle is not given a position.
        /// </summary>
        public static void AddHeroChangeSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Unlike the other two groups, the title here and several labels come from
            // SwitchTextConstants values turned into text with ToString(). The enemy key label and
            // the dead-change label are ConfigTextConstants strings used directly.
            builder.CreateGroup(
                SwitchTextConstants.ChangeHeroTitle.ToString(),
                groupBuilder =>
                {
                    // The three dropdowns are bound to static HotKeyHelper properties instead of
                    // the settings instance, so choosing a key replaces the Dropdown<string> that
                    // HotKeyHelper holds. The 0 passed to each AddDropdown is the selected-index
                    // argument, given before the ProxyRef. Only the enemy key and the two bools
                    // carry hint text. The group then takes the next _groupIndex value and raises
                    // the counter.
                    groupBuilder
                        .AddDropdown(
                            "heroSwitchKey",
                            SwitchTextConstants.SwitchHeroKey.ToString(),
                            0,
                            new ProxyRef<Dropdown<string>>(() => HotKeyHelper.SwitchHeroKey,
                                o => HotKeyHelper.SwitchHeroKey = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++))
                        .AddDropdown(
                            "soldierSwitchKey",
                            SwitchTextConstants.SwitchSoldierKey.ToString(),
                            0,
                            new ProxyRef<Dropdown<string>>(() => HotKeyHelper.SwitchSoldierKey,
                                o => HotKeyHelper.SwitchSoldierKey = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++)
                        )
                        .AddDropdown(
                            "enemySwitchKey",
                            ConfigTextConstants.SwitchEnemyKeyLabel,
                            0,
                            new ProxyRef<Dropdown<string>>(() => HotKeyHelper.SwitchEnemyKey,
                                o => HotKeyHelper.SwitchEnemyKey = o),
                            boolBuilder => boolBuilder
                                .SetHintText(ConfigTextConstants.SwitchEnemyKeyHint)
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++)
                        )
                        .AddBool(
                            "heroDeadChange",
                            ConfigTextConstants.HeroDeadChange,
                            new ProxyRef<bool>(() =>  BloodLustSettings.Instance.EnableDeadChange,
                                o => BloodLustSettings.Instance.EnableDeadChange = o),
                            integerBuilder => integerBuilder
                                .SetHintText(ConfigTextConstants.TipAllHero)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false))
                        .AddBool(
                            "enableSwitchToSoldier",
                            SwitchTextConstants.SwitchSoldierName.ToString(),
                            new ProxyRef<bool>(() =>  BloodLustSettings.Instance.EnableSwitchToSoldier,
                                o => BloodLustSettings.Instance.EnableSwitchToSoldier = o),
                            c => c
                                .SetHintText(SwitchTextConstants.SwitchSoldierHint.ToString())
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false)
                        )
                        .AddToggle(
                                "heroSwitch",
                                "",
                                new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableHeroChange,
                                    o => BloodLustSettings.Instance.EnableHeroChange = o),
                                boolBuilder => boolBuilder
                                    .SetRequireRestart(false)
                            )
                        .SetGroupOrder(_groupIndex++);
                });
        }

        #endregion
        #region EnemyHeroDead setting

        /// <summary>
        /// Adds the enemy-hero-death group: a kill count limited to 1–10000, an enable toggle, a
        /// 0–100 float rate limit and separate switches for male and female heroes. The toggle sits
        /// second in the chain but sets no order. With the default orderIndex of 0, the ordered
        /// entries are the kill count at 0, the rate limit at 1, male at 2 and female at 3.
        /// </summary>
        public static void AddEnemyHeroDeadSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The group takes its title from ConfigTextConstants.EnemyHeroDead. As in the other
            // groups, every entry passes SetRequireRestart(false).
            builder.CreateGroup(
                ConfigTextConstants.EnemyHeroDead,
                groupBuilder =>
                {
                    // AddFloatingInteger binds a float, HeroDeadRateLimit, and the kill count and
                    // the rate limit share the ApplyEnemyHeroTip hint. The gender switches are
                    // bound to EnemyHeroDeadApplyMale and EnemyHeroDeadApplyFemale, although their
                    // ids and label constants spell the second one FeMale and include an extra D.
                    // Calling SetGroupOrder last gives this group the next _groupIndex value after
                    // any group registered before it.
                    groupBuilder
                        .AddInteger(
                            "enemyHeroDeadNeedKill",
                            ConfigTextConstants.EnemyHeroDeadDetail,
                            1,
                            10000,
                            new ProxyRef<int>(() => BloodLustSettings.Instance.EnemyHeroDeadNeedKill,
                                o => BloodLustSettings.Instance.EnemyHeroDeadNeedKill = o),
                            integerBuilder => integerBuilder
                                .SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.ApplyEnemyHeroTip)
                                .SetRequireRestart(false)
                            )
                        .AddToggle(
                            "enemyHeroDeadEnable",
                            ConfigTextConstants.EnableOrCloseText,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableEnemyHeroDead,
                                o => BloodLustSettings.Instance.EnableEnemyHeroDead = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                        )
                        .AddFloatingInteger(
                            "heroDeadRateLimit",
                            ConfigTextConstants.HeroDeadRateLimit,
                            0f,
                            100f,
                            new ProxyRef<float>(() =>  BloodLustSettings.Instance.HeroDeadRateLimit,
                                o => BloodLustSettings.Instance.HeroDeadRateLimit = o),
                            integerBuilder => integerBuilder
                                .SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.ApplyEnemyHeroTip)
                                .SetRequireRestart(false)
                            )
                        .AddBool(
                            "enemyHeroDeadApplyMale",
                            ConfigTextConstants.EnemyHeroDeadDApplyMale,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroDeadApplyMale,
                                    o => BloodLustSettings.Instance.EnemyHeroDeadApplyMale = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++)
                        )
                        .AddBool(
                            "enemyHeroDeadApplyFeMale",
                            ConfigTextConstants.EnemyHeroDeadDApplyFeMale,
                            new ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroDeadApplyFemale,
                                o => BloodLustSettings.Instance.EnemyHeroDeadApplyFemale = o),
                            boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                                .SetOrder(orderIndex++)
                        )
                        .SetGroupOrder(_groupIndex++);
                }
            );
        }

        #endregion
    }
}
