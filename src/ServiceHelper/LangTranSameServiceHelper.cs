/*
 * Finds translations that can be reused for an object by matching the form translation table
 * against the source texts of that object's words.
 */
using System.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.ServiceHelper
{
    /// <summary>
    /// 相同词条的翻译
    /// </summary>
    public static class LangTranSameServiceHelper
    {
        /// <summary>
        /// Translated, valid entries of the locale pair whose source text is that of a word of the
        /// object, so they can lend their translation to its entries.
        /// </summary>
        public static DynamicObjectCollection GetTranlateSameData_ForMeta(Context ctx, string objectId, int sourceLocaleId, int destLocaleId, FilterParameter filterParameter)
        {
            string wordTable = CacheManagerHelper.GetFormMetaData(ctx, FormIdConst.BOS_LangFormWordBill).BusinessInfo.GetDynamicObjectType().TableName;
            string tranTable = CacheManagerHelper.GetFormMetaData(ctx, FormIdConst.BOS_LangFormTransBill).BusinessInfo.GetDynamicObjectType().TableName;
            // A row qualifies when it matches the locale pair, has document status B or C,
            // validity A and a non-empty translation, and its source text equals that of a word
            // the object has in the source locale. Matching is by text, so translations made for
            // other objects are returned, and one text can appear in several rows. ModifierId
            // comes back as NULL next to the id column.
            string sql = string.Format(@"SELECT t.FSOURCEVALUE AS SourceValue, t.FDESTVALUE AS DestValue, t.FMODIFIERID AS ModifierId_Id, NULL AS ModifierId, t.FMODIFYDATE AS ModifyDate
FROM {0} t WHERE t.FSOURCELOCALEID = @sourceLocaleId AND t.FDESTLOCALEID = @destLocaleId AND t.FDOCUMENTSTATUS IN ('B', 'C') AND t.FINVALIDESTATUS = 'A'
AND t.FDESTVALUE <> '' AND t.FSOURCEVALUE IN (SELECT w.FSOURCEVALUE FROM {1} w WHERE w.FOBJECTID = @objectId AND w.FLOCALEID = @sourceLocaleId)", tranTable, wordTable);
            return Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@objectId", DbType.String, objectId),
                new SqlParam("@sourceLocaleId", DbType.Int32, sourceLocaleId),
                new SqlParam("@destLocaleId", DbType.Int32, destLocaleId));
        }
    }
}
