using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region Methods
        /// <summary>
        /// Returns true only when every column path has the form "root.member", all share one root,
        /// and that root resolves to a DynamicVector in the TagManager. The shared root is written
        /// to tagPath.
        /// </summary>
        private bool HasDynamicTagBinding(ITypeString tagManager, ref string? tagPath)
        {
            bool result = true;
            // When the manager is not a TagManager or there are no columns, tagPath keeps the
            // caller's value and the result depends only on whether that value is empty.
            if (tagManager is TagManager && Config.ColumnsFields.Count > 0)
            {
                var tm = (TagManager)tagManager;
                string tn = "";
                string startTag = null;
                foreach (MultiTagViewerItem item in Config.ColumnsFields)
                {
                    // A path with no dot cannot be a vector member, so one such column rules out
                    // the dynamic binding.
                    if (!item.Path.Contains(@"."))
                    {
                        result = false;
                        break;
                    }
                    // The first column fixes the root; e.g. "Pump.Speed" sets the root to "Pump",
                    // and a later "Valve.State" makes the result false.
                    if (string.IsNullOrEmpty(tn))
                    {
                        tn = item.Path.Split('.')[0];
                        startTag = item.Path.Split('.')[0];
                    }
                    else
                    {
                        startTag = item.Path.Split('.')[0];
                        if (tn != startTag)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                // This check also runs after an early break, so tn can still be empty when the
                // first path had no dot.
                if (!(tm.Get(tn) is DynamicVector))
                {
                    result = false;
                }
                // tagPath gets the root even when the result is false, so callers see the root
                // that was examined.
                tagPath = tn;
            }
            // An empty root never counts as a dynamic binding, whatever the loop decided.
            if (string.IsNullOrEmpty(tagPath))
                return false;
            return result;
        }
        #endregion

        #region OnSourcePropertyChanged
#if false // repeat of MultiTagViewer.26.cs
        /// <summary>
        /// At runtime, property changes can arrive off the UI thread, so the refresh is queued on
        /// the dispatcher. If no dispatcher is set, the change is dropped.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                if (DispatcherObject == null) return;
                DispatcherObject.BeginInvoke(new Action(() => RefreshRowImage(sender, e)));
            }
            else
            {
                RefreshRowImage(sender, e);
            }
        }
#endif
        #endregion

        #region RefreshRowImage
        /// <summary>
        /// Only rows whose column shows a GItemImage with dynamic images are refreshed. Any other
        /// sender or column type is ignored.
        /// </summary>
        private void RefreshRowImage(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var dr = sender as MultiTagViewerRowItemWrapper;
            if (dr == null)
            {
                return;
            }
            MultiTagViewerItem ctrl = dr.MultiTagItem;
            if (ctrl.GraphicObject is GItemImage)
            {
                if (!((GItemImage)ctrl.GraphicObject).DynamicImages.IsDynamic)
                    return;
            }
            else
            {
                return;
            }
            // The column index passed on is the item's position in ColumnsFields, so it must match
            // the order the columns were built in.
            ApplyImages((ctrl.GraphicObject as GItemImage), Config.ColumnsFields.IndexOf(ctrl));
        }
        #endregion

        #region Create_Data_Grid_Column

        #region Create_Header_Column
        private DataGridTemplateColumn CreateHeaderColumn(string header)
        {
            DataGridTemplateColumn dc = new DataGridTemplateColumn();
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                header = Kernel.Helpers.LanguageHelper.GetLanguageValue(header);
            }

            // WPF treats a single underscore in header text as an access-key marker, so doubling
            // it keeps "Flow_Rate" displayed literally.
            if (header.Contains(@"_"))
            {
                header = header.Replace("_", "__");
            }

            dc.Header = header;
            return dc;
        }
        #endregion

        #region CreateColumn
#if false // repeat of MultiTagViewer.26.cs CreateDataGridColumn, which calls the columns under the names they are built with
        /// <summary>
        /// Cell styles apply only at runtime and only to columns that already have a
        /// DataGridColumnObject. Image columns are styled only when their images are dynamic.
        /// </summary>
        private DataGridColumn CreateColumn(MultiTagViewerItem ctrl, bool skipStyle = false)
        {
            if (!skipStyle)
            {
                DataGridTemplateColumn col = null;
                if (ctrl.GraphicObject is GItemImage)
                {
                    if (((GItemImage)ctrl.GraphicObject).DynamicImages.IsDynamic)
                    {
                        col = ctrl.DataGridColumnObject;
                    }
                }
                else
                {
                    col = ctrl.DataGridColumnObject;
                }
                if (col != null && ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    ApplyCellStyle(ctrl, col);
                }
            }
            if (ctrl.GraphicObject is GItemButton)
            {
                return CreateTemplateColumn(ctrl);
            }
            if (ctrl.GraphicObject is GItemCheckBox)
            {
                // This call passes only ctrl, so it resolves to the one-parameter CreateColumn,
                // which builds the check box column.
                return CreateColumn(ctrl);
            }
            if (ctrl.GraphicObject is GItemImage)
            {
                return CreateColumn3(ctrl);
            }
            if (ctrl.GraphicObject is GItemComboBox)
            {
                return CreateColumn2(ctrl);
            }
            return CreateNormalColumn(ctrl);
        }
