/*
 * Holds the database names, table names and lookup dictionaries of the multi-language translation
 * tool as static fields read by other classes; the search objects, for example, return these table
 * names as their TableName. TopClassID maps the top-level class ids "1" to "11" and "OTHER" to
 * metadata type ids, and several keys share one value. BarItemKeyPerItemMap maps toolbar keys to
 * element ids. Paired keys such as TBAPPROVE and TBSPLITAPPROVE, TBFIND and TBSEARCH, or
 * TBINVALID, TBSPLITINVALID and TBFORBID share one element id, so a lookup through any of them
 * gives the same element.
 */
using System.Collections.Generic;

namespace Kingdee.BOS.MultiLang.Const
{
    /// <summary>
    /// 数据库常量类
    /// </summary>
    public static class DbConst
    {
        /// <summary>
        /// api_metadata -> name的最大长度
        /// </summary>
        public static int MetadataNameMaxLang = 255;

        /// <summary>
        /// Database names, used as they stand by whatever reads them.
        /// </summary>
        public static string K3DBName = @"KONE10";
        public static string ResDBName = @"MakaluRes";
        public static string ResTextTable = @"T_BAS_RESTEXT";
        public static string ResTextEntryTable = @"T_BAS_RESTEXTENTRY";
        /// <summary>
        /// ResTextTranTable is the table that CodeStringOjbect searches as its TableName.
        /// </summary>
        public static string ResTextTranTable = @"T_BAS_RESTEXTTRAN";
        public static string ResTranSolutionTable = @"T_BAS_RESTEXTTRANFILTER";
        public static string ResTranToolSysTable = @"T_BAS_RESSUBSYS";
        public static string ResTranToolSysLangTable = @"T_BAS_RESSUBSYS_L";
        /// <summary>
        /// 公共词条单据体表单属性体的库名
        /// </summary>
        public static string ResCommonWordsTable = "t_bas_rescommonwords";
        /// <summary>
        /// 公共词条变更历史表单属性体的库名
        /// </summary>
        public static string ResCommonWordsHistoryTable = "t_bas_rescommonwordhis";
        /// <summary>
        /// 领域词条变更历史表单属性体的库名
        /// </summary>
        public static string ResDomainWordsHistoryTable = "t_bas_resdomainwordhis";
        /// <summary>
        /// 领域词条单据体表单属性体的库名
        /// </summary>
        public static string ResDomainWordsTable = "t_bas_resdomainwords";
        public static string ResTable = "T_BAS_RESTABLE";
        public static string ResFiledTable = "T_BAS_RESFIELD";

        //预置数据词条
        public static string ResInitDataIndex = "t_bas_resinitdataindex";
        /// <summary>
        /// Each word source below has four tables, named Index, Item or Words, Tran and TranHis.
        /// The search objects use the Tran table of a source as their TableName; InitDataObject,
        /// for example, uses ResInitDataItemTran.
        /// </summary>
        public static string ResInitDataItem = "t_bas_resinitdataitem";
        public static string ResInitDataItemTran = "t_bas_resinitdataitemtran";
        public static string ResInitDataItemTranHis = "t_bas_resinitdataitemtranhis";

        //界面(元数据)词条
        public static string ResMetadataIndex = "t_bas_resmetadataindex";
        public static string ResMetadataWords = "t_bas_resmetadatawords";
        /// <summary>
        /// MetaDataObject searches ResMetadataWordsTran.
        /// </summary>
        public static string ResMetadataWordsTran = "t_bas_resmetadatawordstran";
        public static string ResMetadataWordsTranHis = "t_bas_resmetadatawordstranhis";

        //XML数据词条
        public static string ResXmldataIndex = "t_bas_resxmldataindex";
        public static string ResXmldataWords = "t_bas_resxmldatawords";
        /// <summary>
        /// XmlDataObject searches ResXmldataWordsTran.
        /// </summary>
        public static string ResXmldataWordsTran = "t_bas_resxmldatawordstran";
        public static string ResXmldataWordsTranHis = "t_bas_resxmldatawordstranhis";

