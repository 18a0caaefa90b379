using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.Core
{
    /// <summary>
    /// 提供一个动态对象过滤方法，返回true表示符合条件
    /// </summary>
    public class AbstractDynamicObjectFilter
    {
        /// <summary>
        /// 根据条件筛选是否满足
        /// </summary>
        /// <param name="o">当前的单据数据</param>
        /// <returns>满足条件</returns>
        public virtual bool Filter(DynamicObject o) { return true; }
    }
}
