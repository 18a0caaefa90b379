/*
 * Routes metadata loading by model type. Type 760 loads a business flow version, 790 loads a
 * convert rule, and every other type goes to MetaDataServiceHelper.LoadByModelTypeId. Saving
 * always goes to MetaDataServiceHelper.Save, whatever the type.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.Core
{
    /// <summary>
    /// 获取运行时元数据的工厂类
    /// </summary>
    public class MetaDataServiceFactory
    {
        /// <summary>
        /// 获取运行时元数据
        /// </summary>
        /// <param name="ctx">当前的上下文</param>
        /// <param name="id">元数据标识</param>
        /// <param name="modelTypeId">元数据类型</param>
        /// <param name="bRuntime">是否包含版本号返回</param>
        /// <returns>元数据对象</returns>
        public static AbstractBusinessMetadata Load(Context ctx, string id, int modelTypeId, bool bRuntime = true)
        {
            // Example: Load(ctx, id, 790) returns the rule from
            // ConvertServiceHelper.GetConvertRule.
            switch (modelTypeId)
            {
                /* 业务流 */
                case 760:
                    return BusinessFlowServiceHelper.LoadFlowVersionMetadata(ctx, id);
                /* 转换规则 */
                case 790:
                    return ConvertServiceHelper.GetConvertRule(ctx, id);
                default:
                    // bRuntime is passed on only in this branch; the 760 and 790 branches ignore
                    // it.
                    return MetaDataServiceHelper.LoadByModelTypeId(ctx, id, modelTypeId, bRuntime);
            }
        }

        /// <summary>
        /// 保存元数据
        /// </summary>
        /// <param name="ctx">当前的上下文</param>
        /// <param name="metadata">元数据对象</param>
        public static void Save(Context ctx, AbstractBusinessMetadata metadata)
        {
            MetaDataServiceHelper.Save(ctx, metadata);
        }
    }
}
