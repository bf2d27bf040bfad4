/*
 * Dialog window for editing alarm hysteresis values on numeric tags. The constructor builds new
 * TagAlarmItem objects from the numeric entries of the passed collection, so edits land on these
 * copies and not on the passed items. The copies are shown through a ListCollectionView whose
 * Filter reads the shared fields _filter and _filterTypes; the filter text box and the type dialog
 * update those fields and then call View.Refresh. The grid's key handler adds Ctrl+X/C/V/A
 * clipboard actions that reach item properties by reflection. It blocks other keys except digits
 * and separators, and opens the current cell for editing.
 */
namespace TagsEditor.Controls;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Controls;

public partial class HysteresisConfig : Window, INotifyPropertyChanged
{
    #region Private Fields

    /// <summary>
    /// Type names offered as choices in the filter-type dialog.
    /// </summary>
    private static readonly string[] _types = { "Integer", "Float" };
    private System.Collections.ObjectModel.ObservableCollection<TagAlarmItem>? _items;
    private System.Windows.Data.ListCollectionView? _view;
    private string _filter = "";
    /// <summary>
    /// While null, no type filter applies; it is replaced only when the type dialog returns true.
    /// </summary>
    private List<string>? _filterTypes;

    #endregion Private Fields

    #region Public Constructors

    public HysteresisConfig(System.Collections.ObjectModel.ObservableCollection<TagAlarmItem> items)
    {
        InitializeComponent();
        // Binding to the window itself lets the XAML bind to View.
        DataContext = this;
        fillItems(items);
    }

    #endregion Public Constructors

    #region Public Properties

    public event PropertyChangedEventHandler PropertyChanged;

    public System.Windows.Data.ListCollectionView View
    {
        get => _view;
        set
        {
            _view = value;
            RaisePropertyChanged("View");
        }
    }

    #endregion Public Properties

    public System.Collections.ObjectModel.ObservableCollection<TagAlarmItem> Items
    {
        get { return _items; }
    }

    #region Private Methods

    /// <summary>
    /// Items that are not numeric are left out. Hysteresis of a disabled level is forced to "0":
    /// with LoIsEnabled false and LoHysteresis "2", the copy gets LoHysteresis "0".
    /// </summary>
    private void fillItems(System.Collections.ObjectModel.ObservableCollection<TagAlarmItem> items)
    {
        _items = new System.Collections.ObjectModel.ObservableCollection<TagAlarmItem>();
        foreach (var f in items)
        {
            if (f.IsNumeric)
            {
                var i = new TagAlarmItem
                {
                    TagName = f.TagName,
                    TagType = f.TagType,
                    IsFloat = f.IsFloat,
                    IsNumeric = f.IsNumeric,
                    IsBoolean = f.IsBoolean,
                    LoLoHysteresis = f.LoLoIsEnabled ? f.LoLoHysteresis : "0",
                    LoHysteresis = f.LoIsEnabled ? f.LoHysteresis : "0",
                    HiHysteresis = f.HiIsEnabled ? f.HiHysteresis : "0",
                    HiHiHysteresis = f.HiHiIsEnabled ? f.HiHiHysteresis : "0",
                };

                _items.Add(i);
            }
        }

        var w = new System.Windows.Data.ListCollectionView(_items);
        // The filter is attached before View is assigned, so the first binding already sees
        // filtered rows.
        w.Filter = Filter;
        View = w;
    }

    private void filterTxt(object sender, TextChangedEventArgs e)
    {
        _filter = txtFilter.Text;
        // Refresh re-runs Filter over every item with the new text.
        View.Refresh();
    }

