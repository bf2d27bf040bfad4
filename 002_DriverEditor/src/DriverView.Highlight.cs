/*
 * Moves focus or row selection in the driver view to whatever an editor reference points at, and
 * exposes the Saved and Selected events. Highlight first matches keywords in the reference info to
 * focus one of the trigger, status or enable fields; otherwise it searches the tags grid for a row
 * whose tag matches and selects it. Tag editor references first clear any selected cells through
 * DeselectGridCells, then run the same row search by name. OnSelected raises Selected with a
 * lazily built property container for the document.
 */
namespace DriverEditor
{
    using Editors;
    using Kernel.Helpers.Drivers;
    using Kernel.Messages;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFHelpers.Collections;
    using WPFHelpers.Controls;
    using WPFHelpers.MockHelper;

    public partial class DriverView : INotifyPropertyChanged, ICommunicationView
    {
        public void Highlight(EditorReference reference)
        {
            // When the tags grid cannot be found, the method returns before any branch runs, so
            // even the field-focus cases do nothing.
            DataGridFix? grid = GetTagsGrid();

            if (grid == null)
                return;

            //Get Index
            int i = -1;

            if (reference is DriverEditorReference)
            {
                // The checks are substring tests, so their order matters: "StatusRead" and
                // "StatusWrite" both contain "Status", so the plain Status check must come after
                // them. For example, info containing "StatusWrite" reaches the tpStatusWrite
                // branch and never the tpStatus one.
                if (reference.GetReferenceInfo().Contains("Enable"))
                {
                    // Sets the logical focus inside this view's focus scope to the expression text
                    // box, then asks the control to focus its tag expression.
                    FocusManager.SetFocusedElement(this, (PhiTextBox)BControl.expContent());
                    BControl.FocusTagExpression();
                }
                else if (reference.GetReferenceInfo().Contains("TriggerRead"))
                {
                    // Focusing and then selecting all text lets the user overwrite the whole tag
                    // name at once.
                    TagPickerTriggerRead.GetTextObj().Focus();
                    TagPickerTriggerRead.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo().Contains("TriggerWrite"))
                {
                    TagPickerTriggerWrite.GetTextObj().Focus();
                    TagPickerTriggerWrite.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo().Contains("StatusRead"))
                {
                    tpStatusRead.GetTextObj().Focus();
                    tpStatusRead.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo().Contains("StatusWrite"))
                {
                    tpStatusWrite.GetTextObj().Focus();
                    tpStatusWrite.GetTextObj().SelectAll();
                }
                else if (reference.GetReferenceInfo().Contains("Status"))
                {
                    tpStatus.GetTextObj().Focus();
                    tpStatus.GetTextObj().SelectAll();
                }
                else
                {
                    // x counts rows as the scan goes, and the first row whose tag matches wins. If
                    // the third row matches, i becomes 2; if nothing matches, i stays -1.
                    int x = 0;

                    foreach (IDriverItem item in grid.Items)
                    {
                        if (item.Tag == ((DriverEditorReference)reference).Tag)
                        {
                            i = x;
                            break;
                        }
                        x++;
                    }
                }
            }
            else if (reference is TagEditorReference)
            {
                // Previously selected cells are cleared first, so the grid is not left with stale
                // cell selections next to the row chosen below.
                if (grid.SelectedCells.Count > 0)
                    DeselectGridCells();

                int x = 0;

                foreach (IDriverItem item in grid.Items)
                {
                    if (item.Tag == ((TagEditorReference)reference).m_sName)
                    {
                        i = x;
                        break;
                    }
                    x++;
                }
            }

            // When there is no match, or the reference is neither of the two handled types, i
            // stays -1 and the current selection is left alone.
            if (i > -1)
                grid.SelectedIndex = i;
        }

