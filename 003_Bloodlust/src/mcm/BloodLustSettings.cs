/*
 * Holds the mod's main tunable values in one process-wide object, builds and registers its global
 * settings menu through the fluent MCM builder, and fills in first-run defaults. The intended flow
 * is to call Settings() once on Instance: it adds every menu section to a single builder, builds
 * and registers the result, and then runs FirstSetUp if FirstRunDone is still false.
 * SetFirstRunDone(false) called after registration writes the defaults again. Before that point,
 * FirstSetUp is left for Settings() to run. FirstSetUp always writes into Instance, so the
 * singleton is the one object whose values get initialised.
 */
using TaleWorlds.Localization;
using BloodLust.constants;
using BloodLust.mcm.menu;
using MCM;
using MCM.Abstractions.FluentBuilder;



namespace BloodLust.mcm
{
    /// <summary>
    /// A plain holder of public read/write properties with no persistence of its own. Until
    /// FirstSetUp runs, every property keeps its CLR default: 0, false, 0f, or null for the string.
    /// </summary>
    public class BloodLustSettings 
    {
        private static BloodLustSettings _instance;

        /// <summary>
        /// Creates the object lazily on first access and returns the same one afterwards. The
        /// implicit public constructor still lets other code build separate objects, but FirstSetUp
        /// and the FirstRunDone check in Settings() both go through Instance, so those separate
        /// objects never receive defaults.
        /// </summary>
        public static BloodLustSettings Instance => _instance ?? (_instance = new BloodLustSettings());
        
        /// <summary>
        /// Set only by Settings(), which stores the object returned by BuildAsGlobal here. It stays
        /// null until then.
        /// </summary>
        private MCM.Abstractions.Base.Global.FluentGlobalSettings? _globalSettings;
        /// <summary>
        /// Becomes true only after Register() returns. If building or registering throws, it stays
        /// false and SetFirstRunDone(false) will not apply defaults.
        /// </summary>
        private bool _settingsRegistered = false;

        public int IncreaseHealthLimitNeedKill { get; set; }
        
        public int IncreaseHealthLimitAmount { get; set; }
        
        public int AttackHeal { get; set; }
        public bool EnableHealthIncrease { get; set; }
        public bool EnableHealthIncreaseLog { get; set; }
        
        public int DecreaseAge { get; set; }
        public int DecreaseAgeMale { get; set; }
        public int MinAgeMale { get; set; }
        public int DecreaseAgeFemale { get; set; }
        public int MinAgeFemale { get; set; }
        public bool EnableAgeDecrease { get; set; }
        public bool EnableAgeDecreaseLog { get; set; }
        
        
        public int IncreaseGold { get; set; }
        public bool EnableInventoryIncrease { get; set; }
        public bool EnableGoldIncreaseLog { get; set; }
        
        public bool EnableEquipment { get; set; }
        public int EquipmentProbability { get; set; }
        /// <summary>
        /// The only reference-type setting. It is null until FirstSetUp assigns
        /// ConfigTextConstants.DefaultEquipmentExclude, so code reading it before first setup sees
        /// null.
        /// </summary>
        public string EquipmentExclude { get; set; }
        public bool EquipmentHorse { get; set; }
        public bool OnlyAddItem { get; set; }
        public bool EquipmentThrowingByEmpty { get; set; }
        
        
        
        public int RegenerateHealth { get; set; }
        
        public int AutoHealNeedKill { get; set; }
        
        public int AutoShieldRepair { get; set; }
        
        
        public int TroopNumberIncreaseNeedKill { get; set; }
        
        public int GarrisonSizeLimitIncreaseNeedKill { get; set; }
        public bool EnableTroop { get; set; }
        public int CompanionLimitIncreaseNeedKill { get; set; }
        public int PartyLimitForTierNeedKill { get; set; }
        public int PartyPrisonerLimitNeedKill { get; set; }
        public int MoraleIncreaseNeedKill { get; set; }
        public int WorkshopLimitNeedKill { get; set; }
        public int InventoryCapacityNeedKill { get; set; }
        public int InventoryCapacityIncrease { get; set; }
        public int PrisonerJoinRate { get; set; }
        
        
        public int PartyHealingIncreaseNeedKill { get; set; }
        public int PartySpeedIncreaseNeedKill { get; set; }
        public int PartySpeedLimitMax { get; set; }
        public int PartyViewDistanceNeedKill { get; set; }
        public int PartyViewDistanceDetailLimit { get; set; }
        public bool EnablePartyStatus { get; set; }
        
