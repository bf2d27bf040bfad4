/*
 * Shows a history document's items in an editable grid and handles editing them. FillView builds a
 * new observable list from the document, registers change handlers on each item, binds the list to
 * the grid, and adds a blank row when the list is empty or its last row is filled in.
 * BeginCellEdit opens a cell and focuses its tag picker or text box and sets ignoreFocusLoss.
 * EndCellEdit later uses that flag to close the grid's current cell.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using HistoryEditor.DockableContent;
using System.Windows.Media;
using WPFHelpers.Controls;
using WPFHelpers;
using Editors.Controls;

namespace HistoryEditor
{
  /// <summary>
  /// Interaction logic for HistoryView.xaml
  /// </summary>
  public partial class HistoryView : ScrollViewer
  {
    public string Enable
    {
      get { return Document.Enable; }
      set { Document.Enable = value; }
    }
    public HistoryDocument Document
    {
      get { return document; }
      set { document = value; }
    }
    public ObservableCollection<HistoryItem> HistoryItems
    {
      get { return historyItems; }
    }

    void SelectOwningDock()
    {
      if ((this.Parent is Grid) &&
          ((this.Parent as Grid).Parent is HistoryDock))
      {
        (((this.Parent as Grid).Parent) as HistoryDock).OnSelected();
      }
    }
    /// <summary>
    /// The view may sit in a Grid inside the dock or directly in the dock, so both parents are
    /// tried. A click activates the dock, selects it in its manager and then calls
    /// selectDocProperties if one is set.
    /// </summary>
    private void OnHeaderMouseDown(object sender, MouseButtonEventArgs e)
    {
      HistoryDock dock;
      if ((this.Parent is Grid))
        dock = ((this.Parent as Grid).Parent) as HistoryDock;
      else
        dock = (this.Parent as HistoryDock);
      if (dock == null) return;
      dock.Activate();
      dock.Manager.SelectDocument(dock);
      if (selectDocProperties != null) selectDocProperties();
    }

    void OnDocumentChanged(HistoryDocument doc)
    {
      FillView(doc);
    }

    /// <summary>
    /// A new collection replaces the old one rather than being cleared, so the grid is rebound to
    /// it. Tags are checked only after the grid has loaded.
    /// </summary>
    public void FillView(HistoryDocument doc)
    {
      try
      {
        if (doc != null)
        {
          historyItems = new ObservableCollection<HistoryItem>();
          if (doc.Items != null)
          {
            foreach (HistoryItem h in doc.Items) 
              AttachHistoryItem(h, false); // do not update memento
          }
          dgHistoryItems.ItemsSource = historyItems;
          if (dgHistoryItems != null)
            dgHistoryItems.LostFocus += 
              OnGridLostFocus;
          ValidateItem(null);
          if (!dgHistoryItems.IsLoaded) return;
          ValidateTags();
        }
      }
      catch { }
    }

    /// <summary>
    /// Selection is cleared when focus goes nowhere or leaves every DataGrid. It is kept when focus
    /// moves to a ribbon button or stays inside a grid.
    /// </summary>
    void OnGridLostFocus(object sender, RoutedEventArgs e)
    {
      if (Keyboard.FocusedElement == null)
      {
        dgHistoryItems.UnselectAll();
        return;
      }
      // allow expander in ribbon to get focus
      if (Keyboard.FocusedElement.ToString().Contains("RibbonButton"))
        return;
      if (Keyboard.FocusedElement is DataGrid)
        return;
      if (WPFHelpers.WPFHelper.GetVisualParent<DataGrid> (Keyboard.FocusedElement as Visual) == null)
      {
        dgHistoryItems.UnselectAll();
        return;
      }
    }
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }


    public int GetItemIndex (HistoryItem item)
    {
      return historyItems.IndexOf(item);
    }


    /// <summary>
    /// Returns true only when the item has an empty tag and a zero deadband. With no item given,
    /// the last row is checked: if its tag is "T1", a blank row is added and false is returned.
    /// With an item given, a filled-in item never adds a row.
    /// </summary>
    bool ValidateItem(HistoryItem item = null)
    {
      bool bBlank = true;
      bool bGiven = true;
      if (historyItems == null)
        return false;
      if (historyItems.Count == 0)
      {
        AddHistoryItem(true); // create initial row
        return false;
      }
      if (item == null)
      {
        item = historyItems[historyItems.Count - 1];
        bGiven = false;
      }
      if (!string.IsNullOrEmpty(item.Tag))
        bBlank = false;
      else
      if (item.TagChangeDeadBand != 0.0d)
        bBlank = false;
      if (bBlank)
        return true;
      if (!bGiven)
        AddHistoryItem(true);
      return false;
    }

    /// <summary>
    /// Nothing is added while isFilling is set. A silent add records no undo memento and leaves the
    /// document's dirty flag unchanged. A normal add records the grid's index in gridItemList
    /// together with the new item.
    /// </summary>
    void AddHistoryItem (bool silent = false)
    {
      HistoryItem h;
      if (isFilling) return;
      h = new HistoryItem(Document);
      h.RegisterOnPropertyChanged(HandlePropertyChanged);
      h.RegisterOnPropertyChanging(OnPropertyChanging);
      historyItems.Add(h);
      if (dgHistoryItems != null && !silent)
        undoHistory.Do(new UndoCommands.InsertItemMemento (gridItemList.IndexOf (dgHistoryItems), h));
      if (!silent)
        document.IsDirty = true;
    }

    /// <summary>
    /// The picker's parent Grid carries the edited HistoryItem in its Tag. The picker's text is
    /// copied into the item only when it differs from the item's tag.
    /// </summary>
    void OnTagPickerKeyDown(object sender, KeyEventArgs e)
    {
      TagPicker tp;
      Grid gd;
      if (sender is TagPicker) tp = (sender as TagPicker);
      else return;
      if (tp.Parent is Grid) gd = tp.Parent as Grid;
      else return;
      if (gd.Tag is HistoryItem)
      {
        if (((HistoryItem)gd.Tag).Tag != tp.TPNameTag)
          ((HistoryItem)gd.Tag).Tag = tp.TPNameTag;
      }

    }
    void BeginCellEdit(DataGridCell c)
    {
      c.IsEditing = true;
      var contentPresenter = c.Content as ContentPresenter;
      if (contentPresenter != null)
      {
        // The template is applied and laid out first so the editing controls exist before the
        // visual tree is searched.
        contentPresenter.ApplyTemplate();
        contentPresenter.UpdateLayout();
        var tagPicker = WPFHelper.FindVisualChild<TagPicker>(contentPresenter);
        if (tagPicker != null)
        {
          var item = contentPresenter.DataContext as HistoryItem;
          if (item != null)
            tagPicker.NameTag = item.Tag;
          tagPicker.GetFocus();
          tagPicker.SelectAllText();
        }
        else
        {
          var textBox = WPFHelper.FindVisualChild<PhiTextBox>(contentPresenter);
          if (textBox != null)
          {
            textBox.Focus();
            textBox.SelectAll();
          }
        }
      }
      ignoreFocusLoss = true;
    }

    void EndCellEdit()
    {
      // Runs only after BeginCellEdit has set the flag. The cell is found from the current item's
      // row and the current column's display index.
      if (!ignoreFocusLoss) return;
      if (dgHistoryItems != null)
        if (dgHistoryItems.CurrentItem != null)
        {
          DataGridCell c = WPFHelpers.DataGridHelper.GetCell(dgHistoryItems, dgHistoryItems.Items.IndexOf(dgHistoryItems.CurrentItem as HistoryItem),
          dgHistoryItems.CurrentColumn.DisplayIndex);
          if (c != null)
          {
            c.IsEditing = false;
          }
        }
      ignoreFocusLoss = false;
    }
    public void UpdateData()
    {
      EndCellEdit();
      Keyboard.Focus(this); // data needs to be committed
    }
  }
}
