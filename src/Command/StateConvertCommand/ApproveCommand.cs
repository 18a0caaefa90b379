/*
 * Moves an entry's DocumentStatus from B to C and stamps the approving user and current time. It
 * refuses entries in any other document status or whose InvalideStatus is B. A refusal adds one
 * fatal-error result keyed by BillNo and returns false, leaving the entry unchanged.
 */
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;

namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    public class ApproveCommand : AbstractStateConvertCommand
    {
        public ApproveCommand() : base() { }

        public ApproveCommand(bool isNeedRecordHistory,string historyEntryKey):base(isNeedRecordHistory,historyEntryKey) { }

        protected override bool ConvertState(Context ctx, DynamicObject data,ref OperateResultCollection results)
        {
            // Any status other than B is refused; A and C get their own message, and any other
            // value keeps the generic one.
            if (data["DocumentStatus"].ToString() != "B") {
                var msg = ResManager.LoadKDString("只有已翻译的词条才允许审核!","002439030022251",SubSystemType.YYDEV);
                if (data["DocumentStatus"].ToString() == "A") {
                    msg = ResManager.LoadKDString("该词条未翻译不允许审核!", "002439030022252", SubSystemType.YYDEV);
                } else if (data["DocumentStatus"].ToString() == "C") {
                    msg = ResManager.LoadKDString("该词条已审核!", "002439030022253", SubSystemType.YYDEV);
                }
                results.Add(InteractionHelper.GetFatalErrorResult(
                 LangToolUtil.ToSafeString(data["BillNo"]),
                 ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                    msg));
                return false;
            }
            // The invalid state is checked only after the document status, so an entry failing
            // both gets just the status message.
            if (data["InvalideStatus"].ToString() == "B") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                   ResManager.LoadKDString("该词条已失效不允许审核!", "002439030022254", SubSystemType.YYDEV)));
                return false;
             }
            // Returning true only marks the entry as changed in memory; nothing here saves it.
            data["DocumentStatus"] = "C";
            data["ApproverId_Id"] = ctx.UserId;
            data["ApproveDate"] = DateTime.Now;
            return true;
        }

        public override string CommandName {
            get {
                return ResManager.LoadKDString ("审核", "002439030013813", SubSystemType.YYDEV);
            }
        }
    }
}
