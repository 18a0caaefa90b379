// The host's part, and no more: a tool database and a target database on the stand-in host, a
// sample form with Chinese texts, then collect its words (2052 to 1033), translate and approve
// one entry, and write the translation back into the form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.MultiLang.Command.StateConvertCommand;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

HostData.Folder = Path.Combine(Path.GetTempPath(), "multilang-example");
if (Directory.Exists(HostData.Folder)) Directory.Delete(HostData.Folder, true);
var langs = new List<LanguageInfo> { new LanguageInfo { LocaleId = 2052, LocaleName = "zh-CN" } };
var toolCtx = new Context { DBId = "LangTool", UserId = 100, UseLanguages = langs, SysLanguages = langs };
var targetCtx = new Context { DBId = "Target", UserId = 100, UseLanguages = langs, SysLanguages = langs };

// A sample form in the target database, and a translation solution pointing at that database.
var form = new FormMetadata { Id = "SAL_Order" };
form.BusinessInfo.Form = new Form { Id = "SAL_Order", Name = new LocaleValue("销售订单") };
var head = new HeadEntity { Key = "FBillHead", Name = new LocaleValue("单据头") };
head.AddField(new Field { Key = "FCustomer", Name = new LocaleValue("客户") });
form.BusinessInfo.Entrys.Add(head);
MetaDataServiceHelper.Save(targetCtx, form);
var solution = new DynamicObject(MetaDataServiceHelper.GetFormMetaData(toolCtx, "BOS_LangTranSolution").BusinessInfo.GetDynamicObjectType());
solution["Name"] = "zh-en";
solution["SourceLocaleId"] = 2052;
solution["DestLocaleId"] = 1033;
solution["DBId"] = targetCtx.DBId;
BusinessDataServiceHelper.Save(toolCtx, solution);

// Collect the form's words.
var langCtx = new LangToolContext { FormID = "SAL_Order", SourceLocaleID = "2052", DestLocaleID = "1033", ListFormID = FormIdConst.BOS_LangFormTransBill };
new MultiLangMetaDataProxy(toolCtx, langCtx, targetCtx).SyncMultiLangWordList(true, false, true);

// Translate the form's name, then approve it, on rows loaded from the translation bill.
var tranInfo = MetaDataServiceHelper.GetFormMetaData(toolCtx, FormIdConst.BOS_LangFormTransBill).BusinessInfo;
// The host's list gives each collected word its untranslated entry.
var wordInfo = MetaDataServiceHelper.GetFormMetaData(toolCtx, FormIdConst.BOS_LangFormWordBill).BusinessInfo;
var entries = new List<DynamicObject>();
foreach (var word in BusinessDataServiceHelper.Load(toolCtx, wordInfo, null, OQLFilter.CreateHeadEntityFilter("FOBJECTID = 'SAL_Order'")))
{
    var entry = new DynamicObject(tranInfo.GetDynamicObjectType());
    entry["BillNo"] = word["Id"].ToString();
    entry["SourceEntryId"] = word["Id"];
    entry["ObjectId"] = word["ObjectId"];
    entry["SourceValue"] = word["SourceValue"];
    entry["SourceLocaleId"] = 2052;
    entry["DestLocaleId"] = 1033;
    entries.Add(entry);
}
var words = BusinessDataServiceHelper.Save(toolCtx, entries.ToArray());
var nameRow = words.First(w => w["SourceValue"].ToString() == "销售订单");
nameRow["DestValue"] = "Sales Order";
foreach (var command in new AbstractStateConvertCommand[] { new TranslateCommand(true, "TranHistory"), new ApproveCommand(true, "TranHistory") })
{
    CommandExecuteProxy.ExecuteStateCommand(command, new List<DynamicObject> { nameRow }, toolCtx,
        () => { }, error => Console.WriteLine("failed: " + error),
        results => Console.WriteLine(command.CommandName + ": " + string.Join("; ", results.Select(r => r.Message))));
}

// Write the saved translation back into the form of the target database.
LangToolUtil.SaveOperateDataMeta(toolCtx, langCtx, ResSourceType.Page, new[] { nameRow });

foreach (var row in BusinessDataServiceHelper.Load(toolCtx, tranInfo, null, OQLFilter.CreateHeadEntityFilter("FOBJECTID = 'SAL_Order'")))
{
    Console.WriteLine("{0} -> {1} [{2}]", row["SourceValue"], row["DestValue"], row["DocumentStatus"]);
}
var saved = (FormMetadata)MetaDataServiceHelper.Load(targetCtx, "SAL_Order");
Console.WriteLine("Form name in 1033: " + saved.Name[1033]);
