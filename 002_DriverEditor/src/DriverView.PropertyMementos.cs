/*
 * Routes property-change notifications from the driver document to the view's reactions.
 * Read-related names go to PublishReadSettings, write-related names to PublishWriteSettings, and
 * "Status" goes to PublishStatus. IP, Port, Timeout, Enable, SubscribeItems and ReadOnlyOnScreen
 * each record an undo memento holding the document's value at the moment of the notification.
 * BeginCellEdit separately puts a tags-grid cell into edit mode and focuses whichever editor
 * control its template produced.
 */
using Editors;
using Kernel.Helpers.Drivers;
using Memento;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using WPFHelpers.MockHelper;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Control = System.Windows.Controls.Control;
using WPFHelpers.Controls;
using ExpressionMemento = ExpressionMementos.ExpressionMemento;
using IpMemento = IpMementos.IpMemento;
using PortMemento = PortMementos.PortMemento;
using TimeoutMemento = TimeoutMementos.TimeoutMemento;
using SubscribeItemsMemento = SubscribeItemsMementos.SubscribeItemsMemento;
using ReadOnlyOnScreenMemento = ReadOnlyOnScreenMementos.ReadOnlyOnScreenMemento;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ICommunicationView
    {
        #region Events

        /// <summary>
        /// Names are matched exactly and case-sensitively, and the first match returns. A name not
        /// listed here, or a null PropertyName in every branch except the "FirstReadDelay" test,
        /// leads to no action.
        /// </summary>
        private void HandleDriverPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            #region Event

            if (e.PropertyName.Equals("StatusRead"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("IsFirstReadDelayed"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName == "FirstReadDelay")
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("IsRefreshTimeRead"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("RefreshTime"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("TriggerRead"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("IsTagChanged"))
            {
                PublishWriteSettings();
                return;
            }
            if (e.PropertyName.Equals("StatusWrite"))
            {
                PublishWriteSettings();
                return;
            }
            if (e.PropertyName.Equals("TriggerWrite"))
            {
                PublishWriteSettings();
                return;
            }
            if (e.PropertyName.Equals("IsTriggerWrite"))
            {
                PublishWriteSettings();
                return;
            }
            // This name has its own handler and does not republish the write settings here.
            if (e.PropertyName.Equals("WriteOnTagChangedInBlock"))
            {
                HandleWriteOnTagChangedInBlockChanged();
                return;
            }
            if (e.PropertyName.Equals("IsTriggerRead"))
            {
                PublishReadSettings();
                return;
            }
            if (e.PropertyName.Equals("Status"))
            {
                PublishStatus();
                return;
            }           
            // Each of the following branches only records the document's value for undo and does
            // not publish anything.
            if (e.PropertyName.Equals("IP"))
            {
                PushIpMemento();
                return;
            }
            if (e.PropertyName.Equals("Port"))
            {
                PushPortMemento();
                return;
            }
            if (e.PropertyName.Equals("Timeout"))
            {
                PushTimeoutMemento();
                return;
            }
            if (e.PropertyName.Equals("Enable"))
            {
                PushEnableMemento();
                return;
            }
            if (e.PropertyName.Equals("SubscribeItems"))
            {
                PushSubscribeItemsMemento();
                return;
            }
            if (e.PropertyName.Equals("ReadOnlyOnScreen"))
            {
                PushReadOnlyOnScreenMemento();
                return;
            }
            #endregion
        }

        #region Selections

        /// <summary>
        /// The method makes the given cell the grid's only selected cell, switches it to editing
        /// and then prepares the editor found in its template. When bEdit is true the existing text
        /// is selected; otherwise the caret is placed after the last character. A non-null text
        /// replaces the editor's contents first.
        /// </summary>
        private void BeginCellEdit(DataGridCell cell, bool bEdit, string text)
        {
            DataGridCellInfo info = new DataGridCellInfo(cell);

            var grid = GetTagsGrid();
            if (grid != null)
            {
                grid.SelectedCells.Clear();
                grid.SelectedCells.Add(info);
            }
            // Editing mode must be set before the template is searched, because the editing
            // template supplies the editor control.
            cell.IsEditing = true;

            if (cell.Content is ContentPresenter presenter)
            {
                // Applying the template and updating layout right away creates the visual children
                // now, so FindVisualChild can locate the editor in the same call.
                presenter.ApplyTemplate();
                presenter.UpdateLayout();

                FrameworkElement template = Mock.FindVisualChild<FrameworkElement>(presenter);
                // A disabled editor is left unfocused and unchanged, although the cell stays in
                // editing mode.
                if (template != null && template.IsEnabled)
                {
                    // PhiTextBox is tested before the generic TextBox branch, so its branch takes
                    // precedence when it matches.
                    if (template is PhiTextBox pBox)
                    {
                        if (presenter.DataContext is IDriverItem)
                        {
                            pBox.Tag = (presenter.DataContext as IDriverItem).Tag;
                        }
                        if (text != null)
                        {
                            pBox.Text = text;
                        }
                        if (bEdit) pBox.SelectAll();
                        else pBox.CaretIndex = pBox.Text?.Length ?? 0;
                        pBox.Focus();
                    }
                    else if (template is TextBox box)
                    {
                        if (presenter.DataContext is IDriverItem)
                        {
                            box.Tag = (presenter.DataContext as IDriverItem).Tag;
                        }
                        if (text != null)
                        {
                            box.Text = text;
                        }
                        if (bEdit) box.SelectAll();
                        else box.CaretIndex = box.Text?.Length ?? 0;
                        box.Focus();
                    }
                    else if (template is ComboBox comboBox)
                    {
                        comboBox.IsDropDownOpen = true;
                    }
                    else if (template is Editors.Controls.TagPicker picker)
                    {
                        if (presenter.DataContext is IDriverItem)
                        {
                            picker.NameTag = (presenter.DataContext as IDriverItem).Tag;
                        }
                        if (text != null)
                        {
                            // "numpad" is removed wherever it occurs, and a two-character value
                            // made of 'd' and one digit loses the 'd'. For example, "numpad7"
                            // becomes "7" and "d5" becomes "5", while "d12" stays unchanged
                            // because its length is 3.
                            text = text.Replace("numpad", "");
                            if (text.Length == 2 && text[0] == 'd' && int.TryParse(text[1].ToString(), out _))
                            {
                                text = text.Substring(1);
                            }
                            picker.SetText(0, text);
                        }
                        if (bEdit) picker.SelectAllText();
                        else picker.CaretIndex = picker.GetText()?.Length ?? 0;
                        picker.GetFocus();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Undo Redo

        #region Memento Functions

        /// <summary>
        /// A memento is recorded only while the history is not reporting an undo or redo in
        /// progress. This keeps property changes caused by replaying history from adding new
        /// entries.
        /// </summary>
        void PushToUndo(IMemento<ArrayList> mem)
        {
            if (!undoHistory.InUndoRedo)
            {
                undoHistory.Do(mem);
            }
        }
        void PushEnableMemento()
        {
            #region Event
            // A null cache gives index 0. ArrayList.IndexOf returns -1 when BControl is absent,
            // and that -1 is passed on unchanged. Unlike the other mementos, this one is keyed by
            // BControl rather than Document and uses an ExpressionMemento.
            int indexOfPermitList = arrayListCache?.IndexOf(BControl) ?? 0;
            string valueToAdd = m_oDocument.Enable;
            var mem = new ExpressionMemento(indexOfPermitList, valueToAdd);

            #endregion
            PushToUndo(mem);
        }
        void PushIpMemento()
        {
            #region Event
            // The memento stores the document's position in the cache, or 0 if the cache is null,
            // together with the current IP value.
            var mem = new IpMemento((arrayListCache?.IndexOf(Document) ?? 0), m_oDocument.IP);
            #endregion

            PushToUndo(mem);
        }
        void PushPortMemento()
        {
            #region Event
            var mem = new PortMemento((arrayListCache?.IndexOf(Document) ?? 0), m_oDocument.Port);
            #endregion
            PushToUndo(mem);
        }
        void PushTimeoutMemento()
        {
            #region Event
            var mem = new TimeoutMemento((arrayListCache?.IndexOf(Document) ?? 0), m_oDocument.Timeout);
            #endregion
            PushToUndo(mem);
        }

        public void PushSubscribeItemsMemento()
        {
            #region Event

            // Only this memento is skipped entirely when there is no cache; the other Push methods
            // fall back to index 0.
            if (arrayListCache == null)
            {
                return;
            }

            var mem = new SubscribeItemsMemento(arrayListCache.IndexOf(Document), m_oDocument.SubscribeItems);
            #endregion
            PushToUndo(mem);
        }
        public void PushReadOnlyOnScreenMemento()
        {
            #region Event
            var mem = new ReadOnlyOnScreenMemento((arrayListCache?.IndexOf(Document) ?? 0), m_oDocument.ReadOnlyOnScreen);
            #endregion
            PushToUndo(mem);
        }

     #endregion
        #endregion
    }
}