        public int WalkSpeedIncreaseNeedKill { get; set; }
        public int MountSpeedIncreaseNeedKill { get; set; }
        public int SwingSpeedIncreaseNeedKill { get; set; }
        public int ThrustSpeedIncreaseNeedKill { get; set; }
        public bool EnableSpeedIncrease { get; set; }
        
        
        public int AttributeIncreaseNeedKill { get; set; }
        public int AttributeIncreaseAmount { get; set; }
        public int FocusIncreaseNeedKill { get; set; }
        public int SkillLearningRateNeedKill { get; set; }
        public int MountSkillLimit { get; set; }
        public int LevelLimit { get; set; }
        public int AttributeLimit { get; set; }
        public int FocusLimit { get; set; }
        public int SkillLimit { get; set; }
        public bool AutoAllocateAttribute { get; set; }
        public bool AutoAllocateFocus { get; set; }
        public bool AutoAllocatePlayer { get; set; }
        public int AutoAllocateRate { get; set; }
        public bool AutoAllocateMeleeSkills { get; set; }
        public bool EnableAttributeIncrease { get; set; }
        public bool EnableAttributeIncreaseLog { get; set; }
        public bool EnableTwoPerk { get; set; }
        public bool EnableAutoAllocate { get; set; }
        public bool EnableSkillRateEnable { get; set; }
        
        public int ArrowAmountNeedKill { get; set; }
        public int BoltAmountNeedKill { get; set; }
        public int ThrowingAmountNeedKill { get; set; }
        public int ShootingAmountNeedKill { get; set; }
        public int PlayerShootingAmountLimit { get; set; }
        public int ClanShootingAmountLimit { get; set; }
        public int OtherHeroShootingAmountLimit { get; set; }
        public bool InfiniteCatapultAmmo { get; set; }
        public bool CloseManyShooting { get; set; }
        public bool EnableRangedWeaponIncrease { get; set; }
        public bool EnableRangedWeaponIncreaseLog { get; set; }
        
        public bool EnableMountIncrease { get; set; }
        public bool EnableMountIncreaseLog { get; set; }
        public int MountHealthLimitNeedKill { get; set; }
        public int MountHealthRegenerate { get; set; }
        public int MountChargeDamageNeedKill { get; set; }
        public int MountChargeDamageLimit { get; set; }
        public int MountManeuverLimit { get; set; }
        
        public int InfluenceIncrease { get; set; }
        public int RenownIncrease { get; set; }
        public bool EnableInfluenceIncrease { get; set; }
        /// <summary>
        /// FirstSetUp never assigns this property. It starts false on a new object and keeps
        /// whatever value it has when defaults are reapplied.
        /// </summary>
        public bool EnableInfluenceIncreaseLog { get; set; }
        
        public bool EnableHeroChange { get; set; }
        public bool EnableDeadChange { get; set; }
        public bool EnableSwitchToSoldier { get; set; }
        public bool EnableControlEnemy { get; set; }
        public bool EnableEnemyHeroDead { get; set; }
        public int EnemyHeroDeadNeedKill { get; set; }
        public bool EnemyHeroDeadApplyMale { get; set; }
        public bool EnemyHeroDeadApplyFemale { get; set; }
        
        /// <summary>
        /// A float, unlike the neighbouring kill counts, with a first-run default of 0.2f.
        /// </summary>
        public float HeroDeadRateLimit { get; set; }
        public bool EnableClone { get; set; }
        public bool DoppelgangerPlayerAuto { get; set; }
        public int DoppelgangerPlayerNeedKill { get; set; }
        public int DoppelgangerLimit { get; set; }
        public int DoppelgangerNpcLimit { get; set; }
        public int DoppelgangerNpcNeedKill { get; set; }
        
        public bool CountCloneKillsAsHeroKills { get; set; }
        
        public bool EnableSettlement { get; set; }
        public int SettlementSecurity { get; set; }
        public int SettlementProsperity { get; set; }
        public int SettlementFood { get; set; }
        public int SettlementGarrison { get; set; }
        public int SettlementHearths { get; set; }
        public int SettlementLoyalty { get; set; }
        public int SettlementMilitia { get; set; }
        
        public float SiegeBuildingSpeedMultiplier { get; set; }
        public bool NeverRequireCivilianEquipment { get; set; }
        public bool DisguiseAlwaysWorks { get; set; }
        public bool SettlementsNeverRebel { get; set; }
        
