/*
 * Builds the cell, header and row styles for the multi-tag data grid, and handles runtime
 * rebinding when a data source tag changes. ApplyColumnStyles walks the grid columns in step with
 * Config.ColumnsFields and uses spaceBetweenCells as a gap that is added to widths and margins.
 * BindTagRows locks rows, then unsubscribes and unhooks every row item before clearing them.
 * RefreshRowsForTag only rebuilds the context menu. Both methods react only when the incoming name
 * matches the configured data source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
#region "Design time"

private void ApplyColumnStyles()
{
    try
    {
        if(dataGrid != null)
        {
            var columnIndex = 0;

            var shift = 0.0d;
            // A negative spacing is treated as zero. A zero shift turns on the template-bound
            // background and the -1 margins below.
            if (spaceBetweenCells.Value >= 0)
            {
                shift = spaceBetweenCells.Value;
            }

            foreach (var column in dataGrid.Columns)
            {
                // Columns beyond ColumnsFields get a null item. Their header style is built from
                // null and their current width is kept.
                var item = Config.ColumnsFields.Count > columnIndex ? Config.ColumnsFields[columnIndex] : null;

                //Define the template of the column cells.
                var cellTemplate = new ControlTemplate(typeof(DataGridCell));

                // Create the gird where we will display the content
                var factoryGrid = new FrameworkElementFactory(typeof(Grid));

                // Apply the background color if its needed
                if (shift == 0)
                    factoryGrid.SetValue(Control.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));

                // Create the presenter that will show the content
                var factoryPresenter = new FrameworkElementFactory(typeof(ContentPresenter));

                if (showGridLines.Value)
                {
                    // Add the border (to see the where the rows are)
                    var factoryBorder = new FrameworkElementFactory(typeof(Border));

                    // With zero shift, the -1 right margin makes neighbouring borders overlap, so
                    // they draw as one line. Otherwise the shift margin leaves a visible gap
                    // between cells.
                    factoryBorder.SetValue(FrameworkElement.MarginProperty, shift == 0 ? new Thickness(0.0d, 0.0d, -1, 0.0d) : new Thickness(0.0d, 0.0d, shift, 0.0d));
                    factoryBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1.0));
                    factoryBorder.SetValue(Border.BorderBrushProperty, Brushes.Black);

                    factoryBorder.AppendChild(factoryPresenter);
                    factoryGrid.AppendChild(factoryBorder);
                }
                else
                {
                    factoryGrid.AppendChild(factoryPresenter);
                }

                cellTemplate.VisualTree = factoryGrid;

                //Set Style targeted Type
                var style = new Style(typeof(DataGridCell));
                {
                    style.Setters.Add(new Setter(Control.TemplateProperty,cellTemplate));
                }
                // Apply CSS to border
                column.CellStyle = style;

                var headerStyle = BuildHeaderStyle(item, null);

                headerStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty,
                    shift == 0 ? new Thickness(0.0d, 0.0d, -1, 0.0d) : new Thickness(0.0d, 0.0d, shift, 0.0d)));

                column.HeaderStyle = headerStyle ;

                // For example, an item width of 80 with a shift of 4 gives 84, which leaves room
                // for the 4-unit right margin.
                column.Width = (item != null ? item.Width : column.Width.Value) + shift;

                columnIndex++;
            }

            //Define Style which we apply to the row.
            var rowStyle = new Style(typeof (DataGridRow));

            //Bind the RowStyle to the Bottom Margin
            rowStyle.Setters.Add(new Setter(DataGridRow.MarginProperty,
                shift == 0 ? new Thickness(0.0d, 0.0d, 0.0d, -1) : new Thickness(0.0d, 0.0d, 0.0d, shift)));

            dataGrid.RowStyle =  rowStyle;

            // The built-in grid lines are hidden because the cell template draws its own borders
            // when showGridLines is set.
            dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
        }
    }
    catch (Exception ex)
    {
        // Errors are logged only at runtime. At design time they are silently dropped.
        if (Program.IsRuntime)
            Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.PlantConfiguration, ex);
    }
}

#endregion

#region "Runtime time"

#region "Refresh Datagrid"

private void BindTagRows(string newValue)
{
    isBound = true;

    // For example, "#Plant.Tank" becomes "PLANT", so only the part before the first dot is
    // compared.
    var dataSource = config.DataSource.Replace("#", "").ToUpper();
    if (dataSource.Contains("."))
        dataSource = dataSource.Split('.')[0];

    // isBound is already set when a different tag returns here. In that case no subscriptions are
    // touched.
    if (!dataSource.Equals(newValue.Replace("#", "").ToUpper()))
        return;

    if (rows != null)
    {
        lock (rows)
        {
            for (var index = 0; index < rows.Count; index++)
            {
                var item = rows[index];

                item.subscribe(_engine, false);

                item.Reset();

                while (item.MoveNext())
                {
                    var kp = item.Current;

                    // The subscription key is the item's index in ColumnsFields as a string. The
                    // row number is offset by Config.StartIndex.
                    SubscribeTag(_engine, false, kp.Value.MultiTagItem,
                        this, config.ColumnsFields.IndexOf(kp.Value.MultiTagItem).ToString(), index + Config.StartIndex);

                    kp.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);

                    kp.Value.UnregisterOnGetGridCellEvent(FindRowCell);

                    kp.Value.UnregisterOnUpdateTextBoxEvent(OnUpdateTextBox);

                    kp.Value.unhookOnPropertyChanged();
                }
            }
            // The rows are cleared only after every item has been unsubscribed and has had its
            // handlers detached.
            rows.UnhookAndClear();
        }
    }

    if (tagProperty != null && tagEvent != null)
    {
        // tagEvent is nulled after unsubscribing, so a later call skips this block.
        tagProperty.Subscribe(tagEvent, false, false);
        tagEvent = null;
    }

    columnVisibilityOnOpen = null;
}

private void RefreshRowsForTag(string newValue)
{
    isBound = true;

    var dataSource = config.DataSource.Replace("#", "").ToUpper();
    if (dataSource.Contains("."))
        dataSource = dataSource.Split('.')[0];

    // The call is synchronous at Send priority. Without a grid, it uses the calling thread's
    // dispatcher.
    if (dataSource.Equals(newValue.Replace("#", "").ToUpper()))
        (dataGrid != null ? dataGrid.Dispatcher : System.Windows.Threading.Dispatcher.CurrentDispatcher).Invoke(new Action(BuildContextMenu), DispatcherPriority.Send);
}

private ITypeString ResolveMember(ITypeString typeString, string[] path)
{
    // Only a TagManager with a multi-segment path is resolved, starting from path segment 1.
    // Anything else is returned unchanged.
    if (path.Length > 1 && typeString is TagManager)
        typeString = ScreenTagEnumerator.FindMember(typeString, path, 1);

    return typeString;
}

/// <summary>
/// Intentionally empty: size changes need no handling here.
/// </summary>
private void OnSizeChanged(object sender, SizeChangedEventArgs e)
{
}

#endregion

#endregion

}
}
