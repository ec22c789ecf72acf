/*
 * Builds a settings menu with MCM's fluent builder: one group for soldier strength, one for
 * promotion, one for combat, and one for first-run defaults. Each option is bound through a
 * ProxyRef getter/setter pair. Most pairs read and write BloodSoliderSettings.Instance at the
 * moment of access, and the two dropdowns use Helper's static properties instead.
 * CreateBaseSettingsBuilder must be called first because it resets the shared _groupIndex. Each
 * Add* group method called afterwards takes the next group order from that counter, so groups are
 * numbered in call order. The default group always takes -1.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    /// <summary>
    /// 血雨腥风 士兵设置菜单
    /// </summary>
    public static class BloodlustSoliderSettingMenu
    {
        /// <summary>
        /// 组序号
        /// </summary>
        private static int _groupIndex;

        /// <summary>
        /// 创建基本设置
        /// </summary>
        /// <param name="id"></param>
        /// <param name="folderName"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public static ISettingsBuilder CreateBaseSettingsBuilder(string id, string folderName, string displayName)
        {
            // The static counter is shared by every Add* group method and is only reset here.
            // Calling this before the Add* methods makes their groups count from 0 again instead
            // of continuing from an earlier menu build. For example, calling the strength,
            // promotion and combat methods after this gives those groups orders 0, 1 and 2,
            // whichever builder they are added to.
            _groupIndex = 0;
            // Each step uses ?., so if Create returns null the whole chain returns null and the
            // caller receives null rather than an exception. The same folderName is passed both as
            // the folder and as the subfolder, and settings are set to the xml format. Callers
            // pass the returned builder to the Add* methods below, which dereference it without a
            // null check.
            return BaseSettingsBuilder.Create(id, displayName)
                ?.SetFormat("xml")
                ?.SetFolderName(folderName)
                ?.SetSubFolder(folderName);
        }

        /// <summary>
        /// 添加士兵强度设置
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="orderIndex"></param>
        public static void AddSoliderStrongSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Adds the soldier-strength group with eleven options. They are the method dropdown
            // (bound to Helper, default index 0), six integers, three bools and the group toggle
            // bound to EnableSoliderDead. Each option's builder lambda captures the same
            // orderIndex variable and post-increments it. If the lambdas run in declaration order
            // with the default 0, the options get orders 0 to 10. The integers allow 1 to 1000,
            // except the multi-shot limit, which allows 1 to 30. SetGroupOrder(_groupIndex++) runs
            // when the group lambda runs and advances the shared group counter.
            builder.CreateGroup(SoliderConfigConstants.SoliderHealthLimit, (groupBuilder => groupBuilder
                    //强度方式设置
                    .AddDropdown("applicableSoliderMethod",
                        SoliderConfigConstants.SoliderMethod,
                        0,
                        new ProxyRef<Dropdown<string>>(
                            () => Helper.ApplicableSoliderMethod,
                            o => Helper.ApplicableSoliderMethod = o),
                        dropdownBuilder => dropdownBuilder.SetOrder(orderIndex++).SetRequireRestart(false))

                    //最大血量设置
                    .AddInteger("soliderHealthLimit",
                        SoliderConfigConstants.SoliderHealthLimitDetail,
                        1, 1000,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount,
                            o => BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount = o),
                        integerBuilder => integerBuilder
                            .SetHintText(SoliderConfigConstants.HealthLimitTip)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))

                    //盔甲设置
                    .AddInteger("soliderArmor",
                        SoliderConfigConstants.SoliderArmorDetail,
                        1, 1000,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount,
                            o => BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount = o),
                        integerBuilder => integerBuilder
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    //等级设置
                    .AddInteger("soliderSkill",
                        SoliderConfigConstants.SoliderSkillDetail,
                        1, 1000,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount,
                            o => BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount = o),
                        integerBuilder => integerBuilder
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    //远程武器
                    .AddInteger("soliderRangedWeaponLimit",
                        SoliderConfigConstants.SoldierRangeAmmoIncreaseDetail,
                        1, 1000,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseRangeWeaponLimitAmount,
                            o => BloodSoliderSettings.Instance.IncreaseRangeWeaponLimitAmount = o),
                        integerBuilder => integerBuilder
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    //远程武器多重射击
                    .AddInteger("soliderManyShoot",
                        SoliderConfigConstants.SoldierMultiShotIncreaseDetail,
                        1, 1000,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootAmount,
                            o => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootAmount = o),
                        integerBuilder => integerBuilder
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    //远程武器多重射击限制
                    .AddInteger("soliderManyShootLimit",
                        SoliderConfigConstants.SoldierMultiShotIncreaseLimit,
                        1, 30,
                        new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootLimit,
                            o => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootLimit = o),
                        integerBuilder => integerBuilder
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false))
                    //应用友军
                    .AddBool("applyFriendlySolider",
                        SoliderConfigConstants.ApplyFriendlySolider,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.ApplyFriendlySolider,
                            o => BloodSoliderSettings.Instance.ApplyFriendlySolider = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //应用敌军
                    .AddBool("applyEnemySolider",
                        SoliderConfigConstants.ApplyEnemySolider,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.ApplyEnemySolider,
                            o => BloodSoliderSettings.Instance.ApplyEnemySolider = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))

                    //仅玩家队伍生效
                    .AddBool("soliderBuffOnlyPlayerTeam",
                        SoliderConfigConstants.SoliderBuffOnlyPlayerTeam,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam,
                            o => BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam = o),
                        boolBuilder => boolBuilder
                            .SetHintText(SoliderConfigConstants.SoliderBuffOnlyPlayerTeamHint)
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))

                    //开关设置
                    .AddToggle("soliderHealthIncreaseEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnableSoliderDead,
                            o => BloodSoliderSettings.Instance.EnableSoliderDead = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    .SetGroupOrder(_groupIndex++))
            );
        }

        /// <summary>
        /// 添加提拔设置
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="orderIndex"></param>
        public static void AddPromotionSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Adds the promotion group with ten options, ordered from the captured orderIndex as
            // in the other groups. Several labels call ToString() on the constants, while others
            // pass them directly. PromotionLevel accepts 0 to 6, RenownCostMultiplier accepts 1 to
            // 10, and MinScoresForPromotion accepts 1 to 100. The hero-occupation dropdown is
            // bound to Helper.PromotionHeroOccupations rather than to the settings instance. The
            // last option is the toggle bound to EnableSoliderPromotion, and the group then takes
            // the next _groupIndex value.
            builder.CreateGroup(SoliderConfigConstants.SoliderPromotion.ToString(), (groupBuilder => groupBuilder
                    //友军提拔
                    .AddBool("FriendlyPromotion",
                        SoliderConfigConstants.PromotionFriendly.ToString(),
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion,
                            o => BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion = o),
                        boolBuilder => boolBuilder
                            .SetHintText(SoliderConfigConstants.PromotionFriendlyHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //敌军提拔
                    .AddBool("EnemyPromotion",
                        SoliderConfigConstants.PromotionEnemy.ToString(),
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnableEnemySoliderPromotion,
                            o => BloodSoliderSettings.Instance.EnableEnemySoliderPromotion = o),
                        boolBuilder => boolBuilder
                            .SetHintText(SoliderConfigConstants.PromotionEnemyHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //仅玩家队伍生效
                    .AddBool("soliderPromotionOnlyPlayerTeam",
                        SoliderConfigConstants.SoliderPromotionOnlyPlayerTeam,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam,
                            o => BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam = o),
                        boolBuilder => boolBuilder
                            .SetHintText(SoliderConfigConstants.SoliderPromotionOnlyPlayerTeamHint)
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //提拔等级设置
                    .AddInteger("PromotionLevel",
                         SoliderConfigConstants.PromotionLevel.ToString(),
                         0, 6,
                         new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.PromotionLevel,
                            o => BloodSoliderSettings.Instance.PromotionLevel = o),
                         integerBuilder => integerBuilder
                            .SetHintText(SoliderConfigConstants.PromotionLevelHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++)
                     )
                    .AddInteger("RenownCostMultiplier",
                         SoliderConfigConstants.RenownCostMultiplier.ToString(),
                         1, 10,
                         new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.RenownCostMultiplier,
                            o => BloodSoliderSettings.Instance.RenownCostMultiplier = o),
                         integerBuilder => integerBuilder
                            .SetHintText(SoliderConfigConstants.RenownCostMultiplierHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++)
                     )
                    //所需最低比分设置
                    .AddInteger("MinScoresForPromotion",
                         SoliderConfigConstants.MinScoresForPromotion,
                         1, 100,
                         new ProxyRef<int>(
                            () => BloodSoliderSettings.Instance.MinScoresForPromotion,
                            o => BloodSoliderSettings.Instance.MinScoresForPromotion = o),
                         integerBuilder => integerBuilder
                            .SetHintText(SoliderConfigConstants.MinScoresForPromotionHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++)
                     )
                    //提拔英雄职业
                    .AddDropdown("PromotionHeroOccupation",
                        SoliderConfigConstants.PromotionHeroOccupation,
                        0,
                        new ProxyRef<Dropdown<string>>(
                            () => Helper.PromotionHeroOccupations,
                            o => Helper.PromotionHeroOccupations = o),
                        dropdownBuilder => dropdownBuilder.SetOrder(orderIndex++).SetRequireRestart(false))

                    //自动更改角色姓名
                    .AddBool("PromotionChangeName",
                        SoliderConfigConstants.PromotionChangeName.ToString(),
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.PromotionChangeName,
                            o => BloodSoliderSettings.Instance.PromotionChangeName = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //总是女性
                    .AddBool("PromotionIsAlwaysFemale",
                        SoliderConfigConstants.PromotionAlwaysFemale.ToString(),
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.PromotionIsAlwaysFemale,
                            o => BloodSoliderSettings.Instance.PromotionIsAlwaysFemale = o),
                        boolBuilder => boolBuilder
                            .SetHintText(SoliderConfigConstants.PromotionAlwaysFemaleHint.ToString())
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //开关设置
                    .AddToggle("soliderPromotionEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnableSoliderPromotion,
                            o => BloodSoliderSettings.Instance.EnableSoliderPromotion = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    .SetGroupOrder(_groupIndex++))
            );
        }

        /// <summary>
        /// 添加战斗设置
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="orderIndex"></param>
        public static void AddCombatSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Adds the combat group: four bools for enemies not running away, closing friendly
            // damage, avoiding fall damage and the enemy charging after deployment, plus the
            // toggle bound to SoliderCombatEnable. With the default orderIndex of 0 and lambdas
            // run in declaration order, these get orders 0 to 4. This group's item order is
            // independent of the other groups, because each call starts from its own orderIndex
            // argument. Its group order comes from the shared counter, so it depends on how many
            // Add* group methods ran since the last CreateBaseSettingsBuilder.
            builder.CreateGroup(SoliderConfigConstants.SoliderCombat, (groupBuilder => groupBuilder
                    //敌方士兵不逃跑
                    .AddBool("EnemySoliderNoRunning",
                        SoliderConfigConstants.EnemiesNoRunningAway,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnemyNoRunning,
                            o => BloodSoliderSettings.Instance.EnemyNoRunning = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //不伤害队友
                    .AddBool("CloseFriendDamage",
                        SoliderConfigConstants.CloseFriendDamage,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.CloseFriendDamage,
                            o => BloodSoliderSettings.Instance.CloseFriendDamage = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //玩家落下伤害
                    .AddBool("AvoidFallDamage",
                        SoliderConfigConstants.AvoidFallDamage,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.AvoidFallDamage,
                            o => BloodSoliderSettings.Instance.AvoidFallDamage = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    //Enemy charge the player after deployment
                    .AddBool("EnemyChargeAfterDeployment",
                        SoliderConfigConstants.EnemyChargeAfterDeployment,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.EnemyChargeAfterDeployment,
                            o => BloodSoliderSettings.Instance.EnemyChargeAfterDeployment = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))

                    //开关设置
                    .AddToggle("soliderCombatEnable",
                        ConfigTextConstants.EnableOrCloseText,
                        new ProxyRef<bool>(
                            () => BloodSoliderSettings.Instance.SoliderCombatEnable,
                            o => BloodSoliderSettings.Instance.SoliderCombatEnable = o),
                        boolBuilder => boolBuilder
                            .SetRequireRestart(false)
                            .SetOrder(orderIndex++))
                    .SetGroupOrder(_groupIndex++))
            );
        }

        /// <summary>
        /// 添加默认设置
        /// </summary>
        /// <param name="builder"></param>
        public static void AddDefaultSetting(ISettingsBuilder builder)
        {
            // Adds a single-option group for the first-run flag. Reading uses the FirstRunDone
            // property, but writing goes through SetFirstRunDone(o) instead of assigning the
            // property, so any logic in that method runs whenever the menu changes the value. The
            // option sets no item order, and the group order is a fixed -1. This places it below
            // the 0, 1, 2 values the other groups take, and calling this method does not change
            // _groupIndex.
            builder.CreateGroup(ConfigTextConstants.DefaultSetting, groupBuilder => groupBuilder
                //是否启动过程序
                .AddBool("firstRun",
                    ConfigTextConstants.CheckDefaultSetting,
                    new ProxyRef<bool>(
                        () => BloodSoliderSettings.Instance.FirstRunDone,
                        o => BloodSoliderSettings.Instance.SetFirstRunDone(o)),
                    boolBuilder => boolBuilder
                        .SetHintText(ConfigTextConstants.DefaultSettingTip)
                        .SetRequireRestart(false))
                .SetGroupOrder(-1)
            );
        }
    }
}
