/*
 * A WPF user control that edits a PropDataGridConfig bound through its dependency property: a list
 * of columns that can be added, removed and reordered, query, filter and order-by scripts edited
 * in a modal dialog, and a CSV source path. Columns are reordered with the up/down buttons or by
 * drag and drop. In a drag, a left press on a Border records a start point and subscribes
 * MouseMove, which starts the drag once the pointer moves more than 5 units; DragOver limits the
 * allowed effect and Drop moves the item in the backing collection. While a drag hovers near the
 * top or bottom edge, a timer scrolls the list. Filter and OrderBy are validated whenever the
 * configuration changes and after each dialog edit, and SetValidationState shows the result.
 */
using ConfigSuite.Internationalization;
using Editors.Controls.Validation;
using Editors.Dialogs;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using DataGridColumn = Editors.PropertyObjects.DataGridColumn;

namespace Suite.Controls.GridProperty.UserControls;

public partial class DataGridConfig : UserControl
{
  #region Constantes

  /// <summary>
  /// One validator instance is shared by every control and used for both the Filter and OrderBy
  /// scripts.
  /// </summary>
  private static readonly TagsValidationRules ScriptValidator = new();
  private static readonly Brush ValidBackground = Brushes.White;
  private static readonly Brush InvalidBackground = Brushes.MistyRose;
  /// <summary>
  /// Parsed once from a hex colour and reused for every error border.
  /// </summary>
  private static readonly Brush ErrorBorderBrush =
      (SolidColorBrush)new BrushConverter().ConvertFrom("#FFDB000C")!;
  #endregion

  #region Campos
    /// <summary>
    /// Drives auto-scroll during a drag. PreviewDragOver starts or stops it, and Drop or DragLeave
    /// stop it.
    /// </summary>
    private readonly DispatcherTimer _scrollTimer = new();
    /// <summary>
    /// Null means no auto-scroll is wanted, so a pending tick does nothing.
    /// </summary>
    private EnumDestinationItem? _scrollDirection;

    /// <summary>
    /// Where the left button went down, in list box coordinates. MouseMove measures from this point
    /// to decide when a drag begins.
    /// </summary>
    private Point _dragStartPoint;
  #endregion
  #region Propriedades de dependência

  /// <summary>
  /// Registered under the name of the CLR wrapper, DataGridConfiguration. Its change callback
  /// revalidates the scripts of the new value.
  /// </summary>
  public static readonly DependencyProperty HotKeyConfigurationProperty =
      DependencyProperty.Register(nameof(DataGridConfiguration), typeof(PropDataGridConfig),
          typeof(DataGridConfig), new PropertyMetadata(null, OnDataGridConfigurationChanged));
  #endregion
  #region Propriedades públicas

  /// <summary>
  /// The setter only forwards to SetValue, so any reaction to a new value must go in the change
  /// callback, because bindings bypass this wrapper.
  /// </summary>
  public PropDataGridConfig? DataGridConfiguration
  {
    get => (PropDataGridConfig?)GetValue(HotKeyConfigurationProperty);
    set
    {
      SetValue(HotKeyConfigurationProperty, value);
    }
  }
  #endregion
  #region Construtores

  /// <summary>
  /// Hooks the auto-scroll timer and six drag and mouse handlers of the column list. These handlers
  /// share _dragStartPoint, _scrollDirection and the timer.
  /// </summary>
  public DataGridConfig()
  {
    InitializeComponent();
    _scrollTimer.Tick += OnScrollTimerTick;
    DataGridColumnListBox.PreviewDragOver += OnColumnListPreviewDragOver;
    DataGridColumnListBox.DragLeave += OnColumnListDragLeave;
    DataGridColumnListBox.Drop += OnColumnListDrop;
    DataGridColumnListBox.PreviewMouseLeftButtonDown += OnColumnListPreviewMouseLeftButtonDown;
    DataGridColumnListBox.DragOver += OnColumnListDragOver;
    DataGridColumnListBox.PreviewMouseLeftButtonUp += OnColumnListPreviewMouseLeftButtonUp;
  }

