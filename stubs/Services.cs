// Stand-in for the host platform's SDK: the data, query, metadata and script services, over the
// SQLite files of HostData. Metadata is kept per database as JSON with its version and its name
// per locale; a load gives a copy.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BusinessFlowElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ElementMetadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Newtonsoft.Json;

namespace Kingdee.BOS.ServiceHelper
{
    public static class BusinessDataServiceHelper
    {
        public static DynamicObject Save(Context ctx, DynamicObject data)
        {
            return HostData.Save(ctx, new[] { data })[0];
        }

        public static DynamicObject[] Save(Context ctx, DynamicObject[] datas)
        {
            return HostData.Save(ctx, datas);
        }

        public static DynamicObject[] Save(Context ctx, BusinessInfo businessInfo, DynamicObject[] datas, OperateOption option, string operationNumber)
        {
            // The business info, option and operation number are ignored in this stub, and the
            // rows go straight to HostData. The platform instead runs the named operation, with
            // its validation and plug-ins.
            return HostData.Save(ctx, datas);
        }

        public static DynamicObject Save(Context ctx, BusinessInfo businessInfo, DynamicObject data, OperateOption option, string operationNumber)
        {
            return HostData.Save(ctx, new[] { data })[0];
        }

        /// <summary>The filter's text is the SQL condition on the head table.</summary>
        public static DynamicObject[] Load(Context ctx, BusinessInfo businessInfo, List<SelectorItemInfo> selector, OQLFilter filter)
        {
            // The selector is ignored here, so whole objects are loaded, whereas the platform
            // loads only the selected properties.
            return HostData.Load(ctx, businessInfo.GetDynamicObjectType(), filter == null ? null : filter.FilterString);
        }

        public static DynamicObject[] Load(Context ctx, DynamicObjectType type, QueryBuilderParemeter parameter)
        {
            return HostData.Load(ctx, type, parameter.FilterClauseWihtKey);
        }

        public static DynamicObject LoadSingle(Context ctx, object pk, DynamicObjectType type, OperateOption option)
        {
            return HostData.Load(ctx, type, type.PrimaryKey.ColumnName + " = @pk", new[] { new SqlParam("@pk", DbType.Object, pk) }).FirstOrDefault();
        }
    }

    public static class DBServiceHelper
    {
        public static DynamicObjectCollection ExecuteDynamicObject(Context ctx, string strSql, DynamicObjectType resultType = null, object transaction = null,
            CommandType commandType = CommandType.Text, params SqlParam[] paramList)
        {
            // The result type, transaction and command type are ignored in this stub, whereas the
            // platform runs the command within the given transaction.
            return HostData.Query(ctx, strSql, paramList);
        }

        public static int Execute(Context ctx, string strSql, List<SqlParam> paramList)
        {
            return HostData.Execute(ctx, strSql, paramList);
        }
    }

    public static class QueryServiceHelper
    {
        /// <summary>Selects the given columns from the table of the form's head.</summary>
        public static DynamicObjectCollection GetDynamicObjectCollection(Context ctx, QueryBuilderParemeter parameter, List<SqlParam> paramList)
        {
            var meta = MetaDataServiceHelper.GetFormMetaData(ctx, parameter.FormId);
            string sql = string.Format("SELECT {0} FROM {1}{2}", string.Join(", ", parameter.SelectItems.Select(s => s.Key)),
                meta.BusinessInfo.GetDynamicObjectType().TableName,
                string.IsNullOrWhiteSpace(parameter.FilterClauseWihtKey) ? "" : " WHERE " + parameter.FilterClauseWihtKey);
            return HostData.Query(ctx, sql, paramList);
        }
    }

    public static class MetaDataServiceHelper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private static string TableOf(int modelTypeId)
        {
            string table;
            return HostData.ModelTypeTables.TryGetValue(modelTypeId, out table) ? table : HostData.FormTable;
        }

