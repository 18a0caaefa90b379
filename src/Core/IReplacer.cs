namespace Kingdee.BOS.MultiLang.Core
{
    /// <summary>
    /// 文本替换接口
    /// </summary>
    public interface IReplacer
    {
        /// <summary>
        /// 是否匹配字符串
        /// </summary>
        /// <param name="input">要匹配的字符串</param>
        /// <param name="spattern">正则表达式</param>
        /// <param name="isIgnoreCase">是否忽略大小写</param>
        /// <returns>正则匹配结果</returns>
        bool IsMatch(string input, string spattern, bool isIgnoreCase);

        /// <summary>
        /// 替换字符
        /// </summary>
        /// <param name="input">要替换的字符串</param>
        /// <param name="spattern">正则表达式</param>
        /// <param name="replacement">要替换为的字符</param>
        /// <param name="isIgnoreCase">是否忽略大小写</param>
        /// <returns>替换结果</returns>
        string Replace(string input, string spattern, string replacement, bool isIgnoreCase);
    }
}
