/*
 * Checks the XML-data language pack builder and its helpers. XmlDataBuilderProxy reads convert
 * rules and a business flow from a target database, takes their translations from the tool
 * database, and writes SQL scripts and XML files under PackDir, optionally updating the target
 * itself. Target empties the output folder and seeds the target objects, and Translate collects
 * and translates their words, so a pack test calls Target, then Translate, then runs the proxy.
 * The other tests cover data-center lookup, log files, translation-status helpers, culture
 * switching and string utilities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BusinessFlowElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.Proxy;
using Kingdee.BOS.MultiLang.Proxy.CreateLangPkg;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace MultiLang.Tests
{
    /// <summary>XML data language pack, data centers, logs and helpers.</summary>
    public class PackTests
    {
        /// <summary>
        /// Output folder for locale 1033; the tests read scripts and XML files from here.
        /// </summary>
        private static readonly string PackDir = Path.Combine(ConfigUtil.OutPutFolder, "1.0", "1033", "01BOS", "60");

        /// <summary>The script files of locale 1033: the code names them "Data\..._1033.sql" inside PackDir.</summary>
        private static string[] SqlFiles()
        {
            // A missing folder yields no files rather than throwing.
            return Directory.Exists(PackDir) ? Directory.GetFiles(PackDir, "Data\\*_1033.sql") : new string[0];
        }

        private static string XmlFile(string table, string id)
        {
            // The XML file of one object: a folder named after the XmlData source type, then
            // table, _L, id and locale, so table T_BF_DEFVERSION and id B1 give a name ending
            // T_BF_DEFVERSION_L.B1.1033.xml.
            return Path.Combine(PackDir, ResSourceType.XmlData.ToString()) + "\\" + table + "_L." + id + ".1033.xml";
        }

        /// <summary>The given convert rules and a business flow in a target database; the output folder emptied.</summary>
        private static Context Target(params string[] ruleIds)
        {
            // Clearing the output folder keeps an earlier test's script files out of this test's
            // checks.
            if (Directory.Exists(ConfigUtil.OutPutFolder)) Directory.Delete(ConfigUtil.OutPutFolder, true);
            var target = TestHost.NewContext("target");
            foreach (var id in ruleIds)
            {
                // Each rule gets a name built from its id; the flow B1 gets a fixed name.
                MetaDataServiceHelper.Save(target, new ConvertRuleMetadata { Id = id, Name = new LocaleValue("规则" + id) });
            }
            MetaDataServiceHelper.Save(target, new BusinessFlowMetadata { Id = "B1", Name = new LocaleValue("销售流程") });
            return target;
        }

        /// <summary>Collects the object's words into the tool db and stores a translation for each.</summary>
        private static void Translate(Context tool, Context target, string id, int modelType, string dest)
        {
            // modelType is passed to the proxy that collects the object's words; entries are then
            // built from the XML word bill, and each gets dest and is saved.
            new MultiLangXmlProxy(tool, TestHost.LangContext(id), target, modelType).SyncMultiLangWordList();
            foreach (var entry in TestHost.AddEntries(tool, "BOS_LangXmlWordBill", FormIdConst.BOS_LangXmlTransBill, id, 2052, 1033))
            {
                entry["DestValue"] = dest;
                BusinessDataServiceHelper.Save(tool, entry);
            }
        }

        [Fact]
        public void PackWithUpdateWritesTheTranslatedRowsOfEveryXmlObject()
        {
            var tool = TestHost.NewContext("tool");
            var target = Target("R1", "R2");
            // The rules are collected with 790 and the flow with 760.
            Translate(tool, target, "R1", 790, "Rule one");
            Translate(tool, target, "R2", 790, "Rule two");
            Translate(tool, target, "B1", 760, "Sales flow");
            // IsUpdateMeta makes the run also write the translations into the target objects.
            var proxy = new XmlDataBuilderProxy(tool, target, 2052, 1033) { IsUpdateMeta = true };

            // Three objects to process: two rules and one flow.
            Assert.Equal(3, proxy.GetProcessAllCount());
            proxy.ProcessResourceExecute();

            Assert.Equal(3, proxy.GetProcessCurCount());
            // All rows land in a single 1033 script.
            string sql = File.ReadAllText(SqlFiles().Single());
            Assert.Contains("INSERT INTO T_META_CONVERTRULE_L (FID, FLOCALEID, FNAME) VALUES (N'R1', 1033, N'Rule one');", sql);
            Assert.Contains("N'R2', 1033, N'Rule two'", sql);
            Assert.Contains("INSERT INTO T_BF_DEFVERSION_L (FID, FLOCALEID, FNAME) VALUES (N'B1', 1033, N'Sales flow');", sql);
            // No 2052 appears, so rows of the source locale are not scripted.
            Assert.DoesNotContain("2052", sql);
            Assert.Contains("<FNAME>Sales flow</FNAME>", File.ReadAllText(XmlFile("T_BF_DEFVERSION", "B1")));
            // With update on, the target rule R2 now has its 1033 name.
            Assert.Equal("Rule two", MetaDataServiceHelper.LoadByModelTypeId(target, "R2", 790, true).Name[1033]);
        }

        [Fact]
        public void WithoutUpdateAFailingObjectIsLoggedAndTheRunGoesOn()
        {
            var tool = TestHost.NewContext("tool");
            // R'0 is the object expected to fail; R1 and R2 are the rules that follow it.
            var target = Target("R'0", "R1", "R2");
            // R1 already holds an old 1033 name in the target.
            MetaDataServiceHelper.Save(target, new ConvertRuleMetadata { Id = "R1", Name = new LocaleValue("规则") { [1033] = "Old one" } });
            Translate(tool, target, "R1", 790, "Rule one");
            var proxy = new XmlDataBuilderProxy(tool, target, 2052, 1033);

            proxy.ProcessResourceExecute();

            // Four objects are counted, the failing one included, so the run went on after it.
            Assert.Equal(4, proxy.GetProcessCurCount());
            string sql = File.ReadAllText(SqlFiles().Single());
            // Without update, the script takes R1's 1033 name from the target rather than the
            // tool's translation.
            Assert.Contains("VALUES (N'R1', 1033, N'Old one');", sql);
            Assert.DoesNotContain("Rule one", sql);
            Assert.True(File.Exists(XmlFile("T_META_CONVERTRULE", "R1")));
            // R2 has neither a 1033 name nor a translation, and gets no XML file.
            Assert.False(File.Exists(XmlFile("T_META_CONVERTRULE", "R2")));
            // The failing object is logged by id and table.
            Assert.Contains("Target Obj:[R'0][T_META_CONVERTRULE]", File.ReadAllLines(LogHelper.LogFilePath));
        }

        [Fact]
        public void CancelStopsTheRunAndAnotherDatabaseOnlyStepsTheProgress()
        {
            var target = Target("R1");
            // With Cancel set before the run, no object is counted and no script is written.
            var cancelled = new XmlDataBuilderProxy(TestHost.NewContext("tool"), target, 2052, 1033) { Cancel = true };
            cancelled.ProcessResourceExecute();
            Assert.Equal(0, cancelled.GetProcessCurCount());
            Assert.Empty(SqlFiles());

            // A target of category TEST still counts its two objects, R1 and B1, but gets no
            // script.
            target.DatabaseType = Context.DataBaseCategory.TEST;
            var other = new XmlDataBuilderProxy(TestHost.NewContext("tool"), target, 2052, 1033);
            other.ProcessResourceExecute();
            Assert.Equal(2, other.GetProcessCurCount());
            Assert.Empty(SqlFiles());
        }

        [Fact]
        public void EachDataCenterOfTheServerComesBackOnce()
        {
            var mc = new Context { DBId = "ManagementCenter" };
            // A unique server URL keeps rows from other runs out of the lookup.
            string url = "http://srv-" + Guid.NewGuid().ToString("N");
            // Each row is id:category, and D2 appears twice.
            foreach (var row in new[] { "D1:TEST", "D2:TEST", "D2:FormalProduct", "D3:DEVELOPMENT", "D4:SQLServer" })
            {
                DBServiceHelper.Execute(mc, "INSERT INTO T_BAS_DATACENTER (FID, FNAME, FCATEGORY, FSERVERURL) VALUES (@id, @id, @category, @url)", new List<SqlParam>
                {
                    new SqlParam("@id", DbType.String, row.Split(':')[0]), new SqlParam("@category", DbType.String, row.Split(':')[1]), new SqlParam("@url", DbType.String, url)
                });
            }

            var centers = DataCenterServiceHelper.GetAllDataCenterList(url);

            // D1 to D3 come back once each; D4, of category SQLServer, does not.
            Assert.Equal(new[] { "D1", "D2", "D3" }, centers.Select(c => c.Id).OrderBy(i => i));
            // D2 reports FormalProduct out of its two rows.
            Assert.Equal(Context.DataBaseCategory.FormalProduct, centers.Single(c => c.Id == "D2").Category);
        }

        [Fact]
        public void LogLinesLandInTheirFilesAndTheFolderIsMadeOnFirstWrite()
        {
            // The shared log sits under the application's base directory, and its last two lines
            // are the two just written.
            LogHelper.InitInstance();
            LogHelper.WriteLogText("first");
            LogHelper.WriteLogText("second", true);
            Assert.StartsWith(AppContext.BaseDirectory, LogHelper.LogFilePath);
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(LogHelper.LogFilePath).TakeLast(2));

            string basefolder = Path.Combine(TestHost.Folder, "log-" + Guid.NewGuid().ToString("N"));
            // A named writer under basefolder creates the Log folder on its first write.
            var writer = LogWriter.NewInstance("pack", basefolder);
            writer.WriteLogText("line");
            // Logs the exception together with the form, locale pair, database and data center,
            // plus an extra line.
            writer.WirteException(new InvalidOperationException("boom"), new LangToolContext { FormID = "F1", SourceLocaleID = "2052", DestLocaleID = "1033" },
                new Context { DBId = "db1", DataCenterName = "dc1" }, "more");
            var lines = File.ReadAllLines(writer.LogFilePath);
            Assert.True(Directory.Exists(Path.Combine(basefolder, "Log")));
            Assert.Equal("line", lines[0]);
            // From the fifth line on: database and data center, object, locale pair, the extra
            // line, then the exception message.
            Assert.Equal(new[] { "Target DB:[db1][dc1]", "Target Obj:[F1]", "Target Solution:[2052][1033]", "more", "Exception Message:[boom]" }, lines.Skip(4).Take(5));

            // Without a base folder the writer's file goes under the application's base directory;
            // a unique name gives a fresh file holding just one line.
            var plain = LogWriter.NewInstance("plain" + Guid.NewGuid().ToString("N"));
            plain.WriteLogText("x");
            Assert.StartsWith(AppContext.BaseDirectory, plain.LogFilePath);
            Assert.Equal(new[] { "x" }, File.ReadAllLines(plain.LogFilePath));
        }

        /// <summary>
        /// Builds an item that wraps a form's Name property, with source Qty and destination locale
        /// 1033; DestValue is set after the initializer.
        /// </summary>
        private static MetaDataMultiLangTransItem Item(int wordPk, string status, string invalid, string dest, string tranSource)
        {
            var form = new Kingdee.BOS.Core.Metadata.FormElement.Form { Name = new LocaleValue("数量") };
            var item = new MetaDataMultiLangTransItem(new LocaleValueItem { DataEntity = form, Property = form.GetType().GetProperty("Name") })
            {
                WordPK = wordPk, DocumentStatus = status, InValidStatus = invalid, DestLocaleId = "1033", SourceValue = "Qty", TranSourceValue = tranSource
            };
            item.DestValue = dest;
            return item;
        }

        [Theory]
        [InlineData(5, "B", "A", "Quantity", "qty", true, BOSEnums.Enu_MetaObjTransStatus.sfyz)]
        [InlineData(0, "B", "A", "Quantity", "Qty", true, BOSEnums.Enu_MetaObjTransStatus.xz)]
        [InlineData(0, "A", "A", null, null, false, BOSEnums.Enu_MetaObjTransStatus.sfyz)]
        [InlineData(5, "A", "A", "Quantity", "Qty", false, BOSEnums.Enu_MetaObjTransStatus.xz)]
        [InlineData(5, "B", "A", "", "Qty", true, BOSEnums.Enu_MetaObjTransStatus.xz)]
        [InlineData(5, "C", "A", "Quantity", "Amount", true, BOSEnums.Enu_MetaObjTransStatus.xz)]
        [InlineData(5, "A", "B", null, "Amount", true, BOSEnums.Enu_MetaObjTransStatus.sfyz)]
        public void TranslatedStatusIsToTranslateAtTheFirstUntranslatedItem(int wordPk, string status, string invalid, string dest, string tranSource,
            bool checkWordPk, BOSEnums.Enu_MetaObjTransStatus expected)
        {
            // The first item is always approved, translated and unchanged, so the second item
            // alone decides the result. For example, wordPk 0 with the check on gives xz although
            // its text is translated, status A with no dest and the check off gives sfyz, and
            // tranSource qty matching Qty only by case still gives sfyz.
            var items = new List<MetaDataMultiLangTransItem> { Item(7, "C", "A", "Quantity", "Qty"), Item(wordPk, status, invalid, dest, tranSource) };

            Assert.Equal(expected, LangToolUtil.GetTranslatedStatus(items, checkWordPk));
            // An empty list yields sfyz, with checkWordPk left at its default.
            Assert.Equal(BOSEnums.Enu_MetaObjTransStatus.sfyz, LangToolUtil.GetTranslatedStatus(new List<MetaDataMultiLangTransItem>()));
        }

        [Fact]
        public void UpdateTranslatedWordsAreTheNewAndTheChangedOnes()
        {
            var same = Item(5, "C", "A", "Quantity", "QTY");
            var added = Item(0, "A", "A", null, null);
            var changed = Item(6, "C", "A", "Quantity", "Amount");

            // Only the new item (WordPK 0) and the one whose translated source Amount differs from
            // Qty are returned, in list order; QTY differs from Qty only by case and is left out.
            Assert.Equal(new[] { added, changed }, LangToolUtil.GetUpdateTranslatedWords(new List<MetaDataMultiLangTransItem> { same, added, changed }));
        }

        [Fact]
        public void DoContextActionRunsUnderTheUsersCultureAndRestoresIt()
        {
            var before = CultureInfo.CurrentCulture;
            // The thread is set to 2052 first, so that both the switch and the restore can be
            // seen.
            CultureInfo.CurrentCulture = new CultureInfo(2052);
            try
            {
                int seen = 0;
                // The context's 1033 culture is current while the action runs, and 2052 returns
                // afterwards.
                LangToolUtil.DoContextAction(new Context { UserLocale = new CultureInfo(1033) }, () => seen = CultureInfo.CurrentCulture.LCID);
                Assert.Equal(1033, seen);
                Assert.Equal(2052, CultureInfo.CurrentCulture.LCID);
                // A context without a user culture leaves 2052 in place.
                LangToolUtil.DoContextAction(new Context(), () => seen = CultureInfo.CurrentCulture.LCID);
                Assert.Equal(2052, seen);
            }
            finally
            {
                // Restores the culture the test runner had.
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void EachSourceTypeNamesTheListThatTranslatesIt()
        {
            var map = LangToolUtil.GetResSourceTypeFormIdDictionary();

            // Round trip: each source type's list form id maps back to that type.
            Assert.All(map, kv => Assert.Equal(kv.Key, new LangToolContext { ListFormID = kv.Value }.ResSourceType));
        }

        [Theory]
        [InlineData("a  b", 1033, 3)]
        [InlineData("Sales order", 2052, 11)]
        public void WordsAreCountedBySpacesIn1033AndByCharactersElsewhere(string text, int localeId, int expected)
        {
            // "a  b" in 1033 gives 3 because its two spaces split it into three parts; "Sales
            // order" in 2052 gives 11, its characters counted with the space.
            Assert.Equal(expected, WordHelper.Instance.ComputeWordsCount(text, localeId));
        }

        [Theory]
        [InlineData("Qty é", false, false)]
        [InlineData("数量", true, true)]
        [InlineData("Ωmega", true, false)]
        [InlineData("😀数量", true, true)]
        [InlineData("", false, false)]
        public void TextNeedsTranslationWhenItHoldsChineseLetters(string text, bool chaLang, bool chinese)
        {
            // ChaLang holds for Ωmega and the Chinese texts but not for "Qty é" or the empty
            // string; HasChineseLetter holds only for texts with Chinese characters, even after a
            // leading emoji.
            Assert.Equal(chaLang, StringLibUtil.ChaLang(text));
            Assert.Equal(chinese, StringLibUtil.HasChineseLetter(text));
        }

        [Fact]
        public void EscapeSequenceTurnsEscapedTextIntoLineBreaks()
        {
            // The literal backslash-r-backslash-n text becomes a real carriage return and line
            // feed.
            Assert.Equal("a\r\nb", @"a\r\nb".EscapeSequence());
        }
    }
}
