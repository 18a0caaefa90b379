using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.MultiLang.Util;

namespace Kingdee.BOS.MultiLang.ServiceHelper
{
    /// <summary>
    /// 翻译对象范围服务
    /// </summary>
    public static class LangPermissionServiceHelper
    {
        /// <summary>
        /// The ids of the objects of one model type in the given database.
        /// </summary>
        public static List<string> GetModelTypeAllObjsForDbs(Context mlCtx, Context dbCtx, int modelTypeId)
        {
            string sql = string.Format("SELECT FID FROM {0} ORDER BY FID", LangToolUtil.GetModelTypeTables()[modelTypeId]);
            return Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(dbCtx, sql).Select(r => r["FID"].ToString()).ToList();
        }
    }
}
