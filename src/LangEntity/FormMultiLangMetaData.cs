using Kingdee.BOS.Core.Metadata;
using System.Collections.Generic;

namespace Kingdee.BOS.MultiLang.LangEntity
{
    /// <summary>
    /// 表单多语言元数据
    /// </summary>
    public class FormMultiLangMetaData
    {
        /// <summary>
        /// A form's metadata together with the localized value items taken from it.
        /// </summary>
        public FormMetadata MetaData { set; get; }

        public List<LocaleValueItem> LocaleValueList { set; get; }
    }
}
