// Stand-in for the host platform's SDK: dynamic data objects, their types and collections.
// Property names are compared without case.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    public class DynamicProperty
    {
        public string Name { get; set; }
        public Type PropertyType { get; set; }
        /// <summary>The column the value is stored in; null when the property is not stored.</summary>
        public string ColumnName { get; set; }
        public object DefaultValue { get; set; }
        public int Ordinal { get; internal set; }
    }

    public class DynamicCollectionProperty : DynamicProperty
    {
        public DynamicObjectType ItemType { get; set; }
    }

    public class DynamicPropertyCollection : IEnumerable<DynamicProperty>
    {
        private readonly List<DynamicProperty> _list = new List<DynamicProperty>();
        private readonly Dictionary<string, DynamicProperty> _byName = new Dictionary<string, DynamicProperty>(StringComparer.OrdinalIgnoreCase);

        public bool ContainsKey(string name) { return name != null && _byName.ContainsKey(name); }
        public DynamicProperty this[string name] { get { DynamicProperty p; return name != null && _byName.TryGetValue(name, out p) ? p : null; } }
        public DynamicProperty this[int index] { get { return _list[index]; } }
        public int Count { get { return _list.Count; } }

        internal void Add(DynamicProperty p)
        {
            p.Ordinal = _list.Count;
            _list.Add(p);
            _byName[p.Name] = p;
        }

        public IEnumerator<DynamicProperty> GetEnumerator() { return _list.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The type of a data object. A type with a table is stored: its key property is kept in
    /// KeyColumn, and an entry type is linked to its parent by ParentColumn.
    /// </summary>
    public class DynamicObjectType
    {
        public DynamicObjectType(string name, string tableName = null, string keyProperty = null, string keyColumn = null)
        {
            Name = name;
            TableName = tableName;
            Properties = new DynamicPropertyCollection();
            if (keyProperty != null)
            {
                PrimaryKey = RegisterSimpleProperty(keyProperty, typeof(long), keyColumn ?? "F" + keyProperty);
            }
        }

        public string Name { get; private set; }
        public string TableName { get; private set; }
        public string ParentColumn { get; set; }
        public DynamicProperty PrimaryKey { get; set; }
        public DynamicPropertyCollection Properties { get; private set; }

        public DynamicProperty RegisterSimpleProperty(string name, Type type, string columnName, object defaultValue = null)
        {
            var p = new DynamicProperty { Name = name, PropertyType = type, ColumnName = columnName, DefaultValue = defaultValue };
            Properties.Add(p);
            return p;
        }

        public DynamicCollectionProperty RegisterCollectionProperty(string name, DynamicObjectType itemType)
        {
            var p = new DynamicCollectionProperty { Name = name, PropertyType = typeof(DynamicObjectCollection), ItemType = itemType };
            Properties.Add(p);
            return p;
        }
    }
}

namespace Kingdee.BOS.Orm.DataEntity
{
    /// <summary>The stand-in saves every property of an object, so no change state is kept.</summary>
    public class DataEntityState
    {
        public void SetDirty(bool dirty) { }
    }

    public class DynamicObject
    {
        private readonly object[] _values;

        public DynamicObject(DynamicObjectType type)
        {
            DynamicObjectType = type;
            DataEntityState = new DataEntityState();
            _values = new object[type.Properties.Count];
            foreach (var p in type.Properties)
            {
                var cp = p as DynamicCollectionProperty;
                _values[p.Ordinal] = cp != null ? new DynamicObjectCollection(cp.ItemType) : p.DefaultValue;
            }
        }

        public DynamicObjectType DynamicObjectType { get; private set; }
        public DataEntityState DataEntityState { get; private set; }

        /// <summary>The stored row this object was read from or written to; null for a new object.</summary>
        public long? RowId { get; set; }

        public object this[string name]
        {
            get { return _values[GetProperty(name).Ordinal]; }
            set { _values[GetProperty(name).Ordinal] = value; }
        }

        public object this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        private DynamicProperty GetProperty(string name)
        {
            var p = DynamicObjectType.Properties[name];
            if (p == null)
            {
                throw new ArgumentException(string.Format("{0} has no property {1}", DynamicObjectType.Name, name));
            }
            return p;
        }
    }

    public class DynamicObjectCollection : List<DynamicObject>
    {
        public DynamicObjectCollection(DynamicObjectType itemType)
        {
            DynamicCollectionItemPropertyType = itemType;
        }

        public DynamicObjectCollection(DynamicObjectType itemType, IEnumerable<DynamicObject> items) : base(items)
        {
            DynamicCollectionItemPropertyType = itemType;
        }

        public DynamicObjectType DynamicCollectionItemPropertyType { get; private set; }
    }
}
