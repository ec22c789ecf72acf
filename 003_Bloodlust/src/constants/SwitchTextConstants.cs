/*
 * Supplies the titles, prompts and notices for switching the controlled character to a hero, a
 * soldier type or an enemy type. It also covers the screen for picking the next character after
 * the controlled one falls. Every getter returns a new TextObject, so placeholders such as
 * heroName can be filled per use without affecting other callers.
 */
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    public static class SwitchTextConstants
    {
        public static TextObject ChangeHeroTitle => new TextObject("{=jh_changeHero}Switch Hero");

        public static TextObject ChangeHeroDetail => new TextObject("{=jh_changeHeroDetail}Select the hero you want to control.");

        public static TextObject ChangeRoleDone => new TextObject("{=jh_changeRole_Done}Switch");

        /// <summary>
        /// Both this and SwitchedToHero expect a heroName variable set by the caller before
        /// display.
        /// </summary>
        public static TextObject CanNotSwitchToHero => new TextObject("{=jh_changeRole_failed}Cannot switch to {heroName}");

        public static TextObject SwitchedToHero => new TextObject("{=jh_changeRole_successful}Switched to {heroName}");

        public static TextObject SwitchHeroTitle => new TextObject("{=bl_switch_hero_title}Select Hero to Switch");

        public static TextObject SwitchSoldierTitle => new TextObject("{=bl_switch_soldier_title}Select Soldier Type to Switch");

        public static TextObject SwitchSoldierDetail => new TextObject("{=bl_switch_soldier_detail}Select the soldier type you want to control.");

        /// <summary>
        /// DeathSwitchTitle, DeathSwitchDetail and the two headers below make up the selection
        /// shown after the controlled character dies. The headers split the heroes from the
        /// soldiers in one list.
        /// </summary>
        public static TextObject DeathSwitchTitle => new TextObject("{=bl_death_switch_title}Choose Next Character");

        public static TextObject DeathSwitchDetail => new TextObject("{=bl_death_switch_detail}Your controlled character has fallen. Choose one hero or soldier to continue fighting.");

        public static TextObject DeathSwitchHeroHeader => new TextObject("{=bl_death_switch_hero_header}-- Heroes --");

        public static TextObject DeathSwitchSoldierHeader => new TextObject("{=bl_death_switch_soldier_header}-- Soldiers --");

        /// <summary>
        /// Covers the case where neither heroes nor soldiers are available. NoSwitcheableHero and
        /// NoSwitcheableSoldier below cover each group on its own.
        /// </summary>
        public static TextObject NoSwitchableUnit => new TextObject("{=bl_no_switchable_unit}No switchable heroes or soldiers available.");

        public static TextObject SwitchEnemyTitle => new TextObject("{=bl_switch_enemy_title}Select Enemy Type to Switch");

        public static TextObject SwitchEnemyDetail => new TextObject("{=bl_switch_enemy_detail}Select the enemy soldier type you want to control.");

        public static TextObject NoSwitcheableEnemy => new TextObject("{=bl_no_switchable_enemy}No switchable enemies available.");

        public static TextObject SwitchEnemyKey => new TextObject("{=bl_switch_enemy_key}Switch Enemy Hotkey");

        public static TextObject NoSwitcheableHero => new TextObject("{=bl_no_switchable_hero}No switchable heroes available.");

        public static TextObject NoSwitcheableSoldier => new TextObject("{=bl_no_switchable_soldier}No switchable soldiers available.");

        /// <summary>
        /// Labels for the hotkey settings, one per switch kind: hero, soldier and enemy, the last
        /// being SwitchEnemyKey above.
        /// </summary>
        public static TextObject SwitchHeroKey => new TextObject("{=bl_switch_hero_key}Switch Hero Hotkey");

        public static TextObject SwitchSoldierKey => new TextObject("{=bl_switch_soldier_key}Switch Soldier Hotkey");

        public static TextObject SwitchSoldierName => new TextObject("{=bl_switch_soldier_name}Allow Switching to Soldiers");

        /// <summary>
        /// The hint ties the soldier-switch option to its own hotkey, which is separate from the
        /// hero hotkey.
        /// </summary>
        public static TextObject SwitchSoldierHint => new TextObject("{=bl_switch_soldier_hint}If enabled, use the separate 'Switch Soldier Hotkey' to control soldiers.");
    }
}
