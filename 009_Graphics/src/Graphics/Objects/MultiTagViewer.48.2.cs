using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Kernel.Tag;
using Graphics.Objects.Properties;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        public delegate void UpdateMVTDynamicHandler(string tagName);

#if false // repeat of MultiTagViewer.50.cs
        private static MultiTagViewer instance;
#endif

        internal static MultiTagViewer GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Colours every generated column header with one brush. That brush comes from the
        /// Background setter in the first column's header style, or else from the selected header
        /// brush.
        /// </summary>
        private async Task SetColorHeaderColumn()
        {
            // This stops a second pass from starting while one is already under way, since the
            // method awaits partway through.
            if (hasPendingChanges)
                return;
            if (dataGrid.Columns == null || dataGrid.Columns.Count == 0)
                return;

            hasPendingChanges = true;

            Brush savedBrush = headerBackgroundBrush.SelectedBrush;
            if (dataGrid.Columns[0].HeaderStyle != null)
            {
                var setters = dataGrid.Columns[0].HeaderStyle.Setters;
                if (setters != null)
                {
                    // Only the first Background setter is used. If its value is not a Brush, the
                    // selected header brush is kept.
                    var setter = setters.OfType<Setter>()?.FirstOrDefault(s => s.Property == Control.BackgroundProperty);
                    if (setter?.Value is Brush col1Brush)
                        savedBrush = col1Brush;
                }
            }

            var headersPresenter = WPFHelpers.WPFHelper.FindVisualChild<DataGridColumnHeadersPresenter>(dataGrid);
            if (headersPresenter == null)
                return;

            var isAnimated = false;
            Brush originalBrush = null;
            for (var columnIndex = 0; columnIndex < dataGrid.Columns.Count; columnIndex++)
            {
                // A header that has not been generated yet comes back null and is skipped.
                var headerItem = headersPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridColumnHeader;
                if (headerItem == null)
                    continue;

                // Only the first header is animated, and only when the chosen brush is an
                // ImageBrush.
                if (columnIndex == 0 && savedBrush is ImageBrush)
                {
                    headerItem.Background = savedBrush;
                    isAnimated = await headerBackgroundBrush.CreateAnimatedBackground(headerItem);
                    if (isAnimated)
                        originalBrush = headerItem.Background;
                    continue;
                }

                headerItem.Background = isAnimated && originalBrush != null ? originalBrush : savedBrush;
            }
        }
    }
}
