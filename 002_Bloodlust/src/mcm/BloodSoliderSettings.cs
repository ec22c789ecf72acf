/*
 * Keeps a second lazily created singleton of mutable options, following the same pattern as the
 * main settings class. Settings() fills a fluent MCM builder through four
 * BloodlustSoliderSettingMenu section helpers, builds and registers it as global settings, and
 * runs FirstSetUp when the singleton's FirstRunDone is false. SetFirstRunDone(false) re-applies
 * the starting values at once after registration, and otherwise on the next Settings() call.
 */
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm.menu;
using MCM.Abstractions.Base.Global;
using System;
using TaleWorlds.Localization;

namespace BloodLust.mcm
{
    public class BloodSoliderSettings
    {
        private static BloodSoliderSettings _instance;
        private FluentGlobalSettings _globalSettings;

        /// <summary>
        /// Created once during type initialization and shared by all callers through this static
        /// field, separately from the singleton instance.
        /// </summary>
        public static readonly HeroNameLoader HeroNameLoader = new HeroNameLoader();
        /// <summary>
        /// Becomes true only after Register() returns, which is what lets SetFirstRunDone(false)
        /// run FirstSetUp immediately.
        /// </summary>
        private bool _settingsRegistered;

        /// <summary>
        /// None of these options has an initializer, so each reads 0 or false until FirstSetUp
        /// runs.
        /// </summary>
        public int IncreaseHealthLimitNeedKilledAmount { get; set; }
        public int IncreaseSkillNeedKilledAmount { get; set; }
        public int IncreaseArmorNeedKilledAmount { get; set; }
        public int IncreaseRangeWeaponLimitAmount { get; set; }
        public int IncreaseRangeWeaponManyShootAmount { get; set; }
        public int IncreaseRangeWeaponManyShootLimit { get; set; }
        public bool ApplyFriendlySolider { get; set; }
        public bool ApplyEnemySolider { get; set; }
        public bool EnableSoliderDead { get; set; }
        public int RenownCostMultiplier { get; set; }
        public bool EnableSoliderPromotion { get; set; }
        public bool EnableFriendlySoliderPromotion { get; set; }
        public bool EnableEnemySoliderPromotion { get; set; }
        public int PromotionLevel { get; set; }
        public bool PromotionChangeName { get; set; }
        public bool PromotionIsAlwaysFemale { get; set; }
        public int MinScoresForPromotion { get; set; }
        public bool SoliderCombatEnable { get; set; }
        public bool EnemyNoRunning { get; set; }
        public bool EnemyNoRunningInSiege { get; set; }
        public bool PlayerNoRunning { get; set; }
        public bool CloseFriendDamage { get; set; }
        public bool AvoidFallDamage { get; set; }
        public bool EnemyChargeAfterDeployment { get; set; }
        public bool SoliderBuffOnlyPlayerTeam { get; set; }

        public bool SoliderPromotionOnlyPlayerTeam { get; set; }

        public bool FirstRunDone { get; set; }

        /// <summary>
        /// Every read after the first returns the same object, and FirstSetUp writes through this
        /// property.
        /// </summary>
        public static BloodSoliderSettings Instance => _instance ?? (_instance = new BloodSoliderSettings());

        public void Settings()
        {
            var modName = new TextObject("BloodlustSolider").ToString();
            var modNameStr = SoliderConfigConstants.Name.ToString();
            var fullName = modNameStr + " " + ConfigTextConstants.Version;
            var builder = BloodlustSoliderSettingMenu.CreateBaseSettingsBuilder(modName, fullName, fullName);

            BloodlustSoliderSettingMenu.AddSoliderStrongSettings(builder);
            BloodlustSoliderSettingMenu.AddPromotionSettings(builder);
            BloodlustSoliderSettingMenu.AddCombatSettings(builder);
            BloodlustSoliderSettingMenu.AddDefaultSetting(builder);

            _globalSettings = builder.BuildAsGlobal();
            _globalSettings.Register();
            _settingsRegistered = true;

            if (!Instance.FirstRunDone)
            {
                FirstSetUp();
            }
        }

        /// <summary>
        /// Clearing the flag after registration runs FirstSetUp, which ends by setting FirstRunDone
        /// back to true. Cleared before registration, the false value waits for Settings() to apply
        /// the defaults.
        /// </summary>
        public void SetFirstRunDone(bool value)
        {
            FirstRunDone = value;

            if (!value && _settingsRegistered)
            {
                FirstSetUp();
            }

            return;
        }

        /// <summary>
        /// Assigns each property this class declares and ends with FirstRunDone = true. The flag is
        /// therefore true only after every assignment has run, and the singleton's current values
        /// are overwritten.
        /// </summary>
        private void FirstSetUp()
        {
            Instance.EnableSoliderDead = false;
            Instance.IncreaseHealthLimitNeedKilledAmount = 100;
            Instance.IncreaseSkillNeedKilledAmount = 100;
            Instance.IncreaseArmorNeedKilledAmount = 200;
            Instance.IncreaseRangeWeaponLimitAmount = 100;
            Instance.IncreaseRangeWeaponManyShootAmount = 200;
            Instance.IncreaseRangeWeaponManyShootLimit = 10;
            Instance.ApplyFriendlySolider = true;
            Instance.ApplyEnemySolider = true;

            Instance.EnableSoliderPromotion = true;
            Instance.EnableFriendlySoliderPromotion = true;
            Instance.EnableEnemySoliderPromotion = false;
            Instance.PromotionLevel = 3;
            Instance.RenownCostMultiplier = 1;
            Instance.MinScoresForPromotion = 5;
            Instance.PromotionChangeName = true;
            Instance.PromotionIsAlwaysFemale = false;
            Instance.SoliderCombatEnable = true;
            Instance.EnemyNoRunning = false;
            Instance.EnemyNoRunningInSiege = false;
            Instance.PlayerNoRunning = false;
            Instance.CloseFriendDamage = true;
            Instance.AvoidFallDamage = true;
            Instance.EnemyChargeAfterDeployment = false;
            Instance.SoliderBuffOnlyPlayerTeam = false;
            Instance.SoliderPromotionOnlyPlayerTeam = false;
            Instance.FirstRunDone = true;
        }
    }
}
