/*
 * Picks a text replacer by locale id. GetReplacer builds the dictionary if the flag says it is not
 * installed. It then returns the registered replacer for the id, or a new WordReplacerDefault for
 * any other id.
 */
using System.Collections.Generic;
using Kingdee.BOS.MultiLang.Replacer;

namespace Kingdee.BOS.MultiLang.Core
{
    public static class ReplacerFactory
    {
        /// <summary>
        /// 各种语种的替换器
        /// </summary>
        private static Dictionary<string, IReplacer> ReplacerDict;

        /// <summary>
        /// 是否已经安装过替换器列表
        /// </summary>
        static bool IsInstalledList = false;

        /// <summary>
        /// 根据语种Id获取一个替换器
        /// </summary>
        /// <param name="localeId">语种ID</param>
        /// <returns>一个替换器</returns>
        public static IReplacer GetReplacer(string localeId)
        {
            //如果为没有安装替换器，就安装默认的替换器
            if (!IsInstalledList)
            {
                InstallReplacerDict();
            }

            if (ReplacerDict.ContainsKey(localeId))
            {
                return ReplacerDict[localeId];
            }
            else
            {
                // Example: "1033" returns the WordReplacer1033 held in the dictionary, while
                // "2052" or any other unregistered id gets a fresh default instance on each call.
                return new WordReplacerDefault(); //默认
            }
        }

        /// <summary>
        /// 安置替换器
        /// </summary>
        private static void InstallReplacerDict()
        {
            ReplacerDict = new Dictionary<string, IReplacer>();

            //英语
            ReplacerDict.Add("1033", new WordReplacer1033());
        }
    }
}
