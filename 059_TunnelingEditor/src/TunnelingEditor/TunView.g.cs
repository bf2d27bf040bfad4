namespace TunnelingEditor {
    using ConfigSuite.Internationalization;
    using Editors;
    using Kernel.Collections;
    using TunnelingEditor.Mementos;

    /// <summary>
    /// Interaction logic for TunView.
    /// </summary>
    public partial class TunView : System.Windows.Controls.ScrollViewer, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Gets or sets from.
        /// </summary>
        public IEditor From {
            get {
                if (this.fromEditor == null) {
                    this.fromEditor = this.FindEditorByName(StringTable.AllEditor_Name);
                    this.OnPropertyChanged("IsGroupFromEnabled");
                }
                return this.fromEditor;
            }
            set {
                this.fromEditor = value;
                this.CanModifyGroups = false;
                this.OnPropertyChanged("FromGroups");
                this.CanModifyGroups = true;
                this.Settings.Filter(From, "", To, GroupTo);
                if (fromEditor != FindEditorByName(StringTable.AllEditor_Name)) {
                   GroupFrom = StringTable.AllEditor_Name;
                }
                this.OnPropertyChanged("IsGroupFromEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is group from enabled.
        /// </summary>
        public bool IsGroupFromEnabled {
            get {
                if ((this.fromEditor != this.FindEditorByName(StringTable.AllEditor_Name))
                            && (this.fromEditor != this.FindEditorByName(StringTable.NoneEditor_Name))) {
                    return (this.fromEditor != this.FindEditorByName(StringTable.DisplayName_Simulation));
                }
                return false;
            }
        }
        
        /// <summary>
        /// Gets or sets to.
        /// </summary>
        public IEditor To {
            get {
                if (this.toEditor == null) {
                    this.toEditor = this.FindEditorByName(StringTable.AllEditor_Name);
                    this.OnPropertyChanged("IsGroupToEnabled");
                }
                return this.toEditor;
            }
            set {
                this.toEditor = value;
                this.CanModifyGroups = false;
                this.OnPropertyChanged("ToGroups");
                this.CanModifyGroups = true;
                this.Settings.Filter(From, GroupFrom, To, "");
                if (toEditor != FindEditorByName(StringTable.AllEditor_Name)) {
                    GroupTo = StringTable.AllEditor_Name;
                }
                this.OnPropertyChanged("IsGroupToEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is group to enabled.
        /// </summary>
        public bool IsGroupToEnabled {
            get {
                if ((this.toEditor != this.FindEditorByName(StringTable.AllEditor_Name))
                            && (this.toEditor != this.FindEditorByName(StringTable.NoneEditor_Name))) {
                    return (this.toEditor != this.FindEditorByName(StringTable.DisplayName_Simulation));
                }
                return false;
            }
        }
        
        /// <summary>
        /// Records the undo memento for removing the given item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void RemoveTunItem(TunItem item) {
            int index;
            int groupIdx;
            index = this.tunDocument.InternalItems.IndexOf(item);
            groupIdx = this.tunDocument.Items.IndexOf(item);
            InsertItemMementos.InsertItemMemento memento;
            memento = new InsertItemMementos.InsertItemMemento(1, index, groupIdx, item);
            this.PushTunnelingMemento(memento);
        }
        
        /// <summary>
        /// Records the undo memento for removing the item at the given index.
        /// </summary>
        /// <param name="index">The index.</param>
        private void RemoveItemAt(int index) {
            InsertItemMementos.InsertItemMemento memento;
            memento = new InsertItemMementos.InsertItemMemento(1, index, index, this.tunDocument.Items[index]);
            this.PushTunnelingMemento(memento);
        }
        
        /// <summary>
        /// Records the undo memento for removing all items.
        /// </summary>
        private void ClearItems() {
            SetCollectionMementos.SetCollectionMemento memento;
            memento = new SetCollectionMementos.SetCollectionMemento(1, this.tunDocument.Items);
            this.PushTunnelingMemento(memento);
        }
        
        /// <summary>
        /// Records the undo memento for the enabled flag.
        /// </summary>
        private void RecordEnableChange() {
            SetValueMementos.SetValueMemento memento;
            memento = new SetValueMementos.SetValueMemento(0, this.tunDocument.Enable);
            this.PushTunnelingMemento(memento);
        }
        
        /// <summary>
        /// Records the undo memento for changing the given item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void RecordItemChange(TunItem item) {
            int index;
            int gpIdx;
            index = this.tunDocument.InternalItems.IndexOf(item);
            gpIdx = this.tunDocument.Items.IndexOf(item);
            ChangeItemMementos.ChangeItemMemento memento;
            memento = new ChangeItemMementos.ChangeItemMemento(1, index, gpIdx, item);
            this.PushTunnelingMemento(memento);
        }
        
        /// <summary>
        /// Pushes the tunneling memento.
        /// </summary>
        /// <param name="memento">The memento.</param>
        public void PushTunnelingMemento(TunnelingMemento memento) {
            if (this.undoHistory.InUndoRedo) {
                return;
            }
            this.undoHistory.Do(memento);
        }
        
        /// <summary>
        /// Documents the property changing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void DocPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e) {
            PHINotifyCollectionChangingEventArgs t;
            t = e as PHINotifyCollectionChangingEventArgs;
            switch (e.PropertyName) {
                case "Enable":
                    this.RecordEnableChange();
                    return;
                case "Add":
                    this.PushTunnelingMemento(new RemoveItemMementos.RemoveItemMemento(1, this.tunDocument.Items.Count));
                    return;
                case "Insert":
                    this.PushTunnelingMemento(new RemoveAtMementos.RemoveAtMemento(1, t.ItemIndex, t.ItemIndex));
                    return;
                case "Remove":
                    this.RemoveTunItem(this.SelectedTunItem);
                    return;
                case "RemoveAll":
                    this.ClearItems();
                    return;
                case "RemoveAt":
                    this.RemoveItemAt(t.ItemIndex);
                    return;
                case "ChangeItem":
                    this.RecordItemChange(this.SelectedTunItem);
                    return;
            }
        }
        
        /// <summary>
        /// Menus the command.
        /// </summary>
        /// <param name="cmd">The cmd.</param>
        public void MenuCommand(string cmd) {
            switch (cmd) {
                case "Save":
                case "SaveAll":
                    if (EditingItem != null){
                       EditingItem.ValidateTunnellingItem();
                    }
                    this.Save();
                    break;
                case "ImportTunneling":
                    this.ImportFromCsv();
                    break;
                case "ExportTunneling":
                    this.ExportToCsv();
                    break;
            }
        }
    }
}
