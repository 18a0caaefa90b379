/*
 * Opens a floating child form from a parent view. The subclass builds the show parameter, then
 * Show forces the floating open style, passes the key of the parent's second entry as TargetKey,
 * and shows the form with or without a close callback.
 */
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.LangEntity;
using Kingdee.BOS.Resource;

namespace Kingdee.BOS.MultiLang.Command.ShowFormCommand
{
    public abstract class AbstractShowFormCommand
    {
        public virtual void Show(IDynamicFormView parentView, LangToolContext langContext, Action<FormResult> action = null)
        {
            if (parentView == null) {
                throw new KDException("****", ResManager.LoadKDString("调用者视图为空!", "002439030013795", SubSystemType.YYDEV));
            }
            // Entrys[1] is the second entry of the parent's business info, so the parent form must
            // have at least two entries.
            var parentEntryKey = parentView.BusinessInfo.Entrys[1].Key;
            var param = this.PrepareShowParameter(parentView, langContext);
            param.OpenStyle.ShowType = ShowType.Floating;
            param.CustomParams.Add("TargetKey", parentEntryKey);
            if (action == null) {
                parentView.ShowForm(param);
            } else {
                parentView.ShowForm(param, action);
            }
        }

        protected abstract DynamicFormShowParameter PrepareShowParameter(IDynamicFormView parentView, LangToolContext langContext);
    }
}
