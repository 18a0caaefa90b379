/*
 * Carries the settings of one translation tool session: source and target locale ids, the bill
 * form id, the list form id and a solution name. The four id getters throw instead of returning an
 * empty value, so a caller learns on first read that a setting is missing. ResSourceType derives
 * the word source from ListFormID.
 */
using Kingdee.BOS.Lang.Enum;
using System;

namespace Kingdee.BOS.MultiLang.LangEntity
{
    /// <summary>
    /// 多语言翻译工具的上下文信息
    /// </summary>
    public class LangToolContext
    {
        /// <summary>
        /// Each id is stored as given in a backing field. Validation happens only on read, so
        /// setting an empty value succeeds.
        /// </summary>
        private string _SourceLocaleID;
        public string SourceLocaleID
        {
            get
            {
                // Null, empty and whitespace-only values all count as unset. Both locale getters
                // give the same missing-solution message.
                if (string.IsNullOrWhiteSpace(_SourceLocaleID)) { throw new NullReferenceException(Kingdee.BOS.Resource.ResManager.LoadKDString("未指定翻译方案！", "002439030013855", Kingdee.BOS.Resource.SubSystemType.BASE)); }

                return _SourceLocaleID;
            }
            set { _SourceLocaleID = value; }
        }

        private string _DestLocaleID;
        public string DestLocaleID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_DestLocaleID)) { throw new NullReferenceException(Kingdee.BOS.Resource.ResManager.LoadKDString("未指定翻译方案！", "002439030013855", Kingdee.BOS.Resource.SubSystemType.BASE)); }

                return _DestLocaleID;
            }
            set { _DestLocaleID = value; }
        }

        private string formID;
        public string FormID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(formID)) { throw new NullReferenceException(Kingdee.BOS.Resource.ResManager.LoadKDString("未指定FormId", "002439030013858", Kingdee.BOS.Resource.SubSystemType.BASE)); }

                return formID;
            }
            set { formID = value; }
        }

        private string listFormID;
        public string ListFormID
        {
            get
            {
                // ResSourceType reads this property, so an unset ListFormID throws here before any
                // comparison is made.
                if (string.IsNullOrWhiteSpace(listFormID)) { throw new NullReferenceException(Kingdee.BOS.Resource.ResManager.LoadKDString("未指定ListFormID", "002439030013861", Kingdee.BOS.Resource.SubSystemType.BASE)); }

                return listFormID;
            }
            set { listFormID = value; }
        }

        /// <summary>
        /// Unlike the ids, SolutionName is not checked and may be null.
        /// </summary>
        public string SolutionName { get; set; }

        public LangEnums.ResSourceType ResSourceType
        {
            get
            {
                //界面词条列表
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangFormTransBill) { return LangEnums.ResSourceType.Metadata; }
                //预制数据词条列表
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangInitDataTransBill) { return LangEnums.ResSourceType.InitData; }
                //code程序提示语翻译库
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangCodeStringTransBill) { return LangEnums.ResSourceType.CodeString; }
                //领域词库
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangDomainWordsBill) { return LangEnums.ResSourceType.DomainTerms; }
                //公共词库
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangCommonWordsBill) { return LangEnums.ResSourceType.CommonTerms; }
                //XML数据转换规则
                if (ListFormID == Kingdee.BOS.Core.FormIdConst.BOS_LangXmlTransBill) { return LangEnums.ResSourceType.XmlData; }
                //视图
                if (ListFormID == "BOS_LangViewTransBill") { return LangEnums.ResSourceType.View; }
                // Reached when ListFormID matches none of the seven list form ids compared above,
                // six from FormIdConst and one literal. The comparisons are exact and
                // case-sensitive string equality.
                throw new KDException("404", Kingdee.BOS.Resource.ResManager.LoadKDString("未设置正确的词条列表元数据表单ID", "002439030013864", Kingdee.BOS.Resource.SubSystemType.BASE));
            }
        }

    }
}