    /// <summary>
    /// An item passes only if its TagType is in the selected list (when one is set) and its name
    /// contains the filter text, ignoring case. For example, "tem" matches "Temp1", and blank text
    /// matches all names.
    /// </summary>
    private bool Filter(object item)
    {
        var ir = item as TagAlarmItem;
        if (ir == null)
            return false;

        if (_filterTypes != null)
        {
            if (!_filterTypes.Contains(ir.TagType))
                return false;
        }

        if (!string.IsNullOrWhiteSpace(_filter))
        {
            if (!ir.TagName.Contains(_filter, StringComparison.InvariantCultureIgnoreCase))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Closing or cancelling the dialog keeps the previous type selection.
    /// </summary>
    private void editTypes(object sender, RoutedEventArgs e)
    {
        FilterTypeDlg dlg = new(_filterTypes, _types);
        var res = dlg.ShowDialog();
        if (!res.HasValue)
            return;

        if (!res.Value)
            return;

        _filterTypes = dlg.SelectedTypes;
        View.Refresh();
    }

    /// <summary>
    /// Template and layout are forced before the search so the PhiTextBox exists in the visual tree
    /// when the row is virtualised. Focusing it and selecting its text makes it ready for input.
    /// </summary>
    private void editCell(DataGridCell dataGridCell)
    {
        dataGridCell.IsEditing = true;

        // Find the editing element with UI virtualisation 
        if (dataGridCell.Content is not ContentPresenter contentPresenter)
            return;

        contentPresenter.ApplyTemplate();
        contentPresenter.UpdateLayout();
        PhiTextBox? editingElement = WPFHelper.FindVisualChild<PhiTextBox>(contentPresenter);
        if (editingElement == null)
            return;

        if (!editingElement.IsFocused)
        {
            editingElement.Focus();
            editingElement.SelectAll();
        }
    }

    #region DataGrid keys

    /// <summary>
    /// Ctrl shortcuts are handled first and return. Ctrl with any other key falls through to the
    /// key filter below.
    /// </summary>
    private void onpreviewKeyDown(object sender, KeyEventArgs e)
    {
        DataGridCell? curcell = null;
        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            switch (e.Key)
            {
                // cut
                case Key.X:
                    copyValue(gridTags);
                    delValue(gridTags);
                    e.Handled = true;
                    return;
                // copy
                case Key.C:
                    copyValue(gridTags);
                    e.Handled = true;
                    return;
                // paste
                case Key.V:
                    pasteValue(gridTags);
                    e.Handled = true;
                    return;
                // select all
                case Key.A:
                    gridTags.SelectAll();
                    e.Handled = true;
                    return;
            }
        }

        switch (e.Key)
        {
            // Only digits, editing keys, Tab and the two decimal separators pass through. Every
            // other key is marked handled, so the grid never receives it.
            case >= Key.D0 and <= Key.D9:
            case >= Key.NumPad0 and <= Key.NumPad9:
            case Key.Back:
            case Key.Delete:
            case Key.Tab:
            case Key.OemPeriod:
            case Key.OemComma:
                break;
            default:
                e.Handled = true;
                return;
        }

        if (gridTags.CurrentColumn == null)
            return;

        // The cell is located by the row index of the current item and the display index of the
        // current column.
        curcell = WPFHelpers.DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
        if (curcell == null)
            return;

        editCell(curcell);
    }

    /// <summary>
    /// Each selected cell is read from the property named by the column's SortMemberPath plus
    /// "Hysteresis"; a column sorted by "Lo" reads LoHysteresis. Values are joined with tabs in
    /// SelectedCells order. A cell whose property is missing adds an empty entry.
    /// </summary>
    private void copyValue(DataGrid dg)
    {
        // copy все что скопировали

        if (dg.SelectedCells.Count == 0)
            return;

        StringBuilder sb = new();

        foreach (DataGridCellInfo i in dg.SelectedCells)
        {
            var name = i.Column.SortMemberPath + "Hysteresis";
            if (string.IsNullOrEmpty(name))
                continue;

            var rowObject = i.Item;

            if (rowObject != null)
            {
                object? val = null;
                PropertyInfo? propInfo = rowObject.GetType().GetProperty(name);
                if (propInfo != null)
                    val = propInfo.GetValue(rowObject);

                sb.Append(val);
            }

            sb.Append("\t");
        }

        // Only the trailing separator is trimmed, so three cells "1", "2", "3" give "1\t2\t3".
        System.Windows.Clipboard.SetText(sb.ToString().TrimEnd('\t'));
    }

    /// <summary>
    /// Clipboard text is split on tabs, and the pieces are assigned in order to the selected cells.
    /// Extra cells keep their values, and extra pieces are ignored.
    /// </summary>
    private void pasteValue(DataGrid dg)
    {
        // paste все что скопировали

        if (!System.Windows.Clipboard.ContainsText())
            return;

        string[] pasteCells = System.Windows.Clipboard.GetText().Split('\t');

        int pasteCellIndex = 0;

        foreach (DataGridCellInfo i in dg.SelectedCells)
        {
            if (pasteCellIndex >= pasteCells.Length)
                break;

            var rowObject = i.Item;

            var name = i.Column.SortMemberPath + "Hysteresis";

            if (string.IsNullOrEmpty(name))
                continue;

            if (rowObject != null)
            {
                PropertyInfo? propInfo = rowObject.GetType().GetProperty(name);
                if (propInfo != null)
                {
                    if (propInfo.CanWrite)
                    {
                        object? conv;
                        try
                        {
                            var s = pasteCells[pasteCellIndex];
                            // Periods become commas before conversion, so "1.5" is stored as
                            // "1,5".
                            s = s.Replace('.', ',');
                            if (propInfo.PropertyType != typeof(string))
                            {
                                conv = Convert.ChangeType(s, propInfo.PropertyType);
                            }
                            else
                            {
                                conv = s;
                            }

                            // Conversion and assignment errors are swallowed, and that cell keeps
                            // its value.
                            propInfo.SetValue(rowObject, conv);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // The index advances even for skipped or failed cells, so each later piece still goes
            // to its matching cell.
            pasteCellIndex += 1;
        }
    }

    /// <summary>
    /// Each selected cell is set to "0" for string properties or to a converted zero otherwise. Cut
    /// calls this right after copying.
    /// </summary>
    private void delValue(DataGrid dg)
    {
        // удаляем все что копировали

        foreach (DataGridCellInfo i in dg.SelectedCells)
        {
            var rowObject = i.Item;

            var name = i.Column.SortMemberPath + "Hysteresis";

            if (string.IsNullOrEmpty(name))
                continue;

            if (rowObject != null)
            {
                PropertyInfo? propInfo = rowObject.GetType().GetProperty(name);
                if (propInfo != null)
                    if (propInfo.CanWrite)
                    {
                        try
                        {
                            if (propInfo.PropertyType == typeof(string))
                                propInfo.SetValue(rowObject, "0");
                            else
                                propInfo.SetValue(rowObject, Convert.ChangeType(0, propInfo.PropertyType));
                        }
                        catch
                        {
                        }
                    }
            }
        }
    }

    #endregion DataGrid keys
    /// <summary>
    /// Notifies bindings, so replacing View updates the grid.
    /// </summary>
    private void RaisePropertyChanged(string info)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(info));
    }

    private void cancelConfigBtnClick(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult closes the window, and ShowDialog returns false.
        DialogResult = false;
    }

    private void acceptConfigBtnClick(object sender, RoutedEventArgs e)
    {
        // ShowDialog returns true, which tells the caller the edits were accepted.
        DialogResult = true;
    }

    #endregion Private Methods
}