  #endregion
  #region Eventos públicos e privados

  /// <summary>
  /// Runs for each new configuration value. A null value returns without touching the error
  /// visuals. Each script is checked only once its text box template has produced an inner TextBox,
  /// because SetValidationState writes to that TextBox.
  /// </summary>
  private static void OnDataGridConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var dataGridConfig = d as DataGridConfig;
    if (dataGridConfig?.DataGridConfiguration == null)
    {
      return;
    }

    if (dataGridConfig.FilterPhiTextBox?.ACBox?.TextBox != null)
    {
      // Called with flags (false, false, true), while the dialog handlers pass (false, true,
      // true).
      bool validationFilter = ScriptValidator.ValidateScript(dataGridConfig.DataGridConfiguration.Filter, false, false, true);
      // ValidateScript returns true when valid, so its result is negated to give hasError.
      dataGridConfig.SetValidationState(dataGridConfig.FilterPhiTextBox, !validationFilter);
    }

    if (dataGridConfig.OrderByPhiTextBox?.ACBox?.TextBox != null)
    {
      bool validationOrderBy = ScriptValidator.ValidateScript(dataGridConfig.DataGridConfiguration.OrderBy, false, false, true);
      dataGridConfig.SetValidationState(dataGridConfig.OrderByPhiTextBox, !validationOrderBy);
    }
  }

  /// <summary>
  /// Scrolls by a fixed 1.0 per wheel event whatever the delta size: Delta 120 subtracts 1 and
  /// Delta -240 adds 1. Handled is set so the default wheel scrolling does not also apply.
  /// </summary>
  private void OnColumnListPreviewMouseWheel(object sender, MouseWheelEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    ScrollViewer? scrollViewer = listBox == null || e == null
        ? null
        : WPFHelper.FindVisualChild<ScrollViewer>(listBox);
    if (scrollViewer == null || e == null)
      return;
    if (e.Delta == 0)
      return;
    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta > 0 ? 1.0 : -1.0));
    e.Handled = true;
  }

  /// <summary>
  /// Scrolls 1.0 up or down in the direction stored by PreviewDragOver. After the first tick it
  /// sets the interval to 750 ms, so later ticks are slower.
  /// </summary>
  private void OnScrollTimerTick(object? sender, EventArgs e)
  {
    EnumDestinationItem? direction = _scrollDirection;
    if (!direction.HasValue)
      return;
    ScrollViewer? scrollViewer = WPFHelper.FindVisualChild<ScrollViewer>(DataGridColumnListBox);
    if (scrollViewer == null)
      return;
    EnumDestinationItem destinationItem = direction.GetValueOrDefault();
    if (destinationItem != EnumDestinationItem.Up)
    {
      if (destinationItem != EnumDestinationItem.Down)
        return;
      scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1.0);
    }
    else
      scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1.0);
    _scrollTimer.Interval = TimeSpan.FromMilliseconds(750.0);
  }

  /// <summary>
  /// A drag can start only when the press hit a Border and the configuration Type is not 3.
  /// Otherwise AllowDrop is cleared, which also makes any pending MouseMove handler unsubscribe
  /// itself.
  /// </summary>
  private void OnColumnListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    if (listBox == null)
      return;

    if (e?.OriginalSource is not Border || DataGridConfiguration!.Type == 3)
    {
      listBox.AllowDrop = false;
      return;
    }

    listBox.AllowDrop = true;
    _dragStartPoint = e.GetPosition(listBox);
    // Subscribed per press and removed by MouseMove itself, Drop, DragLeave or button release.
    listBox.MouseMove += OnColumnListMouseMove;
  }

  private void OnColumnListMouseMove(object sender, MouseEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    if (listBox == null)
      return;
    // Ends the pending drag if drops were disabled at press time or the button has already been
    // released.
    bool stopDrag = !listBox.AllowDrop || e == null || e.LeftButton != MouseButtonState.Pressed;
    if (stopDrag)
    {
      listBox.MouseMove -= OnColumnListMouseMove;
      return;
    }

    Vector vector = Point.Subtract(e!.GetPosition(listBox), _dragStartPoint);
    // Threshold of 5 units: a move of (3,4) has length 5 and starts nothing, while (4,4) has
    // length about 5.66 and starts the drag.
    if (vector.Length <= 5.0)
      return;
    if (listBox.SelectedItem is DataGridColumn dataGridColumn)
    {
      DataObject dataObject = new DataObject(dataGridColumn);
      // DoDragDrop blocks until the drop or cancel, so the unsubscribe below runs after the drag
      // is over.
      DragDrop.DoDragDrop(listBox, dataObject, DragDropEffects.Link);
    }

    listBox.MouseMove -= OnColumnListMouseMove;
  }

  /// <summary>
  /// Uses 20-unit edge zones. With ActualHeight 300, Y &lt; 20 scrolls up, Y &gt; 280 scrolls down,
  /// and anything else stops the timer. The direction is cleared first so the middle zone leaves it
  /// null.
  /// </summary>
  private void OnColumnListPreviewDragOver(object sender, DragEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    if (listBox == null || e == null)
    {
      return;
    }

    Point position = e.GetPosition(listBox);
    _scrollDirection = new EnumDestinationItem?();
    double num = 20.0;
    if (position.Y < num)
    {
      _scrollDirection = EnumDestinationItem.Up;
      _scrollTimer.Start();
    }
    else if (position.Y > listBox.ActualHeight - num)
    {
      _scrollDirection = EnumDestinationItem.Down;
      _scrollTimer.Start();
    }
    else
      _scrollTimer.Stop();
  }

  /// <summary>
  /// Sets the drag effect the user sees. Over an item, the drop is allowed only if that item holds
  /// a different column. Over empty space, where the ScrollViewer is the source, it is refused when
  /// the selected item is already last. Drop applies the same target rules.
  /// </summary>
  private void OnColumnListDragOver(object sender, DragEventArgs e)
  {
    if (e == null)
    {
      return;
    }

    ListBox? listBox = sender as ListBox;
    var draggedColumn = e.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
    if (listBox == null || draggedColumn == null)
    {
      e.Effects = DragDropEffects.None;
      return;
    }

    ListBoxItem? targetItem = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);
    if (targetItem != null)
    {
      // For a valid item target, Effects keeps the value the drag source offered (Link).
      if (targetItem.Content is not DataGridColumn targetColumn || targetColumn == draggedColumn)
        e.Effects = DragDropEffects.None;
      return;
    }

    if (e.OriginalSource is not ScrollViewer || listBox.SelectedIndex == listBox.Items.Count - 1)
      e.Effects = DragDropEffects.None;
  }

  /// <summary>
  /// Auto-scroll is cleared before any check so it stops even when the drop is ignored. The dragged
  /// column then moves to the target item's index, or to the end when dropped on empty space.
  /// </summary>
  private void OnColumnListDrop(object sender, DragEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    _scrollDirection = new EnumDestinationItem?();
    _scrollTimer.Stop();
    if (listBox == null)
    {
      return;
    }

    listBox.MouseMove -= OnColumnListMouseMove;
    if (e == null)
    {
      return;
    }

    var draggedColumn = e.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
    if (draggedColumn == null)
    {
      return;
    }

    // Reordering needs the backing collection. Any other ItemsSource type makes the drop a no-op.
    if (listBox.ItemsSource is not PHIObservableCollectionWpf<DataGridColumn> itemsSource)
    {
      return;
    }

    // Rejects a column that is not in this list, such as one dragged from another list.
    int sourceIndex = itemsSource.IndexOf(draggedColumn);
    if (sourceIndex < 0)
    {
      return;
    }

    ListBoxItem? targetItem = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);
    if (targetItem == null)
    {
      // A drop on empty space counts only if it hit the ScrollViewer and the column is not already
      // last.
      if (e.OriginalSource is not ScrollViewer || sourceIndex == itemsSource.Count - 1)
      {
        return;
      }

      itemsSource.Move(sourceIndex, itemsSource.Count - 1);
      listBox.ScrollIntoView(draggedColumn);
      return;
    }

    if (targetItem.Content is not DataGridColumn targetColumn)
    {
      return;
    }

    int targetIndex = itemsSource.IndexOf(targetColumn);
    if (targetIndex < 0 || targetIndex == sourceIndex)
    {
      return;
    }

    // Example: dragging index 0 onto the item at index 2 calls Move(0, 2).
    itemsSource.Move(sourceIndex, targetIndex);
    listBox.ScrollIntoView(draggedColumn);
  }

  /// <summary>
  /// Without this, the timer would keep scrolling after the pointer leaves the list.
  /// </summary>
  private void OnColumnListDragLeave(object sender, DragEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    _scrollDirection = new EnumDestinationItem?();
    _scrollTimer.Stop();
    if (listBox == null)
    {
      return;
    }

    listBox.MouseMove -= OnColumnListMouseMove;
  }

  /// <summary>
  /// Releasing the button before the 5-unit threshold cancels the pending drag.
  /// </summary>
  private void OnColumnListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
  {
    ListBox? listBox = sender as ListBox;
    if (listBox == null)
    {
      return;
    }

    listBox.MouseMove -= OnColumnListMouseMove;
  }

  /// <summary>
  /// Allows a drop only over a list item holding a different column. Handled is set so the event
  /// goes no further.
  /// </summary>
  private void OnColumnFieldPreviewDragOver(object sender, DragEventArgs e)
  {
    if (e == null)
    {
      return;
    }

    var data = e.Data?.GetData(typeof(DataGridColumn)) as DataGridColumn;
    var listBoxItem = data == null
        ? null
        : WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);
    if (listBoxItem?.Content is not DataGridColumn content || data == content)
    {
      e.Effects = DragDropEffects.None;
    }

    e.Handled = true;
  }

  private void OnAddColumnClick(object sender, RoutedEventArgs e)
  {
    // A new column with fixed default arguments. It is selected and focused so it can be edited at
    // once.
    var dataGridColumn = new DataGridColumn("default", "Header1", "s", 50, false, false, 0, "", 1, 0);
    DataGridConfiguration!.Columns.Add(dataGridColumn);
    DataGridColumnListBox.ScrollIntoView(dataGridColumn);
    DataGridColumnListBox.SelectedItem = dataGridColumn;
    DataGridColumnListBox.Focus();
  }

  /// <summary>
  /// Does nothing when no column is selected.
  /// </summary>
  private void OnRemoveColumnClick(object sender, RoutedEventArgs e)
  {
    if (DataGridColumnListBox.SelectedItem is DataGridColumn selectedItem)
    {
      DataGridConfiguration!.Columns.Remove(selectedItem);
    }
  }

  private void OnMoveColumnUpClick(object sender, RoutedEventArgs e)
  {
    MoveSelectedColumn(EnumDestinationItem.Up);
  }

  private void OnMoveColumnDownClick(object sender, RoutedEventArgs e)
  {
    MoveSelectedColumn(EnumDestinationItem.Down);
  }

  /// <summary>
  /// Only an OK result (true) changes the path. Cancel and null leave CsvConfig untouched.
  /// </summary>
  private void OnBrowseCsvClick(object sender, RoutedEventArgs e)
  {
    var openFileDialog = new OpenFileDialog();
    openFileDialog.Filter = $"{StringTable.ImportExport_BrowseFilter}|*.csv";
    openFileDialog.InitialDirectory = Paths.ProjectPath;
    FileDialog fileDialog = openFileDialog;
    switch (fileDialog.ShowDialog())
    {
      case false:
      case null:
        break;
      default:
        // RelativePath false stores the absolute file name; true stores it relative to
        // Paths.ProjectPath.
        switch (DataGridConfiguration!.CsvConfig.RelativePath)
        {
          case false:
            DataGridConfiguration.CsvConfig.Path = fileDialog.FileName;
            break;
          default:
            DataGridConfiguration.CsvConfig.Path =
                Paths.GetPathRelativeFromProjectPath(fileDialog.FileName, true);
            break;
        }

        break;
    }
  }

  /// <summary>
  /// Column generation is left to the configuration. Does nothing without a configuration.
  /// </summary>
  private void OnCreateCsvColumnsClick(object sender, RoutedEventArgs e)
  {
    PropDataGridConfig? configuration = this.DataGridConfiguration;
    if (configuration == null)
    {
      return;
    }

    configuration.CreateCsvColumns();
  }

  /// <summary>
  /// Both the type and the column selection change which column buttons are usable.
  /// </summary>
  private void OnTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    this.UpdateColumnButtons();
  }

  private void OnColumnListSelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    this.UpdateColumnButtons();
  }

  /// <summary>
  /// A cancelled dialog returns null and leaves Query as it was.
  /// </summary>
  private void OnQueryPreviewMouseDown(object sender, MouseButtonEventArgs e)
  {
    string? str;
    switch (str = 
            this.ShowQueryDialog(this.DataGridConfiguration!.Query,
                ConfigSuite.Internationalization.StringTable.Datagrid_Query_Title))
    {
      case null:
        break;
      default:
        this.DataGridConfiguration.Query = str;
        break;
    }
  }

  /// <summary>
  /// The new Filter is stored and revalidated only when the sender is a PhiTextBox; otherwise the
  /// dialog result is dropped.
  /// </summary>
  private void OnFilterPreviewMouseDown(object sender, MouseButtonEventArgs e)
  {
    WPFHelpers.Controls.PhiTextBox? phiTextBox = sender as WPFHelpers.Controls.PhiTextBox;
    string? str1;
    switch (str1 = ShowQueryDialog(DataGridConfiguration!.Filter,
                 ConfigSuite.Internationalization.StringTable.Datagrid_Filter_Title))
    {
      case null:
        break;
      default:
        if (phiTextBox == null)
        {
          return;
        }

        DataGridConfiguration.Filter = str1;
        bool isValid = ScriptValidator.ValidateScript(str1, false, true, true);
        SetValidationState(phiTextBox, !isValid);

        break;
    }
  }

  private void OnOrderByPreviewMouseDown(object sender, MouseButtonEventArgs e)
  {
    string? str;
    switch (str =
                this.ShowQueryDialog(this.DataGridConfiguration!.OrderBy,
                    StringTable.DataGrid_OrderBy_Title))
    {
      case null:
        break;
      default:
        // As with Filter, a sender that is not a PhiTextBox drops the result without storing
        // OrderBy.
        if (!(sender is WPFHelpers.Controls.PhiTextBox phiTextBox))
          break;
        this.DataGridConfiguration.OrderBy = str;
        bool isValid = ScriptValidator.ValidateScript(str, false, true, true);
        this.SetValidationState(phiTextBox, !isValid);
        break;
    }
  }

  /// <summary>
  /// On each resize, refreshes the picker's tag dictionary from the column in its DataContext. A
  /// null dictionary keeps the previous one.
  /// </summary>
  private void OnTagPickerSizeChanged(object sender, SizeChangedEventArgs e)
  {
    var tagPicker = sender as Editors.Controls.TagPicker;
    if (tagPicker == null)
    {
      return;
    }

    if (tagPicker.DataContext is not DataGridColumn dataGridColumn)
    {
      return;
    }

    Dictionary<string, string> screenTagDictionary = dataGridColumn.GetScreenTagDictionary();
    if (screenTagDictionary == null)
    {
      return;
    }

    tagPicker.ScreenTagsDictionary = screenTagDictionary;
  }
  #endregion
  #region Métodos

  /// <summary>
  /// Updates only buttons that are visible. With 3 items, selection 0 enables Down and Remove,
  /// selection 2 enables Up and Remove, and selection -1 disables all three.
  /// </summary>
  private void UpdateColumnButtons()
  {
    if (DataGridColumnListBox?.Items == null)
    {
      return;
    }

    int selectedIndex = DataGridColumnListBox.SelectedIndex;
    int count = DataGridColumnListBox.Items.Count;

    if (MoveColumnUpButton != null && MoveColumnUpButton.Visibility == Visibility.Visible)
    {
      MoveColumnUpButton.IsEnabled = count > 1 && selectedIndex > 0 && selectedIndex < count;
    }

    if (MoveColumnDownButton != null && MoveColumnDownButton.Visibility == Visibility.Visible)
    {
      MoveColumnDownButton.IsEnabled = count > 1 && selectedIndex >= 0 && selectedIndex < count - 1;
    }

    if (RemoveColumnButton != null && RemoveColumnButton.Visibility == Visibility.Visible)
    {
      RemoveColumnButton.IsEnabled = count > 0 && selectedIndex >= 0 && selectedIndex < count;
    }
  }

  /// <summary>
  /// Moves the selected column one step. A move past either end, such as Up from index 0 giving -1,
  /// does nothing. Focus returns to the list in every case that reaches the end.
  /// </summary>
  private void MoveSelectedColumn(EnumDestinationItem direction)
  {
    if (DataGridColumnListBox == null || DataGridColumnListBox.SelectedIndex <= -1)
    {
      return;
    }

    if (DataGridColumnListBox.SelectedItem is not DataGridColumn dataGridColumn)
    {
      return;
    }

    if (DataGridColumnListBox.ItemsSource is not PHIObservableCollectionWpf<DataGridColumn> itemsSource)
    {
      return;
    }

    int currentIndex = DataGridColumnListBox.SelectedIndex;
    int newIndex = direction == EnumDestinationItem.Up ? currentIndex - 1 : currentIndex + 1;
    if (newIndex > -1 && newIndex < itemsSource.Count)
    {
      itemsSource.Move(currentIndex, newIndex);
      DataGridColumnListBox.ScrollIntoView(dataGridColumn);
    }

    DataGridColumnListBox.Focus();
  }

  /// <summary>
  /// Returns the edited text, or null when the dialog is cancelled or closed. The title is prefixed
  /// with Script_Name, and the main window is the owner when an application exists.
  /// </summary>
  private string? ShowQueryDialog(string query, string title)
  {
    var dataGridQueryDlg = new DataGridQueryDlg(query)
    {
      Title = StringTable.Script_Name + title,
      Owner = Application.Current?.MainWindow
    };

    switch (dataGridQueryDlg.ShowDialog())
    {
      case false:
      case null:
        return null;
    }

    return dataGridQueryDlg.Query;
  }

  /// <summary>
  /// Pairs each text box with its own error border and icon by reference; any other box is ignored.
  /// With an error it shows the red border and icon on a MistyRose background; without one it hides
  /// the icon and restores white.
  /// </summary>
  private void SetValidationState(WPFHelpers.Controls.PhiTextBox textBox, bool hasError)
  {
    Border errorBorder;
    Image errorIcon;
    if (ReferenceEquals(textBox, FilterPhiTextBox))
    {
      errorBorder = FilterErrorBorder;
      errorIcon = FilterErrorIcon;
    }
    else if (ReferenceEquals(textBox, OrderByPhiTextBox))
    {
      errorBorder = OrderByErrorBorder;
      errorIcon = OrderByErrorIcon;
    }
    else
    {
      return;
    }

    if (hasError)
    {
      errorBorder.BorderBrush = ErrorBorderBrush;
      errorIcon.Visibility = Visibility.Visible;
      textBox.ACBox.TextBox.Background = InvalidBackground;
    }
    else
    {
      errorBorder.BorderBrush = Brushes.Transparent;
      errorIcon.Visibility = Visibility.Hidden;
      textBox.ACBox.TextBox.Background = ValidBackground;
    }
  }
  #endregion
}
