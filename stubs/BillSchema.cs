// Stand-in for the host platform's SDK: reads the bill schema files (Schema/*.json beside the
// program) into form metadata. A schema names its form id, table, key, fields and entries; a
// field is written "Name[:type][=default][@COLUMN]", type one of string, int, long, decimal,
// datetime or ref (a reference kept as Name_Id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS
{
    internal class BillSchema
    {
        private static List<BillSchema> _all;
        private readonly JObject _root;

        public string FormId { get; private set; }

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Schema"); }
        }

        public static List<BillSchema> All
        {
            get
            {
                if (_all == null)
                {
                    _all = Directory.Exists(Folder)
                        ? Directory.GetFiles(Folder, "*.json").OrderBy(f => f).Select(f => new BillSchema(File.ReadAllText(f))).ToList()
                        : new List<BillSchema>();
                }
                return _all;
            }
        }

        public static BillSchema Find(string formId)
        {
            return All.FirstOrDefault(s => string.Equals(s.FormId, formId, StringComparison.OrdinalIgnoreCase));
        }

        private BillSchema(string json)
        {
            _root = JObject.Parse(json);
            FormId = (string)_root["FormId"];
        }

        private static string Text(JToken e, string name)
        {
            return (string)e[name];
        }

        public FormMetadata ToMetadata()
        {
            var meta = new FormMetadata { Id = FormId, Version = "schema" };
            meta.BusinessInfo.Form = new Form { Id = FormId, Name = new LocaleValue(Text(_root, "Name") ?? FormId) };
            meta.BusinessInfo.Entrys.Add(BuildEntity(new HeadEntity { Key = "FBillHead" }, _root));
            if (_root["Entries"] != null)
            {
                foreach (var e in _root["Entries"])
                {
                    meta.BusinessInfo.Entrys.Add(BuildEntity(new EntryEntity { Key = Text(e, "Key"), EntryName = Text(e, "Name") }, e));
                }
            }
            return meta;
        }

        private static Entity BuildEntity(Entity entity, JToken e)
        {
            entity.TableName = Text(e, "Table");
            entity.KeyColumn = Text(e, "KeyColumn");
            string key = Text(e, "Key");
            if (entity is HeadEntity && key != null)
            {
                var spec = key.Split(':');
                entity.KeyPropertyName = spec[0];
                entity.KeyType = spec.Length > 1 ? spec[1] : null;
            }
            foreach (var f in e["Fields"])
            {
                string spec = (string)f;
                string column = null, defaultValue = null, type = "string";
                int at = spec.IndexOf('@');
                if (at >= 0) { column = spec.Substring(at + 1); spec = spec.Substring(0, at); }
                int eq = spec.IndexOf('=');
                if (eq >= 0) { defaultValue = spec.Substring(eq + 1); spec = spec.Substring(0, eq); }
                int colon = spec.IndexOf(':');
                if (colon >= 0) { type = spec.Substring(colon + 1); spec = spec.Substring(0, colon); }
                entity.AddField(new Field
                {
                    Key = "F" + spec,
                    Name = new LocaleValue(spec),
                    PropertyName = spec,
                    FieldName = column,
                    ValueType = type,
                    DefaultValue = defaultValue
                });
            }
            return entity;
        }
    }
}
