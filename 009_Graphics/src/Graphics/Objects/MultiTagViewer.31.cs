/*
 * Handles user input on the grid's rows and applies the configured brushes to the data grid. The
 * keyboard focus, mouse-up and double-click handlers each check edit permission first. They then
 * read the row wrapper stored in the sender's Tag and either select the text or pass the event to
 * that wrapper. RefreshStyles copies each non-null brush onto the grid and overrides the system
 * highlight brushes for selected rows. It also rebuilds the header style of each column paired by
 * index with a config field, and queues the GIF background and a display refresh on the
 * dispatcher. The move buttons pass the selected item's index to MoveUp or MoveDown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// This is triggered when an element receives keyboard focus.
        /// Selects the text of the focused box when the column asks for it.
        /// </summary>
        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Without edit permission the handler returns before isFocusHandled is read or
            // cleared, so the flag stays as it was.
            if (!PermissionHandler.CanEditDoAction(this))
            {
                return;
            }

            if (!this.isFocusHandled)
            {
                return;
            }

            // The flag is cleared before any selection happens, so later focus events do nothing
            // until the flag is set again.
            this.isFocusHandled = false;

            if (sender != null)
            {
                FrameworkElement framework = sender as FrameworkElement;
                if (framework != null && framework.Tag != null)
                {
                    // This is a direct cast, so a non-null Tag of another type throws
                    // InvalidCastException here, whereas the mouse handlers use 'as' and skip such
                    // elements.
                    MultiTagViewerRowItemWrapper item = (MultiTagViewerRowItemWrapper)framework.Tag;
                    if (item.MultiTagItem.SelectTextOnFocus)
                    {
                        // The sender's type decides which control type e.OriginalSource is cast to
                        // before SelectAll is called.
                        if (sender is TextBox)
                        {
                            ((TextBox)e.OriginalSource).SelectAll();
                        }

                        if (sender is PasswordBox)
                        {
                            ((PasswordBox)e.OriginalSource).SelectAll();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A mouse-up on a row goes to the wrapper held in the element's Tag; elements with no
        /// wrapper are ignored.
        /// </summary>
        private void OnPreviewMouseUpRow(object sender, MouseEventArgs e)
        {
            if (!PermissionHandler.CanEditDoAction(this))
            {
                return;
            }

            FrameworkElement framework = sender as FrameworkElement;
            if (framework == null)
            {
                return;
            }

            MultiTagViewerRowItemWrapper item = framework.Tag as MultiTagViewerRowItemWrapper;
            if (item != null)
            {
                item.MouseUp(sender, e);
            }
        }

        /// <summary>
        /// Double clicks are forwarded the same way as mouse-up, using the same permission and Tag
        /// checks.
        /// </summary>
        private void OnMouseDoubleClickRow(object sender, MouseEventArgs e)
        {
            if (!PermissionHandler.CanEditDoAction(this))
            {
                return;
            }

            FrameworkElement framework = sender as FrameworkElement;
            if (framework == null)
            {
                return;
            }

            MultiTagViewerRowItemWrapper item = framework.Tag as MultiTagViewerRowItemWrapper;
            if (item != null)
            {
                item.MouseDoubleClick(sender, e);
            }
        }

        private void RefreshStyles()
        {
            try
            {
                // Once the object is disposed, no brushes are written to the grid.
                if (this.disposed)
                {
                    return;
                }

                // Each brush is applied only when it is non-null, so a null brush leaves the
                // grid's current value unchanged.
                if (this.alternatedLineStyle.SelectedBrush != null)
                {
                    this.dataGrid.AlternatingRowBackground = this.alternatedLineStyle.SelectedBrush;
                }

                if (this.lineStyle.SelectedBrush != null)
                {
                    this.dataGrid.RowBackground = this.lineStyle.SelectedBrush;
                }

                if (this.background.SelectedBrush != null)
                {
                    this.dataGrid.Background = this.background.SelectedBrush;

                    Dispatcher gifDispatcher = this.DispatcherObject;
                    if (gifDispatcher != null)
                    {
                        // The GIF background is applied later, on the dispatcher, after the plain
                        // background brush has been set.
                        gifDispatcher.InvokeAsync(this.ApplyGifBackground);
                    }
                }

                if (this.borderColor.SelectedBrush != null)
                {
                    this.dataGrid.BorderBrush = this.borderColor.SelectedBrush;
                }

                if (this.selectedLineStyle.SelectedBrush != null)
                {
                    // ResourceDictionary.Add throws on a duplicate key, so any existing entry is
                    // removed before the new brush is added.
                    if (this.dataGrid.Resources.Contains(SystemColors.HighlightBrushKey))
                    {
                        this.dataGrid.Resources.Remove(SystemColors.HighlightBrushKey);
                    }

                    // Overriding the system highlight keys in the grid's own resources changes the
                    // selected-row colours for this grid only; the text colour comes from the
                    // header foreground brush.
                    this.dataGrid.Resources.Add(SystemColors.HighlightBrushKey, this.selectedLineStyle.SelectedBrush);

                    if (this.dataGrid.Resources.Contains(SystemColors.HighlightTextBrushKey))
                    {
                        this.dataGrid.Resources.Remove(SystemColors.HighlightTextBrushKey);
                    }

                    this.dataGrid.Resources.Add(SystemColors.HighlightTextBrushKey, this.headerForeground.SelectedBrush);
                }

                // Columns and config fields are paired by index; with 5 grid columns and 3 config
                // fields, only the first 3 headers are restyled.
                int columnCount = Math.Min(this.dataGrid.Columns.Count, this.Config.ColumnsFields.Count);
                for (int i = 0; i < columnCount; i++)
                {
                    this.ApplyColumnHeaderStyle(this.dataGrid.Columns[i], this.Config.ColumnsFields[i], null);
                }

                if (this.headerBackground.SelectedBrush != null)
                {
                    // Clearing columnsDirty and queuing RefreshDisplay at Loaded priority lets the
                    // refresh run after pending higher-priority dispatcher work.
                    this.columnsDirty = false;

                    Dispatcher dispatcher = this.DispatcherObject;
                    if (dispatcher != null)
                    {
                        dispatcher.InvokeAsync(this.RefreshDisplay, DispatcherPriority.Loaded);
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception is logged and not rethrown, so a failed refresh leaves the brushes
                // applied up to that point.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphic, err);
            }
        }

        private void ApplyColumnHeaderStyle(DataGridColumn column, MultiTagViewerItem item, Brush headerBrush = null)
        {
            // A new Style is built on each call and replaces the column's previous header style.
            Style style = this.BuildHeaderStyle(item, headerBrush);
            column.HeaderStyle = style;
        }

        private Style BuildHeaderStyle(MultiTagViewerItem varTagGroupItem, Brush headerBrush = null)
        {
            Style style = new Style();
            // A null headerBrush, as passed by RefreshStyles, falls back to HeaderBackground's
            // brush.
            Setter setBackground = new Setter(System.Windows.Controls.Control.BackgroundProperty, headerBrush != null ? headerBrush : this.HeaderBackground.SelectedBrush);
            style.Setters.Add(setBackground);

            Setter setBorderBrush = new Setter(System.Windows.Controls.Control.BorderBrushProperty, System.Windows.Media.Brushes.LightGray);
            style.Setters.Add(setBorderBrush);

            Setter borderThikness = new Setter(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0.5));
            style.Setters.Add(borderThikness);

            Setter setfontcolor = new Setter(System.Windows.Controls.Control.ForegroundProperty, this.HeaderForeground.SelectedBrush);
            style.Setters.Add(setfontcolor);

            // With no config item the header content is left-aligned.
            Setter horizontalContentAlignment = new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, varTagGroupItem != null ? varTagGroupItem.HeaderAlign : System.Windows.HorizontalAlignment.Left);
            style.Setters.Add(horizontalContentAlignment);

            return style;
        }

        private void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            // IndexOf returns -1 when nothing is selected, and that value is passed to MoveUp
            // unchanged.
            this.MoveUp(this.dataGrid.Items.IndexOf(this.dataGrid.SelectedItem));
        }

        private void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            this.MoveDown(this.dataGrid.Items.IndexOf(this.dataGrid.SelectedItem));
        }
    }
}
