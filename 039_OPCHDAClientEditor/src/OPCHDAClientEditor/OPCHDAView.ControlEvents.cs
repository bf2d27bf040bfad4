/*
 * Event handlers and interface members for the OPC HDA item list, a WPF grid that hosts a Windows
 * Forms browse tree. Text boxes are mapped to the list items they edit, so a leaf picked in the
 * tree can be written into the right box before the browse session is closed and the connection
 * dropped. Number-of-values input goes through a validation resource that OnLoaded fetches and
 * wires to ValidateNumberOfValues. ApplyNumberOfValues reads that validation object, so it depends
 * on OnLoaded having run first.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using OPCDAClientEditor.Objects.Properties;
using OPCHDAClientEditor.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

#pragma warning disable CS1591

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        private void UpdateItemTextBox(object sender, RoutedEventArgs e)
        {
            // When the wrapper's Action text changes, the existing box-to-item map no longer
            // applies, so it is cleared before any new pairing is made.
            if (lastAction2 != wrapper.Action.ToString() && OPCHDAList.SelectedItem != null)
            {
                lastAction2 = wrapper.Action.ToString();
                itemTextBoxes.Clear();
            }

            e.Handled = true;

            // The selected item is paired with the box that raised the event, unless that item
            // already has a box.
            if (OPCHDAList.SelectedItem != null && !itemTextBoxes.ContainsKey((OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data))
            {
                itemTextBoxes.Add((OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data, (sender as PhiTextBox));
            }

            if (OPCHDAList.SelectedItem != null)
            {
                // The same box is also paired with the first unpaired item whose ItemHda equals
                // the box's text. Only one such item is added per event.
                foreach (DataWrapper<OPCHDAItemWrapper> item in OPCHDAList.Items)
                {
                    if (itemTextBoxes.ContainsKey(item.Data))
                    {
                        continue;
                    }
                    if (item.Data.ItemHda == (sender as PhiTextBox).Valor)
                    {
                        itemTextBoxes.Add(item.Data, (sender as PhiTextBox));
                        return;
                    }
                }
            }
        }

        private void OnHostUnloaded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The host is hidden before the browse session and the connection are released.
            if (sender is WindowsFormsHost)
            {
                (sender as WindowsFormsHost).Visibility = Visibility.Collapsed;
            }
            dllHelper.DisposeBrowse();
            dllHelper.Disconnect();
        }

        private void OnTreeNodeSelected(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Only leaf nodes, which have no children, count as a final pick. Picking a branch
            // node does nothing.
            if ((sender as System.Windows.Forms.TreeView).SelectedNode.FirstNode is null)
            {
                SelectionContext context = new SelectionContext();
                // The box is found through the map that UpdateItemTextBox fills for the selected
                // item. The node's Tag text becomes the box's value.
                context.textBox = itemTextBoxes[(OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data];
                context.textBox.Valor = (sender as System.Windows.Forms.TreeView).SelectedNode.Tag.ToString();
                itemHosts[(OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data].Visibility = Visibility.Collapsed;
                dllHelper.DisposeBrowse();
                dllHelper.Disconnect();

                // Focus is restored later through the dispatcher, after this Windows Forms event
                // has finished.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(context.FocusCaret));
            }
        }

        private void OnConnectionTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            bool connected = dllHelper.IsConnected();
            if (!connected)
            {
                // Connect reports success with a null or empty string. Any other text counts as a
                // failed connection, and in that case nothing is checked or logged.
                connected = string.IsNullOrEmpty(dllHelper.Connect(wrapper.RemotePC, wrapper.Server));
            }

            if (connected)
            {
                if (!dllHelper.CheckItemTypeImplemented(comboBox.SelectedValue))
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.LowMessage, new MessageData(StringTable.OPCHDAEditor_ItemTypeNotImplemented, Document.FullNameDocument));
                    return;
                }
            }
        }

        private static bool ValidateNumberOfValues(object sender, int? numberOfValues, ref string error, object value)
        {
            string tagName = "";

            tagName += "@";

            string fullTag = (string)value;

            if (fullTag.StartsWith(tagName))
            {
                fullTag = fullTag.Substring(1);
            }

            int arrayIndex = -1;

            // The brackets are only treated as an index when the last '[' comes after the last
            // '.'. If there is no '.', LastIndexOf returns -1, so any '[' qualifies.
            if (fullTag.Contains('[') && fullTag.LastIndexOf('[') > fullTag.LastIndexOf('.'))
            {
                // Splitting "Plant.Vec[3]" on '[' and ']' gives "Plant.Vec", "3" and "", so the
                // second-to-last piece holds the index.
                int ii = fullTag.Split(new char[] { '[', ']' }).Length - 2;
                if (ii >= 0)
                    int.TryParse(fullTag.Split(new char[] { '[', ']' })[ii], out arrayIndex);

                fullTag = fullTag.Remove(fullTag.LastIndexOf('['));
            }

            GeneralTagEnumerator tagEnum = new GeneralTagEnumerator("@" + fullTag);

            TagManager mgr = null;

            if (tagEnum.MoveNext())
            {
                mgr = TagManager.GetManagerFromTagName(tagEnum.Current.MainTag);
                if (mgr == null && numberOfValues < 1)
                {
                    error = StringTable.Communication_NumberOfValuesError;
                    tagEnum.Dispose();
                    tagEnum = null;
                    return false;
                }
            }
            tagEnum.Dispose();
            tagEnum = null;

            // An unresolvable tag fails whether or not the enumerator yielded anything.
            if (mgr == null)
            {
                error = StringTable.Communication_NumberOfValuesError;
                return false;
            }

            object tag = mgr.GetTagByFullName(fullTag);

            Vector1Dim vdim = null;

            int size = 0;
            // A scalar tag holds one value. A dynamic vector passes with any count. Any other tag
            // type fails without setting an error message.
            if (tag is ITag)
            {
                size = 1;
            }
            else if (tag is Vector1Dim)
            {
                vdim = tag as Vector1Dim;

                if (vdim is DynamicVector)
                {
                    return true;
                }

                size = vdim.Size1.ValueInt;
            }
            else
            {
                return false;
            }
            // An index of 0, or one that is missing or does not parse, means counting starts at
            // the first element.
            int index = arrayIndex > 0 ? arrayIndex : 0;
            bool isOk = numberOfValues > 0 && index + numberOfValues <= size;
            if (!isOk)
            {
                error = StringTable.Communication_NumberOfValuesError;
            }
            return isOk;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The validation object is stored even when no item is selected, because
            // ApplyNumberOfValues reads it later.
            hdaValidation = this.FindResource("hdaValidation") as HDANumberOfValuesValidation;

            if (OPCHDAList.SelectedItem is null)
            {
                return;
            }

            hdaValidation.TagName = (OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data.Tag;

            hdaValidation.AcceptNumberOfValuesEvent += new HDANumberOfValuesValidation.AcceptNumberOfValuesHandler(ValidateNumberOfValues);

            PhiTextBox view = sender as PhiTextBox;
            // The box shows the item's stored count, and edits to it are then checked by
            // ValidateNumberOfValues.
            int numberOfValues = (OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data.NumValues;
            view.Valor = numberOfValues.ToString();
        }

        private void ApplyNumberOfValues(object arg)
        {
            // The item is only changed when the validator accepted the entered value.
            if (hdaValidation.AcceptValue)
            {
                (OPCHDAList.SelectedItem as DataWrapper<OPCHDAItemWrapper>).Data.NumValues = (int)hdaValidation.Value;
            }
        }

        private void OnNumberOfValuesError(object sender, ValidationErrorEventArgs e)
        {

            string tooltipValue;
            tooltipValue = (sender as PhiTextBox).Valor;
            int value;
            // Text that does not parse as an integer gets the invalid-integer tooltip. Null text,
            // or a well-formed integer that is out of range, gets the number-of-values tooltip
            // instead.
            if (tooltipValue != null)
            {
                if (!(int.TryParse(tooltipValue.ToString(), out value)))
                {
                    (sender as PhiTextBox).ToolTip = string.Format(StringTable.IntegerValidationRules_InvalidInteger, "NumberOfValues");
                    e.Handled = true;
                    return;
                }
            }

            (sender as PhiTextBox).ToolTip = StringTable.Communication_NumberOfValuesError;
            e.Handled = true;
            return;
        }

        #region IView Members
        public void OnSelected() { }

        /// <summary>
        /// The property container is created on the first call and the same instance is returned
        /// after that.
        /// </summary>
        public IPropertyContainer getPropertyForDoc()
        {
            if (docProperty == null)
                docProperty = new OPCHDADocProperty(Document as OPCHDADocument);

            return docProperty;
        }

        public event MouseButtonEventHandler Selected
        {
            // The accessors are empty, so handlers added to Selected are dropped and never raised.
            add { }
            remove { }
        }
        #endregion

        /// <summary>
        /// Moves the clone onto the indexed entry that belongs to src. The position of src in
        /// itemList is used to find a matching slot in indexedItems, and the clone then takes that
        /// slot's index and becomes its Wrapper. If src is not in the list, or no slot matches,
        /// nothing is changed.
        /// </summary>
        private void HandleCloneHdaItem(OPCHDAItemWrapper tag, object src)
        {
            if (tag == null || src == null)
                throw new ArgumentException();

            IndexMatcher matcher = new IndexMatcher();
            matcher.index = itemList.IndexOf(src);
            if (matcher.index >= 0)
            {
                int i = indexedItems.FindIndex(matcher.MatchesIndex);
                if (i >= 0 && indexedItems[i] != null)
                {
                    tag.Index = i;
                    indexedItems[i].Wrapper = tag;
                }
            }
            // The handler removes itself so that each subscription handles only one clone.
            tag.OnCloneHDAItem -= HandleCloneHdaItem;
        }
    }
}
