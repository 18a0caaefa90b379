/*
 * Pairs a business metadata object with a list of locale value items; both are plain settable
 * properties.
 */
using Kingdee.BOS.Core.Metadata;
using System.Collections.Generic;

namespace Kingdee.BOS.MultiLang.Core
{
    /// <summary>
    /// Xml数据集
    /// </summary>
    public class MultiLangXmlDataList
    {
        public AbstractBusinessMetadata XmlData { set; get; }

        public List<LocaleValueItem> LocaleValueList { set; get; }
    }
}
