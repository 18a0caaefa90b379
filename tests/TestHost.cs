// Test setup: the stand-in host's data folder, contexts on fresh databases, sample forms and the
// translation entries that the host's lists give the collected words.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiLang.Tests
{
    public static class TestHost
    {
        /// <summary>The data folder of the run, emptied when it starts.</summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "multilang-tests");

        static TestHost()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            HostData.Folder = Folder;
        }

        /// <summary>A context on a database of its own, for user 100 with Chinese as its language.</summary>
        public static Context NewContext(string name = "db")
        {
            var langs = new List<LanguageInfo> { new LanguageInfo { LocaleId = 2052, LocaleName = "zh-CN" } };
            return new Context { DBId = name + Guid.NewGuid().ToString("N"), UserId = 100, UseLanguages = langs, SysLanguages = new List<LanguageInfo>(langs) };
        }

        /// <summary>A form with a head and one entry; each field text is a Chinese caption in 2052.</summary>
        public static FormMetadata SampleForm(string id, string name, params string[] fieldNames)
        {
            var form = new FormMetadata { Id = id };
            form.BusinessInfo.Form = new Form { Id = id, Name = new LocaleValue(name) };
            var head = new HeadEntity { Key = "FBillHead", Name = new LocaleValue("单据头") };
            for (int i = 0; i < fieldNames.Length; i++)
            {
                head.AddField(new Field { Key = "F" + i, Name = new LocaleValue(fieldNames[i]) });
            }
            form.BusinessInfo.Entrys.Add(head);
            form.BusinessInfo.Entrys.Add(new EntryEntity { Key = "FEntity", EntryName = "FEntity", Name = new LocaleValue("明细") });
            return form;
        }

        /// <summary>The tool's context for translating the object from 2052 in the list of form translations.</summary>
        public static LangToolContext LangContext(string formId = "F1", string dest = "1033")
        {
            return new LangToolContext { FormID = formId, SourceLocaleID = "2052", DestLocaleID = dest, ListFormID = FormIdConst.BOS_LangFormTransBill };
        }

        public static BusinessInfo Bill(Context ctx, string formId)
        {
            return MetaDataServiceHelper.GetFormMetaData(ctx, formId).BusinessInfo;
        }

        public static DynamicObject[] Load(Context ctx, string formId, string filter)
        {
            return BusinessDataServiceHelper.Load(ctx, Bill(ctx, formId), null, OQLFilter.CreateHeadEntityFilter(filter));
        }

        /// <summary>A translation solution of the locale pair whose target databases are the given ones.</summary>
        public static void AddSolution(Context toolCtx, int source, int dest, params Context[] targets)
        {
            foreach (var target in targets)
            {
                var row = new DynamicObject(Bill(toolCtx, "BOS_LangTranSolution").GetDynamicObjectType());
                row["SourceLocaleId"] = source;
                row["DestLocaleId"] = dest;
                row["DBId"] = target.DBId;
                BusinessDataServiceHelper.Save(toolCtx, row);
            }
        }

        /// <summary>An untranslated entry for each stored word of the object, as the host's list makes them.</summary>
        public static DynamicObject[] AddEntries(Context toolCtx, string wordBill, string tranBill, string objectId, int source, int dest)
        {
            var entries = Load(toolCtx, wordBill, "FOBJECTID = '" + objectId + "'").Select(word =>
            {
                var entry = new DynamicObject(Bill(toolCtx, tranBill).GetDynamicObjectType());
                entry["BillNo"] = word["Id"].ToString();
                entry["SourceEntryId"] = word["Id"];
                entry["ObjectId"] = objectId;
                entry["SourceValue"] = word["SourceValue"];
                entry["SourceLocaleId"] = source;
                entry["DestLocaleId"] = dest;
                return entry;
            }).ToArray();
            return BusinessDataServiceHelper.Save(toolCtx, entries);
        }
    }
}
