/*
 * Reads an object's words together with their translations for one locale pair. The variants for
 * forms, views and XML objects each pick a word bill and a translation bill and pass them to one
 * private query. Only the XML variant adds a model type condition.
 */
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.ServiceHelper
{
    /// <summary>
    /// 词条与翻译数据的读取
    /// </summary>
    public static class MulLangGetDataServiceHelper
    {
        public static DynamicObjectCollection GetTranlateItemData_ForMeta(Context ctx, string objectId, int sourceLocaleId, int destLocaleId, FilterParameter filterParameter)
        {
            return GetTranlateItemData(ctx, FormIdConst.BOS_LangFormWordBill, FormIdConst.BOS_LangFormTransBill, objectId, sourceLocaleId, destLocaleId, null, 0);
        }

        public static DynamicObjectCollection GetTranlateItemData_ForView(Context ctx, string objectId, int sourceLocaleId, int destLocaleId, FilterParameter filterParameter)
        {
            return GetTranlateItemData(ctx, "BOS_LangViewWordBill", "BOS_LangViewTransBill", objectId, sourceLocaleId, destLocaleId, null, 0);
        }

        public static DynamicObjectCollection GetTranlateItemData_ForXml(Context ctx, int modelTypeId, string objectId, int sourceLocaleId, int destLocaleId, FilterParameter filterParameter)
        {
            // This condition limits the words to the given model type. The other variants pass no
            // condition and 0, so @modelTypeId is sent but not named in their query.
            return GetTranlateItemData(ctx, "BOS_LangXmlWordBill", FormIdConst.BOS_LangXmlTransBill, objectId, sourceLocaleId, destLocaleId, " AND w.FMODELTYPEID = @modelTypeId", modelTypeId);
        }

        /// <summary>
        /// One row per stored word of the object in the source locale, with its translation in the
        /// destination locale; a word without a translation reads as untranslated and valid.
        /// </summary>
        private static DynamicObjectCollection GetTranlateItemData(Context ctx, string wordBill, string tranBill, string objectId, int sourceLocaleId, int destLocaleId, string moreFilter, int modelTypeId)
        {
            var wordType = CacheManagerHelper.GetFormMetaData(ctx, wordBill).BusinessInfo.GetDynamicObjectType();
            var tranTable = CacheManagerHelper.GetFormMetaData(ctx, tranBill).BusinessInfo.GetDynamicObjectType().TableName;
            // The word bill's primary key column, read from metadata, is both the returned id and
            // the key the translation joins on through FSOURCEENTRYID. The LEFT JOIN keeps words
            // that have no translation: COALESCE gives them document and validity status A and
            // invalider 0, while the value and date columns stay null. A word with several
            // matching translations appears once per translation.
            string sql = string.Format(@"SELECT w.{0} AS id, w.FWORDID AS fwordid, w.FSOURCEVALUE AS fsourcevalue, t.FSOURCEVALUE AS ftransourcevalue,
t.FDESTVALUE AS fdestvalue, COALESCE(t.FDOCUMENTSTATUS, 'A') AS fdocumentstatus, COALESCE(t.FINVALIDESTATUS, 'A') AS finvalidestatus,
t.FINVALIDEDATE AS finvalidedate, COALESCE(t.FINVALIDERID, 0) AS finvaliderid, t.FSUBMITDATE AS fsubmitdate
FROM {1} w LEFT JOIN {2} t ON t.FSOURCEENTRYID = w.{0} AND t.FSOURCELOCALEID = @sourceLocaleId AND t.FDESTLOCALEID = @destLocaleId
WHERE w.FOBJECTID = @objectId AND w.FLOCALEID = @sourceLocaleId{3}", wordType.PrimaryKey.ColumnName, wordType.TableName, tranTable, moreFilter);
            var paras = new List<SqlParam>
            {
                new SqlParam("@objectId", DbType.String, objectId),
                new SqlParam("@sourceLocaleId", DbType.Int32, sourceLocaleId),
                new SqlParam("@destLocaleId", DbType.Int32, destLocaleId),
                new SqlParam("@modelTypeId", DbType.Int32, modelTypeId)
            };
            return Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, paras.ToArray());
        }
    }
}
