/*
 * Moves focus or the grid selection to the target of a HistoryEditorReference, shows a message
 * with a count worked out from the new rows, builds the document property container lazily, writes
 * a tag typed into an edited cell back to its row, and tears down subscriptions and owned objects
 * on disposal. Highlight tries the trigger picker, then the enable control, then a row index, then
 * a history ID, and stops at the first that applies. CommitEditedTag acts only while
 * ignoreFocusLoss is set and clears the flag once it has handled the cell. Dispose(bool) does its
 * work once, guarded by isDisposed.
 */
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors.Controls;
using HistoryEditor.Objects.Properties;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace HistoryEditor
{
    public partial class HistoryView: ScrollViewer
    {
        /// <summary>
        /// Plain storage for editorReference; neither accessor adds logic.
        /// </summary>
        public EditorReference LateHighlight
        {
            get { return editorReference; }
            set { editorReference = value; }
        }

        public void Highlight(EditorReference reference)
        {
            // Any other reference type, and null (for which the is test is false), is ignored.
            if (!(reference is HistoryEditorReference))
            {
                return;
            }

            HistoryEditorReference historyReference = reference as HistoryEditorReference;

            // The Info checks come first, so a reference whose Info is "Trigger" or "Enable" wins
            // even if it also carries a line or an ID.
            if (historyReference.Info.Equals("Trigger"))
            {
                // Sets logical focus in this view's focus scope, then selects the text and takes
                // keyboard focus so that typing replaces the current tag.
                System.Windows.Input.FocusManager.SetFocusedElement(this, m_oTagPickerTrigger.GetTextObj());
                m_oTagPickerTrigger.GetTextObj().SelectAll();
                m_oTagPickerTrigger.GetTextObj().Focus();
                return;
            }

            if (historyReference.Info.Equals("Enable"))
            {
                System.Windows.Input.FocusManager.SetFocusedElement(this, EnableControl.expContent() as WPFHelpers.Controls.PhiTextBox);
                EnableControl.FocusTagExpression();
                EnableControl.Focus();
                return;
            }

            // A Line of -1 means no row index was given, so the search falls through to matching
            // by Id.
            if (historyReference.Line != -1)
            {
                // An index past the end is ignored; with 3 items, a Line of 3 returns without
                // changing the selection.
                if (historyItems.Count <= historyReference.Line)
                {
                    return;
                }
                HistoryItem item = historyItems[historyReference.Line];
                dgHistoryItems.SelectedItem = item;
                dgHistoryItems.ScrollIntoView(item);
                return;
            }
            
            // Linear search that selects and scrolls to the first item whose HistoryID matches; if
            // none matches, the selection stays as it was. The finally block disposes the
            // enumerator as a foreach would.
            IEnumerator<HistoryItem> enumerator = HistoryItems.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    HistoryItem historyItem = enumerator.Current;
                    if (historyItem.HistoryID != historyReference.Id)
                    {
                        continue;
                    }
                    dgHistoryItems.SelectedItem = historyItem;
                    dgHistoryItems.ScrollIntoView(historyItem);
                    break;
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        private void ShowDatabaseLimitation(object sender, RoutedEventArgs e)
        {
            int num2 = historyItems.Count(h => h.IsNew);
            // For example, with 3 new items, a time-stamp type index of 2 and quality storage
            // checked: 1 + 1 + 2 * 3 = 8, which goes into the third message line.
            int num = 1 + (cbTsTypeIndex.SelectedIndex != 0 ? 1 : 0) + (!ckbStoreQuality.IsChecked.Value ? 1 : 2) * num2;
            CustomMessageBox.Show(StringTable.HistoryView_DatabaseLimitation + "\n" + StringTable.HistoryView_DatabaseLimitation1 + "\n" + String.Format(StringTable.HistoryView_DatabaseLimitation2, num) + "\n\n" + StringTable.HIstoryView_Data_Integrity + "\n" + StringTable.HIstoryView_Data_Integrity1, "", MessageBoxButton.OK);
        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            // Built from Document on the first call and cached, so later calls return the same
            // container.
            if (docProperty == null)
            {
                docProperty = new HistoryDocProperty(Document);
            }
            return docProperty;
        }

        private void ForwardRefresh(object sender, RoutedEventArgs e)
        {
            // Routed handler whose only job is to revalidate the tags.
            ValidateTags();
        }

        private void CommitEditedTag()
        {
            if (!ignoreFocusLoss)
            {
                return;
            }
            if (dgHistoryItems == null)
            {
                ignoreFocusLoss = false;
                return;
            }
            if (dgHistoryItems.CurrentItem == null)
            {
                ignoreFocusLoss = false;
                return;
            }
            // Finds the cell for the current row and the current column's display index.
            DataGridCell cell = WPFHelpers.DataGridHelper.GetCell(dgHistoryItems, dgHistoryItems.Items.IndexOf(dgHistoryItems.CurrentItem as HistoryItem), dgHistoryItems.CurrentColumn.DisplayIndex);

            if (cell == null)
            {
                ignoreFocusLoss = false;
                return;
            }

            ContentPresenter contentPresenter = cell.Content as ContentPresenter;
            if (contentPresenter != null)
            {
                // Forces the cell's template and layout to be built so that the visual-tree search
                // below can find the TagPicker.
                contentPresenter.ApplyTemplate();
                contentPresenter.UpdateLayout();

                TagPicker isVisible = WPFHelper.FindVisualChild<TagPicker>(contentPresenter);

                if (isVisible != null)
                {
                    HistoryItem historyItem = contentPresenter.DataContext as HistoryItem;

                    if (historyItem != null)
                    {
                        // Copies the picker's NameTag into the bound row item, which commits the
                        // typed tag.
                        historyItem.Tag = isVisible.NameTag;
                    }
                }
            }
            // Edit mode ends even when no picker or row item was found.
            cell.IsEditing = false;
            ignoreFocusLoss = false;
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Standard dispose pattern: managed cleanup runs, then finalization is skipped.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (undoHistory != null)
                {
                    undoHistory.Clear();
                    undoHistory = null;
                }
                if (gridItemList != null)
                {
                    gridItemList.Clear();
                    gridItemList = null;
                }
                if (this.document != null)
                {
                    this.document.UnregisterFillViewEvent(new HistoryDocument.FillView(this.OnDocumentChanged));
                    this.document.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnPropertyChanging));
                    this.document.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.HandlePropertyChanged));
                    // The default item's handlers are detached before it is disposed and cleared.
                    if (this.document.DefaultItem != null)
                    {
                        this.document.DefaultItem.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.HandlePropertyChanged));
                        this.document.DefaultItem.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnPropertyChanging));
                        this.document.DefaultItem.Dispose();
                        this.document.DefaultItem = null;
                    }

                    // These removals use new delegates for the same methods, which match the ones
                    // attached because delegate equality compares target and method. They run only
                    // when a document exists.
                    this.PreviewKeyDown -= new KeyEventHandler(HandleGridKeyDown);
                    this.PreviewMouseDown -= new MouseButtonEventHandler(this.OnHeaderMouseDown);
                    SelectDocPropertiesEvent -= new SelectDocPropertiesHandler(this.SelectOwningDock);

                    this.dgHistoryItems.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(this.HandleBeginningEdit);
                    this.dgHistoryItems.CellEditEnding -= new EventHandler<DataGridCellEditEndingEventArgs>(this.HandleCellEditEnding);
                    // The document is disposed only after all handlers tied to it have been
                    // removed.
                    this.document.Dispose();
                    this.document = null;
                }
                // Each row is detached, disposed and its slot nulled before the list itself is
                // cleared and released.
                for (int i = 0; i < this.historyItems.Count; i++)
                {
                    this.historyItems[i].UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.HandlePropertyChanged));
                    this.historyItems[i].UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnPropertyChanging));
                    this.historyItems[i].Dispose();
                    this.historyItems[i] = null;
                }
                this.historyItems.Clear();
                this.historyItems = null;
                // Removes this view's GetItemIndex from the registration kept on the HistoryItem
                // type.
                HistoryItem.UnregisterGetItemIndex(new HistoryItem.GetItemIndexHandler(this.GetItemIndex));
            }
            // Set even when disposing is false, so no later call repeats the cleanup.
            isDisposed = true;
        }

    }
}
