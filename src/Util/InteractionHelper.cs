using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.MultiLang.Util
{
    /// <summary>
    /// 交互消息帮助类（支持快捷新增多语言服务端业务插件的相关提示）
    /// </summary>
    public static class InteractionHelper
    {
        /// <summary>
        /// 获取一个成功的操作结果对象
        /// </summary>
        /// <param name="pkValue"></param>
        /// <param name="name"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static OperateResult GetNormalResult(string pkValue, string name, string msg)
        {
            return GetResult(pkValue, name, msg, MessageType.Normal);
        }

        /// <summary>
        /// 获取一个失败的操作结果对象
        /// </summary>
        /// <param name="pkValue"></param>
        /// <param name="name"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static OperateResult GetFatalErrorResult(string pkValue, string name, string msg)
        {
            return GetResult(pkValue, name, msg, MessageType.FatalError);
        }

        /// <summary>
        /// 展示操作的交互结果
        /// </summary>
        /// <param name="view"></param>
        /// <param name="results"></param>
        public static void ShowOperationResult(IDynamicFormView view, OperateResultCollection results)
        {
            // Two or more results use the batch dialog; a single one uses a plain error or message
            // box. An empty collection fails at results[0].
            // 根据结果展示提示消息
            if (results.Count > 1)
            {
                view.ShowOperateResult(results, "BOS_ListBatchTips");
                return;
            }
            var result = results[0];
            if (result.MessageType == MessageType.FatalError)
            {
                view.ShowErrMessage(results[0].Message, results[0].Message);
                return;
            }
            view.ShowMessage(results[0].Message);
        }

        #region 私有方法
        /// <summary>
        /// 交互操作的结果对象
        /// </summary>
        /// <param name="pkValue"></param>
        /// <param name="name"></param>
        /// <param name="msg"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private static OperateResult GetResult(string pkValue, string name, string msg, MessageType msgType)
        {
            var operateResult = new OperateResult
            {
                PKValue = pkValue,
                Name = name,
                SuccessStatus = msgType == MessageType.Normal,
                MessageType = msgType,
                Message = msg
            };
            return operateResult;
        }
        #endregion
    }
}