        public bool EnemyHeroStrong { get; set; }
        public bool BattleSimulationKill { get; set; }
        public bool TroopKillAsLeader { get; set; }
        public int OtherHeroKillRate { get; set; }

        public int LevelXpCurveBase { get; set; }
        public int LevelXpCurveDivisor { get; set; }
        public int AttributePointsAtStart { get; set; }
        public int LevelsPerAttributePoint { get; set; }
        public int FocusPointsPerLevel { get; set; }
        public int FocusPointsAtStart { get; set; }
        
        /// <summary>
        /// The per-weapon speed limits are floats, and FirstSetUp sets all seven to 3f.
        /// </summary>
        public float LimitSpeedWalk { get; set; }
        public float LimitSpeedOneHanded { get; set; }
        public float LimitSpeedTwoHanded { get; set; }
        public float LimitSpeedPolearm { get; set; }
        public float LimitSpeedBow { get; set; }
        public float LimitSpeedCrossbow { get; set; }
        public float LimitSpeedThrowing { get; set; }
        
        public bool EnableTownMenuLeaderboard { get; set; }
        public bool EnableTownMenuSetKillCount { get; set; }
        public bool EnableTownMenuExportData { get; set; }
        public bool EnableTownMenuImportData { get; set; }
        
        public bool HeroBuffOnlyPlayerTeam { get; set; }
        /// <summary>
        /// Gate read by Settings(). FirstSetUp sets it to true only as its final assignment, so if
        /// setup throws partway it stays false and the next Settings() call runs FirstSetUp again.
        /// </summary>
        public bool FirstRunDone { get; set; }
#region Settings
        /// <summary>
        /// Must run before anything relies on the registered menu or on first-run defaults. It
        /// builds, registers, marks registration, then conditionally seeds defaults, in that order,
        /// so SetFirstRunDone can tell whether registration has happened yet.
        /// </summary>
        public void Settings()
        {
            TextObject title = new TextObject("Bloodlust");
            string id = ConfigTextConstants.ModName.ToString();
            
            // The same "name version" string is passed as both the second and the third argument.
            var builder = BloodlustSettingMenu.CreateBaseSettingsBuilder(title.ToString(), id+ " " +ConfigTextConstants.Version, id+ " " +ConfigTextConstants.Version);
            
            // Each section helper adds to the one builder, so all of them must run before
            // BuildAsGlobal below. AddAmmoSettings alone receives 1 instead of 0, and
            // AddDefaultSetting is the last call.
            BloodlustSettingMenu.AddHealthLimitSettings(builder, 0);
            BloodlustSettingMenu.AddAgeSettings(builder, 0);
            BloodlustSettingMenu.AddTroopSettings(builder, 0);
            BloodlustSettingMenu.AddPartyStatusSettings(builder, 0);
            BloodlustSettingMenu.AddSpeedSettings(builder, 0);
            BloodlustSettingMenu.AddWeaponSpeedLimitSettings(builder, 0);
            BloodlustSettingMenu.AddAttributeSettings(builder, 0);
            BloodlustSettingMenu.AddAutoAllocationSettings(builder, 0);
            BloodlustSettingMenu.AddSkillLearningRateSettings(builder, 0);
            BloodlustSettingMenu.AddDevelopmentSettings(builder, 0);
            BloodlustSettingMenu.AddAmmoSettings(builder, 1);
            BloodlustSettingMenu.AddInfluenceSettings(builder, 0);
            BloodlustSettingMenu.AddMountSettings(builder, 0);
            BloodlustSettingMenu.AddInventorySettings(builder, 0);
            BloodlustSettingMenu.AddEquipmentSettings(builder, 0);
            BloodlustSettingMenu.AddHeroChangeSettings(builder, 0);
            BloodlustSettingMenu.AddEnemyHeroDeadSettings(builder, 0);
            BloodlustSettingMenu.AddDoppelgangerSettings(builder, 0);
            BloodlustSettingMenu.AddSettlementSettings(builder, 0);
            BloodlustSettingMenu.AddTownMenuSettings(builder, 0);
            BloodlustSettingMenu.AddBattleTeamLimitSettings(builder, 0);
            BloodlustSettingMenu.AddDefaultSetting(builder);
            

            _globalSettings = builder.BuildAsGlobal();
            // Registration happens before the flag is set, so _settingsRegistered truthfully
            // reports a completed Register() call.
            _globalSettings.Register();
            _settingsRegistered = true;
            
            // Checks Instance, not this. When Settings() is called on Instance the two are the
            // same object. Defaults are written after registration, and only when no earlier run
            // has set FirstRunDone.
            if (!Instance.FirstRunDone) FirstSetUp();
        }

