using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Media;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The entries of a screen menu (GMenu.MenuConfig), edited in the studio's property grid (005 MenuConfig)
    /// and shown by the menu: a tree of GTreeItem under a root without caption. Written from its callers
    /// (GMenu's pieces, GViewSelectedItems, 005 MenuConfig). A change of the entries is told to
    /// the menu as a change of "TreeViewItems", which builds the menu again.
    /// </summary>
    [DataContract(Name = "GMenuConfig", Namespace = "Graphics.Objects.Properties")]
    public class GMenuConfig : AbstractPropertyContainer, ICloneable, IGraphicProperty, ICommonProperty
    {
        [DataMember(Name = "TreeViewItems")]
        private GTreeItem treeViewItems;

        private bool notificationChanges = true;
        private bool isCommonPropertyEqual = true;
        private readonly List<GTreeItem> hooked = new List<GTreeItem>();

        public GMenuConfig()
        {
            InitializeMembers(new StreamingContext());
        }

        [OnDeserialized]
        private void InitializeMembers(StreamingContext context)
        {
            if (treeViewItems == null)
                treeViewItems = new GTreeItem();
            AssociateParents();
        }

        /// <summary>The root entry (no caption); its sub-entries are the menu's top-level entries.</summary>
        [Browsable(false)]
        public GTreeItem TreeViewItems
        {
            get { return treeViewItems; }
        }

        /// <summary>The top-level entries, as the editor's tree shows them.</summary>
        [Browsable(false)]
        public new PHIObservableCollectionWpf<GTreeItem> Items
        {
            get { return treeViewItems.Items; }
        }

        /// <summary>Every entry below the root, depth first.</summary>
        [Browsable(false)]
        public IEnumerable<GTreeItem> AllGTreeItems
        {
            get { return Descendants(treeViewItems); }
        }

        private static IEnumerable<GTreeItem> Descendants(GTreeItem item)
        {
            foreach (GTreeItem child in item.Items)
            {
                yield return child;
                foreach (GTreeItem grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        /// <summary>The entry selected in the editor.</summary>
        [Browsable(false)]
        public GTreeItem SelectedItem { get; set; }

        /// <summary>The text colour of the entries (the menu's foreground).</summary>
        [Browsable(false)]
        public Brush FontColor { get; set; }

        /// <summary>
        /// Gives each entry its parent (the root for a top-level entry) and follows the changes of the
        /// entries and their lists.
        /// </summary>
        public void AssociateParents()
        {
            foreach (GTreeItem item in hooked)
            {
                item.PropertyChanged -= OnItemChanged;
                item.Items.CollectionChanged -= OnItemsChanged;
            }
            hooked.Clear();
            Associate(treeViewItems);
        }

        private void Associate(GTreeItem item)
        {
            item.PropertyChanged += OnItemChanged;
            item.Items.CollectionChanged += OnItemsChanged;
            hooked.Add(item);
            foreach (GTreeItem child in item.Items)
            {
                child.Parent = item;
                Associate(child);
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AssociateParents();
            NotifyTreeChanged();
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection, expansion and renaming are the editor's state, not the menu's.
            if (e.PropertyName == "IsSelected" || e.PropertyName == "IsExpanded" || e.PropertyName == "ShowTextBox")
                return;
            NotifyTreeChanged();
        }

        private void NotifyTreeChanged()
        {
            if (!notificationChanges)
                return;
            SetChanging("TreeViewItems");
            SetChanged("TreeViewItems");
        }

        public void SetNotificationChanges(bool activate)
        {
            notificationChanges = activate;
        }

        /// <summary>
        /// The list items of the web page's menu: one li a entry, its sub-entries in a ul of class sub-menu
        /// with the menu's name as id (the styles GMenu.HTMLHeadCode writes). Each entry's link has the
        /// id and name "_" + its hash code, which the menu's click, hot-key and language scripts look for.
        /// </summary>
        public string GetHTMLMenuCode(string indent, string menuName, string webRelativePath, System.Drawing.Font font, bool horizontal)
        {
            StringBuilder html = new StringBuilder();
            foreach (GTreeItem item in treeViewItems.Items)
                AppendHTMLItem(html, item, indent, menuName, webRelativePath, font);
            return html.ToString();
        }

        private static void AppendHTMLItem(StringBuilder html, GTreeItem item, string indent, string menuName, string webRelativePath, System.Drawing.Font font)
        {
            string id = "_" + item.GetHashCode();
            string caption = System.Net.WebUtility.HtmlEncode(item.Value?.ToString() ?? string.Empty);
            string icon = string.Empty;
            if (!string.IsNullOrEmpty(item.SrcFile.SourceFile))
            {
                string src = webRelativePath + Paths.ConverterImageWebPath(item.SrcFile.Path).Replace(System.IO.Path.DirectorySeparatorChar, '/');
                int size = font == null ? 16 : font.Height;
                icon = $"<img src=\"{src}\" style=\"height:{size}px; width:{size}px; vertical-align:middle; margin-right:4px;\"/>";
            }

            html.Append($"{indent}<li><a id=\"{id}\" name=\"{id}\" href=\"#\">{icon}{caption}</a>");
            if (item.Items.Count > 0)
            {
                html.Append($"\n{indent}\t<ul class=\"sub-menu\" id=\"{menuName}\">\n");
                foreach (GTreeItem child in item.Items)
                    AppendHTMLItem(html, child, indent + "\t\t", menuName, webRelativePath, font);
                html.Append($"{indent}\t</ul>\n{indent}");
            }
            html.Append("</li>\n");
        }

        public object Clone()
        {
            GMenuConfig clone = new GMenuConfig();
            clone.treeViewItems = (GTreeItem)treeViewItems.Clone();
            clone.AssociateParents();
            return clone;
        }

        #region IGraphicProperty

        /// <summary>True while an entry's script does not compile.</summary>
        [Browsable(false)]
        public bool HasError
        {
            get { return AllGTreeItems.Any(item => item.Logic != null && item.Logic.HasError); }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return !HasError;
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set { isCommonPropertyEqual = value; }
        }

        public void SetValue(object newValue, string propertyName)
        {
            if (newValue is GMenuConfig config)
            {
                SetChanging(propertyName);
                treeViewItems = (GTreeItem)config.treeViewItems.Clone();
                AssociateParents();
                SetChanged(propertyName);
            }
        }

        public void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion
    }
}
