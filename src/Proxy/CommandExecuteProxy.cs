/*
 * Runs a state command over a batch: each entry is converted, the entries that pass are executed
 * together, and the collected results go back to the caller through callbacks.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.Command.StateConvertCommand;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.MultiLang.Proxy
{
    public static class CommandExecuteProxy
    {
       public static void ExecuteStateCommand(AbstractStateConvertCommand command,
                                               List<DynamicObject> needOperateData,
                                               Context ctx,
                                               Action successCallBack,
                                               Action<string> failCallBack,
                                               Action<OperateResultCollection> showDetailResult)
        {
            // An empty list returns without calling any callback. This check sits outside the try,
            // so a null list throws to the caller.
            if (needOperateData.Count <= 0) {
                return;
            }
            try {
                var results = new OperateResultCollection();
                var needExecuteDatas = new List<DynamicObject>();
                for (int i = 0; i < needOperateData.Count; i++) {
                    if (command.Convert(ctx, needOperateData[i], ref results)) {
                        needExecuteDatas.Add(needOperateData[i]);
                    }
                }
                // Success is reported only when at least one entry converted and Execute returned
                // true. Detail results are shown either way, but an exception skips them and
                // passes the exception's full text to failCallBack.
                if (needExecuteDatas.Count > 0 && command.Execute(ctx, needExecuteDatas.ToArray(), ref results)) {
                    successCallBack();
                }
                showDetailResult(results);
            }
            catch(Exception e) {
                failCallBack(e.ToString());
            }
        }
    }
}
