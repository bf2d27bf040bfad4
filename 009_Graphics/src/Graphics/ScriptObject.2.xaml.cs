using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Utils;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
#if false // repeat of ScriptObject.15.xaml.cs
        public TabItem LastObjTabItem
        {
            get { return lastObjTab; }
            // Only object-event tabs are remembered; null and the three script tabs are ignored.
            set
            {
                if (value == null)
                    return;

                if (value.Name == "tabItemSCR_OnWhile")
                    return;

                if (value.Name == "tabItemSCR_OnOpen")
                    return;

                if (value.Name == "tabItemSCR_OnClose")
                    return;

                if (lastObjTab == value)
                    return;

                lastObjTab = value;
            }
        }

        public TabItem LastGrapTabItem
        {
            get { return closeTabItem; }
            set
            {
                if (value == null)
                    return;

                if (closeTabItem == value)
                    return;

                // Only the three script tabs are accepted; any other tab is ignored.
                if (value.Name != "tabItemSCR_OnOpen"
                    && value.Name != "tabItemSCR_OnWhile"
                    && value.Name != "tabItemSCR_OnClose")
                    return;

                closeTabItem = value;
            }
        }

        public bool UseTagInitiator
        {
            get { return isEditable; }
            set { isEditable = value; }
        }

        public bool Reloading
        {
            get { return isFocusPending; }
            set { isFocusPending = value; }
        }

        public ScriptObject()
        {
            this.InitializeComponent();

            foreach (TabItem item in tabControl1.Items)
            {
                if (item.Name.Contains("tabItemSCR"))
                    openTabItems.Add(item);
                else
                    closedTabItems.Add(item);
            }

            this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(PlaceCaretAtMouse);

            // The query is deferred, so each enumeration reflects the current tab items.
            filteredTabs = tabControl1.Items.Cast<TabItem>().Where(e => e.HasHeader);

            // Set through the properties so the same tab filters apply to the initial values.
            LastGrapTabItem = tabItemSCR_OnOpen;
            LastObjTabItem = tabItemOBJ_MouseUp;
            UseTagInitiator = true;
        }
#endif

        private void HandleTreeItemExpanded(object sender, RoutedEventArgs e)
        {
            ExtendedTreeViewItem comp = e.OriginalSource as ExtendedTreeViewItem;
            if (comp == null)
                return;

            GraphicItem item = comp.DataContext as GraphicItem;
            if (item == null)
                return;

            // An item not yet updated is expanded; otherwise it is collapsed along with its whole
            // subtree and its direct children.
            if (!item.AlreadyUpdated)
            {
                item.OnItemExpanded(e);
            }
            else
            {
                item.OnItemCollapsed(e);
                TreeViewHelper.CollapsAll(comp);

                foreach (GraphicItem it in item.Children)
                {
                    it.OnItemCollapsed(e);
                }
            }
        }

        private void UnregisterCompletionHandler(object sender, RoutedEventArgs e)
        {
            MyCompletionData.UnregisterOnCompleteMyCompletionDataEvent(OnCompletionReceived);
        }

        private void RegisterCompletionHandler(object sender, RoutedEventArgs e)
        {
            MyCompletionData.RegisterOnCompleteMyCompletionDataEvent(OnCompletionReceived);
        }

#if false // repeat of ScriptObject.15.xaml.cs
        private void OnCompletionReceived(string item)
        {
            completionText = item;
        }
#endif

        /// <summary>
        /// Scans the text before position and reports whether a single- or double-quoted string is
        /// still open there. For example, "a 'b" at position 4 gives true; a closing quote must
        /// match the opening one and not follow a backslash. Texts shorter than 2 characters and
        /// position 0 give false.
        /// </summary>
        static bool IsInsideStringLiteral(object text, int position)
        {
            string fullText = (string)text;
            if (fullText.Length < 2)
                return false;

            if (position == 0)
                return false;

            string part = fullText.Substring(0, position);
            char previous = '\0';
            char quote = ' ';

            for (int i = 0; i < part.Length; i++)
            {
                char current = part[i];
                // A space marks that no quote is currently open.
                if (quote == ' ')
                {
                    if (current == '\'' || current == '"')
                        quote = current;
                }
                else if (quote == current && previous != '\\')
                {
                    quote = ' ';
                }
                previous = current;
            }

            return !(quote == ' ');
        }
    }
}
