/*
 * Applies the pending tag actions in itemActions to the communication settings, in the reverse of
 * the order they are enumerated. Removals go to RemoveComm, tags already configured on another
 * server are collected as errors, and all others go to UpdateComm. If any errors were collected, a
 * modal dialog lists them. When the user confirms it, each operation in the notification list
 * either deletes the matching row from the grid and the document's item list, or applies
 * UpdateComm anyway.
 */
using System.Linq;

namespace OPCHDAClientEditor {
    public partial class OPCHDAView : System.Windows.Controls.Grid, Editors.IView, Editors.ISelectable, System.IDisposable, Editors.ICommunicationView, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        public void UpdateCommTags() {
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties, Editors.Controls.TGAction>> orderedTags = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties, Editors.Controls.TGAction>>();
            System.Collections.Generic.Dictionary<OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties, Editors.Controls.TagsListErrorItem> errorItems = new System.Collections.Generic.Dictionary<OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties, Editors.Controls.TagsListErrorItem>();
            foreach (var action in this.itemActions) {
                // Inserting each entry at index 0 reverses the order, so actions A, B, C are
                // processed as C, B, A.
                orderedTags.Insert(0, action);
            }
            foreach (var item in orderedTags) {
                // Remove actions are handled before the null check, so only non-remove actions
                // with a null key are skipped.
                if (item.Value == Editors.Controls.TGAction.Remove) {
                    this.RemoveComm(item.Key);
                } else if (item.Key == null) {
                    continue;
                } else if (this.IsTagConfigured(item.Key)) {
                    Editors.Controls.TagsListErrorItem errorItem = new Editors.Controls.TagsListErrorItem();
                    errorItem.Tag = new Editors.Controls.TagsListItem() {
                        Tag = item.Key.Tag
                    };
                    errorItem.Message = string.Format(ConfigSuite.Internationalization.StringTable.TagsGrid_CommConfiguredAnotherServer, item.Key.Tag);
                    // Keys must be distinct here, because Dictionary.Add throws if the same item
                    // key is collected twice.
                    errorItems.Add(item.Key, errorItem);
                } else {
                    this.UpdateComm(item.Key);
                }
            }
            if (errorItems.Count > 0) {
                // The dialog receives only the error items; the item keys stay in errorItems for
                // mapping results back.
                Editors.Controls.TagsGridErrors errors = new Editors.Controls.TagsGridErrors(errorItems.Values.ToList());
                errors.Owner = System.Windows.Application.Current.MainWindow;
                errors.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                bool? result = errors.ShowDialog();
                // A false or null dialog result skips every follow-up operation, though the errors
                // are still cleared below.
                if (result.GetValueOrDefault()) {
                    foreach (Editors.Controls.TagsListItem operation in (System.Collections.Generic.List<object>)WPFHelpers.MockHelper.Mock.notification.updateCommItems) {
                        // Operations are matched back to error items by tag text; with no match
                        // errorEntry is the default pair and its Key is null.
                        Editors.Controls.TagsListErrorItem errorItem = errorItems.Values.FirstOrDefault((Editors.Controls.TagsListErrorItem t) => {
                            return t.Tag.Tag == operation.Tag;
                        });
                        System.Collections.Generic.KeyValuePair<OPCHDAClientEditor.OPCHDAKernel.OPCHDAItemProperties, Editors.Controls.TagsListErrorItem> errorEntry = errorItems.FirstOrDefault(t => t.Value == errorItem);
                        if (operation.Action == Editors.Controls.TGAction.Remove) {
                            WPFHelpers.DataVirtualization.VirtualizingCollection<OPCHDAClientEditor.Controls.OPCHDAItemWrapper> virtualizingCollection;
                            if ((virtualizingCollection = this.OPCHDAList.ItemsSource as WPFHelpers.DataVirtualization.VirtualizingCollection<OPCHDAClientEditor.Controls.OPCHDAItemWrapper>) != null) {
                                WPFHelpers.DataVirtualization.DataWrapper<OPCHDAClientEditor.Controls.OPCHDAItemWrapper> wrapper = virtualizingCollection.FirstOrDefault((WPFHelpers.DataVirtualization.DataWrapper<OPCHDAClientEditor.Controls.OPCHDAItemWrapper> t) => {
                                    // The null checks keep unloaded virtualized pages and an
                                    // unmatched errorEntry from throwing.
                                    return t != null && t.Data != null && errorEntry.Key != null && t.Data.Tag == errorEntry.Key.Tag;
                                });
                                if (wrapper != null) {
                                    // The same index is removed from the serialized ItemsList,
                                    // which relies on both lists holding items at matching
                                    // positions.
                                    virtualizingCollection.RemoveAt(wrapper.Index);
                                    ((OPCHDADocument)this.Document).contract.OPCHDASerialization.ItemsList.RemoveAt(wrapper.Index);
                                }
                            }
                        } else if (operation.Action == Editors.Controls.TGAction.Add || operation.Action == Editors.Controls.TGAction.Reload) {
                            // Reload is handled the same as Add and pushes the item through
                            // UpdateComm despite the conflict.
                            this.UpdateComm(errorEntry.Key);
                        }
                    }
                }
                // Clearing here runs whether or not the dialog was confirmed.
                errorItems.Clear();
            }
        }
    }
}
