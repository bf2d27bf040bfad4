using ConfigSuite;
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using TagsGroupEditor;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region helpers

        /// <summary>
        /// Header style: light grey half-pixel border, centred content, and colours from the column
        /// header brushes.
        /// </summary>
        private Style BuildHeaderStyle()
        {
            // set selector style
            Style s = new Style();
            s.Setters.Add(new Setter(Control.BorderBrushProperty, System.Windows.Media.Brushes.LightGray));
            s.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0.5)));
            s.Setters.Add(new Setter(Control.BackgroundProperty, columnHeaderBackground.SelectedBrush));
            s.Setters.Add(new Setter(Control.ForegroundProperty, columnHeaderFgd.SelectedBrush));
            s.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            return s;
        }
        #endregion


        #region public functions
#if false // repeat of GMatrixGrid.3.cs
        public void RefreshPreview()
        {
            if (dataGrid != null)
            {
                int n = 0;

                // The depth stays 0 unless the object is subscribed and a depth expression is set;
                // text that does not parse as an int also leaves 0.
                if (base.IsSubscribed)
                {
                    if (!string.IsNullOrEmpty(depthIndex.Expr))
                        int.TryParse(depthIndex.Expression, out n);
                }

                // The grid is rebuilt only when the depth differs from the one already shown.
                if (currentDepth != n)
                    RebuildGrid(n, true);
                CreateColumns();
                ApplyBrushes();
                SetLineStyle();
                RefreshTagBinding();
                if (base.IsSubscribed)
                    ResolveLogicalLinks();
            }
        }
#endif


        /// <summary>
        /// Each index is followed only when its logical expression holds a tag expression; a null
        /// index or expression is skipped.
        /// </summary>
        private void ResolveLogicalLinks()
        {
            if (depthIndex != null)
            {
                if (depthIndex.LogicalExpr != null)
                {
                    if (depthIndex.LogicalExpr.HasTagExpression == true)
                    {
                        RefreshTagSize();
                    }
                }
            }
            if (columnIndex != null)
            {
                if (columnIndex.LogicalExpr != null)
                {
                    if (columnIndex.LogicalExpr.HasTagExpression == true)
                    {
                        SelectCellsFromIndexes();
                    }
                }
            }
            if (rowIndex != null)
            {
                if (rowIndex.LogicalExpr != null)
                {
                    if (rowIndex.LogicalExpr.HasTagExpression == true)
                    {
                        ApplySelectionFromIndexes();
                    }
                }
            }
        }


        #endregion

        #region Content

        private void RefreshTagBinding()
        {
            // Pager visibility here depends on the designer data source and applies only outside
            // runtime.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                string tagName = dataSource.Tag;
                if (!string.IsNullOrEmpty(tagName) && TagManager.GetTagSize(tagName, 2) > 0)
                {
                    SetPagerVisible(true);
                }
                else
                {
                    SetPagerVisible(false);
                }
            }
        }
        public void CreateColumns()
        {
            string tag;

            dataGrid.BeginInit();
            // The item source is detached before the columns are cleared, so the grid does not
            // bind old items against a half-rebuilt column set; it is reattached after loading.
            dataGrid.ItemsSource = null;
            dataGrid.Columns.Clear();

            // With no tag name the grid is left empty with paging hidden, and EndInit is still
            // called to balance BeginInit.
            if (string.IsNullOrEmpty(CurrentTagName))
            {
                if (cellItems != null)
                    cellItems.Clear();
                dataGrid.EndInit();
                SetPagerVisible(false);
                return;
            }

            if (cellItems == null)
                cellItems = new ObservableCollection<CellHelper>();

            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                tag = DataSource.Expression;
                // In the designer, a data source expression starting with neither "@" nor "#" gets
                // "@" put in front, e.g. "Motor1" becomes "@Motor1".
                if (!tag.StartsWith("@") && !tag.StartsWith("#"))
                    tag = "@" + tag;
                BuildGrid(tag);
            }
            else if (base.IsSubscribed)
            {
                // At runtime a name starting with "#" is resolved to a tag first, and nothing is
                // loaded if that gives an empty name.
                if (CurrentTagName.StartsWith("#") == true)
                    tag = ResolveTagName(CurrentTagName, true);
                else
                    tag = CurrentTagName;

                if (!string.IsNullOrEmpty(tag))
                {
                    LoadTagColumns(tag);
                    UpdateFromDataSource(tag);

                    // získat tag velikost 
                    if (ViewerTagManager.GetTagSize(tag, 2) <= 0)
                    {
                        SetPagerVisible(false);
                    }
                    else
                    {
                        SetPagerVisible(true);
                        UpdateNavigationButtons();
                    }
                }
            }

            dataGrid.ItemsSource = cellItems;

            foreach (DataGridColumn col in dataGrid.Columns)
            {
                // Every column gets a cell template whose only content is a vertically centred
                // ContentPresenter inside a Grid, so the cell's default border and focus visuals
                // are dropped.
                ControlTemplate template = new ControlTemplate(typeof(DataGridCell));
                FrameworkElementFactory cpFactory = new FrameworkElementFactory(typeof(ContentPresenter));
                cpFactory.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
                FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));
                // The Grid takes its background from the cell's own Background, so brushes set on
                // the cell still show through the replaced template.
                gridFactory.SetBinding(Grid.BackgroundProperty, new Binding { RelativeSource = RelativeSource.TemplatedParent, Path = new PropertyPath("Background") });
                gridFactory.AppendChild(cpFactory);
                template.VisualTree = gridFactory;
                Style cellStyle = new Style(typeof(DataGridCell));
                cellStyle.Setters.Add(new Setter(Control.TemplateProperty, template));
                col.CellStyle = cellStyle;
            }
            dataGrid.EndInit();
        }
        #endregion
    }
}