        /// <summary>
        /// Example after Settings() has run: SetFirstRunDone(false) sets FirstRunDone to false,
        /// then FirstSetUp puts every default back (IncreaseHealthLimitNeedKill returns to 80, for
        /// instance) and ends by setting FirstRunDone to true again. Called before Settings(),
        /// false just stays stored and Settings() applies the defaults later. Passing true only
        /// stores true.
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
        /// Writes the first-run default of every property except EnableInfluenceIncreaseLog, always
        /// through Instance. No assignment reads another property, so the order of the lines does
        /// not matter except that FirstRunDone must come last.
        /// </summary>
        private void FirstSetUp()
        {
            //IncreaseSettings
            Instance.IncreaseHealthLimitNeedKill = 80;
            Instance.IncreaseHealthLimitAmount = 1;
            Instance.AttackHeal = 0;
            Instance.DecreaseAge = 1;
            Instance.IncreaseGold = 1000;
            Instance.EquipmentProbability = 2;
            Instance.EquipmentHorse = true;
            Instance.EquipmentThrowingByEmpty = true;
            Instance.OnlyAddItem = false;
            // The exclusion text comes from a shared constant rather than a literal, so changing
            // that constant changes the first-run default here.
            Instance.EquipmentExclude = ConfigTextConstants.DefaultEquipmentExclude;

            //OtherSettings
            Instance.RegenerateHealth = 1;
            Instance.AutoHealNeedKill = 0;
            Instance.AutoShieldRepair = 0;
            Instance.TroopNumberIncreaseNeedKill = 80;
            Instance.GarrisonSizeLimitIncreaseNeedKill = 80;
            Instance.PartyPrisonerLimitNeedKill = 80;
            Instance.PrisonerJoinRate = 80;
            Instance.CompanionLimitIncreaseNeedKill = 30;
            Instance.PartyLimitForTierNeedKill = 80;
            Instance.InventoryCapacityNeedKill = 1;
            Instance.InventoryCapacityIncrease = 10;
            Instance.PartySpeedIncreaseNeedKill = 50;
            Instance.PartySpeedLimitMax = 10;
            Instance.PartyHealingIncreaseNeedKill = 50;
            Instance.PartyViewDistanceNeedKill = 50;
            Instance.PartyViewDistanceDetailLimit = 100;
            Instance.MoraleIncreaseNeedKill = 300;
            Instance.WalkSpeedIncreaseNeedKill = 30;
            Instance.MountSpeedIncreaseNeedKill = 30;
            Instance.SwingSpeedIncreaseNeedKill = 50;
            Instance.ThrustSpeedIncreaseNeedKill = 50;
            Instance.AttributeIncreaseNeedKill = 500;
            Instance.AttributeIncreaseAmount = 1;
            Instance.FocusIncreaseNeedKill = 300;
            Instance.SkillLearningRateNeedKill = 500;
            Instance.AttributeLimit = 10;
            Instance.LevelLimit = 61;
            Instance.FocusLimit = 5;
            Instance.SkillLimit = 1024;
            Instance.MountSkillLimit = 330;
            Instance.EnableAutoAllocate = true;
            Instance.AutoAllocateAttribute = true;
            Instance.AutoAllocateFocus = true;
            Instance.AutoAllocatePlayer = false;
            Instance.AutoAllocateRate = 70;
            Instance.AutoAllocateMeleeSkills = false;
            Instance.EnableTwoPerk = true;

            Instance.ArrowAmountNeedKill = 10;
            Instance.BoltAmountNeedKill = 10;
            Instance.ThrowingAmountNeedKill = 10;
            Instance.ShootingAmountNeedKill = 100;
            Instance.PlayerShootingAmountLimit = 50;
            Instance.ClanShootingAmountLimit = 50;
            Instance.OtherHeroShootingAmountLimit = 50;
            Instance.InfiniteCatapultAmmo = false;
            Instance.CloseManyShooting = false;

            Instance.MountHealthLimitNeedKill = 10;
            Instance.MountHealthRegenerate = 1;
            Instance.MountChargeDamageNeedKill = 100;
            Instance.MountChargeDamageLimit = 20;
            
            Instance.InfluenceIncrease = 2;
            Instance.RenownIncrease = 2;
            
            
            Instance.EnemyHeroDeadNeedKill = 50;
            Instance.HeroDeadRateLimit = 0.2f;
            Instance.DoppelgangerPlayerNeedKill = 300;
            Instance.DoppelgangerNpcNeedKill = 100;
            Instance.DoppelgangerPlayerAuto = false;
            Instance.DoppelgangerLimit = 50;
            Instance.DoppelgangerNpcLimit = 50;
            Instance.CountCloneKillsAsHeroKills = false;

            // The settlement values are still seeded to 100 even though the settlement feature
            // starts disabled, so turning it on later finds them already populated.
            Instance.EnableSettlement = false;
            Instance.SettlementSecurity = 100;
            Instance.SettlementProsperity = 100;
            Instance.SettlementFood = 100;
            Instance.SettlementGarrison = 100;
            Instance.SettlementHearths = 100;
            Instance.SettlementLoyalty = 100;
            Instance.SettlementMilitia = 100;
            Instance.WorkshopLimitNeedKill = 100;
            Instance.SiegeBuildingSpeedMultiplier = 1f;
            Instance.NeverRequireCivilianEquipment = false;
            Instance.DisguiseAlwaysWorks = false;
            Instance.SettlementsNeverRebel = false;
            
            
            
            

            // Feature switches and log switches come after the numeric values. Which features
            // start enabled is decided only by these assignments.
            Instance.EnableHealthIncrease = true;
            Instance.EnableAgeDecrease = true;
            Instance.DecreaseAgeMale = 1;
            Instance.MinAgeMale = 18;
            Instance.DecreaseAgeFemale = 1;
            Instance.MinAgeFemale = 18;
            Instance.EnableInventoryIncrease = false;
            Instance.EnableEquipment = true;
            Instance.EnableSkillRateEnable = false;
            Instance.EnableTroop = true;
            Instance.EnablePartyStatus = true;
            Instance.EnableSpeedIncrease = false;
            Instance.EnableAttributeIncrease = true;
            Instance.EnableRangedWeaponIncrease = false;
            Instance.EnableMountIncrease = true;
            Instance.EnableInfluenceIncrease = false;
            Instance.EnableHeroChange = true;
            Instance.EnableDeadChange = true;
            Instance.EnableEnemyHeroDead = false;
            Instance.EnableSwitchToSoldier = true;
            Instance.EnableControlEnemy = true;
            Instance.EnemyHeroDeadApplyMale = false;
            Instance.EnemyHeroDeadApplyFemale = false;
            Instance.EnemyHeroStrong = false;
            Instance.EnableHealthIncreaseLog = true;
            Instance.EnableRangedWeaponIncreaseLog = true;
            Instance.EnableAgeDecreaseLog = false;
            Instance.EnableAttributeIncreaseLog = false;
            Instance.EnableGoldIncreaseLog = false;
            Instance.EnableMountIncreaseLog = false;
            Instance.EnableClone = false;
            Instance.BattleSimulationKill = false;
            Instance.OtherHeroKillRate = 1;
            
            Instance.MountManeuverLimit = 60;
            
            Instance.TroopKillAsLeader = false;
            
            // The level, attribute and focus progression values are seeded together here, separate
            // from the kill-count thresholds above.
            Instance.LevelXpCurveBase = 1000;
            Instance.LevelXpCurveDivisor = 5;
            Instance.AttributePointsAtStart = 15;
            Instance.LevelsPerAttributePoint = 4;
            Instance.FocusPointsPerLevel = 1;
            Instance.FocusPointsAtStart = 5;
            Instance.LimitSpeedWalk = 3f;
            Instance.LimitSpeedOneHanded = 3f;
            Instance.LimitSpeedTwoHanded = 3f;
            Instance.LimitSpeedPolearm = 3f;
            Instance.LimitSpeedBow = 3f;
            Instance.LimitSpeedCrossbow = 3f;
            Instance.LimitSpeedThrowing = 3f;
            
            Instance.EnableTownMenuLeaderboard = true;
            Instance.EnableTownMenuSetKillCount = true;
            Instance.EnableTownMenuExportData = true;
            Instance.EnableTownMenuImportData = true;
            Instance.HeroBuffOnlyPlayerTeam = false;
            // Set last so the flag marks that every preceding default was written.
            Instance.FirstRunDone = true;
        }
    }
}
