/*
 * Drives the translation-entry workflow against a test host: state-convert commands run through
 * CommandExecuteProxy over saved rows of the form-translation bill, word banks fill through
 * WordBankProxy, and LangToolUtil copies and cancels translations across rows. The search
 * descriptors and LangToolContext are also checked for their names and messages. Most tests build
 * rows with Entries, which saves and then reloads them, so each row carries stored ids and can be
 * compared with what a command later writes back. Rows are indexed in the order of the specs
 * given, and results name a row by its BillNo N0, N1, and so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.MultiLang.Command.StateConvertCommand;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.LangEntity.SearchEntity;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace MultiLang.Tests
{
    public class EntryTests
    {
        /// <summary>
        /// Form id of the form-translation bill; the helpers save, load and build views over this
        /// bill unless a test names another.
        /// </summary>
        private const string Tran = FormIdConst.BOS_LangFormTransBill;

        // Entries "source|dest|status|invalid", saved and reloaded.
        private static DynamicObject[] Entries(Context ctx, params string[] specs)
        {
            // The bill's dynamic type supplies the fields, so every key set below must exist in
            // it.
            var type = TestHost.Bill(ctx, Tran).GetDynamicObjectType();
            // Each spec splits on '|' into source, dest, document status and invalid status, and
            // its index i gives BillNo "N"+i and SourceEntryId 10+i. For example, "x|Old|C|A" at
            // index 1 becomes N1 with SourceEntryId 11, SourceValue x, DestValue Old, status C and
            // valid A. Locales are always 2052 to 1033. A spec with fewer than four parts throws
            // at v[3], and an empty part, as in "x||A|A", stores an empty DestValue.
            BusinessDataServiceHelper.Save(ctx, specs.Select((s, i) =>
            {
                var v = s.Split('|');
                var e = new DynamicObject(type);
                e["BillNo"] = "N" + i; e["SourceEntryId"] = 10L + i; e["SourceValue"] = v[0]; e["DestValue"] = v[1];
                e["DocumentStatus"] = v[2]; e["InvalideStatus"] = v[3]; e["SourceLocaleId"] = 2052; e["DestLocaleId"] = 1033;
                return e;
            }).ToArray());
            // Reloads every row of the bill with the filter "1 = 1"; callers index the result as
            // if it holds just these rows, in spec order.
            return TestHost.Load(ctx, Tran, "1 = 1");
        }

        private static DynamicObjectCollection History(DynamicObject e) { return (DynamicObjectCollection)e["TranHistory"]; }

        /// <summary>
        /// Maps a case name to its command; k names the history entry "TranHistory" only when h
        /// turns history on, and is null otherwise. Any unmatched name, "Valid" included, falls to
        /// ValidCommand.
        /// </summary>
        private static AbstractStateConvertCommand Command(string name, bool h)
        {
            string k = h ? "TranHistory" : null;
            switch (name)
            {
                case "Translate": return new TranslateCommand(h, k);
                case "Approve": return new ApproveCommand(h, k);
                case "UnApprove": return new UnApproveCommand(h, k);
                case "CancelTranslate": return new CancelTranslateCommand(h, k);
                // InValidCommand and ValidCommand also take the source type, here Page.
                case "InValid": return new InValidCommand(ResSourceType.Page, h, k);
                default: return new ValidCommand(ResSourceType.Page, h, k);
            }
        }

        // The good row is converted, stamped, saved (history if asked); the bad one gets an error, unsaved.
        [Theory]
        [InlineData("Translate", "x|Done|A|A", "x|Old|C|A", "B", "A", "ModifierId_Id", 100L, " --> Done")]
        [InlineData("Approve", "x|Done|B|A", "x||A|A", "C", "A", "ApproverId_Id", 100L, "审核")]
        [InlineData("UnApprove", "x|Done|C|A", "x|Done|B|A", "B", "A", "ApproverId_Id", 0L, "反审核")]
        [InlineData("CancelTranslate", "x|Done|B|A", "x|Done|C|A", "A", "A", "ModifierId_Id", 0L, "取消翻译")]
        [InlineData("InValid", "x|Done|B|A", "x|Done|B|B", "B", "B", "InvaliderId_Id", 100L, "失效")]
        [InlineData("Valid", "x|Done|B|B", "x|Done|B|A", "B", "A", "InvaliderId_Id", 0L, "反失效")]
        public void EachCommandConvertsTheRowItAcceptsAndRejectsTheOther(string name, string good, string bad,
            string status, string invalid, string stamp, long stampValue, string historyText)
        {
            // Each case runs twice, with and without history, on a new context and new rows each
            // pass.
            foreach (bool history in new[] { true, false })
            {
                var tool = TestHost.NewContext("tool");
                var rows = Entries(tool, good, bad);
                // Starts all three stamp fields on the good row at the opposite of the expected
                // value: 7 when the command should clear the stamp, 0 when it should set it. The
                // stamp check therefore passes only if the command wrote the field; for UnApprove,
                // ApproverId_Id starts at 7 and must end at 0.
                rows[0]["ModifierId_Id"] = rows[0]["ApproverId_Id"] = rows[0]["InvaliderId_Id"] = stampValue == 0 ? 7L : 0L;
                // Changed in memory only: had the rejected row been saved, its stored SourceValue
                // would read "unsaved", so the later check for "x" proves it was not.
                rows[1]["SourceValue"] = "unsaved";
                bool succeeded = false;
                var results = new List<OperateResultCollection>();

                // The failure callback fails the test, so no message may reach it; each result
                // collection is kept for the checks.
                CommandExecuteProxy.ExecuteStateCommand(Command(name, history), rows.ToList(), tool, () => succeeded = true, e => Assert.Fail(e), results.Add);

                Assert.True(succeeded);
                // The batch still counts as succeeded with one row rejected: exactly one result
                // fails, and its PKValue is the bad row's BillNo N1.
                var error = Assert.Single(results.Single(), r => !r.SuccessStatus);
                Assert.Equal("N1", error.PKValue);
                var saved = TestHost.Load(tool, Tran, "1 = 1");
                // For Translate, the good row "x|Done|A|A" is saved as status B and stays valid A.
                Assert.Equal(new[] { status, invalid }, new[] { saved[0]["DocumentStatus"], saved[0]["InvalideStatus"] });
                Assert.Equal(stampValue, saved[0][stamp]);
                // With history on, the good row holds exactly one line whose ModText is the case's
                // text, e.g. " --> Done" for Translate, the arrow followed by the new DestValue;
                // with history off it holds none.
                Assert.Equal(history ? new[] { historyText } : new string[0], History(saved[0]).Select(h => h["ModText"].ToString()));
                Assert.Equal("x", saved[1]["SourceValue"]);
                // The rejected row keeps its stored text and gets no history line.
                Assert.Empty(History(saved[1]));
            }
        }

        [Fact]
        public void ResultsPerRowAndCallbacksFollowWhatPassed()
        {
            var tool = TestHost.NewContext("tool");
            // Three rows in status B; the third has no translation.
            var rows = Entries(tool, "x|A1|B|A", "y|B1|B|A", "z||B|A");
            var results = new List<OperateResultCollection>();
            var failures = new List<string>();
            bool succeeded = false;

            // Base Execute: a result per row; Translate: one per batch, cleared text back to A, with history.
            CommandExecuteProxy.ExecuteStateCommand(new ApproveCommand(), rows.Take(2).ToList(), tool, () => { }, failures.Add, results.Add);
            // ApproveCommand reports one result per row, named by BillNo.
            Assert.Equal(new[] { "N0", "N1" }, results[0].Select(r => r.PKValue));
            // A null DestValue still translates: the row returns to status A, and its history
            // reads " --> " with nothing after the arrow.
            rows[2]["DestValue"] = null;
            CommandExecuteProxy.ExecuteStateCommand(new TranslateCommand(true, "TranHistory"), rows.Skip(2).ToList(), tool, () => { }, failures.Add, results.Add);
            // TranslateCommand reports the whole batch as a single result.
            Assert.True(Assert.Single(results[1]).SuccessStatus);
            var cleared = TestHost.Load(tool, Tran, "FBILLNO = 'N2'").Single();
            Assert.Equal(new object[] { "A", " --> " }, new[] { cleared["DocumentStatus"], History(cleared).Single()["ModText"] });
            // The first call moved N0 and N1 on, so approving them again fails both rows and the
            // success callback is not called.
            CommandExecuteProxy.ExecuteStateCommand(new ApproveCommand(), rows.Take(2).ToList(), tool, () => succeeded = true, failures.Add, results.Add);
            Assert.False(succeeded);
            Assert.Equal(new[] { false, false }, results[2].Select(r => r.SuccessStatus));
            // An empty list calls nothing; an exception goes to onFail.
            CommandExecuteProxy.ExecuteStateCommand(new ApproveCommand(), new List<DynamicObject>(), tool, () => succeeded = true, failures.Add, results.Add);
            // A blank history key with history on throws; its message reaches the failure
            // callback, and no result or success follows.
            CommandExecuteProxy.ExecuteStateCommand(new InValidCommand(ResSourceType.Page, true, " "), rows.ToList(), tool, () => succeeded = true, failures.Add, results.Add);
            Assert.False(succeeded);
            // Three result sets remain, from the first three calls only.
            Assert.Equal(3, results.Count);
            // Having a single failure also shows that none of the earlier calls reported one.
            Assert.Contains("HistoryEntryKey", Assert.Single(failures));
        }

        /// <summary>
        /// WordBankProxy writes its operate results and messages to this view, where the tests read
        /// them.
        /// </summary>
        private static FormView View(Context ctx)
        {
            return new FormView(ctx, MetaDataServiceHelper.GetFormMetaData(ctx, Tran));
        }

        private static List<DynamicObject> Words(Context ctx, params string[] sources)
        {
            // Each source gets its upper-case form as its translation, in status B and valid; "a"
            // becomes "a|A|B|A".
            return Entries(ctx, sources.Select(s => s + "|" + s.ToUpper() + "|B|A").ToArray()).ToList();
        }

        [Fact]
        public void CommonWordBankStoresEachWordOnceAndAnswersPerCount()
        {
            var ctx = TestHost.NewContext();
            var view = View(ctx);
            var words = Words(ctx, "a", "b", "c");
            var proxy = new WordBankProxy(view);

            // Calls in order: a and b, a again, c, then an empty list, all with source type 1.
            proxy.CommitToCommonWordBank(words.Take(2).ToList(), 1);
            proxy.CommitToCommonWordBank(words.Take(1).ToList(), 1);
            proxy.CommitToCommonWordBank(words.Skip(2).ToList(), 1);
            proxy.CommitToCommonWordBank(new List<DynamicObject>(), 1);

            // Only one operate-result set is recorded, and all its results succeed.
            Assert.True(Assert.Single(view.OperateResults).Key.All(r => r.SuccessStatus));
            // Three messages in call order, the first for the refused repeat of a.
            Assert.Equal(new[] { "提交失败,已经存在相同词条!", "提交成功!", "请选择要提交的词条" }, view.Messages);
            var bank = TestHost.Load(ctx, FormIdConst.BOS_LangCommonWordsBill, "1 = 1");
            // The bank holds each word once, with its upper-case translation and source type 1.
            Assert.Equal(new[] { "a|A|1", "b|B|1", "c|C|1" }, bank.Select(w => w["SourceValue"] + "|" + w["DestValue"] + "|" + w["SourceType"]));
        }

        [Fact]
        public void DomainWordBankKeepsAWordPerDomainAndRefusesRepeatsInABatch()
        {
            var ctx = TestHost.NewContext();
            var view = View(ctx);
            var words = Words(ctx, "a", "b");
            var proxy = new WordBankProxy(view);

            // Commits a to T1/S1, then a and b to the same domain, then a to T2/S1.
            proxy.CommitToDomainWordBank(words.Take(1).ToList(), 2, "T1", "S1");
            proxy.CommitToDomainWordBank(words, 2, "T1", "S1");
            proxy.CommitToDomainWordBank(words.Take(1).ToList(), 2, "T2", "S1");

            // The single result set belongs to the two-word call: the repeat of a fails and b
            // succeeds.
            Assert.Equal(new[] { false, true }, Assert.Single(view.OperateResults).Key.Select(r => r.SuccessStatus));
            Assert.Equal(new[] { "提交成功!", "提交成功!" }, view.Messages);
            var bank = TestHost.Load(ctx, FormIdConst.BOS_LangDomainWordsBill, "1 = 1");
            // a is stored once per domain, T1 and T2, and the refused repeat adds no row.
            Assert.Equal(new[] { "a|T1|S1", "b|T1|S1", "a|T2|S1" }, bank.Select(w => w["SourceValue"] + "|" + w["TopClassId"] + "|" + w["SubSystemId"]));
            // Domain commits leave the common bank empty.
            Assert.Empty(TestHost.Load(ctx, FormIdConst.BOS_LangCommonWordsBill, "1 = 1"));
        }

        [Fact]
        public void BatchTranThenBatchCancelTranOnEntriesOfOneSourceText()
        {
            var tool = TestHost.NewContext("tool");
            // User 100 named admin is saved so that the modifier stamp resolves to a named user.
            var user = new DynamicObject(TestHost.Bill(tool, "SEC_User").GetDynamicObjectType());
            user["Id"] = 100L; user["Name"] = "admin";
            BusinessDataServiceHelper.Save(tool, user);
            // Five rows: a translated x in B, an untranslated x, an approved x, an invalidated
            // untranslated x, and an untranslated y.
            var rows = Entries(tool, "x|Done|B|A", "x||A|A", "x|Old|C|A", "x||A|B", "y||A|A");
            var entries = new DynamicObjectCollection(rows[0].DynamicObjectType, rows);
            var info = TestHost.Bill(tool, Tran);

            // Copies rows[0]'s translation to the entries with the same source text. Only index 1
            // takes it, because the approved, invalidated and other-source rows are left alone;
            // the returned list names the indexes changed.
            Assert.Equal(new[] { 1 }, LangToolUtil.BatchTran(tool, info, new List<DynamicObject> { rows[0] }, entries, "TranHistory"));
            // The changed row is stamped with user 100 in memory.
            Assert.Equal("admin", ((DynamicObject)rows[1]["ModifierId"])["Name"]);
            var saved = TestHost.Load(tool, Tran, "1 = 1");
            Assert.Equal(new[] { "Done|B", "Done|B", "Old|C", "|A", "|A" }, saved.Select(e => e["DestValue"] + "|" + e["DocumentStatus"]));
            Assert.Equal(" --> Done", History(saved[1]).Single()["ModText"]);

            // Cancels the copies made from rows[0]: row 1 returns to an empty A with a second
            // history line and its modifier cleared to 0, while rows[0] and the others keep their
            // state.
            LangToolUtil.BatchCancelTran(tool, info, rows[0], entries, "TranHistory");
            saved = TestHost.Load(tool, Tran, "1 = 1");
            Assert.Equal(new[] { "Done|B", "|A", "Old|C", "|A", "|A" }, saved.Select(e => e["DestValue"] + "|" + e["DocumentStatus"]));
            Assert.Equal(new[] { " --> Done", "取消翻译!" }, History(saved[1]).Select(h => h["ModText"].ToString()));
            Assert.Equal(0L, saved[1]["ModifierId_Id"]);
        }

        [Fact]
        public void SyncCurSelectRowCopiesTheOneSelectedRowsTranslation()
        {
            var ctx = TestHost.NewContext();
            var form = TestHost.SampleForm("LangList", "词条");
            // Adds a DestValue field to the sample form's FEntity so that grid rows carry their
            // translation.
            form.BusinessInfo.GetEntity("FEntity").AddField(new Field { Key = "FDestValue", PropertyName = "DestValue" });
            var view = new FormView(ctx, form);
            // Rows: Save translated as Keep, save untranslated, Save already holding keep, and
            // Other untranslated.
            var rows = Entries(ctx, "Save|Keep|B|A", "save||A|A", "Save|keep|A|A", "Other||A|A");
            ((DynamicObjectCollection)view.Model.DataObject["FEntity"]).AddRange(rows);
            var grid = view.GetControl<EntryGrid>("FEntity");

            // With two rows selected nothing is synced, and the first message is shown.
            grid.SelectedRows = new[] { 0, 1 };
            Assert.Empty(LangToolUtil.SyncCurSelectRow(view, "FEntity", new AbstractDynamicObjectFilter()));
            grid.SelectedRows = new[] { 0 };
            // With row 0 selected, Keep goes only to the untranslated row whose source differs
            // from Save only by case; the row holding keep and the Other row keep their values.
            var changed = LangToolUtil.SyncCurSelectRow(view, "FEntity", new AbstractDynamicObjectFilter());
            // A second call finds nothing left to sync.
            var again = LangToolUtil.SyncCurSelectRow(view, "FEntity", new AbstractDynamicObjectFilter());

            // Changed rows are keyed by SourceEntryId: the save row has index 1, so 10 + 1 gives
            // "11".
            Assert.Equal(new[] { "11" }, changed.Keys);
            // Other's null DestValue is read as an empty string.
            Assert.Equal(new[] { "Keep", "Keep", "keep", "" }, rows.Select(r => (r["DestValue"] ?? "").ToString()));
            Assert.Empty(again);
            Assert.Equal(new[] { "请选择或只允许选一行分录！", "同步了1行词条的目标语言，确定后请保存！", "未找到需要同步的词条！" }, view.Messages);
        }

        [Theory]
        [InlineData(typeof(MetaDataObject), "界面翻译", "t_bas_resmetadatawordstran", FormIdConst.BOS_LangFormTransBill)]
        [InlineData(typeof(XmlDataObject), "界面翻译", "t_bas_resxmldatawordstran", FormIdConst.BOS_LangXmlTransBill)]
        [InlineData(typeof(InitDataObject), "预插数据", "t_bas_resinitdataitemtran", FormIdConst.BOS_LangInitDataTransBill)]
        [InlineData(typeof(CodeStringOjbect), "程序提示语", "T_BAS_RESTEXTTRAN", FormIdConst.BOS_LangCodeStringTransBill)]
        [InlineData(typeof(CommonWordObject), "公共词库", "t_bas_rescommonwords", FormIdConst.BOS_LangCommonWordsBill)]
        [InlineData(typeof(DomainWordObject), "领域词库", "t_bas_resdomainwords", FormIdConst.BOS_LangDomainWordsBill)]
        public void DescriptorNamesItsLibraryAndBill(Type kind, string caption, string table, string formId)
        {
            var ctx = TestHost.NewContext();
            // Each descriptor type is built with the context as its only constructor argument and
            // used through SearchBaseObject.
            var d = (SearchBaseObject)Activator.CreateInstance(kind, ctx);

            Assert.Equal(new[] { caption, table, formId }, new[] { d.Caption, d.TableName, d.FormId });
            // The descriptor's dynamic type maps to the same table and has a SourceValue property.
            Assert.Equal(table, d.DType.TableName);
            Assert.True(d.DType.Properties.ContainsKey("SourceValue"));
        }

        [Theory]
        [InlineData(FormIdConst.BOS_LangFormTransBill, ResSourceType.Metadata)]
        [InlineData(FormIdConst.BOS_LangInitDataTransBill, ResSourceType.InitData)]
        [InlineData(FormIdConst.BOS_LangCodeStringTransBill, ResSourceType.CodeString)]
        [InlineData(FormIdConst.BOS_LangDomainWordsBill, ResSourceType.DomainTerms)]
        [InlineData(FormIdConst.BOS_LangCommonWordsBill, ResSourceType.CommonTerms)]
        [InlineData(FormIdConst.BOS_LangXmlTransBill, ResSourceType.XmlData)]
        [InlineData("BOS_LangViewTransBill", ResSourceType.View)]
        public void ListFormIdGivesItsSourceType(string listFormId, ResSourceType expected)
        {
            // ResSourceType is derived from ListFormID alone; the view list is given as a literal
            // id.
            Assert.Equal(expected, new LangToolContext { ListFormID = listFormId }.ResSourceType);
        }

        [Fact]
        public void UnsetValuesAndAnUnknownListThrowTheirMessages()
        {
            // SourceLocaleID is blank, FormID is empty, and DestLocaleID and ListFormID are never
            // set. Each getter then throws a NullReferenceException carrying its own message, with
            // the two locale getters sharing one.
            var lc = new LangToolContext { SourceLocaleID = " ", FormID = "" };
            Assert.Equal("未指定翻译方案！", Assert.Throws<NullReferenceException>(() => lc.SourceLocaleID).Message);
            Assert.Equal("未指定翻译方案！", Assert.Throws<NullReferenceException>(() => lc.DestLocaleID).Message);
            Assert.Equal("未指定FormId", Assert.Throws<NullReferenceException>(() => lc.FormID).Message);
            Assert.Equal("未指定ListFormID", Assert.Throws<NullReferenceException>(() => lc.ResSourceType).Message);
            // An id that names no translation list throws a KDException instead.
            lc.ListFormID = "BOS_Other";
            Assert.Equal("未设置正确的词条列表元数据表单ID", Assert.Throws<KDException>(() => lc.ResSourceType).Message);
        }
    }
}
