/*
 * Static settings for the multi-language tooling, each built on first read and then reused. The
 * pre-insert table list is derived from one dictionary, and subsystem codes resolve to folder
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.Metadata.EntityElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.MultiLang.Util
{
    public static class ConfigUtil
    {
      
        public static string EscapeSequence(this string str)
        {
            // Turns the text sequences backslash-r and backslash-n into a real carriage return and
            // line feed, so "a\nb" becomes a, a line break, then b; other escapes are left as they
            // are.
            return str.Replace(@"\r", "\r").Replace(@"\n", "\n");
        }

        public static string OutPutFolder
        {
            get
            {
                // Only builds a path under the application base directory; nothing here creates
                // the folder.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempfilePath");
            }
        }

        static List<string> _preInsertDataLTables = null;
        public static List<string> PreInsertDataLTables
        {
            get
            {
                if (_preInsertDataLTables == null)
                {
                    // Built once from the keys of PreInsertDataLTablesNeedSql; later changes to
                    // that dictionary are not reflected here.
                    _preInsertDataLTables = PreInsertDataLTablesNeedSql.Keys.ToList();
                }
                return _preInsertDataLTables;
            }
        }

        static Dictionary<string, bool> _preInsertDataLTablesNeedSql = null;
        public static Dictionary<string, bool> PreInsertDataLTablesNeedSql
        {
            get
            {
                if (_preInsertDataLTablesNeedSql == null)
                {
                    // Only T_BAS_FILTERSCHEME_L maps to true; the other three tables map to false.
                    _preInsertDataLTablesNeedSql = new Dictionary<string, bool>();
                    _preInsertDataLTablesNeedSql.Add("T_META_FORMENUM_L", false);
                    _preInsertDataLTablesNeedSql.Add("T_META_FORMENUMITEM_L", false);
                    _preInsertDataLTablesNeedSql.Add("T_META_NEEDTYPEBILL_L", false);
                    //筛选方案需要，需在插入主表后新增默认 筛选方案 
                    _preInsertDataLTablesNeedSql.Add("T_BAS_FILTERSCHEME_L", true);
                }
                return _preInsertDataLTablesNeedSql;
            }

        }


        /// <summary>
        /// Public, so a dictionary assigned here from outside is returned by SubSysToPath instead
        /// of the built-in table.
        /// </summary>
        public static Dictionary<string, string> _subSysToPath;
        public static Dictionary<string, string> SubSysToPath
        {
            get
            {
                if (_subSysToPath == null)
                {
                    // Several codes share one folder: SL and BOS both give 01BOS, and SCMCP, CP
                    // and ECC all give 14CP. Keys use the default case-sensitive comparer, so
                    // "bos" finds nothing.
                    _subSysToPath = new Dictionary<string, string>() {
                        {"SL","01BOS" },//平台->核心平台
                        {"BOS","01BOS" },//平台->核心平台
                        {"BD","02BD" },//基础资料
                        {"BAS","02BD" },//基础资料->基础资料管理
                        {"BASE","02BD" },//基础资料->基础资料管理
                        {"FIN","03FIN" },//财务会计
                        {"SCM","04SCM" },//供应链
                        {"MFG","05MFG" },//生产制造
                        {"HR","06HR"},//人力资源
                        {"MC","07MC"},//移动商城
                        {"ML","08MC"},//移动商城
                        {"SCMCP","14CP"},//便捷产品版
                        {"CP","14CP"},//便捷产品版
                        {"ECC","14CP"},//便捷产品版
                        {"CY","15CY"},//云之家
                        {"CRM","16CRM"}//客户关系管理

                    };
                }
                return _subSysToPath;
            }
        }

    }
}
