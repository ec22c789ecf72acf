using BloodLust.constants;
using BloodLust.helpers;

using MCM.Abstractions;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

using TaleWorlds.Localization;

namespace BloodLust.mcm.menu
{
    /// <summary>
    /// 设置菜单
    /// </summary>
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// 影响力设置
        /// </summary>
        /// <param name="builder">构造器</param>
        /// <param name="orderIndex">菜单顺序</param>
        public static void AddInfluenceSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Create a group of properties. Group name is localized; if not found, will use the provided name instead.

            builder.CreateGroup(ConfigTextConstants.InfluenceText, groupBuilder => groupBuilder
                .AddInteger("influenceIncrease", ConfigTextConstants.InfluenceDetail, 1, 100, new ProxyRef<int>(() => BloodLustSettings.Instance.InfluenceIncrease,
                        o => BloodLustSettings.Instance.InfluenceIncrease = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
                )
                .AddInteger("renownIncrease", ConfigTextConstants.RenownDetail, 1, 100, new ProxyRef<int>(() => BloodLustSettings.Instance.RenownIncrease,
                        o => BloodLustSettings.Instance.RenownIncrease = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
                )
                .AddToggle("increaseInfluenceEnable", ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInfluenceIncrease,
                                o => BloodLustSettings.Instance.EnableInfluenceIncrease = o), boolBuilder => boolBuilder
                                .SetRequireRestart(false))
                .AddBool("EnableInfluenceIncreaseLog", ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInfluenceIncreaseLog,
                                o => BloodLustSettings.Instance.EnableInfluenceIncreaseLog = o), boolBuilder => boolBuilder
                                        .SetOrder(orderIndex++).SetRequireRestart(false)) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
                .SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// 坐骑设置
        /// </summary>
        /// <param name="builder">构造器</param>
        /// <param name="orderIndex">菜单顺序</param>
        public static void AddMountSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Create a group of properties. Group name is localized; if not found, will use the provided name instead.

            builder.CreateGroup(ConfigTextConstants.MountText, groupBuilder => groupBuilder
            .AddInteger("increaseMountHealth", ConfigTextConstants.MountHealthLimitDetail, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.MountHealthLimitNeedKill,
                        o => BloodLustSettings.Instance.MountHealthLimitNeedKill = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            )
            .AddInteger("regenerateMountHealth", ConfigTextConstants.MountRegenerateDetail, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.MountHealthRegenerate, o => BloodLustSettings.Instance.MountHealthRegenerate = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            )
            .AddInteger("regenerateMountChargeDamage", ConfigTextConstants.MountChargeDamageDetail, 10, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.MountChargeDamageNeedKill,
                        o => BloodLustSettings.Instance.MountChargeDamageNeedKill = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            )
            .AddInteger("mountChargeDamageLimit", ConfigTextConstants.MountChargeDamageLimit, 0, 1000, new ProxyRef<int>(() => BloodLustSettings.Instance.MountChargeDamageLimit,
                        o => BloodLustSettings.Instance.MountChargeDamageLimit = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.MountChargeDamageLimitHint)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            )
            .AddInteger("mountManeuverLimit", "坐骑操控上限", 60, 200, new ProxyRef<int>(() => BloodLustSettings.Instance.MountManeuverLimit,
                        o => BloodLustSettings.Instance.MountManeuverLimit = o), integerBuilder => integerBuilder
                        .SetHintText("限制英雄坐骑的操控属性上限")
                        .SetOrder(orderIndex++).SetRequireRestart(false)
            )
            .AddToggle("increaseMountEnable", ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableMountIncrease,
                                o => BloodLustSettings.Instance.EnableMountIncrease = o), boolBuilder => boolBuilder
                                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            )
            .AddBool("enableMountHealthLimitLog", ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableMountIncreaseLog,
                                o => BloodLustSettings.Instance.EnableMountIncreaseLog = o), boolBuilder => boolBuilder
                                .SetOrder(orderIndex++).SetRequireRestart(false)) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            .SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// 背包设置
        /// </summary>
        /// <param name="builder">构造器</param>
        /// <param name="orderIndex">菜单顺序</param>
        public static void AddInventorySettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Create a group of properties. Group name is localized; if not found, will use the provided name instead.

