using TaleWorlds.Localization;

namespace BloodLust.constants
{
    /// <summary>
    /// 所有错误提示文本常量
    /// 风格：简洁有效，避免过于复杂
    /// 日志也尽量提示有用的信息
    /// 键名使用代码原本的变量名
    /// 多语言为代码硬编码，建议使用英文
    /// 如果还有其他文本分类需要独立建立新的文件
    /// </summary>
    public static class ErrorTextConstants
    {
        /// <summary>
        /// GetCharacterPerkString() 方法的错误日志,报错截图以便修正错误
        /// </summary>
        public static string PerkErrorMessage =>
            new TextObject("{=bloodlust_error001}Allocation of perk errored, specific information:")
                .ToString();
        /// <summary>
        /// 属性分配错误日志，便于看到报错点
        /// </summary>
        public static string AttributeErrorMessage =>
            new TextObject("{=bloodlust_error002}Error in attribute assignment, details:")
                .ToString();
        /// <summary>
        /// 删除克隆错误消息
        /// </summary>
        public static string CloneDeleteErrorMessage =>
            new TextObject("{=bloodlust_error003}Error occurred while deleting clone! Error message:")
                .ToString();
    }
}