        /// <summary>
        /// 系统分类法级别最高级的系统分类ID与该系统分类绑定的元数据类型ID的字典
        /// </summary>
        public static Dictionary<string, string> TopClassID = new Dictionary<string, string>()
        {
            {@"2", @"27ddc008-7442-4b63-9aaf-917bd9f7b4e0"},/* 系统服务 */
            {@"1", @"60"},/* 表单模型类型 */
            {@"3", @"1"},/* 基础数据类型 */
            {@"4", @"20"},/* 单据类型*/
            {@"5", @"fd1e82470267457fa433d2bf0f6ad028"},/* 布局模板类型*/
            {@"6", @"8deef06c81ba423b81051de8d8ff5852"},/* 打印方案类型*/
            {@"7", @"8deef06c81ba423b81051de8d8ff5852"}, /* 快捷转换类型 */
            {@"8", @"8deef06c81ba423b81051de8d8ff5852"}, /* 系统转换类型 */
            {@"9", @"8deef06c81ba423b81051de8d8ff5852"}, /* 辅助核算项类型 */
            {@"10", @"8deef06c81ba423b81051de8d8ff5852"},/* 辅助资料类型 */
            {@"11", @"30" },/* 业务模型类型 */
            {@"OTHER", @"8deef06c81ba423b81051de8d8ff5852"}
        };

        /// <summary>
        /// 按钮工具键唯一标识与元素标识字典
        /// </summary>
        public static Dictionary<string, string> BarItemKeyPerItemMap = new Dictionary<string, string>()
        {
            /* 保存 */
            {@"TBSAVE", @"aa019112fa3c412c8af1938b7d542507"},
            /* 删除 */
            {@"TBDELETE", @"24f64c0dbfa945f78a6be123197a63f5"},
            /* 撤回翻译 */
            {@"TBCANCELTRAN", @"15dda4daa878417297b542991045b77a" },
            /* 导入格式*/
            {@"TBDWB", @"1a0ce07493f348f9a013e24ef5eddb8c"},
            /* 导出格式*/
            {@"TBCWB", @"a9b2b8d4d2194419b5050f4c585fc23f"},
            /* 导入翻译*/
            {@"TBFROMCWB", @"916bad50a866481398764c5e25fe62d4"},
            /* 导出未翻译数据*/
            {@"TBFROMDWB", @"82497b6ee79a4e97a3a40252f5558cbd"},
            /* 审核 */
            {@"TBAPPROVE", @"47afe3d45bc84016b416a1206e121d45" },
            {@"TBSPLITAPPROVE", @"47afe3d45bc84016b416a1206e121d45" },
            /* 反审核 */
            {@"TBUNAPPROVE", @"e4d6cdd9125a4ee5a32a4c27c12dadc9" },
            {@"TBREJECT", @"e4d6cdd9125a4ee5a32a4c27c12dadc9" },
            /* 失效 */
            {@"TBINVALID", @"7bfd78f5cc574caf85e34cdcb2a05fe0" },
            {@"TBSPLITINVALID", @"7bfd78f5cc574caf85e34cdcb2a05fe0" },
            /* 禁用 */
            {@"TBFORBID", @"7bfd78f5cc574caf85e34cdcb2a05fe0" },
            /* 生效*/
            {@"TBEFFECTIVE", @"8f71c3b3edff4368b21a4ebf2cb3559a" },
            {@"TBENABLE", @"8f71c3b3edff4368b21a4ebf2cb3559a" },
            /* 查找 */
            {@"TBFIND", @"6e44119a58cb4a8e86f6c385e14a17ad" },
            {@"TBSEARCH", @"6e44119a58cb4a8e86f6c385e14a17ad" },
            /* 替换 */
            {@"TBREPLACE", @"5e588f7f8dd8407a83ebbff09fab1e88" },
            /* 数据审查 */
            {@"TBPREVIEW", @"0d45453a33464f3f8b13a9371a04dd1d" },
            /* 查看翻译源头 */
            {@"TBTRANSBASEOBJ", @"f444d48a14fb46c894950386cd9cdf11" },
        };
    }
}
