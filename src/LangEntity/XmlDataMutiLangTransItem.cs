/*
 * Extends the interface word item with a model type id and a table name, leaving all locale value
 * handling to the base class.
 */
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.MultiLang.LangEntity
{
    /// <summary>
    /// XML数据词条, 继承自metadata词条
    /// </summary>
    public class XmlDataMutiLangTransItem : MetaDataMultiLangTransItem
    {
        public XmlDataMutiLangTransItem(LocaleValueItem item) : base(item)
        {

        }

        public int FModelTypeId { get; set; }

        public string FTableName { get; set; }
    }
}
