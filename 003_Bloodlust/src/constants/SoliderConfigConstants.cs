/*
 * Supplies the labels, hints and message templates for the army settings and soldier promotion.
 * Getters that return string call ToString right away, so they suit fixed labels that take no
 * variables. Getters that return TextObject keep placeholders such as soldierName open, or give
 * the caller a TextObject to work with. All expression-bodied getters build a new object on each
 * read. The two static readonly fields, by contrast, are built once and shared.
 */
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    public static class SoliderConfigConstants
    {
        /// <summary>
        /// Returned as a TextObject rather than a string, so the localized name is resolved by
        /// whoever reads it.
        /// </summary>
        public static TextObject Name => new TextObject("{=BL_AM_Name}Bloodlust Army Module");

        public static string SoliderMethod => new TextObject("{=BL_Solider_ways}Soldier Growth Paths").ToString();

        public static string SoliderApplyKill => new TextObject("{=BL_Solider_bykill}Through Kills").ToString();

        public static string MinScoresForPromotion => new TextObject("{=BL_MinScoresForPromotion}Minimum Scores for Promotion").ToString();

        public static string SoliderApplyDead => new TextObject("{=BL_Solider_bydead}Through Deaths").ToString();

        /// <summary>
        /// SoliderHealthLimit pairs with SoliderHealthLimitDetail below as the title and the
        /// per-setting label. HealthLimitTip is the short hint for the same option.
        /// </summary>
        public static string SoliderHealthLimit => new TextObject("{=BL_Soldier_HealthThreshold}Survival of the Fittest").ToString();

        public static string SoliderHealthLimitDetail => new TextObject("{=BL_Soldier_HealthLimitInfo}Deaths per +1 Health").ToString();

        public static string HealthLimitTip => new TextObject("{=BL_HealthTip}Only the strong survive").ToString();

        /// <summary>
        /// These "Deaths per +1" labels describe a count of deaths that buys one point of the named
        /// bonus. The value comes from settings that are not in this class.
        /// </summary>
        public static string SoliderSkillDetail => new TextObject("{=BL_SoldierSkillDetail}Deaths per +1 Skill").ToString();

        public static string SoliderArmorDetail => new TextObject("{=BL_SoldierArmorDetail}Deaths per +1 Armor").ToString();

        public static string SoldierRangeAmmoIncreaseDetail => new TextObject("{=BL_RangeAmmoIncDetail}Deaths per +1 Ammo").ToString();

        public static string SoldierMultiShotIncreaseDetail => new TextObject("{=BL_MultiShotIncDetail}Deaths per +1 Multi-Shot").ToString();

        public static string PromotionHeroOccupation => new TextObject("{=BL_PromotionHeroOccupation}Promote Hero Occupation").ToString();

        public static string SoldierMultiShotIncreaseLimit => new TextObject("{=BL_MultiShotIncreaseLimit}Multi-Shot Cap").ToString();

        public static string ApplyFriendlySolider => new TextObject("{=BL_ApplyToFriendlyTroops}Friendly Troops").ToString();

        public static string ApplyEnemySolider => new TextObject("{=BL_ApplyToEnemyTroops}Enemy Troops").ToString();

        /// <summary>
        /// Expects soldierName for the original troop and newName for the hero created from it.
        /// </summary>
        public static TextObject SoliderPromotionMessage => new TextObject("{=BL_SoldierPromotionMsg}{soldierName} ascended to hero status as {newName}!");
        public static TextObject SoliderPromotion => new TextObject("{=BL_SoldierPromotion}Soldier Ascension");

        public static TextObject PromotionLevel => new TextObject("{=BL_PromotionLevel}Ascension Level");

        public static TextObject PromotionChangeName => new TextObject("{=BL_PromotionChangeName}Rename Hero");

        public static TextObject PromotionFriendly => new TextObject("{=BL_PromoteFriendlySoldier}Ascend Friendly Soldiers");

        public static TextObject PromotionEnemy => new TextObject("{=BL_PromoteEnemySoldier}Ascend Enemy Soldiers");

        /// <summary>
        /// Label for the multiplier, paired with RenownCostMultiplierHint. The cost formula quoted
        /// in that hint is display text only and is not calculated here.
        /// </summary>
        public static TextObject RenownCostMultiplier => new TextObject("{=BL_RenownCostMultiplier}Renown Cost Multiplier");

        public static TextObject PromotionFriendlyHint => new TextObject("{=BL_PromoteFriendlySoldierHint}Allows your high-performing soldiers to be promoted to companions or lords after a victorious battle.");

        public static TextObject PromotionEnemyHint => new TextObject("{=BL_PromoteEnemySoldierHint}Allows high-performing enemy soldiers to be automatically promoted to lords by their clan after a battle.");

        public static TextObject PromotionLevelHint => new TextObject("{=BL_PromotionLevelHint}The minimum tier a soldier must be to be considered for promotion.");

        public static TextObject RenownCostMultiplierHint => new TextObject("{=BL_RenownCostMultiplierHint}Determines the renown cost for promoting a soldier. Cost = Score * Multiplier.");

        public static TextObject MinScoresForPromotionHint => new TextObject("{=BL_MinScoresForPromotionHint}A soldier must achieve at least this comprehensive score in a battle to be eligible for promotion.");

        /// <summary>
        /// Static readonly fields are built once when the class is first used, so every caller
        /// shares this one TextObject instance. Any text variable set on it would be seen by all
        /// other callers.
        /// </summary>
        public static readonly TextObject PromotionAlwaysFemale = new TextObject("{=promotion_always_female}Promoted Hero is Always Female");

        public static readonly TextObject PromotionAlwaysFemaleHint = new TextObject("{=promotion_always_female_hint}If enabled, any soldier promoted to a hero will be female, regardless of their original gender.");

        public static string InputHeroName => new TextObject("{=BL_NewHeroName}New Hero Name").ToString();

        public static string SoliderCombat => new TextObject("{=BL_Combat}Combat").ToString();

        public static string EnemiesNoRunningAway => new TextObject("{=BL_EnemiesNoRetreat}No Retreat for Enemies").ToString();

        public static string CloseFriendDamage => new TextObject("{=BL_CloseFriendDamage}Close Ally Damage").ToString();

        public static string AvoidFallDamage => new TextObject("{=BL_AvoidFallDamage}Avoid Fall Damage").ToString();

        public static string EnemyChargeAfterDeployment => new TextObject("{=BL_EnemyCharge}Enemy Charge After Deployment").ToString();

        /// <summary>
        /// The fallback text after the key is Chinese in this entry and the three below. Without a
        /// translation loaded for these keys, that Chinese text is what appears.
        /// </summary>
        public static string SoliderBuffOnlyPlayerTeam => new TextObject("{=BL_SoldierBuffOnlyPlayerTeam}士兵嗜血强化仅玩家同队生效").ToString();

        public static string SoliderBuffOnlyPlayerTeamHint => new TextObject("{=BL_SoldierBuffOnlyPlayerTeamHint}开启后，士兵生命、护甲、技能、弹药和多重射击加成只对当前属于玩家队伍的士兵生效。").ToString();

        /// <summary>
        /// The label and hint that follow are a pair, like SoliderBuffOnlyPlayerTeam and its hint
        /// above, and together describe one on/off option.
        /// </summary>
        public static string SoliderPromotionOnlyPlayerTeam => new TextObject("{=BL_SoldierPromotionOnlyPlayerTeam}士兵晋升仅玩家同队生效").ToString();

        public static string SoliderPromotionOnlyPlayerTeamHint => new TextObject("{=BL_SoldierPromotionOnlyPlayerTeamHint}开启后，只有当前在玩家队伍中作战的士兵会被记录并在战后进入晋升候选。").ToString();
    }
}
