/*
 * Base for the search entity types. It stores the context for subclasses and gives defaults of
 * empty strings and a null DType. Each subclass overrides these defaults to name its table,
 * caption and list form.
 */
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.MultiLang.LangEntity.SearchEntity
{
    public class SearchBaseObject
    {
        #region 属性设置方法
        /// <summary>
        /// Subclasses use CTX to load form metadata when DType is read.
        /// </summary>
        protected Context CTX;
        public SearchBaseObject(Context ctx)
        {
            CTX = ctx;
        }
        /// <summary>
        /// 搜素的词条列表在数据库中的表名
        /// </summary>
        public virtual string TableName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 显示在词条查找和替换窗口上的词条类型名称
        /// </summary>
        public virtual string Caption
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 显示的词条列表的元数据对象
        /// </summary>
        public virtual DynamicObjectType DType
        {
            get { return null; }
        }

        /// <summary>
        /// 显示的词条列表的表单ID
        /// </summary>
        public virtual string FormId
        {
            get { return string.Empty; }
        }
        #endregion
    }
}
