namespace Kingdee.BOS.MultiLang.Const
{
    /// <summary>
    /// 单据状态常量类
    /// </summary>
    public static class BillStatus
    {
        /// <summary>
        /// 普通状态，审核前，新增或修改
        /// </summary>
        public static string Normal = @"A";
        /// <summary>
        /// 已审核
        /// </summary>
        public static string Approved = @"C";
        /// <summary>
        /// 禁用
        /// </summary>
        public static string Forbid = @"B";
    }
}
