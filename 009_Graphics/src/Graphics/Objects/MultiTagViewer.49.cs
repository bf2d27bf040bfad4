/*
 * Paints a DataGrid's column headers once its columns exist, taking the brush from the first
 * column's header style Background setter or else from headerBackground. When that brush is an
 * ImageBrush, the first header gets an animated background, which is then reused for the remaining
 * headers. The columnsDirty flag keeps later loads from repainting.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects;

[AttributeDisplayName("DisplayName_MultiTagViewer")]
[DataContract(Name = "MultiTagViewer", Namespace = "Graphics.Objects")]
public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
{
    public delegate void UpdateMVTDynamicHandler(string tagName);

    private async Task dataGrid_Loaded(object sender, RoutedEventArgs e)
    {
        if (columnsDirty)
            return;

        if (((DataGrid)dataGrid).Columns == null)
            return;

        if (((DataGrid)dataGrid).Columns.Count == 0)
            return;

        // Set before the header lookup below, so if headers are not yet generated nothing is
        // painted and later loads still return early.
        columnsDirty = true;

        Brush brushBack = headerBackground.SelectedBrush;

        if (((DataGrid)dataGrid).Columns[0].HeaderStyle != null)
        {
            Setter setter = ((DataGrid)dataGrid).Columns[0].HeaderStyle.Setters?.OfType<Setter>()?.FirstOrDefault(item => item.Property == Control.BackgroundProperty);
            if (setter?.Value is Brush brush)
                brushBack = brush;
        }

        DataGridColumnHeadersPresenter columnHeaders = WPFHelper.FindVisualChild<DataGridColumnHeadersPresenter>((DataGrid)dataGrid);
        if (columnHeaders == null)
            return;

        bool iscompleted = false;
        Brush backColumnTemp = null;

        for (int i = 0; i < ((DataGrid)dataGrid).Columns.Count; i++)
        {
            // Headers whose containers are not realized come back as something other than
            // DataGridColumnHeader and are skipped.
            DependencyObject dependencyObject = columnHeaders.ItemContainerGenerator.ContainerFromIndex(i);
            if (!(dependencyObject is DataGridColumnHeader column))
                continue;

            // Only column 0 is animated, and later columns rely on it running first.
            if (i == 0 && brushBack is ImageBrush)
            {
                column.Background = brushBack;
                iscompleted = await headerBackground.CreateAnimatedBackground(column);
                if (iscompleted)
                    backColumnTemp = column.Background;
                continue;
            }

            // Example: if the animation completed, columns 1 to n share column 0's animated brush;
            // otherwise they get brushBack.
            column.Background = iscompleted && backColumnTemp != null ? backColumnTemp : brushBack;
        }
    }
}
