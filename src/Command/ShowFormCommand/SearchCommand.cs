/*
 * Prepares the search bill form with the context's source and destination locale ids and a
 * resource source type. That type is fixed when the command is built, not taken from the context.
 */
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.LangEntity;

namespace Kingdee.BOS.MultiLang.Command.ShowFormCommand
{
    public class SearchCommand:AbstractShowFormCommand
    {
        private LangEnums.ResSourceType _resSourceType;
        public SearchCommand(LangEnums.ResSourceType resType) {
            this._resSourceType = resType;
        }

        protected override DynamicFormShowParameter PrepareShowParameter(IDynamicFormView parentView, LangToolContext langContext)
        {
            var param = new BillShowParameter();
            param.FormId = FormIdConst.BOS_LangSearch;
            param.CustomParams.Add("SourceLocaleId", langContext.SourceLocaleID);
            param.CustomParams.Add("DestLocaleId", langContext.DestLocaleID);
            // The enum is sent as its integer value in text form, e.g. a member with value 2
            // becomes "2".
            param.CustomParams.Add("ResSourceType",Convert.ToString((int) _resSourceType));
            return param;
        }
    }
}
