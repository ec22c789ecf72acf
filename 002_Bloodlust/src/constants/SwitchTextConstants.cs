using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// 所有英雄切换功能相关的文本常量
    /// 风格：简洁有效，概括前后内容，避免过于复杂
    /// 日志也尽量提示有用的信息
    /// 键名使用代码原本的变量名
    /// 多语言为代码硬编码
    /// 如果还有其他文本分类需要独立建立新的文件
    /// </summary>
    public static class SwitchTextConstants
    {
        /// <summary>
        /// 英雄切换界面的主标题
        /// </summary>
        public static TextObject ChangeHeroTitle => new TextObject("{=jh_changeHero}Switch Hero");

        /// <summary>
        /// 英雄切换界面的详细描述
        /// </summary>
        public static TextObject ChangeHeroDetail => new TextObject("{=jh_changeHeroDetail}Select the hero you want to control.");
        /// <summary>
        /// 确认切换按钮文本
        /// </summary>
        public static TextObject ChangeRoleDone => new TextObject("{=jh_changeRole_Done}Switch");
        /// <summary>
        /// 切换失败提示，{heroName}英雄姓名
        /// </summary>
        public static TextObject CanNotSwitchToHero => new TextObject("{=jh_changeRole_failed}Cannot switch to {heroName}");
        /// <summary>
        /// 切换成功提示，{heroName}英雄姓名
        /// </summary>
        public static TextObject SwitchedToHero => new TextObject("{=jh_changeRole_successful}Switched to {heroName}");

        /// <summary>
        /// 英雄切换界面标题
        /// </summary>
        public static TextObject SwitchHeroTitle =>
            new("{=bl_switch_hero_title}Select Hero to Switch");

        /// <summary>
        /// 士兵切换界面标题
        /// </summary>
        public static TextObject SwitchSoldierTitle => new TextObject("{=bl_switch_soldier_title}Select Soldier Type to Switch");
        /// <summary>
        /// 士兵切换界面详细描述
        /// </summary>
        public static TextObject SwitchSoldierDetail => new TextObject("{=bl_switch_soldier_detail}Select the soldier type you want to control.");

        /// <summary>
        /// 角色死亡切换界面标题
        /// </summary>
        public static TextObject DeathSwitchTitle =>
            new("{=bl_death_switch_title}Choose Next Character");

        /// <summary>
        /// 角色死亡切换界面详细描述
        /// </summary>
        public static TextObject DeathSwitchDetail =>
            new("{=bl_death_switch_detail}Your controlled character has fallen. Choose one hero or soldier to continue fighting.");

        /// <summary>
        /// 死亡切换界面英雄分组标题
        /// </summary>
        public static TextObject DeathSwitchHeroHeader =>
            new("{=bl_death_switch_hero_header}-- Heroes --");

        /// <summary>
        /// 死亡切换界面士兵分组标题
        /// </summary>
        public static TextObject DeathSwitchSoldierHeader =>
            new("{=bl_death_switch_soldier_header}-- Soldiers --");

        /// <summary>
        /// 无可切换角色提示
        /// </summary>
        public static TextObject NoSwitchableUnit =>
            new("{=bl_no_switchable_unit}No switchable heroes or soldiers available.");
        /// <summary>
        /// 士兵敌对切换界面标题
        /// </summary>
        public static TextObject SwitchEnemyTitle => new TextObject("{=bl_switch_enemy_title}Select Enemy Type to Switch");
        /// <summary>
        /// 士兵敌对界面详细描述
        /// </summary>
        public static TextObject SwitchEnemyDetail => new TextObject("{=bl_switch_enemy_detail}Select the enemy soldier type you want to control.");
        /// <summary>
        /// 无可切换敌对文本
        /// </summary>
        public static TextObject NoSwitcheableEnemy => new TextObject("{=bl_no_switchable_enemy}No switchable enemies available.");
        /// <summary>
        /// 敌对切换按键标题
        /// </summary>
        public static TextObject SwitchEnemyKey => new TextObject("{=bl_switch_enemy_key}Switch Enemy Hotkey");
        /// <summary>
        /// 无可切换英雄文本
        /// bl代表bloodlust
        /// </summary>
        public static TextObject NoSwitcheableHero => new TextObject("{=bl_no_switchable_hero}No switchable heroes available.");
        /// <summary>
        /// 无可切换士兵文本
        /// </summary>
        public static TextObject NoSwitcheableSoldier => new TextObject("{=bl_no_switchable_soldier}No switchable soldiers available.");

        /// <summary>
        /// 按键名称标题
        /// </summary>
        public static TextObject SwitchHeroKey => new TextObject("{=bl_switch_hero_key}Switch Hero Hotkey");
        /// <summary>
        /// 按键名称标题
        /// </summary>
        public static TextObject SwitchSoldierKey => new TextObject("{=bl_switch_soldier_key}Switch Soldier Hotkey");

        /// <summary>
        /// 是否允许切换到士兵
        /// </summary>
        public static TextObject SwitchSoldierName => new TextObject("{=bl_switch_soldier_name}Allow Switching to Soldiers");

        /// <summary>
        /// 开启后使用独立的切换士兵按键
        /// </summary>
        public static TextObject SwitchSoldierHint => new TextObject("{=bl_switch_soldier_hint}If enabled, use the separate 'Switch Soldier Hotkey' to control soldiers.");
    }
}
