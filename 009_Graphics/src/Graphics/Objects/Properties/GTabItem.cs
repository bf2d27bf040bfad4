using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Messages;

namespace Graphics.Objects
{
    /// <summary>
    /// One tab of a tab object (GTabConfig.ColumnsFields): declared nowhere in the first commit, written from
    /// its callers (GTabConfig, GTab, the tab scripts): the header shown (Header, and PHeader as the edited
    /// text), the screen the tab shows (Path), the expressions that enable and show it, its hot key, and
    /// whether it is the selected tab. Its changes reach the tab configuration through its PropertyChanged.
    /// Its callers name it in Graphics.Objects (the tab scripts' Graphics.Objects.GTabItem), beside GTab;
    /// its expressions take the tab as their container while the tab is loaded.
    /// </summary>
    [DataContract(Name = "GTabItem", Namespace = "Graphics.Objects.Properties")]
    public partial class GTabItem : AbstractPropertyContainer, ICloneable, IComparable
    {
        [DataMember(Name = "Header")]
        private GPropEdit pHeader;

        [DataMember(Name = "Path")]
        private string path;

        [DataMember(Name = "IsEnabled")]
        private GBool isEnabled;

        [DataMember(Name = "IsVisible")]
        private GBool isVisible;

        [DataMember(Name = "HotKey")]
        private GHotKeys hotKey;

        private bool isSelected;
        private bool notificationChanges;

        public GTabItem()
        {
            pHeader = new GPropEdit();
            path = "";
            isEnabled = new GBool();
            isVisible = new GBool();
            hotKey = new GHotKeys();
            isEnabled.Expression = "true";
            isVisible.Expression = "true";
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (pHeader == null) pHeader = new GPropEdit();
            if (path == null) path = "";
            if (isEnabled == null) isEnabled = new GBool();
            if (isVisible == null) isVisible = new GBool();
            if (hotKey == null) hotKey = new GHotKeys();
        }

        /// <summary>
        /// The header text as the tab shows it.
        /// </summary>
        [Browsable(false)]
        public string Header
        {
            get { return pHeader?.Text; }
            set
            {
                if (pHeader == null) pHeader = new GPropEdit();
                if (pHeader.Text == value) return;
                SetChanging("Header");
                pHeader.Text = value;
                SetChanged("Header");
            }
        }

        /// <summary>
        /// The header as the property grid edits it.
        /// </summary>
        public GPropEdit PHeader
        {
            get { return pHeader; }
            set { SetChanging("PHeader"); pHeader = value; SetChanged("PHeader"); }
        }

        /// <summary>
        /// The screen (its path under the project's Graphics folder) the tab shows.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                if (path == value) return;
                SetChanging("Path");
                path = value;
                SetChanged("Path");
            }
        }

        public GBool IsEnabled
        {
            get { return isEnabled; }
            set { SetChanging("IsEnabled"); isEnabled = value; SetChanged("IsEnabled"); }
        }

        public GBool IsVisible
        {
            get { return isVisible; }
            set { SetChanging("IsVisible"); isVisible = value; SetChanged("IsVisible"); }
        }

        public GHotKeys HotKey
        {
            get { return hotKey; }
            set { SetChanging("HotKey"); hotKey = value; SetChanged("HotKey"); }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        [Browsable(false)]
        public bool HasError
        {
            get { return (isEnabled != null && isEnabled.HasError) || (isVisible != null && isVisible.HasError) || (hotKey != null && hotKey.HasError); }
        }

        /// <summary>
        /// Turns the forwarding of the parts' changes on or off (the tab configuration turns it on while it
        /// is edited).
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            if (notificationChanges == subscribed)
                return;
            notificationChanges = subscribed;
            foreach (INotifyPropertyChanged part in new INotifyPropertyChanged[] { pHeader, isEnabled, isVisible, hotKey })
            {
                if (part == null) continue;
                if (subscribed)
                    part.PropertyChanged += OnPartChanged;
                else
                    part.PropertyChanged -= OnPartChanged;
            }
        }

        private void OnPartChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == pHeader) SetChanged("PHeader");
            else if (sender == isEnabled) SetChanged("IsEnabled");
            else if (sender == isVisible) SetChanged("IsVisible");
            else if (sender == hotKey) SetChanged("HotKey");
        }

        /// <summary>
        /// The tab's expressions (enabled, shown) take the tab as their container, so they are compiled
        /// and run with the tab's screen.
        /// </summary>
        public void LoadComponentData(GTab tab)
        {
            if (isEnabled != null) isEnabled.Container = tab;
            if (isVisible != null) isVisible.Container = tab;
        }

        public void CleanContainer()
        {
            if (isEnabled != null) isEnabled.Container = null;
            if (isVisible != null) isVisible.Container = null;
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            bool valid = true;
            if (isEnabled != null) valid &= isEnabled.Validate(isEnabled.Expression, ref errors, propertyName, objectName, fileName);
            if (isVisible != null) valid &= isVisible.Validate(isVisible.Expression, ref errors, propertyName, objectName, fileName);
            if (hotKey != null) valid &= hotKey.Validate(text, ref errors, propertyName, objectName, fileName);
            return valid;
        }

        public object Clone()
        {
            GTabItem clone = new GTabItem();
            clone.pHeader = pHeader?.Clone() as GPropEdit;
            clone.path = path;
            clone.isEnabled = isEnabled?.Clone() as GBool;
            clone.isVisible = isVisible?.Clone() as GBool;
            clone.hotKey = hotKey?.Clone() as GHotKeys;
            return clone;
        }

        /// <summary>
        /// 0 when both tabs show the same header and screen.
        /// </summary>
        public int CompareTo(object obj)
        {
            GTabItem other = obj as GTabItem;
            if (other == null)
                return 1;
            int result = string.Compare(Header, other.Header, StringComparison.Ordinal);
            return result != 0 ? result : string.Compare(path, other.path, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return Header ?? "";
        }
    }
}
