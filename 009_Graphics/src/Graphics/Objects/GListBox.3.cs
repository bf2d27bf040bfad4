/*
 * Keeps a WPF ListBox in step with this object's settings. It maps alignment indices onto content
 * alignment, restores the selection when caches are rebuilt, collects logic units from the item
 * texts, and returns the list to its initial state. InitializeCacheFunctions and
 * SetObjectInitValues set _resetingCache before changing the selection or foreground and clear it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Vertical index 0 centers, 1 is bottom and 2 is top; horizontal index 0 is left, 1 is
        /// center and 2 is right. Any other index leaves that alignment as it was.
        /// </summary>
        public void UpdateAlignment()
        {
            int verticalTextAlign = ItemsList.SelectedIndexVertical;

            switch (verticalTextAlign)
            {
                case 0:
                    m_oListBox.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case 1:
                    m_oListBox.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
                case 2:
                    m_oListBox.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
            }

            switch (ItemsList.SelectedIndexHorizontal)
            {
                case 0:
                    m_oListBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                    return;
                case 1:
                    m_oListBox.HorizontalContentAlignment = HorizontalAlignment.Center;
                    return;
                case 2:
                    m_oListBox.HorizontalContentAlignment = HorizontalAlignment.Right;
                    return;
            }
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // The current selection is kept if neither expression is tag-driven, or if the text
            // search finds no match.
            int index = m_oListBox.SelectedIndex;
            _resetingCache = true;
            UpdateGListBox();

            if (m_exprSelectedIndex.LogicalExpr != null && m_exprSelectedIndex.LogicalExpr.HasTagExpression)
            {
                // A non-integer index expression yields -1, which clears the selection.
                if (!int.TryParse(m_exprSelectedIndex.Expression, out index))
                    index = -1;
            }
            else if (m_exprSelectedText.LogicalExpr != null && m_exprSelectedText.LogicalExpr.HasTagExpression)
            {
                // The first item whose content string equals the text expression wins; for items
                // "A", "B", "A" and text "A", index 0 is chosen.
                for (int i = 0; i < m_oListBox.Items.Count; i++)
                {
                    ListBoxItem item = m_oListBox.Items[i] as ListBoxItem;
                    if (item != null && item.Content != null && item.Content.ToString() == m_exprSelectedText.Expression)
                    {
                        index = i;
                        break;
                    }
                }
            }

            m_oListBox.SelectedIndex = index;
            _resetingCache = false;

            // Selection-changed handling runs only after the flag is cleared, and only when an
            // item is selected.
            if (m_oListBox.SelectedIndex >= 0)
                ExecuteSelecionChanged();
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            // Each item's units are appended after those of the base class.
            foreach (GText item in _items)
            {
                item.GetLogics(units);
            }
        }

        public override void SetObjectInitValues()
        {
            _resetingCache = true;
            base.SetObjectInitValues();

            // Clear collection
            if (hasChanhedItemsFromScript)
            {
                RemoveAllItems();
                _removedItems.Clear();
                hasChanhedItemsFromScript = false;
            }

            if (m_exprSelectedIndex != null && m_exprSelectedText != null)
            {
                bool indexHasTag = m_exprSelectedIndex.LogicalExpr != null && m_exprSelectedIndex.LogicalExpr.HasTagExpression;
                bool textHasTag = m_exprSelectedText.LogicalExpr != null && m_exprSelectedText.LogicalExpr.HasTagExpression;
                // Initial values are restored only when neither expression is tag-driven;
                // tag-bound selections are left to InitializeCacheFunctions.
                if (!indexHasTag && !textHasTag)
                {
                    m_exprSelectedIndex.Expression = m_exprSelectedIndex.InitialValue;
                    m_exprSelectedText.Expression = m_exprSelectedText.InitialValue;

                    int index;
                    // For example, "2" selects the third item, while "x" gives -1.
                    if (!int.TryParse(m_exprSelectedIndex.InitialValue, out index))
                        index = -1;
                    m_oListBox.SelectedIndex = index;
                }
            }

            foreach (ListBoxItem o in m_oListBox.Items)
            {
                o.Foreground = _foreground.InitialValue;
            }

            _foreground.SelectedBrush = _foreground.InitialValue;
            _resetingCache = false;
        }

        public override System.Windows.Size getDefaultSize()
        {
            // The default size is 100 wide by 125 high.
            return new System.Windows.Size(100, 125);
        }
    }
}
