/*
 * Supplies the translatable labels, hints and message templates used by the mod's settings and
 * menus, plus the mod's version string. Each entry wraps an id-tagged English fallback such as
 * "{=jh_health}Health" in a TaleWorlds TextObject, so the engine looks up the id in the active
 * language and falls back to the inline English text. Most members are expression-bodied
 * properties that build a new TextObject on every read. The string-typed ones resolve it right
 * away, while the TextObject-typed ones come back unresolved so callers can fill their
 * placeholders first. A few static readonly fields are resolved only once, when the class is first
 * initialized.
 */
using System.Reflection;
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// Holds no state apart from the readonly string fields. Every property getter allocates and
    /// resolves its TextObject again on each access, so its result always reflects the language
    /// active at the moment of the read.
    /// </summary>
    public static class ConfigTextConstants
    {
        /// <summary>
        /// Returned as an unresolved TextObject rather than a string, so the caller decides when it
        /// is turned into text. Each read gets its own instance.
        /// </summary>
        public static TextObject ModName => new TextObject("{=jh_bloodlust}Bloodlust");

        /// <summary>
        /// Computed on each read from the metadata of the assembly that contains this class, so it
        /// tracks the built assembly's version without a separate constant to keep in sync.
        /// </summary>
        public static string Version
        {
            get
            {
                // GetExecutingAssembly returns the assembly holding this code, not the game's or a
                // caller's, so the version reported is this mod's own.
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                return version?.ToString(3) ?? "1.0.0";
            }
        }

        /// <summary>
        /// Kept as a TextObject like ModName. The id lets a translation replace the whole credit
        /// line while the inline text serves as the fallback.
        /// </summary>
        public static TextObject ModInfo => new TextObject("{=jh_bloodlust_info}Bloodlust by Rowan Vale");

        /// <summary>
        /// Returned unresolved, unlike most entries below, so it can be handed to code that expects
        /// a TextObject. Converting it to a string early would fix it in the current language.
        /// </summary>
        public static TextObject ModifierInfo => new TextObject("{=jh_bloodlust_modifier}Bloodthirsty");

        /// <summary>
        /// From here on, most getters call ToString() internally. The string is therefore already
        /// localized when returned, and a caller that stores it keeps that language even if the
        /// player switches languages later.
        /// </summary>
        public static string OtherHeroKillRate => new TextObject("{=jh_otherHeroKillRate}Companion/Clan kill bonus").ToString();

        public static string HealthLimitText => new TextObject("{=jh_health}Health").ToString();

        public static string HealthLimitNeedKillDetail => new TextObject("{=jh_increaseHealthCount}Kills per +1 Health").ToString();

        public static string AttackHeal => new TextObject("{=jh_attackHeal}Lifesteal (% of damage)").ToString();

        public static string HealthLimitIncreaseAmount => new TextObject("{=jh_healthLimitIncreaseAmount}Health per upgrade").ToString();

        public static string RegenerateHealthDetail => new TextObject("{=jh_regenerateHealthText}Health regen per kill (%)").ToString();

        public static string AutoHealDetail => new TextObject("{=jh_autoHeal}Auto-Heal (fixed HP/sec)").ToString();

        /// <summary>
        /// Ids are matched literally, including the bl_ or jh_ prefix. Changing an id such as this
        /// one detaches any translation filed under the old id, and the inline English then shows
        /// instead.
        /// </summary>
        public static string AutoShieldRepairDetail => new TextObject("{=bl_autoShieldRepair}Automatic Shield Durability Recovery per Second").ToString();

        /// <summary>
        /// The "0 disables" and "broken shields cannot be restored" rules are wording only; this
        /// getter just produces the text and enforces neither.
        /// </summary>
        public static string AutoShieldRepairHint => new TextObject("{=bl_autoShieldRepairHint}Restore durability to shields equipped by eligible heroes each second. Set to 0 to disable. Fully broken shields cannot be restored.").ToString();

        public static string AgeText => new TextObject("{=jh_age}Age").ToString();

        public static string AgeDetail => new TextObject("{=jh_ageDetail}Age reduction per kill (days)").ToString();

        public static string MinAge => new TextObject("{=jh_minAge}Min Age").ToString();

        public static string TroopText => new TextObject("{=jh_troop}Troops").ToString();

        public static string TroopNumber => new TextObject("{=jh_troopNumber}Kills per +1 Troop Limit").ToString();

        public static string GarrisonNumber => new TextObject("{=jh_garrisonNumber}Kills per +1 Garrison Limit").ToString();

        public static string CompanionNumber => new TextObject("{=jh_companionNumber}Kills per +1 Companion Limit").ToString();

        public static string PrisonerNumber => new TextObject("{=jh_prisonerNumber}Kills per +1 Prisoner Limit").ToString();

        public static string PrisonerJoinRate => new TextObject("{=jh_prisonerJoinRate}Kills per +1 Prisoner Recruit").ToString();

        /// <summary>
        /// Unlike its neighbours, this is a static readonly field. It is resolved once during type
        /// initialization, so later reads return the same string in whatever language was active
        /// then, without allocating again.
        /// </summary>
        public static readonly string TwoPerk = new TextObject("{=jh_twoPerk}Enable Dual Perks for All Heroes").ToString();

        public static string PartyLimitForTier => new TextObject("{=jh_partyLimitTier}Kills per +1 Clan Troop Squad").ToString();

        public static string MoraleIncreaseNeedKill => new TextObject("{=jh_moraleIncreaseNeedKill}Kills per +1 Morale").ToString();

        public static string WorkshopLimit => new TextObject("{=jh_workshopLimit}Kills per +1 Workshop Limit").ToString();

        public static string PartyStatusText => new TextObject("{=jh_partyStatus}Party Status").ToString();

        public static string SpeedText => new TextObject("{=jh_speed}Speed").ToString();

        public static string WalkSpeedDetail => new TextObject("{=jh_walkSpeedLimit}Kills per +1% Walk Speed").ToString();

        public static string MountSpeedDetail => new TextObject("{=jh_mountSpeedLimit}Kills per +1% Mount Speed").ToString();

        public static string SwingSpeedDetail => new TextObject("{=jh_swingSpeedDetail}Kills per +1% Swing Speed").ToString();

        public static string ThrustOrRangedSpeedDetail => new TextObject("{=jh_thrustSpeedDetail}Kills per +1% Thrust Speed").ToString();

        public static string PartyHealingDetail => new TextObject("{=jh_partyHealingDetail}Kills per +0.1 Party Heal").ToString();

        public static string PartyViewDistanceDetail => new TextObject("{=jh_viewDistanceDetail}Kills per +0.1 Visibility").ToString();

        public static string PartyViewDistanceDetailLimit => new TextObject("{=jh_PartyViewDistanceDetailLimit}Visibility Limit").ToString();

        public static string PartySpeedDetail => new TextObject("{=jh_partySpeedLimit}Kills per +0.1 Party Speed").ToString();

        public static string PartySpeedLimitMax => new TextObject("{=jh_partySpeedLimitMax}Max Party Speed").ToString();

        public static string AttributeText => new TextObject("{=jh_attribute}Attributes").ToString();

        public static string AutoAllocateTitle => new TextObject("{=jh_autoAllocateTitle}Auto Allocation").ToString();

        public static string AttributeNumber => new TextObject("{=jh_attributeDetail}Kills per Attribute Point").ToString();

        public static string AttributeAmount => new TextObject("{=jh_attributeAmountDetail}Attribute Increase Amount").ToString();

        public static string FocusNumber => new TextObject("{=jh_focus}Kills per Focus Point").ToString();

        public static string LevelLimit => new TextObject("{=jh_levelLimit}Level Cap").ToString();

        public static string AttributeLimit => new TextObject("{=jh_attributeLimit}Attribute Cap").ToString();

        public static string FocusLimit => new TextObject("{=jh_focusLimit}Focus Per Skill Cap").ToString();

        public static string SkillLimit => new TextObject("{=jh_skillLimit}Skill Cap").ToString();

        public static string SkillLearningRateText => new TextObject("{=jh_skillLearningRateText}Skill Learning Speed").ToString();

        public static string MountSkillLimit => new TextObject("{=jh_mountSkillLimit}Riding Cap").ToString();

        public static string SkillLearningRate => new TextObject("{=jh_skillRate}Kills per +1 Learning Speed").ToString();

        public static string SkillLearningRateBonusEnabled => new TextObject("{=bl_skill_learning_bonus_enabled}Enable Skill Learning Speed Bonus").ToString();

        /// <summary>
        /// The figures inside the text describe a proportional bonus: with a threshold of 500, 500
        /// kills give +1 and 250 kills give +0.5. They are part of the translatable string, so
        /// translations must carry the same numbers; nothing here computes them.
        /// </summary>
        public static string SkillLearningRateHint => new TextObject("{=bl_skill_learning_bonus_hint}Based on total kills. A threshold of 500 grants +1 learning speed at 500 kills and +0.5 at 250 kills. Turning off the bonus preserves the game's learning speed. Changes take effect immediately.").ToString();

        public static string AutoAttributeSkill => new TextObject("{=jh_autoAttributeSkill}Auto-Allocate Companion Points").ToString();

        public static string AutoAllocateAttribute => new TextObject("{=jh_autoAllocateAttribute}Auto-Allocate Attribute Points").ToString();

        public static string AutoAllocateFocus => new TextObject("{=jh_autoAllocateFocus}Auto-Allocate Focus Points").ToString();

        public static string AutoAllocatePlayer => new TextObject("{=bl_autoAllocatePlayer}Include Player in Auto Allocation").ToString();

        /// <summary>
        /// The hint states that dual perks are controlled separately from player auto-allocation.
        /// It pairs with the TwoPerk field above, whose label is resolved only once.
        /// </summary>
        public static string AutoAllocatePlayerHint => new TextObject("{=bl_autoAllocatePlayerHint}When enabled, the player's attribute and focus points are also allocated automatically each day. Dual perks are controlled independently and always apply to the player and all other heroes when enabled.").ToString();

        public static string AutoAllocateRate => new TextObject("{=jh_autoAttributeRate}Combat Skill Priority (%)").ToString();

        public static string AutoAllocateMeleeSkills => new TextObject("{=jh_autoAllocateMeleeSkills}All points allocate to Melee Skills").ToString();

        public static string AmmoText => new TextObject("{=jh_ammo}Ammo").ToString();

        public static string InfiniteCatapultAmmo => new TextObject("{=bl_infiniteCatapultAmmo}Infinite catapult ammunition").ToString();

        public static string InfiniteCatapultAmmoHint => new TextObject("{=bl_infiniteCatapultAmmoHint}When enabled, mangonels and trebuchets on the player's side do not consume ammunition. This does not affect ballistae or enemy siege weapons.").ToString();

        public static string NavalBallistaMultiShot => new TextObject("{=bl_navalBallistaMultiShot}Naval ballista multi-shot").ToString();

        /// <summary>
        /// Describes extra projectiles derived from the shooter's kills, the kills-per-multi-shot
        /// setting and a per-character cap. The string only explains that relationship and performs
        /// none of it.
        /// </summary>
        public static string NavalBallistaMultiShotHint => new TextObject("{=bl_navalBallistaMultiShotHint}Allows NavalDLC ship ballistae to use the existing kill-based multi-shot progression. Extra projectiles are calculated from the shooter's kills, kills required per multi-shot, and the applicable character limit.").ToString();

        public static string ArrowNumberDetail => new TextObject("{=jh_arrowDetail}Bow kills per +1 Arrows").ToString();

        public static string BoltNumberDetail => new TextObject("{=jh_boltDetail}Crossbow kills per +1 Bolts").ToString();

        public static string ThrowingNumberDetail => new TextObject("{=jh_throwDetail}Throwing kills per +1 Ammo").ToString();

        /// <summary>
        /// Shares its "kills per" wording with the three cap labels that follow. Those caps are
        /// split by player, clan members and other heroes, matching the Tip and Applicable
        /// groupings further down.
        /// </summary>
        public static string ManyShootingDetail => new TextObject("{=jh_manyShootingDetail}Kills per Multi-Shot").ToString();

        public static string PlayerManyShootLimit => new TextObject("{=jh_playerManyShootLimit}Player Multi-Shot Max").ToString();

        public static string ClanManyShootLimit => new TextObject("{=jh_clanManyShootLimit}Clan Members Multi-Shot Max").ToString();

        public static string OtherHeroManyShootLimit => new TextObject("{=jh_otherHeroManyShootLimit}Other Hero Multi-Shot Max").ToString();

        public static string CloseManyShoot => new TextObject("{=jh_closeManyShoot}Disable Multi-Shot").ToString();

        public static string ArrowPattern => new TextObject("{=jh_arrowPattern}Arrow Spread").ToString();

        public static string ChangeArrowHotKey => new TextObject("{=jh_changeArrowHotKey}Switch Multi-Arrow Hotkey").ToString();

        public static string InfluenceText => new TextObject("{=jh_influence}Influence").ToString();

        public static string InfluenceDetail => new TextObject("{=jh_influenceDetail}Influence per kill").ToString();

        public static string RenownDetail => new TextObject("{=jh_renown}Renown per kill").ToString();

        public static string MountText => new TextObject("{=jh_mount}Mount").ToString();

        public static string MountRegenerateDetail => new TextObject("{=jh_mountRegenerate}Mount HP regen per kill (%)").ToString();

        public static string MountHealthLimitDetail => new TextObject("{=jh_mountHealthLimitDetail}Mount kills per +1 HP").ToString();

        public static string MountChargeDamageDetail => new TextObject("{=jh_mountChargeDamageDetail}Mount kills per +1% Charge").ToString();

        public static string MountChargeDamageLimit => new TextObject("{=jh_mountChargeDamageLimit}Charge Damage Limit").ToString();

        /// <summary>
        /// The "0 means unlimited" convention appears only in the text here; any code reading the
        /// matching setting has to treat zero that way for the hint to be accurate.
        /// </summary>
        public static string MountChargeDamageLimitHint => new TextObject("{=jh_mountChargeDamageLimitHint}Sets the upper limit for horse charge damage. 0 means unlimited.").ToString();

        public static string InventoryText => new TextObject("{=jh_inventory}Inventory").ToString();

        public static string InventoryCapacityRate => new TextObject("{=jh_inventoryCapacityRate}Kills per +Capacity").ToString();

        public static string InventoryCapacityIncrease => new TextObject("{=jh_inventoryCapacityIncrease}Capacity Increase").ToString();

        public static string GoldDetail => new TextObject("{=jh_goldDetail}Gold per kill").ToString();

        public static string EquipmentText => new TextObject("{=jh_equipment}Loot").ToString();

        public static string EquipmentProbability => new TextObject("{=jh_equipmentProbability}Better gear drop chance").ToString();

        public static string EquipmentMount => new TextObject("{=jh_equipmentMount}Auto-Equip Mount").ToString();

        public static string EnemyHeroDead => new TextObject("{=jh_enemyHeroDead}Enemy Hero Death").ToString();

        public static string HeroDeadChange => new TextObject("{=jh_heroDeadChange}Auto Hero Death").ToString();

        public static string EnemyHeroDeadDetail => new TextObject("{=jh_enemyHeroDeadDetail}Kills per +1% Enemy Hero Death").ToString();

        public static string HeroDeadRateLimit => new TextObject("{=jh_heroDeadRateLimit}Max Enemy Death Rate").ToString();

        public static string EnemyHeroDeadDApplyMale => new TextObject("{=jh_enemyHeroDeadDApplyMale}Affect Male Heroes").ToString();

        public static string EnemyHeroDeadDApplyFeMale => new TextObject("{=jh_enemyHeroDeadDApplyFeMale}Affect Female Heroes").ToString();

        /// <summary>
        /// Has the same English fallback as ApplicableEnemy but a different id, so a translation
        /// can word the two places differently. Merging them would make them share one translation.
        /// </summary>
        public static string ApplyEnemyHeroTip => new TextObject("{=jh_applyEnemyHero}Enemies Only").ToString();

        public static string Doppelganger => new TextObject("{=jh_doppelganger}Clones").ToString();

        public static string DoppelgangerMethod => new TextObject("{=jh_doppelgangermethod}Clone Generation Method").ToString();

        public static string DoppelgangerPlayerNeedKill => new TextObject("{=jh_doppelgangerPlayerNeedKill}Player Kills per Clone").ToString();

        public static string DoppelgangerNpcNeedKill => new TextObject("{=jh_doppelgangerNpcNeedKill}NPC Kills per Clone").ToString();

        public static string DoppelgangerLimit => new TextObject("{=jh_doppelgangerLimit}Max Player Clones").ToString();

        /// <summary>
        /// A template with the placeholder name "hero" in lowercase, unlike the uppercase names
        /// used by later templates. The caller has to set a variable with exactly this name before
        /// resolving it, and each read returns a fresh object, so one caller's variable never leaks
        /// into another's.
        /// </summary>
        public static TextObject DoppelgangerName => new TextObject("{=jh_doppelgangerName}{hero}'s Clone");

        public static string DoppelgangerNpcLimit => new TextObject("{=jh_doppelgangerNpcLimit}Max NPC Clones").ToString();

        public static string CountCloneKillsAsHeroKills => new TextObject("{=jh_countCloneKillsAsHeroKills}Count Clone Kills as Hero Kills").ToString();

        public static string Settlement => new TextObject("{=jh_settlement}Settlement").ToString();

        public static string SettlementSecurity => new TextObject("{=jh_settlementSecurity}Daily Security Bonus").ToString();

        public static string SettlementProsperity => new TextObject("{=jh_settlementProsperity}Daily Prosperity Bonus").ToString();

        public static string SettlementFood => new TextObject("{=jh_settlementFood}Daily Food Bonus").ToString();

        public static string SettlementGarrison => new TextObject("{=jh_settlementGarrison}Daily Garrison Bonus").ToString();

        public static string SettlementHearths => new TextObject("{=jh_settlementHearths}Daily Population Bonus").ToString();

        public static string SettlementLoyalty => new TextObject("{=jh_settlementLoyalty}Daily Loyalty Bonus").ToString();

        public static string SettlementMilitia => new TextObject("{=jh_settlementMilitia}Daily Militia Bonus").ToString();

        public static string PrisonerLabor => new TextObject("{=bl_prisonerLabor}Prisoner Labor").ToString();

        /// <summary>
        /// Same English fallback as PrisonerLabor just above, but returned as an unresolved
        /// TextObject under its own id. Code that needs a TextObject uses this entry, and code that
        /// needs a string uses the other.
        /// </summary>
        public static TextObject PrisonerLaborEffect => new TextObject("{=bl_prisonerLaborEffect}Prisoner Labor");

        public static string EnablePrisonerLabor => new TextObject("{=bl_enablePrisonerLabor}Enable Prisoner Labor").ToString();

        /// <summary>
        /// The exclusion of hero prisoners is stated here and repeated in the menu hint further
        /// down, so editing one text without the other would leave the two descriptions out of
        /// step.
        /// </summary>
        public static string EnablePrisonerLaborHint => new TextObject("{=bl_enablePrisonerLaborHint}Regular prisoners donated by the main party become laborers. Hero prisoners are excluded.").ToString();

        public static string PrisonerLaborDays => new TextObject("{=bl_prisonerLaborDays}Base Labor Duration (Days)").ToString();

        public static string PrisonerLaborDaysHint => new TextObject("{=bl_prisonerLaborDaysHint}Base survival time before troop-tier days are added.").ToString();

        public static string PrisonerLaborDaysPerTier => new TextObject("{=bl_prisonerLaborDaysPerTier}Extra Days per Troop Tier").ToString();

        /// <summary>
        /// As the text reads, survival in days equals Base + T × this value. For example, a base of
        /// 10 and 2 per tier gives a tier 3 prisoner 10 + 3 × 2 = 16 days.
        /// </summary>
        public static string PrisonerLaborDaysPerTierHint => new TextObject("{=bl_prisonerLaborDaysPerTierHint}A tier T prisoner survives Base + T x this value days.").ToString();

        public static string PrisonerLaborTierEfficiency => new TextObject("{=bl_prisonerLaborTierEfficiency}Efficiency per Extra Tier (%)").ToString();

        public static string PrisonerLaborTierEfficiencyHint => new TextObject("{=bl_prisonerLaborTierEfficiencyHint}Each tier above tier 1 increases all positive labor output by this percentage.").ToString();

        public static string PrisonerLaborProsperity => new TextObject("{=bl_prisonerLaborProsperity}Daily Prosperity per Labor Power").ToString();

        /// <summary>
        /// This wording and the construction and tax hints that follow all tie the positive bonuses
        /// to intact walls. The wall repair hint describes repairs consuming laborers before those
        /// bonuses apply.
        /// </summary>
        public static string PrisonerLaborProsperityHint => new TextObject("{=bl_prisonerLaborProsperityHint}Applied only while all wall sections are intact and the settlement is not under siege.").ToString();

        public static string PrisonerLaborConstruction => new TextObject("{=bl_prisonerLaborConstruction}Daily Construction per Labor Power").ToString();

        public static string PrisonerLaborConstructionHint => new TextObject("{=bl_prisonerLaborConstructionHint}Extra daily construction power while the walls are intact.").ToString();

        public static string PrisonerLaborTax => new TextObject("{=bl_prisonerLaborTax}Daily Tax per Labor Power").ToString();

        public static string PrisonerLaborTaxHint => new TextObject("{=bl_prisonerLaborTaxHint}Extra settlement tax income while the walls are intact.").ToString();

        public static string PrisonerLaborWallRepair => new TextObject("{=bl_prisonerLaborWallRepair}Wall HP per Consumed Labor Power").ToString();

        public static string PrisonerLaborWallRepairHint => new TextObject("{=bl_prisonerLaborWallRepairHint}Damaged walls consume laborers before economic bonuses are produced. The settlement cannot repair this way during a siege.").ToString();

        /// <summary>
        /// The unit here is per 100 labor power, not per single unit as in the prosperity,
        /// construction and tax labels above. For example, at 3 security per 100, 250 power would
        /// read as 7.5 per day if applied linearly.
        /// </summary>
        public static string PrisonerLaborSecurityPenalty => new TextObject("{=bl_prisonerLaborSecurityPenalty}Daily Security Loss per 100 Labor Power").ToString();

        public static string PrisonerLaborSecurityPenaltyHint => new TextObject("{=bl_prisonerLaborSecurityPenaltyHint}Forced labor creates crime and unrest even while walls are damaged.").ToString();

        public static string PrisonerLaborLoyaltyPenalty => new TextObject("{=bl_prisonerLaborLoyaltyPenalty}Daily Loyalty Loss per 100 Labor Power").ToString();

        public static string PrisonerLaborLoyaltyPenaltyHint => new TextObject("{=bl_prisonerLaborLoyaltyPenaltyHint}Forced labor reduces settlement loyalty even while walls are damaged.").ToString();

        public static string PrisonerLaborMenu => new TextObject("{=bl_prisonerLaborMenu}Send prisoners to forced labor").ToString();

        /// <summary>
        /// A template with placeholders LABORERS, POWER, PROSPERITY, CONSTRUCTION, TAX, SECURITY
        /// and LOYALTY. It is returned unresolved so the caller can set all seven before converting
        /// it, and translations must keep these names unchanged.
        /// </summary>
        public static TextObject PrisonerLaborMenuHint => new TextObject("{=bl_prisonerLaborMenuHint}Current laborers: {LABORERS} (power {POWER}). With intact walls: prosperity +{PROSPERITY}, construction +{CONSTRUCTION}, tax +{TAX} per day. Daily penalties: security -{SECURITY}, loyalty -{LOYALTY}. Damaged walls consume laborers for repairs first. Hero prisoners are excluded.");

        /// <summary>
        /// Needs COUNT, SETTLEMENT, POWER, MIN_DAYS and MAX_DAYS. The day range corresponds to the
        /// base plus per-tier formula described in the days-per-tier hint.
        /// </summary>
        public static TextObject PrisonerLaborStarted => new TextObject("{=bl_prisonerLaborStarted}{COUNT} prisoners were sent to forced labor in {SETTLEMENT}, adding {POWER} labor power. Depending on tier, they will survive {MIN_DAYS}-{MAX_DAYS} days.");

        /// <summary>
        /// Needs COUNT, SETTLEMENT and HITPOINTS. This and the expiry message below are separate
        /// templates, so deaths from repair work and deaths from expiry can be reported
        /// differently.
        /// </summary>
        public static TextObject PrisonerLaborWallRepaired => new TextObject("{=bl_prisonerLaborWallRepaired}{COUNT} laborers in {SETTLEMENT} died repairing {HITPOINTS} wall hit points.");

        /// <summary>
        /// Needs only COUNT and SETTLEMENT. Like the other templates, it is a new instance on every
        /// read, so variables set for one settlement do not carry over to the next.
        /// </summary>
        public static TextObject PrisonerLaborExpired => new TextObject("{=bl_prisonerLaborExpired}{COUNT} exhausted laborers in {SETTLEMENT} have died.");

        public static string SiegeBuildingSpeedMultiplier => new TextObject("{=jh_siegeBuildingSpeedMultiplier}Siege Build Rate").ToString();

        public static string NeverRequireCivilianEquipment => new TextObject("{=jh_neverRequireCivilianEquipment}No Civilian Gear").ToString();

        public static string DisguiseAlwaysWorks => new TextObject("{=jh_disguiseAlwaysWorks}Perfect Disguise").ToString();

        public static string SettlementsNeverRebel => new TextObject("{=jh_settlementsNeverRebel}No Rebellions").ToString();

        public static string EnableOrCloseText => new TextObject("{=jh_enableClose}Toggle").ToString();

        public static string EnableLog => new TextObject("{=jh_enableLog}Toggle Messages").ToString();

        /// <summary>
        /// Shares its "Player Only" English with ApplicableOnlyPlayer but uses a different id. The
        /// Tip group and the Applicable group can therefore diverge in translation.
        /// </summary>
        public static string TipPlayer => new TextObject("{=jh_tipPlayer}Player Only").ToString();

        public static string TipNpc => new TextObject("{=jh_tipNpc}NPC Only").ToString();

        public static string TipAll => new TextObject("{=jh_tipAll}Player+Companions+Clan").ToString();

        public static string TipAllHero => new TextObject("{=jh_tipAllHero}All Heroes").ToString();

        public static string TipRestart => new TextObject("{=jh_tipRestart}Requires restart").ToString();

        public static string HotKey => new TextObject("{=jh_hotKey}Hotkeys").ToString();

        public static string DefaultSetting => new TextObject("{=jh_defaultSetting}Reset Defaults").ToString();

        /// <summary>
        /// The wording tells the user that unchecking triggers the reset. The behaviour itself
        /// belongs to whatever reads the setting, not to this string.
        /// </summary>
        public static string CheckDefaultSetting => new TextObject("{=jh_checkDefaultSetting}Uncheck to reset immediately").ToString();

        public static string DefaultSettingTip => new TextObject("{=jh_defaultSettingTip}Default value reference").ToString();

        public static string ApplicableHeroes => new TextObject("{=jh_applicableHeroes}Apply To").ToString();

        public static string ApplicableOnlyPlayer => new TextObject("{=jh_applicablePlayer}Player Only").ToString();

        public static string ApplicablePlayerClan => new TextObject("{=jh_applicablePlayerClan}Player Clan").ToString();

        public static string ApplicableEnemy => new TextObject("{=jh_applicableEnemy}Enemies Only").ToString();

        public static string ApplicableAllHero => new TextObject("{=jh_applicableAllHero}All Heroes").ToString();

        public static string EnemyHeroStrong => new TextObject("{=jh_enemyHeroStrong}Enemy Scaling").ToString();

        public static string BattleSimulationKill => new TextObject("{=jh_battleSimulationKill}Simulated Kills").ToString();

        /// <summary>
        /// The id begins with an uppercase BL_ prefix. Because lookup uses the id text exactly as
        /// written, this key is distinct from any lowercase bl_ key with the same suffix.
        /// </summary>
        public static string Leaderboard => new TextObject("{=BL_GUL_bloodthirstyLeaderboard}Bloodthirsty Rankings").ToString();

        public static string KillAsLeaderHero => new TextObject("{=BL_KillAsLeader}Non-player troop soldier kills are counted as leader hero kills").ToString();

        public static string DevelopmentText => new TextObject("{=jh_dev_title}Character Growth").ToString();

        public static string LevelXpCurveBase => new TextObject("{=jh_dev_xp_base}Level XP Base Increment").ToString();

        public static string LevelXpCurveDivisor => new TextObject("{=jh_dev_xp_div}Level XP Growth Divisor").ToString();

        public static string AttributePointsAtStart => new TextObject("{=jh_dev_attr_start}Starting Attribute Points").ToString();

        /// <summary>
        /// As the text reads, extra points = max(0, value − 15). For example, 20 grants 5 unspent
        /// points, while 12 grants none because the result is clamped at zero.
        /// </summary>
        public static string StartingAttributesHint => new TextObject("{=bl_starting_attributes_hint}New campaigns: once character creation ends, gain additional unspent attribute points equal to max(0, this value - 15). Background bonuses are kept. Configure before starting; loading saves or changing this later does not grant points again.").ToString();

        public static string LevelsPerAttributePoint => new TextObject("{=jh_dev_lvl_per_attr}Levels Per Attribute Point").ToString();

        public static string FocusPointsPerLevel => new TextObject("{=jh_dev_foc_per_lvl}Focus Points Per Level").ToString();

        public static string FocusPointsAtStart => new TextObject("{=jh_dev_foc_start}Starting Focus Points").ToString();

        /// <summary>
        /// The same clamped rule as the attribute hint but with an offset of 5. For example, 8
        /// grants 3 unspent focus points, and anything at or below 5 grants none.
        /// </summary>
        public static string StartingFocusesHint => new TextObject("{=bl_starting_focuses_hint}New campaigns: once character creation ends, gain additional unspent focus points equal to max(0, this value - 5). Background bonuses are kept. Configure before starting; loading saves or changing this later does not grant points again.").ToString();

        /// <summary>
        /// As written, each level adds Base plus Inc / Divisor to the increment. With Base 10 and
        /// Divisor 5, Inc goes from 0 to 10 and then to 10 + 10 + 2 = 22, so a smaller divisor
        /// makes the increment grow faster.
        /// </summary>
        public static string XpCurveHint => new TextObject("{=jh_dev_xp_hint}Formula: Inc += Base + Inc / Divisor. Lower divisor = faster difficulty growth.").ToString();

        public static string AgeDetailMale => new TextObject("{=jh_ageDetailMale}Male Age Reduction per Kill (Days)").ToString();

        public static string MinAgeMale => new TextObject("{=jh_minAgeMale}Male Minimum Age").ToString();

        public static string AgeDetailFemale => new TextObject("{=jh_ageDetailFemale}Female Age Reduction per Kill (Days)").ToString();

        public static string MinAgeFemale => new TextObject("{=jh_minAgeFemale}Female Minimum Age").ToString();

        /// <summary>
        /// Another readonly field, resolved once at type initialization rather than on each read.
        /// It stays in the language that was active when the class was first touched.
        /// </summary>
        public static readonly string WeaponLevel = new TextObject("{=jh_weaponLevel}Weapon Progression").ToString();

        public static string WeaponSpeedLimitText => new TextObject("{=jh_weaponSpeedLimit}Weapon Speed Limits").ToString();

        public static string LimitSpeedOneHanded => new TextObject("{=jh_limitOneHanded}One Handed Speed Cap").ToString();

        public static string LimitSpeedTwoHanded => new TextObject("{=jh_limitTwoHanded}Two Handed Speed Cap").ToString();

        public static string LimitSpeedPolearm => new TextObject("{=jh_limitPolearm}Polearm Speed Cap").ToString();

        public static string LimitSpeedBow => new TextObject("{=jh_limitBow}Bow Speed Cap").ToString();

        public static string LimitSpeedCrossbow => new TextObject("{=jh_limitCrossbow}Crossbow Speed Cap").ToString();

        public static string LimitSpeedThrowing => new TextObject("{=jh_limitThrowing}Throwing Speed Cap").ToString();

        /// <summary>
        /// The example treats the cap as a multiplier, where 2.0 means 200% speed. It is shared by
        /// all six per-weapon caps above and applies equally to the walk and mount caps below.
        /// </summary>
        public static string LimitSpeedHint => new TextObject("{=jh_limitSpeedHint}Maximum allowed speed multiplier (e.g. 2.0 = 200% speed)").ToString();

        public static string LimitSpeedWalk => new TextObject("{=jh_limitSpeedWalk}Walk Speed Cap").ToString();

        public static string LimitSpeedMount => new TextObject("{=jh_limitSpeedMount}Mount Speed Cap").ToString();

        public static string BattleTeamLimitText => new TextObject("{=bl_team_limit}Battle Team Restrictions").ToString();

        /// <summary>
        /// Together with its hint below, this entry restricts the bonuses to clan members and
        /// companions on the current player team. The label and the hint are separate entries and
        /// are translated independently.
        /// </summary>
        public static string HeroBuffOnlyPlayerTeam => new TextObject("{=bl_hero_buff_player_team}Hero Bloodlust Bonuses Only for Player Team").ToString();

        public static string ProtectClanFromCivilianFriendlyFire => new TextObject("{=bl_civilian_clan_friendly_fire}Taverns and Brawls: Protect Companions and Clan from Friendly Fire").ToString();

        /// <summary>
        /// Spells out the scope as taverns, town or village fights and brawls, excluding field
        /// battles, sieges and arenas. If that scope changes, this text needs updating too.
        /// </summary>
        public static string ProtectClanFromCivilianFriendlyFireHint => new TextObject("{=bl_civilian_clan_friendly_fire_hint}Prevent allied hits from damaging your companions and clan heroes, including the player, during tavern visits, town or village fights and brawls. Enemy attacks still hurt. Excludes field battles, sieges and arenas. Independent of soldier combat settings; changes take effect immediately.").ToString();

        public static string HeroBuffOnlyPlayerTeamHint => new TextObject("{=bl_hero_buff_player_team_hint}Clan members and companions receive and use Bloodlust combat bonuses only while on the current player team. Useful for arenas and duels.").ToString();

        public static string TavernResetPoints => new TextObject("{=bl_tavern_reset_points}Reset Hero Points").ToString();

        public static string TavernResetPointsTitle => new TextObject("{=bl_tavern_reset_points_title}Select Hero to Reset Points").ToString();

        /// <summary>
        /// States a once-per-hero limit. The already-used hint and message below repeat it, so all
        /// three must describe the same rule.
        /// </summary>
        public static string TavernResetPointsDetail => new TextObject("{=bl_tavern_reset_points_detail}Clear allocated attribute and focus points and refund them as unallocated points. Each hero can reset points once.").ToString();

        public static string TavernResetPointsConfirm => new TextObject("{=bl_tavern_reset_points_confirm}Reset Points").ToString();

        public static string TavernResetPointsCancel => new TextObject("{=bl_tavern_reset_points_cancel}Cancel").ToString();

        public static string TavernResetPointsAlreadyUsedHint => new TextObject("{=bl_tavern_reset_points_used_hint}This hero has already reset points and cannot do so again.").ToString();

        public static string TavernResetPointsUnavailableHint => new TextObject("{=bl_tavern_reset_points_unavailable_hint}This hero has no attribute or focus points to refund.").ToString();

        /// <summary>
        /// Needs ATTRIBUTES and FOCUSES. It is returned unresolved because the counts differ for
        /// each hero shown in the selection.
        /// </summary>
        public static TextObject TavernResetPointsRefundHint => new TextObject("{=bl_tavern_reset_points_refund_hint}Refundable attribute points: {ATTRIBUTES}; focus points: {FOCUSES}.");

        /// <summary>
        /// Has no placeholders yet is still returned as a TextObject, presumably for call sites
        /// that require that type. Resolving it is left to the caller.
        /// </summary>
        public static TextObject TavernResetPointsNoHero => new TextObject("{=bl_tavern_reset_points_no_hero}No heroes in the current party can reset points.");

        /// <summary>
        /// Needs HERO. The confirm and cancel button labels are the separate string entries above.
        /// </summary>
        public static TextObject TavernResetPointsConfirmDetail => new TextObject("{=bl_tavern_reset_points_confirm_detail}Reset points for {HERO}? Allocated attribute and focus points will be cleared and refunded as unallocated points.");

        /// <summary>
        /// Needs HERO, ATTRIBUTES and FOCUSES, the same names as the refund hint. The same values
        /// can therefore be set on both templates.
        /// </summary>
        public static TextObject TavernResetPointsSuccess => new TextObject("{=bl_tavern_reset_points_success}Reset points for {HERO}. Refunded {ATTRIBUTES} attribute points and {FOCUSES} focus points.");

        public static TextObject TavernResetPointsAlreadyUsedMessage => new TextObject("{=bl_tavern_reset_points_used}{HERO} has already reset points.");

        /// <summary>
        /// Same condition as TavernResetPointsUnavailableHint, but this one is a message template
        /// with a HERO placeholder, while the hint is a fixed string.
        /// </summary>
        public static TextObject TavernResetPointsFailed => new TextObject("{=bl_tavern_reset_points_failed}{HERO} has no attribute or focus points to refund.");

        public static string ArrowEffectType => new TextObject("{=bl_arrow_effect_type}Arrow Effect Type").ToString();

        public static string MountManeuverLimit => new TextObject("{=bl_mount_maneuver_limit}Mount Maneuver Limit").ToString();

        public static string MountManeuverLimitHint => new TextObject("{=bl_mount_maneuver_limit_hint}Limits maneuverability of hero mounts.").ToString();

        public static string SwitchEnemyKeyLabel => new TextObject("{=bl_switch_enemy_key_label}Control Enemy Hotkey").ToString();

        public static string SwitchEnemyKeyHint => new TextObject("{=bl_switch_enemy_key_hint}Control an enemy soldier.").ToString();

        public static string TownMenuSettings => new TextObject("{=bl_town_menu_settings}Town Menu Settings").ToString();

        /// <summary>
        /// Each town menu option comes as a label and a hint pair. The four pairs from here to the
        /// import entries follow the same pattern.
        /// </summary>
        public static string TownMenuLeaderboard => new TextObject("{=bl_town_menu_leaderboard}Show Bloodlust Leaderboard").ToString();

        public static string TownMenuLeaderboardHint => new TextObject("{=bl_town_menu_leaderboard_hint}Show the Bloodlust leaderboard option in towns.").ToString();

        public static string TownMenuSetKillCount => new TextObject("{=bl_town_menu_set_kill_count}Show Set Hero Kill Count").ToString();

        public static string TownMenuSetKillCountHint => new TextObject("{=bl_town_menu_set_kill_count_hint}Show the option to set hero kill counts in towns.").ToString();

        public static string TownMenuExportData => new TextObject("{=bl_town_menu_export_data}Show Export Kill Data").ToString();

        public static string TownMenuExportDataHint => new TextObject("{=bl_town_menu_export_data_hint}Show the option to export kill data in towns.").ToString();

        public static string TownMenuImportData => new TextObject("{=bl_town_menu_import_data}Show Import Kill Data").ToString();

        public static string TownMenuImportDataHint => new TextObject("{=bl_town_menu_import_data_hint}Show the option to import kill data in towns.").ToString();

        /// <summary>
        /// This and the three fields below are static readonly. They are resolved once during type
        /// initialization, together with TwoPerk and WeaponLevel, and do not follow later language
        /// changes.
        /// </summary>
        public static readonly string EquipmentThrowing = new TextObject("{=jh_equipmentThrowing}Auto-Equip Throwables").ToString();

        public static readonly string EquipmentExclude = new TextObject("{=jh_equipmentExclude}Excluded Gear Keywords").ToString();

        public static readonly string OnlyAddItem = new TextObject("{=jh_onlyAddItem}Disable Auto-Equip").ToString();

        /// <summary>
        /// The default is a comma-separated keyword list that passes through localization, so a
        /// translation can supply different default keywords. Being readonly, it is fixed in the
        /// language active when the class was initialized.
        /// </summary>
        public static readonly string DefaultEquipmentExclude = new TextObject("{=jh_equipmentExcludeDefault}Longbow,Exclusive,Special").ToString();
    }
}
