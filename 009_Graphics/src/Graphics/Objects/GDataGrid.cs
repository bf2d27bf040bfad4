using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        #region Functions
        protected override void LoadComponentData()
        {
            // When CheckViability fails, nothing below runs, not even the base load.
            if (!this.CheckViability())
                return;

            base.LoadComponentData();
            // Columns come from gridConfig, so the DataGrid must not generate one column per
            // property of the bound data.
            this.dataGrid.AutoGenerateColumns = false;

            // Subscribed grids skip the grid-line mapping entirely; only unsubscribed grids with a
            // Config apply it.
            if (this.IsSubscribed)
            {
                if (LanguageHelper.IsLanguageEnabled)
                {
                    foreach (var item in this.gridConfig.Columns)
                    {
                        // Copies each configured column's current Header into OriginalHeader, so
                        // the header text as configured is kept alongside Header.
                        item.OriginalHeader = item.Header;
                    }
                }
            }
            else if (Config is not null)
            {
                // Each grid-line type pairs a line setting with an outer border: All gets a
                // 1-pixel border and the other three get none. A value outside these four leaves
                // both unchanged.
                if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.All)
                {
                    this.dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
                    this.dataGrid.BorderThickness = new Thickness(1);
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.HorizontalOnly)
                {
                    this.dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;
                    this.dataGrid.BorderThickness = new Thickness(0);
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.VerticalOnly)
                {
                    this.dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
                    this.dataGrid.BorderThickness = new Thickness(0);
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.None)
                {
                    this.dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                    this.dataGrid.BorderThickness = new Thickness(0);
                }
            }

            // Refresh runs only when gridConfig reports no screen tag configuration.
            if (!this.gridConfig.HasScreenTagConfig())
                this.Refresh();

            // MultiSelection true gives Extended, which allows several rows to be selected; false
            // gives Single.
            this.dataGrid.SelectionMode = this.gridConfig.MultiSelection ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;

            // The language update runs for subscribed grids and whenever the program is not in
            // runtime mode.
            if (this.IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                this.UpdateLanguageChanged();

            this.RefreshGrid();
        }

        [System.ComponentModel.Browsable(false)]
        public override string NamePrefix => ConfigSuite.Internationalization.StringTable.GDataGrid_NamePrefix;
        public override Size getDefaultSize() =>                                                                                                                                                                                                                                                                                                     new Size(250, 250);
        public override Type getScriptWrapper() =>                                                                                                                                                                                                                                                                                                   typeof(IGDataGrid);
        public override IAbstractGObject getScriptWrapperObject() =>                                                                                                                                                                                                                                                                                 new ScriptGDataGrid(this);

        public override void LoadContainer()
        {
            // The base container load is skipped only on a thread named exactly "SaveHTMLThread".
            // An unnamed thread has a null Name, which does not match, so it still loads.
            if (System.Threading.Thread.CurrentThread.Name != "SaveHTMLThread")
                base.LoadContainer();
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
        }
        #endregion

        #region Support Functions
        private void BuildHeaderStyle()
        {
            // A single header height, taken from headerHeight, applies to every column header of
            // the grid.
            this.dataGrid.ColumnHeaderHeight = this.headerHeight.Value;

            int i = 0;
            DataGridTextColumn dataGridTextColumn;
            Style style;
            for (; i < this.dataGrid.Columns.Count; i++)
            {
                dataGridTextColumn = this.dataGrid.Columns[i] as DataGridTextColumn;
                DataGridColumn dataGridColumn = this.dataGrid.Columns[i];
                // Only DataGridTextColumn entries get a header style; every other column type is
                // skipped.
                if (dataGridTextColumn == null)
                    continue;

                // Uses the same index i as dataGrid.Columns, so the i-th grid column must
                // correspond to the i-th configured column. gridConfig.Columns must also hold at
                // least as many entries as the grid has columns.
                Editors.PropertyObjects.DataGridColumn config = this.gridConfig.Columns[i];
                DataTemplate dataTemplate = new DataTemplate();
                FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));

                // The header is rendered through a TextBlock so that the wrapping chosen by
                // headerWrapping's SelectedIndex can apply.
                frameworkElementFactory.SetValue(TextBlock.TextWrappingProperty, this.ToTextWrapping(this.headerWrapping.SelectedIndex));
                // The header text is copied into the template when the style is built, not bound,
                // so a later Header change shows only after this method runs again.
                frameworkElementFactory.SetValue(TextBlock.TextProperty, dataGridColumn.Header);
                dataTemplate.VisualTree = frameworkElementFactory;

                style = new Style();
                style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, this.ToHorizontalAlignment(config.HeaderAlign)));
                style.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Top));
                style.Setters.Add(new Setter(Control.BackgroundProperty, this.gridConfig.HeaderBackground.SelectedBrush));
                style.Setters.Add(new Setter(Control.ForegroundProperty, this.gridConfig.HeaderForeground.SelectedBrush));
                style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(this.headerFont.Family)));

                style.Setters.Add(
                    new Setter(
                    TextBlock.FontWeightProperty,
                    FontWeight.FromOpenTypeWeight(this.headerFont.Weight)));

                // A null Italic counts as false, which gives the Normal font style.
                style.Setters.Add(
                    new Setter(
                    TextBlock.FontStyleProperty,
                    new FontStyleConverter().ConvertFrom(this.headerFont.Italic.GetValueOrDefault() ? "Italic" : "Normal") as FontStyle?));

                style.Setters.Add(new Setter(TextBlock.FontSizeProperty, this.headerFont.Size));
                style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(1, 1, 1, 1)));
                style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0)));

                // The header cell border (left, top, right, bottom) follows the grid lines. With
                // no Config or with All it is (0,0,1,1). HorizontalOnly gives (0,0,0,1),
                // VerticalOnly gives (0,0,1,0) and None gives 0. Any other value adds no thickness
                // setter.
                if (Config is null)
                {
                    style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 1)));
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.All)
                {
                    style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 1)));
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.HorizontalOnly)
                {
                    style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.VerticalOnly)
                {
                    style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 0)));
                }
                else if (Config.GridLinesVisibility == GPropDataGridConfig.GridLinesVisibilityType.None)
                {
                    style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0)));
                }
                // The header border brush is black whatever the header background and foreground
                // are.
                style.Setters.Add(new Setter(Control.BorderBrushProperty, System.Windows.Media.Brushes.Black));

                style.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, dataTemplate));
                // Assigning a new Style replaces whatever HeaderStyle the column had before.
                dataGridTextColumn.HeaderStyle = style;
            }
        }
        #endregion
    }
}
