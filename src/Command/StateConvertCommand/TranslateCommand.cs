/*
 * Implements the translate command. A word whose DocumentStatus is "C" (Approved) or whose
 * InvalideStatus is "B" (Forbid) is refused with a fatal result. Any other word gets its status
 * from whether DESTVALUE has text. History rows record the new translation rather than the command
 * name, and Execute saves the batch with a single summary result.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Util;
using System;

namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    /// <summary>
    /// 翻译单转换状态。从未翻译到已翻译或者进行过翻译的，转换为已修改
    /// </summary>
    public class TranslateCommand : AbstractStateConvertCommand
    {
        #region 构造方法
        public TranslateCommand() { }

        public TranslateCommand(bool isNeedRecordHistory, string historyEntryKey)
            : base(isNeedRecordHistory, historyEntryKey) { }
        #endregion

        public override string CommandName
        {
            get { return ResManager.LoadKDString("翻译", "002439030013834", SubSystemType.BASE); }
        }

        protected override bool ConvertState(Context ctx, DynamicObject data, ref OperateResultCollection results)
        {
            //判断处理的操作是否合法
            if (data["DocumentStatus"].ToString() == Const.BillStatus.Approved || data["InvalideStatus"].ToString() == Const.BillStatus.Forbid)
            {
                // The refused word is left unchanged, and returning false stops Convert from
                // adding a history row.
                results.Add(InteractionHelper.GetFatalErrorResult(LangToolUtil.ToSafeString(data["BillNo"]),
                    ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.BASE) + LangToolUtil.ToSafeString(data["BillNo"]),
                    ResManager.LoadKDString("词条已审核或已失效!", "002439030013837", SubSystemType.BASE)));
                return false;
            }

            // Example: DESTVALUE "Save" sets status "B" and stamps the current user and time. An
            // empty or whitespace value resets status to "A", sets the modifier id to "0" and
            // clears the modifier object and date.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(data["DESTVALUE"]))
            {
                data["DocumentStatus"] = Const.BillStatus.Forbid;
                data["ModifierId_Id"] = ctx.UserId;
                data["ModifyDate"] = DateTime.Now;
            }
            else
            {
                data["DocumentStatus"] = Const.BillStatus.Normal;
                data["ModifierId_Id"] = "0";
                data["ModifierId"] = null;
                data["ModifyDate"] = null;
            }
            return true;
        }

        protected override void RecordHistoryInfo(Context ctx, DynamicObject data)
        {
            DynamicObjectCollection historyColl = data[HistoryEntryKey] as DynamicObjectCollection;
            DynamicObject newHistory = new DynamicObject(historyColl.DynamicCollectionItemPropertyType);
            newHistory["ModDate"] = DateTime.Now;
            newHistory["ModUserId_Id"] = ctx.UserId;
            // History text is " --> " plus the new translation, e.g. " --> Save"; a cleared one
            // gives " --> ".
            newHistory["ModText"] = @" --> " + LangToolUtil.ToSafeString(data["DestValue"]);

            historyColl.Add(newHistory);
        }

        public override bool Execute(Context ctx, DynamicObject[] datas, ref OperateResultCollection results)
        {
            // The objects returned by Save are not read, so one message without a bill number is
            // added however many objects were passed.
            BusinessDataServiceHelper.Save(ctx, datas);
            results.Add(InteractionHelper.GetNormalResult("", "", ResManager.LoadKDString("保存成功!", "002439030013840", SubSystemType.BASE)));
            return true;
        }
    }
}
