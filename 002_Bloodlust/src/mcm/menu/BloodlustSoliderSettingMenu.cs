/*
 * Builds a Mod Configuration Menu (MCM) settings screen in code through the MCM fluent builder, in
 * four groups of options. Every option is bound through a ProxyRef getter and setter that read and
 * write BloodSoliderSettings.Instance or static Helper properties, so this class keeps no option
 * values of its own. The caller first gets a builder from CreateBaseSettingsBuilder, which resets
 * the shared group counter. It then chains the Add* extension methods on that builder, and each
 * group records its position from that counter. Every option is marked as not requiring a restart.
 */
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using System;
using BloodLust.constants;
using MCM.Abstractions;
using MCM.Abstractions.Base.PerSave;
using MCM.Common;
using TaleWorlds.Localization;

namespace BloodLust.mcm.menu
{
    /// <summary>
    /// Static extension class, so the Add* methods read as builder.AddXxx() calls on the
    /// ISettingsBuilder returned by CreateBaseSettingsBuilder.
    /// </summary>
    public static class BloodlustSoliderSettingMenu
    {
        /// <summary>
        /// Shared counter for group order. Each group that ends with SetGroupOrder(_groupIndex++)
        /// takes the current value and advances it, so groups are numbered in the order their Add*
        /// methods are called. The numbering restarts only when CreateBaseSettingsBuilder resets
        /// it.
        /// </summary>
        private static int _groupIndex = 0;


        /// <summary>
        /// Makes the root builder that the Add* methods chain onto. The settings are stored as xml,
        /// and folderName is used as both the folder and the subfolder name.
        /// </summary>
        public static ISettingsBuilder CreateBaseSettingsBuilder(string id, string folderName, String displayName)
        {
            // Resets the counter so a newly built menu numbers its groups from 0 again. Without
            // this reset, a second build would continue from where the previous one stopped.
            _groupIndex = 0;
            // The null-conditional calls mean that if Create or SetFolderName returns null, this
            // method returns null instead of throwing. Callers must therefore check the result
            // before chaining Add* calls.
            return BaseSettingsBuilder.Create(id, displayName)?.SetFormat("xml").SetFolderName(folderName)?.SetSubFolder(folderName);
        }

