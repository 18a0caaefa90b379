/*
 * Prepares a fixed 470 by 300 bill form for the find dialog, passing the source and destination
 * locale ids from the context as custom parameters.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.LangEntity;

namespace Kingdee.BOS.MultiLang.Command.ShowFormCommand
{
    public class FindCommand : AbstractShowFormCommand
    {
        protected override DynamicFormShowParameter PrepareShowParameter(IDynamicFormView parentView, LangToolContext langContext)
        {
            var param = new BillShowParameter();
            param.FormId = FormIdConst.BOS_LangFind;
            param.Height = 300;
            param.Width = 470;
            param.CustomParams.Add("SourceLocaleId", langContext.SourceLocaleID);
            param.CustomParams.Add("DestLocaleId", langContext.DestLocaleID);
            return param;
        }
    }
}
