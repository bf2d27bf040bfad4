/*
 * Keeps the per-row drop-down lists of the driver tag grid in step with the choices made in other
 * combo boxes. LoadOptions builds the option dictionaries from XML. ToggleComboBoxSource adds or
 * removes a row's own copy of the lists. AttachComboBoxHandlers hooks the template combo boxes so
 * that OnComboBoxSelectionChanged can swap a row's dependent list when a selection changes. The
 * remaining helpers refresh the grid or drop rows when the document changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using Editors;
using Kernel.Helpers.Drivers;
using static DriverEditor.Helpers.XmlHelper;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region Events

        private void OnPropertyChanged(string propertyName = "")
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null dereference.
            var handler = propertyChangedHandler;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Methods

        private void AttachComboBoxHandlers()
        {
            // Every column must be a DataGridTemplateColumn, because the cast throws for any other
            // column type.
            foreach (var oItem in gridTags.Columns)
            {
                var oColumn = (DataGridTemplateColumn)oItem;
                if (oColumn.CellTemplate == null)
                    continue;

                if (oColumn.CellTemplate.VisualTree == null)
                    continue;

                if (oColumn.CellTemplate.VisualTree.Type.Name != "ComboBox")
                    continue;

                // The handler is added to the template's factory rather than to a live control, so
                // each combo box later generated from that template receives it.
                oColumn.CellTemplate.VisualTree.AddHandler(Selector.SelectionChangedEvent,
                    new SelectionChangedEventHandler(OnComboBoxSelectionChanged));
            }
        }

        private void LoadOptions(XmlDocument xmlDocument)
        {
            #region Initialize dictionaries
            // All three dictionaries are replaced on each load. ComboBoxesItemsSource starts empty
            // and gets entries per item only through ToggleComboBoxSource.
            virtualCollectionContents = new Dictionary<string, List<string>>();

            tagOptions = new Dictionary<string, Dictionary<string, List<string>>>();

            ComboBoxesItemsSource = new Dictionary<IDriverItem, Dictionary<string, List<string>>>();
            #endregion

            LoadComboBoxItems(xmlDocument, ref virtualCollectionContents, ref tagOptions);
        }

        //Just get the selected item from the selected combobox and from the correct row
        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tagOptions == null)
                return;

            ComboBox comboBox = (ComboBox)sender;

            foreach (var oItem in gridTags.Columns)
            {
                var oColumn = (DataGridTemplateColumn)oItem;
                if (oColumn.CellTemplate == null)
                    continue;

                if (oColumn.CellTemplate.VisualTree == null)
                    continue;

                if (oColumn.CellTemplate.VisualTree.Type.Name != "ComboBox")
                    continue;

                // LoadContent creates a fresh ComboBox instance from the template, which is only
                // used to read its Tag and Name.
                var oComboBoxOnTemplate = (ComboBox)oColumn.CellTemplate.LoadContent();

                var myResKey = oComboBoxOnTemplate.GetValue(TagProperty);

                if (myResKey == null)
                    continue;

                // A column matches when its template combo box's Tag equals the Name of the combo
                // box that raised the event.
                if (!(myResKey.ToString() == comboBox.Name))
                    continue;

                if (comboBox.SelectedItem == null)
                    continue;

                #region On datagrid, for a certain Iitem, get the corresponding combobox and update the correct key, value pair.
                Dictionary<IDriverItem, Dictionary<string, List<string>>> temp = new Dictionary<IDriverItem, Dictionary<string, List<string>>>(ComboBoxesItemsSource);

                // Given a Tag "Mode" and the selected item "Fast", the row's entry keyed by the
                // template combo box's Name becomes tagOptions["Mode"]["Fast"]. The row comes from
                // the sender's DataContext.
                temp[comboBox.DataContext as IDriverItem][oComboBoxOnTemplate.Name] = tagOptions[myResKey.ToString()][comboBox.SelectedItem.ToString()];

                // Assigning a new outer dictionary gives the property setter a different reference
                // than the one it held before.
                ComboBoxesItemsSource = temp;
                #endregion
            }
        }

        private void ToggleComboBoxSource(IDriverItem driverItem)
        {
            if (comboBoxesItemsSource == null)
                return;

            if (virtualCollectionContents == null)
                return;

            // Calling this a second time for the same item removes its entry. A new entry starts
            // as a shallow copy of virtualCollectionContents, so its lists are shared with that dictionary.
            if (comboBoxesItemsSource.ContainsKey(driverItem))
                comboBoxesItemsSource.Remove(driverItem);
            else
                comboBoxesItemsSource.Add(driverItem, new Dictionary<string, List<string>>(virtualCollectionContents));
        }

        private void RefreshGrid2()
        {
            if (m_oDocument == null)
                return;

            // A grid rebuild is skipped while the document has unsaved changes, so it does not
            // overwrite edits in progress.
            if (m_oDocument.IsDirty)
                return;

            InitializeGrid(m_oDocument.FullNameDocument);
        }

        private void RemoveItemsByTag(string tag, string documentName)
        {
            if (Document == null)
                return;

            // Rows are removed only when the change comes from some other document than the one
            // shown.
            if (documentName == Document.FullNameDocument)
                return;

            int foundIndex = -1;
            int index = 0;
            foreach (var item in driverItems2)
            {
                // The comparison ignores case, so "temp" matches "TEMP", and only the first
                // matching row is removed.
                if (item.Tag.ToUpper() == tag.ToUpper())
                {
                    foundIndex = index;
                    break;
                }
                index++;
            }

            if (foundIndex < 0)
                return;

            driverItems2.RemoveAt(foundIndex);
        }

        private void ScheduleRefresh(string propertyName)
        {
            // BeginInvoke queues InitializeFromDocument on the UI thread and returns before it
            // runs.
            Dispatcher.BeginInvoke(new Action(InitializeFromDocument), Array.Empty<object>());
        }

        #endregion
    }
}
