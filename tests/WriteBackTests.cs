/*
 * Checks that translations saved in a tool context are written back into the metadata of target
 * contexts, and checks the KDTransTool text conversion. Each write-back test saves source metadata
 * into the targets and registers a solution in the tool context. It then syncs the word list
 * through a proxy against one target, saves translated entries with Translate, calls LangToolUtil
 * and reloads the targets to check names, versions and layouts. KDTransTool's override table is
 * shared static state, so the test that sets it restores an empty table in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Trans;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace MultiLang.Tests
{
    /// <summary>Translations written back into the target metadata; simplified to traditional Chinese.</summary>
    public class WriteBackTests
    {
        /// <summary>The saved translation entries of the object's words, each given its text.</summary>
        private static DynamicObject[] Translate(Context tool, string wordBill, string tranBill, string objectId, int dest, Dictionary<string, string> texts)
        {
            // Only entries whose SourceValue is a key of texts are kept, so words given no text
            // are neither changed nor saved.
            var entries = TestHost.AddEntries(tool, wordBill, tranBill, objectId, 2052, dest).Where(e => texts.ContainsKey(e["SourceValue"].ToString())).ToArray();
            foreach (var entry in entries)
            {
                entry["DestValue"] = texts[entry["SourceValue"].ToString()];
            }
            // The objects returned by Save are what the tests pass on to SaveOperateDataMeta,
            // rather than the in-memory entries.
            return BusinessDataServiceHelper.Save(tool, entries);
        }

        [Fact]
        public void SaveOperateDataMetaWritesXmlTranslationsIntoEveryTargetHoldingTheObject()
        {
            var tool = TestHost.NewContext("tool");
            var targets = new[] { TestHost.NewContext("t1"), TestHost.NewContext("t2") };
            var versions = targets.Select(t =>
            {
                // Each target gets an identical rule R1. Its version is read back right after
                // saving, so the final loop can check that the write-back leaves it unchanged.
                MetaDataServiceHelper.Save(t, new ConvertRuleMetadata { Id = "R1", Name = new LocaleValue("订单下推出库") });
                return MetaDataServiceFactory.Load(t, "R1", 790).Version;
            }).ToList();
            // The extra context "empty" joins the solution but never holds R1, and
            // SaveOperateDataMeta must still return true.
            TestHost.AddSolution(tool, 2052, 1033, targets.Concat(new[] { TestHost.NewContext("empty") }).ToArray());
            // Words are synced from the first target only, yet the translation must reach both
            // targets.
            new MultiLangXmlProxy(tool, TestHost.LangContext("R1"), targets[0], 790).SyncMultiLangWordList();
            var saved = Translate(tool, "BOS_LangXmlWordBill", FormIdConst.BOS_LangXmlTransBill, "R1", 1033, new Dictionary<string, string> { { "订单下推出库", "Push order" } });

            Assert.True(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("R1"), ResSourceType.Xml, saved));

            for (int i = 0; i < targets.Length; i++)
            {
                var rule = MetaDataServiceFactory.Load(targets[i], "R1", 790);
                // The 1033 name is added, the 2052 source name is kept and the recorded version is
                // unchanged.
                Assert.Equal("Push order", rule.Name[1033]);
                Assert.Equal("订单下推出库", rule.Name[2052]);
                Assert.Equal(versions[i], rule.Version);
            }
        }

        [Fact]
        public void SaveOperateDataMetaFrom2052To3076FillsEveryTextOfEachTargetByS2T()
        {
            var tool = TestHost.NewContext("tool");
            var targets = new[] { TestHost.NewContext("t1"), TestHost.NewContext("t2") };
            foreach (var target in targets)
            {
                MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单", "说明"));
            }
            TestHost.AddSolution(tool, 2052, 3076, targets);
            // The language context is given "3076" as well as the object id, unlike the other
            // write-back tests.
            new MultiLangMetaDataProxy(tool, TestHost.LangContext("F1", "3076"), targets[0]).SyncMultiLangWordList();
            // A translation that differs from S2T is replaced by it.
            var saved = Translate(tool, FormIdConst.BOS_LangFormWordBill, FormIdConst.BOS_LangFormTransBill, "F1", 3076, new Dictionary<string, string> { { "销售订单", "銷售單" } });

            Assert.True(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("F1", "3076"), ResSourceType.Page, saved));

            foreach (var target in targets)
            {
                var form = (FormMetadata)MetaDataServiceHelper.Load(target, "F1");
                // The expected text is the S2T result, not the saved 銷售單. The field F0 and the
                // entity FEntity, which got no text, are filled too, with 说明 becoming 説明.
                Assert.Equal("銷售訂單", form.Name[3076]);
                Assert.Equal("説明", form.BusinessInfo.GetField("F0").Name[3076]);
                Assert.Equal("明細", form.BusinessInfo.GetEntity("FEntity").Name[3076]);
            }
        }

        [Fact]
        public void SaveOperateDataMetaRefusesOtherSourceTypesAndEmptyOrUnkeyedRows()
        {
            var tool = TestHost.NewContext("tool");
            // Only the translation-bill row gets an ObjectId; this row stays without one.
            var unkeyed = new DynamicObject(TestHost.Bill(tool, FormIdConst.BOS_LangCommonWordsBill).GetDynamicObjectType());
            var keyed = new DynamicObject(TestHost.Bill(tool, FormIdConst.BOS_LangFormTransBill).GetDynamicObjectType());
            keyed["ObjectId"] = "F1";

            // InitData is refused even for a keyed row.
            Assert.False(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("F1"), ResSourceType.InitData, new[] { keyed }));
            // An empty batch is refused.
            Assert.False(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("F1"), ResSourceType.Page, new DynamicObject[0]));
            // One row without an ObjectId makes the whole batch fail, although the other row is
            // keyed.
            Assert.False(LangToolUtil.SaveOperateDataMeta(tool, TestHost.LangContext("F1"), ResSourceType.Page, new[] { keyed, unkeyed }));
        }

        [Fact]
        public void UpdateViewDataItemWritesTheTranslationIntoTheLayoutOnly()
        {
            var tool = TestHost.NewContext("tool");
            var target = TestHost.NewContext("target");
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单"));
            var layout = TestHost.SampleForm("F1", "销售订单布局");
            layout.LayoutViewId = "L1";
            MetaDataServiceHelper.Save(target, layout);
            // The layout's version is read before the write-back so it can be compared afterwards.
            string version = MetaDataServiceHelper.GetFormMetaDataVison(target, "L1");
            new MultiLangViewDataProxy(tool, TestHost.LangContext("L1"), target, "F1").SyncMultiLangWordList();
            Translate(tool, "BOS_LangViewWordBill", "BOS_LangViewTransBill", "L1", 1033, new Dictionary<string, string> { { "销售订单布局", "Sales order layout" } });

            LangToolUtil.UpdateViewDataItem(tool, TestHost.LangContext("L1"), target, "F1");

            // The layout gains the 1033 name, its version stays the same, and the base form's 1033
            // name remains the empty string.
            Assert.Equal("Sales order layout", ((FormMetadata)MetaDataServiceHelper.Load(target, "F1", "L1", false)).Name[1033]);
            Assert.Equal(version, MetaDataServiceHelper.GetFormMetaDataVison(target, "L1"));
            Assert.Equal("", ((FormMetadata)MetaDataServiceHelper.Load(target, "F1")).Name[1033]);
        }

        [Theory]
        [InlineData(3076, "為眾人發布軟件着裝裏面説話網絡，共 3 項。𣈶𣯶")]
        [InlineData(1028, "為眾人發布軟件著裝裡面說話網絡，共 3 項。𣈶𣯶")]
        [InlineData(5124, "爲衆人發布軟件着裝裏面說話網絡，共 3 項。𣈶𣯶")]
        public void S2TGivesTheSentenceInTheRegionsTraditionalCharacters(int region, string expected)
        {
            // The same sentence is converted for each region. The outputs differ in variants such
            // as 着/著, 裏/裡, 爲/為 and 説/說, while the digit and full-width punctuation pass through
            // unchanged.
            Assert.Equal(expected, KDTransTool.S2T("为众人发布软件着装里面说话网络，共 3 项。暅毶", region));
        }

        [Fact]
        public void OverridesWinFor3076OnlyAndSameWithS2TLibReadsTheTable()
        {
            // With an empty override table, 说 matches only 説. An unchanged character such as 人
            // does not count as a match.
            Assert.True(KDTransTool.SameWithS2TLib("说", "説"));
            Assert.False(KDTransTool.SameWithS2TLib("说", "說"));
            Assert.False(KDTransTool.SameWithS2TLib("人", "人"));
            try
            {
                // The overrides replace the library's output for whole words (软件) and single
                // characters (说).
                KDTransTool.InitInstance(new Dictionary<string, string> { { "软件", "軟體" }, { "说", "說" } });

                // The overrides apply for 3076 only; 1028 keeps the library's 軟件 and 說.
                Assert.Equal("軟體說明", KDTransTool.S2T("软件说明", 3076));
                Assert.Equal("軟件說明", KDTransTool.S2T("软件说明", 1028));
                // Once overrides are set, SameWithS2TLib compares against them, so 说→說 now matches
                // and the library's 軟件 no longer does.
                Assert.True(KDTransTool.SameWithS2TLib("说", "說"));
                Assert.False(KDTransTool.SameWithS2TLib("软件", "軟件"));
            }
            finally
            {
                // An empty table restores the default conversion for any test that runs later.
                KDTransTool.InitInstance(new Dictionary<string, string>());
            }
        }
    }
}
