/*
 * Builds the show parameter for the filter form, tied to the parent's bill form and page. It
 * passes the bill form id and resource source type, copies any caller-supplied complex parameters,
 * and sets a caption built from the parent's caption.
 */
using System.Collections.Generic;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.MultiLang.Command.ShowFormCommand
{
    public class FilterCommand:AbstractShowFormCommand
    {
        public Dictionary<string, object> CustomParams { get; set; }

        protected override DynamicFormShowParameter PrepareShowParameter(IDynamicFormView parentView, LangToolContext langContext)
        {
            var param = new FilterShowParameter();           
            param.FormId = FormIdConst.BOS_LangToolFilterForm;
            param.BillFormId = parentView.Model.BillBusinessInfo.GetForm().Id;
            param.ParentPageId = parentView.PageId;
            // The page id is derived from the parent's, e.g. parent page P1 gives P1_Filter. The
            // parent page id is reused as cache id, so reopening from the same parent targets the
            // same filter page.
            param.PageId = parentView.PageId + "_Filter";
            param.OpenStyle.CacheId = parentView.PageId;
            param.CustomParams.Add("billFormID", parentView.Model.BillBusinessInfo.GetForm().Id);
            param.CustomParams.Add("resSourceType", ((int)langContext.ResSourceType).ToString());
            if (!ListUtils.IsEmpty(CustomParams)) {
                foreach (var p in CustomParams) {
                    param.CustomComplexParams[p.Key] = p.Value;
                }
            }
            param.Caption = ResManager.LoadKDString("过滤：[", "002439030013798", SubSystemType.YYDEV) + parentView.OpenParameter.Caption + "]";
            return param;
        }
    }
}
