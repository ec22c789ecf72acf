using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// 所有日志文本常量
    /// 键名使用代码原本的变量名
    /// 多语言为代码硬编码
    /// 如果还有其他文本分类需要独立建立新的文件
    /// </summary>
    public static class LogTextConstants
    {
        /// <summary>
        /// 年龄缩短消息
        /// 日志说明：{heroName}英雄名称
        /// {dayNum}减少的天数
        /// {nowAge}当前年龄
        /// </summary>
        public static TextObject AgeMessage => new TextObject("{=jh_ageMessage}{heroName} is younger by {dayNum} days, age now is {nowAge} years old");

        /// <summary>
        /// 生命值增加消息
        /// 日志说明：{heroName}英雄名称
        /// {amount}增加的数量
        /// {heroMaxHitPoints}当前最大生命值
        /// </summary>
        public static TextObject HealthLimitMessage => new TextObject("{=jh_healthLimitMessage}{heroName}'s maximum health +{amount}, now {heroMaxHitPoints}");
        
        /// <summary>
        /// 金币增加消息
        /// 日志说明：{heroName}英雄名称
        /// {IncreaseGold}增加的数量
        /// </summary>
        public static TextObject GoldMessage => new TextObject("{=jh_goldMessage}{heroName} has received {IncreaseGold} Denars");
        
        /// <summary>
        /// 属性增加消息
        /// 日志说明：{heroName}英雄名称
        /// {amount}增加的数量
        /// </summary>
        public static TextObject AttributeMessage => new TextObject("{=jh_attributeMessage}{heroName} has gained +{amount} attribute point(s)");

        /// <summary>
        /// 焦点增加消息
        /// 日志说明：{heroName}英雄名称
        /// </summary>
        public static TextObject FocusMessage => new TextObject("{=jh_focusMessage}{heroName} gains one focus point");

        /// <summary>
        /// 箭矢数量增加消息
        /// 日志说明：{heroName}英雄名称
        /// </summary>
        public static TextObject ArrowLimitMessage => new TextObject("{=jh_arrowMessage}{heroName} arrow limit +1");

        /// <summary>
        /// 弩箭数量增加消息
        /// 日志说明：{heroName}英雄名称
        /// </summary>
        public static TextObject CrossBowLimitMessage => new TextObject("{=jh_crossMessage}{heroName} crossbow bolt limit +1");

        /// <summary>
        /// 投掷武器数量增加消息
        /// 日志说明：{heroName}英雄名称
        /// </summary>
        public static TextObject ThrowingLimitMessage => new TextObject("{=jh_throwingMessage}{heroName} throwing weapon limit +1");

        /// <summary>
        /// 马的生命值增加消息
        /// 日志说明：{heroName}英雄名称
        /// {heroMaxHitPoints}马匹生命值
        /// </summary>
        public static TextObject MountHealthLimitMessage => new TextObject("{=jh_MountHealthLimitMessage}{heroName}'s mount health limit has increased by 1, now it is {heroMaxHitPoints}");

        /// <summary>
        /// 影响力增加消息
        /// 日志说明：{clanName}家族名称
        /// {influence}影响力
        /// </summary>
        public static TextObject InfluenceMessage => new TextObject("{=jh_InfluenceMessage}{clanName}'s influence has increased by 1, now it is {influence}");

        /// <summary>
        /// 声望增加消息
        /// 日志说明：{clanName}家族名称
        /// {renown}名声
        /// </summary>
        public static TextObject RenownMessage => new TextObject("{=jh_RenownMessage}{clanName}'s renown has increased by 1, now it is {renown}");

        /// <summary>
        /// 装备增加消息
        /// 日志说明：{heroName}英雄名称
        /// {itemName}物品名称
        /// </summary>
        public static TextObject EquipmentMessage => new TextObject("{=jh_EquipmentMessage}{heroName} has equipped {itemName}");

        /// <summary>
        /// 克隆英雄消息
        /// 日志说明：{desiredCount}现有克隆上限
        /// {currentCount}现有克隆数量
        /// </summary>
        public static TextObject CloneMessage => new TextObject("{=jh_CloneMessage}Existing clone limit: {desiredCount}, current number of clones: {currentCount}, exceeded the limit!");
        
        /// <summary>
        /// 增加装备升级消息
        /// 日志说明：{hero_name}英雄名称
        /// {equipment_name}装备名称
        /// {level}装备升级LV
        /// </summary>
        public static TextObject EquipmentUpgradeMessage => new TextObject(
            "{=jh_BattleEquipmentUpgrade}{hero_name}'s {equipment_name} has been upgraded to lv{level} through slaying");
    }
}
