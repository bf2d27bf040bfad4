/*
 * Implements the code-behind of a reusable editor for a data grid configuration
 * (PropDataGridConfig) that is bound through the DataGridConfiguration dependency property. Its
 * column list can be reordered by mouse drag, with auto-scroll near the list edges, or with
 * up/down buttons, and columns can be added, removed or imported from a CSV file. Drag state lives
 * in _startPoint, _scrollDirection and _scrollTimer, which the mouse-down, move, drag-over, drop,
 * leave and button-up handlers share. The MouseMove handler is attached on mouse down and detached
 * on move, drop, leave or button up. Filter and OrderBy scripts are validated when the
 * configuration is assigned and after each dialog edit, and ShowError paints or clears the
 * matching error marker.
 */
#region Imports

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors.Controls;
using Editors.Controls.Validation;
using Editors.Dialogs;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Win32;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using DataGridColumn = Editors.PropertyObjects.DataGridColumn;

#endregion Imports

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Representa la configuración de un data grid como un control reutilizable
    /// </summary>
    public partial class DataGridConfig : UserControl
    {
        /// <summary>
        /// Shared by every instance; used both when the configuration is assigned and after the
        /// Filter and OrderBy dialog edits.
        /// </summary>
        private static readonly TagsValidationRules TagsValidationRules = new TagsValidationRules();
        private static readonly Brush TextBackgroundBlankBrush = Brushes.White;
        private static readonly Brush TextBackgroundErrorBrush = Brushes.MistyRose;
        /// <summary>
        /// Parsed from a hex string once per type, then applied by ShowError to the error border of
        /// an invalid Filter or OrderBy box.
        /// </summary>
        private static readonly Brush ErrorIconBorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDB000C");

        /// <summary>
        /// Timer para el scroll mientras se arrastra un elemento
        /// </summary>
        private readonly DispatcherTimer _scrollTimer;

        /// <summary>
        /// Dirección del scroll mientras se arrastra un elemento
        /// </summary>
        private EnumDestinationItem? _scrollDirection;

        /// <summary>
        /// Punto que indica donde comienza el drag del elemento
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataGridConfig()
        {
            // DispatcherTimer runs its Tick on the UI dispatcher, so DispatcherTimer_Tick can
            // touch the ScrollViewer directly; it is only started and stopped by the drag
            // handlers.
            _scrollTimer = new DispatcherTimer();

            InitializeComponent();

            // Control del scroll mientras se arrastra un elemento
            _scrollTimer.Tick += DispatcherTimer_Tick;

            // DataGridColumnListBox
            DataGridColumnListBox.PreviewMouseLeftButtonDown += DataGridColumnListBox_PreviewMouseLeftButtonDown;
            // PreviewDragOver drives auto-scroll, DragOver decides whether the drop is accepted,
            // and Drop performs the reorder.
            DataGridColumnListBox.PreviewDragOver += DataGridColumnListBox_PreviewDragOver;
            DataGridColumnListBox.DragOver += DataGridColumnListBox_DragOver;
            DataGridColumnListBox.Drop += DataGridColumnListBox_Drop;
            DataGridColumnListBox.DragLeave += DataGridColumnListBox_DragLeave;
            // Button up detaches the MouseMove handler so a plain click without dragging leaves no
            // handler behind.
            DataGridColumnListBox.PreviewMouseLeftButtonUp += DataGridColumnListBox_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Configuración del data grid
        /// </summary>
        public PropDataGridConfig DataGridConfiguration
        {
            // Reading and writing through the dependency property means every assignment,
            // including bindings, runs OnHotKeyConfigurationChanged.
            get { return (PropDataGridConfig)GetValue(HotKeyConfigurationProperty); }
            set { SetValue(HotKeyConfigurationProperty, value); }
        }

        /// <summary>
        /// Registered under the name DataGridConfiguration with a null default; the change callback
        /// validates the Filter and OrderBy of the new value.
        /// </summary>
        public static readonly DependencyProperty HotKeyConfigurationProperty =
            DependencyProperty.Register("DataGridConfiguration", typeof(PropDataGridConfig),
                typeof(DataGridConfig), new PropertyMetadata(null, OnHotKeyConfigurationChanged));

        /// <summary>
        /// OnHotKeyConfigurationChanged
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnHotKeyConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback, so the owning control is recovered from d; any other owner type is
            // ignored.
            var dataGridConfigUc = d as DataGridConfig;
            if (dataGridConfigUc == null)
                return;

            // A null configuration returns early and leaves any error marker from the previous
            // value as it was.
            if (dataGridConfigUc.DataGridConfiguration == null)
                return;

            // Filter
            if (dataGridConfigUc.FilterPhiTextBox != null
                && dataGridConfigUc.FilterPhiTextBox.ACBox != null
                && dataGridConfigUc.FilterPhiTextBox.ACBox.TextBox != null)
            {
                // The callback may run before the named parts exist, so this only happens when the
                // whole chain down to ACBox.TextBox exists, which ShowError dereferences. Note
                // that the second flag is false here while the dialog edits pass true.
                var valid = TagsValidationRules.ValidateScript(dataGridConfigUc.DataGridConfiguration.Filter,
                    false, false, true);
                dataGridConfigUc.ShowError(dataGridConfigUc.FilterPhiTextBox, !valid);
            }

            // OrderBy
            if (dataGridConfigUc.OrderByPhiTextBox != null
                && dataGridConfigUc.OrderByPhiTextBox.ACBox != null
                && dataGridConfigUc.OrderByPhiTextBox.ACBox.TextBox != null)
            {
                // Same check as for Filter, applied to OrderBy with the same flags.
                var valid = TagsValidationRules.ValidateScript(dataGridConfigUc.DataGridConfiguration.OrderBy,
                    false, false, true);
                dataGridConfigUc.ShowError(dataGridConfigUc.OrderByPhiTextBox, !valid);
            }
        }

        /// <summary>
        /// Eventos para el scroll del dataGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxEditProperties_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Replaces the default wheel scrolling of a list with one offset unit per wheel event,
            // whatever the size of Delta.
            var listBox = sender as ListBox;
            if (listBox == null || e == null)
                return;

            var visualListBoxScrollViewer = listBox.FindVisualChild<ScrollViewer>();
            // A Delta of 0 gives no direction, so nothing is scrolled and the event stays
            // unhandled.
            if (visualListBoxScrollViewer == null || e.Delta == 0)
                return;

            // A positive Delta (wheel away from the user) lowers the offset by 1, that is, scrolls
            // up; a negative Delta raises it by 1.
            visualListBoxScrollViewer.ScrollToVerticalOffset(visualListBoxScrollViewer.VerticalOffset -
                                                             (e.Delta > 0 ? 1 : -1));
            // Marked handled so the default scrolling of the list does not also apply.
            e.Handled = true;
        }

        /// <summary>
        /// Evento para scroll mientras se esta arrastrando un elemento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Looks up the ScrollViewer on each tick instead of caching it; with none found, the
            // tick does nothing.
            var visualListBoxScrollViewer = DataGridColumnListBox.FindVisualChild<ScrollViewer>();
            if (visualListBoxScrollViewer != null)
            {
                // A DispatcherTimer starts with a zero interval, so its first tick after
                // construction comes almost at once; from then on ticks are 750 ms apart for every
                // later drag.
                _scrollTimer.Interval = TimeSpan.FromMilliseconds(750d);
                // With _scrollDirection null nothing moves, even if the timer is still running.
                if (_scrollDirection == EnumDestinationItem.Previous)
                    visualListBoxScrollViewer.ScrollToVerticalOffset(visualListBoxScrollViewer.VerticalOffset - 1.0d);
                else if (_scrollDirection == EnumDestinationItem.Next)
                    visualListBoxScrollViewer.ScrollToVerticalOffset(visualListBoxScrollViewer.VerticalOffset + 1.0d);
            }
        }

        /// <summary>
        /// Inicio del arrastre de una columna de la lista
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Decides on mouse down whether this press may start a drag, by toggling AllowDrop and
            // attaching the MouseMove handler.
            var listBox = sender as ListBox;
            if (listBox == null)
                return;

            //  poder obtener el item que se ha seleccionado
            if (e?.OriginalSource is Border && DataGridConfiguration.Type != 3)
            {
                // A drag is only prepared when the press lands on a Border and the configuration
                // Type is not 3; otherwise AllowDrop is false, and later moves detach the handler
                // at once.
                listBox.AllowDrop = true;
                // control del inicio del drag
                _startPoint = e.GetPosition(listBox);
                // The handler is added on every qualifying press and removed by the move, drop,
                // leave and button-up handlers.
                listBox.MouseMove += DataGridColumnListBox_MouseMove;
            }
            else
                listBox.AllowDrop = false;
        }

        /// <summary>
        /// Arrastramos un elemento de la lista
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Starts the actual drag once the pointer has moved far enough from _startPoint with
            // the left button still down.
            var listBox = sender as ListBox;
            if (listBox == null)
                return;

            // If the press did not qualify or the button was released, the handler detaches itself
            // so no drag starts later.
            if (!listBox.AllowDrop || (e == null || e.LeftButton != MouseButtonState.Pressed))
            {
                listBox.MouseMove -= DataGridColumnListBox_MouseMove;
                return;
            }

            // Threshold in device-independent pixels. For example, a press at (10,10) and a move
            // to (13,14) gives a length of exactly 5, which does not exceed the limit, so no drag
            // starts yet.
            var minMouseMovePixel = 5;
            var vector = Point.Subtract(e.GetPosition(listBox), _startPoint);
            if (vector.Length <= minMouseMovePixel)
                return;

            // The dragged column is the selected item; with no selection the handler just detaches
            // without a drag.
            var dataGridColumn = listBox.SelectedItem as DataGridColumn;
            if (dataGridColumn != null)
            {
                var data = new DataObject(dataGridColumn);
                // DoDragDrop blocks until the drop or cancel ends, so the detach below runs after
                // the whole drag operation.
                DragDrop.DoDragDrop(listBox, data, DragDropEffects.Link);
            }

            listBox.MouseMove -= DataGridColumnListBox_MouseMove;
        }

        /// <summary>
        /// Activa/desactiva el scroll migestras se esta arrastrando un elemento por encima de la lista
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Auto-scroll during a drag: the pointer position relative to the list decides which
            // direction the timer scrolls, or stops it.
            var listBox = sender as ListBox;
            if (listBox == null || e == null)
                return;

            var visualListBoxScrollViewer = listBox.FindVisualChild<ScrollViewer>();
            if (visualListBoxScrollViewer == null)
                return;

            // Width in pixels of the hot band at the top and bottom edges.
            var scrollMargin = 20d;
            var mouseVerticalPosition = e.GetPosition(listBox);
            // For example, with ActualHeight 300 a Y below 20 scrolls up, a Y above 280 scrolls
            // down, and anything between stops the timer.
            if (mouseVerticalPosition.Y < scrollMargin)
            {
                // Top of visible list? Scroll up   
                _scrollDirection = EnumDestinationItem.Previous;
                // Calling Start on a running timer is allowed, so repeated drag-over events keep
                // it going without stacking ticks.
                _scrollTimer.Start();
            }
            else if (mouseVerticalPosition.Y > listBox.ActualHeight - scrollMargin)
            {
                // Bottom of visible list? Scroll down  
                _scrollDirection = EnumDestinationItem.Next;
                _scrollTimer.Start();
            }
            else
            {
                // Otherwise stop
                _scrollDirection = null;
                // Clearing the direction as well stops any tick that is already queued from moving
                // the list.
                _scrollTimer.Stop();
            }
        }

        /// <summary>
        /// Aceptamos o no el drag, no se aceptara si se esta arrastrando un
        /// elemento por encima de sí mismo o por encima del scroll
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_DragOver(object sender, DragEventArgs e)
        {
            // Leaving e.Effects untouched accepts the drop; every refused case sets Effects to
            // None.
            var dataGridColumnListBox = sender as ListBox;
            if (dataGridColumnListBox != null)
            {
                // Only a DataGridColumn payload is considered; any other data is refused by the
                // final lines.
                var draggedDataGridColumn = e?.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
                if (draggedDataGridColumn != null)
                {
                    // Climbs from the element under the pointer to its ListBoxItem to find the
                    // target column.
                    var dataGridColumnListBoxItem = (e.OriginalSource as Visual).GetVisualParent<ListBoxItem>();
                    if (dataGridColumnListBoxItem != null)
                    {
                        // Over another item the drop is accepted; over its own item, or over an
                        // item whose content is not a column, it is refused.
                        var dataGridColumn = dataGridColumnListBoxItem.Content as DataGridColumn;

                        // Si no se arrastra sobre si mismo se acepta
                        if (dataGridColumn != null && draggedDataGridColumn != dataGridColumn)
                            return;
                    }
                    else if (e.OriginalSource is ScrollViewer &&
                             dataGridColumnListBox.SelectedIndex !=
                             dataGridColumnListBox.Items.Count - 1)
                        return;

                    // Reached when the target is the dragged item itself, a non-column item, or
                    // empty space while the selected item is already last.
                    e.Effects = DragDropEffects.None;
                    return;
                }
            }

            // Covers a sender that is not a ListBox and data that is not a column.
            if (e != null)
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Movemos el elemento de la posición original a donde finaliza el drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_Drop(object sender, DragEventArgs e)
        {
            // Auto-scroll stops first, so it ends even when the drop itself is ignored.
            _scrollDirection = null;
            _scrollTimer.Stop();

            // Moves the dropped column to the target item's index, or to the end when it is
            // dropped on empty list space.
            var listBox = sender as ListBox;
            if (listBox == null)
                return;

            // The drag is over, so the move handler is released here as well.
            listBox.MouseMove -= DataGridColumnListBox_MouseMove;

            var dataGridColumn = e?.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
            if (dataGridColumn != null)
            {
                // The reorder only works when ItemsSource is a PHIObservableCollectionWpf of
                // columns; other sources leave the drop with no effect.
                var dataGridColumns = listBox.ItemsSource as PHIObservableCollectionWpf<DataGridColumn>;
                if (dataGridColumns != null)
                {
                    // A column that is not in the collection (index -1) is ignored.
                    var dataGridColumnIndex = dataGridColumns.IndexOf(dataGridColumn);
                    if (dataGridColumnIndex >= 0)
                    {
                        // The drop target is found the same way as in DragOver, by climbing to the
                        // enclosing ListBoxItem.
                        var dataGridColumnListBoxItem = (e.OriginalSource as Visual).GetVisualParent<ListBoxItem>();
                        if (dataGridColumnListBoxItem != null)
                        {
                            var destinationDataGridColumn = dataGridColumnListBoxItem.Content as DataGridColumn;

                            if (destinationDataGridColumn != null)
                            {
                                // Move takes the dragged column out and inserts it at the target
                                // index. For example, with [A,B,C,D], dropping A onto C gives
                                // Move(0,2) and results in [B,C,A,D].
                                var destinationDataGridColumnIndex =
                                    dataGridColumns.IndexOf(destinationDataGridColumn);
                                if (destinationDataGridColumnIndex >= 0 &&
                                    dataGridColumnIndex != destinationDataGridColumnIndex)
                                {
                                    dataGridColumns.Move(dataGridColumnIndex, destinationDataGridColumnIndex);
                                    listBox.ScrollIntoView(dataGridColumn);
                                }
                                // Any drop on a column item ends here, even one onto itself, so it
                                // never falls through to the move-to-end branch.
                                return;
                            }
                        }

                        // A drop on empty space below the items hits the ScrollViewer; the column
                        // is then moved last unless it already is last.
                        if (dataGridColumnListBoxItem == null &&
                            e.OriginalSource is ScrollViewer &&
                            dataGridColumnIndex != dataGridColumns.Count - 1)
                        {
                            dataGridColumns.Move(dataGridColumnIndex, dataGridColumns.Count - 1);
                            listBox.ScrollIntoView(dataGridColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// El arrastre se ha salido de la lista
        /// para el drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the list stops auto-scroll and detaches the move handler, the same cleanup
            // as Drop.
            _scrollDirection = null;
            _scrollTimer.Stop();

            var listBox = sender as ListBox;
            if (listBox != null)
                listBox.MouseMove -= DataGridColumnListBox_MouseMove;
        }
        /// <summary>
        /// Releasing the button without dragging detaches the move handler that mouse down
        /// attached.
        /// </summary>
        private void DataGridColumnListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
                listBox.MouseMove -= DataGridColumnListBox_MouseMove;
        }

        /// <summary>
        /// Validar columnes 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_ItemPreviewDragOver(object sender, DragEventArgs e)
        {
            // Per-item drag-over check: the drag is refused unless the pointer is over another
            // item holding a column.
            var draggedDataGridColumn = e?.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
            if (draggedDataGridColumn != null)
            {
                // e.OriginalSource is only dereferenced when a column payload is present.
                var dataGridColumnListBoxItem = (e.OriginalSource as Visual).GetVisualParent<ListBoxItem>();

                if (dataGridColumnListBoxItem != null)
                {
                    var dataGridColumn = dataGridColumnListBoxItem.Content as DataGridColumn;
                    if (dataGridColumn == null || draggedDataGridColumn == dataGridColumn)
                        e.Effects = DragDropEffects.None;
                }
                else
                    e.Effects = DragDropEffects.None;
            }
            else
                e.Effects = DragDropEffects.None;

            // No es necesario seguir procesando el resto de los eventos
            e.Handled = true;
        }

        /// <summary>
        /// Add column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAddColumn_OnClick(object sender, RoutedEventArgs e)
        {
            // Builds a new column with fixed default arguments, appends it, then scrolls to it,
            // selects it and gives the list focus so it can be edited at once.
            var dataGridColumnItem = new DataGridColumn("", "", "", 50, false, false, 0, "", 1, 0);
            DataGridConfiguration.Columns.Add(dataGridColumnItem);
            DataGridColumnListBox.ScrollIntoView(dataGridColumnItem);
            DataGridColumnListBox.SelectedItem = dataGridColumnItem;
            DataGridColumnListBox.Focus();
        }

        /// <summary>
        /// Remove column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRemoveColumn_OnClick(object sender, RoutedEventArgs e)
        {
            // Nothing is removed when there is no selection or the selection is not a column.
            var dataGridColumn = DataGridColumnListBox.SelectedItem as DataGridColumn;
            if (dataGridColumn != null)
                DataGridConfiguration.Columns.Remove(dataGridColumn);
        }

        /// <summary>
        /// Mover la columna hacia arriba
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMoveColumnUp_OnClick(object sender, RoutedEventArgs e)
        {
            // Delegates to MoveListBoxSelectedItem, which bounds-checks the target index.
            MoveListBoxSelectedItem(EnumDestinationItem.Previous);
        }

        /// <summary>
        /// Mover la columna hacia abajo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonMoveColumnDown_OnClick(object sender, RoutedEventArgs e)
        {
            // Same as the up button but toward the end of the list.
            MoveListBoxSelectedItem(EnumDestinationItem.Next);
        }

        /// <summary>
        /// Browse de la ruta del csv
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSelectCsvPath_OnClick(object sender, RoutedEventArgs e)
        {
            // Lets the user pick a CSV file, starting in the project folder.
            var fileDialog = new OpenFileDialog();
            // The localized filter text is followed by the *.csv pattern.
            fileDialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter + @"|*.csv");
            fileDialog.InitialDirectory = Paths.ProjectPath;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no choice.
            if (fileDialog.ShowDialog() == true)
            {
                // The CsvConfig.RelativePath flag decides whether the stored path is made relative
                // to the project path or kept absolute.
                if (DataGridConfiguration.CsvConfig.RelativePath)
                    DataGridConfiguration.CsvConfig.Path =
                        Paths.GetPathRelativeFromProjectPath(fileDialog.FileName, true);
                else
                    DataGridConfiguration.CsvConfig.Path = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Crear cabeceras a partir de csv
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonImport_OnClick(object sender, RoutedEventArgs e)
        {
            // The null-conditional call makes the button do nothing when no configuration is
            // bound.
            DataGridConfiguration?.CreateCsvColumns();
        }

        /// <summary>
        /// Selección del elemento a configurar en la lista de tipo del elemento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDataGridType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the type can change which buttons are visible, and only visible buttons are
            // refreshed.
            UpdateButtonsIsEnabled();
        }

        /// <summary>
        /// Selección del elemento a configurar en la lista de columnas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridColumnListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the move and remove buttons in step with the current selection.
            UpdateButtonsIsEnabled();
        }

        /// <summary>
        /// Ir a diálogo para escribir query con un click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxQuery_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Query is taken from the dialog as is, with no validation marker, unlike Filter and
            // OrderBy.
            var editionText = ShowScriptDlg(DataGridConfiguration.Query,
                StringTable.Datagrid_Query_Title);
            // A null result means the dialog was cancelled, and the query is left unchanged.
            if (editionText != null)
                DataGridConfiguration.Query = editionText;
        }

        /// <summary>
        /// Ir a diálogo para escribir filter con un click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxFilter_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // On confirm the filter text is stored and then validated so the error marker matches
            // the new value.
            var editionText = ShowScriptDlg(DataGridConfiguration.Filter,
                StringTable.Datagrid_Filter_Title);
            if (editionText == null)
                return;

            // When the sender is not a PhiTextBox the edited text is dropped and Filter keeps its
            // previous value.
            var phiTextBox = sender as PhiTextBox;
            if (phiTextBox == null)
                return;

            DataGridConfiguration.Filter = editionText;
            // Validated with the second flag true, unlike the false used when the configuration is
            // assigned.
            var valid = TagsValidationRules.ValidateScript(editionText, false, true, true);
            ShowError(phiTextBox, !valid);
        }

        /// <summary>
        /// Ir a diálogo para escribir orderby con un click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxOrderBy_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same flow as the filter edit, applied to OrderBy with its own dialog title.
            var editionText = ShowScriptDlg(DataGridConfiguration.OrderBy,
                StringTable.DataGrid_OrderBy_Title);
            if (editionText == null)
                return;

            // As with Filter, a sender other than a PhiTextBox discards the edit.
            var phiTextBox = sender as PhiTextBox;
            if (phiTextBox == null)
                return;

            DataGridConfiguration.OrderBy = editionText;
            // Only the matching OrderBy error border and icon are updated, through ShowError.
            var valid = TagsValidationRules.ValidateScript(editionText, false, true, true);
            ShowError(phiTextBox, !valid);
        }

        /// <summary>
        /// Obtenemos los parámetros de pantalla actuales
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagPickerFilter_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Si se ampla la columna y es de tipo TagPicker
            var tagPicker = sender as TagPicker;
            // Each size change of a TagPicker reloads its screen tag dictionary from the column in
            // its DataContext.
            if (tagPicker != null)
            {
                var dataGridColumn = tagPicker.DataContext as DataGridColumn;
                if (dataGridColumn != null)
                {
                    // A null dictionary leaves the picker's current dictionary in place.
                    var screenTagsDictionary = dataGridColumn.GetScreenTagDictionary();
                    if (screenTagsDictionary != null)
                        ((TagPicker)sender).ScreenTagsDictionary = screenTagsDictionary;
                }
            }
        }

        /// <summary>
        /// Actualiza el estado inital de activación de los botones
        /// </summary>
        private void UpdateButtonsIsEnabled()
        {
            // May be called before the named parts exist, so missing controls are skipped.
            if (DataGridColumnListBox == null ||
                DataGridColumnListBox.Items == null)
                return;

            // SelectedIndex is -1 with no selection, which disables all three buttons below.
            var index = DataGridColumnListBox.SelectedIndex;
            var numItems = DataGridColumnListBox.Items.Count;

            // Up needs an item above the selection. For example, with 3 items and index 0, Up is
            // disabled, while Down and Remove are enabled.
            if (MoveColumnUpButton != null && MoveColumnUpButton.Visibility == Visibility.Visible)
                MoveColumnUpButton.IsEnabled = numItems > 1 && index > 0 && index < numItems;

            // Down needs an item below the selection, so it is disabled on the last index
            // (numItems - 1).
            if (MoveColumnDownButton != null && MoveColumnDownButton.Visibility == Visibility.Visible)
                MoveColumnDownButton.IsEnabled = numItems > 1 && index >= 0 && index < numItems - 1;

            // Hidden buttons keep their last IsEnabled value, since only visible ones are updated.
            if (RemoveColumnButton != null && RemoveColumnButton.Visibility == Visibility.Visible)
                RemoveColumnButton.IsEnabled = numItems > 0 && index >= 0 && index < numItems;
        }

        /// <summary>
        /// Movemos el item seleccionado de la lista
        /// </summary>
        /// <param name="destinationItem"></param>
        private void MoveListBoxSelectedItem(EnumDestinationItem destinationItem)
        {
            // Moves the selected column one position toward the start or the end of the list.
            if (DataGridColumnListBox == null || DataGridColumnListBox.SelectedIndex <= -1)
                return;

            var dataGridColumn = DataGridColumnListBox.SelectedItem as DataGridColumn;
            if (dataGridColumn != null)
            {
                // Works on the bound collection rather than on Items, so the reorder reaches the
                // configuration itself.
                var observableCollection = DataGridColumnListBox.ItemsSource as PHIObservableCollectionWpf<DataGridColumn>;
                if (observableCollection != null)
                {
                    var index = DataGridColumnListBox.SelectedIndex;
                    // For example, index 0 with Previous gives -1 and index Count-1 with Next
                    // gives Count; both fail the bounds check, so nothing moves.
                    var swapIndex = destinationItem == EnumDestinationItem.Previous
                        ? index - 1
                        : index + 1;
                    if (swapIndex > -1 && swapIndex < observableCollection.Count)
                    {
                        observableCollection.Move(index, swapIndex);
                        DataGridColumnListBox.ScrollIntoView(dataGridColumn);
                    }

                    // Focus returns to the list even when no move happened, so the selection stays
                    // active.
                    DataGridColumnListBox.Focus();
                }
            }
        }

        /// <summary>
        /// Muestra el editor de scripts
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="title"></param>
        private string ShowScriptDlg(string expression, string title)
        {
            // Opens a modal DataGridQueryDlg seeded with the current expression, owned by the main
            // window when there is one.
            var editor = new DataGridQueryDlg(expression)
            {
                Title = StringTable.Script_Name + title,
                Owner = Application.Current?.MainWindow
            };

            // Returns the edited query only on confirm; null tells callers to keep their current
            // value.
            if (editor.ShowDialog() == true)
                return editor.Query;

            return null;
        }

        /// <summary>
        /// ShowError
        /// </summary>
        /// <param name="phiTextBox"></param>
        /// <param name="show"></param>
        private void ShowError(PhiTextBox phiTextBox, bool show)
        {
            // Maps the given box to its own border and icon; any other box returns without
            // changes.
            Border errorBorder;
            Image errorIcon;

            // Filter
            if (phiTextBox == FilterPhiTextBox)
            {
                errorBorder = FilterErrorBorder;
                errorIcon = FilterErrorIcon;
            }
            // OrderBy
            else if (phiTextBox == OrderByPhiTextBox)
            {
                errorBorder = OrderByErrorBorder;
                errorIcon = OrderByErrorIcon;
            }
            else
                return;

            // Turns the error state on or off by setting the text background, the border brush and
            // the icon visibility together, so all three always match.
            if (show)
            {
                phiTextBox.ACBox.TextBox.Background = TextBackgroundErrorBrush;
                errorBorder.BorderBrush = ErrorIconBorderBrush;
                errorIcon.Visibility = Visibility.Visible;
            }
            else
            {
                phiTextBox.ACBox.TextBox.Background = TextBackgroundBlankBrush;
                errorBorder.BorderBrush = Brushes.Transparent;
                errorIcon.Visibility = Visibility.Collapsed;
            }
        }
    }
}
