// Stand-in for the host platform's SDK: business metadata (forms, their entities and fields,
// layouts, convert rules and business flows) and the localized texts they hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Newtonsoft.Json;

namespace Kingdee.BOS.Core.Metadata
{
    public enum Enu_DevType { Live }

    public enum EnumPkFieldType { Long, String }

    /// <summary>A text per locale id; a locale without a text reads as an empty string.</summary>
    public class LocaleValue : Dictionary<int, string>
    {
        public LocaleValue() { }

        public LocaleValue(string text, int localeId = 2052)
        {
            this[localeId] = text;
        }

        public new string this[int localeId]
        {
            get { string s; return TryGetValue(localeId, out s) && s != null ? s : ""; }
            set { base[localeId] = value; }
        }
    }

    /// <summary>One localized text of a metadata element.</summary>
    public class LocaleValueItem
    {
        public string Id { get; set; }
        public object DataEntity { get; set; }
        public PropertyInfo Property { get; set; }
    }

    public abstract class AbstractBusinessMetadata
    {
        public string Id { get; set; }
        public string OldId { get; set; }
        public string Version { get; set; }
        public string BaseObjectId { get; set; }
        public int ModelTypeId { get; set; }
        public virtual LocaleValue Name { get; set; } = new LocaleValue();

        /// <summary>The elements whose localized texts are collected, each with the key that names it.</summary>
        public virtual IEnumerable<KeyValuePair<string, object>> GetLocalizedElements()
        {
            yield return new KeyValuePair<string, object>(Id, this);
        }
    }

    public class FormMetadata : AbstractBusinessMetadata
    {
        public FormMetadata()
        {
            ModelTypeId = 100;
        }

        public BusinessInfo BusinessInfo { get; set; } = new BusinessInfo();
        public LayoutInfo LayoutInfo { get; set; } = new LayoutInfo();
        public bool _bUpdateIdToKey;
        public Enu_DevType DevType { get; set; }
        public string LayoutViewId { get; set; }
        public string OldLayoutViewId { get; set; }
        public string DependencyObjectId { get; set; }
        public string LayoutViewVersion { get; set; }

        /// <summary>The form's name is the name of its Form element.</summary>
        [JsonIgnore]
        public override LocaleValue Name
        {
            get { return BusinessInfo.GetForm() == null ? null : BusinessInfo.GetForm().Name; }
            set { if (BusinessInfo.GetForm() != null) BusinessInfo.GetForm().Name = value; }
        }

        public string GetFormVersion()
        {
            return Version;
        }

        public override IEnumerable<KeyValuePair<string, object>> GetLocalizedElements()
        {
            if (BusinessInfo.GetForm() != null)
            {
                yield return new KeyValuePair<string, object>(BusinessInfo.GetForm().Id, BusinessInfo.GetForm());
            }
            foreach (var entity in BusinessInfo.Entrys)
            {
                yield return new KeyValuePair<string, object>(entity.Key, entity);
                foreach (var field in entity.Fields)
                {
                    yield return new KeyValuePair<string, object>(field.Key, field);
                    var status = field as BillStatusField;
                    if (status != null)
                    {
                        foreach (var item in status.StatusItems)
                        {
                            yield return new KeyValuePair<string, object>(field.Key + "." + item.Key, item);
                        }
                    }
                }
            }
        }
    }

    public class BusinessInfo
    {
        private DynamicObjectType _type;

        public Form Form { get; set; }
        public List<Entity> Entrys { get; set; } = new List<Entity>();

        public Form GetForm()
        {
            return Form;
        }

