/*
 * Holds one shared, mutable set of mod options as plain properties on a lazily created singleton.
 * Settings() fills a fluent MCM settings builder by passing it through a fixed sequence of
 * BloodlustSettingMenu section helpers, then builds and registers it as global settings and
 * records that registration. If the singleton's FirstRunDone flag is still false at that point,
 * FirstSetUp writes starting values onto the singleton and sets the flag. SetFirstRunDone lets
 * callers clear the flag. Clearing it after registration re-applies those starting values at once;
 * clearing it earlier defers them to the next Settings() call.
 */
using BloodLust.constants;
using BloodLust.mcm.menu;
using MCM.Abstractions.Base.Global;
using System;
using System.Runtime;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace BloodLust.mcm
{
    public class BloodLustSettings
    {
        /// <summary>
        /// FirstSetUp uses this for both AttributeIncreaseNeedKill and SkillLearningRateNeedKill,
        /// so changing it moves both starting values together. The initializer on
        /// SkillLearningRateNeedKill repeats 500 as a literal and does not follow this constant.
        /// </summary>
        public const int DefaultSkillLearningRateNeedKill = 500;
        /// <summary>
        /// These match the initializers on AttributePointsAtStart and FocusPointsAtStart (15 and
        /// 5), which FirstSetUp also resets from these constants. The two places stay equal only
        /// while those literals are kept in step.
        /// </summary>
        public const int DefaultAttributePointsAtStart = 15;
        public const int DefaultFocusPointsAtStart = 5;

        /// <summary>
        /// Backing field for Instance; it is null until the first read of Instance creates the
        /// object.
        /// </summary>
        private static BloodLustSettings _instance;
        /// <summary>
        /// Holds the MCM global settings object that Settings() builds and registers; it is unset
        /// before that call.
        /// </summary>
        private FluentGlobalSettings _globalSettings;
        /// <summary>
        /// Set only after Register() returns in Settings(), so SetFirstRunDone(false) re-applies
        /// defaults only once registration has happened. If BuildAsGlobal or Register throws, it
        /// stays false.
        /// </summary>
        private bool _settingsRegistered;
        /// <summary>
        /// Properties without an initializer keep the CLR default (0, false or null) until
        /// FirstSetUp assigns them. For example, IncreaseHealthLimitNeedKill is 0 and
        /// EquipmentExclude is null before first-run setup.
        /// </summary>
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
        /// <summary>
        /// Starts at 500 even before FirstSetUp runs; FirstSetUp sets it again from
        /// DefaultSkillLearningRateNeedKill.
        /// </summary>
        public int SkillLearningRateNeedKill { get; set; } = 500;
        public int ArrowAmountNeedKill { get; set; }
        public int BoltAmountNeedKill { get; set; }
        public int ThrowingAmountNeedKill { get; set; }
        public int ShootingAmountNeedKill { get; set; }
        public int PlayerShootingAmountLimit { get; set; }
        public int ClanShootingAmountLimit { get; set; }
        public int OtherHeroShootingAmountLimit { get; set; }
        public bool InfiniteCatapultAmmo { get; set; }
        public bool EnableNavalBallistaMultiShot { get; set; }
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
        /// A float, unlike the integer kill-count settings around it; it reads 0 until FirstSetUp
        /// gives it 0.2.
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

        /// <summary>
        /// These prisoner labour initializers hold the same values FirstSetUp later writes, so this
        /// block has its starting values whether or not first-run setup has happened.
        /// </summary>
        public bool EnablePrisonerLabor { get; set; } = true;
        public int PrisonerLaborDays { get; set; } = 15;
        public int PrisonerLaborDaysPerTier { get; set; } = 5;
        public float PrisonerLaborTierEfficiencyPercent { get; set; } = 10f;
        public float PrisonerLaborProsperityPerPrisoner { get; set; } = 0.05f;
        public float PrisonerLaborConstructionPerPrisoner { get; set; } = 0.1f;
        public float PrisonerLaborTaxPerPrisoner { get; set; } = 2f;
        public float PrisonerLaborWallRepairPerPrisoner { get; set; } = 250f;
        public float PrisonerLaborSecurityPenaltyPerHundred { get; set; } = 1f;
        public float PrisonerLaborLoyaltyPenaltyPerHundred { get; set; } = 0.5f;

        public bool EnemyHeroStrong { get; set; }
        public bool BattleSimulationKill { get; set; }
        public bool TroopKillAsLeader { get; set; }
        public int OtherHeroKillRate { get; set; }

        public int LevelXpCurveBase { get; set; }

        public int LevelXpCurveDivisor { get; set; }

        public int AttributePointsAtStart { get; set; } = 15;
        public int LevelsPerAttributePoint { get; set; }

        public int FocusPointsPerLevel { get; set; }

        public int FocusPointsAtStart { get; set; } = 5;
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
        public bool ProtectClanFromCivilianFriendlyFire { get; set; }
        /// <summary>
        /// Gates FirstSetUp in Settings(). FirstSetUp sets it true as its last step, so an
        /// exception earlier in FirstSetUp leaves it false and the next Settings() call runs setup
        /// again.
        /// </summary>
        public bool FirstRunDone { get; set; }

        /// <summary>
        /// Creates the single instance on first access, and every later read returns that same
        /// object. FirstSetUp writes through this property rather than through this.
        /// </summary>
        public static BloodLustSettings Instance
        {
            get { return _instance ?? (_instance = new BloodLustSettings()); }
        }

        /// <summary>
        /// Order matters here: the builder is filled section by section, then built and registered,
        /// and only then is the first-run flag checked. The check reads Instance.FirstRunDone
        /// rather than this object's own flag, so the decision depends on the shared singleton.
        /// </summary>
        public void Settings()
        {
            // The TextObject is turned into a string at once and becomes the builder's first
            // argument. The localized ModName joined with Version fills both of the other two
            // arguments.
            var modName = new TextObject("Bloodlust").ToString();
            var modNameStr = ConfigTextConstants.ModName.ToString();
            var builder = BloodlustSettingMenu.CreateBaseSettingsBuilder(modName, modNameStr + " " + ConfigTextConstants.Version, modNameStr + " " + ConfigTextConstants.Version);

            // The section helpers all add to the same builder in this fixed sequence, and each is
            // called before BuildAsGlobal turns the builder into the global settings object.
            BloodlustSettingMenu.AddFeedbackSettings(builder);
            BloodlustSettingMenu.AddHealthLimitSettings(builder);
            BloodlustSettingMenu.AddAgeSettings(builder);
            BloodlustSettingMenu.AddTroopSettings(builder);
            BloodlustSettingMenu.AddPartyStatusSettings(builder);
            BloodlustSettingMenu.AddSpeedSettings(builder);
            BloodlustSettingMenu.AddWeaponSpeedLimitSettings(builder);
            BloodlustSettingMenu.AddAttributeSettings(builder);
            BloodlustSettingMenu.AddAutoAllocationSettings(builder);
            BloodlustSettingMenu.AddSkillLearningRateSettings(builder);
            BloodlustSettingMenu.AddDevelopmentSettings(builder);
            BloodlustSettingMenu.AddAmmoSettings(builder, 1);
            BloodlustSettingMenu.AddInfluenceSettings(builder);
            BloodlustSettingMenu.AddMountSettings(builder);
            BloodlustSettingMenu.AddInventorySettings(builder);
            BloodlustSettingMenu.AddEquipmentSettings(builder);
            BloodlustSettingMenu.AddHeroChangeSettings(builder);
            BloodlustSettingMenu.AddEnemyHeroDeadSettings(builder);
            BloodlustSettingMenu.AddDoppelgangerSettings(builder);
            BloodlustSettingMenu.AddSettlementSettings(builder);
            BloodlustSettingMenu.AddPrisonerLaborSettings(builder);
            BloodlustSettingMenu.AddTownMenuSettings(builder);
            BloodlustSettingMenu.AddBattleTeamLimitSettings(builder);
            BloodlustSettingMenu.AddDefaultSetting(builder);

            // BuildAsGlobal produces the object kept in _globalSettings, and Register then hands
            // it to MCM. The registered flag is set only after both calls return.
            _globalSettings = builder.BuildAsGlobal();
            _globalSettings.Register();
            _settingsRegistered = true;

            // Example: on a fresh object FirstRunDone is false, so setup runs and leaves the flag
            // true. A later Settings() call with the flag already true leaves every value as it
            // is.
            if (!Instance.FirstRunDone)
            {
                FirstSetUp();
            }
        }

        /// <summary>
        /// Example: SetFirstRunDone(false) after Settings() runs FirstSetUp immediately, and
        /// FirstSetUp ends by setting FirstRunDone back to true, so the flag reads true afterwards.
        /// Called before Settings(), the flag stays false and Settings() applies the defaults when
        /// it runs. SetFirstRunDone(true) only sets the flag.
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
        /// Resets most settings to fixed starting values and marks the first run done. Because it
        /// writes to Instance, calling it overwrites whatever values the singleton held, including
        /// ones changed since the last run.
        /// </summary>
        private void FirstSetUp()
        {
            Instance.IncreaseHealthLimitNeedKill = 80;
            Instance.IncreaseHealthLimitAmount = 1;
            Instance.AttackHeal = 0;
            Instance.DecreaseAge = 1;
            Instance.IncreaseGold = 1000;
            Instance.EquipmentProbability = 2;
            Instance.EquipmentHorse = true;
            Instance.EquipmentThrowingByEmpty = true;
            Instance.OnlyAddItem = false;
            // EquipmentExclude is the only string setting; it is null before this assignment gives
            // it ConfigTextConstants.DefaultEquipmentExclude.
            Instance.EquipmentExclude = ConfigTextConstants.DefaultEquipmentExclude;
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
            // This uses the skill-learning constant, not a separate attribute one, so
            // AttributeIncreaseNeedKill starts at 500, the same as SkillLearningRateNeedKill set
            // just below.
            Instance.AttributeIncreaseNeedKill = BloodLustSettings.DefaultSkillLearningRateNeedKill;
            Instance.AttributeIncreaseAmount = 1;
            Instance.FocusIncreaseNeedKill = 300;
            Instance.SkillLearningRateNeedKill = BloodLustSettings.DefaultSkillLearningRateNeedKill;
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
            Instance.EnableNavalBallistaMultiShot = false;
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
            // These prisoner labour values repeat the property initializers, so running setup on a
            // fresh object leaves every value in this block unchanged.
            Instance.EnablePrisonerLabor = true;
            Instance.PrisonerLaborDays = 15;
            Instance.PrisonerLaborDaysPerTier = 5;
            Instance.PrisonerLaborTierEfficiencyPercent = 10f;
            Instance.PrisonerLaborProsperityPerPrisoner = 0.05f;
            Instance.PrisonerLaborConstructionPerPrisoner = 0.1f;
            Instance.PrisonerLaborTaxPerPrisoner = 2f;
            Instance.PrisonerLaborWallRepairPerPrisoner = 250f;
            Instance.PrisonerLaborSecurityPenaltyPerHundred = 1f;
            Instance.PrisonerLaborLoyaltyPenaltyPerHundred = 0.5f;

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

            Instance.LevelXpCurveBase = 1000;
            Instance.LevelXpCurveDivisor = 5;
            // Taken from the public constants, giving 15 attribute points and 5 focus points,
            // which equals the property initializers.
            Instance.AttributePointsAtStart = BloodLustSettings.DefaultAttributePointsAtStart;
            Instance.LevelsPerAttributePoint = 4;
            Instance.FocusPointsPerLevel = 1;
            Instance.FocusPointsAtStart = BloodLustSettings.DefaultFocusPointsAtStart;

            // All seven speed limits start at 3; before setup runs they read 0.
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
            Instance.ProtectClanFromCivilianFriendlyFire = false;
            // Set last, so the flag becomes true only once every assignment above has run without
            // throwing.
            Instance.FirstRunDone = true;
        }
    }
}