        private static AbstractBusinessMetadata LoadRow(Context ctx, string table, string id)
        {
            var rows = HostData.Query(ctx, string.Format("SELECT FVERSION, FDATA FROM {0} WHERE FID = @id", table), new[] { new SqlParam("@id", DbType.String, id) });
            if (rows.Count == 0)
            {
                return table == HostData.FormTable && BillSchema.Find(id) != null ? BillSchema.Find(id).ToMetadata() : null;
            }
            var meta = JsonConvert.DeserializeObject<AbstractBusinessMetadata>((string)rows[0]["FDATA"], Settings);
            meta.Version = (string)rows[0]["FVERSION"];
            return meta;
        }

        public static AbstractBusinessMetadata Load(Context ctx, string id, bool isRuntime = true)
        {
            return LoadRow(ctx, HostData.FormTable, id);
        }

        /// <summary>Loads a layout of a form: the form metadata saved under the layout's id.</summary>
        public static AbstractBusinessMetadata Load(Context ctx, string objectId, string layoutId, bool isRuntime)
        {
            var meta = LoadRow(ctx, HostData.FormTable, layoutId) as FormMetadata;
            if (meta != null)
            {
                meta.LayoutViewVersion = meta.Version;
            }
            return meta;
        }

        public static AbstractBusinessMetadata LoadByModelTypeId(Context ctx, string id, int modelTypeId, bool isRuntime)
        {
            return LoadRow(ctx, TableOf(modelTypeId), id);
        }

        /// <summary>Saves the metadata with a new version; a layout is saved under its layout id.</summary>
        public static void Save(Context ctx, AbstractBusinessMetadata metadata)
        {
            var form = metadata as FormMetadata;
            string id = form != null && !string.IsNullOrWhiteSpace(form.LayoutViewId) ? form.LayoutViewId : metadata.Id;
            string table = form != null ? HostData.FormTable : TableOf(metadata.ModelTypeId);
            metadata.Version = Guid.NewGuid().ToString("N");
            if (form != null && !string.IsNullOrWhiteSpace(form.LayoutViewId))
            {
                form.LayoutViewVersion = metadata.Version;
            }
            var idParam = new SqlParam("@id", DbType.String, id);
            HostData.Execute(ctx, string.Format("DELETE FROM {0} WHERE FID = @id; DELETE FROM {0}_L WHERE FID = @id", table), new[] { idParam });
            HostData.Execute(ctx, string.Format("INSERT INTO {0} (FID, FMODELTYPEID, FVERSION, FDATA) VALUES (@id, @type, @version, @data)", table), new[]
            {
                idParam,
                new SqlParam("@type", DbType.Int32, metadata.ModelTypeId),
                new SqlParam("@version", DbType.String, metadata.Version),
                new SqlParam("@data", DbType.String, JsonConvert.SerializeObject(metadata, typeof(AbstractBusinessMetadata), Settings))
            });
            if (metadata.Name != null)
            {
                foreach (var name in metadata.Name)
                {
                    HostData.Execute(ctx, string.Format("INSERT INTO {0}_L (FID, FLOCALEID, FNAME) VALUES (@id, @locale, @name)", table), new[]
                    {
                        idParam, new SqlParam("@locale", DbType.Int32, name.Key), new SqlParam("@name", DbType.String, name.Value)
                    });
                }
            }
        }

        public static List<DomainModel> GetDomainModelList(Context ctx, List<int> modelTypeIds)
        {
            // This stub makes models that hold only the given type ids without reading any
            // database, unlike the platform, which returns the stored domain models.
            return modelTypeIds.Select(id => new DomainModel { ModelTypeId = id }).ToList();
        }

        public static string GetFormMetaDataVison(Context ctx, string formId)
        {
            var rows = HostData.Query(ctx, string.Format("SELECT FVERSION FROM {0} WHERE FID = @id", HostData.FormTable), new[] { new SqlParam("@id", DbType.String, formId) });
            return rows.Count > 0 ? (string)rows[0]["FVERSION"] : BillSchema.Find(formId) != null ? "schema" : null;
        }

