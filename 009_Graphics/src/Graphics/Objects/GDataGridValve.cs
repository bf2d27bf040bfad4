using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;

using Editors.PropertyObjects;
using System.ComponentModel;
using ConfigSuite.Internationalization;
using ConfigSuite;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler
    {
#if false // repeat of GDataGrid.cs
        /// <summary>
        /// Builds the grid from the saved configuration. Returns early, with nothing applied, when
        /// CheckViability fails. Subscribed grids keep the original headers for translation; other
        /// grids take grid-line settings from Config.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability()) return;

            base.LoadComponentData();
            // Columns come only from dataGridConfig, so the grid must not add its own from the
            // bound data.
            dataGrid.AutoGenerateColumns = false;
            if (IsSubscribed)
            {
                if (LanguageHelper.IsLanguageEnabled)
                {
                    foreach (Editors.PropertyObjects.DataGridColumn column in dataGridConfig.Columns)
                    {
                        // Keeps the untranslated header so later language changes start from the
                        // source text rather than from a translation that was already applied.
                        column.OriginalHeader = column.Header;
                    }
                }
            }
            else if (Config != null)
            {
                // The values 0 to 3 select All, Horizontal, Vertical and None. Any other value
                // leaves the current lines and border as they are. Only All gets an outer border
                // of 1, since with partial lines a full frame would not match the inner lines.
                if (Config.GridLinesVisibility == 0)
                {
                    dataGrid.GridLinesVisibility = System.Windows.Controls.DataGridGridLinesVisibility.All;
                    dataGrid.BorderThickness = new System.Windows.Thickness(1);
                }
                else if (Config.GridLinesVisibility == 1)
                {
                    dataGrid.GridLinesVisibility = System.Windows.Controls.DataGridGridLinesVisibility.Horizontal;
                    dataGrid.BorderThickness = new System.Windows.Thickness(0);
                }
                else if (Config.GridLinesVisibility == 2)
                {
                    dataGrid.GridLinesVisibility = System.Windows.Controls.DataGridGridLinesVisibility.Vertical;
                    dataGrid.BorderThickness = new System.Windows.Thickness(0);
                }
                else if (Config.GridLinesVisibility == 3)
                {
                    dataGrid.GridLinesVisibility = System.Windows.Controls.DataGridGridLinesVisibility.None;
                    dataGrid.BorderThickness = new System.Windows.Thickness(0);
                }
            }
            // Refresh runs only when the grid has no screen tag configuration.
            if (!dataGridConfig.HasScreenTagConfig())
            {
                Refresh();
            }
            if (dataGridConfig.MultiSelection)
            {
                dataGrid.SelectionMode = System.Windows.Controls.DataGridSelectionMode.Extended;
            }
            else
            {
                dataGrid.SelectionMode = System.Windows.Controls.DataGridSelectionMode.Single;
            }
            // Translation is applied for subscribed grids and whenever the program is not the
            // runtime, so the editor also shows translated headers.
            if (IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                UpdateLanguageChanged();
            }
            // Styles are refreshed last, after the grid lines and language have been set, because
            // the header borders depend on Config.GridLinesVisibility.
            RefreshStyles();
        }

        [Browsable(false)]
        public override string NamePrefix => StringTable.GDataGrid_NamePrefix;
        public override Size getDefaultSize()
        {
            return new Size(250, 250);
        }
        public override Type getScriptWrapper()
        {
            return typeof(IGDataGrid);
        }
        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGDataGrid(this);
        }
        public override void LoadContainer()
        {
            // Pages exported to HTML are built on the thread named "SaveHTMLThread", and the
            // container is not loaded there.
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread") return;

            base.LoadContainer();
        }
        public override void CleanContainer()
        {
            base.CleanContainer();
        }
#endif

        /// <summary>
        /// Gives each text column its own header style. The column at index a in dataGrid.Columns
        /// is taken to match the column at the same index in dataGridConfig.Columns. Columns that
        /// are not text columns keep their existing style.
        /// </summary>
        private void BuildHeaderStyles()
        {
            dataGrid.ColumnHeaderHeight = headerHeight.Value;
            for (int a = 0; a < dataGrid.Columns.Count; a++)
            {
                System.Windows.Controls.DataGridColumn column = dataGrid.Columns[a];
                System.Windows.Controls.DataGridTextColumn textColumn = column as System.Windows.Controls.DataGridTextColumn;
                if (textColumn != null)
                {
                    Editors.PropertyObjects.DataGridColumn columnConfig = dataGridConfig.Columns[a];
                    Style headerStyle = new Style();
                    headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, ToHorizontalAlignment(columnConfig.HeaderAlign)));
                    headerStyle.Setters.Add(new Setter(Control.ForegroundProperty, dataGridConfig.HeaderForeground.SelectedBrush));
                    headerStyle.Setters.Add(new Setter(Control.BackgroundProperty, dataGridConfig.HeaderBackground.SelectedBrush));
                    headerStyle.Setters.Add(new Setter(Control.BorderBrushProperty, Brushes.Black));

                    headerStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(1, 1, 1, 1)));
                    headerStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 0, 0)));

                    // Header borders follow the grid-line mode. Right and bottom edges only, so
                    // that neighbouring headers do not draw doubled lines. For example, mode 1
                    // (horizontal) keeps only the bottom edge, Thickness(0,0,0,1). With no Config,
                    // the header uses the same right and bottom edges as mode 0.
                    if (Config != null)
                    {
                        if (Config.GridLinesVisibility == 0)
                        {
                            headerStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 1)));
                        }
                        else if (Config.GridLinesVisibility == 1)
                        {
                            headerStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 1)));
                        }
                        else if (Config.GridLinesVisibility == 2)
                        {
                            headerStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 0)));
                        }
                        else if (Config.GridLinesVisibility == 3)
                        {
                            headerStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                        }
                    }
                    else
                    {
                        headerStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 1)));
                    }
                    headerStyle.Setters.Add(new Setter(Control.VerticalContentAlignmentProperty, VerticalAlignment.Top));
                    headerStyle.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(headerFont.Family)));
                    headerStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, headerFont.Size));
                    headerStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.FromOpenTypeWeight(headerFont.Weight)));
                    headerStyle.Setters.Add(new Setter(TextBlock.FontStyleProperty, new FontStyleConverter().ConvertFrom(headerFont.Italic.GetValueOrDefault() ? "Italic" : "Normal")));
                    // A template is used so the header text can wrap. The header text is copied in
                    // when the style is built, so a later header change needs this method to run
                    // again.
                    DataTemplate headerTemplate = new DataTemplate();
                    FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
                    textFactory.SetValue(TextBlock.TextWrappingProperty, ToTextWrapping(headerWrapping.SelectedIndex));
                    textFactory.SetValue(TextBlock.TextProperty, column.Header);
                    headerTemplate.VisualTree = textFactory;
                    headerStyle.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, headerTemplate));
                    textColumn.HeaderStyle = headerStyle;
                }
            }
        }
    }
}
