/*
 * Copies translated words into the common word bank or the domain word bank. Both public methods
 * go through Commit. Commit checks each word's source text and locale pair against the bank table,
 * and for the domain bank also the top class and subsystem. It saves a new bank entry for each
 * word not yet present, and reports whether no word was skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.ServiceHelper
{
    /// <summary>
    /// 词库管理服务
    /// </summary>
    public static class LangWordManageServiceHelper
    {
        /// <summary>
        /// True when every word is added; a word whose source text the bank already holds for the
        /// same locale pair is not added again.
        /// </summary>
        public static bool CommitToCommonWordBank(Context ctx, List<DynamicObject> words, int sourcetype)
        {
            return Commit(ctx, FormIdConst.BOS_LangCommonWordsBill, words, sourcetype, null, null);
        }

        /// <summary>
        /// Works like the common bank, but a word counts as present only under the same top class
        /// and subsystem, and new entries carry both values.
        /// </summary>
        public static bool CommitToDomainWordBank(Context ctx, List<DynamicObject> words, int sourcetype, string topClassID, string subSystemID)
        {
            return Commit(ctx, FormIdConst.BOS_LangDomainWordsBill, words, sourcetype, topClassID, subSystemID);
        }

        private static bool Commit(Context ctx, string bankBill, List<DynamicObject> words, int sourcetype, string topClassID, string subSystemID)
        {
            var bankType = CacheManagerHelper.GetFormMetaData(ctx, bankBill).BusinessInfo.GetDynamicObjectType();
            // The extra domain conditions are chosen by the bill id, so only the domain word bank
            // uses them.
            bool isDomain = bankBill == FormIdConst.BOS_LangDomainWordsBill;
            bool allAdded = true;
            foreach (DynamicObject word in words)
            {
                string sql = string.Format("SELECT 1 FROM {0} WHERE FSOURCEVALUE = @sourceValue AND FSOURCELOCALEID = @sourceLocaleId AND FDESTLOCALEID = @destLocaleId{1}",
                    bankType.TableName, isDomain ? " AND FTOPCLASSID = @topClassId AND FSUBSYSTEMID = @subSystemId" : "");
                // The top class and subsystem parameters are sent every time, even when the
                // common-bank query does not name them.
                var exists = Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                    new SqlParam("@sourceValue", DbType.String, word["SourceValue"]),
                    new SqlParam("@sourceLocaleId", DbType.Int32, word["SourceLocaleId"]),
                    new SqlParam("@destLocaleId", DbType.Int32, word["DestLocaleId"]),
                    new SqlParam("@topClassId", DbType.String, topClassID),
                    new SqlParam("@subSystemId", DbType.String, subSystemID));
                // A word already in the bank is skipped but makes the result false; the remaining
                // words are still processed.
                if (exists.Count > 0)
                {
                    allAdded = false;
                    continue;
                }
                var bankWord = new DynamicObject(bankType);
                bankWord["SourceValue"] = word["SourceValue"];
                bankWord["DestValue"] = word["DestValue"];
                bankWord["SourceLocaleId"] = word["SourceLocaleId"];
                bankWord["DestLocaleId"] = word["DestLocaleId"];
                bankWord["SourceType"] = sourcetype;
                bankWord["CreatorId_Id"] = ctx.UserId;
                // Each new entry is stamped with the caller's user and the local time.
                bankWord["CreateDate"] = DateTime.Now;
                if (isDomain)
                {
                    bankWord["TopClassId"] = topClassID;
                    bankWord["SubSystemId"] = subSystemID;
                }
                // Each word is saved before the next one is checked, so a source text repeated
                // within the list is added once and then makes the result false.
                Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Save(ctx, bankWord);
            }
            return allAdded;
        }
    }
}
