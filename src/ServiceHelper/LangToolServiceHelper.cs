/*
 * Runs SQL for the translation tool. The first method marks the translations of given words with a
 * validity status, the second rewrites the stored version of a metadata object, and the third
 * finds which target databases of the matching translation solutions hold an object. Table names
 * come from cached bill metadata or from LangToolUtil's model-type map, and all values go in as
 * SQL parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.MultiLang.Const;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Util;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace Kingdee.BOS.MultiLang.ServiceHelper
{
    /// <summary>
    /// 翻译工具服务
    /// </summary>
    public static class LangToolServiceHelper
    {
        /// <summary>
        /// 表单元数据表
        /// </summary>
        private const string FormMetadataTable = "T_META_FORM";

        /// <summary>
        /// Sets the status of the translations of the given words; XmlAPIReplace names the XML
        /// translations, any other type those of forms. recordInvalider stamps the user and time.
        /// </summary>
        public static int UpdateWordItemStatus(Context ctx, ResSourceType resType, List<int> wordIds, char status, bool recordInvalider)
        {
            // Example: XmlAPIReplace updates the XML translation table, while Page, View or any
            // other type updates the form translation table.
            string tranBill = resType == ResSourceType.XmlAPIReplace ? FormIdConst.BOS_LangXmlTransBill : FormIdConst.BOS_LangFormTransBill;
            string tranTable = CacheManagerHelper.GetFormMetaData(ctx, tranBill).BusinessInfo.GetDynamicObjectType().TableName;
            // One parameter per word id, named @id0, @id1 and so on; with ids {5, 9} the clause
            // becomes FSOURCEENTRYID IN (@id0, @id1).
            var paras = wordIds.Select((id, i) => new SqlParam("@id" + i, DbType.Int32, id)).ToList();
            paras.Add(new SqlParam("@status", DbType.String, status.ToString()));
            paras.Add(new SqlParam("@userId", DbType.Int64, recordInvalider ? ctx.UserId : 0));
            // Without recordInvalider the user id written is 0 and the date value is null, so any
            // earlier stamp is overwritten rather than kept.
            paras.Add(new SqlParam("@date", DbType.DateTime, recordInvalider ? (object)DateTime.Now : null));
            string sql = string.Format("UPDATE {0} SET FINVALIDESTATUS = @status, FINVALIDERID = @userId, FINVALIDEDATE = @date WHERE FSOURCEENTRYID IN ({1})",
                tranTable, string.Join(", ", paras.Take(wordIds.Count).Select(p => p.Name)));
            return Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(ctx, sql, paras);
        }

        /// <summary>
        /// Puts the stored version of the metadata object back to the given one.
        /// </summary>
        public static void UpdateMedadataVersion(Context ctx, string objectId, string version, int modelTypeId = 0)
        {
            string table;
            // A model type id missing from the map falls back to the form metadata table. This
            // includes the default 0, unless the map holds it.
            if (!LangToolUtil.GetModelTypeTables().TryGetValue(modelTypeId, out table))
            {
                table = FormMetadataTable;
            }
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(ctx, string.Format("UPDATE {0} SET FVERSION = @version WHERE FID = @id", table),
                new List<SqlParam> { new SqlParam("@version", DbType.String, version), new SqlParam("@id", DbType.String, objectId) });
        }

        /// <summary>
        /// One context per target database of the translation solution of the locale pair that
        /// holds the object: a form, or the model type's object.
        /// </summary>
        public static List<Context> GetSolutionDbContextsBylId(Context ctx, ResSourceType resType, int modelTypeId, string objectId, int sourceLocaleId, int destLocaleId, bool isForm)
        {
            // Every solution row for the locale pair is a candidate, and its FDBID names the
            // target database.
            var rows = Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(ctx,
                string.Format("SELECT FDBID, FDATACENTERNAME FROM {0} WHERE FSOURCELOCALEID = @sourceLocaleId AND FDESTLOCALEID = @destLocaleId", DbConst.ResTranSolutionTable),
                null, null, CommandType.Text,
                new SqlParam("@sourceLocaleId", DbType.Int32, sourceLocaleId), new SqlParam("@destLocaleId", DbType.Int32, destLocaleId));
            var contexts = new List<Context>();
            foreach (var row in rows)
            {
                Context dbCtx = (Context)ObjectUtils.CreateCopy(ctx);
                dbCtx.DBId = row["FDBID"].ToString();
                dbCtx.DataCenterName = LangToolUtil.ToSafeString(row["FDATACENTERNAME"]);
                // New lists are made so that dbCtx holds its own language lists rather than the
                // list objects of ctx.
                dbCtx.UseLanguages = new List<LanguageInfo>(ctx.UseLanguages);
                dbCtx.SysLanguages = new List<LanguageInfo>(ctx.SysLanguages);
                // A form is loaded through the form metadata service and any other object through
                // the factory for its model type. A database where the load gives null is left
                // out, so the result can be empty.
                var metadata = isForm ? Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(dbCtx, objectId, true)
                    : MetaDataServiceFactory.Load(dbCtx, objectId, modelTypeId, true);
                if (metadata != null)
                {
                    contexts.Add(dbCtx);
                }
            }
            return contexts;
        }
    }
}
