using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Graphics.Objects.Properties;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    /// <summary>
    /// An entry of a screen menu (GMenu, its configuration GMenuConfig and the studio's menu editor,
    /// 005 MenuConfig): its caption, its sub-entries, the script that runs when it is clicked or its hot
    /// key is pressed, its icon and hot key. Written from those callers. The root of a menu
    /// has no caption; its entries have it as Parent, so a script walk up the tree ends at the root.
    /// </summary>
    [DataContract(Name = "GTreeItem", Namespace = "Graphics.Objects")]
    public class GTreeItem : INotifyPropertyChanged, ICloneable
    {
        [DataMember(Name = "Value")]
        private object value;

        [DataMember(Name = "Items")]
        private PHIObservableCollectionWpf<GTreeItem> items;

        [DataMember(Name = "Logic")]
        private GLogic logic;

        [DataMember(Name = "SrcFile")]
        private GBrowser srcFile;

        [DataMember(Name = "HotKey")]
        private GHotKeys hotKey;

        [DataMember(Name = "ItemID")]
        private Guid itemID;

        private GTreeItem parent;
        private bool isSelected;
        private bool isExpanded;
        private Visibility showTextBox = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public GTreeItem()
        {
            InitializeMembers(new StreamingContext());
        }

        [OnDeserialized]
        private void InitializeMembers(StreamingContext context)
        {
            if (items == null)
                items = new PHIObservableCollectionWpf<GTreeItem>();
            if (logic == null)
                logic = new GLogic();
            if (srcFile == null)
                srcFile = new GBrowser();
            if (hotKey == null)
                hotKey = new GHotKeys();
            if (itemID == Guid.Empty)
                itemID = Guid.NewGuid();
            showTextBox = Visibility.Collapsed;
        }

        /// <summary>The caption (translated through the language dictionary when shown).</summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; OnPropertyChanged("Value"); }
        }

        public PHIObservableCollectionWpf<GTreeItem> Items
        {
            get { return items; }
        }

        public GLogic Logic
        {
            get { return logic; }
            set { logic = value; OnPropertyChanged("Logic"); }
        }

        /// <summary>The entry's icon (a file of the project's images).</summary>
        public GBrowser SrcFile
        {
            get { return srcFile; }
            set { srcFile = value; OnPropertyChanged("SrcFile"); }
        }

        public GHotKeys HotKey
        {
            get { return hotKey; }
            set { hotKey = value; OnPropertyChanged("HotKey"); }
        }

        public Guid ItemID
        {
            get { return itemID; }
        }

        /// <summary>The entry this one is under (the root for a top-level entry); set by GMenuConfig.AssociateParents and the editor.</summary>
        public GTreeItem Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        /// <summary>Visible while the editor renames the entry.</summary>
        public Visibility ShowTextBox
        {
            get { return showTextBox; }
            set { showTextBox = value; OnPropertyChanged("ShowTextBox"); }
        }

        /// <summary>Adds a sub-entry under this one.</summary>
        public void Add(GTreeItem item)
        {
            item.Parent = this;
            items.Add(item);
        }

        public object Clone()
        {
            GTreeItem clone = new GTreeItem();
            clone.value = value;
            clone.itemID = itemID;
            clone.logic = logic.Clone() as GLogic;
            clone.srcFile = srcFile.Clone() as GBrowser;
            clone.hotKey = hotKey.Clone() as GHotKeys;
            foreach (GTreeItem child in items)
                clone.Add((GTreeItem)child.Clone());
            return clone;
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
