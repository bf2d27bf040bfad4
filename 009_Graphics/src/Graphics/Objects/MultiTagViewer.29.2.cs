using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Kernel;
using WPFHelpers.Controls;
using WPFHelpers;
using System.Runtime.CompilerServices;
using Graphics.Objects.Properties;

using ConfigSuite.AttributeHelper;
using Kernel.Security;
using Kernel.Tag;
using Kernel.Helpers;

namespace Graphics.Objects
{
    /// <summary>
    /// Displays a set of tags in a grid layout.
    /// </summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        #region  Object event handlers

        /// <summary>
        /// Runs for focus changes on editable cells, but only for the first change after
        /// focusSelectPending is set. The flag is cleared before the type checks, so a focus change
        /// that selects nothing still uses it up.
        /// </summary>
        private void OnKeyboardFocusChanged(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            if (!focusSelectPending)
            {
                return;
            }
            focusSelectPending = false;
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null && frameworkElement.Tag != null)
            {
                // A hard cast. An element whose Tag holds something other than a
                // MultiTagViewerRowItemWrapper throws InvalidCastException here.
                if (((MultiTagViewerRowItemWrapper)frameworkElement.Tag).MultiTagItem.SelectTextOnFocus)
                {
                    if (sender is Control)
                    {
                        // The sender decides which cast is used, but the selection is applied to
                        // e.OriginalSource. Both must be the same kind of box, or the cast throws.
                        if (sender is PasswordBox)
                        {
                            ((PasswordBox)e.OriginalSource).SelectAll();
                        }
                        else if (sender is TextBox)
                        {
                            ((TextBox)e.OriginalSource).SelectAll();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes a mouse-up on a row to the row wrapper held in its Tag. Nothing happens when the
        /// user lacks edit permission or the Tag holds no wrapper.
        /// </summary>
        private void OnRowMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null || !Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            MultiTagViewerRowItemWrapper multiTagViewerRowItemWrapper = frameworkElement.Tag as MultiTagViewerRowItemWrapper;
            if (multiTagViewerRowItemWrapper != null)
            {
                multiTagViewerRowItemWrapper.MouseUp(sender, e);
            }
        }

        private void OnRowMouseDoubleClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null || !Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            MultiTagViewerRowItemWrapper multiTagViewerRowItemWrapper = frameworkElement.Tag as MultiTagViewerRowItemWrapper;
            if (multiTagViewerRowItemWrapper != null)
            {
                multiTagViewerRowItemWrapper.MouseDoubleClick(sender, e);
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Pushes the configured brushes onto the grid. A style whose SelectedBrush is null leaves
        /// that grid colour as it was. Any exception is swallowed, and it is logged only at
        /// runtime.
        /// </summary>
        private void ApplyGridColors()
        {
            try
            {
                // Check for disposed resources.
                if (disposed)
                {
                    return;
                }

                // Update styles.
                if (alternatedLineStyle.SelectedBrush != null)
                {
                    dataGrid.AlternatingRowBackground = alternatedLineStyle.SelectedBrush;
                }
                if (lineStyle.SelectedBrush != null)
                {
                    dataGrid.RowBackground = lineStyle.SelectedBrush;
                }
                if (background.SelectedBrush != null)
                {
                    dataGrid.Background = background.SelectedBrush;
                    // Queues ApplyGifBackground after the plain background is set. It runs only
                    // when a dispatcher is available.
                    System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;
                    if (dispatcher != null)
                    {
                        dispatcher.InvokeAsync(new Action(ApplyGifBackground));
                    }
                }
                if (borderColorBrush.SelectedBrush != null)
                {
                    dataGrid.BorderBrush = borderColorBrush.SelectedBrush;
                }
                if (selectedLineStyle.SelectedBrush != null)
                {
                    // Removes the key before adding it, because ResourceDictionary.Add throws on a
                    // duplicate key.
                    if (dataGrid.Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                    {
                        dataGrid.Resources.Remove(System.Windows.SystemColors.HighlightBrushKey);
                    }
                    dataGrid.Resources.Add(System.Windows.SystemColors.HighlightBrushKey, selectedLineStyle.SelectedBrush);
                    if (dataGrid.Resources.Contains(System.Windows.SystemColors.HighlightTextBrushKey))
                    {
                        dataGrid.Resources.Remove(System.Windows.SystemColors.HighlightTextBrushKey);
                    }
                    // Selected-row text uses the header foreground brush, so selected rows match
                    // the header text colour.
                    dataGrid.Resources.Add(System.Windows.SystemColors.HighlightTextBrushKey, headerForegroundBrush.SelectedBrush);
                }

                // Styles only the columns that have both a grid column and a config entry. With 5
                // grid columns and 3 config fields, only the first 3 headers are restyled.
                int length = Math.Min(dataGrid.Columns.Count, Config.ColumnsFields.Count);
                for (var i = 0; i < length; i++)
                {
                    ApplyColumnHeaderStyle(dataGrid.Columns[i], Config.ColumnsFields[i]);
                }
                if (headerBackgroundBrush.SelectedBrush != null)
                {
                    // Clears the pending-changes flag and queues UpdateDisplay at Loaded priority,
                    // so it runs after layout. This happens only when a header background brush is
                    // set.
                    hasPendingChanges = false;
                    System.Windows.Threading.Dispatcher dispatcher2 = DispatcherObject;
                    if (dispatcher2 != null)
                    {
                        dispatcher2.InvokeAsync(new Action(UpdateDisplay), System.Windows.Threading.DispatcherPriority.Loaded);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Normal, Kernel.Messages.RuntimeSource.GRAPHICS, ex);
                }
            }
        }

#if false // repeat of MultiTagViewer.31.cs
        private void ApplyColumnHeaderStyle(DataGridColumn column, MultiTagViewerItem item, Brush brush = null)
        {
            column.HeaderStyle = CreateHeaderStyle(item, brush);
        }
#endif

        /// <summary>
        /// Builds a fresh header style on each call. An explicit brush overrides the configured
        /// header background. A null item aligns the header content to the left.
        /// </summary>
        private Style CreateHeaderStyle(MultiTagViewerItem item, Brush brush = null)
        {
            var style = new Style();
            if (brush != null)
            {
                style.Setters.Add(new Setter(Control.BackgroundProperty, brush));
            }
            else
            {
                style.Setters.Add(new Setter(Control.BackgroundProperty, HeaderBackground.SelectedBrush));
            }
            style.Setters.Add(new Setter(Control.ForegroundProperty, HeaderForeground.SelectedBrush));
            style.Setters.Add(new Setter(Control.BorderThicknessProperty, new System.Windows.Thickness(0.5)));
            style.Setters.Add(new Setter(Control.BorderBrushProperty, Brushes.LightGray));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, (item != null) ? item.HeaderAlign : HorizontalAlignment.Left));
            return style;
        }

#if false // repeat of MultiTagViewer.31.cs
        private void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            // IndexOf returns -1 when no row is selected, and that value is passed on to MoveUp as
            // it is.
            MoveUp(dataGrid.Items.IndexOf(dataGrid.SelectedItem));
        }

        private void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            // Same as moving up: -1 reaches MoveDown when no row is selected.
            MoveDown(dataGrid.Items.IndexOf(dataGrid.SelectedItem));
        }
#endif
        #endregion
    }
}
