/*
 * Loads a form's metadata object, collects its localizable text values for one source and one
 * destination locale, and turns them into translation items keyed by word id. The metadata and its
 * locale value list load lazily through MetaContext on first access; the index and word managers
 * are built lazily on CTX and read that same metadata. GetMetaDataMultiLangTransItems rebuilds the
 * shared _MultiLangWordTransList, optionally merging stored database rows and invalidating stored
 * words that are gone. SyncMultiLangWordList then writes index, word and mapping records from that
 * dictionary, depending on the index status. SaveTranslatedMetaData writes the edited metadata
 * back and updates its version record.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.ElementMetadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.FormValidationElement;
using Kingdee.BOS.Core.Metadata.StatusElement;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.Core;

using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.ServiceHelper;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using static Kingdee.BOS.Core.Enums.BOSEnums;
using static Kingdee.BOS.Lang.Enum.LangEnums;

namespace Kingdee.BOS.MultiLang.Proxy
{
    public class MultiLangXmlProxy 
    {
        /// <summary>
        /// Cache for the loaded metadata and its locale value items; it stays null until the
        /// MultiLangXmlDataList getter first runs.
        /// </summary>
        private MultiLangXmlDataList _multiLangXmlDataList;
        /// <summary>
        /// Translation items keyed by WordID, shared by the build, sync, status and UpdateWordPK
        /// paths; it stays null until BuildWordAndTransList runs.
        /// </summary>
        private Dictionary<string, MetaDataMultiLangTransItem> _MultiLangWordTransList;
        protected LangToolContext LangContext;

        /// <summary>
        /// CTX serves the index and word managers and the database queries, while MetaContext is
        /// used only to load and save the metadata object.
        /// </summary>
        protected Context CTX;
        protected Context MetaContext;

        protected MetaObjectIndexInfoManager _indexManager;
        protected MetaObjectWordsInfoManager _wordsManager;

        /// <summary>
        /// The getter loads on first use and parses both locale ids with int.Parse, so a
        /// non-numeric id throws; the setter lets a caller supply the data and skip that load.
        /// </summary>
        public MultiLangXmlDataList MultiLangXmlDataList
        {
            get
            {
                if (_multiLangXmlDataList == null)
                {
                    _multiLangXmlDataList =
                        GetMultiLangXmlDataList(MetaContext, LangContext.FormID, int.Parse(LangContext.SourceLocaleID), int.Parse(LangContext.DestLocaleID));
                } 
                return _multiLangXmlDataList;
            }
            set
            {
                _multiLangXmlDataList = value;
            }
        }

        /// <summary>
        /// Built on first use from GetToTranslateMetaData, so touching IndexManager also forces the
        /// metadata to load if it has not yet.
        /// </summary>
        protected MetaObjectIndexInfoManager IndexManager
        {
            get
            {
                if (_indexManager == null)
                {
                    _indexManager = new MetaObjectIndexInfoManager(CTX,
                        GetToTranslateMetaData(), int.Parse(LangContext.SourceLocaleID),
                        int.Parse(LangContext.DestLocaleID), FormIdConst.BOS_LangXmlIndexBill, ModelTypeId);
                }
                return _indexManager;
            }
            set
            {
                _indexManager = value;
            }
        }
        /// <summary>
        /// Created once with fixed word and translation bill ids and then reused; it has no setter.
        /// </summary>
        protected MetaObjectWordsInfoManager WordsManager
        {
            get
            {
                if (_wordsManager == null)
                {
                    _wordsManager = new MetaObjectWordsInfoManager(CTX, "BOS_LangXmlWordBill", "BOS_LangXmlTransBill");
                }
                return _wordsManager;
            }
        }

        /// <summary>
        /// 元数据类型
        /// </summary>
        public int ModelTypeId { get; set; }
        public string TableName { get; set; }

        /// <summary>
        /// modelTypeId must be a key of LangToolUtil.GetModelTypeTables(), or the dictionary lookup
        /// for TableName throws.
        /// </summary>
        public MultiLangXmlProxy(Context ctx, LangToolContext context, Context metaContext, int  modelTypeId)
        {
            CTX = ctx;
            LangContext = context;
            MetaContext = metaContext;
            InvalidateDeleteWordOpen = false;
            ModelTypeId = modelTypeId;
            Dictionary<int, string> tableNames = LangToolUtil.GetModelTypeTables();
            TableName = tableNames[modelTypeId];
        }               

        //是否开启作废已删除词条
        public bool InvalidateDeleteWordOpen { get; set; }

        /// <summary>
        /// Reading XmlData goes through the lazy property, so the first call loads the metadata
        /// from MetaContext.
        /// </summary>
        public AbstractBusinessMetadata GetToTranslateMetaData()
        {
            return MultiLangXmlDataList.XmlData;
        }

        /// <summary>
        /// The version is read before saving so that UpdateMedadataVersion receives the value the
        /// object had when loaded; any failure is rethrown as a KDException carrying only the
        /// message.
        /// </summary>
        public bool SaveTranslatedMetaData()
        {
            string oldVersion = MultiLangXmlDataList.XmlData.Version;

            try
            {
                MultiLangXmlDataList.XmlData.OldId = LangContext.FormID;
                MetaDataServiceFactory.Save(MetaContext, MultiLangXmlDataList.XmlData);
                LangToolServiceHelper.UpdateMedadataVersion(MetaContext, LangContext.FormID, oldVersion, MultiLangXmlDataList.XmlData.ModelTypeId);
                return true;
            }
            catch (Exception ex)
            {
                throw new KDException("", ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the dictionary on every call; needBuildWords comes back true only when
        /// mapWithDB finds a non-blank item with no stored row.
        /// </summary>
        public Dictionary<string, MetaDataMultiLangTransItem> GetMetaDataMultiLangTransItems(out bool needBuildWords, bool mapWithDB = false, FilterParameter filterParameter = null)
        {
            BuildWordAndTransList(out needBuildWords, mapWithDB, filterParameter);
            return _MultiLangWordTransList;
        }

        /// <summary>
        /// 单据版本一致，直接读取已经存在的简繁转换后的词条，词条有变化或者元数据结构变化需要重新同步
        /// </summary>
        /// <param name="updateTransStatus">是否同时更新翻译状态，如果为true的话需要确保所有的词条已经是处理过有翻译状态的</param>
        /// <param name="forceToSync">是否强制同步词条</param>
        /// <param name="autotranslate">是否同时更新词条的对照信息</param>
        public void SyncMultiLangWordList(bool updateTransStatus = false, bool forceToSync = false, bool autotranslate = false)
        {
            // forceToSync turns Synchronized into Changed so the sync still runs; only
            // UnAnalysized and Changed do any work, and every other status falls to the default
            // branch and does nothing.
            Enu_MetaLangMapStatus metaStatus = IndexManager.GetMetaLangMapStatus();
            if (forceToSync && metaStatus == Enu_MetaLangMapStatus.Synchronized)
            {
                metaStatus = Enu_MetaLangMapStatus.Changed;
            }
            switch (metaStatus)
            {
                case Enu_MetaLangMapStatus.UnAnalysized:
                case Enu_MetaLangMapStatus.Changed:
                    // When nothing has been built yet, the list is built without database mapping,
                    // so every item keeps WordPK 0 and no stored status fields.
                    if (ListUtils.IsEmpty(_MultiLangWordTransList))
                    {
                        GetMetaDataMultiLangTransItems(out bool needBuildWords, false);
                    }
                    //如果仍然为空，直接返回
                    if (ListUtils.IsEmpty(_MultiLangWordTransList))
                    {
                        return;
                    }

                    try
                    {
                        //新值比对旧值优化                       
                        List<MetaDataMultiLangTransItem> wordItems= LangToolUtil.GetUpdateTranslatedWords(_MultiLangWordTransList.Values.ToList());
                        //首先处理语言类型表，确定词条是否为空
                        IndexManager.UpdateMetaLangIndexInfo(wordItems.Count > 0);

                        //然后处理词条表，更新词条;词条中的源文本为空，词条仍然插入；采集到外部后会通过过滤；如果插入是空白字符串，查询的时候不会找到该词条，会导致后续重复插入
                        WordsManager.UpdateMetaLangWordsInfo(wordItems);

                        // The words are reloaded after the update so that their database ids can
                        // be copied into the items before the mapping table is written.
                        if (autotranslate)
                        {
                            var words = WordsManager.GetMetaLangWordsInfo(LangContext.FormID, LangContext.SourceLocaleID);   // 此处必须使用LangFormID, 因为date可能是旧数据版本，date的ID:date.Id可能和LangFormID不同
                            UpdateWordPK(words);

                            //最后更新对照表
                            WordsManager.UpdateMetaLangWordTranInfo(_MultiLangWordTransList.Values.ToList());
                        }
                    }
                    catch 
                    {
                        throw;
                    }
                    // The status is computed over the whole dictionary, not just the changed
                    // wordItems.
                    if (updateTransStatus)
                    {
                        Enu_MetaObjTransStatus status = LangToolUtil.GetTranslatedStatus(_MultiLangWordTransList.Values.ToList(), true);
                        IndexManager.UpdateTranslatedStatus(status);
                    }
                    break;
                default:
                    break;
            }
        }

        public void UpdateTranslatedStatus(Enu_MetaObjTransStatus status)
        {
            IndexManager.UpdateTranslatedStatus(status);
        }
        /// <summary>
        /// This method relies on _MultiLangWordTransList having been built first, because its count
        /// decides how the missing index record is created.
        /// </summary>
        public bool ExistTranslatedStatus()
        {
            if (IndexManager.MetaDataIndexObject == null)
            {
                IndexManager.UpdateMetaLangIndexInfo(_MultiLangWordTransList.Count > 0);
            }
            return IndexManager.MetaDataIndexObject != null;
        }

        /// <summary>
        /// Passes ModelTypeId so the query is limited to words of this metadata type.
        /// </summary>
        public DynamicObject[] GetTranslatedWords(string objectId, string sourceLocaleId, string destLocaleId)
        {
            return WordsManager.GetXmlTranslatedWords(objectId, sourceLocaleId, destLocaleId, ModelTypeId);
        }


        /// <summary>
        /// The empty list is filled by the item builder inside GetMetaDataObject and then kept as
        /// LocaleValueList beside the metadata it points into.
        /// </summary>
        private MultiLangXmlDataList GetMultiLangXmlDataList(Context ctx, string formID, int sourceLocaleID, int destLocaleID)
        {
            MultiLangXmlDataList multiLangXmlData = new MultiLangXmlDataList();
            List<LocaleValueItem> list = new List<LocaleValueItem>();
            multiLangXmlData.XmlData = GetMetaDataObject(ctx, formID, list, sourceLocaleID, destLocaleID);
            multiLangXmlData.LocaleValueList = list;

            return multiLangXmlData;
        }
        /// <summary>
        /// Loads the object and, when BaseObjectId is not blank, its base object too. The builder
        /// receives both objects, with the base null when there is none, and adds its locale items
        /// to the caller's list. The first domain model returned for the object's model type drives
        /// the binder.
        /// </summary>
        private AbstractBusinessMetadata GetMetaDataObject(Context ctx, string formID, List<LocaleValueItem> list, int sourceLocaleID, int destLocaleID)
        {
            AbstractBusinessMetadata Xmldata = MetaDataServiceFactory.Load(ctx, formID, ModelTypeId, true);
            AbstractBusinessMetadata BaseXmlData = null;

            if (!string.IsNullOrWhiteSpace(Xmldata.BaseObjectId))
            {
                //加载元数据继承的基类元数据表单
                BaseXmlData = MetaDataServiceFactory.Load(ctx, Xmldata.BaseObjectId, ModelTypeId, true);
            }

            
            var modelTypeIds = new List<int>() { Xmldata.ModelTypeId };
            DomainModel element = MetaDataServiceHelper.GetDomainModelList(ctx, modelTypeIds)[0];
            var builder = new MultiLangItemBuilder(list, new DomainModleDcxmlBinder(element));
            builder.SourceLocaleId = sourceLocaleID;
            builder.DestLocaleId = destLocaleID;
            builder.BuilderResouces(Xmldata, BaseXmlData);

            return Xmldata;
        }
        /// <summary>
        /// Each LocaleValueItem becomes one translation item unless it is skipped; with mapWithDB,
        /// stored rows add ids, status and values, and unmatched stored words may be invalidated
        /// afterwards.
        /// </summary>
        private void BuildWordAndTransList(out bool needBuildWords, bool mapWithDB, FilterParameter filterParameter)
        {
            needBuildWords = false;
            CheckFormMultiLangMetaData();
            DynamicObjectCollection dataCollection = null;
            if (mapWithDB)
            {
                dataCollection = MulLangGetDataServiceHelper.GetTranlateItemData_ForXml(CTX, ModelTypeId, LangContext.FormID, int.Parse(LangContext.SourceLocaleID), int.Parse(LangContext.DestLocaleID), filterParameter);
            }

            // A new dictionary is made on every call, so items and WordPK values from an earlier
            // build are dropped.
            _MultiLangWordTransList = new Dictionary<string, MetaDataMultiLangTransItem>();
            foreach (LocaleValueItem p in MultiLangXmlDataList.LocaleValueList)
            {
                // The item's property is read off its entity as a LocaleValue, then indexed by the
                // numeric source and destination locale ids.
                LocaleValue sourceValue = (LocaleValue)p.Property.GetValue(p.DataEntity);

                var sourceItemValue = sourceValue[int.Parse(LangContext.SourceLocaleID)];
                var destItemValue = sourceValue[int.Parse(LangContext.DestLocaleID)];

                //如果待翻译的是中文，但是中文不需要翻译
                if (LangContext.SourceLocaleID == "2052" && !CheckTranslatability(sourceItemValue))
                {
                    // A destination value that is non-empty and differs is overwritten in the
                    // in-memory metadata only, so it persists only if SaveTranslatedMetaData is
                    // called later. For example, source "123" and destination "abc" leave the
                    // destination as "123", and no item is created.
                    if (!string.IsNullOrWhiteSpace(destItemValue) && destItemValue != sourceItemValue)
                    {
                        //如果目标语言上多语言元素有翻译值，先清空翻译值为源语言值
                        sourceValue[int.Parse(LangContext.DestLocaleID)] = sourceItemValue;
                    }
                    continue;
                }

                // WordPK 0 marks an item that has no matching database row yet; it is replaced
                // below when one is found.
                XmlDataMutiLangTransItem tempTranItem = new XmlDataMutiLangTransItem(p)
                {
                    WordPK = 0,
                    WordID = GetWordId(p),
                    TypeName = GetResTypeName(p.DataEntity),
                    PropertyName = p.Property.Name,
                    SourceLocaleId = LangContext.SourceLocaleID,
                    DestLocaleId = LangContext.DestLocaleID,
                    SourceValue = sourceItemValue,
                    DestValue = destItemValue,
                    ObjectId = MultiLangXmlDataList.XmlData.Id,
                    Version = MultiLangXmlDataList.XmlData.Version,
                };

                tempTranItem.FModelTypeId = ModelTypeId;
                tempTranItem.FTableName = TableName;
                //对于已经存储在数据库中的词条，从数据库中读取基本属性信息
                if (mapWithDB)
                {
                    // The first stored row whose fwordid matches the WordID, ignoring case, is
                    // used.
                    var tempWord = dataCollection.FirstOrDefault(q => q["fwordid"].ToString().EqualsIgnoreCase(tempTranItem.WordID));
                    if (tempWord == null)
                    {
                        //对于等于却没有同步到数据库的词条则直接同步入库
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(tempTranItem.SourceValue))
                        {
                            needBuildWords = true;
                        }
                    }
                    else
                    {
                        int id = int.Parse(tempWord["id"].ToString());
                        tempTranItem.WordPK = id;

                        tempTranItem.InValidStatus = tempWord["finvalidestatus"];
                        tempTranItem.InValidDate = tempWord["finvalidedate"];
                        tempTranItem.InValiderId = tempWord["finvaliderid"];
                        tempTranItem.SubmitDate = tempWord["fsubmitdate"];
                        tempTranItem.TranSourceValue = tempWord["ftransourcevalue"] as string;
                        tempTranItem.DocumentStatus = tempWord["fdocumentstatus"];
                        // For sources other than 2052, a blank or numeric source value is replaced
                        // by the stored fsourcevalue when that value is not blank.
                        if (LangContext.SourceLocaleID != "2052" && !CheckTranslatability(sourceItemValue) && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(tempWord["fsourcevalue"]))
                        {
                            tempTranItem.SourceValue = tempWord["fsourcevalue"].ToString();
                        }
                        // A stored destination value that is not null or empty takes precedence
                        // over the value read from the metadata.
                        if (!ObjectUtils.IsNullOrEmpty(tempWord["fdestvalue"]))
                        {
                            tempTranItem.DestValue = tempWord["fdestvalue"].ToString();
                        }
                    }
                }
                // Assigning through the indexer means a repeated WordID keeps only the last item
                // rather than throwing.
                _MultiLangWordTransList[tempTranItem.WordID] = tempTranItem;
            }
            //检查是否有已经翻译过的词条，而语言包源文本中已经不含这些词条了
            if (mapWithDB && this.InvalidateDeleteWordOpen)
            {
                // Collects the ids of stored rows whose fwordid is not among the current keys. For
                // example, if the database holds A, B and C and the metadata now yields A and C,
                // only B's id is passed on to be marked with status 'B'.
                var removedWords = dataCollection.Where(w => !_MultiLangWordTransList.ContainsKey(w["fwordid"].ToString())).Select(s => Convert.ToInt32(s["id"])).ToList();
                if (!ListUtils.IsEmpty(removedWords))
                {
                    //作废词条
                    LangToolServiceHelper.UpdateWordItemStatus(CTX, ResSourceType.XmlAPIReplace, removedWords, 'B', true);
                }
            }
        }


        private void CheckFormMultiLangMetaData()
        {
            if (MultiLangXmlDataList == null)
            {
                throw new KDException("**", ResManager.LoadKDString("翻译目标的多语言元数据对象为空！", "002439030013882", SubSystemType.BOS));
            }
            // Without a locale value list there is nothing to iterate, so the build stops here
            // with a localized error.
            if (MultiLangXmlDataList.LocaleValueList == null)
            {
                throw new KDException("**", ResManager.LoadKDString("翻译目标的多语言元数据对象的多语言词条列表为空！", "002439030013885", SubSystemType.BOS));
            }
        }      

        /// <summary>
        /// A value counts as translatable only when it is neither blank nor numeric; for example, "
        /// " and "42" are rejected and "Save" is accepted.
        /// </summary>
        private bool CheckTranslatability(string sourceValue)
        {
            return !string.IsNullOrWhiteSpace(sourceValue) && !StringUtils.IsNumeric(sourceValue);
        }

        /// <summary>
        /// The word id is the locale item's own Id, which is also the dictionary key and the value
        /// matched against fwordid.
        /// </summary>
        private string GetWordId(LocaleValueItem p)
        {
            return p.Id;
        }

        /// <summary>
        /// The checks run in order and the first type that matches wins, so an entity that fits
        /// several types gets the earliest label; anything unmatched gets the localized "other"
        /// label.
        /// </summary>
        private string GetResTypeName(object entity)
        {
            if (entity is BarItem)
            {
                return ResManager.LoadKDString("菜单项", "002073010000421", SubSystemType.BOS);
            }
            if (entity is Field)
            {
                return ResManager.LoadKDString("字段", "002073010000424", SubSystemType.BOS);
            }
            if (entity is FieldAppearance)
            {
                return ResManager.LoadKDString("字段外观", "002073010000427", SubSystemType.BOS);
            }
            if (entity is Kingdee.BOS.Core.Metadata.EntityElement.Entity)
            {
                return ResManager.LoadKDString("实体", "002073010000430", SubSystemType.BOS);
            }
            if (entity is EntityAppearance)
            {
                return ResManager.LoadKDString("实体外观", "002073010000433", SubSystemType.BOS);
            }
            if (entity is ControlAppearance)
            {
                return ResManager.LoadKDString("控件外观", "002073010000436", SubSystemType.BOS);
            }
            if (entity is StatusItem)
            {
                return ResManager.LoadKDString("单据状态", "002073010000439", SubSystemType.BOS);
            }
            if (entity is FormOperation)
            {
                return ResManager.LoadKDString("操作", "002073010000442", SubSystemType.BOS);
            }
            if (entity is FormBusinessService)
            {
                return ResManager.LoadKDString("表单服务", "002073010000445", SubSystemType.BOS);
            }
            if (entity is AbstractValidation)
            {
                return ResManager.LoadKDString("校验规则", "002073010000448", SubSystemType.BOS);
            }
            if (entity is EntityServiceRule)
            {
                return ResManager.LoadKDString("实体服务规则", "002439030013918", SubSystemType.BOS);
            }
            return ResManager.LoadKDString("其他", "002073010000451", SubSystemType.BOS);
        }

        /// <summary>
        /// Only words whose WORDID exactly matches a dictionary key get their WordPK set from the
        /// row's Id; the rest are ignored.
        /// </summary>
        private void UpdateWordPK(DynamicObject[] words)
        {
            //更新wordpk
            foreach (DynamicObject dyObj in words)
            {
                if (_MultiLangWordTransList.ContainsKey(dyObj["WORDID"].ToString()))
                {
                    _MultiLangWordTransList[dyObj["WORDID"].ToString()].WordPK = int.Parse(dyObj["Id"].ToString());
                }
            }
        }
    }
}
