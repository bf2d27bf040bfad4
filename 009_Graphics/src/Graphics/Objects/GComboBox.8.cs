/*
 * Part of a combo box graphic object. When its component data loads, it applies foreground and
 * background brushes to the inner WPF ComboBox and restores selection values stored for opening.
 * It also closes the drop-down again when PermissionHandler reports read-only. LoadComponentData
 * stops early unless CheckViability passes, then hands off to the base loader and finishes with
 * style, image sources and content alignment. InitializeCacheFunctions rebuilds the items through
 * UpdateGComboBox, then picks a starting index from a constant selected-index expression, or else
 * from a constant selected-text expression matched against item content.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Security;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Vererbte Methoden

        protected override void LoadComponentData()
        {
            // The dictionary is created before the viability check, so it exists even when loading
            // returns early.
            if (itemTexts == null)
            {
                //Absolute First Time Init...
                itemTexts = new Dictionary<ComboBoxItem, string>();
            }
            if (!CheckViability())
            {
                return;
            }
            selectedText.AcceptReservedWords = true;
            base.LoadComponentData();

            if (IsSubscribed)
            {
                // Brushes are pushed only when the property is not dynamically changed. The inner
                // ComboBox is the first child of the Grid held in ContentControlComponent if that
                // is set, otherwise in Component.
                if (!foreground.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = foreground.SelectedBrush;
                    }
                    else
                    {
                        ((ComboBox)((Grid)Component).Children[0]).Foreground = foreground.SelectedBrush;
                    }
                }
                if (!background.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Background = background.SelectedBrush;
                        // The background refresh is queued on the dispatcher, so it runs after
                        // this method returns rather than inline.
                        DispatcherObject?.InvokeAsync(RefreshContentBackground);
                    }
                    else
                    {
                        ((ComboBox)((Grid)Component).Children[0]).Background = background.SelectedBrush;
                        DispatcherObject?.InvokeAsync(RefreshComponentBackground);
                    }
                }

                OnOpenUpdated = false;
                // An opening value replaces the expression and is then cleared, so it takes effect
                // only once.
                if (SelectedIndex.OnOpenValue != null)
                {
                    SelectedIndex.Expression = SelectedIndex.OnOpenValue;
                    SelectedIndex.OnOpenValue = null;
                }
                if (SelectedText.OnOpenValue != null)
                {
                    // The opening text is written to both the visible control and the expression,
                    // keeping them equal.
                    comboBox.Text = SelectedText.Expression = SelectedText.OnOpenValue;
                    SelectedText.OnOpenValue = null;
                }
                comboBox.DropDownOpened += OnComboDropDownOpened;
            }
            else if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && ContentControlComponent != null)
            {
                if (!foreground.DynamicChanged)
                {
                    ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = foreground.SelectedBrush;
                }
                if (!background.DynamicChanged)
                {
                    ((ComboBox)((Grid)ContentControlComponent).Children[0]).Background = background.SelectedBrush;
                    DispatcherObject?.InvokeAsync(RefreshContentBackground);
                }
            }

            UpdateComboBoxStyle();
            Background.UpdateImageSource();
            Foreground.UpdateImageSource();
            UpdateAlignment();
        }

        #endregion

        public void UpdateAlignment()
        {
            // Indices 0, 1 and 2 map to Left, Center and Right, and to Top, Center and Bottom
            // below. Any other value leaves the current alignment unchanged.
            switch (ItemsList.SelectedIndexHorizontal)
            {
                case 0:
                    comboBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
                case 1:
                    comboBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    break;
                case 2:
                    comboBox.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    break;
            }
            switch (ItemsList.SelectedIndexVertical)
            {
                case 0:
                    comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                    break;
                case 1:
                    comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                    break;
                case 2:
                    comboBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                    break;
            }
        }

        private void OnComboDropDownOpened(object sender, System.EventArgs e)
        {
            if (PermissionHandler.IsReadOnly())
            {
                comboBox.IsDropDownOpen = false;
            }
        }

        public override System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(80, 25);
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            // Logic units of every combo item are appended after the object's own units.
            foreach (var cb in comboItems)
            {
                cb.GetLogics(units);
            }
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // The current index is the fallback when neither expression is a tag-free logical
            // expression.
            int newindopt = comboBox.SelectedIndex;
            // The initializing flag is raised while items are rebuilt and the index is assigned,
            // and lowered only afterwards.
            initializing = true;
            UpdateGComboBox();

            if (selectedIndex.LogicalExpr != null && !selectedIndex.LogicalExpr.HasTagExpression)
            {
                // For example, "2" selects index 2, while "abc" yields -1 and clears the
                // selection.
                if (!Int32.TryParse(selectedIndex.Expression, out newindopt))
                {
                    newindopt = -1;
                }
            }
            else if (selectedText.LogicalExpr != null && !selectedText.LogicalExpr.HasTagExpression)
            {
                // The first item whose content string equals the expression wins. If none match,
                // the earlier index stays.
                for (int nIndOpt = 0; nIndOpt < comboBox.Items.Count; nIndOpt++)
                {
                    ComboBoxItem cbitm = comboBox.Items[nIndOpt] as ComboBoxItem;
                    if (cbitm != null && cbitm.Content != null)
                    {
                        if (cbitm.Content.ToString() == selectedText.Expression)
                        {
                            newindopt = nIndOpt;
                            break;
                        }
                    }
                }
            }

            comboBox.SelectedIndex = newindopt;
            initializing = false;
            // SyncSelectionLogic runs only when an item is actually selected, so an index of -1
            // skips it.
            if (comboBox.SelectedIndex >= 0)
            {
                SyncSelectionLogic();
            }
        }
    }
}