        public static FormMetadata GetFormMetaData(Context ctx, string formId)
        {
            return Load(ctx, formId) as FormMetadata;
        }
    }

    public static class ConvertServiceHelper
    {
        public static ConvertRuleMetadata GetConvertRule(Context ctx, string id)
        {
            return MetaDataServiceHelper.LoadByModelTypeId(ctx, id, 790, true) as ConvertRuleMetadata;
        }
    }

    public static class BusinessFlowServiceHelper
    {
        public static BusinessFlowMetadata LoadFlowVersionMetadata(Context ctx, string id)
        {
            return MetaDataServiceHelper.LoadByModelTypeId(ctx, id, 760, true) as BusinessFlowMetadata;
        }
    }

    public static class SQLScriptServiceHelper
    {
        /// <summary>
        /// Gives the rows of the table that meet the condition as INSERT statements under "SQLScript",
        /// and, when there are rows, as an XML document under the table's name.
        /// </summary>
        public static Dictionary<string, string> GenInsertSQLScript(Context ctx, string dbName, string tableName, string whereSql,
            string orderBy, string excludeColumns, string selectColumns)
        {
            // The database name, order and excluded columns are ignored in this stub. The platform
            // orders the rows and leaves the excluded columns out.
            var rows = HostData.Query(ctx, string.Format("SELECT {0} FROM {1} WHERE {2}", selectColumns, tableName, whereSql), null);
            var result = new Dictionary<string, string>();
            var lines = new List<string>();
            var xml = new XElement("DataTable", new XAttribute("Name", tableName));
            foreach (var row in rows)
            {
                var props = row.DynamicObjectType.Properties.ToList();
                lines.Add(string.Format("INSERT INTO {0} ({1}) VALUES ({2});", tableName, string.Join(", ", props.Select(p => p.Name)),
                    string.Join(", ", props.Select(p => Literal(row[p.Ordinal])))));
                xml.Add(new XElement("Row", props.Select(p => new XElement(p.Name, Convert.ToString(row[p.Ordinal], CultureInfo.InvariantCulture)))));
            }
            result["SQLScript"] = string.Join(Environment.NewLine, lines);
            if (rows.Count > 0)
            {
                result[tableName] = xml.ToString();
            }
            return result;
        }

        private static string Literal(object value)
        {
            if (value == null) return "NULL";
            if (value is long || value is int || value is double) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return "N'" + value.ToString().Replace("'", "''") + "'";
        }
    }

    public static class PermissionServiceHelper
    {
        /// <summary>An object without permission control passes; else the user needs a row of T_SEC_FUNCPERMISSION for the object and item.</summary>
        public static Core.Permission.PermissionAuthResult FuncPermissionAuth(Context ctx, Core.Permission.BusinessObject businessObject, string permissionItemId)
        {
            bool passed = businessObject.PermissionControl == 0 || HostData.Query(ctx,
                "SELECT 1 FROM T_SEC_FUNCPERMISSION WHERE FUSERID = @user AND FOBJECTTYPEID = @form AND FPERMISSIONITEMID = @item", new[]
                {
                    new SqlParam("@user", DbType.Int64, ctx.UserId),
                    new SqlParam("@form", DbType.String, businessObject.Id),
                    new SqlParam("@item", DbType.String, permissionItemId)
                }).Count > 0;
            return new Core.Permission.PermissionAuthResult { Id = businessObject.pkId ?? "", Passed = passed };
        }

        public static List<Core.Permission.PermissionAuthResult> FuncPermissionAuth(Context ctx, List<Core.Permission.BusinessObject> businessObjects, string permissionItemId)
        {
            return businessObjects.Select(b => FuncPermissionAuth(ctx, b, permissionItemId)).ToList();
        }
    }

    /// <summary>The data centers of a server, read from table T_BAS_DATACENTER of the database "ManagementCenter".</summary>
    public static class DataCenterService
    {
        public static List<DataCenterInfo.DataCenter> GetDataCentersFromMC(string serverUrl, Context.DataBaseCategory category)
        {
            var rows = HostData.Query(new Context { DBId = "ManagementCenter" },
                "SELECT FID, FNAME FROM T_BAS_DATACENTER WHERE FSERVERURL = @url AND FCATEGORY = @category", new[]
                {
                    new SqlParam("@url", DbType.String, serverUrl), new SqlParam("@category", DbType.String, category.ToString())
                });
            return rows.Select(r => new DataCenterInfo.DataCenter { Id = (string)r["FID"], Name = (string)r["FNAME"], Category = category }).ToList();
        }
    }
}
