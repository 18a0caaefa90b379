// Stand-in for the host platform's SDK: a plain in-memory form view with its model, entry states
// and grids, the show parameters of forms, lists and filters, and the filter model. The view keeps
// each form shown, each message and each operation result for the caller to read.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public enum MessageType { Normal = 0, FatalError = 2 }

    public enum MessageBoxType { Notice = 0 }

    public enum ShowType { Floating = 2 }

    public class OperateResult
    {
        public string PKValue { get; set; }
        public string Name { get; set; }
        public bool SuccessStatus { get; set; }
        public MessageType MessageType { get; set; }
        public string Message { get; set; }
    }

    public class OperateResultCollection : List<OperateResult> { }

    public class FormResult
    {
        public FormResult(object returnData)
        {
            ReturnData = returnData;
        }

        public object ReturnData { get; set; }
    }

    public class OpenStyle
    {
        public ShowType ShowType { get; set; }
        public string CacheId { get; set; }
    }

    public class DynamicFormShowParameter
    {
        public string FormId { get; set; }
        public string PageId { get; set; }
        public string ParentPageId { get; set; }
        public string Caption { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool MultiSelect { get; set; }
        public bool SyncCallBackAction { get; set; }
        public string PermissionItemId { get; set; }
        public OpenStyle OpenStyle { get; } = new OpenStyle();
        public Dictionary<string, string> CustomParams { get; } = new Dictionary<string, string>();
        public Dictionary<string, object> CustomComplexParams { get; } = new Dictionary<string, object>();
    }

    public class DynamicFormOpenParameter
    {
        public string Caption { get; set; }
        public string SubSystemId { get; set; }
    }

    public class EntryState
    {
        public int CurrentPageIndex { get; set; }
        public int PageRows { get; set; }
    }

    public interface IDataModel
    {
        BusinessInfo BillBusinessInfo { get; }
        DynamicObject DataObject { get; }
        DynamicObject GetEntityDataObject(Entity entity, int row);
        int GetEntryRowCount(string entryKey);
        void SetValue(string key, object value, int row = 0);
    }

    public interface IDynamicFormView
    {
        Context Context { get; }
        BusinessInfo BusinessInfo { get; }
        BusinessInfo BillBusinessInfo { get; }
        LayoutInfo LayoutInfo { get; }
        IDataModel Model { get; }
        IDynamicFormView ParentFormView { get; }
        string PageId { get; }
        DynamicFormOpenParameter OpenParameter { get; }
        void ShowForm(DynamicFormShowParameter parameter);
        void ShowForm(DynamicFormShowParameter parameter, Action<FormResult> action);
        void ShowMessage(string message, MessageBoxType type = MessageBoxType.Notice);
        void ShowErrMessage(string message, string title);
        void ShowOperateResult(OperateResultCollection results, string formId);
        EntryState GetEntryState(string entryKey);
        void UpdateView(string key);
        T GetControl<T>(string key);
    }

    /// <summary>The data of a form: its head object, with a collection per entry.</summary>
    public class DynamicFormModel : IDataModel, ICommonFilterModelService
    {
        public DynamicFormModel(BusinessInfo businessInfo, DynamicObject dataObject = null)
        {
            BillBusinessInfo = businessInfo;
            DataObject = dataObject ?? new DynamicObject(businessInfo.GetDynamicObjectType());
        }

        public BusinessInfo BillBusinessInfo { get; private set; }
        public DynamicObject DataObject { get; private set; }
        public FilterObject FilterObject { get; } = new FilterObject();
        public SortObject SortObject { get; } = new SortObject();
        public ColumnObject ColumnObject { get; } = new ColumnObject();

        private DynamicObjectCollection Rows(Entity entity)
        {
            return (DynamicObjectCollection)DataObject[entity.EntryName ?? entity.Key];
        }

        public DynamicObject GetEntityDataObject(Entity entity, int row)
        {
            return entity is HeadEntity ? DataObject : Rows(entity)[row];
        }

        public int GetEntryRowCount(string entryKey)
        {
            return Rows(BillBusinessInfo.GetEntity(entryKey)).Count;
        }

        public void SetValue(string key, object value, int row = 0)
        {
            Field field = BillBusinessInfo.GetField(key);
            GetEntityDataObject(field.Entity, row)[field.PropertyName] = value;
        }
    }

    public class FormView : IDynamicFormView
    {
        private readonly Dictionary<string, EntryState> _entryStates = new Dictionary<string, EntryState>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> _controls = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public FormView(Context ctx, FormMetadata metadata, DynamicObject dataObject = null)
        {
            Context = ctx;
            BusinessInfo = metadata.BusinessInfo;
            LayoutInfo = metadata.LayoutInfo;
            Model = new DynamicFormModel(metadata.BusinessInfo, dataObject);
            OpenParameter = new DynamicFormOpenParameter { Caption = metadata.Name == null ? null : metadata.Name[ctx.UserLocale.LCID] };
        }

        public Context Context { get; private set; }
        public BusinessInfo BusinessInfo { get; private set; }
        public BusinessInfo BillBusinessInfo { get { return BusinessInfo; } }
        public LayoutInfo LayoutInfo { get; private set; }
        public IDataModel Model { get; private set; }
        public IDynamicFormView ParentFormView { get; set; }
        public string PageId { get; set; } = Guid.NewGuid().ToString("N");
        public DynamicFormOpenParameter OpenParameter { get; private set; }

        public List<KeyValuePair<DynamicFormShowParameter, Action<FormResult>>> ShownForms { get; } = new List<KeyValuePair<DynamicFormShowParameter, Action<FormResult>>>();
        public List<string> Messages { get; } = new List<string>();
        public List<KeyValuePair<OperateResultCollection, string>> OperateResults { get; } = new List<KeyValuePair<OperateResultCollection, string>>();
        public List<string> UpdatedViews { get; } = new List<string>();

        public void ShowForm(DynamicFormShowParameter parameter)
        {
            // This stub only records the request: no form is opened. The platform shows the form.
            ShownForms.Add(new KeyValuePair<DynamicFormShowParameter, Action<FormResult>>(parameter, null));
        }

        public void ShowForm(DynamicFormShowParameter parameter, Action<FormResult> action)
        {
            // The callback is only stored and is never called here, unlike the platform, which
            // calls it with the result when the shown form closes.
            ShownForms.Add(new KeyValuePair<DynamicFormShowParameter, Action<FormResult>>(parameter, action));
        }

        public void ShowMessage(string message, MessageBoxType type = MessageBoxType.Notice)
        {
            // The message box type is ignored and the text is only kept in Messages. The platform
            // displays the message to the user.
            Messages.Add(message);
        }

        public void ShowErrMessage(string message, string title)
        {
            Messages.Add(title + ": " + message);
        }

        public void ShowOperateResult(OperateResultCollection results, string formId)
        {
            // The results are only kept in OperateResults rather than shown in a result form as on
            // the platform.
            OperateResults.Add(new KeyValuePair<OperateResultCollection, string>(results, formId));
        }

        public EntryState GetEntryState(string entryKey)
        {
            EntryState state;
            if (!_entryStates.TryGetValue(entryKey, out state))
            {
                _entryStates[entryKey] = state = new EntryState();
            }
            return state;
        }

        public void UpdateView(string key)
        {
            // This stub only records the key, whereas the platform refreshes that control on the
            // client.
            UpdatedViews.Add(key);
        }

        /// <summary>An entry's key gives its grid, made on first use.</summary>
        public T GetControl<T>(string key)
        {
            object control;
            if (!_controls.TryGetValue(key, out control) && typeof(T) == typeof(EntryGrid))
            {
                _controls[key] = control = new EntryGrid(key);
            }
            // Only an entry grid is made on demand. Any other key not stored here gives the
            // default of T, while the platform returns the form's actual control.
            return (T)control;
        }
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class EntryGrid
    {
        public EntryGrid(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
        public int FocusRowIndex { get; private set; } = -1;
        public int[] SelectedRows { get; set; } = new int[0];

        public void SetFocusRowIndex(int index)
        {
            FocusRowIndex = index;
        }

        public int[] GetSelectedRows()
        {
            return SelectedRows;
        }
    }
}

namespace Kingdee.BOS.Core.Bill
{
    public class BillShowParameter : DynamicForm.DynamicFormShowParameter { }
}

namespace Kingdee.BOS.Core.List
{
    public class ListShowParameter : DynamicForm.DynamicFormShowParameter
    {
        public bool IsShowApproved { get; set; }
        public bool IsShowUsed { get; set; }
        public int ListType { get; set; }
    }

    public class ListSelectedRow
    {
        public string PrimaryKeyValue { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }

    public class ListSelectedRowCollection : List<ListSelectedRow> { }
}

namespace Kingdee.BOS.Core.CommonFilter
{
    public class FilterParameter { }

    public class FilterShowParameter : DynamicForm.DynamicFormShowParameter
    {
        public string BillFormId { get; set; }
    }

    public interface ICommonFilterModelService
    {
        FilterObject FilterObject { get; }
        SortObject SortObject { get; }
        ColumnObject ColumnObject { get; }
    }

    public class FilterField
    {
        public string Key { get; set; }
        public LocaleValue Caption { get; set; }
        public string FieldName { get; set; }
        public string EntityKey { get; set; }
        public int CompareGroupID { get; set; }
        public object Editor { get; set; }
        public SqlStorageType FieldType { get; set; }
    }

    public class FilterLookUpField : FilterField
    {
        public ILookUpField LookUpField { get; set; }
        public string SrcFieldName { get; set; }
    }

    public class SortField
    {
        public LocaleValue Caption { get; set; }
        public string FieldName { get; set; }
        public string EntityKey { get; set; }
    }

    public class ColumnField
    {
        public LocaleValue Caption { get; set; }
        public string Key { get; set; }
        public string FieldName { get; set; }
        public string EntityKey { get; set; }
        public bool Visible { get; set; }
        public bool DefaultVisible { get; set; }
        public int ColIndex { get; set; }
    }

    /// <summary>Fields that can be picked, and the entities they may come from (null: any).</summary>
    public abstract class FieldListObject<T>
    {
        public List<T> Fields { get; } = new List<T>();
        public string SelectEntity { get; private set; }

        public void AddField(T field)
        {
            Fields.Add(field);
        }

        public void SetSelectEntity(string entities)
        {
            SelectEntity = entities;
        }
    }

    public class FilterObject : FieldListObject<FilterField>
    {
        public List<string> GetAllFieldNames()
        {
            return Fields.Select(f => f.Key).ToList();
        }
    }

    public class SortObject : FieldListObject<SortField> { }

    public class ColumnObject : FieldListObject<ColumnField> { }
}
