/*
 * Shared static helpers for a multi-language translation tool. They build the filter, sort and
 * column lists of a common-filter view from a parent form's fields. They copy a translation to
 * other entry rows with the same source text, or undo that copy, and record each change in a
 * history sub-collection. They also check toolbar permissions and write translations back into
 * form, XML and view metadata. SaveOperateDataMeta drives the metadata path: for each distinct
 * object it fetches solution database contexts, adds the target language with
 * AddLanguageToContext, then calls an Update*Item method. Each of those loads items through a
 * proxy, adjusts them in UpdateMetadataItems and saves through the same proxy.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.Const;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.ServiceHelper;
using Kingdee.BOS.MultiLang.Trans;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;
using Enu_MetaObjTransStatus = Kingdee.BOS.Core.Enums.BOSEnums.Enu_MetaObjTransStatus;

namespace Kingdee.BOS.MultiLang.Util
{
    /// <summary>
    /// Every member is static and the class has no fields, so calls share state only through the
    /// objects passed to them.
    /// </summary>
    public static class LangToolUtil
    {
        /// <summary>
        /// Adds one filter, sort or column entry per field, depending on which of the three the
        /// field's layout appearance allows, and skips fields whose key the filter object already
        /// knows.
        /// </summary>
        public static void InitFilterFieldList(this IDynamicFormView filterView, LayoutInfo layoutInfo, List<Field> fields)
        {
            // The view's model must implement the common-filter model service, otherwise the cast
            // throws.
            ICommonFilterModelService iModelService = (ICommonFilterModelService)filterView.Model;
            foreach (Field field in fields)
            {
                string key = field.Key;
                // Existing names are compared without regard to case, so a field is added once
                // even when this method runs again over the same or overlapping field lists.
                if (!iModelService.FilterObject.GetAllFieldNames().Exists((string f) => f.Equals(key, StringComparison.OrdinalIgnoreCase)))
                {
                    FieldAppearance appearance = layoutInfo.GetFieldAppearance(key);
                    // A field with no appearance in the layout is skipped entirely and gets
                    // neither filter, sort nor column.
                    if (appearance != null)
                    {
                        if (appearance.IsFilterVisible())
                        {
                            FilterField filterField;
                            // Lookup fields filter on the source display field of the looked-up
                            // data, and that text is always stored as varchar; other fields take
                            // their own storage type.
                            if (field is ILookUpField)
                            {
                                filterField = new FilterLookUpField();
                                ((FilterLookUpField)filterField).LookUpField = (ILookUpField)field;
                                ((FilterLookUpField)filterField).SrcFieldName = ((ILookUpField)field).SrcDisplayFieldName;
                                filterField.FieldType = SqlStorageType.Sqlvarchar;
                            }
                            else
                            {
                                filterField = new FilterField();
                                filterField.FieldType = (SqlStorageType)field.FieldType;
                            }
                            filterField.Key = field.Key;
                            filterField.Caption = field.Name;
                            filterField.FieldName = field.FieldName;
                            filterField.EntityKey = field.EntityKey;
                            // The comparison group comes from the field's condition type, which
                            // decides which operators the filter editor offers.
                            filterField.CompareGroupID = appearance.Field.ConditionType;
                            filterField.Editor = appearance.CreateFilterEditorControl();
                            iModelService.FilterObject.AddField(filterField);
                        }
                        if (appearance.IsSortVisible())
                        {
                            SortField sortField = new SortField();
                            sortField.Caption = field.Name;
                            // Sort entries store the field key as FieldName, while filter and
                            // column entries use the field's real FieldName.
                            sortField.FieldName = field.Key;
                            sortField.EntityKey = appearance.EntityKey;
                            iModelService.SortObject.AddField(sortField);
                        }
                        if (appearance.IsListVisible())
                        {
                            ColumnField columnField = new ColumnField();
                            columnField.Caption = field.Name;
                            columnField.Key = field.Key;
                            columnField.FieldName = field.FieldName;
                            columnField.EntityKey = appearance.EntityKey;
                            // Visible and DefaultVisible both start from the appearance's default,
                            // so a column hidden by default is also hidden at first.
                            columnField.Visible = appearance.IsDefaultVisible();
                            columnField.DefaultVisible = appearance.IsDefaultVisible();
                            columnField.ColIndex = appearance.Field.ListTabIndex;
                            iModelService.ColumnObject.AddField(columnField);
                        }
                    }
                }
            }
            // Clears the selected entity on all three objects after each call; the overload below
            // sets it again afterwards when it limits the view to chosen entities.
            iModelService.FilterObject.SetSelectEntity(null);
            iModelService.SortObject.SetSelectEntity(null);
            iModelService.ColumnObject.SetSelectEntity(null);
        }

        /// <summary>
        /// With a non-empty entity list, only those entities' fields are loaded and the three
        /// objects are limited to them; otherwise every entry entity of the parent bill is loaded
        /// and no limit is set.
        /// </summary>
        public static void InitFilterFieldList(this IDynamicFormView filterView, List<string> entities = null)
        {
            ICommonFilterModelService iModelService = (ICommonFilterModelService)filterView.Model;
            if (entities != null && entities.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < entities.Count; i++)
                {
                    // Keys with no matching entity load no fields but are still added to the
                    // selection string.
                    Entity entity = filterView.ParentFormView.BillBusinessInfo.GetEntity(entities[i]);
                    if (entity != null)
                    {
                        LangToolUtil.InitFilterFieldList(filterView, filterView.ParentFormView.LayoutInfo, entity.Fields);
                    }
                    // Each key is prefixed with a comma and one trailing comma is added later, so
                    // ["FEntity","FSub"] becomes ",FEntity,FSub,".
                    stringBuilder.Append("," + entities[i]);
                }
                // This is always true once the list has an item; the selection must be set here,
                // after the per-entity calls, because each of those calls resets it to null.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(",");
                    iModelService.FilterObject.SetSelectEntity(stringBuilder.ToString());
                    iModelService.SortObject.SetSelectEntity(stringBuilder.ToString());
                    iModelService.ColumnObject.SetSelectEntity(stringBuilder.ToString());
                    return;
                }
            }
            else
            {
                foreach (Entity entity in filterView.ParentFormView.BillBusinessInfo.Entrys)
                {
                    LangToolUtil.InitFilterFieldList(filterView, filterView.ParentFormView.LayoutInfo, entity.Fields);
                }
            }
        }

        /// <summary>
        /// Loads one user record through the SEC_User form metadata; a blank id is replaced with
        /// the current context user.
        /// </summary>
        public static DynamicObject GetUserData(Context ctx, object userId)
        {
            // A null userId throws here, because ToString is called on it before the blank check.
            if (string.IsNullOrWhiteSpace(userId.ToString()))
            {
                userId = ctx.UserId;
            }
            FormMetadata formMetaData = CacheManagerHelper.GetFormMetaData(ctx, "SEC_User");
            return BusinessDataServiceHelper.LoadSingle(ctx, userId, formMetaData.BusinessInfo.GetDynamicObjectType(), null);
        }

        /// <summary>
        /// For each modified row, copies its target text to every other entry with the same source
        /// text that is not in status C and has InvalideStatus A. It marks those entries B and
        /// appends a history row to each. Returns the positions of the updated entries in
        /// entryDataObject.
        /// </summary>
        public static List<int> BatchTran(Context ctx, BusinessInfo businessInfo, List<DynamicObject> modifyData, DynamicObjectCollection entryDataObject, string histroyEntityKey)
        {
            List<DynamicObject> models = new List<DynamicObject>();
            List<int> result = new List<int>();
            foreach (DynamicObject modifiedRow in modifyData)
            {
                // The index counts every entry, matched or not, so it stays equal to the entry's
                // position in the collection; if entry 2 of four matches, 2 is returned.
                int entryIndex = 0;
                foreach (DynamicObject entry in entryDataObject)
                {
                    // Source texts are compared exactly and case-sensitively, and the Id check
                    // keeps the modified row from updating itself.
                    if (entry["SourceValue"].ToString() == modifiedRow["SourceValue"].ToString() && entry["Id"].ToString() != modifiedRow["Id"].ToString() && entry["DocumentStatus"].ToString() != "C" && entry["InvalideStatus"].ToString() == "A")
                    {
                        entry["DestValue"] = modifiedRow["DestValue"].ToString();
                        entry["DocumentStatus"] = "B";
                        entry["ModifierId_Id"] = ctx.UserId;
                        // The user record is loaded again for each matched entry, both here and
                        // for the history row.
                        entry["ModifierId"] = LangToolUtil.GetUserData(ctx, ctx.UserId);
                        entry["ModifyDate"] = DateTime.Now;
                        // histroyEntityKey names the entry's history sub-collection, and the new
                        // history row is built from that collection's item type.
                        DynamicObjectCollection historyRows = (DynamicObjectCollection)entry[histroyEntityKey];
                        DynamicObject history = new DynamicObject(historyRows.DynamicCollectionItemPropertyType);
                        history["ModDate"] = DateTime.Now;
                        history["ModUserId_Id"] = ctx.UserId;
                        history["ModUserId"] = LangToolUtil.GetUserData(ctx, ctx.UserId);
                        history["ModText"] = " --> " + modifiedRow["DestValue"].ToString();
                        historyRows.Add(history);
                        models.Add(entry);
                        // An entry that matches more than one modified row is updated again and
                        // listed again, both in the save batch and in the returned indexes.
                        result.Add(entryIndex);
                    }
                    entryIndex++;
                }
            }
            // All changed entries are saved in one call, and nothing is saved when no entry
            // matched.
            if (models.Count > 0)
            {
                BusinessDataServiceHelper.Save(ctx, businessInfo, models.ToArray(), null, "");
            }
            return result;
        }

        /// <summary>
        /// Undoes the copy that BatchTran makes: it finds other valid entries with the same source
        /// text that are still in status B and clears their translation and audit fields.
        /// </summary>
        public static void BatchCancelTran(Context ctx, BusinessInfo businessInfo, DynamicObject data, DynamicObjectCollection entryDataObject, string histroyEntityKey)
        {
            List<DynamicObject> models = new List<DynamicObject>();
            // Only status B rows are reset, so rows in status C or rows not yet filled are left
            // alone; the rows are handled in BillNo order.
            List<DynamicObject> resetRows = (from tranData in entryDataObject
                                        where tranData["SourceValue"].ToString() == data["SourceValue"].ToString() && tranData["Id"].ToString() != data["Id"].ToString() && tranData["DocumentStatus"].ToString() == "B" && tranData["InvalideStatus"].ToString() == "A"
                                        orderby tranData["BillNo"]
                                        select tranData).ToList();
            foreach (DynamicObject dynamicObject in resetRows)
            {
                // Puts the row back in status A with an empty target text, and clears the
                // modifier, approver and invalidation data, using "0" for ids and null for dates.
                dynamicObject["DestValue"] = "";
                dynamicObject["DocumentStatus"] = "A";
                dynamicObject["ModifierId_Id"] = "0";
                dynamicObject["ModifierId"] = null;
                dynamicObject["ModifyDate"] = null;
                dynamicObject["ApproverId_Id"] = "0";
                dynamicObject["ApproveDate"] = null;
                dynamicObject["InvaliderId_Id"] = "0";
                dynamicObject["InvalideDate"] = null;
                DynamicObjectCollection historyRows = (DynamicObjectCollection)dynamicObject[histroyEntityKey];
                DynamicObject history = new DynamicObject(historyRows.DynamicCollectionItemPropertyType);
                history["ModDate"] = DateTime.Now;
                history["ModUserId_Id"] = ctx.UserId;
                history["ModUserId"] = LangToolUtil.GetUserData(ctx, ctx.UserId);
                // The history text is a localized resource string, loaded in the current language.
                history["ModText"] = ResManager.LoadKDString("取消翻译!", "002439030013945", SubSystemType.BOS);
                historyRows.Add(history);
                models.Add(dynamicObject);
            }
            // Each row is saved in its own call, so a failure partway leaves earlier rows saved.
            foreach (DynamicObject model in models)
            {
                BusinessDataServiceHelper.Save(ctx, businessInfo, model, null, "");
            }
        }

        /// <summary>
        /// Returns true when the toolbar item has no mapped permission item; otherwise it checks
        /// function permission for that item on formId.
        /// </summary>
        public static bool IsAuthorizePermission(Context ctx, string formId, string barItemKey)
        {
            if (!DbConst.BarItemKeyPerItemMap.ContainsKey(barItemKey))
            {
                return true;
            }
            string itemId = DbConst.BarItemKeyPerItemMap[barItemKey];
            BusinessObject businessObject = new BusinessObject();
            businessObject.Id = formId;
            // PermissionControl is set to 1 on the business object passed to the permission check.
            businessObject.PermissionControl = 1;
            PermissionAuthResult permissionAuthResult = PermissionServiceHelper.FuncPermissionAuth(ctx, businessObject, itemId);
            return permissionAuthResult.Passed;
        }

        /// <summary>
        /// Builds a new dictionary on each call that maps four model type ids to table names, so a
        /// caller can change it without affecting other callers.
        /// </summary>
        public static Dictionary<int, string> GetModelTypeTables()
        {
            Dictionary<int, string> modelTypeTables = new Dictionary<int, string>();
            modelTypeTables.Add(790, "T_META_CONVERTRULE");
            modelTypeTables.Add(770, "T_BF_PROCDEF");
            modelTypeTables.Add(780, "T_BF_WRITEBACKRULE");
            modelTypeTables.Add(760, "T_BF_DEFVERSION");
            return modelTypeTables;
        }

        /// <summary>
        /// Maps three resource source types to their translation bill form ids; other types, such
        /// as Xml, have no entry, and the indexer throws for them.
        /// </summary>
        public static Dictionary<ResSourceType, string> GetResSourceTypeFormIdDictionary()
        {
            return new Dictionary<ResSourceType, string>
            {
                {
                    ResSourceType.CodeString,
                    FormIdConst.BOS_LangCodeStringTransBill
                },
                {
                    ResSourceType.InitializeData,
                    FormIdConst.BOS_LangInitDataTransBill
                },
                {
                    ResSourceType.Page,
                    FormIdConst.BOS_LangFormTransBill
                }
            };
        }

        /// <summary>
        /// Copies the target text of the single selected, filter-passing row to every other row of
        /// the entry with the same source text. Returns the changed rows keyed by propertykey.
        /// </summary>
        public static Dictionary<string, DynamicObject> SyncCurSelectRow(IDynamicFormView view, string entrykey, AbstractDynamicObjectFilter filter, string propertykey = "SourceEntryId")
        {
            Dictionary<string, DynamicObject> changedRows = new Dictionary<string, DynamicObject>();
            List<DynamicObject> selectedRows = new List<DynamicObject>();
            Entity entity = view.BusinessInfo.GetEntity(entrykey);
            // When the entry has no rows, no selection is read and the count check below fails
            // with the notice.
            int entryRowCount = view.Model.GetEntryRowCount(entity.Key);
            if (entryRowCount > 0)
            {
                EntryGrid control = view.GetControl<EntryGrid>(entrykey);
                foreach (int row in control.GetSelectedRows())
                {
                    DynamicObject entityDataObject = view.Model.GetEntityDataObject(entity, row);
                    // Selected rows that the filter rejects do not count, so two selected rows
                    // where only one passes still count as one.
                    if (filter.Filter(entityDataObject))
                    {
                        selectedRows.Add(entityDataObject);
                    }
                }
            }
            // Both zero and several rows stop the method with a notice and return an empty
            // dictionary.
            if (selectedRows.Count != 1)
            {
                view.ShowMessage("请选择或只允许选一行分录！", MessageBoxType.Notice);
                return changedRows;
            }
            DynamicObject selectedRow = selectedRows.First();
            string sourceValue = selectedRow["SourceValue"].ToString();
            string destValue = selectedRow["DestValue"].ToString();
            int syncCount = 0;
            for (int i = 0; i < entryRowCount; i++)
            {
                DynamicObject rowData = view.Model.GetEntityDataObject(entity, i);
                // Source texts match without regard to case, and rows whose target already equals
                // the selected one, also ignoring case, are skipped. With source "Save" and target
                // "X", a row "save" with an empty target is updated, while a row "save"/"x" is
                // not.
                if (!object.Equals(selectedRow, rowData) && StringUtils.EqualsIgnoreCase(sourceValue, rowData["SourceValue"].ToString()) && !StringUtils.EqualsIgnoreCase(destValue, rowData["DestValue"].ToString()))
                {
                    // The value is set by the FDestValue field key through the model, and rows are
                    // marked for saving only later by the user.
                    view.Model.SetValue("FDestValue", destValue, i);
                    // Rows with the same propertykey value overwrite each other in the result, so
                    // the dictionary can hold fewer rows than syncCount.
                    changedRows[rowData[propertykey].ToString()] = rowData;
                    syncCount++;
                }
            }
            if (syncCount > 0)
            {
                view.UpdateView(entrykey);
                view.ShowMessage(string.Format("同步了{0}行词条的目标语言，确定后请保存！", syncCount), MessageBoxType.Notice);
            }
            else
            {
                view.ShowMessage("未找到需要同步的词条！", MessageBoxType.Notice);
            }
            return changedRows;
        }

        /// <summary>
        /// Runs the action under the user's locale as the thread culture when it differs, then
        /// restores the earlier culture, also when the action throws.
        /// </summary>
        public static void DoContextAction(Context ctx, Action action)
        {
            // Stays null when the thread culture already matches, so the finally block then leaves
            // the culture untouched.
            CultureInfo cultureInfo = null;
            // Only CurrentCulture is switched; CurrentUICulture is not changed.
            if (CultureInfo.CurrentCulture.LCID != ctx.UserLocale.LCID)
            {
                cultureInfo = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo(ctx.UserLocale.LCID);
            }
            try
            {
                if (action != null)
                {
                    action();
                }
            }
            finally
            {
                if (cultureInfo != null)
                {
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
            }
        }

        /// <summary>
        /// Writes translations into form metadata, going through items, metadata, adjustment and
        /// save, and uses dbCtx as the database context.
        /// </summary>
        public static void UpdateMetaDataItem(Context mlCtx, LangToolContext langToolCtx, Context dbCtx)
        {
            // Locale ids arrive as strings and int.Parse throws when they are not numeric.
            int sourceLocaleId = int.Parse(langToolCtx.SourceLocaleID);
            int destLocaleId = int.Parse(langToolCtx.DestLocaleID);
            Context context = dbCtx;
            // The database context must list the target locale as both a used and a system
            // language; if it is missing from either list, a copy is made whose language lists are
            // rebuilt from empty with only the source and target locales.
            if (!context.UseLanguageIds.Contains(destLocaleId) || !context.SysLanguageIds.Contains(destLocaleId))
            {
                context = (Context)ObjectUtils.CreateCopy(context);
                context.SysLanguages = new List<LanguageInfo>();
                context.UseLanguages = new List<LanguageInfo>();
                LangToolUtil.AddLanguageToContext(context, sourceLocaleId);
                LangToolUtil.AddLanguageToContext(context, destLocaleId);
            }
            MultiLangMetaDataProxy multiLangMetaDataProxy = new MultiLangMetaDataProxy(mlCtx, langToolCtx, context);
            // Items are read before the metadata object is taken from the proxy; both are changed
            // in memory and written only by SaveTranslatedMetaData.
            Dictionary<string, MetaDataMultiLangTransItem> items = multiLangMetaDataProxy.GetMetaDataMultiLangTransItems(out _, true, null);
            FormMetadata toTranslateMetaData = multiLangMetaDataProxy.GetToTranslateMetaData();
            LangToolUtil.UpdateMetadataItems(items, toTranslateMetaData, sourceLocaleId, destLocaleId);
            multiLangMetaDataProxy.SaveTranslatedMetaData();
        }

        /// <summary>
        /// Same steps as UpdateMetaDataItem, for XML-stored metadata; the proxy is built with the
        /// model type id.
        /// </summary>
        public static void UpdateXmlDataItem(Context mlCtx, LangToolContext langToolCtx, Context dbCtx, int modeltypeid)
        {
            int sourceLocaleId = int.Parse(langToolCtx.SourceLocaleID);
            int destLocaleId = int.Parse(langToolCtx.DestLocaleID);
            Context context = dbCtx;
            if (!context.UseLanguageIds.Contains(destLocaleId) || !context.SysLanguageIds.Contains(destLocaleId))
            {
                context = (Context)ObjectUtils.CreateCopy(context);
                context.SysLanguages = new List<LanguageInfo>();
                context.UseLanguages = new List<LanguageInfo>();
                LangToolUtil.AddLanguageToContext(context, sourceLocaleId);
                LangToolUtil.AddLanguageToContext(context, destLocaleId);
            }
            MultiLangXmlProxy multiLangXmlProxy = new MultiLangXmlProxy(mlCtx, langToolCtx, context, modeltypeid);
            Dictionary<string, MetaDataMultiLangTransItem> items = multiLangXmlProxy.GetMetaDataMultiLangTransItems(out _, true, null);
            AbstractBusinessMetadata toTranslateMetaData = multiLangXmlProxy.GetToTranslateMetaData();
            LangToolUtil.UpdateMetadataItems(items, toTranslateMetaData, sourceLocaleId, destLocaleId);
            multiLangXmlProxy.SaveTranslatedMetaData();
        }

        /// <summary>
        /// Same steps as UpdateMetaDataItem, for view data metadata; the proxy is built for the
        /// given dependency object id.
        /// </summary>
        public static void UpdateViewDataItem(Context mlCtx, LangToolContext langToolCtx, Context dbCtx, string dependencyObjectId)
        {
            int sourceLocaleId = int.Parse(langToolCtx.SourceLocaleID);
            int destLocaleId = int.Parse(langToolCtx.DestLocaleID);
            Context context = dbCtx;
            if (!context.UseLanguageIds.Contains(destLocaleId) || !context.SysLanguageIds.Contains(destLocaleId))
            {
                context = (Context)ObjectUtils.CreateCopy(context);
                context.SysLanguages = new List<LanguageInfo>();
                context.UseLanguages = new List<LanguageInfo>();
                LangToolUtil.AddLanguageToContext(context, sourceLocaleId);
                LangToolUtil.AddLanguageToContext(context, destLocaleId);
            }
            MultiLangViewDataProxy multiLangViewDataProxy = new MultiLangViewDataProxy(mlCtx, langToolCtx, context, dependencyObjectId);
            Dictionary<string, MetaDataMultiLangTransItem> items = multiLangViewDataProxy.GetMetaDataMultiLangTransItems(out _, true, null);
            FormMetadata toTranslateMetaData = multiLangViewDataProxy.GetToTranslateMetaData();
            LangToolUtil.UpdateMetadataItems(items, toTranslateMetaData, sourceLocaleId, destLocaleId);
            multiLangViewDataProxy.SaveTranslatedMetaData();
        }

        /// <summary>
        /// Adjusts the loaded items and metadata in place before the caller saves them, so the
        /// caller's proxy must hold these same objects for the changes to be written.
        /// </summary>
        private static void UpdateMetadataItems(Dictionary<string, MetaDataMultiLangTransItem> items, AbstractBusinessMetadata metaData, int sourceLocaleId, int destLocaleId)
        {
            // Only for this one source and target locale pair, every item's target text is
            // overwritten with the S2T conversion of its source text, replacing any earlier
            // translation.
            if (destLocaleId == 3076 && sourceLocaleId == 2052)
            {
                foreach (KeyValuePair<string, MetaDataMultiLangTransItem> keyValuePair in items)
                {
                    MetaDataMultiLangTransItem value = keyValuePair.Value;
                    value.DestValue = KDTransTool.S2T(value.SourceValue, 3076);
                }
            }
            // Cuts the metadata name in the target locale down to DbConst.MetadataNameMaxLang
            // characters; if the limit were 80, a 95-character name would keep its first 80.
            if (metaData.Name[destLocaleId].Length > DbConst.MetadataNameMaxLang)
            {
                metaData.Name[destLocaleId] = metaData.Name[destLocaleId].Substring(0, DbConst.MetadataNameMaxLang);
            }
        }

        /// <summary>
        /// Adds the locale to the used and system language lists separately and skips any list that
        /// already has it, so calling it twice has no extra effect.
        /// </summary>
        public static void AddLanguageToContext(Context metaCtx, int localeId)
        {
            // Only the id list is checked, so the LanguageInfo list is assumed to be kept in step
            // with it.
            if (!metaCtx.UseLanguageIds.Contains(localeId))
            {
                metaCtx.UseLanguageIds.Add(localeId);
                metaCtx.UseLanguages.Add(new LanguageInfo
                {
                    LocaleId = localeId,
                    LocaleName = new CultureInfo(localeId).Name
                });
            }
            if (!metaCtx.SysLanguageIds.Contains(localeId))
            {
                metaCtx.SysLanguageIds.Add(localeId);
                metaCtx.SysLanguages.Add(new LanguageInfo
                {
                    LocaleId = localeId,
                    LocaleName = new CultureInfo(localeId).Name
                });
            }
        }

        /// <summary>
        /// Returns false without doing anything unless the source type is Page or Xml, the rows are
        /// non-empty and every row has an ObjectId property; otherwise it returns true, even when
        /// no metadata was updated.
        /// </summary>
        public static bool SaveOperateDataMeta(Context context, LangToolContext langContext, ResSourceType resSourceType, IEnumerable<DynamicObject> curSaveDatas)
        {
            if (resSourceType != ResSourceType.Page && resSourceType != ResSourceType.Xml)
            {
                return false;
            }
            if (ListUtils.IsEmpty(curSaveDatas) || curSaveDatas.FirstOrDefault(w => !w.DynamicObjectType.Properties.ContainsKey("ObjectId")) != null)
            {
                return false;
            }
            List<string> objectIds = new List<string>();
            foreach (DynamicObject dynamicObject in curSaveDatas)
            {
                string objectId = dynamicObject["ObjectId"].ToString();
                // Each distinct ObjectId is processed once, using the first row that carries it;
                // later rows with the same id are skipped, including their SourceEntryId.
                if (!objectIds.Contains(objectId))
                {
                    objectIds.Add(objectId);
                    // Each object gets its own tool context carrying the object id as FormID and
                    // the caller's locale pair.
                    LangToolContext langToolContext = new LangToolContext
                    {
                        FormID = objectId,
                        SourceLocaleID = langContext.SourceLocaleID,
                        DestLocaleID = langContext.DestLocaleID
                    };
                    if (resSourceType == ResSourceType.Page)
                    {
                        foreach (Context solutionCtx in LangToolServiceHelper.GetSolutionDbContextsBylId(context, resSourceType, 0, objectId, int.Parse(langToolContext.SourceLocaleID), int.Parse(langToolContext.DestLocaleID), true))
                        {
                            // Adding the target locale to both lists first means the Update*Item
                            // check passes, so the solution context is used directly instead of a
                            // rebuilt copy.
                            AddLanguageToContext(solutionCtx, int.Parse(langToolContext.DestLocaleID));
                            // The caller's context is passed as the multi-language context, and
                            // the solution context as the database one.
                            UpdateMetaDataItem(context, langToolContext, solutionCtx);
                        }
                    }
                    else if (resSourceType == ResSourceType.Xml)
                    {
                        FormMetadata formMetadata = (FormMetadata)MetaDataServiceHelper.Load(context, "BOS_LangXmlWordBill", true);
                        // The XML word record is loaded by the row's SourceEntryId to read its
                        // model type.
                        DynamicObject wordData = BusinessDataServiceHelper.LoadSingle(context, dynamicObject["SourceEntryId"], formMetadata.BusinessInfo.GetDynamicObjectType(), null);
                        int modeltypeid;
                        // Objects whose word record lacks ModelTypeId, or has a non-numeric or
                        // non-positive value, are skipped without error.
                        if (wordData.DynamicObjectType.Properties.ContainsKey("ModelTypeId") && int.TryParse(wordData["ModelTypeId"].ToString(), out modeltypeid) && modeltypeid > 0)
                        {
                            foreach (Context solutionCtx in LangToolServiceHelper.GetSolutionDbContextsBylId(context, resSourceType, modeltypeid, objectId, int.Parse(langToolContext.SourceLocaleID), int.Parse(langToolContext.DestLocaleID), false))
                            {
                                AddLanguageToContext(solutionCtx, int.Parse(langToolContext.DestLocaleID));
                                UpdateXmlDataItem(context, langToolContext, solutionCtx, modeltypeid);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Extension that returns an empty string for null and ToString otherwise.
        /// </summary>
        public static string ToSafeString(this object value)
        {
            if (value == null)
            {
                return "";
            }
            return value.ToString();
        }

        /// <summary>
        /// Starts at sfyz and returns xz at the first item that fails a check; an empty list stays
        /// sfyz.
        /// </summary>
        public static Enu_MetaObjTransStatus GetTranslatedStatus(List<MetaDataMultiLangTransItem> items, bool checkWordPk = true)
        {
            Enu_MetaObjTransStatus status = Enu_MetaObjTransStatus.sfyz;
            foreach (MetaDataMultiLangTransItem item in items)
            {
                // When checkWordPk is false, items with WordPK 0 are ignored instead of turning
                // the result into xz.
                if (checkWordPk || item.WordPK != 0)
                {
                    if (item.WordPK == 0)
                    {
                        status = Enu_MetaObjTransStatus.xz;
                        break;
                    }
                    // Only valid items (InValidStatus A) can fail here: those still in status A,
                    // with an empty target, or whose source text, compared without regard to case,
                    // differs from the source text they were translated from.
                    if (item.InValidStatus.ToString() == "A" && (item.DocumentStatus.ToString() == "A" || ObjectUtils.IsNullOrEmpty(item.DestValue) || !StringUtils.EqualsIgnoreCase(item.SourceValue, item.TranSourceValue)))
                    {
                        status = Enu_MetaObjTransStatus.xz;
                        break;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Returns a new list, in input order, of items that have no word record yet or whose
        /// source text has changed since translation, ignoring case.
        /// </summary>
        public static List<MetaDataMultiLangTransItem> GetUpdateTranslatedWords(List<MetaDataMultiLangTransItem> items)
        {
            return (from p in items
                    where p.WordPK == 0 || !StringUtils.EqualsIgnoreCase(p.SourceValue, p.TranSourceValue)
                    select p).ToList();
        }
    }
}
