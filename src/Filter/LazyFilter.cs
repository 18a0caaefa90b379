/*
 * A filter that accepts every object, returning true whatever its contents.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.MultiLang.Core;
namespace Kingdee.BOS.MultiLang.Filter
{
    public class LazyFilter: AbstractDynamicObjectFilter
    {
        public override bool Filter(DynamicObject o)
        {
            return true;
        }
    }
}
