/*
 * Runs three jobs of the multi-language tool end to end over two contexts: a tool database holding
 * words and translations, and a target database holding form metadata. The jobs are collecting a
 * form's words, translating and approving an entry with history, and writing a translation back
 * into the target form.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.MultiLang.Command.StateConvertCommand;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace MultiLang.Tests
{
    /// <summary>One short test each for collecting a form's words, translating and approving them, and writing them back, through the library as a form plug-in joins it.</summary>
    public class JobTests
    {
        [Fact]
        public void SyncCollectsTheFormsWordsWithAnIndexRecord()
        {
            var tool = TestHost.NewContext("tool");
            var target = TestHost.NewContext("target");
            // The sample form F1 carries a name and two field captions; the collected words also
            // include two further texts.
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单", "客户", "数量"));

            // Collects F1's words from the target into the tool database.
            new MultiLangMetaDataProxy(tool, TestHost.LangContext("F1"), target).SyncMultiLangWordList();

            var words = TestHost.Load(tool, FormIdConst.BOS_LangFormWordBill, "FOBJECTID = 'F1'");
            Assert.Equal(new[] { "单据头", "销售订单", "客户", "数量", "明细" }.OrderBy(s => s), words.Select(w => w["SourceValue"].ToString()).OrderBy(s => s));
            // Every word is stored in source locale 2052.
            Assert.All(words, w => Assert.Equal(2052, w["LocaleId"]));
            // One index record is kept for F1 and the 2052 to 1033 pair.
            Assert.Single(TestHost.Load(tool, FormIdConst.BOS_LangFormIndexBill, "FOBJECTID = 'F1' AND FSOURCELOCALEID = 2052 AND FDESTLOCALEID = 1033"));
        }

        [Fact]
        public void TranslateThenApproveSavesTheEntryWithHistory()
        {
            var tool = TestHost.NewContext("tool");
            var target = TestHost.NewContext("target");
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单"));
            new MultiLangMetaDataProxy(tool, TestHost.LangContext("F1"), target).SyncMultiLangWordList();
            // Builds translation entries from the collected words and picks the one for the form
            // name.
            var entry = TestHost.AddEntries(tool, FormIdConst.BOS_LangFormWordBill, FormIdConst.BOS_LangFormTransBill, "F1", 2052, 1033)
                .First(e => e["SourceValue"].ToString() == "销售订单");
            entry["DestValue"] = "Sales Order";
            bool succeeded = false;
            var shown = new List<OperateResultCollection>();

            // Translate and then Approve run on the same in-memory entry; both keep history under
            // TranHistory, and the failure callback fails the test.
            CommandExecuteProxy.ExecuteStateCommand(new TranslateCommand(true, "TranHistory"), new List<DynamicObject> { entry }, tool,
                () => succeeded = true, e => Assert.Fail(e), shown.Add);
            CommandExecuteProxy.ExecuteStateCommand(new ApproveCommand(true, "TranHistory"), new List<DynamicObject> { entry }, tool,
                () => { }, e => Assert.Fail(e), shown.Add);

            Assert.True(succeeded);
            var saved = TestHost.Load(tool, FormIdConst.BOS_LangFormTransBill, "FSOURCEVALUE = '销售订单'").Single();
            Assert.Equal("C", saved["DocumentStatus"]);
            // The approver stamp is user 100.
            Assert.Equal(100L, saved["ApproverId_Id"]);
            // History holds both steps in order: the new translation after the arrow, then the
            // approve line.
            Assert.Equal(new[] { " --> Sales Order", "审核" }, ((DynamicObjectCollection)saved["TranHistory"]).Select(h => h["ModText"].ToString()));
            Assert.All(shown, r => Assert.True(r.Single().SuccessStatus));
        }

        [Fact]
        public void SaveOperateDataMetaWritesTheTranslationIntoTheTargetForm()
        {
            var tool = TestHost.NewContext("tool");
            var target = TestHost.NewContext("target");
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单"));
            string version = MetaDataServiceHelper.GetFormMetaDataVison(target, "F1");
            // A solution for 2052 to 1033 aimed at the target is registered before the write-back.
            TestHost.AddSolution(tool, 2052, 1033, target);
            new MultiLangMetaDataProxy(tool, TestHost.LangContext("F1"), target).SyncMultiLangWordList();
            var entry = TestHost.AddEntries(tool, FormIdConst.BOS_LangFormWordBill, FormIdConst.BOS_LangFormTransBill, "F1", 2052, 1033)
                .First(e => e["SourceValue"].ToString() == "销售订单");
            entry["DestValue"] = "Sales Order";
            // The translation is saved in the tool database before it is written back.
            BusinessDataServiceHelper.Save(tool, entry);

            // Writes the entry's translation into the target form's metadata.
            Assert.True(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("F1"), ResSourceType.Page, new[] { entry }));

            // The form name gains its 1033 value.
            Assert.Equal("Sales Order", ((FormMetadata)MetaDataServiceHelper.Load(target, "F1")).Name[1033]);
            // The metadata version read before the write is unchanged after it.
            Assert.Equal(version, MetaDataServiceHelper.GetFormMetaDataVison(target, "F1"));
        }
    }
}
