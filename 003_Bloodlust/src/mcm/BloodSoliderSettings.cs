/*
 * Holds the soldier-related tunable values in a lazily created singleton and registers a separate
 * global settings menu for them through the fluent MCM builder. Settings() builds and registers
 * the menu, then runs FirstSetUp when FirstRunDone is false. SetFirstRunDone(false) reapplies the
 * defaults only once registration has happened. The class also exposes one shared HeroNameLoader.
 */
using TaleWorlds.Localization;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.mcm.menu;
using MCM;
using MCM.Abstractions.FluentBuilder;



namespace BloodLust.mcm
{
    public class BloodSoliderSettings 
    {

        /// <summary>
        /// Created once for the type and shared by every caller. It is independent of Instance and
        /// of whether Settings() has run.
        /// </summary>
        public static readonly HeroNameLoader HeroNameLoader = new HeroNameLoader();
        
        private static BloodSoliderSettings _instance;

        /// <summary>
        /// Lazy singleton. FirstSetUp and the FirstRunDone check write and read through it, not
        /// through this.
        /// </summary>
        public static BloodSoliderSettings Instance => _instance ?? (_instance = new BloodSoliderSettings());
        private MCM.Abstractions.Base.Global.FluentGlobalSettings? _globalSettings;
        /// <summary>
        /// True only after Register() returns. SetFirstRunDone(false) uses it to decide whether to
        /// reapply defaults right away.
        /// </summary>
        private bool _settingsRegistered = false;
        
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
        
        public bool CloseFriendDamage { get; set; }
        
        public bool AvoidFallDamage { get; set; }
        
        public bool EnemyChargeAfterDeployment { get; set; }
        
        
        public bool SoliderBuffOnlyPlayerTeam { get; set; }
        public bool SoliderPromotionOnlyPlayerTeam { get; set; }
        public bool FirstRunDone { get; set; }
        #region Settings
        /// <summary>
        /// Same sequence as the main settings: add the three sections and the default setting,
        /// build, register, set the flag, then seed defaults if this is the first run.
        /// </summary>
        public void Settings()
        {
            TextObject title = new TextObject("BloodlustSolider");
            string id = SoliderConfigConstants.Name.ToString();
            
            // The same string is passed as both the second and the third builder argument.
            string soliderVersionString = id+ " " +ConfigTextConstants.Version;
            var builder = BloodlustSoliderSettingMenu.CreateBaseSettingsBuilder(title.ToString(), soliderVersionString, soliderVersionString);
            
            BloodlustSoliderSettingMenu.AddSoliderStrongSettings(builder, 0);
            BloodlustSoliderSettingMenu.AddPromotionSettings(builder, 0);
            BloodlustSoliderSettingMenu.AddCombatSettings(builder, 0);
            BloodlustSoliderSettingMenu.AddDefaultSetting(builder);
            

            _globalSettings = builder.BuildAsGlobal();
            _globalSettings.Register();
            _settingsRegistered = true;
            if (!Instance.FirstRunDone) FirstSetUp();
        }
        
        /// <summary>
        /// After registration, false triggers FirstSetUp, which ends by storing true again. Before
        /// registration, the value is only stored.
        /// </summary>
        public void SetFirstRunDone(bool value)
        {
            FirstRunDone = value;
            if (!value && _settingsRegistered)
            {
                FirstSetUp();
            }
        }
#endregion
        /// <summary>
        /// Assigns every property of this class through Instance, and sets FirstRunDone only at the
        /// end.
        /// </summary>
        private void FirstSetUp()
        {
            //solider dead
            Instance.EnableSoliderDead = false;
            Instance.IncreaseHealthLimitNeedKilledAmount = 100;
            Instance.IncreaseSkillNeedKilledAmount = 100;
            Instance.IncreaseArmorNeedKilledAmount = 200;
            Instance.IncreaseRangeWeaponLimitAmount = 100;

            Instance.IncreaseRangeWeaponManyShootAmount = 200;
            Instance.IncreaseRangeWeaponManyShootLimit = 10;

            Instance.ApplyFriendlySolider = true;
            Instance.ApplyEnemySolider = true;
            
            //Promotion
            Instance.EnableSoliderPromotion = true;
            Instance.EnableFriendlySoliderPromotion = true;
            Instance.EnableEnemySoliderPromotion = false;
            Instance.PromotionLevel = 3;
            Instance.RenownCostMultiplier = 1;
            Instance.MinScoresForPromotion = 5;
            Instance.PromotionChangeName = true;
            Instance.PromotionIsAlwaysFemale = false;
            
            Instance.SoliderCombatEnable = true;
            Instance.EnemyNoRunning = true;
            Instance.CloseFriendDamage = true;
            Instance.AvoidFallDamage = true;
            Instance.EnemyChargeAfterDeployment = false;
            Instance.SoliderBuffOnlyPlayerTeam = false;
            Instance.SoliderPromotionOnlyPlayerTeam = false;
            // Set last so a throw earlier in setup leaves the flag false and the next Settings()
            // call retries.
            Instance.FirstRunDone = true;
        }
    }
    

}
