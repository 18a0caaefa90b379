/*
 * Returns an entry's InvalideStatus to A and clears the invalidating user and date. An entry
 * already at A is refused with one fatal-error result for its BillNo. Document status is neither
 * checked nor changed.
 */
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Lang.Enum;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Resource;
namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    public class ValidCommand : AbstractStateConvertCommand
    {
        private LangEnums.ResSourceType _resSourceType;
        public ValidCommand(LangEnums.ResSourceType resType)
        {
            this._resSourceType = resType;
        }
        public ValidCommand(LangEnums.ResSourceType resType, bool isNeedRecordHistory, string historyEntryKey) : base(isNeedRecordHistory, historyEntryKey) {
            this._resSourceType = resType;
        }
        protected override bool ConvertState(Context ctx, DynamicObject data,ref OperateResultCollection results)
        {
            // Any InvalideStatus other than A passes. BillNo is read with a plain ToString here,
            // so on refusal it must not be null.
            if (data["InvalideStatus"].ToString() == "A") {
                results.Add(InteractionHelper.GetFatalErrorResult(
               data["BillNo"].ToString(),
               ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.YYDEV) + data["BillNo"].ToString(),
                ResManager.LoadKDString("只有已失效的词条才能反失效!", "002439030013849", SubSystemType.YYDEV)));
                return false;
            }
            data["InvalideStatus"] = "A";
            // The invalider id is reset to the integer 0, not the text "0" that the
            // cancel-translate command writes.
            data["InvaliderId_Id"] = 0;
            data["InvalideDate"] = null;
            return true;
        }

        public override string CommandName {
            get {
                return ResManager.LoadKDString("反失效", "002439030013852", SubSystemType.YYDEV);
            }
        }
    }
}
