/*
 * Registers three groups of options in the mod's settings menu, covering hero and soldier
 * switching, enemy hero death and doppelgangers, through the MCM fluent builder. Each setting is
 * bound with a ProxyRef to a getter and setter on BloodLustSettings.Instance, HotKeyHelper or
 * Helper, so the menu reads and writes those properties directly instead of holding its own
 * copies. Every group is placed with SetGroupOrder(_groupIndex++), a static counter shared across
 * the partial class. The order in which callers invoke these methods therefore decides the order
 * in which the groups appear.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace BloodLust.mcm.menu;

public static partial class BloodlustSettingMenu
{
    /// <summary>
    /// Builds the hero-change group: three hotkey dropdowns, then two checkboxes, then the group's
    /// toggle. orderIndex is passed by value and is post-incremented once per ordered setting. With
    /// the default 0, the dropdowns get orders 0, 1 and 2 and the two bools get 3 and 4. The
    /// caller's variable is not advanced. The final toggle calls no SetOrder. None of the settings
    /// require a restart.
    /// </summary>
    public static void AddHeroChangeSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The dropdowns pass 0 as their default selection index. The actual key lists live in
            // the HotKeyHelper properties the ProxyRefs read and write. SetGroupOrder is chained
            // after AddToggle; it still applies to the whole group, because the builder calls
            // return the same group builder.
            builder.CreateGroup(SwitchTextConstants.ChangeHeroTitle.ToString(),
                groupBuilder => groupBuilder
                    .AddDropdown("heroSwitchKey", SwitchTextConstants.SwitchHeroKey.ToString(),
                        0, new ProxyRef<Dropdown<string>>(
                            () => HotKeyHelper.SwitchHeroKey,
                            o => HotKeyHelper.SwitchHeroKey = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("soldierSwitchKey", SwitchTextConstants.SwitchSoldierKey.ToString(),
                        0, new ProxyRef<Dropdown<string>>(
                            () => HotKeyHelper.SwitchSoldierKey,
                            o => HotKeyHelper.SwitchSoldierKey = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddDropdown("enemySwitchKey", "控制敌人热键",
                        0, new ProxyRef<Dropdown<string>>(
                            () => HotKeyHelper.SwitchEnemyKey,
                            o => HotKeyHelper.SwitchEnemyKey = o),
                        boolBuilder => boolBuilder.SetHintText("控制敌人士兵").SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddBool("heroDeadChange", ConfigTextConstants.HeroDeadChange,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableDeadChange,
                            o => BloodLustSettings.Instance.EnableDeadChange = o),
                        integerBuilder => integerBuilder.SetHintText(ConfigTextConstants.TipAllHero)
                            .SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddBool("enableSwitchToSoldier", SwitchTextConstants.SwitchSoldierName.ToString(),
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableSwitchToSoldier,
                            o => BloodLustSettings.Instance.EnableSwitchToSoldier = o),
                        e => e.SetHintText(SwitchTextConstants.SwitchSoldierHint.ToString())
                            .SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddToggle("heroSwitch", "",
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableHeroChange, o => BloodLustSettings.Instance.EnableHeroChange = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false)).SetGroupOrder(_groupIndex++));
        }
    /// <summary>
    /// Builds the enemy-hero-death group. The orders run 0 for the kill count, 1 for the rate
    /// limit, and 2 and 3 for the male and female checkboxes. The toggle is added second in the
    /// chain but takes no order value, so it does not shift the numbering. The kill count is
    /// limited to 1 through 10000. The rate limit is a float from 0 to 100, set with
    /// AddFloatingInteger.
    /// </summary>
    public static void AddEnemyHeroDeadSettings(ISettingsBuilder builder, int orderIndex = 0)
    {
        // The kill count and the rate limit share the same hint text, ApplyEnemyHeroTip. The male
        // and female options are separate bools on the settings instance, so each gender is
        // switched on its own.
        builder.CreateGroup(ConfigTextConstants.EnemyHeroDead,
                groupBuilder => groupBuilder
                    .AddInteger("enemyHeroDeadNeedKill", ConfigTextConstants.EnemyHeroDeadDetail, 1, 10000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.EnemyHeroDeadNeedKill,
                            o => BloodLustSettings.Instance.EnemyHeroDeadNeedKill = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                                .SetHintText(ConfigTextConstants.ApplyEnemyHeroTip).SetRequireRestart(false))
                    .AddToggle("enemyHeroDeadEnable", ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableEnemyHeroDead,
                            o => BloodLustSettings.Instance.EnableEnemyHeroDead = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false))
                    .AddFloatingInteger("heroDeadRateLimit", ConfigTextConstants.HeroDeadRateLimit, 0, 100,
                        new ProxyRef<float>(() => BloodLustSettings.Instance.HeroDeadRateLimit,
                            o => BloodLustSettings.Instance.HeroDeadRateLimit = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                            .SetHintText(ConfigTextConstants.ApplyEnemyHeroTip).SetRequireRestart(false))
                    .AddBool("enemyHeroDeadApplyMale", ConfigTextConstants.EnemyHeroDeadDApplyMale,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroDeadApplyMale,
                            o => BloodLustSettings.Instance.EnemyHeroDeadApplyMale = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddBool("enemyHeroDeadApplyFeMale", ConfigTextConstants.EnemyHeroDeadDApplyFeMale,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroDeadApplyFemale,
                            o => BloodLustSettings.Instance.EnemyHeroDeadApplyFemale = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .SetGroupOrder(_groupIndex++));
    }
    
    /// <summary>
    /// Builds the doppelganger group with seven ordered entries, 0 through 6 when orderIndex starts
    /// at 0. The order is: player kill threshold, clone method dropdown, NPC kill threshold, player
    /// limit, NPC limit, clone-kill counting, and the clone hotkey. A final toggle bound to
    /// EnableClone takes no order. The player threshold allows 30 to 10000, the NPC threshold 50 to
    /// 50000, and both limits 10 to 1000.
    /// </summary>
    public static void AddDoppelgangerSettings(ISettingsBuilder builder, int orderIndex = 0)
    {

        // The clone-method dropdown is bound to Helper.CloneMethodsDropdown, while the hotkey
        // dropdown is bound to HotKeyHelper.CloneKey. Both use 0 as the default selection index.
        // The settings for the player carry the TipPlayer hint and those for NPCs carry TipNpc,
        // which keeps the paired thresholds and limits visibly grouped.
        builder.CreateGroup(ConfigTextConstants.Doppelganger,
                groupBuilder => groupBuilder
                    .AddInteger("doppelgangerPlayerNeedKill", ConfigTextConstants.DoppelgangerPlayerNeedKill, 30, 10000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerPlayerNeedKill,
                            o => BloodLustSettings.Instance.DoppelgangerPlayerNeedKill = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                            .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false))
                    .AddDropdown("doppelgangerMethod", ConfigTextConstants.DoppelgangerMethod,
                        0, new ProxyRef<Dropdown<string>>(
                            () => Helper.CloneMethodsDropdown,
                            o => Helper.CloneMethodsDropdown = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                    .AddInteger("doppelgangerNPCNeedKill", ConfigTextConstants.DoppelgangerNpcNeedKill, 50, 50000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerNpcNeedKill,
                            o => BloodLustSettings.Instance.DoppelgangerNpcNeedKill = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                            .SetHintText(ConfigTextConstants.TipNpc).SetRequireRestart(false))
                    .AddInteger("doppelgangerPlayerLimit", ConfigTextConstants.DoppelgangerLimit, 10, 1000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerLimit,
                            o => BloodLustSettings.Instance.DoppelgangerLimit = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                            .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false))
                    .AddInteger("doppelgangerNPCLimit", ConfigTextConstants.DoppelgangerNpcLimit, 10, 1000,
                        new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerNpcLimit,
                            o => BloodLustSettings.Instance.DoppelgangerNpcLimit = o),
                        integerBuilder => integerBuilder.SetOrder(orderIndex++)
                            .SetHintText(ConfigTextConstants.TipNpc).SetRequireRestart(false))
                    .AddBool("countCloneKillsAsHeroKills", ConfigTextConstants.CountCloneKillsAsHeroKills,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.CountCloneKillsAsHeroKills,
                            o => BloodLustSettings.Instance.CountCloneKillsAsHeroKills = o),
                        boolBuilder => boolBuilder.SetHintText(ConfigTextConstants.TipAllHero)
                            .SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddDropdown("doppelgangerKey", ConfigTextConstants.HotKey,
                        0, new ProxyRef<Dropdown<string>>(
                            () => HotKeyHelper.CloneKey,
                            o => HotKeyHelper.CloneKey = o),
                        dropdownBuilder => dropdownBuilder.SetOrder(orderIndex++).SetRequireRestart(false))
                    .AddToggle("doppelganger", "enableClone",
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableClone,
                            o => BloodLustSettings.Instance.EnableClone = o),
                        boolBuilder => boolBuilder.SetRequireRestart(false))
                    .SetGroupOrder(_groupIndex++));
    }
}
