/*
 * Supplies the localized labels, tooltips and messages for the Bloodlust settings screen and its
 * in-game prompts. Each entry builds a TaleWorlds TextObject from a "{=id}fallback" string. The
 * game looks up the id among its loaded translations and uses the text after the braces when no
 * translation matches. Static readonly fields resolve their text once, when the class is first
 * used. Expression-bodied properties build a fresh TextObject on every read. Members typed as
 * TextObject are handed back unresolved, so callers can fill placeholders such as {HERO} before
 * turning them into text.
 */
using System;
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// 设置 界面文本
    /// </summary>
    public static class ConfigTextConstants
    {
        /// <summary>
        /// A static readonly field, so its ToString runs once during type initialization. The
        /// stored string keeps the language that was active when the class was first touched,
        /// unlike the properties further down, which look up their text again on every read.
        /// </summary>
        public static readonly string TwoPerk = new TextObject("{=jh_twoPerk}Enable Dual Perks for All Heroes").ToString();

        /// <summary>
        /// Also resolved once at type initialization, like the other readonly fields in this group.
        /// Each keeps its own id, so a translation file can word each label independently.
        /// </summary>
        public static readonly string EquipmentThrowing = new TextObject("{=jh_equipmentThrowing}Auto-Equip Throwables").ToString();
        /// <summary>
        /// A label only; the value it describes starts from DefaultEquipmentExclude below. The
        /// label and the default are kept as separate members, so translators can change one
        /// without touching the other.
        /// </summary>
        public static readonly string EquipmentExclude = new TextObject("{=jh_equipmentExclude}Excluded Gear Keywords").ToString();
        public static readonly string OnlyAddItem = new TextObject("{=jh_onlyAddItem}Disable Auto-Equip").ToString();

        /// <summary>
        /// A default value rather than a label. The fallback is a comma-separated list of three
        /// keywords. Because it passes through localization, a translation file can replace the
        /// whole list under this id, so the default can differ from one game language to another.
        /// </summary>
        public static readonly string DefaultEquipmentExclude = new TextObject("{=jh_equipmentExcludeDefault}Longbow,Exclusive,Special").ToString();
        /// <summary>
        /// Captured once like the fields above. It is the last readonly field; every member after
        /// it is a property that rebuilds its text per access.
        /// </summary>
        public static readonly string WeaponLevel = new TextObject("{=jh_weaponLevel}Weapon Progression").ToString();
        /// <summary>
        /// Returned as a TextObject rather than a string and rebuilt on each read. Every caller
        /// gets its own instance, which it can pass to APIs that take a TextObject or resolve later
        /// in the language current at that time.
        /// </summary>
        public static TextObject ModName => new TextObject("{=jh_bloodlust}Bloodlust");

        /// <summary>
        /// Computed on each read from the executing assembly, so it reports the version of the
        /// build that is actually loaded rather than a hardcoded string.
        /// </summary>
        public static string Version
        {
            get
            {
                // The declared type binds to System.Version through the using directive, not to
                // this property. In a type position C# looks up types only. GetExecutingAssembly
                // returns the assembly that contains this class, so the number comes from this
                // mod's own assembly name.
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return version == null ? "1.0.0" : version.ToString(3);
            }
        }

        /// <summary>
        /// Kept as a TextObject like ModName, so the credit line can be handed to UI code that
        /// expects one and resolved there.
        /// </summary>
        public static TextObject ModInfo => new TextObject("{=jh_bloodlust_info}Bloodlust by lanvonia");
        public static TextObject ModifierInfo => new TextObject("{=jh_bloodlust_modifier}Bloodthirsty");
        /// <summary>
        /// From here on, most members are expression-bodied string properties. Each read constructs
        /// a new TextObject and calls ToString immediately, so the returned text follows a language
        /// switch made after startup, at the cost of one lookup per access.
        /// </summary>
        public static string OtherHeroKillRate => new TextObject("{=jh_otherHeroKillRate}Companion/Clan kill bonus").ToString();
        public static string HealthLimitText => new TextObject("{=jh_health}Health").ToString();
        public static string HealthLimitNeedKillDetail => new TextObject("{=jh_increaseHealthCount}Kills per +1 Health").ToString();
        public static string AttackHeal => new TextObject("{=jh_attackHeal}Lifesteal (% of damage)").ToString();
        public static string HealthLimitIncreaseAmount => new TextObject("{=jh_healthLimitIncreaseAmount}Health per upgrade").ToString();
        public static string RegenerateHealthDetail => new TextObject("{=jh_regenerateHealthText}Health regen per kill (%)").ToString();
        public static string AutoHealDetail => new TextObject("{=jh_autoHeal}Auto-Heal (fixed HP/sec)").ToString();
        /// <summary>
        /// The shield repair label and its hint use bl_ ids whose fallback text is Chinese. Players
        /// whose language file lacks these ids see that Chinese text as written.
        /// </summary>
        public static string AutoShieldRepairDetail => new TextObject("{=bl_autoShieldRepair}盾牌耐久自动回复（每秒）").ToString();
        /// <summary>
        /// The tooltip paired with AutoShieldRepairDetail above. A Hint member sits next to the
        /// label it explains, and the same pairing recurs for player allocation, catapult ammo,
        /// charge damage, speed caps and team limits.
        /// </summary>
        public static string AutoShieldRepairHint => new TextObject("{=bl_autoShieldRepairHint}每秒为适用英雄装备栏中的盾牌回复耐久。0 表示关闭；已经完全破碎的盾牌不会被恢复。").ToString();
        public static string AgeText => new TextObject("{=jh_age}Age").ToString();
        public static string AgeDetail => new TextObject("{=jh_ageDetail}Age reduction per kill (days)").ToString();
        public static string MinAge => new TextObject("{=jh_minAge}Min Age").ToString();
        public static string TroopText => new TextObject("{=jh_troop}Troops").ToString();
        /// <summary>
        /// The troop, garrison, companion and prisoner labels share one pattern, kills per one step
        /// of a limit. Each still has its own id, so a translation can adjust the wording per
        /// setting.
        /// </summary>
        public static string TroopNumber => new TextObject("{=jh_troopNumber}Kills per +1 Troop Limit").ToString();
        public static string GarrisonNumber => new TextObject("{=jh_garrisonNumber}Kills per +1 Garrison Limit").ToString();
        public static string CompanionNumber => new TextObject("{=jh_companionNumber}Kills per +1 Companion Limit").ToString();
        public static string PrisonerNumber => new TextObject("{=jh_prisonerNumber}Kills per +1 Prisoner Limit").ToString();
        public static string PrisonerJoinRate => new TextObject("{=jh_prisonerJoinRate}Kills per +1 Prisoner Recruit").ToString();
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
        /// <summary>
        /// A section heading for the allocation options that follow, as opposed to the per-option
        /// labels AutoAllocateAttribute and AutoAllocateFocus.
        /// </summary>
        public static string AutoAllocateTitle => new TextObject("{=jh_autoAllocateTitle}Auto Allocation").ToString();
        public static string AttributeNumber => new TextObject("{=jh_attributeDetail}Kills per Attribute Point").ToString();
        public static string AttributeAmount => new TextObject("{=jh_attributeAmountDetail}Attribute Increase Amount").ToString();
        public static string FocusNumber => new TextObject("{=jh_focus}Kills per Focus Point").ToString();
        public static string LevelLimit => new TextObject("{=jh_levelLimit}Level Cap").ToString();
        public static string AttributeLimit => new TextObject("{=jh_attributeLimit}Attribute Cap").ToString();
        public static string FocusLimit => new TextObject("{=jh_focusLimit}Focus Per Skill Cap").ToString();
        public static string SkillLimit => new TextObject("{=jh_skillLimit}Skill Cap").ToString();
        public static string SkillLearningRateText => new TextObject("{=jh_skillLearningRateText}Skill Rate").ToString();
        public static string MountSkillLimit => new TextObject("{=jh_mountSkillLimit}Riding Cap").ToString();
        public static string SkillLearningRate => new TextObject("{=jh_skillRate}Kills per +1 Skill XP").ToString();
        public static string AutoAttributeSkill => new TextObject("{=jh_autoAttributeSkill}Auto-Allocate Companion Points").ToString();
        public static string AutoAllocateAttribute => new TextObject("{=jh_autoAllocateAttribute}Auto-Allocate Attribute Points").ToString();
        public static string AutoAllocateFocus => new TextObject("{=jh_autoAllocateFocus}Auto-Allocate Focus Points").ToString();
        public static string AutoAllocatePlayer => new TextObject("{=bl_autoAllocatePlayer}Include Player in Auto Allocation").ToString();
        /// <summary>
        /// Tooltip for AutoAllocatePlayer; it is read and resolved anew each time the settings
        /// screen asks for it.
        /// </summary>
        public static string AutoAllocatePlayerHint => new TextObject("{=bl_autoAllocatePlayerHint}When enabled, the player's attribute and focus points are also allocated automatically each day. Dual perks are controlled independently and always apply to the player and all other heroes when enabled.").ToString();
        public static string AutoAllocateRate => new TextObject("{=jh_autoAttributeRate}Combat Skill Priority (%)").ToString();
        public static string AutoAllocateMeleeSkills => new TextObject("{=jh_autoAllocateMeleeSkills}All points allocate to Melee Skills").ToString();
        public static string AmmoText => new TextObject("{=jh_ammo}Ammo").ToString();
        public static string InfiniteCatapultAmmo => new TextObject("{=bl_infiniteCatapultAmmo}Infinite catapult ammunition").ToString();
        /// <summary>
        /// Tooltip for InfiniteCatapultAmmo; its bl_ id prefix differs from the jh_ ids around it,
        /// but lookup treats every id the same way.
        /// </summary>
        public static string InfiniteCatapultAmmoHint => new TextObject("{=bl_infiniteCatapultAmmoHint}When enabled, mangonels and trebuchets on the player's side do not consume ammunition. This does not affect ballistae or enemy siege weapons.").ToString();
        public static string ArrowNumberDetail => new TextObject("{=jh_arrowDetail}Bow kills per +1 Arrows").ToString();
        public static string BoltNumberDetail => new TextObject("{=jh_boltDetail}Crossbow kills per +1 Bolts").ToString();
        public static string ThrowingNumberDetail => new TextObject("{=jh_throwDetail}Throwing kills per +1 Ammo").ToString();
        public static string ManyShootingDetail => new TextObject("{=jh_manyShootingDetail}Kills per Multi-Shot").ToString();
        public static string PlayerManyShootLimit => new TextObject("{=jh_playerManyShootLimit}Player Multi-Shot Max").ToString();
        public static string ClanManyShootLimit => new TextObject("{=jh_clanManyShootLimit}Clan Members Multi-Shot Max").ToString();
        public static string OtherHeroManyShootLimit => new TextObject("{=jh_otherHeroManyShootLimit}Other Hero Multi-Shot Max").ToString();
        public static string CloseManyShoot => new TextObject("{=jh_closeManyShoot}Disable Multi-Shot").ToString();
        public static string ArrowPattern => new TextObject("{=jh_arrowPattern}Arrow Spread").ToString();
        /// <summary>
        /// A label for a hotkey setting; the key binding itself is not stored here, only the text
        /// shown beside it.
        /// </summary>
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
        /// The fallback text states the zero case for MountChargeDamageLimit, so a translation of
        /// this id should keep that meaning or the tooltip will disagree with the setting.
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
        /// <summary>
        /// The Male and FeMale members keep their exact spelling; they are public members, so
        /// renaming them means updating every reference in the assembly.
        /// </summary>
        public static string EnemyHeroDeadDApplyFeMale => new TextObject("{=jh_enemyHeroDeadDApplyFeMale}Affect Female Heroes").ToString();
        /// <summary>
        /// Falls back to the same English as ApplicableEnemy but uses a different id. A translation
        /// can therefore give the tooltip and the dropdown choice different wording.
        /// </summary>
        public static string ApplyEnemyHeroTip => new TextObject("{=jh_applyEnemyHero}Enemies Only").ToString();
        public static string Doppelganger => new TextObject("{=jh_doppelganger}Clones").ToString();
        public static string DoppelgangerMethod => new TextObject("{=jh_doppelgangermethod}Clone Generation Method").ToString();
        public static string DoppelgangerPlayerNeedKill => new TextObject("{=jh_doppelgangerPlayerNeedKill}Player Kills per Clone").ToString();
        public static string DoppelgangerNpcNeedKill => new TextObject("{=jh_doppelgangerNpcNeedKill}NPC Kills per Clone").ToString();
        public static string DoppelgangerLimit => new TextObject("{=jh_doppelgangerLimit}Max Player Clones").ToString();
        /// <summary>
        /// Returned unresolved because it carries a placeholder. Callers set the hero value under
        /// the lowercase name hero as written here before calling ToString; the reset messages
        /// below use the uppercase HERO instead. A new instance per read keeps one caller's
        /// variable from reaching another.
        /// </summary>
        public static TextObject DoppelgangerName => new TextObject("{=jh_doppelgangerName}{hero}'s Clone");
        public static string DoppelgangerNpcLimit => new TextObject("{=jh_doppelgangerNpcLimit}Max NPC Clones").ToString();
        public static string CountCloneKillsAsHeroKills => new TextObject("{=jh_countCloneKillsAsHeroKills}Count Clone Kills as Hero Kills").ToString();
        /// <summary>
        /// Heading for the daily settlement bonuses that follow; each bonus label has its own id.
        /// </summary>
        public static string Settlement => new TextObject("{=jh_settlement}Settlement").ToString();
        public static string SettlementSecurity => new TextObject("{=jh_settlementSecurity}Daily Security Bonus").ToString();
        public static string SettlementProsperity => new TextObject("{=jh_settlementProsperity}Daily Prosperity Bonus").ToString();
        public static string SettlementFood => new TextObject("{=jh_settlementFood}Daily Food Bonus").ToString();
        public static string SettlementGarrison => new TextObject("{=jh_settlementGarrison}Daily Garrison Bonus").ToString();
        public static string SettlementHearths => new TextObject("{=jh_settlementHearths}Daily Population Bonus").ToString();
        public static string SettlementLoyalty => new TextObject("{=jh_settlementLoyalty}Daily Loyalty Bonus").ToString();
        public static string SettlementMilitia => new TextObject("{=jh_settlementMilitia}Daily Militia Bonus").ToString();
        public static string SiegeBuildingSpeedMultiplier => new TextObject("{=jh_siegeBuildingSpeedMultiplier}Siege Build Rate").ToString();
        public static string NeverRequireCivilianEquipment => new TextObject("{=jh_neverRequireCivilianEquipment}No Civilian Gear").ToString();
        public static string DisguiseAlwaysWorks => new TextObject("{=jh_disguiseAlwaysWorks}Perfect Disguise").ToString();
        public static string SettlementsNeverRebel => new TextObject("{=jh_settlementsNeverRebel}No Rebellions").ToString();
        public static string EnableOrCloseText => new TextObject("{=jh_enableClose}Toggle").ToString();
        public static string EnableLog => new TextObject("{=jh_enableLog}Toggle Messages").ToString();
        /// <summary>
        /// TipPlayer, TipNpc, TipAll and TipAllHero overlap in fallback text with the Applicable
        /// members below. For example, TipPlayer and ApplicableOnlyPlayer both read "Player Only"
        /// in English but stay separate ids.
        /// </summary>
        public static string TipPlayer => new TextObject("{=jh_tipPlayer}Player Only").ToString();
        public static string TipNpc => new TextObject("{=jh_tipNpc}NPC Only").ToString();
        public static string TipAll => new TextObject("{=jh_tipAll}Player+Companions+Clan").ToString();
        public static string TipAllHero => new TextObject("{=jh_tipAllHero}All Heroes").ToString();
        /// <summary>
        /// A short note that can be attached to any setting's tooltip; it is resolved per read like
        /// the other properties.
        /// </summary>
        public static string TipRestart => new TextObject("{=jh_tipRestart}Requires restart").ToString();
        public static string HotKey => new TextObject("{=jh_hotKey}Hotkeys").ToString();
        public static string DefaultSetting => new TextObject("{=jh_defaultSetting}Reset Defaults").ToString();
        /// <summary>
        /// Explains the reset checkbox labelled by DefaultSetting; the two are separate members so
        /// the label and its guidance can be translated apart.
        /// </summary>
        public static string CheckDefaultSetting => new TextObject("{=jh_checkDefaultSetting}Uncheck to reset immediately").ToString();
        public static string DefaultSettingTip => new TextObject("{=jh_defaultSettingTip}Default value reference").ToString();
        public static string ApplicableHeroes => new TextObject("{=jh_applicableHeroes}Apply To").ToString();
        public static string ApplicableOnlyPlayer => new TextObject("{=jh_applicablePlayer}Player Only").ToString();
        public static string ApplicablePlayerClan => new TextObject("{=jh_applicablePlayerClan}Player Clan").ToString();
        public static string ApplicableEnemy => new TextObject("{=jh_applicableEnemy}Enemies Only").ToString();
        /// <summary>
        /// Same English fallback as TipAllHero, but a distinct id, so the two can diverge in other
        /// languages.
        /// </summary>
        public static string ApplicableAllHero => new TextObject("{=jh_applicableAllHero}All Heroes").ToString();
        public static string EnemyHeroStrong => new TextObject("{=jh_enemyHeroStrong}Enemy Scaling").ToString();
        public static string BattleSimulationKill => new TextObject("{=jh_battleSimulationKill}Simulated Kills").ToString();
        /// <summary>
        /// Uses a BL_ id prefix, unlike the jh_ and bl_ ids elsewhere. Ids are matched as whole
        /// strings, so the prefix has to stay exactly as written for translations to find it.
        /// </summary>
        public static string Leaderboard => new TextObject("{=BL_GUL_bloodthirstyLeaderboard}Bloodthirsty Rankings").ToString();
        public static string KillAsLeaderHero => new TextObject("{=BL_KillAsLeader}Non-player troop soldier kills are counted as leader hero kills").ToString();
        public static string DevelopmentText => new TextObject("{=jh_dev_title}Character Growth").ToString();
        public static string LevelXpCurveBase => new TextObject("{=jh_dev_xp_base}Level XP Base Increment").ToString();
        public static string LevelXpCurveDivisor => new TextObject("{=jh_dev_xp_div}Level XP Growth Divisor").ToString();
        public static string AttributePointsAtStart => new TextObject("{=jh_dev_attr_start}Starting Attribute Points").ToString();
        public static string LevelsPerAttributePoint => new TextObject("{=jh_dev_lvl_per_attr}Levels Per Attribute Point").ToString();
        public static string FocusPointsPerLevel => new TextObject("{=jh_dev_foc_per_lvl}Focus Points Per Level").ToString();
        public static string FocusPointsAtStart => new TextObject("{=jh_dev_foc_start}Starting Focus Points").ToString();
        /// <summary>
        /// As the text puts it, with Base 10, Divisor 5 and a current increment of 100, the next
        /// increment becomes 100 + 10 + 100 / 5 = 130. With Divisor 10 it becomes 100 + 10 + 10 =
        /// 120, so a smaller divisor makes each step grow faster.
        /// </summary>
        public static string XpCurveHint => new TextObject("{=jh_dev_xp_hint}Formula: Inc += Base + Inc / Divisor. Lower divisor = faster difficulty growth.").ToString();
        /// <summary>
        /// The male and female age labels sit alongside the ungendered AgeDetail and MinAge above.
        /// Both sets exist as separate members with their own ids.
        /// </summary>
        public static string AgeDetailMale => new TextObject("{=jh_ageDetailMale}Male Age Reduction per Kill (Days)").ToString();
        public static string MinAgeMale => new TextObject("{=jh_minAgeMale}Male Minimum Age").ToString();
        public static string AgeDetailFemale => new TextObject("{=jh_ageDetailFemale}Female Age Reduction per Kill (Days)").ToString();
        public static string MinAgeFemale => new TextObject("{=jh_minAgeFemale}Female Minimum Age").ToString();
        public static string WeaponSpeedLimitText => new TextObject("{=jh_weaponSpeedLimit}Weapon Speed Limits").ToString();
        public static string LimitSpeedOneHanded => new TextObject("{=jh_limitOneHanded}One Handed Speed Cap").ToString();
        public static string LimitSpeedTwoHanded => new TextObject("{=jh_limitTwoHanded}Two Handed Speed Cap").ToString();
        public static string LimitSpeedPolearm => new TextObject("{=jh_limitPolearm}Polearm Speed Cap").ToString();
        public static string LimitSpeedBow => new TextObject("{=jh_limitBow}Bow Speed Cap").ToString();
        public static string LimitSpeedCrossbow => new TextObject("{=jh_limitCrossbow}Crossbow Speed Cap").ToString();
        public static string LimitSpeedThrowing => new TextObject("{=jh_limitThrowing}Throwing Speed Cap").ToString();
        /// <summary>
        /// A tooltip shared in wording by the per-weapon cap labels above and the walk and mount
        /// caps below.
        /// </summary>
        public static string LimitSpeedHint => new TextObject("{=jh_limitSpeedHint}Maximum allowed speed multiplier (e.g. 2.0 = 200% speed)").ToString();
        public static string LimitSpeedWalk => new TextObject("{=jh_limitSpeedWalk}Walk Speed Cap").ToString();
        public static string LimitSpeedMount => new TextObject("{=jh_limitSpeedMount}Mount Speed Cap").ToString();
        /// <summary>
        /// The battle team limit heading, its setting label and its hint use bl_ ids with Chinese
        /// fallback text, like the shield repair entries.
        /// </summary>
        public static string BattleTeamLimitText => new TextObject("{=bl_team_limit}战场队伍限制").ToString();
        public static string HeroBuffOnlyPlayerTeam => new TextObject("{=bl_hero_buff_player_team}英雄嗜血加成仅玩家同队生效").ToString();
        public static string HeroBuffOnlyPlayerTeamHint => new TextObject("{=bl_hero_buff_player_team_hint}开启后，玩家家族成员和同伴只有在当前任务中属于玩家队伍时，才会获得或使用嗜血战斗加成。适合竞技场和切磋事件。").ToString();
        /// <summary>
        /// The tavern reset entries are the menu label, title, detail, buttons and hints; each
        /// plain-string member resolves at read time, so menu text follows the current language.
        /// </summary>
        public static string TavernResetPoints => new TextObject("{=bl_tavern_reset_points}英雄洗点").ToString();
        public static string TavernResetPointsTitle => new TextObject("{=bl_tavern_reset_points_title}选择要洗点的英雄").ToString();
        public static string TavernResetPointsDetail => new TextObject("{=bl_tavern_reset_points_detail}洗点会清空英雄当前已分配的属性点和专精点，并返还为未分配点数。每个英雄只能洗点一次。").ToString();
        public static string TavernResetPointsConfirm => new TextObject("{=bl_tavern_reset_points_confirm}洗点").ToString();
        public static string TavernResetPointsCancel => new TextObject("{=bl_tavern_reset_points_cancel}取消").ToString();
        /// <summary>
        /// AlreadyUsedHint and UnavailableHint are plain strings with no placeholders, unlike the
        /// TextObject messages that follow, which need hero or point values filled in.
        /// </summary>
        public static string TavernResetPointsAlreadyUsedHint => new TextObject("{=bl_tavern_reset_points_used_hint}该英雄已经洗点过，不能再次洗点。").ToString();
        public static string TavernResetPointsUnavailableHint => new TextObject("{=bl_tavern_reset_points_unavailable_hint}该英雄没有可返还的属性点或专精点。").ToString();
        /// <summary>
        /// Carries ATTRIBUTES and FOCUSES placeholders, so it is returned as a TextObject. Each
        /// read yields a new instance, so values set on one read never carry over to the next.
        /// </summary>
        public static TextObject TavernResetPointsRefundHint => new TextObject("{=bl_tavern_reset_points_refund_hint}可返还属性点 {ATTRIBUTES}，专精点 {FOCUSES}。");
        /// <summary>
        /// Has no placeholder yet is still a TextObject, so callers can pass it straight to APIs
        /// that take one.
        /// </summary>
        public static TextObject TavernResetPointsNoHero => new TextObject("{=bl_tavern_reset_points_no_hero}当前部队中没有可洗点的英雄。");
        /// <summary>
        /// Expects the HERO variable set before ToString; the property returns a fresh object, so
        /// the caller sets variables on the instance it holds rather than on the property again.
        /// </summary>
        public static TextObject TavernResetPointsConfirmDetail => new TextObject("{=bl_tavern_reset_points_confirm_detail}确定要为{HERO}洗点吗？当前已分配的属性点和专精点会被清零，并返还为未分配点数。");
        /// <summary>
        /// Needs three variables, HERO, ATTRIBUTES and FOCUSES. For example, a hero named Aria
        /// refunding 2 attribute points and 5 focus points has all three set on one instance before
        /// it is shown.
        /// </summary>
        public static TextObject TavernResetPointsSuccess => new TextObject("{=bl_tavern_reset_points_success}{HERO}洗点成功，返还属性点 {ATTRIBUTES}，专精点 {FOCUSES}。");
        /// <summary>
        /// Needs only HERO; it is the message counterpart of TavernResetPointsAlreadyUsedHint
        /// above.
        /// </summary>
        public static TextObject TavernResetPointsAlreadyUsedMessage => new TextObject("{=bl_tavern_reset_points_used}{HERO}已经洗点过。");
        /// <summary>
        /// Needs only HERO and pairs with TavernResetPointsUnavailableHint above. The hint is a
        /// plain string, while this message names the hero through its placeholder.
        /// </summary>
        public static TextObject TavernResetPointsFailed => new TextObject("{=bl_tavern_reset_points_failed}{HERO}没有可返还的属性点或专精点。");
    }
}