        /// <summary>
        /// Adds the group whose kill-count thresholds and switches feed the soldier stat increases.
        /// orderIndex is a by-value parameter that the builder callbacks capture and increment, so
        /// the options get consecutive order numbers starting from the value passed in. With the
        /// default 0, the dropdown gets 0 and the group toggle gets 9.
        /// </summary>
        public static void AddSoliderStrongSettings(this ISettingsBuilder builder, int orderIndex = 0)
        {
            // Every option in this group uses SetRequireRestart(false), so changes made through
            // the menu take effect without restarting the game.
            builder.CreateGroup(SoliderConfigConstants.SoliderHealthLimit, groupBuilder =>
            {
                // The dropdown reads and writes the Dropdown<string> object held in
                // Helper.ApplicableSoliderMethod, with 0 as its default selected index. The chosen
                // entry lives in Helper, not in BloodSoliderSettings.
                groupBuilder.AddDropdown("applicableSoliderMethod", SoliderConfigConstants.SoliderMethod, 0, new ProxyRef<Dropdown<string>>(
                    () => { return Helper.ApplicableSoliderMethod; },
                    o => Helper.ApplicableSoliderMethod = o
                ), dropdownBuilder => { dropdownBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });


                //生命上限
                groupBuilder.AddInteger("soliderHealthLimit", SoliderConfigConstants.SoliderHealthLimitDetail, 1, 1000, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount; },
                    o => BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount = o
                ), integerBuilder => { integerBuilder.SetHintText(SoliderConfigConstants.HealthLimitTip).SetOrder(orderIndex++).SetRequireRestart(false); });

                // Like the neighbouring integer options, this one takes values from 1 to 1000, so
                // a value of 0 cannot be entered from the menu.
                groupBuilder.AddInteger("soliderArmor", SoliderConfigConstants.SoliderArmorDetail, 1, 1000, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount; },
                    o => BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount = o
                ), integerBuilder => { integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                //技巧
                groupBuilder.AddInteger("soliderSkill", SoliderConfigConstants.SoliderSkillDetail, 1, 1000, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount; },
                    o => BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount = o
                ), integerBuilder => { integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                //弹药量
                groupBuilder.AddInteger("soliderRangedWeaponLimit", SoliderConfigConstants.SoldierRangeAmmoIncreaseDetail, 1, 1000, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseRangeWeaponLimitAmount; },
                    o => BloodSoliderSettings.Instance.IncreaseRangeWeaponLimitAmount = o
                ), integerBuilder => { integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                //多重射击
                groupBuilder.AddInteger("soliderManyShoot", SoliderConfigConstants.SoldierMultiShotIncreaseDetail, 1, 1000, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootAmount; },
                    o => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootAmount = o
                ), integerBuilder => { integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                //多重射击上限
                groupBuilder.AddInteger("soliderManyShootLimit", SoliderConfigConstants.SoldierMultiShotIncreaseLimit, 1, 30, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootLimit; },
                    o => BloodSoliderSettings.Instance.IncreaseRangeWeaponManyShootLimit = o
                ), integerBuilder => { integerBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                //友方战士是否加成
                groupBuilder.AddBool("applyFriendlySolider", SoliderConfigConstants.ApplyFriendlySolider, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.ApplyFriendlySolider; },
                    o => BloodSoliderSettings.Instance.ApplyFriendlySolider = o
                ), boolBuilder => { boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++); });

                //敌对战士是否加成
                groupBuilder.AddBool("applyEnemySolider", SoliderConfigConstants.ApplyEnemySolider, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.ApplyEnemySolider; },
                    o => BloodSoliderSettings.Instance.ApplyEnemySolider = o
                ), boolBuilder => { boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++); });

                // Bound to BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam, and it carries
                // its own hint text.
                groupBuilder.AddBool("soliderBuffOnlyPlayerTeam", SoliderConfigConstants.SoliderBuffOnlyPlayerTeam, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam; },
                    o => BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.SoliderBuffOnlyPlayerTeamHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                //强化是否开启
                groupBuilder.AddToggle("soliderHealthIncreaseEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnableSoliderDead; },
                    o => BloodSoliderSettings.Instance.EnableSoliderDead = o
                ), groupToggleBuilder => { groupToggleBuilder.SetRequireRestart(false).SetOrder(orderIndex++); }).SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Adds the promotion group, built the same way: a shared captured orderIndex for the
        /// options and the next _groupIndex value for the group. Its group toggle is created last,
        /// so with the default 0 it gets order 9.
        /// </summary>
        public static void AddPromotionSettings(this ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(SoliderConfigConstants.SoliderPromotion.ToString(), groupBuilder =>
            {
                groupBuilder.AddBool("FriendlyPromotion", SoliderConfigConstants.PromotionFriendly.ToString(), new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion; },
                    o => BloodSoliderSettings.Instance.EnableFriendlySoliderPromotion = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.PromotionFriendlyHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("EnemyPromotion", SoliderConfigConstants.PromotionEnemy.ToString(), new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnableEnemySoliderPromotion; },
                    o => BloodSoliderSettings.Instance.EnableEnemySoliderPromotion = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.PromotionEnemyHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("soliderPromotionOnlyPlayerTeam", SoliderConfigConstants.SoliderPromotionOnlyPlayerTeam, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam; },
                    o => BloodSoliderSettings.Instance.SoliderPromotionOnlyPlayerTeam = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.SoliderPromotionOnlyPlayerTeamHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                // PromotionLevel is limited to the range 0 to 6. It is the only integer option in
                // this file whose minimum is 0.
                groupBuilder.AddInteger("PromotionLevel", SoliderConfigConstants.PromotionLevel.ToString(), 0, 6, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.PromotionLevel; },
                    o => BloodSoliderSettings.Instance.PromotionLevel = o
                ), integerBuilder => { integerBuilder.SetHintText(SoliderConfigConstants.PromotionLevelHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });

                // RenownCostMultiplier is limited to the range 1 to 10.
                groupBuilder.AddInteger("RenownCostMultiplier", SoliderConfigConstants.RenownCostMultiplier.ToString(), 1, 10, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.RenownCostMultiplier; },
                    o => BloodSoliderSettings.Instance.RenownCostMultiplier = o
                ), integerBuilder => { integerBuilder.SetHintText(SoliderConfigConstants.RenownCostMultiplierHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });

                // MinScoresForPromotion is limited to the range 1 to 100.
                groupBuilder.AddInteger("MinScoresForPromotion", SoliderConfigConstants.MinScoresForPromotion, 1, 100, new ProxyRef<int>(
                    () => { return BloodSoliderSettings.Instance.MinScoresForPromotion; },
                    o => BloodSoliderSettings.Instance.MinScoresForPromotion = o
                ), integerBuilder => { integerBuilder.SetHintText(SoliderConfigConstants.MinScoresForPromotionHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });


                // Like the dropdown in the first group, the occupation choice is stored in
                // Helper.PromotionHeroOccupations, starting at index 0.
                groupBuilder.AddDropdown("PromotionHeroOccupation", SoliderConfigConstants.PromotionHeroOccupation, 0, new ProxyRef<Dropdown<string>>(
                    () => { return Helper.PromotionHeroOccupations; },
                    o => Helper.PromotionHeroOccupations = o
                ), dropdownBuilder => { dropdownBuilder.SetOrder(orderIndex++).SetRequireRestart(false); });

                groupBuilder.AddBool("PromotionChangeName", SoliderConfigConstants.PromotionChangeName.ToString(), new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.PromotionChangeName; },
                    o => BloodSoliderSettings.Instance.PromotionChangeName = o
                ), boolBuilder => { boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("PromotionIsAlwaysFemale", SoliderConfigConstants.PromotionAlwaysFemale.ToString(), new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.PromotionIsAlwaysFemale; },
                    o => BloodSoliderSettings.Instance.PromotionIsAlwaysFemale = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.PromotionAlwaysFemaleHint.ToString()).SetRequireRestart(false).SetOrder(orderIndex++); });

                // AddToggle creates the on/off switch for the whole group, bound to
                // EnableSoliderPromotion. SetGroupOrder is called on the group builder that
                // AddToggle returns, which is what fixes this group's position among the others.
                groupBuilder.AddToggle("soliderPromotionEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnableSoliderPromotion; },
                    o => BloodSoliderSettings.Instance.EnableSoliderPromotion = o
                ), groupToggleBuilder => { groupToggleBuilder.SetRequireRestart(false).SetOrder(orderIndex++); }).SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Adds the combat group of six boolean options plus its group toggle. With the default
        /// orderIndex of 0, the toggle gets order 6.
        /// </summary>
        public static void AddCombatSettings(this ISettingsBuilder builder, int orderIndex = 0)
        {
            builder.CreateGroup(SoliderConfigConstants.SoliderCombat, groupBuilder =>
            {
                // The NoRunning options are stored separately for ordinary enemy battles, for
                // enemies in sieges, and for the player's side. Each one can be switched on its
                // own.
                groupBuilder.AddBool("EnemySoliderNoRunning", SoliderConfigConstants.EnemiesNoRunningAway, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnemyNoRunning; },
                    o => BloodSoliderSettings.Instance.EnemyNoRunning = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.EnemiesNoRunningAwayHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("EnemySoliderNoRunningInSiege", SoliderConfigConstants.EnemiesNoRunningAwayInSiege, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnemyNoRunningInSiege; },
                    o => BloodSoliderSettings.Instance.EnemyNoRunningInSiege = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.EnemiesNoRunningAwayInSiegeHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("PlayerSoliderNoRunning", SoliderConfigConstants.PlayerNoRunningAway, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.PlayerNoRunning; },
                    o => BloodSoliderSettings.Instance.PlayerNoRunning = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.PlayerNoRunningAwayHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("CloseFriendDamage", SoliderConfigConstants.CloseFriendDamage, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.CloseFriendDamage; },
                    o => BloodSoliderSettings.Instance.CloseFriendDamage = o
                ), boolBuilder => { boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("AvoidFallDamage", SoliderConfigConstants.AvoidFallDamage, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.AvoidFallDamage; },
                    o => BloodSoliderSettings.Instance.AvoidFallDamage = o
                ), boolBuilder => { boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++); });

                groupBuilder.AddBool("EnemyChargeAfterDeployment", SoliderConfigConstants.EnemyChargeAfterDeployment, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.EnemyChargeAfterDeployment; },
                    o => BloodSoliderSettings.Instance.EnemyChargeAfterDeployment = o
                ), boolBuilder => { boolBuilder.SetHintText(SoliderConfigConstants.EnemyChargeAfterDeploymentHint).SetRequireRestart(false).SetOrder(orderIndex++); });

                // The group toggle is bound to SoliderCombatEnable. This group takes the next
                // _groupIndex value, so if all three Add* methods are called in file order, this
                // group is number 2.
                groupBuilder.AddToggle("soliderCombatEnable", ConfigTextConstants.EnableOrCloseText, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.SoliderCombatEnable; },
                    o => BloodSoliderSettings.Instance.SoliderCombatEnable = o
                ), groupToggleBuilder => { groupToggleBuilder.SetRequireRestart(false).SetOrder(orderIndex++); }).SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Adds a group with a single default-settings checkbox. No orderIndex is passed, and the
        /// option is given no explicit order.
        /// </summary>
        public static void AddDefaultSetting(this ISettingsBuilder builder)
        {
            builder.CreateGroup(ConfigTextConstants.DefaultSetting, groupBuilder =>
            {
                // The getter reads FirstRunDone directly, but the setter calls SetFirstRunDone(o)
                // instead of assigning the property. As a result, any logic in that method runs
                // when the checkbox changes. SetGroupOrder(-1) does not use _groupIndex, so this
                // group sorts before every group numbered from 0. It also does not advance the
                // counter.
                groupBuilder.AddBool("firstRun", ConfigTextConstants.CheckDefaultSetting, new ProxyRef<bool>(
                    () => { return BloodSoliderSettings.Instance.FirstRunDone; },
                    o => BloodSoliderSettings.Instance.SetFirstRunDone(o)
                ), boolBuilder => { boolBuilder.SetHintText(ConfigTextConstants.DefaultSettingTip).SetRequireRestart(false); })
                    .SetGroupOrder(-1);
            });
        }
    }
}
