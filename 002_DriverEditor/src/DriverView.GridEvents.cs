/*
 * Handles the grid and dock events of the driver view. Collection changes record each added or
 * removed driver item and pass it to SetPropertiesForItemRecursive. Selecting a single cell or
 * starting an edit finds that cell in the tags grid and opens it through BeginCellEdit. Ending an
 * edit is cancelled while the cell's TagPicker reports an error. A mouse press activates the
 * enclosing dock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Kernel;
using Kernel.Helpers.Drivers;

using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using System.ComponentModel.Design;
using Editors.Controls;
using DriverEditor.DockableWindows;

namespace DriverEditor
{
    public partial class DriverView :
        ScrollViewer,
        Editors.IView,
        Editors.ISelectable,
        IDisposable,
        Editors.ICommunicationView,
        INotifyPropertyChanged
    {
        #region Public members
        public FrameworkElement Container
        {
            get { return this; }
        }

        /// <summary>
        /// Документ, который открыт
        /// </summary>
        public Editors.IDocument Document
        {
            get { return m_oDocument; }
            // The value is cast with "as", so any document that is not a DriverDocument is stored
            // as null.
            set { m_oDocument = value as DriverDocument; }
        }

        /// <summary>
        /// Only moves keyboard focus to the view; no data is reloaded here.
        /// </summary>
        public void UpdateData()
        {
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Only Add and Remove are handled; Replace, Move and Reset leave addedItems and
        /// removedItems unchanged.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (IDriverItem oItem in e.NewItems)
                {
                    addedItems.Add(oItem);
                    SetPropertiesForItemRecursive(oItem);
                }
            }
            else
                if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (IDriverItem oItem in e.OldItems)
                {
                    removedItems.Add(oItem);
                    SetPropertiesForItemRecursive(oItem);
                }
        }

        #region Поддержка подсветки при вставке драйвера L-базы

        private void dgDebugLog_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGridFix oGrid = GetTagsGrid();
            if (oGrid == null)
                return;
            // The cell is found again by row index and display index so that BeginCellEdit
            // receives the visual DataGridCell rather than the item.
            int index = FindItemRowIndex(oGrid, e.Row.Item as IDriverItem);
            DataGridCell el = WPFHelpers.MockHelper.Mock.GetCell(oGrid, index, e.Column.DisplayIndex);
            if (el != null)
                BeginCellEdit(el, true, null);
        }

        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridFix oGrid = GetTagsGrid();
            if (oGrid == null)
                return;
            // The cell is looked up from selectedItem, not from e.Row, so the check applies to the
            // cell of the currently selected item.
            DataGridCell prevCell = WPFHelpers.MockHelper.Mock.GetCell(oGrid, oGrid.Items.IndexOf(this.selectedItem), e.Column.DisplayIndex);
            if (prevCell == null) return;
            ContentPresenter cp = prevCell.Content as ContentPresenter;
            TagPicker tPick = WPFHelper.FindVisualChild<TagPicker>(cp);
            if (!(e.Row.Item is IDriverItem)) return;
            if (tPick == null)
            {
                return;
            }
            // An empty error message lets the edit finish normally.
            if (string.IsNullOrEmpty(tPick.ErrorMessage))
            {
                return;
            }
            // With an error, the cell is put back into edit mode and its template and layout are
            // refreshed. Setting e.Cancel keeps the grid from committing, so the user stays in the
            // cell until the TagPicker error clears.
            prevCell.IsEditing = true;
            cp.ApplyTemplate();
            cp.UpdateLayout();
            e.Cancel = true;
        }

        #endregion

        #endregion

        #region Внутренние члены

        #region Обработка ввода

        //Необходимо для активирования документа даже при клике по нему
        private void OnDockMouseDownActivate(object sender, MouseButtonEventArgs e)
        {
            // The view may sit directly in a DriverDock or inside a Grid whose parent is the dock;
            // both layouts are checked.
            DriverDock dock = Parent is Grid ? (Parent as Grid).Parent as DriverDock : Parent as DriverDock;
            if (dock == null)
                return;
            dock.Activate();
            dock.Manager.SelectDocument(dock);
            // The callback is optional and runs only after the dock has been selected.
            if (selectDocPropertiesHandler != null)
            {
                selectDocPropertiesHandler();
            }
        }

        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // isEditingCell is set around the BeginCellEdit call below, so selection changes
            // raised during that call return here at once.
            if (isEditingCell)
            {
                return;
            }
            // Multi-cell selections and pure deselections (zero added cells) do not start an edit.
            if (e.AddedCells == null || e.AddedCells.Count != 1)
            {
                return;
            }
            DataGridCellInfo info = e.AddedCells[0];
            if (info.Column == null)
            {
                return;
            }
            DataGridFix oGrid = GetTagsGrid();
            int index = FindItemRowIndex(oGrid, (IDriverItem)info.Item);
            DataGridCell prevCell;
            prevCell = WPFHelpers.MockHelper.Mock.GetCell(oGrid, index, info.Column.DisplayIndex);
            if(prevCell==null)
            {
                return;
            }
            // A cell already in edit mode is left alone, so a second BeginCellEdit is not started.
            if (prevCell.IsEditing)
            {
                return;
            }
            isEditingCell = true;
            BeginCellEdit(prevCell, true, null);
            isEditingCell = false;
        }
        #endregion

        private void LoadDocument(DriverDocument document)
        {
            // Only the document's full name is passed on; InitializeGrid builds the grid from it.
            InitializeGrid(document.FullNameDocument);
        }

        #endregion
    }
}
