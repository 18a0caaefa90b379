/*
 * Tests word synchronisation between two databases. Forms, layouts and XML-stored rules and flows
 * are saved through the target context. A proxy built from the tool context, a language context
 * and the target then collects their texts into word bills in the tool database. The tests read
 * those bills back by object id or source text. Entries come from TestHost.AddEntries, which only
 * covers words already stored, so each test syncs before it adds entries. Later syncs are judged
 * against the Ids and versions of the earlier words. The last two tests check metadata caching and
 * loading by model type.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BusinessFlowElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using static Kingdee.BOS.Core.Enums.BOSEnums;
using static Kingdee.BOS.Core.FormIdConst;

namespace MultiLang.Tests
{
    /// <summary>Word sync of forms, layouts and XML data; metadata loading.</summary>
    public class SyncTests
    {
        /// <summary>
        /// Form ids of the bills that hold layout words and XML-data words; form words are read
        /// through the BOS_LangFormWordBill constant instead.
        /// </summary>
        private const string ViewWords = "BOS_LangViewWordBill", XmlWords = "BOS_LangXmlWordBill";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh pair of databases:
        /// the tool database holds words, entries and index rows, and the target holds the metadata
        /// being translated. TestHost.NewContext appends a new Guid to each DBId.
        /// </summary>
        private readonly Context tool = TestHost.NewContext("tool"), target = TestHost.NewContext("target");

        /// <summary>
        /// Builds a new form proxy on every call, so state set on one proxy, such as
        /// InvalidateDeleteWordOpen, does not reach the next. The language context translates from
        /// 2052 to 1033.
        /// </summary>
        private MultiLangMetaDataProxy Proxy(string formId = "F1")
        {
            return new MultiLangMetaDataProxy(tool, TestHost.LangContext(formId), target);
        }

        /// <summary>
        /// Keys the object's stored words by source text. ToDictionary throws when two words share
        /// a text, so every test using this also fails if a sync stored a duplicate word.
        /// </summary>
        private Dictionary<string, DynamicObject> Words(string bill, string objectId = "F1")
        {
            return TestHost.Load(tool, bill, "FOBJECTID = '" + objectId + "'").ToDictionary(w => w["SourceValue"].ToString());
        }

        /// <summary>
        /// Finds a translation entry by source text across all objects. SingleOrDefault gives null
        /// when there is none and throws when there are several.
        /// </summary>
        private DynamicObject Entry(string source, string bill = BOS_LangFormTransBill)
        {
            return TestHost.Load(tool, bill, "FSOURCEVALUE = '" + source + "'").SingleOrDefault();
        }

        /// <summary>
        /// Adds an untranslated 2052-to-1033 entry for each word stored so far for the object;
        /// words synced later get no entry unless this runs again.
        /// </summary>
        private DynamicObject[] AddEntries(string objectId = "F1")
        {
            return TestHost.AddEntries(tool, BOS_LangFormWordBill, BOS_LangFormTransBill, objectId, 2052, 1033);
        }

        /// <summary>
        /// Reads Status from the only index row in the tool database; Single fails when the sync
        /// made no index row or more than one.
        /// </summary>
        private object IndexStatus(string bill = BOS_LangFormIndexBill)
        {
            return TestHost.Load(tool, bill, "1 = 1").Single()["Status"];
        }

        [Fact]
        public void FormResync_UpdatesTheChangedWordOnly_AndForceRebuildsTheSameVersion()
        {
            var form = TestHost.SampleForm("F1", "销售订单", "客户", "数量");
            MetaDataServiceHelper.Save(target, form);
            Proxy().SyncMultiLangWordList();
            AddEntries();
            var before = Words(BOS_LangFormWordBill);

            // Renaming the second caption from 数量 to 金额 must reuse the stored word. The count
            // stays the same, 金额 keeps the Id that 数量 had and takes the form's new version, and
            // 客户, which did not change, keeps its old version.
            form.BusinessInfo.Entrys[0].Fields[1].Name = new LocaleValue("金额");
            MetaDataServiceHelper.Save(target, form);
            Proxy().SyncMultiLangWordList();

            var after = Words(BOS_LangFormWordBill);
            Assert.Equal(before.Count, after.Count);
            Assert.Equal(new[] { before["数量"]["Id"], form.Version }, new[] { after["金额"]["Id"], after["金额"]["Version"] });
            Assert.Equal(before["客户"]["Version"], after["客户"]["Version"]);

            // Deleting a word row directly leaves the form's stored version unchanged. A plain
            // sync therefore leaves 客户 missing, and only forceToSync rebuilds the words for the
            // same version.
            DBServiceHelper.Execute(tool, "DELETE FROM t_bas_resmetadatawords WHERE FSOURCEVALUE = '客户'", null);
            Proxy().SyncMultiLangWordList();
            Assert.False(Words(BOS_LangFormWordBill).ContainsKey("客户"));
            Proxy().SyncMultiLangWordList(forceToSync: true);
            Assert.True(Words(BOS_LangFormWordBill).ContainsKey("客户"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AutoTranslate_FillsTheEntryFromAnotherFormsTranslation(bool entriesMadeFirst)
        {
            // F2 is the donor form: its 客户 entry is given the text Customer and status B before F1
            // is saved.
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F2", "采购订单", "客户"));
            Proxy("F2").SyncMultiLangWordList();
            var donor = AddEntries("F2").Single(e => e["SourceValue"].ToString() == "客户");
            donor["DestValue"] = "Customer";
            donor["DocumentStatus"] = "B";
            BusinessDataServiceHelper.Save(tool, donor);
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单", "客户", "数量"));
            // With true, F1's words and entries already exist, so the auto-translating sync must
            // fill an existing entry. With false, that sync must create the words and the entry on
            // its own.
            if (entriesMadeFirst)
            {
                Proxy().SyncMultiLangWordList();
                AddEntries();
            }

            var proxy = Proxy();
            proxy.SyncMultiLangWordList(autotranslate: true);

            // The filled entry must copy the donor's text and status and hold one history row. No
            // form has a translation for 数量, so its entry stays empty; the null-conditional covers
            // the case where no 数量 entry exists.
            var entry = proxy.GetTranslatedWords("F1", "2052", "1033").Single(e => e["SourceValue"].ToString() == "客户");
            Assert.Equal(new object[] { "Customer", "B" }, new[] { entry["DestValue"], entry["DocumentStatus"] });
            Assert.Equal("自动翻译为：Customer", ((DynamicObjectCollection)entry["TranHistory"]).Single()["ModText"]);
            Assert.True(string.IsNullOrEmpty(Entry("数量")?["DestValue"] as string));
        }

        [Fact]
        public void TranslatedStatus_IsComputedAndStoredInTheIndex()
        {
            var form = TestHost.SampleForm("F1", "销售订单", "客户");
            MetaDataServiceHelper.Save(target, form);
            // Before any sync of the form, setting a status must throw KDException.
            Assert.Throws<KDException>(() => Proxy().UpdateTranslatedStatus(Enu_MetaObjTransStatus.sfyz));

            Proxy().SyncMultiLangWordList();
            foreach (var entry in AddEntries())
            {
                entry["DestValue"] = "T";
                entry["DocumentStatus"] = "B";
                BusinessDataServiceHelper.Save(tool, entry);
            }
            // Every entry is translated and approved (B), so the status update must store sfyz.
            // forceToSync is needed because the form's version has not changed since the first
            // sync.
            Proxy().SyncMultiLangWordList(updateTransStatus: true, forceToSync: true);
            Assert.Equal((int)Enu_MetaObjTransStatus.sfyz, IndexStatus());

            // The new field adds an untranslated text and a new version, so the next sync with
            // updateTransStatus must store xz.
            form.BusinessInfo.Entrys[0].AddField(new Field { Key = "F9", Name = new LocaleValue("备注") });
            MetaDataServiceHelper.Save(target, form);
            Proxy().SyncMultiLangWordList(updateTransStatus: true);
            Assert.Equal((int)Enu_MetaObjTransStatus.xz, IndexStatus());

            // A direct call stores the given status unchanged.
            Proxy().UpdateTranslatedStatus(Enu_MetaObjTransStatus.NoComparison);
            Assert.Equal((int)Enu_MetaObjTransStatus.NoComparison, IndexStatus());
        }

        [Fact]
        public void ExistTranslatedStatus_MakesTheMissingIndexRecord()
        {
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单"));
            var proxy = Proxy();
            // Collecting the items of a form that was never synced must report that words still
            // have to be built.
            proxy.GetMetaDataMultiLangTransItems(out bool needBuildWords, true);

            Assert.True(needBuildWords);
            // ExistTranslatedStatus must return true and leave exactly one index row for F1 with
            // destination 1033.
            Assert.True(proxy.ExistTranslatedStatus());
            Assert.Single(TestHost.Load(tool, BOS_LangFormIndexBill, "FOBJECTID = 'F1' AND FDESTLOCALEID = 1033"));
        }

        [Fact]
        public void InvalidateDeleteWordOpen_MarksTheEntriesOfRemovedTextsInvalid()
        {
            var form = TestHost.SampleForm("F1", "销售订单", "客户", "数量");
            MetaDataServiceHelper.Save(target, form);
            Proxy().SyncMultiLangWordList();
            AddEntries();
            // Removing the second field drops 数量 from the form, but a plain sync must keep its
            // entry valid (A).
            form.BusinessInfo.Entrys[0].Fields.RemoveAt(1);
            MetaDataServiceHelper.Save(target, form);

            Proxy().SyncMultiLangWordList();
            Assert.Equal("A", Entry("数量")["InvalideStatus"]);
            var proxy = Proxy();
            // With InvalidateDeleteWordOpen set, the forced sync must mark the removed text's
            // entry B and record 100, the context's UserId, as invalidator. The entry of 客户, which
            // is still present, stays A.
            proxy.InvalidateDeleteWordOpen = true;
            proxy.SyncMultiLangWordList(forceToSync: true);

            Assert.Equal(new object[] { "B", 100L }, new[] { Entry("数量")["InvalideStatus"], Entry("数量")["InvaliderId_Id"] });
            Assert.Equal("A", Entry("客户")["InvalideStatus"]);
        }

        [Theory]
        [InlineData("Qty", "Quantity", "Qty")]
        [InlineData("100", "hundred", "hundred")]
        public void SourceWithoutChineseLetters_IsNotCollected(string source, string dest, string destAfter)
        {
            // The field's source text has no Chinese letters, so it must become neither an item
            // nor a stored word. The rows differ in the 1033 text of the metadata to translate.
            // For the letters Qty, that text becomes Qty, the source itself. For the digits 100,
            // the given text hundred is kept.
            var form = TestHost.SampleForm("F1", "销售订单", source);
            form.BusinessInfo.Entrys[0].Fields[0].Name[1033] = dest;
            MetaDataServiceHelper.Save(target, form);
            var proxy = Proxy();

            var items = proxy.GetMetaDataMultiLangTransItems(out bool needBuildWords);
            proxy.SyncMultiLangWordList();

            Assert.DoesNotContain(items.Values, i => i.SourceValue == source);
            Assert.Equal(destAfter, proxy.GetToTranslateMetaData().BusinessInfo.Entrys[0].Fields[0].Name[1033]);
            Assert.False(Words(BOS_LangFormWordBill).ContainsKey(source));
        }

        /// <summary>
        /// Saves base form F1 and a layout of it with one extra field. The layout keeps Id F1 but
        /// carries LayoutViewId L1, and it is returned so a test can change and save it again.
        /// </summary>
        private FormMetadata SaveFormAndLayout()
        {
            MetaDataServiceHelper.Save(target, TestHost.SampleForm("F1", "销售订单", "客户"));
            var layout = TestHost.SampleForm("F1", "销售订单", "客户", "布局字段");
            layout.LayoutViewId = "L1";
            MetaDataServiceHelper.Save(target, layout);
            return layout;
        }

        [Fact]
        public void LayoutSyncCollectsItsWordsInTheLayoutBills()
        {
            SaveFormAndLayout();

            // The view proxy takes the layout id L1 from the language context and the base form id
            // as its last argument. The layout's words must go only to the layout word bill, under
            // object L1 and stamped with the layout's stored version; the form word bill stays
            // empty.
            new MultiLangViewDataProxy(tool, TestHost.LangContext("L1"), target, "F1").SyncMultiLangWordList();

            var words = Words(ViewWords, "L1");
            Assert.Equal(new[] { "单据头", "销售订单", "客户", "布局字段", "明细" }.OrderBy(s => s), words.Keys.OrderBy(s => s));
            Assert.Equal(MetaDataServiceHelper.GetFormMetaDataVison(target, "L1"), words["客户"]["Version"]);
            Assert.Empty(TestHost.Load(tool, BOS_LangFormWordBill, "1 = 1"));
        }

        [Fact]
        public void LayoutResync_UpdatesTheChangedWord_AndAutoTranslateAddsEntries()
        {
            var layout = SaveFormAndLayout();
            new MultiLangViewDataProxy(tool, TestHost.LangContext("L1"), target, "F1").SyncMultiLangWordList();
            var before = Words(ViewWords, "L1");

            // Renaming the second field must reuse its word Id. Giving 客户 a 1033 text lets
            // auto-translate make an approved entry for it, which must be the only entry and must
            // point at the word of 客户.
            layout.BusinessInfo.Entrys[0].Fields[1].Name = new LocaleValue("布局备注");
            layout.BusinessInfo.Entrys[0].Fields[0].Name[1033] = "Customer";
            MetaDataServiceHelper.Save(target, layout);
            var proxy = new MultiLangViewDataProxy(tool, TestHost.LangContext("L1"), target, "F1");
            proxy.SyncMultiLangWordList(autotranslate: true);

            var after = Words(ViewWords, "L1");
            Assert.Equal(new[] { before.Count, before["布局字段"]["Id"], before["客户"]["Id"] }, new[] { after.Count, after["布局备注"]["Id"], after["客户"]["Id"] });
            var entry = proxy.GetTranslatedWords("L1", "2052", "1033").Single();
            Assert.Equal(new object[] { "客户", "Customer", after["客户"]["Id"], "B" }, new[] { entry["SourceValue"], entry["DestValue"], entry["SourceEntryId"], entry["DocumentStatus"] });

            // A failing translation table reaches the caller.
            DBServiceHelper.Execute(tool, "DROP TABLE t_bas_resviewwordstran", null);
            Assert.ThrowsAny<System.Exception>(() => proxy.SyncMultiLangWordList(autotranslate: true));
        }

        private static AbstractBusinessMetadata XmlData(int modelTypeId, string id, string name)
        {
            // Model type 790 yields a convert rule and any other value a business flow, so the
            // InlineData rows 790 and 760 cover both classes.
            AbstractBusinessMetadata data = modelTypeId == 790 ? new ConvertRuleMetadata() : new BusinessFlowMetadata();
            data.Id = id;
            data.Name = new LocaleValue(name);
            return data;
        }

        [Theory]
        [InlineData(790)]
        [InlineData(760)]
        public void XmlSyncCollectsTheWordsPerModelType_AndResyncsAChange(int modelTypeId)
        {
            var data = XmlData(modelTypeId, "X1", "下推规则");
            MetaDataServiceFactory.Save(target, data);
            // A new XML proxy is used for each sync, with the model type as its last argument.
            new MultiLangXmlProxy(tool, TestHost.LangContext("X1"), target, modelTypeId).SyncMultiLangWordList();
            var first = TestHost.Load(tool, XmlWords, "FOBJECTID = 'X1'").Single();

            data.Name = new LocaleValue("选单规则");
            MetaDataServiceFactory.Save(target, data);
            new MultiLangXmlProxy(tool, TestHost.LangContext("X1"), target, modelTypeId).SyncMultiLangWordList();

            // The resync must update the one word in place: same Id, new text and version, the
            // model type, and the table LangToolUtil maps for that type. The index row carries the
            // same model type and version.
            var word = TestHost.Load(tool, XmlWords, "FOBJECTID = 'X1'").Single();
            Assert.Equal(new object[] { first["Id"], "选单规则", data.Version, modelTypeId, LangToolUtil.GetModelTypeTables()[modelTypeId] },
                new[] { word["Id"], word["SourceValue"], word["Version"], word["ModelTypeId"], word["TableName"] });
            var index = TestHost.Load(tool, BOS_LangXmlIndexBill, "FOBJECTID = 'X1'").Single();
            Assert.Equal(new object[] { modelTypeId, data.Version }, new[] { index["FModelTypeId"], index["Version"] });
        }

        [Fact]
        public void XmlAutoTranslateAndStatus_AddTheEntryOfATranslatedText()
        {
            var data = XmlData(790, "R1", "下推规则");
            // This 1033 text is what auto-translate copies into the entry.
            data.Name[1033] = "Push rule";
            MetaDataServiceFactory.Save(target, data);
            var proxy = new MultiLangXmlProxy(tool, TestHost.LangContext("R1"), target, 790);
            Assert.Throws<KDException>(() => proxy.UpdateTranslatedStatus(Enu_MetaObjTransStatus.sfyz));

            // Status and auto-translate run in one sync: the entry must take the 1033 text with
            // status B, while the index still holds xz.
            proxy.SyncMultiLangWordList(updateTransStatus: true, autotranslate: true);

            var entry = proxy.GetTranslatedWords("R1", "2052", "1033").Single();
            Assert.Equal(new object[] { "下推规则", "Push rule", "B" }, new[] { entry["SourceValue"], entry["DestValue"], entry["DocumentStatus"] });
            Assert.Equal((int)Enu_MetaObjTransStatus.xz, IndexStatus(BOS_LangXmlIndexBill));
            // After the sync, the items must report no need to build words and point at the
            // entry's word through WordPK. A proxy for model type 760 must see no entries for R1.
            var item = proxy.GetMetaDataMultiLangTransItems(out bool needBuildWords, true).Values.Single();
            Assert.Equal(new object[] { false, entry["SourceEntryId"], "B" }, new[] { needBuildWords, (long)item.WordPK, item.DocumentStatus });
            Assert.Empty(new MultiLangXmlProxy(tool, TestHost.LangContext("R1"), target, 760).GetTranslatedWords("R1", "2052", "1033"));

            // A failing translation table reaches the caller.
            DBServiceHelper.Execute(tool, "DROP TABLE t_bas_resxmldatawordstran", null);
            Assert.ThrowsAny<System.Exception>(() => proxy.SyncMultiLangWordList(true, true, true));
        }

        [Fact]
        public void CacheGivesTheCachedFormUntilItsStoredVersionChanges()
        {
            var form = TestHost.SampleForm("C1", "销售订单");
            MetaDataServiceHelper.Save(target, form);
            // Two reads with no save in between must return the same object. After a save changes
            // the stored version, the next read must return a new object with the new name and
            // version.
            var cached = CacheManagerHelper.GetFormMetaData(target, "C1");
            Assert.Same(cached, CacheManagerHelper.GetFormMetaData(target, "C1"));

            form.Name = new LocaleValue("采购订单");
            MetaDataServiceHelper.Save(target, form);

            var reloaded = CacheManagerHelper.GetFormMetaData(target, "C1");
            Assert.NotSame(cached, reloaded);
            Assert.Equal(new[] { "采购订单", form.Version }, new[] { reloaded.Name[2052], reloaded.Version });
        }

        [Fact]
        public void MetaDataServiceFactory_LoadsEachModelTypeFromItsOwnService()
        {
            MetaDataServiceFactory.Save(target, XmlData(790, "R1", "下推规则"));
            MetaDataServiceFactory.Save(target, XmlData(760, "B1", "业务流程"));
            MetaDataServiceFactory.Save(target, TestHost.SampleForm("F1", "销售订单"));

            // Each model type must be loaded by its own service. 790 and 760 return their own
            // metadata classes, and 100 returns the form.
            Assert.Equal("下推规则", Assert.IsType<ConvertRuleMetadata>(MetaDataServiceFactory.Load(target, "R1", 790)).Name[2052]);
            Assert.Equal("业务流程", Assert.IsType<BusinessFlowMetadata>(MetaDataServiceFactory.Load(target, "B1", 760)).Name[2052]);
            Assert.Equal("销售订单", Assert.IsType<FormMetadata>(MetaDataServiceFactory.Load(target, "F1", 100)).Name[2052]);
        }
    }
}
