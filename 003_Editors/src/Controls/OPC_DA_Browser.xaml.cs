/*
 * Runs a modal dialog for browsing a server's item hierarchy and picking one item ID. A wrapper
 * assembly is loaded from the install path and driven only through reflection. Its Connect,
 * Browse, Disconnect and optional ClearBrowseV2 methods are looked up once in the constructor and
 * invoked later. Browse returns untyped elements whose Name, ItemID, HasChildren and IsItem
 * properties are also read by reflection. Branches become tree nodes, leaves become list entries
 * filtered by a wildcard box, and Close disconnects before returning the chosen ID through
 * SelectedItem and DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using ConfigSuite.Internationalization;

using Kernel.Helpers;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for OpcDaBrowser.xaml
    /// </summary>
    public partial class OPCDABrowser : Window
    {
        /// <summary>
        /// Result of the dialog: the chosen item ID after OK or a list double-click, empty after
        /// Cancel. The constructor starts it as empty.
        /// </summary>
        public string SelectedItem;

        /// <summary>
        /// Instance of the wrapper's runtime type. If it stays null, Connect does nothing and the
        /// dialog shows no items.
        /// </summary>
        private object _OpcServerObject;

        /// <summary>
        /// Methods reflected from the wrapper type in the constructor. Each stays null when the
        /// type lacks that member, so callers check before invoking.
        /// </summary>
        private MethodInfo _OPCConnectMethod = null;
        private MethodInfo _OPCDisconnectMethod = null;
        private MethodInfo _OPCBrowseMethod = null;
        /// <summary>
        /// Only looked up when forceV2 is set, so ClearBrowseCache does nothing otherwise.
        /// </summary>
        private MethodInfo _OPCClearBrowseCachegMethod = null;

        public OPCDABrowser(string remoteServer, string server, string currentItem, bool forceV2)
        {
            this.SelectedItem = string.Empty;
            Assembly OpcDAWrapperAssembly = Assembly.LoadFile(System.IO.Path.Combine(Paths.InstallPath, "WelriTo.dll"));
            if (OpcDAWrapperAssembly != null)
                _OpcServerObject = OpcDAWrapperAssembly.CreateInstance("WelriTo.Runtime");
            if (_OpcServerObject != null)
            {
                _OPCConnectMethod = _OpcServerObject.GetType().GetMethod("Connect");
                _OPCDisconnectMethod = _OpcServerObject.GetType().GetMethod("Disconnect");
                _OPCBrowseMethod = _OpcServerObject.GetType().GetMethod("Browse");
                if (forceV2)
                    _OPCClearBrowseCachegMethod = _OpcServerObject.GetType().GetMethod("ClearBrowseV2");
            }
            // Controls such as lblServerName and lbItems exist only after InitializeComponent, so
            // all UI setup comes after it.
            InitializeComponent();

            lblServerName.Content = server;
            lbItems.SelectionChanged += LbItems_SelectionChanged;

            string serverName = "";
            // For example, remoteServer "host1" and server "Srv.1" give \\host1\Srv.1. With no
            // remote server, the bare server name is passed.
            if (!string.IsNullOrEmpty(remoteServer))
                serverName = "\\\\" + remoteServer + "\\" + server;
            else
                serverName = server;

            // Connect also fills the tree and walks to currentItem, so the dialog opens already
            // positioned on the previous selection.
            Connect(serverName, currentItem, forceV2);
        }


        /// <summary>
        /// Invokes the wrapper's Connect with (serverName, forceV2). A null result shows an
        /// unspecified error, and a non-empty string is shown as the failure message. Only an empty
        /// string goes on to browse the root level, add every root element as a top-level node and
        /// navigate to currentItem.
        /// </summary>
        private void Connect(String serverName, String currentItem, bool forceV2)
        {
            if (_OpcServerObject == null)
                return;

            if (_OPCConnectMethod == null)
                return;
            object[] CallParameters = new object[] { serverName, forceV2 };
            object myNewObj = _OPCConnectMethod.Invoke(_OpcServerObject, CallParameters);

            if (myNewObj == null)
            {
                tbStatus.Text = ConfigSuite.Internationalization.StringTable.OpcDa_Browser_Status_UnspecifiedError;
                return;
            }
            // An empty result means success; any text is taken as the reason the connection
            // failed.
            string returnText = myNewObj.ToString();
            if ((returnText != null) && (returnText.Length > 0))
            {
                tbStatus.Text = returnText;
                return;
            }

            if (_OPCBrowseMethod == null)
                return;

            // A null item ID asks the wrapper for the root level.
            object[] ReturnObjectArray = Browse(null);
            if (ReturnObjectArray == null)
            {
                tbStatus.Text = ConfigSuite.Internationalization.StringTable.OPCDA_Browser_NotImplemented;
                return;
            }

            foreach (object Elem in ReturnObjectArray)
            {
                // At the root, every element becomes a tree node, whatever its IsItem value;
                // AddChildren is where items and branches are split.
                ItemElemToTreeViewItem(null, Elem);
            }

            OpcTreeView_FillBrowseData(currentItem);
            tbStatus.Text = ConfigSuite.Internationalization.StringTable.OpcDa_Browser_Status_OK;
            return;
        }

        private void LbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectListItem(lbItems.SelectedItem as ListBoxItem);
        }

        /// <summary>
        /// Copies the ItemID of the entry's tagged element into the selected-ID box, which OK
        /// returns. A null entry leaves the box unchanged.
        /// </summary>
        private void selectListItem(ListBoxItem item)
        {
            if (item == null)
                return;
            tbSelectedItemId.Text = GetElementId(item.Tag);
        }


        /// <summary>
        /// Called with no arguments, before browsing a top-level node.
        /// </summary>
        private void ClearBrowseCache()
        {
            if (_OPCClearBrowseCachegMethod == null)
                return;
            _OPCClearBrowseCachegMethod.Invoke(_OpcServerObject, null);
        }

        /// <summary>
        /// Any result that is not an object array becomes an empty array, so callers can iterate
        /// without a null check. A null itemId requests the root.
        /// </summary>
        private object[] Browse(string itemId)
        {
            object[] CallParameters = new String[] { itemId };
            object ReturnObject = _OPCBrowseMethod.Invoke(_OpcServerObject, CallParameters);
            object[] ReturnObjectArray = ReturnObject as object[];
            if (ReturnObjectArray != null)
                return ReturnObjectArray;
            return new object[] { };
        }

        /// <summary>
        /// Walks the tree along a dotted item path, expanding each matched level, then selects the
        /// list entry named by the last segment. The box is finally set to currentItem whether or
        /// not the path resolved, so OK can return it unchanged.
        /// </summary>
        private void OpcTreeView_FillBrowseData(string currentItem)
        {
            if (string.IsNullOrEmpty(currentItem))
                return;

            string[] allNodes = currentItem.Split('.');

            if (allNodes.Length != 0)
            {
                string itemPath = string.Empty;
                TreeViewItem parentItem = null;

                // walk down the tree along the path of the current item
                foreach (string nodeName in allNodes)
                {
                    // Builds the cumulative path: "A.B.C" is matched as "A", then "A.B", then
                    // "A.B.C", because node labels show full ItemIDs.
                    itemPath = itemPath + (string.IsNullOrEmpty(itemPath) ? "" : ".") + nodeName;

                    ItemCollection Items = parentItem != null ? parentItem.Items : tvItems.Items;
                    bool matchFound = false;
                    foreach (TreeViewItem TreeViewItemElement in Items)
                    {
                        if (itemPath == ItemIdFromTreeViewItem(TreeViewItemElement))
                        {
                            // Browsing the matched node adds its sub-branches, which the next
                            // segment then searches, and loads its items into the list.
                            AddChildren(TreeViewItemElement);
                            parentItem = TreeViewItemElement;
                            alterTreeViewImage(TreeViewItemElement, true);
                            matchFound = true;
                            break;
                        }
                    }
                    // With no match at this level, the next segment is searched among the root
                    // nodes again.
                    if (!matchFound)
                        parentItem = null;
                }

                // List entries display Name rather than ItemID, so the leaf is matched by the last
                // path segment alone.
                String lastNodeName = allNodes[allNodes.Length - 1];
                foreach (ListBoxItem lbItem in lbItems.Items)
                {
                    if (lastNodeName == lbItem.Content.ToString())
                    {
                        lbItems.SelectedItem = lbItem;
                        lbItems.Focus();
                        break;
                    }
                }
            }

            if (tbSelectedItemId.Text != currentItem)
                tbSelectedItemId.Text = currentItem;
        }

        /// <summary>
        /// Reads the ItemID from the header's second child, the label built in
        /// ItemElemToTreeViewItem. It returns null for any other header shape.
        /// </summary>
        string ItemIdFromTreeViewItem(TreeViewItem item)
        {
            if (item == null)
                return null;
            StackPanel s = item.Header as StackPanel;
            if (s != null)
            {
                if (s.Children.Count <= 1)
                    return null;
                Label l = s.Children[1] as Label;
                if (l == null)
                    return null;
                if (l.Content == null)
                    return null;
                return l.Content.ToString();
            }
            return null;
        }

        /// <summary>
        /// Swaps the header's first child image between the opened and closed folder icons packed
        /// in the Editors assembly. Headers of any other shape are left as they are.
        /// </summary>
        private void alterTreeViewImage(TreeViewItem item, bool opened)
        {
            if (item == null)
                return;
            StackPanel headerPanel = item.Header as StackPanel;
            if (headerPanel == null)
                return;
            if (headerPanel.Children.Count <= 0)
                return;
            Image headerImage = headerPanel.Children[0] as Image;
            if (headerImage == null)
                return;

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            if (opened)
                bitmap.UriSource = new Uri("pack://application:,,,/Editors;component/Controls/Icons/folder_opened.ico");
            else
                bitmap.UriSource = new Uri("pack://application:,,,/Editors;component/Controls/Icons/folder_closed.ico");
            bitmap.EndInit();
            headerImage.Source = bitmap;
        }

        /// <summary>
        /// Clicking a node reloads the list with that node's items.
        /// </summary>
        private void TreeViewItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            AddChildren(sender as TreeViewItem);
        }

        /// <summary>
        /// Always binds a new empty list first, so a node without children clears the list. For a
        /// branch, it browses the node's ItemID: IsItem elements become double-clickable list
        /// entries. Other elements become child nodes only the first time, so repeated clicks
        /// refresh the list without duplicating sub-branches.
        /// </summary>
        private void AddChildren(TreeViewItem tvChild)
        {
            if (tvChild == null)
                return;

            object ItemElem = tvChild.Tag;
            List<ListBoxItem> lbItems = new List<ListBoxItem>();
            this.lbItems.ItemsSource = lbItems;

            if (ItemElem != null && GetElementHasChildren(ItemElem))
            {
                if (tvChild.IsSelected)
                    alterTreeViewImage(tvChild, true);

                // Captured before browsing, because adding child nodes below changes the count.
                bool noSubFolders = tvChild.Items.Count == 0;

                // Only top-level nodes get a Name in ItemElemToTreeViewItem, so the V2 cache is
                // cleared just before browsing those.
                if (!string.IsNullOrEmpty(tvChild.Name))
                    ClearBrowseCache();

                object[] ChildrenObjects = Browse(GetElementId(ItemElem));
                if (ChildrenObjects != null)
                {
                    foreach (object Elem in ChildrenObjects)
                    {
                        if (GetElementIsItem(Elem))
                        {
                            ListBoxItem newItem = new ListBoxItem();
                            newItem.Content = GetElementName(Elem);
                            newItem.Tag = Elem;
                            newItem.MouseDoubleClick += ListItem_MouseDoubleClick;

                            lbItems.Add(newItem);
                        }
                        else if (noSubFolders)
                        {
                            ItemElemToTreeViewItem(tvChild, Elem);
                        }
                    }
                }

                // Expands the node only on the pass that first created its children.
                if (noSubFolders && tvChild.HasItems)
                    tvChild.IsExpanded = true;
            }

            if (this.lbItems.ItemsSource == null)
                return;

            // The filter is attached again on each rebuild, since every call binds a new list with
            // its own default view.
            ICollectionView view = CollectionViewSource.GetDefaultView(this.lbItems.ItemsSource);
            if (view == null)
                return;
            view.Filter = FilterList;
        }

        /// <summary>
        /// Double-click selects the entry and confirms the dialog in one step.
        /// </summary>
        private void ListItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            selectListItem(sender as ListBoxItem);
            Close(true, tbSelectedItemId.Text);
        }

        /// <summary>
        /// Builds a node whose header is a horizontal panel holding an image and then a label with
        /// the ItemID. ItemIdFromTreeViewItem and alterTreeViewImage depend on this order. Tag
        /// keeps the raw element for later browsing. Top-level nodes get a fixed Name, and child
        /// nodes are added expanded under their parent.
        /// </summary>
        private TreeViewItem ItemElemToTreeViewItem(TreeViewItem parentItem, object itemElem)
        {
            TreeViewItem TreeViewItemElement = new TreeViewItem();
            StackPanel TreeViewItemHeaderStackPanel = new StackPanel();
            TreeViewItemHeaderStackPanel.Orientation = Orientation.Horizontal;

            Image TreeViewItemHeaderImage = new Image();

            Label TreeViewItemheaderLabel = new Label();
            TreeViewItemheaderLabel.Content = GetElementId(itemElem);

            TreeViewItemHeaderStackPanel.Children.Add(TreeViewItemHeaderImage);
            TreeViewItemHeaderStackPanel.Children.Add(TreeViewItemheaderLabel);

            TreeViewItemElement.Header = TreeViewItemHeaderStackPanel;
            TreeViewItemElement.Tag = itemElem;
            TreeViewItemElement.Name = parentItem == null ? "teste" : null;
            alterTreeViewImage(TreeViewItemElement, false);

            TreeViewItemElement.PreviewMouseUp += TreeViewItem_PreviewMouseUp;
            // When a node loses selection, its icon reverts to the closed folder.
            TreeViewItemElement.Unselected += TreeViewElemPreSelect;

            if (parentItem == null)
            {
                tvItems.Items.Add(TreeViewItemElement);
            }
            else
            {
                parentItem.Items.Add(TreeViewItemElement);
                TreeViewItemElement.IsExpanded = true;
            }
            return TreeViewItemElement;
        }

        public string GetElementName(object elem)
        {
            return GetElementValue(elem, "Name");
        }
        public string GetElementId(object elem)
        {
            return GetElementValue(elem, "ItemID");
        }
        public bool GetElementHasChildren(object elem)
        {
            string rawVal = GetElementValue(elem, "HasChildren");
            if (rawVal == null)
                return false;
            // Upper-casing accepts "True" from Boolean.ToString. Any other text, including the
            // empty string for a missing property, gives false.
            return rawVal.ToUpper() == "TRUE";
        }
        public bool GetElementIsItem(object elem)
        {
            string rawVal = GetElementValue(elem, "IsItem");
            if (rawVal == null)
                return false;
            return rawVal.ToUpper() == "TRUE";
        }
        /// <summary>
        /// Reads a public property by name and returns its ToString. A null element, a missing
        /// property or a null value all give an empty string, never null.
        /// </summary>
        public string GetElementValue(object elem, string key)
        {
            PropertyInfo property;

            if ((elem == null) || ((property = elem.GetType().GetProperty(key)) == null))
                return "";

            Object value = property.GetValue(elem);
            if (value == null)
                return "";

            return value.ToString();
        }

        //// Tratador de Eventos e Métodos Auxiliares
        private void TreeViewElemPreSelect(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeViewItem tvChild = sender as TreeViewItem;
            if (tvChild == null)
                return;

            if (!tvChild.IsSelected)
                alterTreeViewImage(tvChild, false);
        }

        /// <summary>
        /// Re-runs FilterList over the bound list after each key release, so the list follows the
        /// filter text as it is typed.
        /// </summary>
        private void OnKeyUpHandler(object sender, KeyEventArgs e)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(this.lbItems.ItemsSource);
            if (view == null)
            {
                return;
            }
            if (this.lbItems.ItemsSource == null)
            {
                return;
            }


            view.Refresh();
        }

        /// <summary>
        /// An empty filter shows everything. A filter containing '*' is matched as an anchored
        /// wildcard; otherwise only exact, case-sensitive equality passes, so "Tag" hides "Tag1"
        /// unless written "Tag*". Anything that is not a ListBoxItem, or has null content, always
        /// passes.
        /// </summary>
        private bool FilterList(object item)
        {
            string actualContentValue;
            string filterText;
            ListBoxItem lbItem;

            filterText = tbFilter.Text;
            lbItem = item as ListBoxItem;
            if (lbItem == null)
                return true;
            if (lbItem.Content == null)
                return true;
            actualContentValue = lbItem.Content.ToString();

            if (string.IsNullOrEmpty(filterText))
                return true;
            else
            {
                if (filterText.Contains("*"))
                    return Regex.IsMatch(actualContentValue, WildcardToRegex(filterText));
                else
                    return filterText.Equals(actualContentValue);
            }
        }

        /// <summary>
        /// Escapes the pattern so that only '*' acts as a wildcard: "Tag*" becomes "Tag\*" after
        /// escaping and then "^Tag.*$".
        /// </summary>
        private static string WildcardToRegex(object pattern)
        {
            return "^" + Regex.Escape((string)pattern).
            Replace("\\*", ".*") + "$";
        }

        private void btnCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close(false, string.Empty);
        }

        private void btnOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close(true, tbSelectedItemId.Text);
        }

        /// <summary>
        /// Sets DialogResult and SelectedItem, disconnects through the wrapper and drops the
        /// reflected references. Any exception in these steps is swallowed, so base.Close is still
        /// reached.
        /// </summary>
        private void Close(bool dialogResult, String currentItem)
        {
            try
            {
                this.DialogResult = dialogResult;
                SelectedItem = currentItem;
                if (_OPCDisconnectMethod != null)
                    _OPCDisconnectMethod.Invoke(_OpcServerObject, null);
                // With the references cleared, a later Close cannot invoke Disconnect again.
                _OpcServerObject = null;
                _OPCConnectMethod = null;
                _OPCDisconnectMethod = null;
            }
            catch { }

            base.Close();
        }
    }
}