            builder.CreateGroup(ConfigTextConstants.InventoryText, groupBuilder => groupBuilder
                .AddInteger("inventoryCapacityRate", ConfigTextConstants.InventoryCapacityRate, 1, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.InventoryCapacityNeedKill,
                        o => BloodLustSettings.Instance.InventoryCapacityNeedKill = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
                )
                .AddInteger("inventoryCapacityIncrease", ConfigTextConstants.InventoryCapacityIncrease, 1, 1000, new ProxyRef<int>(() => BloodLustSettings.Instance.InventoryCapacityIncrease,
                        o => BloodLustSettings.Instance.InventoryCapacityIncrease = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipPlayer)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddInteger("increaseGold", ConfigTextConstants.GoldDetail, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.IncreaseGold,
                        o => BloodLustSettings.Instance.IncreaseGold = o), integerBuilder => integerBuilder
                        .SetHintText(Helper.ApplicableHeroText)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddToggle("EnableInventoryIncrease", ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInventoryIncrease,
                                o => BloodLustSettings.Instance.EnableInventoryIncrease = o), boolBuilder => boolBuilder
                                .SetRequireRestart(false)
                )
                .AddBool("enableGoldLog", ConfigTextConstants.EnableLog,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableGoldIncreaseLog,
                                o => BloodLustSettings.Instance.EnableGoldIncreaseLog = o), boolBuilder => boolBuilder
                                        .SetOrder(orderIndex++).SetRequireRestart(false)) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
            .SetGroupOrder(_groupIndex++));
        }

        /// <summary>
        /// 装备设置
        /// </summary>
        /// <param name="builder">构造器</param>
        /// <param name="orderIndex">菜单顺序</param>
        public static void AddEquipmentSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Create a group of properties. Group name is localized; if not found, will use the provided name instead.

            builder.CreateGroup(ConfigTextConstants.EquipmentText, groupBuilder => groupBuilder
                .AddInteger("equipmentProbability", ConfigTextConstants.EquipmentProbability, 0, 100, new ProxyRef<int>(() => BloodLustSettings.Instance.EquipmentProbability,
                        o => BloodLustSettings.Instance.EquipmentProbability = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++).SetRequireRestart(false) // This is the order of an options inside a group. Please keep properties in a certain order with no orderIndex skipped. This would po
                )
                .AddText("equipmentExclude", ConfigTextConstants.EquipmentExclude, new ProxyRef<string>(() => Helper.DefaultString(BloodLustSettings.Instance.EquipmentExclude, ConfigTextConstants.DefaultEquipmentExclude),
                        o => BloodLustSettings.Instance.EquipmentExclude = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddBool("equipmentMount", ConfigTextConstants.EquipmentMount, new ProxyRef<bool>(() => BloodLustSettings.Instance.EquipmentHorse,
                        o => BloodLustSettings.Instance.EquipmentHorse = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddBool("equipmentThrowingByEmpty", ConfigTextConstants.EquipmentThrowing, new ProxyRef<bool>(() => BloodLustSettings.Instance.EquipmentThrowingByEmpty,
                        o => BloodLustSettings.Instance.EquipmentThrowingByEmpty = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddBool("onlyAddItem", ConfigTextConstants.OnlyAddItem, new ProxyRef<bool>(() => BloodLustSettings.Instance.OnlyAddItem,
                        o => BloodLustSettings.Instance.OnlyAddItem = o), integerBuilder => integerBuilder
                        .SetHintText(ConfigTextConstants.TipAllHero)
                        .SetOrder(orderIndex++).SetRequireRestart(false)
                )
                .AddToggle("equipmentEnable", ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableEquipment,
                                o => BloodLustSettings.Instance.EnableEquipment = o), boolBuilder => boolBuilder
                                .SetRequireRestart(false))
                        .SetGroupOrder(_groupIndex++));
        }
    }
}
