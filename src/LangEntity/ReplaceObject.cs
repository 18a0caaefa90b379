namespace Kingdee.BOS.MultiLang.LangEntity
{
    /// <summary>
    /// 定义替换的一组信息
    /// </summary>
    public class ReplaceObject
    {
        /// <summary>
        /// 源文本
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// 目标文本
        /// </summary>
        public string ReplaceText { get; set; }

        /// <summary>
        /// 是否大小写
        /// </summary>
        public bool IsMatchCase { get; set; }

        /// <summary>
        /// 是否全词匹配
        /// </summary>
        public bool IsMatchWhole { get; set; }
    }
}
