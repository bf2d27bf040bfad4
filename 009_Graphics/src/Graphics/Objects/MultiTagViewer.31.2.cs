/*
 * Routes property-change notifications from the viewer's style, selection, configuration and
 * formatting sources to the WPF DataGrid it hosts. The handler compares the sender against each
 * source field in turn, applies the matching visual update, records it through SetChanged with a
 * property key, and returns. Senders that match no field are passed on to
 * base.ProcessPropertyChanged. Branches for an Expression sender evaluate a dynamic brush and set
 * DynamicChanged, while branches for the style object itself reapply static colors. Selection is
 * kept in step in both directions between the grid's selected row and the selectedArrayIndex
 * expression.
 */
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        void HandleSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without a component, every notification is dropped, including those that would
            // otherwise reach the base handler.
            if (_component == null)
                return;
            // These property names are ignored whatever the sender, so they never call SetChanged
            // or reach the base class.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (e.PropertyName == "AllowColumnConfig")
                return;
            if (e.PropertyName == "Error")
                return;

            // Each branch returns, so at most one branch runs; the Expression sender is tested
            // before the style object that owns it.
            if (sender == lineStyle.Expression)
            {
                if (lineStyle.IsDynamic)
                {
                    // When ConvertToBrush yields null, the grid keeps its brush and DynamicChanged
                    // stays unset, but SetChanged below still runs.
                    Brush rowBrush = lineStyle.ConvertToBrush(true);
                    if (rowBrush != null && dataGrid != null)
                    {
                        dataGrid.RowBackground = rowBrush;
                        lineStyle.DynamicChanged = true;
                    }
                }
                SetChanged("LineStyle.Expression");
                return;
            }
            if (sender == lineStyle)
            {
                // A static style change reapplies all grid colors rather than only this style's
                // brush.
                ApplyGridColors();
                SetChanged("LineStyle");
                return;
            }
            if (sender == alternatedLineStyle.Expression)
            {
                if (alternatedLineStyle.IsDynamic)
                {
                    Brush alternatingBrush = alternatedLineStyle.ConvertToBrush(true);
                    if (alternatingBrush != null && dataGrid != null)
                    {
                        dataGrid.AlternatingRowBackground = alternatingBrush;
                        alternatedLineStyle.DynamicChanged = true;
                    }
                }
                SetChanged("AlternatedLineStyle.Expression");
                return;
            }
            if (sender == alternatedLineStyle)
            {
                ApplyGridColors();
                SetChanged("AlternatedLineStyle");
                return;
            }
            if (sender == selectedLineStyle.Expression)
            {
                if (selectedLineStyle.IsDynamic)
                {
                    Brush selectedBrush = selectedLineStyle.ConvertToBrush(true);
                    if (selectedBrush != null && dataGrid != null)
                    {
                        // ResourceDictionary.Add throws on an existing key, so the entry is
                        // removed first; the grid-level HighlightBrushKey then supplies the
                        // selected-row highlight through resource lookup.
                        if (dataGrid.Resources.Contains(SystemColors.HighlightBrushKey))
                            dataGrid.Resources.Remove(SystemColors.HighlightBrushKey);

                        dataGrid.Resources.Add(SystemColors.HighlightBrushKey, selectedBrush);
                        selectedLineStyle.DynamicChanged = true;
                    }
                }
                SetChanged("SelectedLineStyle.Expression");
                return;
            }
            if (sender == selectedLineStyle)
            {
                ApplyGridColors();
                SetChanged("SelectedLineStyle");
                return;
            }
            if (sender == esignConfig)
            {
                SetChanged("Esign");
                return;
            }
            if (sender == backgroundBrush.Expression)
            {
                if (backgroundBrush.IsDynamic)
                {
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    if (brush != null && dataGrid != null)
                    {
                        dataGrid.Background = brush;
                        // If no dispatcher is available, the brush is still applied but no
                        // follow-up call is queued.
                        Dispatcher dispatcher = DispatcherObject;
                        if (dispatcher != null)
                            dispatcher.InvokeAsync(ApplyGifBackgroundRepeatedly);
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
                return;
            }
            if (sender == backgroundBrush)
            {
                dataGrid.Background = backgroundBrush.SelectedBrush;
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(ApplyGifBackgroundAgain);
                SetChanged("Background");
                return;
            }
            if (sender == borderColorBrush.Expression)
            {
                if (borderColorBrush.IsDynamic)
                {
                    Brush brush = borderColorBrush.ConvertToBrush(true);
                    if (brush != null && dataGrid != null)
                    {
                        dataGrid.BorderBrush = brush;
                        borderColorBrush.DynamicChanged = true;
                    }
                }
                SetChanged("BorderColor.Expression");
                return;
            }
            if (sender == borderColorBrush)
            {
                // A null selected brush falls back to gray.
                dataGrid.BorderBrush = borderColorBrush.SelectedBrush ?? Brushes.Gray;
                SetChanged("BorderColor");
                return;
            }
            if (sender == headerBackgroundBrush.Expression)
            {
                if (headerBackgroundBrush.IsDynamic)
                {
                    Brush brush = headerBackgroundBrush.ConvertToBrush(true);
                    if (brush != null && dataGrid != null)
                    {
                        // The bound is the smaller of the two counts; with 5 grid columns and 3
                        // configured fields, only the first 3 headers are restyled.
                        for (int i = 0; i < Math.Min(dataGrid.Columns.Count, Config.ColumnsFields.Count); i++)
                            ApplyColumnHeaderStyle(dataGrid.Columns[i], Config.ColumnsFields[i], brush);

                        // The flag is cleared before UpdateDisplayRepeatedly is queued at Loaded
                        // priority, which runs after pending layout and render work for the
                        // restyled headers.
                        hasPendingChanges = false;
                        Dispatcher dispatcher = DispatcherObject;
                        if (dispatcher != null)
                            dispatcher.InvokeAsync(UpdateDisplayRepeatedly, DispatcherPriority.Loaded);
                        headerBackgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("HeaderBackground.Expression");
                return;
            }
            if (sender == headerBackgroundBrush)
            {
                // Passing null instead of an evaluated brush restyles headers from the static
                // setting.
                for (int i = 0; i < Math.Min(dataGrid.Columns.Count, Config.ColumnsFields.Count); i++)
                    ApplyColumnHeaderStyle(dataGrid.Columns[i], Config.ColumnsFields[i], null);

                hasPendingChanges = false;
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(UpdateDisplayUntilStable, DispatcherPriority.Loaded);
                SetChanged("HeaderBackground");
                return;
            }
            if (sender == headerForegroundBrush.Expression)
            {
                if (headerForegroundBrush.IsDynamic)
                {
                    Brush brush = headerForegroundBrush.ConvertToBrush(true);
                    if (brush != null && dataGrid != null)
                    {
                        // Replaces the grid's HighlightTextBrushKey entry, removing it first for
                        // the same duplicate-key reason; the brush is also kept in DynamicFill.
                        if (dataGrid.Resources.Contains(SystemColors.HighlightTextBrushKey))
                            dataGrid.Resources.Remove(SystemColors.HighlightTextBrushKey);

                        dataGrid.Resources.Add(SystemColors.HighlightTextBrushKey, brush);
                        headerForegroundBrush.DynamicFill = brush;
                        headerForegroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("HeaderForeground.Expression");
                return;
            }
            if (sender == headerForegroundBrush)
            {
                // Uses the same bound as the header background loops, so extra columns or fields
                // are skipped.
                int count = Math.Min(dataGrid.Columns.Count, Config.ColumnsFields.Count);
                for (int i = 0; i < count; i++)
                    ApplyColumnHeaderStyle(dataGrid.Columns[i], Config.ColumnsFields[i], null);

                SetChanged("HeaderForeground");
                return;
            }
            if (sender == selectedGridIndex)
            {
                try
                {
                    // Grid selection is pushed into the expression only at runtime, while the
                    // selectedArrayIndex logical expression is subscribed and a row is selected.
                    if (IsSubscribed && dataGrid.SelectedItem != null && selectedArrayIndex.LogicalExpr != null
                        && selectedArrayIndex.LogicalExpr.IsSubscribed)
                    {
                        // The row's Index, not its position in the grid, becomes the expression
                        // text.
                        string index = ((MultiTagViewerRow)dataGrid.SelectedItem).Index.ToString();
                        // Writes only when the text differs, leaving an expression that already
                        // names this row untouched.
                        if (index != selectedArrayIndex.Expression)
                            selectedArrayIndex.Expression = index;
                    }
                }
                catch (FormatException)
                {
                }
                // A FormatException raised in the try block is swallowed, so the change is still
                // recorded.
                SetChanged("SelectedGridIndex");
                return;
            }
            if (sender == selectedArrayIndex)
            {
                try
                {
                    if (IsSubscribed && rows != null && rows.Count > 0)
                    {
                        // Locking rows keeps the search and IndexOf consistent with any other code
                        // that locks the same list.
                        lock (rows)
                        {
                            // Takes the first row accepted by MatchesSelectedIndex.
                            MultiTagViewerRow row = rows.FirstOrDefault(MatchesSelectedIndex);
                            if (row != null)
                            {
                                int index = rows.IndexOf(row);
                                // For example, a matching row at position 4 while the grid shows 2
                                // selects 4 and scrolls it into view; no match clears the
                                // selection with -1.
                                if (dataGrid.SelectedIndex != index)
                                {
                                    dataGrid.SelectedIndex = index;
                                    if (dataGrid.SelectedItem != null)
                                        dataGrid.ScrollIntoView(dataGrid.SelectedItem);
                                }
                            }
                            else
                                dataGrid.SelectedIndex = -1;
                        }
                    }
                }
                catch (FormatException)
                {
                }
                SetChanged("SelectedArrayIndex");
                return;
            }
            if (sender == config)
            {
                // Selection and visibility changes of the config don't require a preview rebuild.
                if (e.PropertyName == "SelectedColumn" || e.PropertyName == "SelectedIndex")
                    return;
                if (e.PropertyName == "GroupBoxVisibility" || e.PropertyName == "Visibility")
                    return;
                // Config edits rebuild the preview only outside runtime and when no move is in
                // progress.
                if (IsSubscribed)
                    return;
                if (Config.IsMoving)
                    return;

                // The preview is cleared before the columns are touched and refreshed afterwards.
                ClearPreview();
                if (e.PropertyName == "ColumnsFields")
                {
                    foreach (MultiTagViewerItem item in config.ColumnsFields)
                    {
                        // Removing before adding keeps AcceptExpression from being attached twice
                        // when this runs repeatedly; each item's graphic object is also re-pointed
                        // to this viewer and its document.
                        item.RemoveItemExpressionValueHandler();
                        item.AddItemExpressionValueHandler(AcceptExpression);
                        item.GraphicObject.ParentDocument = ParentDocument;
                        item.GraphicObject.ParentObject = this;
                    }

                    // When the nested change is to an item's GraphicObject, a data grid column is
                    // created for that child item.
                    if (e is PHIPropertyChangedEventArgs && ((PHIPropertyChangedEventArgs)e).SubPropertyName == "GraphicObject")
                        CreateDataGridColumn((MultiTagViewerItem)((PHIPropertyChangedEventArgs)e).ChildObject, true);
                }
                RefreshPreview();
                SetChanged("Config");
                return;
            }
            if (sender == showGridLines)
            {
                // Grid lines and cell spacing both feed into the column styles, so those styles
                // are rebuilt.
                BuildColumnStyles();
                SetChanged("ShowGridLines");
                return;
            }
            if (sender == showHeader)
            {
                // The header row is either fully shown or hidden.
                dataGrid.HeadersVisibility = showHeader.Value ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.None;
                SetChanged("ShowHeader");
                return;
            }
            if (sender == font)
            {
                dataGrid.FontFamily = font.GetFontFamily();
                dataGrid.FontSize = font.Size;
                // A null Bold or Italic value counts as false.
                dataGrid.FontWeight = font.Bold.GetValueOrDefault() ? FontWeights.Bold : FontWeights.Normal;
                dataGrid.FontStyle = font.Italic.GetValueOrDefault() ? FontStyles.Italic : FontStyles.Normal;
                SetChanged("Font");
                return;
            }
            if (sender == rowHeight)
            {
                dataGrid.RowHeight = rowHeight.Value;
                SetChanged("MTVRowHeight");
                return;
            }
            if (sender == spaceBetweenCells)
            {
                BuildColumnStyles();
                SetChanged("SpaceBetweenCells");
                return;
            }
            if (sender == numberOfDecimals)
            {
                // The number of decimals touches no grid property here; only the change is
                // recorded.
                SetChanged("NumberOfDecimals");
                return;
            }
            // Any sender not matched above is handed to the base class.
            base.ProcessPropertyChanged(sender, e);
        }

    }
}
