/*
 * Moves an entry's DocumentStatus from C back to B and clears the approver and approve date.
 * Entries not at C, or whose InvalideStatus is B, are refused with one fatal-error result keyed by
 * BillNo.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;

namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    public class UnApproveCommand : AbstractStateConvertCommand
    {
        public UnApproveCommand():base() { }

        public UnApproveCommand(bool isNeedRecordHistory, string historyEntryKey) : base(isNeedRecordHistory, historyEntryKey) { }

        protected override bool ConvertState(Context ctx, DynamicObject data,ref OperateResultCollection results)
        {
            // Unlike the approve command, this check uses one message whatever the current status
            // is.
            if (data["DocumentStatus"].ToString() != "C") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                    ResManager.LoadKDString("只有已审核的词条才允许反审核!", "002439030022255", SubSystemType.YYDEV)));
                return false;
            }
            if (data["InvalideStatus"].ToString() == "B") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                LangToolUtil.ToSafeString(data["BillNo"]),
                ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                   ResManager.LoadKDString("该词条已失效不允许反审核!", "002439030022256", SubSystemType.YYDEV)));
                return false;
            }
            data["DocumentStatus"] = "B";
            // Both the approver id field and the approver reference are cleared, the id to the
            // integer 0. The modifier fields and DestValue are kept.
            data["ApproverId_Id"] = 0;
            data["ApproverId"] = null;
            data["ApproveDate"] = null;
            return true;
        }

        public override string CommandName {
            get {
                return ResManager.LoadKDString ("反审核", "002439030013846", SubSystemType.YYDEV);
            }
        }
    }
}
