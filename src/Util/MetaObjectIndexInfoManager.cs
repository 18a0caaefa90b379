/*
 * Keeps the index record for one metadata object and one source/destination locale pair. The
 * record holds the metadata version last processed and a translation status. MetaDataIndexObject
 * loads it lazily, and both the query result and the record stay cached for the life of the
 * instance; every save replaces the cached record with the saved one. GetMetaLangMapStatus
 * compares the stored version with the current metadata version, UpdateMetaLangIndexInfo creates
 * or updates the record, and UpdateTranslatedStatus changes only the status of an existing record.
 * For the BOS_LangXmlIndexBill form, the model type id is also used as a filter and stored.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.MultiLanguage;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Enu_MetaLangMapStatus = Kingdee.BOS.Core.Enums.BOSEnums.Enu_MetaLangMapStatus;
using Enu_MetaObjTransStatus = Kingdee.BOS.Core.Enums.BOSEnums.Enu_MetaObjTransStatus;

namespace Kingdee.BOS.MultiLang.Util {
    public class MetaObjectIndexInfoManager {
        private string _metaObjectId;
        private AbstractBusinessMetadata _UIMetaData;
        private Context _context;
        private DynamicObject _metaDataIndexObject;
        private Int32 SourceLocaleId;
        private Int32 DestLocaleID;
        /// <summary>
        /// Cached query result. Once it is non-null, GetIndexObjs never queries again.
        /// </summary>
        private DynamicObject[] _indexObjs;
        private readonly string _indexInfoFormId;
        private readonly int _modelTypeId;

        private DynamicObject[] GetIndexObjs(FormMetadata langIndexMetaData) {
            if (_indexObjs == null) {

                // Single quotes in the object id are doubled so the id stays inside the SQL
                // literal; ab'c becomes 'ab''c'.
                string filterString = string.Format("FOBJECTID='{0}' AND FSOURCELOCALEID={1} AND FDESTLOCALEID={2} "
                    , _metaObjectId?.Replace("'", "''")
                    , SourceLocaleId
                    , DestLocaleID
                    );

                // Only the XML index form is keyed by model type as well.
                if (_indexInfoFormId == FormIdConst.BOS_LangXmlIndexBill) {
                    filterString += $" AND FMODELTYPEID = {this._modelTypeId} ";
                }
                Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter parameter = new Kingdee.BOS.Core.SqlBuilder.QueryBuilderParemeter() {
                    FormId = this._indexInfoFormId,
                    BusinessInfo = langIndexMetaData.BusinessInfo,
                    FilterClauseWihtKey =   filterString
                };

                _indexObjs = BusinessDataServiceHelper.Load(_context, langIndexMetaData.BusinessInfo.GetDynamicObjectType(), parameter);
            }

            return _indexObjs;
        }

        public DynamicObject MetaDataIndexObject {
            get {
                // While no record exists this branch runs on every access, but GetIndexObjs
                // returns the cached empty result instead of querying again.
                if (_metaDataIndexObject == null) {
                    FormMetadata langIndexMetaData = CacheManagerHelper.GetFormMetaData(_context, _indexInfoFormId);

                    OperateOption operateOption = OperateOption.Create();
                    OperateOptionUtils.SetThrowExceptionWhenNotFind(operateOption, false);

                    DynamicObject[] objs = GetIndexObjs(langIndexMetaData);
                    if (objs.IsEmpty() == false) {
                        // If several rows match, only the first is used.
                        _metaDataIndexObject = objs.First();
                    }
                    return _metaDataIndexObject;
                }
                return _metaDataIndexObject;
            }
        }

        /// <summary>
        /// uiMetaData must be non-null because its Id is read at once. indexformid defaults to the
        /// form index bill, and modeltypeid matters only for the XML index form.
        /// </summary>
        public MetaObjectIndexInfoManager(Context ctx, AbstractBusinessMetadata uiMetaData, int srcLCID, int destLCID, string indexformid = null, int modeltypeid = 0) {
            this._context = ctx;
            this._UIMetaData = uiMetaData;
            this._metaObjectId = _UIMetaData.Id;

            this.SourceLocaleId = srcLCID;
            this.DestLocaleID = destLCID;
            this._indexInfoFormId = indexformid ?? FormIdConst.BOS_LangFormIndexBill;
            this._modelTypeId = modeltypeid;
        }

        public void UpdateMetaLangIndexInfo(bool hasWords = true) {
            DynamicObject langIndexObject = null;
            // A new record takes its Id from the metadata Id; an existing record gets its version
            // and modifier refreshed.
            if (MetaDataIndexObject == null) {
                FormMetadata langIndexMetaData = CacheManagerHelper.GetFormMetaData(_context, _indexInfoFormId);

                langIndexObject = new DynamicObject(langIndexMetaData.BusinessInfo.GetDynamicObjectType());
                langIndexObject["Id"] = _UIMetaData.Id;
                langIndexObject["Version"] = _UIMetaData.Version;
                langIndexObject["CreatorId_Id"] = _context.UserId;
                langIndexObject["CreateDate"] = DateTime.Now;

                langIndexObject["DESTLOCALEID"] = DestLocaleID;
                langIndexObject["SOURCELOCALEID"] = SourceLocaleId;
                if (_indexInfoFormId == FormIdConst.BOS_LangXmlIndexBill) {
                    langIndexObject["FModelTypeId"] = _modelTypeId;
                }
            }
            else {
                langIndexObject = MetaDataIndexObject;
                langIndexObject["Version"] = _UIMetaData.Version;
                langIndexObject["ModifierId_Id"] = _context.UserId;
                langIndexObject["ModifyDate"] = DateTime.Now;
            }
            // Status is forced to NoComparison only when hasWords is false. Otherwise a new record
            // keeps the form's default status and an existing record keeps its current one.
            if (hasWords == false) {
                langIndexObject["Status"] = (int) Enu_MetaObjTransStatus.NoComparison;
            }
            // The saved object replaces the cache, so later reads see the stored record without a
            // reload.
            _metaDataIndexObject = BusinessDataServiceHelper.Save(_context, langIndexObject);
        }

        public Enu_MetaLangMapStatus GetMetaLangMapStatus() {
            if (MetaDataIndexObject == null) {
                return Enu_MetaLangMapStatus.NoComparison;
            }
            // A null stored version becomes "", which equals the metadata version only when that
            // version is also "". A null metadata version always gives IsDifferentVersion.
            string currentVersion = MetaDataIndexObject[@"VERSION"] == null ? "" : MetaDataIndexObject[@"VERSION"].ToString();
            string uiversion = _UIMetaData.Version;

            if (currentVersion.Equals(uiversion)) {
                return Enu_MetaLangMapStatus.IsComparison;
            }
            return Enu_MetaLangMapStatus.IsDifferentVersion;
        }

        public void UpdateTranslatedStatus(Enu_MetaObjTransStatus status) {
            // The record must already exist, so UpdateMetaLangIndexInfo has to run first.
            if (MetaDataIndexObject == null) {
                throw new KDException("", ResManager.LoadKDString("元数据对象索引信息不存在!",
                        "002439030013948", SubSystemType.BASE));
            }

            MetaDataIndexObject["Status"] = (int) status;
            _metaDataIndexObject = BusinessDataServiceHelper.Save(_context, MetaDataIndexObject);
        }
    }
}
