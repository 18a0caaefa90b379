/*
 * Defines the shared flow for commands that change the status of a word bill. Convert checks the
 * history settings and runs the subclass's ConvertState on one object. Only when that returns true
 * and history is enabled does it append a history row. Convert only changes the object in memory.
 * Execute saves a batch through BusinessDataServiceHelper.Save and reports one result per saved
 * object.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.MultiLang.Util;
using System;

namespace Kingdee.BOS.MultiLang.Command.StateConvertCommand
{
    /// <summary>
    /// 单据状态转换抽象类
    /// </summary>
    public abstract class AbstractStateConvertCommand
    {
        private bool _isNeedRecordHistory;

        /// <summary>
        /// 命令名称
        /// </summary>
        public abstract string CommandName { get; }

        /// <summary>
        /// 修改单据状态
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="data">实体动态对象</param>
        /// <param name="results">处理结果列表</param>
        /// <returns>true,成功</returns>
        protected abstract bool ConvertState(Context ctx, DynamicObject data, ref OperateResultCollection results);

        /// <summary>
        /// 是否需要记录历史添加信息
        /// </summary>
        public bool IsNeedRecordHistory
        {
            get { return _isNeedRecordHistory; }
            set { _isNeedRecordHistory = value; }
        }

        /// <summary>
        /// 记录历史信息的单据体标识
        /// </summary>
        public string HistoryEntryKey { get; set; }

        public AbstractStateConvertCommand() { }

        /// <summary>
        /// Takes the history settings without checking them. A true flag with an empty key is
        /// rejected only later, when Convert runs.
        /// </summary>
        public AbstractStateConvertCommand(bool isNeedRecordHistory, string historyEntryKey)
        {
            IsNeedRecordHistory = isNeedRecordHistory;
            HistoryEntryKey = historyEntryKey;
        }

        public bool Convert(Context ctx, DynamicObject data, ref OperateResultCollection results)
        {
            // This check runs before ConvertState, so a bad history setting throws before the
            // object is modified, rather than after the status change inside RecordHistoryInfo.
            if (IsNeedRecordHistory && string.IsNullOrWhiteSpace(HistoryEntryKey)) { throw new KDException("*****", ResManager.LoadKDString("要记录历史信息，则必须指定HistoryEntryKey", "002439030013801", SubSystemType.BASE)); }

            bool bRes = ConvertState(ctx, data, ref results);

            if (bRes)
            {
                if (IsNeedRecordHistory) { RecordHistoryInfo(ctx, data); }
                
                return true;
            }

            return false; 
        }
        /// <summary>
        /// 添加历史变更信息
        /// </summary>
        /// <param name="ctx">当前上下文</param>
        /// <param name="data">当前数据</param>
        protected virtual void RecordHistoryInfo(Context ctx, DynamicObject data)
        {
            // The property named by HistoryEntryKey must hold a DynamicObjectCollection. The new
            // row is built from that collection's item type, so it carries the entry fields
            // ModDate, ModUserId_Id and ModText.
            DynamicObjectCollection historyColl = data[HistoryEntryKey] as DynamicObjectCollection;
            DynamicObject newHistory = new DynamicObject(historyColl.DynamicCollectionItemPropertyType);
            newHistory["ModDate"] = DateTime.Now;
            newHistory["ModUserId_Id"] = ctx.UserId;
            newHistory["ModText"] = CommandName;

            historyColl.Add(newHistory);
        }
        /// <summary>
        /// 执行状态修改逻辑
        /// </summary>
        /// <param name="ctx">当前上下文</param>
        /// <param name="datas">当前的修改的数据</param>
        /// <param name="results">返回的结果集</param>
        /// <returns>如果成功，则为True</returns>
        public virtual bool Execute(Context ctx, DynamicObject[] datas, ref OperateResultCollection results)
        {
            // Results are built from the objects that Save returns, not from the input array, and
            // the method returns true without checking them. Each result shows the BillNo and the
            // command name followed by a success text.
            DynamicObject[] resArr = BusinessDataServiceHelper.Save(ctx, datas);
            foreach (DynamicObject item in resArr)
            {
                results.Add(InteractionHelper.GetNormalResult( 
                    LangToolUtil.ToSafeString(item["BillNo"]),
                     ResManager.LoadKDString("编号:", "002439030013804", SubSystemType.BASE) + LangToolUtil.ToSafeString(item["BillNo"]),
                     CommandName + ResManager.LoadKDString("成功!", "002439030013807", SubSystemType.BASE)));
            }
            return true;
        }
    }
}