        public Entity GetEntity(string key)
        {
            return Entrys.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public Field GetField(string key)
        {
            return Entrys.SelectMany(e => e.Fields).FirstOrDefault(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public RedBlueField GetRedBlueField()
        {
            return Entrys.SelectMany(e => e.Fields).OfType<RedBlueField>().FirstOrDefault();
        }

        public void Remove(object element)
        {
            var field = element as Field;
            if (field != null && field.Entity != null)
            {
                field.Entity.Fields.Remove(field);
            }
            var entity = element as Entity;
            if (entity != null)
            {
                Entrys.Remove(entity);
            }
            _type = null;
        }

        /// <summary>The data type of the form: the head entity's fields, with a collection property per entry.</summary>
        public DynamicObjectType GetDynamicObjectType()
        {
            if (_type == null)
            {
                var head = Entrys.OfType<HeadEntity>().FirstOrDefault() ?? Entrys.FirstOrDefault();
                var type = BuildType(Form == null ? null : Form.Id, head, null);
                foreach (var entry in Entrys.Where(e => e != head))
                {
                    type.RegisterCollectionProperty(entry.EntryName ?? entry.Key, BuildType(entry.Key, entry, "FID"));
                }
                _type = type;
            }
            return _type;
        }

        private static DynamicObjectType BuildType(string name, Entity entity, string parentColumn)
        {
            var type = new DynamicObjectType(name, entity == null ? null : entity.TableName);
            if (entity == null)
            {
                return type;
            }
            type.ParentColumn = parentColumn;
            type.PrimaryKey = type.RegisterSimpleProperty(entity.KeyPropertyName ?? "Id",
                entity.KeyType == "string" ? typeof(string) : typeof(long), entity.KeyColumn ?? (parentColumn == null ? "FID" : "FENTRYID"));
            foreach (var field in entity.Fields)
            {
                if (field.ValueType == "ref")
                {
                    type.RegisterSimpleProperty(field.PropertyName, typeof(object), null);
                    type.RegisterSimpleProperty(field.PropertyName + "_Id", typeof(long), field.FieldName, 0L);
                    continue;
                }
                Type t = field.ValueType == "int" ? typeof(int) : field.ValueType == "long" ? typeof(long)
                    : field.ValueType == "datetime" ? typeof(DateTime) : field.ValueType == "decimal" ? typeof(decimal) : typeof(string);
                object defaultValue = field.DefaultValue != null ? Convert.ChangeType(field.DefaultValue, t)
                    : t == typeof(int) || t == typeof(long) || t == typeof(decimal) ? Convert.ChangeType(0, t) : null;
                type.RegisterSimpleProperty(field.PropertyName, t, field.FieldName, defaultValue);
            }
            return type;
        }
    }

    public class LayoutInfo
    {
        public List<FieldAppearance> Appearances { get; set; } = new List<FieldAppearance>();

        public FieldAppearance GetFieldAppearance(string key)
        {
            return Appearances.FirstOrDefault(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    public class Form
    {
        public string Id { get; set; }
        public LocaleValue Name { get; set; } = new LocaleValue();
    }

    public class FormOperation { }

    public class FormBusinessService { }

    public class EntityServiceRule { }
}

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    public class Entity
    {
        public string Key { get; set; }
        public LocaleValue Name { get; set; } = new LocaleValue();
        /// <summary>0 for the head, 1 for an entry, 2 for a link entry.</summary>
        public int EntityType { get; set; }
        /// <summary>The name of the entry's collection property in the form's data.</summary>
        public string EntryName { get; set; }
        public string TableName { get; set; }
        public string KeyPropertyName { get; set; }
        public string KeyColumn { get; set; }
        public string KeyType { get; set; }
        public List<Field> Fields { get; set; } = new List<Field>();

        public Field AddField(Field field)
        {
            field.Entity = this;
            Fields.Add(field);
            return field;
        }
    }

    public class HeadEntity : Entity { }

    public class EntryEntity : Entity
    {
        public EntryEntity()
        {
            EntityType = 1;
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    using Kingdee.BOS.Core.DynamicForm;
    using Kingdee.BOS.Core.List;
    using Kingdee.BOS.Orm.DataEntity;

    public class Field
    {
        private string _propertyName;
        private string _fieldName;

        public string Key { get; set; }
        public LocaleValue Name { get; set; } = new LocaleValue();
        /// <summary>The property of the field in the entity's data; the key without its leading F by default.</summary>
        public string PropertyName
        {
            get { return _propertyName ?? (Key != null && Key.StartsWith("F") ? Key.Substring(1) : Key); }
            set { _propertyName = value; }
        }
        /// <summary>The column of the field; F and the property name by default.</summary>
        public string FieldName
        {
            get { return _fieldName ?? "F" + PropertyName.ToUpperInvariant(); }
            set { _fieldName = value; }
        }
        public Entity Entity { get; set; }
        public string EntityKey { get { return Entity == null ? null : Entity.Key; } }
        /// <summary>string, int, long, decimal, datetime or ref.</summary>
        public string ValueType { get; set; }
        public string DefaultValue { get; set; }
        public int FieldType { get; set; }
        public int ConditionType { get; set; }
        public int ListTabIndex { get; set; }
    }

    public class LookUpObject
    {
        public string FormId { get; set; }
        public string NameFieldName { get; set; } = "FName";
        public string NumberFieldName { get; set; } = "FNumber";
        public string PkFieldName { get; set; } = "FID";
        public EnumPkFieldType PkFieldType { get; set; } = EnumPkFieldType.Long;
    }

    public interface ILookUpField
    {
        string SrcDisplayFieldName { get; }
        LookUpObject LookUpObject { get; }
        DynamicFormShowParameter GetLookUpListParameter(IDataModel model, DynamicObject data);
    }

    /// <summary>A field that refers to base data picked from its list.</summary>
    public class BaseDataField : Field, ILookUpField
    {
        public string SrcDisplayFieldName { get; set; } = "FName";
        public LookUpObject LookUpObject { get; set; } = new LookUpObject();

        public DynamicFormShowParameter GetLookUpListParameter(IDataModel model, DynamicObject data)
        {
            return new ListShowParameter { FormId = LookUpObject.FormId, PermissionItemId = PermissionItems.View };
        }
    }

    public class BillStatusField : Field
    {
        public List<StatusElement.StatusItem> StatusItems { get; set; } = new List<StatusElement.StatusItem>();
    }

    public class RedBlueField : BillStatusField { }
}

namespace Kingdee.BOS.Core.Metadata.StatusElement
{
    public class StatusItem
    {
        public string Key { get; set; }
        public LocaleValue Name { get; set; } = new LocaleValue();
    }
}

namespace Kingdee.BOS.Core.Metadata.BarElement
{
    public class BarItem { }
}

namespace Kingdee.BOS.Core.Metadata.FormValidationElement
{
    public class AbstractValidation { }
}

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    public class ControlAppearance
    {
        public string Key { get; set; }
    }

    public class EntityAppearance : ControlAppearance { }

    /// <summary>How a field shows: in the filter, the sort and the list columns.</summary>
    public class FieldAppearance : ControlAppearance
    {
        public Field Field { get; set; }
        public string EntityKey { get { return Field == null ? null : Field.EntityKey; } }
        public bool FilterVisible { get; set; } = true;
        public bool SortVisible { get; set; } = true;
        public bool ListVisible { get; set; } = true;
        public bool DefaultVisible { get; set; } = true;

        public bool IsFilterVisible() { return FilterVisible; }
        public bool IsSortVisible() { return SortVisible; }
        public bool IsListVisible() { return ListVisible; }
        public bool IsDefaultVisible() { return DefaultVisible; }

        public ControlAppearance CreateFilterEditorControl()
        {
            return new ControlAppearance { Key = Key };
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    /// <summary>A convert rule (model type 790).</summary>
    public class ConvertRuleMetadata : AbstractBusinessMetadata
    {
        public ConvertRuleMetadata()
        {
            ModelTypeId = 790;
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.BusinessFlowElement
{
    /// <summary>A version of a business flow (model type 760).</summary>
    public class BusinessFlowMetadata : AbstractBusinessMetadata
    {
        public BusinessFlowMetadata()
        {
            ModelTypeId = 760;
        }
    }
}

namespace Kingdee.BOS.Core.Metadata.ElementMetadata
{
    public class DomainModel
    {
        public int ModelTypeId { get; set; }
    }

    public class DomainModleDcxmlBinder
    {
        public DomainModleDcxmlBinder(DomainModel model)
        {
            Model = model;
        }

        public DomainModel Model { get; private set; }
    }

    /// <summary>Adds an item for each localized text of the metadata's elements; its Id is the element's type and key and the property's name.</summary>
    public class MultiLangItemBuilder
    {
        private readonly List<LocaleValueItem> _list;

        public MultiLangItemBuilder(List<LocaleValueItem> list, DomainModleDcxmlBinder binder)
        {
            _list = list;
        }

        public int SourceLocaleId { get; set; }
        public int DestLocaleId { get; set; }

        public void BuilderResouces(AbstractBusinessMetadata metadata, AbstractBusinessMetadata baseMetadata)
        {
            foreach (var element in metadata.GetLocalizedElements())
            {
                foreach (var property in element.Value.GetType().GetProperties()
                    .Where(p => p.PropertyType == typeof(LocaleValue) && p.CanRead && p.GetIndexParameters().Length == 0))
                {
                    if (property.GetValue(element.Value) != null)
                    {
                        _list.Add(new LocaleValueItem { Id = element.Value.GetType().Name + ":" + element.Key + "." + property.Name, DataEntity = element.Value, Property = property });
                    }
                }
            }
        }
    }
}
