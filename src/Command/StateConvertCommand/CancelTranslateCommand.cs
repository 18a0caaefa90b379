/*
 * Resets an entry to document status A: its destination value is emptied and the modifier,
 * approver and invalider ids and dates are cleared. Only entries whose DocumentStatus is neither A
 * nor C and whose InvalideStatus is not B get through. Otherwise one fatal-error result for its
 * BillNo is added and false is returned, leaving the entry unchanged.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;
namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    public class CancelTranslateCommand:AbstractStateConvertCommand
    {
        public CancelTranslateCommand() : base() { }

        public CancelTranslateCommand(bool isNeedRecordHistory, string historyEntryKey) : base(isNeedRecordHistory, historyEntryKey) { }

        public override string CommandName {
            get {
                return ResManager.LoadKDString("取消翻译","002439030013816",SubSystemType.YYDEV);
            }
        }

        protected override bool ConvertState(Context ctx, DynamicObject data,ref OperateResultCollection results)
        {
            // Checks run in the order A, then C, then invalid, so an entry failing several reports
            // only the first.
            if (data["DocumentStatus"].ToString() == "A") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                   ResManager.LoadKDString("未翻译状态的词条不能取消翻译!", "002439030013819", SubSystemType.YYDEV)));
                return false;
            }
            if (data["DocumentStatus"].ToString() == "C") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                   ResManager.LoadKDString("已审核状态的词条不能取消翻译!", "002439030013822", SubSystemType.YYDEV)));
                return false;
            }
            if (data["InvalideStatus"].ToString() == "B") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                   ResManager.LoadKDString("已失效状态的词条不能取消翻译!", "002439030013825", SubSystemType.YYDEV)));
                return false;
            }
            // DestValue becomes an empty string rather than null. The user id fields are reset to
            // the text "0" and the date fields to null.
            data["DestValue"] = "";
            data["DocumentStatus"] = "A";
            data["ModifierId_Id"] = "0";
            data["ModifyDate"] = null;
            data["ApproverId_Id"] = "0";
            data["ApproveDate"] = null;
            data["InvaliderId_Id"] = "0";
            data["InvalideDate"] = null;
            return true;
        }
    }
}
