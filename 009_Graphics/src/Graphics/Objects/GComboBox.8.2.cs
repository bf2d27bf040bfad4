using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using Program = ConfigSuite.RuntimeConfiguration.Program;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GComboBox.8.cs
        /// <summary>
        /// Loads the saved look. Outside runtime, only the colours of the content control are set.
        /// Once subscribed, colours also apply to the plain component, values saved for opening are
        /// moved into the bindings, and read-only blocking is hooked.
        /// </summary>
        protected override void LoadComponentData()
        {
            // Built before the viability check, so the map exists even when loading stops early.
            if (itemTextMap == null)
            {
                itemTextMap = new Dictionary<ComboBoxItem, string>();
            }
            if (!CheckViability())
            {
                return;
            }
            // Set before the base load so the text expression is parsed with reserved words
            // allowed.
            selectedTextExpr.AcceptReservedWords = true;
            base.LoadComponentData();

            if (!IsSubscribed)
            {
                if (!Program.IsRuntime && ContentControlComponent != null)
                {
                    // A brush whose colour is driven dynamically is left alone, so the saved
                    // static colour does not override it.
                    if (!foregroundBrush.DynamicChanged)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                    }
                    if (!backgroundBrush.DynamicChanged)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Background = backgroundBrush.SelectedBrush;
                        var dispatcher = DispatcherObject;
                        if (dispatcher != null)
                        {
                            // Queued on the dispatcher rather than run now, so the refresh happens
                            // after the current layout pass.
                            dispatcher.InvokeAsync(new Action(RefreshEditorBackground));
                        }
                    }
                }
            }
            else
            {
                if (!foregroundBrush.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                    }
                    else
                    {
                        ((ComboBox)((Grid)Component).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                    }
                }
                if (!backgroundBrush.DynamicChanged)
                {
                    if (ContentControlComponent != null)
                    {
                        ((ComboBox)((Grid)ContentControlComponent).Children[0]).Background = backgroundBrush.SelectedBrush;
                        var dispatcher = DispatcherObject;
                        if (dispatcher != null)
                        {
                            dispatcher.InvokeAsync(new Action(RefreshContentBackground));
                        }
                    }
                    else
                    {
                        ((ComboBox)((Grid)Component).Children[0]).Background = backgroundBrush.SelectedBrush;
                        var dispatcher = DispatcherObject;
                        if (dispatcher != null)
                        {
                            dispatcher.InvokeAsync(new Action(RefreshComponentBackground));
                        }
                    }
                }

                // Cleared before consuming the opening values, so a second load does not apply
                // them again.
                OnOpenUpdated = false;
                if (IsSubscribed)
                {
                    if (SelectedIndex.OnOpenValue != null)
                    {
                        SelectedIndex.Expression  = SelectedIndex.OnOpenValue;
                    }
                    SelectedIndex.OnOpenValue = null;
                    if (SelectedText.OnOpenValue != null)
                    {
                        string openText;
                        ComboBox box = comboBox;
                        // The text is pushed to the box as well as the binding, so it shows before
                        // any item is matched.
                        SelectedText.Expression = openText = SelectedText.OnOpenValue;
                        box.Text = openText;
                        SelectedText.OnOpenValue = null;
                    }
                }
                // Added on every subscribed load, so a repeated load attaches the handler again.
                comboBox.DropDownOpened += OnDropDownOpened;
            }

            UpdateComboBoxStyle();
            Background.UpdateImageSource();
            Foreground.UpdateImageSource();

            UpdateAlignment();
        }

        public override Size getDefaultSize()
        {
            return new Size(80, 25);
        }

        public void UpdateAlignment()
        {
            // Index 0 is Center, not Top, so the order here differs from the horizontal list.
            // Values outside 0–2 leave the current alignment unchanged.
            switch (ItemsList.SelectedIndexVertical)
            {
                case 0:
                    comboBox.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case 1:
                    comboBox.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
                case 2:
                    comboBox.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
            }
            switch (ItemsList.SelectedIndexHorizontal)
            {
                case 0:
                    comboBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                    break;
                case 1:
                    comboBox.HorizontalContentAlignment = HorizontalAlignment.Center;
                    break;
                case 2:
                    comboBox.HorizontalContentAlignment = HorizontalAlignment.Right;
                    break;
            }
        }
#endif

        private void OnDropDownOpened(object o, EventArgs e)
        {
            // Closes the list as soon as it opens, so a read-only user can see the current value
            // but cannot pick another.
            if (Kernel.Security.PermissionHandler.IsReadOnly())
            {
                comboBox.IsDropDownOpen = false;
                return;
            }
        }

        #region IGObject

#if false // repeat of GComboBox.8.cs
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

            // Each item's logic is added after the element's own, so callers get the element
            // first.
            foreach (var t in comboItems)
            {
                t.GetLogics(units);
            }
        }
#endif
        #endregion

#if false // repeat of GComboBox.8.cs
        /// <summary>
        /// Picks the initial selection after the items are rebuilt. If the index binding is absent
        /// or tag-driven, the index expression is parsed as a literal number, and anything
        /// unparsable gives -1, meaning no selection. Otherwise a tag-driven text binding selects
        /// the first item whose content text equals the expression exactly. If neither case
        /// applies, the control's previous index is kept.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            int index, i;
            ComboBoxItem item;
            base.InitializeCacheFunctions();
            index = comboBox.SelectedIndex;
            // Stays true while the selection is set in code, so handlers that check it can tell
            // this apart from a user choice.
            isInitializing = true;
            UpdateGComboBox();
            if (selectedIndex.LogicalExpr == null || ((ILogicalUnit)selectedIndex.LogicalExpr).HasTagExpression)
            {
                if (!int.TryParse(selectedIndex.Expression, out index))
                {
                    index = -1;
                }
            }
            else if (selectedTextExpr.LogicalExpr != null && ((ILogicalUnit)selectedTextExpr.LogicalExpr).HasTagExpression)
            {
                for (i = 0; i < comboBox.Items.Count; i++)
                {
                    item = comboBox.Items[i] as ComboBoxItem;
                    if (item == null)
                    {
                        continue;
                    }
                    if (item.Content == null)
                    {
                        continue;
                    }
                    if (item.Content.ToString() == selectedTextExpr.Expression)
                    {
                        index = i;
                        break;
                    }
                }
            }
            comboBox.SelectedIndex = index;
            isInitializing = false;
            // Selection logic is subscribed only when an item ended up selected, so -1 leaves it
            // unsubscribed.
            if (comboBox.SelectedIndex >= 0)
            {
                SubscribeSelectionLogic();
            }
        }
#endif
    }

}
