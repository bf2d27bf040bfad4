namespace Graphics.Objects {
    using Newtonsoft.Json;
    using Kernel;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.DataVisualization;
    using Graphics.Style;
    using WPFHelpers;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using ConfigSuite.AttributeHelper;

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals {
            /// <summary>
            /// Fits the trailing header-less filler column to the width the other columns leave
            /// free; a grid whose last column has a header is treated as missing its filler and
            /// rebuilt.
            /// </summary>
            private void ResizeLastColumn() {
            try {
                if (dataGrid != null) {
                    if (dataGrid.Columns.Count - 1 >= 0) {
                        DataGridColumn lastColumn = dataGrid.Columns[dataGrid.Columns.Count - 1];
                        if (lastColumn != null && lastColumn.Header.ToString() == string.Empty) {
                            // The filler itself is excluded; visible widths go to maxWidth,
                            // collapsed widths to minWidth, both fields reset to zero after each
                            // pass.
                            for (Int32 i = 0; i < dataGrid.Columns.Count - 1; i++) {
                                if (dataGrid.Columns[i].Visibility == System.Windows.Visibility.Visible) {
                                    maxWidth += dataGrid.Columns[i].Width.Value;
                                } else {
                                    minWidth += dataGrid.Columns[i].Width.Value;
                                }
                            }

                            Border border = WPFHelper.FindVisualChild<Border>(dataGrid);
                            if (border != null) {
                                // Collapsed widths are added back, so collapsed columns still
                                // shrink the filler by nothing. Example: ActualWidth 500, visible
                                // 300, collapsed 40, border height 20 gives 220.
                                double newWidth = (dataGrid.ActualWidth - maxWidth + minWidth) - border.DesiredSize.Height;
                                // A zero or negative result leaves the filler at its current
                                // width.
                                if (newWidth > 0) {
                                    dataGrid.Columns[dataGrid.Columns.Count - 1].Width = newWidth;
                                }
                            }
                        } else {
                            RebuildGridColumns();
                        }
                        maxWidth = 0;
                        minWidth = 0;
                    }
                }
            } catch (Exception ex) {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime) {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.DataBase, ex);
                }
            }
        }
#if false // repeat of MultiTagViewer.23.cs
        /// <summary>
        /// An index outside the column range is silently ignored.
        /// </summary>
        public void SetColumnVisibility(int index, bool isVisible) {
            if (index >= 0) {
                if (index < dataGrid.Columns.Count) {
                    if (!isVisible) {
                        dataGrid.Columns[index].Visibility = Visibility.Collapsed;
                        RefreshColumnCells(index);
                    } else {
                        dataGrid.Columns[index].Visibility = Visibility.Visible;
                        HookRowAt(index);
                    }
                }
            }
        }
        public bool IsColumnVisible(int index) {
            if (index >= 0) {
                if (index < dataGrid.Columns.Count) {
                    return dataGrid.Columns[index].Visibility == System.Windows.Visibility.Visible ? true : false;
                }
            }
            // Out-of-range indexes report the column as not visible.
            return false;
        }
#endif
    }
}
