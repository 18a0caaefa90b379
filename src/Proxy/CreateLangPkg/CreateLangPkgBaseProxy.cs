/*
 * Base class for language-package builders. The constructor stores the tool context, the context
 * of the database the package is read from, and the locale pair, and takes the output folder of
 * the BOS top class from ConfigUtil.SubSysToPath. Subclasses give a title and a total through the
 * abstract members, and do the work in ProcessResourceExecute. They call IncreaseCurCount as items
 * finish, so that GetProcessCurCount shows progress against GetProcessAllCount.
 */
using System.IO;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.Util;

namespace Kingdee.BOS.MultiLang.Proxy.CreateLangPkg
{
    /// <summary>
    /// 语言包生成代理基类
    /// </summary>
    public abstract class CreateLangPkgBaseProxy
    {
        /// <summary>
        /// Starts at zero and only IncreaseCurCount changes it. Nothing resets it, so a second run
        /// on the same instance continues from the earlier count.
        /// </summary>
        private int _curCount;

        /// <summary>
        /// mlContext is the tool's database, dbContext the database the package is built from.
        /// </summary>
        protected CreateLangPkgBaseProxy(Context mlContext, Context dbContext, int srclcid, int deslcid)
        {
            MlContext = mlContext;
            DbContext = dbContext;
            SrcLCID = srclcid;
            DesLCID = deslcid;
            // The BOS entry is used for every package, whatever database DbContext names.
            TopClassToPath = ConfigUtil.SubSysToPath["BOS"];
        }

        protected Context MlContext { get; private set; }

        protected Context DbContext { get; private set; }

        protected int SrcLCID { get; private set; }

        protected int DesLCID { get; private set; }

        /// <summary>
        /// 取消生成
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// 生成前是否先用翻译更新元数据
        /// </summary>
        public bool IsUpdateMeta { get; set; }

        /// <summary>
        /// 顶级分类的输出目录
        /// </summary>
        public string TopClassToPath { get; private set; }

        public abstract string GetTitle();

        public abstract int GetProcessAllCount();

        public abstract void ProcessResourceExecute();

        public int GetProcessCurCount()
        {
            return _curCount;
        }

        protected void IncreaseCurCount()
        {
            _curCount++;
        }

        /// <summary>
        /// Reports the database the package is built from, not the tool's own database.
        /// </summary>
        protected Context.DataBaseCategory GetDataBaseCategory(out string dbName)
        {
            dbName = DbContext.DBId;
            return DbContext.DatabaseType;
        }

        /// <summary>
        /// The folder of one kind of resource under ConfigUtil.OutPutFolder, made when missing.
        /// </summary>
        protected string GetResourceFilePath(LangEnums.ResSourceType resType, int lcid, string topClassId, string topClassPath, string version)
        {
            // Example: version "V1", lcid 1033, topClassPath "BOS", topClassId "X" and type Page
            // give OutPutFolder/V1/1033/BOS/X/Page.
            return CreateFileDir(Path.Combine(ConfigUtil.OutPutFolder, version, lcid.ToString(), topClassPath, topClassId, resType.ToString()));
        }

        protected bool ExistFile(string path)
        {
            return File.Exists(path);
        }

        protected string CreateFileDir(string path)
        {
            // CreateDirectory makes every missing parent folder and does nothing when the folder
            // already exists.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
