/*
 * Moves an entry grid to a given data row. It works out which rows the current page shows. When
 * the target row lies outside that range, it switches the entry state to the page holding the row
 * and refreshes the view before focus is set.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.Util
{
    public static class GridHelper
    {
        /// <summary>
        /// 定位到分录指定行
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="index"></param>
        /// <param name="targetView"></param>
        /// <param name="TargetEntityKey"></param>
        public static void GotoRow(this EntryGrid grid, int index, IDynamicFormView targetView, string TargetEntityKey)
        {
            // Paging first puts the focused row on the displayed page; setting focus alone could
            // leave it on a page that is not shown.
            RefreshCurrentPageData(index, targetView, TargetEntityKey);
            grid.SetFocusRowIndex(index);
        }
        /// <summary>
        /// 根据指定的数据行号，定位到当前在前端显示的页，主要是多语言控件移到下一行时，实现自动定位到下一页，防止下一行数据未显示。
        /// </summary>
        /// <param name="nowListIndex">数据行号</param>
        /// <param name="targetView">控件所在的界面，主要是EntryState对象。</param>
        /// <param name="TargetEntityKey">分录标识。</param>
        public static void RefreshCurrentPageData(int nowListIndex, IDynamicFormView targetView, string TargetEntityKey)
        {
            var listState = targetView.GetEntryState(TargetEntityKey);
            //当前显示页第一条记录的在集合中的真实位置
            int enbaleBegin = 0;
            //当前显示页的记录数。
            int enbaleCount = 0;
            //总的数据行数
            int totalRows = targetView.Model.GetEntryRowCount(TargetEntityKey);
            //当前页第一条记录的数据行索引。
            enbaleBegin = listState.CurrentPageIndex * listState.PageRows;
            //取当前页显示的记录数。（由于最后一页的记录有可能不足一个逻辑页，因此行索引范围还需要考虑实际记录数）
            enbaleCount = listState.PageRows;
            
            // False only when the current page index and PageRows are both zero; in that case
            // every row counts as shown.
            bool notLimited = (enbaleBegin != 0 || enbaleCount != 0);
            //页面第一条记录实际位置
            int pageBegin = notLimited ? enbaleBegin : 0;
            //页面最后一条记录实际位置
            int pageEnd = notLimited ? Math.Min(pageBegin + enbaleCount, totalRows) : totalRows;
            //如果定位的行超出当前可显示分录行的范围，则调用SetDataView()方法定位到目标值所在当前页。
            if (nowListIndex < pageBegin || nowListIndex >= pageEnd)
            {
                //定位到目标值所在的当前页  
                int index = nowListIndex / listState.PageRows;//换页
                listState.CurrentPageIndex = index;
                targetView.UpdateView(TargetEntityKey);//UpdateView更新界面缓存；
            }
        }
    }
    
}
