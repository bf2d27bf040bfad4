/*
 * Refreshes tree rows in response to tag events. ProcessEvent hands each event to a new
 * BackgroundWorker, whose handler posts ApplyEvent back to the control's Dispatcher so that tree
 * access happens on the UI thread. ApplyEvent accepts only tag events whose Info is a RowStruct.
 * It picks rows by the RowStruct's type and then calls UpdateNodeValue on each one. CountNodes is
 * a separate helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Aga.Controls.Tree;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace DataTreeViewer
{

    /// <summary>
    /// DataWatcher.xaml 的交互逻辑
    /// </summary>

    public partial class DataWatcher : UserControl,IEventHandler
    {
        // 递归求子树大小
        private int CountNodes(TreeNode node)
        {
            // The starting node itself is not counted. For example, two leaf children give 2, and
            // if the first child is expanded with three leaf children the result is 3 + 1 + 1 = 5.
            int size = 0;

            foreach (var child in node.Children)
            {
                // A collapsed child counts as one, however many descendants it has.
                if (child.IsExpanded)
                {
                    size += CountNodes(child);
                }

                size++; // 计算子节点的大小
            }

            return size;
        }


        /// <summary>
        /// 处理事件
        /// </summary>
        /// <param name="ev">事件</param>
        public void ProcessEvent(IEvent ev)
        {
            var worker = new System.ComponentModel.BackgroundWorker();
            
            worker.DoWork += OnDoWork;
            // The event becomes DoWorkEventArgs.Argument. OnDoWork runs on a thread-pool thread.
            worker.RunWorkerAsync(ev);
        }

        private void OnDoWork(object o, DoWorkEventArgs t)
        {
            var iev = t.Argument as IEvent;
            if (iev == null) return;
            // BeginInvoke queues ApplyEvent without waiting, because the tree cannot be touched
            // from the worker thread.
            Dispatcher.BeginInvoke(new Action(() => ApplyEvent(iev)));
        }

        #region 辅助函数
        /// <summary>
        /// 具体事件处理代码
        /// </summary>
        /// <param name="o"></param>
        private void ApplyEvent(IEvent o)
        {
            #region 辅助变量

            // 行数据节点
            RowStruct rowStruct;
            // 参数
            object info;

            #endregion
            try
            {
                var scan = new RowScanState();

                // 判断是否是属性改变事件
                scan.TagEvent = o as ITagEvent;
                if (scan.TagEvent == null)
                {
                    return;
                }

                // 获得监视属性
                info = o.Info;
                scan.ReferenceRow = info as RowStruct;
                rowStruct = scan.ReferenceRow;
                if (rowStruct == null)
                {
                    return;
                }

                // Row types other than the four tested here leave rows null and end processing.
                List<TreeNode> rows = null;
                if (rowStruct.rowType == RowStructType.DataLine
                    || rowStruct.rowType == RowStructType.DataHead
                    || rowStruct.rowType == RowStructType.None)
                {
                    // DataLine, DataHead and None rows are matched against the tag event. Column
                    // rows are matched by tag name.
                    rows = tree.Rows.Where(scan.MatchesTagEvent).ToList();
                }
                else if (rowStruct.rowType == RowStructType.Column)
                {
                    rows = tree.Rows.Where(scan.MatchesTagName).ToList();
                }

                if (rows == null)
                {
                    return;
                }

                foreach (var r in rows)
                {
                    if (rowStruct.rowType == RowStructType.DataLine)
                    {
                        // 行改变，则刷新该属性
                        var ColumnIndex = 0;
                        // Only a TagKey tag supplies a column. Any other tag refreshes column 0.
                        if (scan.TagEvent.Tag is TagKey k)
                        {
                            ColumnIndex = k.PropertyIndex;
                        }
                        UpdateNodeValue(r, ColumnIndex, true);
                    }
                    else if (rowStruct.rowType == RowStructType.DataHead
                        || rowStruct.rowType == RowStructType.None
                        || rowStruct.rowType == RowStructType.Column)
                    {
                        // For these types the whole row is refreshed through column 0.
                        UpdateNodeValue(r, 0, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
