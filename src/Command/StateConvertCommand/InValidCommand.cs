/*
 * Sets an entry's InvalideStatus to B and records the invalidating user and time. An entry already
 * at B is refused with one fatal-error result for its BillNo. Document status is not checked, so
 * an entry in any document status can be made invalid.
 */
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;
namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    public class InValidCommand : AbstractStateConvertCommand
    {
        private LangEnums.ResSourceType _resSourceType;
        public InValidCommand(LangEnums.ResSourceType resType)
        {
            this._resSourceType = resType;
        }
        public InValidCommand(LangEnums.ResSourceType resType,bool isNeedRecordHistory, string historyEntryKey) : base(isNeedRecordHistory, historyEntryKey) {
            this._resSourceType = resType;
        }

        protected override bool ConvertState(Context ctx, DynamicObject data,ref OperateResultCollection results)
        {
            // Any InvalideStatus other than B, whether A or another value, passes and is
            // overwritten with B.
            if (data["InvalideStatus"].ToString() == "B") {
                results.Add(InteractionHelper.GetFatalErrorResult(
                    LangToolUtil.ToSafeString(data["BillNo"]),
                    ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + LangToolUtil.ToSafeString(data["BillNo"]),
                    ResManager.LoadKDString("只有未失效状态的词条才能失效!", "002439030013828", SubSystemType.YYDEV)));
                return false;
            }
            data["InvalideStatus"] = "B";
            data["InvaliderId_Id"] = ctx.UserId;
            data["InvalideDate"] = DateTime.Now;
            return true;
        }

        public override string CommandName {
            get {
                return ResManager.LoadKDString("失效", "002439030013831", SubSystemType.YYDEV);
            }
        }
    }
}
