/*
 * Selects tabs and answers per-tab visibility and enabled queries for the tab control this object
 * wraps. While a change is pending, visibility comes from the live TabItem; otherwise it comes
 * from the tab configuration, where only a literal boolean expression can hide a tab.
 * ChangeSelectedIndex searches forward for the first tab that is both enabled and visible, and
 * Index_Changed also wraps around to the tabs before the start index.
 */
using System;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GTab :AbstractGObjectWithoutAction, ICloneable
    {

        #region Public Methods

        public override string getIndex()
        {
            return "tab";
        }

        public bool IsTabItemVisible(int index)
        {
            TabItem tabItem;
            GTabItem columnsFields;
            
            if (hasPendingChange)
            {
                tabItem = m_oTab.Items[index] as TabItem;
                if (tabItem != null)
                    return tabItem.IsVisible;
                return false;
            }

            if (m_oTab.Items.Count <= index)
                return false;
            // The configuration list is read with the same index as the tab items, so both lists
            // are assumed to share one order.
            columnsFields = tabConfig.ColumnsFields[index];
            if (columnsFields.IsVisible == null)
                return true;
            if (string.IsNullOrEmpty(columnsFields.IsVisible.Expression))
                return true;
            bool isEnabled;
            // Only text that parses as a boolean decides visibility. For example, "False" hides
            // the tab, while an expression such as "a > 1" leaves it visible.
            if (bool.TryParse(columnsFields.IsVisible.Expression, out isEnabled))
                return isEnabled;
            return true;
        }

        public void setIsEnabled(int index, bool isEnabled)
        {
            TabItem tabItem;
            if (m_oTab.Items.Count <= index)
                return;
            tabItem = m_oTab.Items[index] as TabItem;
            if (tabItem == null)
                return;
            // Tabs whose content is not a ScrollViewer keep their current state, because neither
            // the content nor the TabItem is changed.
            if (!(tabItem.Content is ScrollViewer))
                return;
            (tabItem.Content as ScrollViewer).IsEnabled = isEnabled;
            tabItem.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Changes the tab that is to be displayed.
        /// </summary>
        /// <param name="index">The index from which an enabled and visible tab is searched.</param>
        public void ChangeSelectedIndex(int index)
        {
            var index1 = index;
            // Example: with four tabs, index 1 and tab 1 disabled, tab 2 is selected if it is
            // visible. If no tab qualifies, the selection stays unchanged.
            while (index1 < m_oTab.Items.Count)
            {
                if (IsTabEnabled(index1) && IsTabItemVisible(index1))
                {
                    m_oTab.SelectedIndex = index1;
                    return;
                }
                ++index1;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private bool IsTabEnabled(int index)
        {
            TabItem tabItem;
            if (m_oTab.Items.Count <= index)
                return false;
            tabItem = m_oTab.Items[index] as TabItem;
            if (tabItem == null)
                return false;
            return tabItem.IsEnabled;
        }

        /// <summary>
        /// Changes the tab that is to be displayed.
        /// </summary>
        /// <param name="index">The index from which an enabled and visible tab is searched, first forward and then before it.</param>
        private void Index_Changed(int index)
        {
            bool flag = false;
            for (int index1 = index; index1 < m_oTab.Items.Count; ++index1)
            {
                flag = IsTabEnabled(index1) && IsTabItemVisible(index1);
                if (flag)
                {
                    m_oTab.SelectedIndex = index1;
                    break;
                }
            }

            if (flag)
                return;
            // When the start index is 0, the forward pass has already checked every tab, so there
            // is nothing before it to search.
            if (index <= 0)
                return;

            // Example: with four tabs and index 3, if tab 3 is hidden, tabs 0, 1 and 2 are tried
            // in order.
            for (int index2 = 0; index2 < index; ++index2)
            {
                if (IsTabEnabled(index2) && IsTabItemVisible(index2))
                {
                    m_oTab.SelectedIndex = index2;
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the tab control used for the preview.
        /// </summary>
        public TabControl GetPreviewObject()
        {
            var component = this.Component;
            // The field itself is returned, so any change made to it shows in the displayed tabs.
            return m_oTab;
        }
    }
}
