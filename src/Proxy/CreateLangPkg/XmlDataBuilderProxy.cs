/*
 * Builds the XML-metadata part of a language package for the destination locale. It reads the
 * model-type-to-table map and the object IDs of each model type once, caches them, and uses the
 * same list both for the total count and for the work loop. For each object it can first refresh
 * the translated XML data. It then asks the database for an insert script of the object's rows in
 * the `_L` table and writes a shared `.sql` file plus one XML file per object. The progress
 * counter moves once per object, whether or not that object fails, so it ends at the total from
 * `GetProcessAllCount`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.MultiLang.ServiceHelper;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.Proxy.CreateLangPkg
{
    /// <summary>
    /// XML元数据
    /// 
    /// </summary>
    public class XmlDataBuilderProxy : CreateLangPkgBaseProxy
    {
        #region attributes
        /// <summary>
        /// Filled on first read of `MtItemList`. It holds only model types whose object list is not
        /// empty.
        /// </summary>
        private List<ModelTypeItemList> _mtItemList;
        private Dictionary<int, string> _modelTypeTables;
        #endregion

        #region Method

        public override string GetTitle()
        {
            return "XML元数据";
        }

        #endregion

        #region Properties

        /// <summary>
        /// 模型的所有对象列表
        /// </summary>
        private List<ModelTypeItemList> MtItemList
        {
            get
            {
                // Computed once per instance. Because `GetProcessAllCount` and
                // `ProcessResourceExecute` read the same cached list, the total and the number of
                // loop steps match.
                if (_mtItemList == null)
                {
                    _mtItemList = new List<ModelTypeItemList>();
                    foreach (var kvpmt in ModelTypeTables)
                    {
                        var itemList = LangPermissionServiceHelper.GetModelTypeAllObjsForDbs(MlContext,
                            DbContext, kvpmt.Key);
                        // Model types with no objects are skipped, so they add nothing to the
                        // total.
                        if (!ListUtils.IsEmpty(itemList))
                        {
                            _mtItemList.Add(new ModelTypeItemList(kvpmt.Key, itemList));
                        }
                    }
                }
                return _mtItemList;
            }
        }

        /// <summary>
        /// 模型、表名对应关系
        /// </summary>
        private Dictionary<int, string> ModelTypeTables
        {
            get
            {
                if (_modelTypeTables == null)
                {
                    // Loaded once. Both `MtItemList` and the table-name lookup in the loop index
                    // into this map by model type ID.
                    _modelTypeTables = LangToolUtil.GetModelTypeTables();
                }
                return _modelTypeTables;
            }
        }

        #endregion

        #region Construction

        public XmlDataBuilderProxy(Context mlContext, Context dbContext, int srclcid, int deslcid)
            : base(mlContext, dbContext, srclcid, deslcid)
        {
        }

        #endregion

        #region public method

        public override int GetProcessAllCount()
        {
            // Total work is the number of object IDs across all model types. For example, lists of
            // 3 and 5 IDs give 8.
            return MtItemList.Sum(s => s.ItemList.Count);
        }

        public override void ProcessResourceExecute()
        {
            string dbName;
            var dbType = GetDataBaseCategory(out dbName);
            // On any database other than SQL Server nothing is written. The counter is still
            // pushed up to the total so progress reports completion.
            if (dbType != Context.DataBaseCategory.SQLServer)
            {
                var allCount = GetProcessAllCount();
                while (allCount > GetProcessCurCount())
                {
                    IncreaseCurCount();
                }
                return;
            }
            // Makes the first script of this run recreate the `.sql` file, dropping content from
            // an earlier run; later scripts append to it.
            var first = true;
            var sqlPath = string.Format("{0}\\K3CloudInitDataLangXml_{1}.sql",
                GetResourceFilePath(LangEnums.ResSourceType.Data, DesLCID, "60", TopClassToPath, "1.0"), DesLCID);
            
            foreach (var mtTables in MtItemList)
            {
                // On cancel the method returns before the `try`, so the object in progress is not
                // counted.
                if (Cancel)
                {
                    return;
                }
                foreach (var fid in mtTables.ItemList)
                {
                    if (Cancel)
                    {
                        return;
                    }
                    try
                    {
                        if (IsUpdateMeta)
                        {
                            UpdateXmlData(fid, mtTables.ModelTypeId);
                        }

                        // Translated rows live in the model type's table with `_L` added. The
                        // filter limits them to one object in the destination locale.
                        var tableName = string.Format("{0}_L", ModelTypeTables[mtTables.ModelTypeId]);
                        var wheresql = string.Format("FID = '{0}' AND FLOCALEID = {1}", fid, DesLCID);
                        var dict = SQLScriptServiceHelper.GenInsertSQLScript(DbContext, "",
                            tableName, wheresql, "", "", "*");
                        // A `SQLScript` key carries the insert script. Any other key longer than
                        // four characters carries XML content. Keys of four characters or fewer
                        // are ignored.
                        foreach (var key in dict.Keys)
                        {
                            if (key.Equals("SQLScript", StringComparison.OrdinalIgnoreCase))
                            {
                                var line = dict[key];
                                // The file is also recreated whenever it is missing, even after
                                // the first write.
                                if (!ExistFile(sqlPath) || first)
                                {
                                    using (var sw = File.CreateText(sqlPath))
                                    {
                                        sw.WriteLine(line);
                                        sw.WriteLine();
                                    }
                                    first = false;
                                }
                                else
                                {
                                    using (var sw = File.AppendText(sqlPath))
                                    {
                                        sw.WriteLine(line);
                                        sw.WriteLine();
                                    }
                                }
                            }
                            else if (key.Length > 4)
                            {
                                // The XML output folder comes from the `XmlData` resource path,
                                // while the script file uses the `Data` path.
                                var path = CreateFileDir(GetResourceFilePath(
                                    LangEnums.ResSourceType.XmlData, DesLCID, "60", TopClassToPath, "1.0"));
                                
                                //文件名的格式必须按照(*.*.*.xml)，否则会出各种问题
                                var filename = string.Format("{0}.{1}.{2}.xml", tableName, fid, DesLCID);
                                // The name depends only on table, object and locale, not on the
                                // dictionary key, so every XML entry for one object goes to the
                                // same path.
                                var xmlPath = string.Format("{0}\\{1}", path, filename);
                                // `Encoding.Unicode` writes UTF-16, and `WriteRaw` emits the
                                // content unescaped, so the text must already be well-formed XML.
                                using (var writer = new System.Xml.XmlTextWriter(xmlPath, System.Text.Encoding.Unicode))
                                {
                                    writer.Formatting = System.Xml.Formatting.Indented;
                                    writer.WriteRaw(dict[key]);
                                    writer.Close();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        #region log

                        // A failure is logged with the database, object, table and locale pair,
                        // and the loop goes on to the next object.
                        LogHelper.WriteLogText("\n----------------------------------------------------------------------------------------------", false);
                        LogHelper.WriteLogText(string.Format("Class:[{0}]", GetType()), false);
                        LogHelper.WriteLogText(string.Format("Target DB:[{0}][{1}]", DbContext.DBId, DbContext.DataCenterName), false);
                        LogHelper.WriteLogText(string.Format("Target Obj:[{0}][{1}]", fid, ModelTypeTables[mtTables.ModelTypeId]), false);
                        LogHelper.WriteLogText(string.Format("Target Solution:[{0}][{1}]", SrcLCID, DesLCID), false);
                        LogHelper.WriteLogText(string.Format("Exception Message:[{0}]", e.Message), false);
                        LogHelper.WriteLogText("----------------------------------------------------------------------------------------------\n", false);

                        #endregion
                    }
                    finally
                    {
                        // Runs for success, failure and early return alike, so each processed
                        // object adds exactly one to the count.
                        IncreaseCurCount();
                    }
                }
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// Refreshes one object's translated XML data by passing its ID as the form ID and both
        /// locales as strings. Errors are logged and swallowed, so script generation then uses
        /// whatever rows the database already holds.
        /// </summary>
        private void UpdateXmlData(string fid, int modeltypeid)
        {
            
                var context = new LangToolContext()
                {
                    FormID = fid,
                    SourceLocaleID = SrcLCID.ToString(),
                    DestLocaleID = DesLCID.ToString()
                };
            try
            {
                LangToolUtil.UpdateXmlDataItem(MlContext, context, DbContext, modeltypeid);
            }
            catch (Exception e)
            {
                #region log

                LogHelper.WriteLogText("\n----------------------------------------------------------------------------------------------", false);
                LogHelper.WriteLogText(string.Format("Class:[{0}]", GetType()), false);
                LogHelper.WriteLogText(string.Format("Target DB:[{0}][{1}]", DbContext.DBId, DbContext.DataCenterName), false);
                LogHelper.WriteLogText(string.Format("Target Obj:[{0}][{1}]", fid, ModelTypeTables[modeltypeid]), false);
                LogHelper.WriteLogText(string.Format("Target Solution:[{0}][{1}]", SrcLCID, DesLCID), false);
                LogHelper.WriteLogText(string.Format("Exception Message:[{0}]", e.Message), false);
                LogHelper.WriteLogText("----------------------------------------------------------------------------------------------\n", false);

                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Pairs a model type ID with its object IDs. A null list becomes an empty one, so callers
        /// can count and iterate without null checks.
        /// </summary>
        protected class ModelTypeItemList
        {
            public int ModelTypeId;
            public List<string> ItemList;
            public ModelTypeItemList(int modeltypeid, List<string> itemlst)
            {
                ModelTypeId = modeltypeid;
                ItemList = itemlst ?? new List<string>();
            }
        }
    }
}