#endif
        #endregion

        #region Apply_Cell_Style
#if false // repeat of MultiTagViewer.26.cs
        private void ApplyCellStyle(MultiTagViewerItem ctrl, DataGridColumn col)
        {
            if (ctrl == null)
                throw new ArgumentException();

            if (col == null)
                throw new ArgumentException();

            bool match = false;
            Style cellStyle = new Style();
            // Only static colours become style setters. A transparent SolidColorBrush adds no
            // setter, yet it still counts as a match, so the new style replaces any existing
            // CellStyle.
            if (!ctrl.Background.IsDynamic && ctrl.Background != null)
            {
                Brush brush = ctrl.Background.SelectedBrush;
                if (brush != null)
                {
                    bool transparent = brush is SolidColorBrush && ((SolidColorBrush)brush).Color == System.Windows.Media.Brushes.Transparent.Color;
                    if (!transparent)
                    {
                        cellStyle.Setters.Add(new Setter(Control.BackgroundProperty, ctrl.Background.SelectedBrush));
                    }
                }
                match = true;
            }
            if (!ctrl.Foreground.IsDynamic && ctrl.Foreground != null)
            {
                Brush brushFor = ctrl.Foreground.SelectedBrush;
                if (brushFor != null)
                {
                    bool transparent = brushFor is SolidColorBrush && ((SolidColorBrush)brushFor).Color == System.Windows.Media.Brushes.Transparent.Color;
                    if (!transparent)
                    {
                        cellStyle.Setters.Add(new Setter(Control.ForegroundProperty, ctrl.Foreground.SelectedBrush));
                    }
                }
                match = true;
            }
            // When neither colour is static, the column keeps its current CellStyle.
            if (!match)
            {
                return;
            }
            col.CellStyle = cellStyle;
        }
#endif
        #endregion

        #region Create_Template_Column

        private DataGridColumn CreateTemplateColumn(MultiTagViewerItem ctrl)
        {
            DataGridTemplateColumn col = CreateHeaderColumn(ctrl.Header);
            DataTemplate template = new DataTemplate();
            template.DataType = typeof(MultiTagViewerRow);
            FrameworkElementFactory buttonFactory = new FrameworkElementFactory(typeof(Button));
            buttonFactory.SetValue(FrameworkElement.ToolTipProperty, null);
            string tagType = Kernel.Tag.ViewerTagManager.GetTagType(this.config.DataSource);
            // Each cell binds through the row indexer by item ID and then by key. TwoWay with
            // PropertyChanged sends edits back as the user makes them.
            buttonFactory.SetBinding(ContentControl.ContentProperty, new Binding(@"[" + ctrl.ItemID + "][" + "Button_Text" + "]")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true,
            });
            // Timestamp columns and DateTime sources take their format from the project date and
            // time settings, joined by a space.
            if (ctrl.Path == "Timestamp" || tagType == "DateTime")
            {
                buttonFactory.SetBinding(ContentControl.ContentStringFormatProperty, new Binding(@"[" + ctrl.ItemID + "][" + "Button_StringFormat" + "]") { StringFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat });
            }

            buttonFactory.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]",ctrl.ItemID)));
            buttonFactory.SetValue(Control.ForegroundProperty, ctrl.Foreground.SelectedBrush);
            buttonFactory.SetValue(Control.BackgroundProperty, ctrl.Background.SelectedBrush);
            // A negative configured width is clamped to zero on the item itself before it becomes
            // the column width. The button always fills the cell because its Width is NaN.
            if (ctrl.Width < 0)
            {
                ctrl.Width = 0;
            }
            buttonFactory.SetValue(FrameworkElement.WidthProperty, Double.NaN);
            ApplyColumnHeaderStyle(col, ctrl, null);
            template.VisualTree = buttonFactory;
            col.CellTemplate = template;
            col.Width = ctrl.Width;
            // The built column is cached on the item, and later styling passes reuse it.
            ctrl.DataGridColumnObject = col;
            return ctrl.DataGridColumnObject;
        }
        #endregion

        #endregion
    }
}
