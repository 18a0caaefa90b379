using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using System;


namespace Kingdee.BOS.MultiLang.LangEntity
{
    /// <summary>
    /// 多语言翻译工具中的界面词条类
    /// </summary>
    public class MetaDataMultiLangTransItem
    {

        /// <summary>
        /// New items start valid and untranslated: InValidStatus and DocumentStatus "A", the same
        /// code as BillStatus.Normal.
        /// </summary>
        public MetaDataMultiLangTransItem(LocaleValueItem item)
        {
            LocaleValueItem = item;
            InValidStatus = @"A";
            DocumentStatus = @"A";
        }

        /// <summary>
        /// 判断是否为界面元数据的名称词条
        /// </summary>
        public bool IsFormNameItem()
        {
            // True only for the Name property of a Form entity, which is the form's own caption.
            return LocaleValueItem.DataEntity is Form &&
                 LocaleValueItem.Property.Name == "Name";
        }

        /// <summary>
        /// 界面词条单据体主键
        /// </summary>
        public Int32 ID { get; set; }

        /// <summary>
        /// 当前词条所属的多语言元数据Item
        /// </summary>
        private LocaleValueItem LocaleValueItem { set; get; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public String TypeName { set; get; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public String PropertyName { set; get; }

        /// <summary>
        /// 失效状态
        /// </summary>
        public Object InValidStatus { set; get; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public Object InValidDate { set; get; }

        /// <summary>
        /// 失效人
        /// </summary>
        public Object InValiderId { set; get; }

        /// <summary>
        /// 提交日期
        /// </summary>
        public Object SubmitDate { set; get; }

        /// <summary>
        /// 获取源语言的值
        /// </summary>
        public String SourceValue { get; set; }

        /// <summary>
        /// 获取当前的值
        /// </summary>
        public String TranSourceValue { get; set; }

        private string destValue;

        /// <summary>
        /// 获取目标语言的值，设置时同步写入元数据的多语言值
        /// </summary>
        public String DestValue
        {
            get
            {
                return destValue;
            }
            // Setting DestValue also writes the value into the metadata's LocaleValue for the
            // target locale, so DestLocaleId must be set first and be numeric, or int.Parse
            // throws.
            set
            {
                // The write is skipped only when the stored value is non-blank and equal to the
                // new one; a blank stored value is always overwritten.
                if (string.IsNullOrWhiteSpace(destValue) || (!destValue.Equals(value)))
                {
                    destValue = value;
                    // Assumes the property holds a LocaleValue; anything else gives null and the
                    // indexer throws.
                    LocaleValue localeValues = LocaleValueItem.Property.GetValue(LocaleValueItem.DataEntity) as LocaleValue;
                    localeValues[int.Parse(DestLocaleId)] = value;
                }
            }
        }

        /// <summary>
        /// 单据状态
        /// A - 正常；B - 禁用；C - 已审核
        /// </summary>
        public object DocumentStatus { set; get; }

        /// <summary>
        /// 词条唯一标识
        /// </summary>
        public String WordID { set; get; }

        /// <summary>
        /// 词条主键
        /// </summary>
        public int WordPK { set; get; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public String ObjectId { set; get; }

        /// <summary>
        /// 元数据版本
        /// </summary>
        public String Version { set; get; }

        /// <summary>
        /// 获取源语言区域ID
        /// </summary>
        public String SourceLocaleId { set; get; }

        /// <summary>
        /// 获取目标语言区域ID
        /// </summary>
        public String DestLocaleId { set; get; }
    }
}