        /// <summary>
        /// For each selected cell, finds the generated row and its cell and unselects that cell.
        /// Cells in collapsed columns are skipped, and so are cells whose row or cell cannot be
        /// resolved.
        /// </summary>
        private void DeselectGridCells()
        {
            DataGridFix? dataGridControl = GetTagsGrid();

            if (dataGridControl == null)
                return;

            foreach (DataGridCellInfo dataGridCellInfo in dataGridControl.SelectedCells)
            {
                if (dataGridCellInfo.Column.Visibility == Visibility.Collapsed)
                    continue;

                // ContainerFromItem returns null for rows that have no generated container, for
                // example rows virtualized off screen.
                DataGridRow? rowContainer = (DataGridRow?)dataGridControl.ItemContainerGenerator.ContainerFromItem(dataGridCellInfo.Item);

                if (rowContainer == null)
                    continue;

                int rowIndex = GetRowIndex(rowContainer);

                // The row index and the column's display index, not its position in the Columns
                // collection, locate the visual cell.
                DataGridCell? cell = Mock.GetCell(dataGridControl, rowIndex, dataGridCellInfo.Column.DisplayIndex);

                if (cell == null)
                    continue;

                cell.IsSelected = false;
            }
        }

        #region Events

        /// <summary>
        /// Adds and removes handlers without a lock. Each attempt reads the stored delegate, builds
        /// the new combination and swaps it in only if the field is unchanged; if another thread
        /// changed it, the loop retries with the newer value. Handlers are stored in loadedHandler.
        /// </summary>
        public event EventHandler Saved
        {
            add
            {
                EventHandler? initialHandler;
                EventHandler? computedHandler = loadedHandler;

                do
                {
                    initialHandler = computedHandler;
                    EventHandler? newHandler = (EventHandler?)Delegate.Combine(initialHandler, value);
                    computedHandler = System.Threading.Interlocked.CompareExchange(ref loadedHandler, newHandler, initialHandler);
                } while (computedHandler != initialHandler);
            }
            remove
            {
                EventHandler? initialHandler;
                EventHandler? computedHandler = loadedHandler;

                do
                {
                    initialHandler = computedHandler;
                    EventHandler? newHandler = (EventHandler?)Delegate.Remove(initialHandler, value);
                    computedHandler = System.Threading.Interlocked.CompareExchange(ref loadedHandler, newHandler, initialHandler);
                } while (computedHandler != initialHandler);
            }
        }

        #endregion Events

        #region ICommunicationView Implementation

        /// <summary>
        /// Only stores the reference; nothing is highlighted when it is set.
        /// </summary>
        public EditorReference? LateHighlight
        {
            get => editorReference;
            set => editorReference = value;
        }

        #endregion ICommunicationView Implementation

        #region ISelectable Implementation

        public void OnSelected()
        {
            // The document's property container is the sender and the event args are null. With no
            // subscribers, nothing happens.
            mouseButtonHandler?.Invoke(getPropertyForDoc(), null);
        }

        public void OnSelected(BoolEventArgs e)
        {
        }

        #region Properties

        /// <summary>
        /// Built on the first call and cached afterwards. The cast throws if Document is not a
        /// DriverDocument.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (documentProperty == null)
            {
                documentProperty = new Objects.Properties.DriverDocProperty((DriverDocument)Document);
            }

            return documentProperty;
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Uses the same compare-exchange retry loop as Saved, storing its handlers in
        /// mouseButtonHandler.
        /// </summary>
        public event MouseButtonEventHandler Selected
        {
            add
            {
                MouseButtonEventHandler? initialHandler;
                MouseButtonEventHandler? computedHandler = mouseButtonHandler;

                do
                {
                    initialHandler = computedHandler;
                    MouseButtonEventHandler? newHandler = (MouseButtonEventHandler?)Delegate.Combine(initialHandler, value);
                    computedHandler = System.Threading.Interlocked.CompareExchange(ref mouseButtonHandler, newHandler, initialHandler);
                } while (computedHandler != initialHandler);
            }
            remove
            {
                MouseButtonEventHandler? initialHandler;
                MouseButtonEventHandler? computedHandler = mouseButtonHandler;

                do
                {
                    initialHandler = computedHandler;
                    MouseButtonEventHandler? newHandler = (MouseButtonEventHandler?)Delegate.Remove(initialHandler, value);
                    computedHandler = System.Threading.Interlocked.CompareExchange(ref mouseButtonHandler, newHandler, initialHandler);
                } while (computedHandler != initialHandler);
            }
        }

        #endregion Events

        #endregion ISelectable Implementation
    }
}
