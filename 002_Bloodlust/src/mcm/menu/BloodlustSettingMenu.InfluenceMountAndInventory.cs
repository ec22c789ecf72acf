/*
 * Registers three MCM settings groups: influence and renown, mount, and inventory and gold. Each
 * group is built from a fluent chain of integer sliders and bool switches. Every control reads and
 * writes a property of BloodLustSettings.Instance through a ProxyRef getter and setter pair, so
 * the settings singleton holds the values and the menu keeps none of its own. Within a group,
 * display order comes from the orderIndex parameter, post-incremented per control. Across groups
 * it comes from the shared static _groupIndex, so the order in which a caller invokes these
 * methods decides the order of the groups.
 */
namespace BloodLust.mcm.menu;

public static partial class BloodlustSettingMenu
{
    /// <summary>
    /// Adds the influence group: influence and renown gain sliders limited to 1–100, a group toggle
    /// and a log switch. With the default orderIndex of 0, the two sliders take orders 0 and 1 and
    /// the log switch takes 2. The toggle gets no value from this counter.
    /// </summary>
    public static void AddInfluenceSettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = default)
    {
        // CreateGroup runs this lambda to fill the group. The lambda captures orderIndex, so each
        // SetOrder(orderIndex++) sees the value left by the control before it.
        builder.CreateGroup(constants.ConfigTextConstants.InfluenceText, groupBuilder =>
        {
            // SetRequireRestart(false) on each control marks its change as not needing a restart.
            // SetGroupOrder comes last in the chain and consumes one value of _groupIndex, so this
            // group lands after any group that took a lower value earlier.
            groupBuilder
                .AddInteger("influenceIncrease", constants.ConfigTextConstants.InfluenceDetail, 1, 100, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.InfluenceIncrease, o => BloodLustSettings.Instance.InfluenceIncrease = o),
                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("renownIncrease", constants.ConfigTextConstants.RenownDetail, 1, 100, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.RenownIncrease, o => BloodLustSettings.Instance.RenownIncrease = o),
                                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddToggle("increaseInfluenceEnable", constants.ConfigTextConstants.EnableOrCloseText, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInfluenceIncrease, o => BloodLustSettings.Instance.EnableInfluenceIncrease = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false))
                .AddBool("EnableInfluenceIncreaseLog", constants.ConfigTextConstants.EnableLog, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInfluenceIncreaseLog, o => BloodLustSettings.Instance.EnableInfluenceIncreaseLog = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                                .SetGroupOrder(_groupIndex++);
        });
    }
    /// <summary>
    /// Adds the mount group with five sliders, a group toggle and a log switch. Health-per-kill and
    /// regeneration run 1–10000, charge-damage-per-kill runs 10–10000, the charge damage limit
    /// allows 0 at its low end, and the maneuver limit runs 60–200. From orderIndex 0 the sliders
    /// get 0 to 4, the toggle 5 and the log switch 6.
    /// </summary>
    public static void AddMountSettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = default)
    {
        builder.CreateGroup(constants.ConfigTextConstants.MountText, groupBuilder =>
        {
            // Unlike the influence and inventory groups, the toggle here takes a SetOrder value,
            // so it sits between the sliders and the log switch in the counter sequence. The
            // charge damage limit and maneuver limit use their own hint texts, while the other
            // three sliders use the shared applicable-hero hint.
            groupBuilder
                .AddInteger("increaseMountHealth", constants.ConfigTextConstants.MountHealthLimitDetail, 1, 10000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.MountHealthLimitNeedKill, o => BloodLustSettings.Instance.MountHealthLimitNeedKill = o),
                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("regenerateMountHealth", constants.ConfigTextConstants.MountRegenerateDetail, 1, 10000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.MountHealthRegenerate, o => BloodLustSettings.Instance.MountHealthRegenerate = o),
                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("regenerateMountChargeDamage", constants.ConfigTextConstants.MountChargeDamageDetail, 10, 10000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.MountChargeDamageNeedKill, o => BloodLustSettings.Instance.MountChargeDamageNeedKill = o),
                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("mountChargeDamageLimit", constants.ConfigTextConstants.MountChargeDamageLimit, 0, 1000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.MountChargeDamageLimit, o => BloodLustSettings.Instance.MountChargeDamageLimit = o),
                    integerBuilder => integerBuilder.SetHintText(constants.ConfigTextConstants.MountChargeDamageLimitHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("mountManeuverLimit", constants.ConfigTextConstants.MountManeuverLimit, 60, 200, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.MountManeuverLimit, o => BloodLustSettings.Instance.MountManeuverLimit = o),
                    integerBuilder => integerBuilder.SetHintText(constants.ConfigTextConstants.MountManeuverLimitHint).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddToggle("increaseMountEnable", constants.ConfigTextConstants.EnableOrCloseText, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableMountIncrease, o => BloodLustSettings.Instance.EnableMountIncrease = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                .AddBool("enableMountHealthLimitLog", constants.ConfigTextConstants.EnableLog, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableMountIncreaseLog, o => BloodLustSettings.Instance.EnableMountIncreaseLog = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                                .SetGroupOrder(_groupIndex++);
        });
    }
    /// <summary>
    /// Adds the inventory group: capacity-per-kill 1–10000, capacity increase 1–1000 and gold
    /// 0–10000, then a group toggle and a log switch. From orderIndex 0 the sliders get 0 to 2 and
    /// the log switch 3. The toggle, as in the influence group, takes no order value.
    /// </summary>
    public static void AddInventorySettings(MCM.Abstractions.FluentBuilder.ISettingsBuilder builder, int orderIndex = default)
    {
        builder.CreateGroup(constants.ConfigTextConstants.InventoryText, groupBuilder =>
        {
            // The two capacity sliders carry the player tip as their hint, while the gold slider
            // carries the applicable-hero hint. The log switch binds EnableGoldIncreaseLog, not a
            // capacity property.
            groupBuilder
                .AddInteger("inventoryCapacityRate", constants.ConfigTextConstants.InventoryCapacityRate, 1, 10000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.InventoryCapacityNeedKill, o => BloodLustSettings.Instance.InventoryCapacityNeedKill = o),
                    integerBuilder => integerBuilder.SetHintText(constants.ConfigTextConstants.TipPlayer).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("inventoryCapacityIncrease", constants.ConfigTextConstants.InventoryCapacityIncrease, 1, 1000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.InventoryCapacityIncrease, o => BloodLustSettings.Instance.InventoryCapacityIncrease = o),
                    integerBuilder => integerBuilder.SetHintText(constants.ConfigTextConstants.TipPlayer).SetOrder(orderIndex++).SetRequireRestart(false))
                .AddInteger("increaseGold", constants.ConfigTextConstants.GoldDetail, 0, 10000, new MCM.Common.ProxyRef<int>(() => BloodLustSettings.Instance.IncreaseGold, o => BloodLustSettings.Instance.IncreaseGold = o),
                    integerBuilder => integerBuilder.SetHintText(helpers.Helper.ApplicableHeroText).SetOrder(orderIndex++).SetRequireRestart(false))

                .AddToggle("EnableInventoryIncrease", constants.ConfigTextConstants.EnableOrCloseText, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableInventoryIncrease, o => BloodLustSettings.Instance.EnableInventoryIncrease = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false))
                .AddBool("enableGoldLog", constants.ConfigTextConstants.EnableLog, new MCM.Common.ProxyRef<bool>(() => BloodLustSettings.Instance.EnableGoldIncreaseLog, o => BloodLustSettings.Instance.EnableGoldIncreaseLog = o),
                                    boolBuilder => boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++))
                                .SetGroupOrder(_groupIndex++);
        });
    }
}
