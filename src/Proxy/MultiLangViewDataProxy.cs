/*
 * Multi-language proxy for a layout view that depends on another form. It loads the view's layout
 * and the original form, compares them to collect locale values, and keeps words and translations
 * in view-specific bills. After the base class builds the word-translation entries, each entry is
 * stamped with the view's form ID and layout version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ElementMetadata;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.ServiceHelper;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core;

namespace Kingdee.BOS.MultiLang.Proxy
{
    public class MultiLangViewDataProxy : MultiLangMetaDataProxy
    {
        #region Properties

        /// <summary>
        /// Set by the constructor. It is the object ID used to load both the layout and the
        /// original metadata.
        /// </summary>
        public string DependencyObjectId { get; set; }

        public override FormMultiLangMetaData FormMultiLangMetaData
        {
            get
            {
                // Loaded on first read. `GetMetaDataObject` fills `localList` through the item
                // builder. `int.Parse` throws if either locale ID in `LangContext` is not numeric.
                if (formMultiLangMetaData == null)
                {
                    formMultiLangMetaData = new FormMultiLangMetaData();
                    var localList = new List<LocaleValueItem>();
                    formMultiLangMetaData.MetaData = GetMetaDataObject(MetaContext, LangContext.FormID, localList, int.Parse(LangContext.SourceLocaleID), int.Parse(LangContext.DestLocaleID));
                    formMultiLangMetaData.LocaleValueList = localList;
                }
                return formMultiLangMetaData;
            }
            set
            {
                formMultiLangMetaData = value;
            }
        }

        protected override MetaObjectIndexInfoManager IndexManager
        {
            get
            {
                // Reading this property always throws `NotImplementedException`; only the setter
                // forwards to the base.
                throw new NotImplementedException("未实现！");
            }
            set
            {
                base.IndexManager = value;
            }
        }

        protected override MetaObjectWordsInfoManager WordsManager
        {
            get
            {
                if (_wordsManager == null)
                {
                   // Created lazily with the view word and translation bill names, so view entries
                   // are stored apart from those of the base class.
                   _wordsManager = new MetaObjectWordsInfoManager(CTX, "BOS_LangViewWordBill", "BOS_LangViewTransBill");
                }
                return _wordsManager;
            }
        }

        #endregion

        #region Construction
        public MultiLangViewDataProxy(Context ctx, LangToolContext context, Context metaContext, string dependencyObjectId)
            : base(ctx, context, metaContext)
        {
            DependencyObjectId = dependencyObjectId;
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// Loads the layout view by dependency object and layout ID and marks it as a live object.
        /// It then loads the original form and runs `CheckLinkEntry` on both. Next it gets the
        /// domain model of the layout's model type, taking the first result, and lets the item
        /// builder compare layout with original to add locale values to `list`. The layout is
        /// returned.
        /// </summary>
        protected override FormMetadata GetMetaDataObject(Context ctx, string layoutviewid, List<LocaleValueItem> list, int sourceLocaleID, int destLocaleID)
        {
            //载入当前布局
            var currentFormMetadata = (FormMetadata)MetaDataServiceHelper.Load(ctx, DependencyObjectId, layoutviewid, false);
            currentFormMetadata.DevType = Enu_DevType.Live;
            currentFormMetadata.Id = DependencyObjectId;
            currentFormMetadata.OldId = DependencyObjectId;
            currentFormMetadata.LayoutViewId = layoutviewid;
            currentFormMetadata.OldLayoutViewId = layoutviewid;
            currentFormMetadata.DependencyObjectId = DependencyObjectId;
            CheckLinkEntry(currentFormMetadata);
            //载入原始元数据
            var formMetadata = (FormMetadata)MetaDataServiceHelper.Load(ctx, DependencyObjectId, false);
            CheckLinkEntry(formMetadata);
            //获取领域模型
            var domainModelList = MetaDataServiceHelper.GetDomainModelList(ctx,
                new List<int> {currentFormMetadata.ModelTypeId});
            var itemBuilder = new MultiLangItemBuilder(list, new DomainModleDcxmlBinder(domainModelList[0])) { SourceLocaleId = sourceLocaleID, DestLocaleId = destLocaleID };
            itemBuilder.BuilderResouces(currentFormMetadata, formMetadata);
            return currentFormMetadata;
        }

        /// <summary>
        /// 使用自动翻译
        /// </summary>
        /// <param name="updateTransStatus"></param>
        /// <param name="forceToSync"></param>
        public override void SyncMultiLangWordList(bool updateTransStatus = false, bool forceToSync = false, bool autotranslate = false)
        {
            // Builds the word-translation list on demand and returns quietly if it is still empty.
            if (ListUtils.IsEmpty(_MultiLangWordTransList))
            {
                bool needBuildWords;
                GetMetaDataMultiLangTransItems(out needBuildWords);
            }
            if (ListUtils.IsEmpty(_MultiLangWordTransList))
            {
                return;
            }

            try
            {
                var localItemList = _MultiLangWordTransList.Values.ToList();
                // Only the words that `GetUpdateTranslatedWords` picks out are written back.
                var needUpdateList = LangToolUtil.GetUpdateTranslatedWords(localItemList);
                WordsManager.UpdateMetaLangWordsInfo(needUpdateList);

                #region 会填翻译值
                // With auto-translate on, the stored words for the form and source locale are read
                // back and `UpdateWordPK` runs before the translations are written, so that step
                // has the stored word records in hand.
                if (autotranslate)
                {
                    //会填部分的翻译词条
                    var dyNamicList = WordsManager.GetMetaLangWordsInfo(LangContext.FormID, LangContext.SourceLocaleID);
                    UpdateWordPK(dyNamicList);

                    WordsManager.UpdateMetaLangWordTranInfo(_MultiLangWordTransList.Values.ToList());
                }
                #endregion

            }
            catch
            {
                throw;
            }
        }

        protected override DynamicObjectCollection GetTranslateItemData(FilterParameter filterParameter)
        {
            return MulLangGetDataServiceHelper.GetTranlateItemData_ForView(CTX, LangContext.FormID, int.Parse(LangContext.SourceLocaleID), int.Parse(LangContext.DestLocaleID), filterParameter);
        }

        /// <summary>
        /// After the base build, every entry gets this view's form ID and layout version. Reading
        /// `FormMultiLangMetaData` here may trigger the first metadata load.
        /// </summary>
        protected override void BuildWordAndTransList(out bool needBuildWords, bool mapWithDB, FilterParameter filterParameter)
        {
            base.BuildWordAndTransList(out needBuildWords, mapWithDB, filterParameter);
            if (!ListUtils.IsEmpty(_MultiLangWordTransList))
            {
                foreach (var item in _MultiLangWordTransList)
                {
                    item.Value.ObjectId = LangContext.FormID;
                    item.Value.Version = FormMultiLangMetaData.MetaData.LayoutViewVersion;
                }
            }
        }
        #endregion

        #region Public Method
        public override bool SaveTranslatedMetaData()
        {
            return base.SaveTranslatedMetaData();
        }
        #endregion
    }
}
