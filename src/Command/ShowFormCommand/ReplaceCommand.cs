/*
 * Prepares a fixed 528 by 197 bill form for the replace dialog, passing the source and destination
 * locale ids from the context as custom parameters.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.LangEntity;

namespace Kingdee.BOS.MultiLang.Command.ShowFormCommand
{
    public class ReplaceCommand:AbstractShowFormCommand
    {
        protected override DynamicFormShowParameter PrepareShowParameter(IDynamicFormView parentView, LangToolContext langContext)
        {
            var param = new BillShowParameter();
            param.FormId = FormIdConst.BOS_LangReplace;
            param.Height = 197;
            param.Width = 528;
            param.CustomParams.Add("SourceLocaleId", langContext.SourceLocaleID);
            param.CustomParams.Add("DestLocaleId", langContext.DestLocaleID);
            return param;
        }
    }
}
