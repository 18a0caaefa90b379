/*
 * Keeps the stored source-language word rows and translation rows for a metadata object in step
 * with incoming items, using two bill forms. These default to the form word and form translation
 * bills. The metadata of both forms is loaded lazily and cached per instance.
 * UpdateMetaLangWordsInfo saves new and changed words. UpdateMetaLangWordTranInfo adds
 * translations only for saved words that have no translation yet. Both build their queries from
 * the first item's object id and locales only, and the Get methods load stored rows by object and
 * locale filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.MultiLanguage;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Convert = System.Convert;

namespace Kingdee.BOS.MultiLang.Util {
    /// <summary>
    /// 元数据词条信息
    /// </summary>
    public class MetaObjectWordsInfoManager {
        private Context _context;
        private string _langWordBill, _langTranBill;
        private FormMetadata _wordMetaData, _tranMetaData;

        public MetaObjectWordsInfoManager(Context ctx, string langWordBill = null, string langTranBill = null) {
            _context = ctx;
            _langWordBill = langWordBill ?? FormIdConst.BOS_LangFormWordBill;
            _langTranBill = langTranBill ?? FormIdConst.BOS_LangFormTransBill;
        }

        /// <summary>
        /// Loaded through CacheManagerHelper on first access, then reused by every later call on
        /// this instance.
        /// </summary>
        public FormMetadata WordMetaData {
            get {
                if (_wordMetaData == null) {
                    _wordMetaData = CacheManagerHelper.GetFormMetaData(_context, _langWordBill);
                }
                return _wordMetaData;
            }
        }

        public FormMetadata TranMetaData {
            get {
                if (_tranMetaData == null) {
                    _tranMetaData = CacheManagerHelper.GetFormMetaData(_context, _langTranBill);
                }
                return _tranMetaData;
            }
        }

        /// <summary>
        /// Returns null for empty input or when nothing needs saving; otherwise it returns the rows
        /// as saved.
        /// </summary>
        public DynamicObject[] UpdateMetaLangWordsInfo(List<MetaDataMultiLangTransItem> multiLangWordList) {
            if (multiLangWordList == null || multiLangWordList.Count <= 0) {
                return null;
            }

            DynamicObject[] rets = null;

            FormMetadata langWordMetaData = WordMetaData;

            DynamicObjectCollection wordObjs = new DynamicObjectCollection(langWordMetaData.BusinessInfo.GetDynamicObjectType());

            DynamicObject langWord = null;
            // Stored words are looked up once, using only the first item's object id and source
            // locale.
            DynamicObject[] backwordObjs = GetMetaLangWordsInfo(multiLangWordList[0].ObjectId, multiLangWordList[0].SourceLocaleId);
            if (backwordObjs != null && backwordObjs.Length > 0) {
                foreach (var row in multiLangWordList) {
                    // Matching is a linear scan by WordID string per item. When several stored
                    // rows share a WordID, the first one wins.
                    langWord = backwordObjs.Where(p => p["WORDID"].ToString().Equals(row.WordID)).FirstOrDefault();
                    if (langWord != null) {
                        // An existing word is saved only if its text or version differs; stored
                        // "Save"/v1 against incoming "Save"/v2 rewrites both fields. This update
                        // happens even when the new text is blank, whereas new words with blank
                        // text are never created.
                        if (!langWord["SourceValue"].ToString().Equals(row.SourceValue) ||
                            !langWord["Version"].ToString().Equals(row.Version)) {
                            langWord["SourceValue"] = row.SourceValue;
                            langWord["Version"] = row.Version;
                            wordObjs.Add(langWord);
                        }
                    }
                    else if (!row.SourceValue.IsNullOrEmptyOrWhiteSpace()) {
                        wordObjs.Add(BuildNewWord(langWordMetaData, row));
                    }
                }
            }
            else {
                // With no stored words, every item with non-blank text becomes a new word.
                foreach (var row in multiLangWordList) {
                    if (row.SourceValue.IsNullOrEmptyOrWhiteSpace() == false) {
                        wordObjs.Add(BuildNewWord(langWordMetaData, row));
                    }
                }

            }

            // Nothing is saved when no word changed, and rets then stays null.
            if (wordObjs.Count > 0) {
                rets = BusinessDataServiceHelper.Save(_context, wordObjs.ToArray());
            }

            return rets;
        }

        public DynamicObject[] UpdateMetaLangWordTranInfo(List<MetaDataMultiLangTransItem> multiLangWordList) {
            // Unlike the word update, empty input here throws a KDException with a localized
            // message.
            if (multiLangWordList == null || multiLangWordList.Count <= 0) {
                throw new KDException("***",
                    ResManager.LoadKDString("词条数据为空！",
                        "002439030013951", SubSystemType.BASE));
            }

            DynamicObject[] rets = null;

            // Object and locales come from the first item only.
            string langSourceId = multiLangWordList[0].SourceLocaleId;
            string langDestId = multiLangWordList[0].DestLocaleId;
            string objectId = multiLangWordList[0].ObjectId;
            FormMetadata langTransMetaData = TranMetaData;

            string filterCondition = string.Format("FSOURCELOCALEID = {0}  AND FDESTLOCALEID= {1} AND FOBJECTID='{2}'"
                , langSourceId
                , langDestId
                , objectId?.Replace("'", "''"));
            DynamicObject[] objs = BusinessDataServiceHelper.Load(_context, langTransMetaData.BusinessInfo, null,
                OQLFilter.CreateHeadEntityFilter(filterCondition));

            DynamicObjectCollection transObjs = new DynamicObjectCollection(langTransMetaData.BusinessInfo.GetDynamicObjectType());


            if (objs != null && objs.Length > 0) {
                // Only items with a non-blank DestValue and a positive WordPK qualify. An item is
                // skipped when any stored translation has SourceEntryId equal to its WordPK, so
                // existing translations are never overwritten: WordPK 57 with a stored
                // SourceEntryId 57 adds nothing.
                foreach (var row in multiLangWordList.Where(p => !string.IsNullOrWhiteSpace(p.DestValue) && p.WordPK > 0)) {
                    if (objs.Where(p => p["SourceEntryId"].ToString().Equals(row.WordPK.ToString())).FirstOrDefault() == null) {
                        transObjs.Add(BuildNewTran(langTransMetaData, row));
                    }
                }
            }
            else {
                // With no stored translations, every qualifying item gets a new translation row.
                foreach (var row in multiLangWordList.Where(p => !string.IsNullOrWhiteSpace(p.DestValue) && p.WordPK > 0)) {
                    transObjs.Add(BuildNewTran(langTransMetaData, row));
                }

            }

            if (transObjs.Count > 0) {
                rets = BusinessDataServiceHelper.Save(_context, transObjs.ToArray());
            }

            return rets;
        }

        private DynamicObject BuildNewWord(FormMetadata wordMetaData, MetaDataMultiLangTransItem row) {
            DynamicObject words = new DynamicObject(wordMetaData.BusinessInfo.GetDynamicObjectType());

            words["WordID"] = row.WordID;
            words["SourceValue"] = row.SourceValue;
            // A word's locale is always the source locale.
            words["LocaleId"] = row.SourceLocaleId;
            words["ObjectId"] = row.ObjectId;
            words["Version"] = row.Version;
            words["CreatorId_Id"] = _context.UserId;
            words["CreateDate"] = DateTime.Now;

            // Model type and table name are set only for XML items, and only when the word form
            // defines ModelTypeId, so one builder serves both word forms.
            if (row is XmlDataMutiLangTransItem && words.DynamicObjectType.Properties.ContainsKey("ModelTypeId")) {
                var xrow = row as XmlDataMutiLangTransItem;
                words["ModelTypeId"] = xrow.FModelTypeId;
                words["TableName"] = xrow.FTableName;
            }

            return words;
        }

        private DynamicObject BuildNewTran(FormMetadata tranMetaData, MetaDataMultiLangTransItem row) {
            DynamicObject transObj = new DynamicObject(tranMetaData.BusinessInfo.GetDynamicObjectType());
            // BillNo and SourceEntryId both take the word key, which is what links a translation
            // back to its word and what the duplicate check compares.
            transObj["BillNo"] = row.WordPK;
            transObj["SourceEntryId"] = row.WordPK;
            transObj["ObjectId"] = row.ObjectId;
            transObj["Version"] = row.Version;
            transObj["SourceValue"] = row.SourceValue;
            transObj["DestValue"] = row.DestValue;
            transObj["TypeName"] = row.TypeName;
            transObj["PropertyName"] = row.PropertyName;
            transObj["SourceLocaleId"] = row.SourceLocaleId;
            transObj["DestLocaleId"] = row.DestLocaleId;
            transObj["DocumentStatus"] = "B";
            transObj["InvalideStatus"] = "A";

            // int.Parse throws on non-numeric locale ids. SourceValue must be non-null here or
            // ToString throws. With locale 1033, "Save As" counts 2; other locales count
            // characters.
            transObj["SourceWordCount"] =
                WordHelper.Instance.ComputeWordsCount(transObj["SourceValue"].ToString(),
                    int.Parse(row.SourceLocaleId));
            transObj["DESTWORDCOUNT"] = WordHelper.Instance.ComputeWordsCount(transObj["DestValue"].ToString(),
                int.Parse(row.DestLocaleId));

            // Creator, modifier and dates are fixed constants, not taken from _context as in
            // BuildNewWord.
            transObj["CreatorId_Id"] = "16394";
            transObj["CreateDate"] = new DateTime(1993, 8, 8);
            transObj["ModifierId_Id"] = "16394";
            transObj["ModifyDate"] = new DateTime(1993, 8, 8);

            return transObj;
        }

        public DynamicObject[] GetMetaLangWordsInfo(string objectId, string localeId) {
            FormMetadata langWordMetaData = WordMetaData;
            // localeId goes into the filter unquoted, so it must be numeric text; only objectId is
            // quoted and escaped.
            string filterCondition = string.Format("FOBJECTID = '{0}'  AND FLOCALEID= {1} "
                , objectId?.Replace("'", "''")
                , localeId);

            DynamicObject[] objs = BusinessDataServiceHelper.Load(_context, langWordMetaData.BusinessInfo, null,
                OQLFilter.CreateHeadEntityFilter(filterCondition));
            return objs;
        }

        public DynamicObject[] GetTranslatedWords(string objectId, string sourceLocaleId, string destLocaleId) {
            FormMetadata langTransMetaData = TranMetaData;
            string filterCondition = string.Format("FSOURCELOCALEID = {0}  AND FDESTLOCALEID= {1} AND FOBJECTID='{2}'"
                , sourceLocaleId
                , destLocaleId
                , objectId?.Replace("'", "''"));

            DynamicObject[] objs = BusinessDataServiceHelper.Load(_context, langTransMetaData.BusinessInfo, null,
                OQLFilter.CreateHeadEntityFilter(filterCondition));
            return objs;
        }

        /// <summary>
        /// XML translations are found through their words: the subquery selects source entry ids
        /// from t_bas_resxmldatawords with the given model type and object id.
        /// </summary>
        public DynamicObject[] GetXmlTranslatedWords(string objectId, string sourceLocaleId, string destLocaleId, int modeltypeid) {
            FormMetadata langTransMetaData = TranMetaData;
            string filterCondition = string.Format("FSOURCELOCALEID = {0}  AND FDESTLOCALEID= {1} " +
"\r\nAND  FSOURCEENTRYID IN (select FSOURCEENTRYID from t_bas_resxmldatawords where FMODELTYPEID = {2} and FOBJECTID = '{3}') "
                , sourceLocaleId
                , destLocaleId
                , modeltypeid
                , objectId?.Replace("'", "''"));

            DynamicObject[] objs = BusinessDataServiceHelper.Load(_context, langTransMetaData.BusinessInfo, null,
                OQLFilter.CreateHeadEntityFilter(filterCondition));
            return objs;
        }
    }
}
