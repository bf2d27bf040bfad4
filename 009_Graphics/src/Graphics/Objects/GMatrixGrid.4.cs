namespace Graphics.Objects
{
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using ConfigSuite.RuntimeConfiguration;
    using Graphics.Objects.Properties;
    using Kernel.Logic;
    using Kernel.Security;
    using Kernel.Tag;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        private void ValidateIndexExpressions()
        {
            // Each index is synced only when it is driven by a tag expression.
            if (depthIndex != null && depthIndex.LogicalExpr != null && depthIndex.LogicalExpr.HasTagExpression)
            {
                RefreshSelectionFromTag();
            }
            if (columnIndex != null && columnIndex.LogicalExpr != null && columnIndex.LogicalExpr.HasTagExpression)
            {
                SyncSelectionFromGrid();
            }
            if (rowIndex != null && rowIndex.LogicalExpr != null && rowIndex.LogicalExpr.HasTagExpression)
            {
                SyncSelection();
            }
        }

        private void UpdateTagVisibility()
        {
            // At runtime, navigation visibility is set by CreateColumns instead.
            if (RuntimeConfiguration.Program.IsRuntime)
                return;

            string tagName = dataSource.Tag;
            if (!string.IsNullOrEmpty(tagName) && ResolveTagSize(tagName, 2) > 0)
                SetNavigationVisible(true);
            else
                SetNavigationVisible(false);
        }

#if false // repeat of GMatrixGrid.4.2.cs
        public void CreateColumns()
        {
            dataGrid.BeginInit();
            dataGrid.ItemsSource = null;
            dataGrid.Columns.Clear();

            // With no tag, EndInit must still be called to balance BeginInit before returning
            // early.
            if (String.IsNullOrEmpty(CurrentTagName))
            {
                if (cellItems != null)
                    cellItems.Clear();
                dataGrid.EndInit();
                SetNavigationVisible(false);
                return; //no data to display
            }

            if (cellItems == null)
                cellItems = new ObservableCollection<CellHelper>();

            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                string tagName = DataSource.Expression;

                // In design mode a plain name gets an "@" prefix, so "Tank1" becomes "@Tank1".
                // Names starting with "@" or "#" are passed through unchanged.
                if (!tagName.StartsWith('@'.ToString()) && !tagName.StartsWith('#'.ToString()))
                    tagName = "@" + tagName;
                BuildGrid(tagName);
            }
            else if (IsSubscribed)
            {
                String expression = "";
                // Names starting with "#" are resolved first. If the result is empty, nothing is
                // bound and navigation is left as it was.
                if (CurrentTagName.StartsWith('#'.ToString()))
                    expression = ResolveTagName(CurrentTagName, true);
                else
                    expression = CurrentTagName;

                if (!String.IsNullOrEmpty(expression))
                {
                    BindTagGrid(expression);
                    this.UpdateFromDataSource(expression);
                    // Navigation is shown only when ResolveTagSize returns more than zero for
                    // argument 2, meaning there is a further dimension to page through.
                    if (ResolveTagSize(expression, 2) > 0)
                    {
                        SetNavigationVisible(true);
                        UpdatePagerButtons();
                    }
                    else
                        SetNavigationVisible(false);
                }
            }

            dataGrid.ItemsSource = cellItems;

            // Each column's cells get a Grid template whose background is bound to the cell's
            // Background, so the cell colour fills the cell and content stays vertically centred.
            // This runs only after BuildGrid or BindTagGrid has created the columns.
            foreach (var column in dataGrid.Columns)
            {
                var templateContentPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
                templateContentPresenter.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);

                var templateBackgroundGrid = new FrameworkElementFactory(typeof(Grid));
                templateBackgroundGrid.SetBinding(Grid.BackgroundProperty,
                    new Binding
                    {
                        RelativeSource = RelativeSource.TemplatedParent,
                        Path = new PropertyPath(Control.BackgroundProperty)
                    });

                templateBackgroundGrid.AppendChild(templateContentPresenter);

                var template = new ControlTemplate(typeof(DataGridCell))
                {
                    VisualTree = templateBackgroundGrid
                };
                var cellStyle = new Style(typeof(DataGridCell));
                cellStyle.Setters.Add(new Setter(Control.TemplateProperty, template));

                column.CellStyle = cellStyle;
            }

            dataGrid.EndInit();
        }
#endif
    }
}
