/*
 * Builds four groups of Mod Configuration Menu settings through the MCM fluent builder: settlement
 * values and toggles, town-menu option switches, a battle-team limit, and the default settings.
 * Each entry binds a ProxyRef whose getter and setter go straight to BloodLustSettings.Instance,
 * or to Helper.ApplicableHeroes for the hero dropdown, so the menu keeps no values of its own and
 * edits land in that shared object. The first three methods take their group order from the shared
 * static _groupIndex, so their relative position follows the order in which a caller invokes them.
 * The default group is fixed at -1. Within a group, entries take order numbers counting up from
 * the orderIndex argument.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.localization.lang;
using BloodLust.util;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
namespace BloodLust.mcm.menu
{
    /// <summary>
    /// Apart from _groupIndex it keeps no state; each method takes the ISettingsBuilder from the
    /// caller and adds exactly one group to it.
    /// </summary>
    public static class BloodlustSettingMenu
    {
        /// <summary>
        /// Shared group-order counter for AddSettlementSettings, AddTownMenuSettings and
        /// AddBattleTeamLimitSettings, each of which reads and then increments it once. Called once
        /// each starting from zero, they get group orders 0, 1 and 2 in call order. Nothing shown
        /// resets it, so a second round of calls would continue from 3.
        /// </summary>
        private static int _groupIndex = 0;
        /// <summary>
        /// orderIndex is a by-value parameter captured by the entry lambdas, so each orderIndex++
        /// raises only this method's copy and the caller's variable is unchanged. The eleven
        /// entries that call SetOrder draw from that one copy, starting at the value passed in.
        /// </summary>
        public static void AddSettlementSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The seven integer settings share a range of 0 to (int)100 * 100 = 10000. For the
            // siege multiplier the cast binds only to 10f, so the maximum is 10 * 100 = 1000 and
            // the minimum is 1. The toggle binds EnableSettlement under the keys "settlement" and
            // "enableSettlement" and is the only entry here with no hint and no order. No entry in
            // this group asks for a restart.
            builder.CreateGroup(ConfigTextConstants.Settlement, groupBuilder => groupBuilder
                //  据点防卫值
                .AddInteger("settlementSecurity",
                    ConfigTextConstants.SettlementSecurity,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementSecurity, o => BloodLustSettings.Instance.SettlementSecurity = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 繁荣值
                .AddInteger("settlementProsperity",
                    ConfigTextConstants.SettlementProsperity,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementProsperity, o => BloodLustSettings.Instance.SettlementProsperity = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 食物值
                .AddInteger("settlementFood",
                    ConfigTextConstants.SettlementFood,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementFood, o => BloodLustSettings.Instance.SettlementFood = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 驻军数量值
                .AddInteger("settlementGarrison",
                    ConfigTextConstants.SettlementGarrison,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementGarrison, o => BloodLustSettings.Instance.SettlementGarrison = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 炉灶数值
                .AddInteger("settlementHearths",
                    ConfigTextConstants.SettlementHearths,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementHearths, o => BloodLustSettings.Instance.SettlementHearths = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 忠诚度值
                .AddInteger("settlementLoyalty",
                    ConfigTextConstants.SettlementLoyalty,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementLoyalty, o => BloodLustSettings.Instance.SettlementLoyalty = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 市民军数量值
                .AddInteger("settlementMilitia",
                    ConfigTextConstants.SettlementMilitia,
                    minValue: 0,
                    maxValue: (int)100 * 100,
                    new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.SettlementMilitia, o => BloodLustSettings.Instance.SettlementMilitia = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )


                // 攻城(建造)速度放大倍数
                .AddFloatingInteger("siegeBuildingSpeedMultiplier",
                    ConfigTextConstants.SiegeBuildingSpeedMultiplier,
                    minValue: 1f,
                    maxValue: (int)10f * 100,
                    new MCM.Common.ProxyRef<float>(() => BloodLustSettings.Instance.SiegeBuildingSpeedMultiplier, o => BloodLustSettings.Instance.SiegeBuildingSpeedMultiplier = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 被动士兵不需要便民装备
                .AddBool("neverRequireCivilianEquipment",
                    ConfigTextConstants.NeverRequireCivilianEquipment,
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.NeverRequireCivilianEquipment, o => BloodLustSettings.Instance.NeverRequireCivilianEquipment = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 伪装总能起作用
                .AddBool("disguiseAlwaysWorks",
                    ConfigTextConstants.DisguiseAlwaysWorks,
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.DisguiseAlwaysWorks, o => BloodLustSettings.Instance.DisguiseAlwaysWorks = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 所有据点永不叛乱
                .AddBool("settlementsNeverRebel",
                    ConfigTextConstants.SettlementsNeverRebel,
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.SettlementsNeverRebel, o => BloodLustSettings.Instance.SettlementsNeverRebel = o),
                    integerBuilder => integerBuilder
                        .SetOrder(orderIndex++)
                        .SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false)
                )

                // 是否启用据点自定义相关功能
                .AddToggle("settlement", "enableSettlement",
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableSettlement, o => BloodLustSettings.Instance.EnableSettlement = o),
                    boolBuilder => boolBuilder
                        .SetRequireRestart(false)
                ).SetGroupOrder(_groupIndex++)
            );
        }

        /// <summary>
        /// Holds four switches for whether town-menu options are shown. Unlike the other groups,
        /// its group name, labels and hints are literal strings rather than ConfigTextConstants
        /// entries.
        /// </summary>
        public static void AddTownMenuSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // SetGroupOrder is chained after the last AddBool, so it applies to the group and
            // takes the next _groupIndex value. The four entries are numbered from orderIndex
            // upward in the order written.
            builder.CreateGroup("城镇菜单设置", groupBuilder => groupBuilder
                // 排行榜
                .AddBool("enableTownMenuLeaderboard",
                    "显示嗜血排行榜",
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableTownMenuLeaderboard, o => BloodLustSettings.Instance.EnableTownMenuLeaderboard = o),
                    boolBuilder => boolBuilder
                        .SetHintText("是否在城镇中显示【查看嗜血排行榜】选项").SetRequireRestart(false)
                        .SetOrder(orderIndex++))

                // 设置英雄杀人数
                .AddBool("enableTownMenuSetKillCount",
                    "显示设置英雄杀人数",
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableTownMenuSetKillCount, o => BloodLustSettings.Instance.EnableTownMenuSetKillCount = o),
                    boolBuilder => boolBuilder
                        .SetHintText("是否在城镇中显示【设置英雄杀人数】选项").SetRequireRestart(false)
                        .SetOrder(orderIndex++))

                // 导出杀戮数据
                .AddBool("enableTownMenuExportData",
                    "显示导出杀戮数据",
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableTownMenuExportData, o => BloodLustSettings.Instance.EnableTownMenuExportData = o),
                    boolBuilder => boolBuilder
                        .SetHintText("是否在城镇中显示【导出杀戮数据】选项").SetRequireRestart(false)
                        .SetOrder(orderIndex++))

                // 导入杀戮数据
                .AddBool("enableTownMenuImportData",
                    "显示导入杀戮数据",
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableTownMenuImportData, o => BloodLustSettings.Instance.EnableTownMenuImportData = o),
                    boolBuilder => boolBuilder
                        .SetHintText("是否在城镇中显示【导入杀戮数据】选项").SetRequireRestart(false)
                        .SetOrder(orderIndex++)).SetGroupOrder(_groupIndex++)
            );
        }

        /// <summary>
        /// 战斗队伍消灭限制选项
        /// </summary>
        public static void AddBattleTeamLimitSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Holds a single entry, HeroBuffOnlyPlayerTeam, which uses its own hint constant
            // instead of the shared TipPlayer hint. The group still consumes one _groupIndex
            // value, so it shifts the order of any group created after it.
            builder.CreateGroup(ConfigTextConstants.BattleTeamLimitText, groupBuilder => groupBuilder
                //  英雄buff只在玩家队伍中起作用
                .AddBool("heroBuffOnlyPlayerTeam",
                    ConfigTextConstants.HeroBuffOnlyPlayerTeam,
                    new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam, o => BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam = o),

                    boolBuilder => boolBuilder
                        .SetHintText(ConfigTextConstants.HeroBuffOnlyPlayerTeamHint)
                        .SetRequireRestart(false)
                        .SetOrder(orderIndex++)).SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// 基础设置
        /// </summary>
        /// <param name="builder"></param>
        public static void AddDefaultSetting(ISettingsBuilder builder)
        {
            // The group order is fixed at -1 rather than drawn from _groupIndex, giving it a lower
            // value than the 0-and-up orders the other methods assign. The firstRun setter calls
            // SetFirstRunDone(o) instead of assigning FirstRunDone, so writes go through that
            // method. OtherHeroKillRate is limited to 1 through 10. None of these entries calls
            // SetOrder. The applicableHeroes dropdown binds to Helper.ApplicableHeroes rather than
            // BloodLustSettings, starts at selectedIndex 0, and is the only entry in these four
            // groups marked as needing a restart.
            builder.CreateGroup(ConfigTextConstants.DefaultSetting, groupBuilder => groupBuilder
                .AddBool("firstRun",
                       ConfigTextConstants.CheckDefaultSetting,
                       new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.FirstRunDone, o => BloodLustSettings.Instance.SetFirstRunDone(o)),
                       boolBuilder => boolBuilder
                           .SetHintText(ConfigTextConstants.DefaultSettingTip)
                           .SetRequireRestart(false))

                //    英雄强度差距
                .AddBool("EnemyHeroStrong",
                   ConfigTextConstants.EnemyHeroStrong,
                   new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroStrong, o => BloodLustSettings.Instance.EnemyHeroStrong = o),
                   boolBuilder => boolBuilder
                       .SetRequireRestart(false))


                //通过战斗模拟计数
                .AddBool("BattleSimulationKill",
                   ConfigTextConstants.BattleSimulationKill,
                   new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.BattleSimulationKill, o => BloodLustSettings.Instance.BattleSimulationKill = o),
                   boolBuilder => boolBuilder
                       .SetRequireRestart(false))

                //   消灭真实英雄
                .AddInteger("OtherHeroKillRate",
                   ConfigTextConstants.OtherHeroKillRate,
                   minValue: 1,
                   maxValue: 10,
                   new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.OtherHeroKillRate, o => BloodLustSettings.Instance.OtherHeroKillRate = o),

                   integerBuilder => integerBuilder
                       .SetRequireRestart(false)
               )
                // 副角消灭按照主角计算
                 .AddBool("TroopKillAsLeader",
                   ConfigTextConstants.KillAsLeaderHero,
                   new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.TroopKillAsLeader, o => BloodLustSettings.Instance.TroopKillAsLeader = o),

                   boolBuilder => boolBuilder
                       .SetRequireRestart(false)
               )
               // 可消灭的英雄名单
               .AddDropdown("applicableHeroes",
                   ConfigTextConstants.ApplicableHeroes,
                   selectedIndex: 0,
                   new MCM.Common.ProxyRef<MCM.Common.Dropdown<string>>(() => Helper.ApplicableHeroes, o => Helper.ApplicableHeroes = o),
                   boolBuilder => boolBuilder
                       .SetHintText(ConfigTextConstants.TipRestart)
                       .SetRequireRestart(true))

                .SetGroupOrder(-1));
        }
    }
}
