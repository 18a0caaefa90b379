// Stand-in for the host platform's SDK: the data store. Each Context.DBId is one SQLite file in
// HostData.Folder; when a file is first opened, the tables of every bill schema (Schema/*.json
// beside the program) and the host's own tables are made.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Microsoft.Data.Sqlite;

namespace Kingdee.BOS
{
    public static class HostData
    {
        private static string _folder;
        private static readonly HashSet<string> _opened = new HashSet<string>();

        /// <summary>The folder of the database files; a default under the temp folder.</summary>
        public static string Folder
        {
            get { return _folder ?? Path.Combine(Path.GetTempPath(), "multilang-host-data"); }
            set { _folder = value; lock (_opened) { _opened.Clear(); } }
        }

        /// <summary>The host's own tables: metadata by model type, permissions and data centers.</summary>
        internal static readonly Dictionary<int, string> ModelTypeTables = new Dictionary<int, string>
        {
            { 790, "T_META_CONVERTRULE" }, { 770, "T_BF_PROCDEF" }, { 780, "T_BF_WRITEBACKRULE" }, { 760, "T_BF_DEFVERSION" }
        };
        internal const string FormTable = "T_META_FORM";

        public static SqliteConnection Open(Context ctx)
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, (ctx.DBId ?? "default") + ".db");
            var conn = new SqliteConnection("Data Source=" + path);
            conn.Open();
            bool first;
            lock (_opened) { first = _opened.Add(path); }
            if (first)
            {
                CreateTables(conn);
            }
            return conn;
        }

        private static void CreateTables(SqliteConnection conn)
        {
            var sql = new List<string>();
            foreach (string table in ModelTypeTables.Values.Concat(new[] { FormTable }))
            {
                sql.Add(string.Format("CREATE TABLE IF NOT EXISTS {0} (FID TEXT, FMODELTYPEID INTEGER, FVERSION TEXT, FDATA TEXT)", table));
                sql.Add(string.Format("CREATE TABLE IF NOT EXISTS {0}_L (FID TEXT, FLOCALEID INTEGER, FNAME TEXT)", table));
            }
            sql.Add("CREATE TABLE IF NOT EXISTS t_SEC_ObjectTypePermission (FOBJECTTYPEID TEXT, FPERMISSIONCONTROL TEXT)");
            sql.Add("CREATE TABLE IF NOT EXISTS T_SEC_FUNCPERMISSION (FUSERID INTEGER, FOBJECTTYPEID TEXT, FPERMISSIONITEMID TEXT)");
            sql.Add("CREATE TABLE IF NOT EXISTS T_BAS_DATACENTER (FID TEXT, FNAME TEXT, FCATEGORY TEXT, FSERVERURL TEXT)");
            foreach (var schema in BillSchema.All)
            {
                var type = schema.ToMetadata().BusinessInfo.GetDynamicObjectType();
                sql.Add(CreateTableSql(type));
                foreach (var cp in type.Properties.OfType<DynamicCollectionProperty>())
                {
                    sql.Add(CreateTableSql(cp.ItemType));
                }
            }
            foreach (string s in sql)
            {
                using (var cmd = new SqliteCommand(s, conn)) { cmd.ExecuteNonQuery(); }
            }
        }

        private static string CreateTableSql(DynamicObjectType type)
        {
            var cols = new List<string>();
            if (type.ParentColumn != null) cols.Add(type.ParentColumn + " INTEGER");
            foreach (var p in type.Properties.Where(p => p.ColumnName != null))
            {
                string t = p.PropertyType == typeof(int) || p.PropertyType == typeof(long) ? "INTEGER"
                    : p.PropertyType == typeof(decimal) ? "NUMERIC" : "TEXT";
                cols.Add(p.ColumnName + " " + t);
            }
            return string.Format("CREATE TABLE IF NOT EXISTS {0} ({1})", type.TableName, string.Join(", ", cols));
        }

        internal static SqliteCommand Command(SqliteConnection conn, string sql, IEnumerable<SqlParam> parameters)
        {
            var cmd = new SqliteCommand(sql, conn);
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    cmd.Parameters.AddWithValue(p.Name, ToDb(p.Value));
                }
            }
            return cmd;
        }

        internal static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is DynamicObject) return ((DynamicObject)value)[0] ?? DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return value;
        }

        internal static object FromDb(object value, DynamicProperty p)
        {
            if (value == null || value is DBNull)
            {
                return p != null && (p.PropertyType == typeof(int) || p.PropertyType == typeof(long)) ? Convert.ChangeType(0, p.PropertyType) : null;
            }
            if (p == null) return value;
            if (p.PropertyType == typeof(int)) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (p.PropertyType == typeof(long)) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (p.PropertyType == typeof(decimal)) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            if (p.PropertyType == typeof(DateTime)) return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (p.PropertyType == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>Rows of a query, each a data object whose properties are the result's columns.</summary>
        internal static DynamicObjectCollection Query(Context ctx, string sql, IEnumerable<SqlParam> parameters)
        {
            using (var conn = Open(ctx))
            using (var cmd = Command(conn, sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                var type = new DynamicObjectType("QueryRow");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    type.RegisterSimpleProperty(reader.GetName(i), typeof(object), null);
                }
                var rows = new DynamicObjectCollection(type);
                while (reader.Read())
                {
                    var row = new DynamicObject(type);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = FromDb(reader.GetValue(i), null);
                    }
                    rows.Add(row);
                }
                return rows;
            }
        }

        internal static int Execute(Context ctx, string sql, IEnumerable<SqlParam> parameters)
        {
            using (var conn = Open(ctx))
            using (var cmd = Command(conn, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Loads the stored objects of a type whose rows meet the SQL condition.</summary>
        internal static DynamicObject[] Load(Context ctx, DynamicObjectType type, string where, IEnumerable<SqlParam> parameters = null)
        {
            using (var conn = Open(ctx))
            {
                return LoadRows(conn, type, string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where, parameters).ToArray();
            }
        }

        private static List<DynamicObject> LoadRows(SqliteConnection conn, DynamicObjectType type, string where, IEnumerable<SqlParam> parameters)
        {
            var list = new List<DynamicObject>();
            using (var cmd = Command(conn, string.Format("SELECT rowid AS ROWID__, * FROM {0}{1} ORDER BY rowid", type.TableName, where), parameters))
            using (var reader = cmd.ExecuteReader())
            {
                var byColumn = type.Properties.Where(p => p.ColumnName != null)
                    .ToDictionary(p => p.ColumnName, StringComparer.OrdinalIgnoreCase);
                while (reader.Read())
                {
                    var obj = new DynamicObject(type) { RowId = reader.GetInt64(0) };
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        DynamicProperty p;
                        if (byColumn.TryGetValue(reader.GetName(i), out p))
                        {
                            obj[p.Ordinal] = FromDb(reader.GetValue(i), p);
                        }
                    }
                    list.Add(obj);
                }
            }
            foreach (var obj in list)
            {
                foreach (var cp in type.Properties.OfType<DynamicCollectionProperty>().Where(c => c.ItemType.TableName != null))
                {
                    var coll = (DynamicObjectCollection)obj[cp.Ordinal];
                    coll.AddRange(LoadRows(conn, cp.ItemType, string.Format(" WHERE {0} = @parent", cp.ItemType.ParentColumn),
                        new[] { new SqlParam("@parent", DbType.Int64, obj[type.PrimaryKey.Ordinal]) }));
                }
            }
            return list;
        }

        /// <summary>Writes a new object as a new row (its key assigned when empty) and a loaded one back to its row, with its entry rows.</summary>
        internal static DynamicObject[] Save(Context ctx, IEnumerable<DynamicObject> objs)
        {
            var saved = objs.ToArray();
            using (var conn = Open(ctx))
            {
                foreach (var obj in saved)
                {
                    SaveRow(conn, obj, null);
                }
            }
            return saved;
        }

        private static void SaveRow(SqliteConnection conn, DynamicObject obj, object parentKey)
        {
            var type = obj.DynamicObjectType;
            var key = type.PrimaryKey;
            object keyValue = obj[key.Ordinal];
            if (keyValue == null || keyValue.ToString() == "" || keyValue.ToString() == "0")
            {
                if (key.PropertyType == typeof(string))
                {
                    obj[key.Ordinal] = Guid.NewGuid().ToString("N");
                }
                else
                {
                    using (var cmd = Command(conn, string.Format("SELECT IFNULL(MAX({0}), 0) + 1 FROM {1}", key.ColumnName, type.TableName), null))
                    {
                        obj[key.Ordinal] = FromDb(cmd.ExecuteScalar(), key);
                    }
                }
            }
            var props = type.Properties.Where(p => p.ColumnName != null).ToList();
            var parameters = props.Select((p, i) => new SqlParam("@p" + i, DbType.Object, obj[p.Ordinal])).ToList();
            if (type.ParentColumn != null)
            {
                parameters.Add(new SqlParam("@parent", DbType.Int64, parentKey));
            }
            string sql;
            if (obj.RowId == null)
            {
                var cols = props.Select(p => p.ColumnName).ToList();
                var values = props.Select((p, i) => "@p" + i).ToList();
                if (type.ParentColumn != null) { cols.Add(type.ParentColumn); values.Add("@parent"); }
                sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT last_insert_rowid();", type.TableName, string.Join(", ", cols), string.Join(", ", values));
            }
            else
            {
                var sets = props.Select((p, i) => p.ColumnName + " = @p" + i).ToList();
                sql = string.Format("UPDATE {0} SET {1} WHERE rowid = {2}; SELECT {2};", type.TableName, string.Join(", ", sets), obj.RowId);
            }
            using (var cmd = Command(conn, sql, parameters))
            {
                obj.RowId = Convert.ToInt64(cmd.ExecuteScalar());
            }
            foreach (var cp in type.Properties.OfType<DynamicCollectionProperty>().Where(c => c.ItemType.TableName != null))
            {
                var items = (DynamicObjectCollection)obj[cp.Ordinal];
                using (var cmd = Command(conn, string.Format("DELETE FROM {0} WHERE {1} = @parent", cp.ItemType.TableName, cp.ItemType.ParentColumn),
                    new[] { new SqlParam("@parent", DbType.Int64, obj[key.Ordinal]) }))
                {
                    cmd.ExecuteNonQuery();
                }
                foreach (var item in items)
                {
                    item.RowId = null;
                    SaveRow(conn, item, obj[key.Ordinal]);
                }
            }
        }
    }

    public class SqlParam
    {
        public SqlParam(string name, DbType type, object value)
        {
            Name = name;
            DbType = type;
            Value = value;
        }

        public string Name { get; private set; }
        public DbType DbType { get; private set; }
        public object Value { get; private set; }
    }
}
