/*
 * Loads a form's metadata, removes its link-to entries and bill status items, and collects the
 * form's localized strings as locale value items. It then turns those strings into translation
 * items keyed by word id, and can match each one against stored word rows. It writes those items
 * to the index and word stores, and can fill empty translations from earlier translations of the
 * same source text. It can also save the translated metadata back. The metadata, the managers and
 * the item dictionary are created lazily and shared. GetMetaDataMultiLangTransItems builds the
 * dictionary, and SyncMultiLangWordList, AutoTranslateWords, UpdateWordPK and
 * ExistTranslatedStatus then read it.
 */
namespace Kingdee.BOS.MultiLang.Proxy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Kingdee.BOS.Core;
    using Kingdee.BOS.JSON;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Core.Report;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.KDThread;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Bill;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Core.Metadata.FormElement;
    using Kingdee.BOS.Core.Metadata.FieldElement;
    using Kingdee.BOS.Core.Metadata.ControlElement;
    using Kingdee.BOS.Core.Metadata.ConvertElement;
    using Kingdee.BOS.Core.Metadata.FormValidationElement;
    using Kingdee.BOS.Core.Metadata.BarElement;
    using Kingdee.BOS.Core.Metadata.StatusElement;

    using Kingdee.BOS.Util;
    using Kingdee.BOS.Orm;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.MultiLang.ServiceHelper;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Core.Metadata.ElementMetadata;
    using Kingdee.BOS.MultiLang.LangEntity;
    using Kingdee.BOS.Lang;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.Core.CommonFilter;
    using Kingdee.BOS.Core.Enums;
    using Kingdee.BOS.Core.SqlBuilder;
    using Kingdee.BOS.MultiLang.Util;
    using Kingdee.BOS.Lang.Enum;
    using Kingdee.BOS.Core.Const;
    using static Kingdee.BOS.Core.Enums.BOSEnums;
    using static Kingdee.BOS.Lang.Enum.LangEnums;

    /// <summary>
    /// 多语元数据的处理类
    /// </summary>
    public class MultiLangMetaDataProxy
    {
        #region 构造函数
        /// <summary>
        /// ctx is used for the word, index and translation-row services, while metaContext is used
        /// to load and save the metadata and to update its version.
        /// </summary>
        public MultiLangMetaDataProxy(Context ctx, LangToolContext context, Context metaContext)
        {
            this.CTX = ctx;
            this.LangContext = context;
            this.MetaContext = metaContext;
            // Stored word rows that no longer match an item are left untouched unless a caller
            // sets this to true.
            this.InvalidateDeleteWordOpen = false;
        }
        #endregion

        #region 释放处理
        /// <summary>
        /// Strips every entry whose EntityType is 2, together with its fields, and empties the
        /// red-blue field's status items, so none of their texts reach the word builder; anything
        /// that is not a FormMetadata is left as it is.
        /// </summary>
        protected void CheckLinkEntry(AbstractBusinessMetadata metadata)
        {
            if (metadata is FormMetadata)
            {
                FormMetadata form = metadata as FormMetadata;
                // Remove LinkToEntry
                Entity[] linkToEntrys = form.BusinessInfo.Entrys.Where(t => t.EntityType == 2).ToArray();
                // Both loops count down from the end, so each index stays valid if a removal
                // shortens the collection being walked; an entry's fields go before the entry
                // itself.
                for (int i = linkToEntrys.Length - 1; i >= 0; i--)
                {
                    for (int k = linkToEntrys[i].Fields.Count - 1; k >= 0; k--)
                    {
                        form.BusinessInfo.Remove(linkToEntrys[i].Fields[k]);
                    }
                    form.BusinessInfo.Remove(linkToEntrys[i]);
                }

                // Remove Bill staus items
                RedBlueField redBlue = form.BusinessInfo.GetRedBlueField();
                // The red-blue field is expected to be a BillStatusField, whose status item texts
                // are cleared here.
                if (redBlue != null)
                {
                    (redBlue as BillStatusField).StatusItems.Clear();
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison of entry keys; it returns false when the form has no
        /// entries.
        /// </summary>
        private bool IsExistsEntryByKey(BusinessInfo info, string key)
        {
            foreach (Entity entity in info.Entrys)
            {
                if (entity.Key == key)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Protected字段
        #region 调用属性
        /// <summary>
        /// Stays null until the first read of the property; the setter lets a caller supply
        /// prepared data and skip the load.
        /// </summary>
        protected FormMultiLangMetaData formMultiLangMetaData = null;
        public virtual FormMultiLangMetaData FormMultiLangMetaData
        {
            get
            {
                if (this.formMultiLangMetaData == null)
                {
                    // Loaded once through MetaContext; the locale ids are parsed as integers, so a
                    // non-numeric id throws a FormatException here.
                    this.formMultiLangMetaData = GetFormMultiLangMetaData(MetaContext, LangContext.FormID, Int32.Parse(LangContext.SourceLocaleID), Int32.Parse(LangContext.DestLocaleID));
                }

                return this.formMultiLangMetaData;
            }
            set
            {
                this.formMultiLangMetaData = value;
            }
        }
        #endregion
        /// <summary>
        /// 多语词条与翻译的对象列表
        /// </summary>
        protected Dictionary<string, MetaDataMultiLangTransItem> _MultiLangWordTransList;
        /// <summary>
        /// 翻译工具上下文信息
        /// </summary>
        protected LangToolContext LangContext;

        /// <summary>
        /// 用户上下文信息
        /// </summary>
        protected Context CTX;
        protected Context MetaContext;
        #endregion

        #region Private字段
        /// <summary>
        /// Built on first use from the current metadata, which loads that metadata if needed, and
        /// from the locale pair; the setter allows it to be replaced.
        /// </summary>
        protected MetaObjectIndexInfoManager _indexManager;
        protected virtual MetaObjectIndexInfoManager IndexManager
        {
            get
            {
                if (this._indexManager == null)
                {
                    this._indexManager = new MetaObjectIndexInfoManager(CTX, GetToTranslateMetaData(), Int32.Parse(LangContext.SourceLocaleID), Int32.Parse(LangContext.DestLocaleID));
                }

                return this._indexManager;
            }
            set
            {
                this._indexManager = value;
            }
        }

        protected MetaObjectWordsInfoManager _wordsManager;
        protected virtual MetaObjectWordsInfoManager WordsManager
        {
            get
            {
                if (this._wordsManager == null)
                {
                    // Needs only CTX; unlike the index manager, it has no setter.
                    this._wordsManager = new MetaObjectWordsInfoManager(CTX);
                }

                return this._wordsManager;
            }
        }
        #endregion

        #region Public 
        /// <summary>
        /// Only takes effect when the list is built with mapWithDB true; stored word rows with no
        /// matching item are then marked 'B'.
        /// </summary>
        public bool InvalidateDeleteWordOpen
        {
            get;
            set;
        }

        /// <summary>
        /// Reading this triggers the lazy metadata load if it has not happened yet.
        /// </summary>
        public FormMetadata GetToTranslateMetaData()
        {
            return this.FormMultiLangMetaData.MetaData;
        }

        /// <summary>
        /// 保存翻译好的元数据
        /// </summary>
        public virtual bool SaveTranslatedMetaData()
        {
            // 备份原始版本号
            string oldVersion = this.FormMultiLangMetaData.MetaData.Version;

            try
            {
                //避免保存时重命名
                FormMultiLangMetaData.MetaData._bUpdateIdToKey = true;
                // OldId is made equal to Id, so the save sees the object keep its identity.
                FormMultiLangMetaData.MetaData.OldId = FormMultiLangMetaData.MetaData.Id;
                MetaDataServiceHelper.Save(MetaContext, FormMultiLangMetaData.MetaData);

                // The version read before the save is passed here, not the one the save may have
                // produced.
                LangToolServiceHelper.UpdateMedadataVersion(MetaContext, LangContext.FormID, oldVersion);
                // Success always returns true; a failure leaves as an exception, so false is never
                // returned.
                return true;
            }
            catch (Exception ex)
            {
                // Wrapped with an empty code, carrying only the original message text.
                throw new KDException(string.Empty, ex.Message);
            }
        }
        /// <summary>
        /// 获取元数据的多语翻译项集合
        /// </summary>
        /// <param name="needBuildWords">是否需要组装词条信息在多语词条列表表中</param>
        /// <param name="mapWithDB">AddMultiLangWordList时必须为true， 翻译界面为false（翻译界面使用元数据词条和翻译时会使用数据库对应的翻译和词条信息）</param>
        /// <param name="filterParameter">实体对象过滤参数</param>
        /// <returns></returns>
        public Dictionary<string, MetaDataMultiLangTransItem> GetMetaDataMultiLangTransItems(out bool needBuildWords, bool mapWithDB = false, FilterParameter filterParameter = null)
        {
            // Rebuilds the dictionary on every call and replaces any earlier one; needBuildWords
            // comes from that rebuild.
            BuildWordAndTransList(out needBuildWords, mapWithDB, filterParameter);
            return _MultiLangWordTransList;
        }

        /// <summary>
        /// 保存多语到词条表
        /// </summary>
        /// <param name="updateTransStatus">是否更新元对象的多语翻译状态</param>
        /// <param name="forceToSync">强制同步，比如想更新未翻译的元数据对象的翻译时</param>
        /// <param name="autotranslate">启用词条自动翻译（菜单翻译除外）</param>
        public virtual void SyncMultiLangWordList(bool updateTransStatus = false, bool forceToSync = false, bool autotranslate = false)
        {
            // The index manager's stored mapping status decides which of the branches below runs.
            Enu_MetaLangMapStatus mapStatus = IndexManager.GetMetaLangMapStatus();
            // forceToSync matters only for SyncTranlated: with forceToSync true, that status is
            // treated as NotSynced and the full sync branch runs.
            if (forceToSync && mapStatus == Enu_MetaLangMapStatus.SyncTranlated)
            {
                mapStatus = Enu_MetaLangMapStatus.NotSynced;
            }
            switch (mapStatus)
            {
                case Enu_MetaLangMapStatus.NoMapToWords:
                case Enu_MetaLangMapStatus.NotSynced:
                    {
                        // The list is built with mapWithDB true only when none exists yet; a list
                        // built earlier, even without database matching, is reused as it is.
                        if (ListUtils.IsEmpty(_MultiLangWordTransList))
                        {
                            bool needBuildWord = false;
                            GetMetaDataMultiLangTransItems(out needBuildWord, true);
                        }

                        // This return happens before the try, so no status-update task is queued
                        // when there are no words.
                        if (ListUtils.IsEmpty(_MultiLangWordTransList))
                        {
                            return;
                        }

                        try
                        {
                            // Only the subset chosen by GetUpdateTranslatedWords is written;
                            // whether it is empty decides the flag passed to the index update.
                            List<MetaDataMultiLangTransItem> wordTransList = LangToolUtil.GetUpdateTranslatedWords(_MultiLangWordTransList.Values.ToList());
                            IndexManager.UpdateMetaLangIndexInfo(wordTransList.Count > 0);
                            WordsManager.UpdateMetaLangWordsInfo(wordTransList);

                            if (autotranslate)
                            {
                                // Reloads the stored word rows after the write and copies their
                                // ids onto the items, so items that were new get a WordPK;
                                // AutoTranslateWords skips items that still have WordPK 0 and no
                                // stored row.
                                var tranItems = WordsManager.GetMetaLangWordsInfo(LangContext.FormID, LangContext.SourceLocaleID);
                                UpdateWordPK(tranItems);
                                AutoTranslateWords(_MultiLangWordTransList);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        finally
                        {
                            // Because this is in the finally block, the status task is queued
                            // after a successful update and also after one that threw.
                            if (updateTransStatus)
                            {
                                // The task runs later on MainWorker and reads
                                // _MultiLangWordTransList through this at run time, so a rebuild
                                // before it runs changes what it sees; the callback logs only
                                // failures that carry an exception.
                                MainWorker.QuequeTask(CTX, () =>
                                {
                                    Enu_MetaObjTransStatus metaObjTransStatus = LangToolUtil.GetTranslatedStatus(_MultiLangWordTransList.Values.ToList(), true);
                                    IndexManager.UpdateTranslatedStatus(metaObjTransStatus);
                                }, result =>
                                {
                                    if (!result.Success && result.Exception != null)
                                    {
                                        Logger.Error("LangCore", "MultiLangMetaDataProxy", result.Exception);
                                    }
                                });
                            }
                        }
                        break;
                    }
                case Enu_MetaLangMapStatus.SyncTranlated:
                    {
                        // In the synced state nothing is written to the index or word stores; only
                        // auto-translation can run.
                        if (autotranslate)
                        {
                            if (ListUtils.IsEmpty(_MultiLangWordTransList))
                            {
                                bool needBuildWord = false;
                                GetMetaDataMultiLangTransItems(out needBuildWord, true);
                            }

                            if (!ListUtils.IsEmpty(_MultiLangWordTransList))
                            {
                                AutoTranslateWords(_MultiLangWordTransList);
                            }
                        }
                        break;
                    }
                // Any other status leaves everything unchanged.
                default:
                    return;
            }
        }
        #region 词条自动翻译
        /// <summary>
        /// Fills empty translations from the shared same-translation data, which is keyed by source
        /// text, and saves only the rows it actually fills.
        /// </summary>
        protected void AutoTranslateWords(Dictionary<string, MetaDataMultiLangTransItem> multiLangWordTransList)
        {
            // Same-translation rows for this metadata id and locale pair, fetched with no filter;
            // without any rows there is nothing to match.
            var tranlateSameData = LangTranSameServiceHelper.GetTranlateSameData_ForMeta(CTX, this.FormMultiLangMetaData.MetaData.Id, Int32.Parse(this.LangContext.SourceLocaleID), Int32.Parse(this.LangContext.DestLocaleID), null);
            if (tranlateSameData == null || ListUtils.IsEmpty(tranlateSameData))
            {
                return; // 没有可以提供词条翻译匹配的数据
            }

            FormMetadata md = this.WordsManager.TranMetaData;
            // Existing translation rows for the form; each is linked to an item when its
            // SourceEntryId equals the item's WordPK.
            var existWords = this.WordsManager.GetTranslatedWords(this.LangContext.FormID, this.LangContext.SourceLocaleID, this.LangContext.DestLocaleID);

            // The translation form's second entry is used for the modification log, so that form
            // is expected to have at least two entries.
            string logField = this.WordsManager.TranMetaData.BusinessInfo.Entrys[1].EntryName;
            List<DynamicObject> saveDatas = new List<DynamicObject>();
            List<DynamicObject> sourceUpdateData = new List<DynamicObject>();

            DynamicObject existProperyData;
            foreach (var kv in multiLangWordTransList)
            {
                MetaDataMultiLangTransItem wordItem = kv.Value;
                existProperyData = existWords.FirstOrDefault(f => f["SourceEntryId"].ToString() == wordItem.WordPK.ToString());
                if (existProperyData != null)
                {
                    // A stored translation replaces the item's own DestValue, so the emptiness
                    // check further down sees the stored value.
                    if (existProperyData["DestValue"] != null)
                    {
                        wordItem.DestValue = existProperyData["DestValue"].ToString();
                    }
                    UpdateWordInfo(existProperyData, wordItem);
                    existProperyData.DataEntityState.SetDirty(false);
                    // The comparison ignores case: "Save" against "save" counts as unchanged and
                    // keeps the stored text.
                    if (!StringUtils.EqualsIgnoreCase(wordItem.SourceValue, existProperyData["SourceValue"].ToString()))
                    {
                        existProperyData["SourceValue"] = wordItem.SourceValue;
                        sourceUpdateData.Add(existProperyData);
                    }

                    saveDatas.Add(existProperyData);
                }
                else if (wordItem.WordPK > 0)
                {
                    // A new row is made only for an item that already has a WordPK; an item with
                    // no PK and no stored row is skipped entirely.
                    existProperyData = new DynamicObject(md.BusinessInfo.GetDynamicObjectType());

                    existProperyData["BillNo"] = wordItem.WordPK;
                    existProperyData["SourceEntryId"] = wordItem.WordPK;
                    existProperyData["ObjectId"] = wordItem.ObjectId;
                    existProperyData["Version"] = wordItem.Version;
                    existProperyData["SourceValue"] = wordItem.SourceValue;
                    existProperyData["DestValue"] = wordItem.DestValue;

                    existProperyData["SourceLocaleId"] = LangContext.SourceLocaleID;
                    existProperyData["DestLocaleId"] = LangContext.DestLocaleID;

                    // New rows start with document status A and invalid status A, so they pass the
                    // candidate filter below.
                    existProperyData["DocumentStatus"] = "A";
                    existProperyData["InvalideStatus"] = "A";
                    existProperyData["CreatorId_Id"] = CTX.UserId;
                    existProperyData["CreateDate"] = DateTime.Now;

                    UpdateWordInfo(existProperyData, wordItem);

                    // New rows go to the front of the list, ahead of the existing rows.
                    saveDatas.Insert(0, existProperyData);
                }
            }

            if (tranlateSameData != null && !ListUtils.IsEmpty(tranlateSameData))
            {
                var saves = new Dictionary<string, DynamicObject>();
                foreach (var property in saveDatas)
                {
                    // Candidates are rows that are not status C, not invalid B, and have a blank
                    // DestValue; a C row with an empty translation is left alone.
                    if (!StringUtils.EqualsIgnoreCase(property["DocumentStatus"].ToString(), "C") &&
                        !StringUtils.EqualsIgnoreCase(property["InvalideStatus"].ToString(), "B") &&
                        ObjectUtils.IsNullOrEmptyOrWhiteSpace(property["DestValue"]))
                    {
                        var sourcevalue = property["SourceValue"].ToString();
                        // The source text must match exactly, case included; the first
                        // same-translation row with a non-blank DestValue wins.
                        var translateData = tranlateSameData.FirstOrDefault(w => w["SourceValue"].ToString() == sourcevalue && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(w["DestValue"]));
                        if (translateData != null)
                        {
                            // The row moves to status B and takes the modifier and modify date of
                            // the row it was copied from.
                            property["DocumentStatus"] = "B";
                            property["DestValue"] = translateData["DestValue"];
                            property["ModifierId_Id"] = translateData["ModifierId_Id"];
                            property["ModifierId"] = translateData["ModifierId"];
                            property["ModifyDate"] = translateData["ModifyDate"];

                            // Each fill appends one entry to the row's log collection, recording
                            // the current user and the text it was set to.
                            DynamicObjectCollection log = (DynamicObjectCollection)property[logField];
                            DynamicObject record = new DynamicObject(log.DynamicCollectionItemPropertyType);
                            record["ModDate"] = DateTime.Now;
                            record["ModUserId_Id"] = CTX.UserId;
                            record["ModText"] = ResManager.LoadKDString("自动翻译为：", "002073030013141", SubSystemType.ML) + translateData["DestValue"].ToString();
                            log.Add(record);

                            // Keyed by SourceEntryId, so two rows with the same id are saved once,
                            // and the later row wins.
                            saves[property["SourceEntryId"].ToString()] = property;
                        }
                    }
                }

                if (!ListUtils.IsEmpty(saves))
                {
                    // Only rows that were filled are saved, so a new row that found no match is
                    // not stored here.
                    BusinessDataServiceHelper.Save(CTX, saves.Values.ToArray());
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Copies the item's type, property and status fields onto a translation row.
        /// </summary>
        protected void UpdateWordInfo(DynamicObject tranItem, MetaDataMultiLangTransItem wordItem)
        {
            tranItem["TypeName"] = wordItem.TypeName;
            tranItem["PropertyName"] = wordItem.PropertyName;
            // A blank invalid status becomes "A".
            tranItem["InvalideStatus"] = ObjectUtils.IsNullOrEmptyOrWhiteSpace(wordItem.InValidStatus) ? "A" : wordItem.InValidStatus;
            tranItem["InvaliderId_Id"] = wordItem.InValiderId;
            // Convert.ToInt32 yields 0 for a null or zero id, so a word with no invalidator gets a
            // null InvalideDate; with id 0, the date is cleared.
            tranItem["InvalideDate"] = Convert.ToInt32(wordItem.InValiderId) == 0 ? null : wordItem.InValidDate;
            tranItem["SubmitDate"] = wordItem.SubmitDate;
        }
        #endregion

        public void UpdateTranslatedStatus(Enu_MetaObjTransStatus status)
        {
            IndexManager.UpdateTranslatedStatus(status);
        }

        /// <summary>
        /// Creates the index record if it is missing, passing whether the list has items, and then
        /// reports whether a record exists; the list must already be built, because its Count is
        /// read.
        /// </summary>
        public bool ExistTranslatedStatus()
        {
            #region Patch
            if (IndexManager.MetaDataIndexObject == null)
            {
                IndexManager.UpdateMetaLangIndexInfo(_MultiLangWordTransList.Count > 0);
            }
            #endregion
            return IndexManager.MetaDataIndexObject != null;
        }

        public DynamicObject[] GetTranslatedWords(string objectId, string sourceLocaleId, string destLocaleId)
        {
            return WordsManager.GetTranslatedWords(objectId, sourceLocaleId, destLocaleId);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// 获取多语元数据 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="formID"></param>
        /// <returns></returns>
        private FormMultiLangMetaData GetFormMultiLangMetaData(Context ctx, string formID, int sourceLocaleID, int destLocaleID)
        {
            // valueList is filled by the builder inside GetMetaDataObject and then attached next
            // to the metadata.
            FormMultiLangMetaData metaDataItem = new FormMultiLangMetaData();
            List<LocaleValueItem> valueList = new List<LocaleValueItem>();

            metaDataItem.MetaData = GetMetaDataObject(ctx, formID, valueList, sourceLocaleID, destLocaleID);
            metaDataItem.LocaleValueList = valueList;

            return metaDataItem;
        }

        /// <summary>
        /// Loads the form, strips it, and runs the item builder over it for the locale pair.
        /// </summary>
        protected virtual FormMetadata GetMetaDataObject(Context ctx, string formID, List<LocaleValueItem> list, int sourceLocaleID, int destLocaleID)
        {
            FormMetadata metaDataObject = (FormMetadata)MetaDataServiceHelper.Load(ctx, formID, false);
            CheckLinkEntry(metaDataObject);

            FormMetadata originMetaDataObject = null;
            // When the form is based on another object, that base is loaded and stripped as well
            // and is given to the builder as the origin.
            if (!string.IsNullOrWhiteSpace(metaDataObject.BaseObjectId))
            {
                originMetaDataObject = (FormMetadata)MetaDataServiceHelper.Load(ctx, metaDataObject.BaseObjectId, false);
                CheckLinkEntry(originMetaDataObject);
            }

            List<int> modelTypeList = new List<int>() { metaDataObject.ModelTypeId };
            List<DomainModel> modelTypeObjects = MetaDataServiceHelper.GetDomainModelList(ctx, modelTypeList);
            // The first domain model returned for the form's model type is used to bind the
            // builder.
            DomainModel modelObject = modelTypeObjects[0];

            MultiLangItemBuilder builder = new MultiLangItemBuilder(list, new DomainModleDcxmlBinder(modelObject));
            builder.SourceLocaleId = sourceLocaleID;
            builder.DestLocaleId = destLocaleID;
            builder.BuilderResouces(metaDataObject, originMetaDataObject);

            return metaDataObject;
        }

        /// <summary>
        /// Stored word rows for the form and locale pair, fetched through CTX with the caller's
        /// filter.
        /// </summary>
        protected virtual DynamicObjectCollection GetTranslateItemData(FilterParameter filterParameter)
        {
            return MulLangGetDataServiceHelper.GetTranlateItemData_ForMeta(CTX, LangContext.FormID, Int32.Parse(LangContext.SourceLocaleID), Int32.Parse(LangContext.DestLocaleID), filterParameter);
        }

        /// <summary>
        /// 添加词条和翻译项到缓存列表
        /// </summary>
        protected virtual void BuildWordAndTransList(out bool needBuildWords, bool mapWithDB, FilterParameter filterParameter)
        {
            // Stays false unless an item with non-blank source text has no stored row.
            needBuildWords = false;
            // Throws if the metadata or its list of locale values is null.
            CheckFormMultiLangMetaData();

            DynamicObjectCollection translateDatas = null;
            if (mapWithDB)
            {
                translateDatas = this.GetTranslateItemData(filterParameter);
            }

            // A new dictionary with the default, case-sensitive key comparer replaces any earlier
            // list.
            _MultiLangWordTransList = new Dictionary<string, MetaDataMultiLangTransItem>();
            foreach (LocaleValueItem it in FormMultiLangMetaData.LocaleValueList)
            {
                LocaleValue temp = (LocaleValue)it.Property.GetValue(it.DataEntity);
                string soureValue = temp[Int32.Parse(LangContext.SourceLocaleID)];
                // When the source locale is 2052 and the source text has no Chinese letter, no
                // item is made; instead the text is copied into the destination locale. With
                // source "OK" and destination "Okay", the destination becomes "OK"; with a blank
                // or numeric destination, or a layout property, nothing changes. This edits the
                // in-memory metadata, which is stored only by SaveTranslatedMetaData.
                if (LangContext.SourceLocaleID == "2052" && !StringLibUtil.HasChineseLetter(soureValue, true))
                {
                    string destValue = temp[Int32.Parse(LangContext.DestLocaleID)];

                    if (!IsLayoutProperty(it) && CheckTranslatability(destValue))
                    {
                        if (!IsLayoutProperty(it) && destValue != soureValue)
                        {
                            temp[Int32.Parse(LangContext.DestLocaleID)] = soureValue;
                        }
                    }
                }
                else
                {
                    MetaDataMultiLangTransItem tempTranItem = new MetaDataMultiLangTransItem(it);
                    tempTranItem.WordPK = 0;
                    // The word id is the locale value item's own Id.
                    tempTranItem.WordID = GetWordId(it);
                    tempTranItem.TypeName = this.GetResTypeName(it.DataEntity);
                    tempTranItem.PropertyName = it.Property.Name;
                    tempTranItem.SourceLocaleId = this.LangContext.SourceLocaleID;
                    tempTranItem.DestLocaleId = this.LangContext.DestLocaleID;
                    tempTranItem.SourceValue = soureValue;
                    tempTranItem.DestValue = temp[Int32.Parse(this.LangContext.DestLocaleID)];
                    // Every item carries the form's id and its form version.
                    tempTranItem.ObjectId = this.FormMultiLangMetaData.MetaData.BusinessInfo.GetForm().Id;
                    tempTranItem.Version = this.FormMultiLangMetaData.MetaData.GetFormVersion();

                    if (mapWithDB)
                    {
                        // Stored rows are matched on fwordid, ignoring case.
                        var existProperyData = translateDatas.FirstOrDefault(q => StringUtils.EqualsIgnoreCase(q["fwordid"].ToString(), tempTranItem.WordID));
                        if (existProperyData == null)
                        {
                            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(tempTranItem.SourceValue))
                            {
                                needBuildWords = true;
                            }
                        }
                        else
                        {
                            // A matched row supplies the item's WordPK and its invalid, submit,
                            // source and document status columns.
                            int wordID = int.Parse(existProperyData["id"].ToString());
                            tempTranItem.WordPK = wordID;
                            tempTranItem.InValidStatus = existProperyData["finvalidestatus"];
                            tempTranItem.InValidDate = existProperyData["finvalidedate"];
                            tempTranItem.InValiderId = existProperyData["finvaliderid"];
                            tempTranItem.SubmitDate = existProperyData["fsubmitdate"];
                            tempTranItem.TranSourceValue = existProperyData["ftransourcevalue"] as string;
                            tempTranItem.DocumentStatus = existProperyData["fdocumentstatus"];

                            // When the source locale is not 2052 and the source text is blank or
                            // numeric, the stored fsourcevalue is used if it is not blank; with
                            // source "" and stored "Save", SourceValue becomes "Save".
                            if (LangContext.SourceLocaleID != "2052" && !CheckTranslatability(soureValue) && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(existProperyData["fsourcevalue"]))
                            {
                                tempTranItem.SourceValue = existProperyData["fsourcevalue"].ToString();
                            }

                            // A stored destination value overrides the one read from the metadata
                            // whenever it is present.
                            if (!ObjectUtils.IsNullOrEmpty(existProperyData["fdestvalue"]))
                            {
                                tempTranItem.DestValue = existProperyData["fdestvalue"].ToString();
                            }
                        }
                    }

                    // Assigning through the indexer means a repeated WordID replaces the earlier
                    // item instead of throwing.
                    _MultiLangWordTransList[tempTranItem.WordID] = tempTranItem;
                }
            }

            if (mapWithDB)
            {
                // Runs only when rows were fetched (mapWithDB true) and InvalidateDeleteWordOpen
                // is set; the marked rows get status 'B'.
                if (InvalidateDeleteWordOpen)
                {
                    // Like the earlier row matching, this ignores case, so an id that differs only
                    // in case is not counted as deleted.
                    var dels = translateDatas.Where(w => !_MultiLangWordTransList.Keys.Any(k => StringUtils.EqualsIgnoreCase(k, w["fwordid"].ToString()))).Select(s => Convert.ToInt32(s["id"])).ToList();
                    if (!ListUtils.IsEmpty(dels))
                    {
                        LangToolServiceHelper.UpdateWordItemStatus(CTX, ResSourceType.WordList, dels, 'B', true);
                    }
                }
            }
        }

        private void CheckFormMultiLangMetaData()
        {
            if (FormMultiLangMetaData == null)
            {
                throw new KDException("**", ResManager.LoadKDString("翻译目标的多语言元数据对象为空！", "002439030013882", SubSystemType.ML));
            }

            if (FormMultiLangMetaData.LocaleValueList == null)
            {
                throw new KDException("**", ResManager.LoadKDString("翻译目标的多语言元数据对象的多语言词条列表为空！", "002439030013885", SubSystemType.ML));
            }
        }

        /// <summary>
        /// Null, whitespace and numeric text are not translatable: "  " and "100" give false, while
        /// "Name" gives true.
        /// </summary>
        private bool CheckTranslatability(string sourceValue)
        {
            if (string.IsNullOrWhiteSpace(sourceValue) || StringUtils.IsNumeric(sourceValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The check always reads the 2052 value, whatever the source locale is.
        /// </summary>
        private bool IsLayoutProperty(LocaleValueItem it)
        {
            // 属性命名上定制
            string[] layoutPropertys = { "Top", "Left", "Width", "Height", "LabelWidth" };

            LocaleValue temp = (LocaleValue)it.Property.GetValue(it.DataEntity);
            string value = temp[2052];
            // 内容上过滤
            if (!string.IsNullOrWhiteSpace(value) && StringUtils.IsNumeric(value))
            {
                return true;
            }

            // The name match ignores case, so "width" also counts as layout.
            if (layoutPropertys.FirstOrDefault(w => StringUtils.EqualsIgnoreCase(it.Property.Name, w)) != null)
            {
                return true;
            }

            return false;
        }

        private string GetWordId(LocaleValueItem p)
        {
            return p.Id;
        }

        /// <summary>
        /// The first matching type in the order below decides the label; anything that matches none
        /// of them is labelled "other".
        /// </summary>
        private string GetResTypeName(object entity)
        {
            if (entity is BarItem)
            {
                return ResManager.LoadKDString("菜单项", "002073010000421", SubSystemType.ML);
            }
            if (entity is Field)
            {
                return ResManager.LoadKDString("字段", "002073010000424", SubSystemType.ML);
            }
            if (entity is FieldAppearance)
            {
                return ResManager.LoadKDString("字段外观", "002073010000427", SubSystemType.ML);
            }
            if (entity is Entity)
            {
                return ResManager.LoadKDString("实体", "002073010000430", SubSystemType.ML);
            }
            if (entity is EntityAppearance)
            {
                return ResManager.LoadKDString("实体外观", "002073010000433", SubSystemType.ML);
            }
            if (entity is Kingdee.BOS.Core.Metadata.ControlElement.ControlAppearance)
            {
                return ResManager.LoadKDString("控件外观", "002073010000436", SubSystemType.ML);
            }
            if (entity is StatusItem)
            {
                return ResManager.LoadKDString("单据状态", "002073010000439", SubSystemType.ML);
            }
            if (entity is FormOperation)
            {
                return ResManager.LoadKDString("操作", "002073010000442", SubSystemType.ML);
            }
            if (entity is FormBusinessService)
            {
                return ResManager.LoadKDString("表单服务", "002073010000445", SubSystemType.ML);
            }
            if (entity is AbstractValidation)
            {
                return ResManager.LoadKDString("校验规则", "002073010000448", SubSystemType.ML);
            }
            if (entity is EntityServiceRule)
            {
                return ResManager.LoadKDString("实体服务规则", "002439030013918", SubSystemType.ML);
            }

            return ResManager.LoadKDString("其他", "002073010000451", SubSystemType.ML);
        }

        /// <summary>
        /// The dictionary lookup on WORDID is case-sensitive, unlike the case-insensitive matching
        /// in BuildWordAndTransList; rows whose id has no item are ignored, and each row's Id is
        /// parsed with int.Parse.
        /// </summary>
        protected void UpdateWordPK(DynamicObject[] words)
        {
            foreach (DynamicObject td in words)
            {
                if (_MultiLangWordTransList.ContainsKey(td["WORDID"].ToString()))
                {
                    _MultiLangWordTransList[td["WORDID"].ToString()].WordPK = int.Parse(td["Id"].ToString());
                }
            }
        }
        #endregion
    }
}
