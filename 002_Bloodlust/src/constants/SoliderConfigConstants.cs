using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// 所有士兵成长系统配置文本常量
    /// 风格：简洁有效，概括前后内容，避免过于复杂
    /// 日志也尽量提示有用的信息
    /// 键名使用代码原本的变量名
    /// 多语言为代码硬编码，建议使用英文
    /// 如果还有其他文本分类需要独立建立新的文件
    /// </summary>
    public static class SoliderConfigConstants
    {
        /// <summary>
        /// MCM设置中mod名称
        /// </summary>
        public static TextObject Name => new TextObject("{=BL_AM_Name}Bloodlust Army Module");

        /// <summary>
        /// MCM设置中soldier growth way标题
        /// </summary>
        public static string SoliderMethod => new TextObject("{=BL_Solider_ways}Soldier Growth Paths").ToString();

        /// <summary>
        /// MCM设置中通过击杀其它士兵的标题
        /// </summary>
        public static string SoliderApplyKill => new TextObject("{=BL_Solider_bykill}Through Kills").ToString();

        /// <summary>
        /// MCM设置中最小晋升分数标题
        /// </summary>
        public static string MinScoresForPromotion => new TextObject("{=BL_MinScoresForPromotion}Minimum Scores for Promotion").ToString();

        /// <summary>
        /// MCM设置中通过阵亡获取能力的标题
        /// </summary>
        public static string SoliderApplyDead => new TextObject("{=BL_Solider_bydead}Through Deaths").ToString();

        /// <summary>
        /// MCM设置中获取限制的标题
        /// </summary>
        public static string SoliderHealthLimit => new TextObject("{=BL_Soldier_HealthThreshold}Survival of the Fittest").ToString();

        /// <summary>
        /// MCM设置中提升生命值说明的标题
        /// </summary>
        public static string SoliderHealthLimitDetail => new TextObject("{=BL_Soldier_HealthLimitInfo}Deaths per +1 Health").ToString();

        /// <summary>
        /// MCM设置中获胜的鼓励生命提示
        /// </summary>
        public static string HealthLimitTip => new TextObject("{=BL_HealthTip}Only the strong survive").ToString();

        /// <summary>
        /// MCM设置中提升能力值说明的标题
        /// </summary>
        public static string SoliderSkillDetail => new TextObject("{=BL_SoldierSkillDetail}Deaths per +1 Skill").ToString();

        /// <summary>
        /// MCM设置中提升护甲值说明的标题
        /// </summary>
        public static string SoliderArmorDetail => new TextObject("{=BL_SoldierArmorDetail}Deaths per +1 Armor").ToString();

        /// <summary>
        /// 每提升1点弹药所需死亡人数说明的标题
        /// </summary>
        public static string SoldierRangeAmmoIncreaseDetail => new TextObject("{=BL_RangeAmmoIncDetail}Deaths per +1 Ammo").ToString();

        /// <summary>
        /// 是否达到了死亡人数提升多重射击数值说明的标题
        /// </summary>
        public static string SoldierMultiShotIncreaseDetail => new TextObject("{=BL_MultiShotIncDetail}Deaths per +1 Multi-Shot").ToString();

        /// <summary>
        ///提升士兵成角色的职业
        /// </summary>
        public static string PromotionHeroOccupation => new TextObject("{=BL_PromotionHeroOccupation}Promote Hero Occupation").ToString();

        /// <summary>
        /// MCM设置中多重射击上限的标题
        /// </summary>
        public static string SoldierMultiShotIncreaseLimit => new TextObject("{=BL_MultiShotIncreaseLimit}Multi-Shot Cap").ToString();

        /// <summary>
        /// 应用于友军
        /// </summary>
        public static string ApplyFriendlySolider => new TextObject("{=BL_ApplyToFriendlyTroops}Friendly Troops").ToString();

        /// <summary>
        /// 应用于敌军
        /// </summary>
        public static string ApplyEnemySolider => new TextObject("{=BL_ApplyToEnemyTroops}Enemy Troops").ToString();

        /// <summary>
        /// 当一个士兵晋升为英雄时显示的消息。
        /// </summary>
        public static TextObject SoliderPromotionMessage =>
            new("{=BL_SoldierPromotionMsg}{soldierName} ascended to hero status as {newName}!");
        /// <summary>
        /// 士兵晋升标题
        /// </summary>
        public static TextObject SoliderPromotion =>
            new("{=BL_SoldierPromotion}Soldier Ascension");
        /// <summary>
        /// 晋升等级
        /// </summary>
        public static TextObject PromotionLevel =>
            new("{=BL_PromotionLevel}Ascension Level");
        /// <summary>
        /// 晋升后改名字
        /// </summary>
        public static TextObject PromotionChangeName =>
            new("{=BL_PromotionChangeName}Rename Hero");
        /// <summary>
        /// 晋升友军士兵
        /// </summary>
        public static TextObject PromotionFriendly =>
            new("{=BL_PromoteFriendlySoldier}Ascend Friendly Soldiers");
        /// <summary>
        /// 晋升敌军士兵
        /// </summary>
        public static TextObject PromotionEnemy =>
            new("{=BL_PromoteEnemySoldier}Ascend Enemy Soldiers");
        /// <summary>
        /// 声望消耗倍数
        /// </summary>
        public static TextObject RenownCostMultiplier =>
            new("{=BL_RenownCostMultiplier}Renown Cost Multiplier");
        /// <summary>
        /// 允许将高性能的士兵在战斗胜利后提升为随从或领主。
        /// </summary>
        public static TextObject PromotionFriendlyHint =>
            new("{=BL_PromoteFriendlySoldierHint}Allows your high-performing soldiers to be promoted to companions or lords after a victorious battle.");

        /// <summary>
        /// 战斗后由家族自动晋升表现出色的敌军士兵为领主
        /// </summary>
        public static TextObject PromotionEnemyHint =>
            new("{=BL_PromoteEnemySoldierHint}Allows high-performing enemy soldiers to be automatically promoted to lords by their clan after a battle.");

        /// <summary>
        /// 士兵具有晋升资格的最低等级
        /// </summary>
        public static TextObject PromotionLevelHint =>
            new("{=BL_PromotionLevelHint}The minimum tier a soldier must be to be considered for promotion.");

        /// <summary>
        /// 声望消耗 = 分数 * 倍数
        /// </summary>
        public static TextObject RenownCostMultiplierHint =>
            new("{=BL_RenownCostMultiplierHint}Determines the renown cost for promoting a soldier. Cost = Score * Multiplier.");

        /// <summary>
        /// 士兵在一场战斗中至少要达到的综合分数
        /// </summary>
        public static TextObject MinScoresForPromotionHint =>
            new("{=BL_MinScoresForPromotionHint}A soldier must achieve at least this comprehensive score in a battle to be eligible for promotion.");
        
        /// <summary>
        /// 对话框中输入名字。
        /// </summary>
        public static string InputHeroName => new TextObject("{=BL_NewHeroName}New Hero Name").ToString();

        /// <summary>
        /// MCM Mcm Combat 界面设置
        /// </summary>
        public static string SoliderCombat => new TextObject("{=BL_Combat}Combat").ToString();

        /// <summary>
        /// MCM Mcm Combat 界面设置所有敌军战斗指向设置
        /// </summary>
        public static string EnemiesNoRunningAway => new TextObject("{=BL_EnemiesNoRetreat}No Retreat for Enemies").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string EnemiesNoRunningAwayHint =>
            new TextObject("{=BL_EnemiesNoRetreatHint}Prevents enemy AI troops from panicking or choosing a coordinated retreat in field battles. Sieges and special battles are unaffected.")
                .ToString();

        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string EnemiesNoRunningAwayInSiege =>
            new TextObject("{=BL_EnemiesNoRetreatInSiege}No Retreat for Enemies in Sieges").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string EnemiesNoRunningAwayInSiegeHint =>
            new TextObject("{=BL_EnemiesNoRetreatInSiegeHint}Prevents enemy AI troops from routing due to morale or receiving retreat orders in siege assaults and siege defenses until the battle ends. Other special battles are unaffected.")
                .ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string PlayerNoRunningAway => new TextObject("{=BL_PlayerNoRetreat}No Retreat for Player Troops").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string PlayerNoRunningAwayHint =>
            new TextObject("{=BL_PlayerNoRetreatHint}Also prevents AI troops on the player's current team from routing in field battles. Sieges and special battles are unaffected.")
                .ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string CloseFriendDamage => new TextObject("{=BL_CloseFriendDamage}Close Ally Damage").ToString();

        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string AvoidFallDamage => new TextObject("{=BL_AvoidFallDamage}Avoid Fall Damage").ToString();

        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string EnemyChargeAfterDeployment =>
            new TextObject("{=BL_EnemyCharge}Enemy Charge After Deployment").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string EnemyChargeAfterDeploymentHint =>
            new TextObject("{=BL_EnemyChargeHint}Makes enemy TeamAI use the game's native charge tactic after deployment in field battles. Sieges and special battles are unaffected.")
                .ToString();

        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string SoliderBuffOnlyPlayerTeam =>
            new TextObject("{=BL_SoldierBuffOnlyPlayerTeam}Soldier Bloodlust Bonuses Only for Player Team").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string SoliderBuffOnlyPlayerTeamHint =>
            new TextObject("{=BL_SoldierBuffOnlyPlayerTeamHint}Apply soldier health, armor, skill, ammunition and multi-shot bonuses only to soldiers currently on the player team.")
                .ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string SoliderPromotionOnlyPlayerTeam =>
            new TextObject("{=BL_SoldierPromotionOnlyPlayerTeam}Soldier Promotion Only for Player Team").ToString();
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static string SoliderPromotionOnlyPlayerTeamHint =>
            new TextObject("{=BL_SoldierPromotionOnlyPlayerTeamHint}Only record soldiers fighting on the current player team and consider them for promotion after battle.")
                .ToString();

        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static readonly TextObject PromotionAlwaysFemale = new TextObject("{=promotion_always_female}Promoted Hero is Always Female");
        /// <summary>
        /// MCM设置界面文本
        /// </summary>
        public static readonly TextObject PromotionAlwaysFemaleHint = new TextObject("{=promotion_always_female_hint}If enabled, any soldier promoted to a hero will be female. If disabled, the promoted hero keeps the original soldier's gender.");
    }
}
