/*
 * Gives a list box object its runtime behaviour: content alignment is taken from two alignment
 * selections, and the object reports a default size. Its logical units are gathered from itself
 * and from every text item it holds. InitializeCacheFunctions rebuilds the list and then restores
 * a selection from a tag-bound index or text. SetObjectInitValues drops items changed by script
 * and returns the selection and foreground to their initial values. Both of these methods keep
 * _resetingCache set to true while they change the list.
 */
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void UpdateAlignment()
        {
            // Vertical selection 0 maps to Center, 1 to Bottom and 2 to Top; any other index
            // leaves the current alignment unchanged.
            switch (ItemsList.SelectedIndexVertical)
            {
                case 0:
                    ((ListBox)m_oListBox).VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case 1:
                    ((ListBox)m_oListBox).VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
                case 2:
                    ((ListBox)m_oListBox).VerticalContentAlignment = VerticalAlignment.Top;
                    break;
            }

            // Horizontal selection 0 maps to Left, 1 to Center and 2 to Right; other indexes
            // change nothing.
            switch (ItemsList.SelectedIndexHorizontal)
            {
                case 0:
                    ((ListBox)m_oListBox).HorizontalContentAlignment = HorizontalAlignment.Left;
                    break;
                case 1:
                    ((ListBox)m_oListBox).HorizontalContentAlignment = HorizontalAlignment.Center;
                    break;
                case 2:
                    ((ListBox)m_oListBox).HorizontalContentAlignment = HorizontalAlignment.Right;
                    break;
            }
        }

        /// <summary>
        /// Get the default Size of the box. (when add to the drawing)
        /// </summary>
        /// <returns>the default Size</returns>
        public override Size getDefaultSize()
        {
            // The new box is 100 wide and 125 high.
            return new Size(100, 125);
        }

        /// <summary>
        /// Dynamically add logics
        /// </summary>
        /// <param name="units">list of logical units</param>
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

            // Each item is treated as a GText and adds its own logical units after the base ones.
            foreach (GText itm in _items)
                itm.GetLogics(units);
        }

        /// <summary>
        /// Initialize the caches available for this type of graph. This method is very important since it will define
        /// the behavior of this object in the update function.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // The current selection is read before UpdateGListBox runs, so it is kept when neither
            // the index nor the text is bound to a tag.
            int n = ((ListBox)m_oListBox).SelectedIndex;
            _resetingCache = true;
            
            UpdateGListBox();

            if (m_exprSelectedIndex.LogicalExpr != null && ((ILogicalUnit)m_exprSelectedIndex.LogicalExpr).HasTagExpression)
            {
                // A bound index takes priority over a bound text; an expression that is not an
                // integer, such as "abc", gives -1, which means no selection.
                if (!int.TryParse(m_exprSelectedIndex.Expression, out n))
                    n = -1;
            }
            else if (m_exprSelectedText.LogicalExpr != null && ((ILogicalUnit)m_exprSelectedText.LogicalExpr).HasTagExpression)
            {
                // The first item whose content string equals the text expression is selected; if
                // none matches, n keeps the selection captured earlier.
                for (int nSelectedText = 0; nSelectedText < ((ListBox)m_oListBox).Items.Count; nSelectedText++)
                {
                    ListBoxItem oItem = ((ListBox)m_oListBox).Items[nSelectedText] as ListBoxItem;
                    if (oItem != null && oItem.Content != null && oItem.Content.ToString() == m_exprSelectedText.Expression)
                    {
                        n = nSelectedText;
                        break;
                    }
                }
            }

            ((ListBox)m_oListBox).SelectedIndex = n;
            _resetingCache = false;

            // The selection-changed handling runs only when an item is actually selected.
            if (((ListBox)m_oListBox).SelectedIndex >= 0)
            {
                ExecuteSelecionChanged();
            }
        }

        /// <summary>
        /// Define the initial values of logicval and string according to the
        /// properties defined in attributes.
        /// </summary>
        public override void SetObjectInitValues()
        {
            _resetingCache = true;

            base.SetObjectInitValues();

            // Items changed by a script are removed and the flag is cleared, so this reset happens
            // once for each set of script changes.
            if (hasChanhedItemsFromScript)
            {
                RemoveAllItems();
                _removedItems.Clear();
                hasChanhedItemsFromScript = false;
            }

            // The initial values are applied only when neither expression is tag-bound. For
            // example, an initial value of "2" selects index 2, and "x" clears the selection.
            if (m_exprSelectedIndex != null && m_exprSelectedText != null)
            {
                if (m_exprSelectedIndex.LogicalExpr == null || !((ILogicalUnit)m_exprSelectedIndex.LogicalExpr).HasTagExpression)
                {
                    if (m_exprSelectedText.LogicalExpr == null || !((ILogicalUnit)m_exprSelectedText.LogicalExpr).HasTagExpression)
                    {
                        m_exprSelectedIndex.Expression = m_exprSelectedIndex.InitialValue;
                        m_exprSelectedText.Expression = m_exprSelectedText.InitialValue;

                        int n;
                        if (!int.TryParse(m_exprSelectedIndex.InitialValue, out n))
                            n = -1;
                        ((ListBox)m_oListBox).SelectedIndex = n;
                    }
                }
            }

            // Every item and the selected brush go back to the initial foreground brush.
            foreach (ListBoxItem li in ((ListBox)m_oListBox).Items)
                li.Foreground = _foreground.InitialValue;

            _foreground.SelectedBrush = _foreground.InitialValue;

            _resetingCache = false;
        }
    }
}
