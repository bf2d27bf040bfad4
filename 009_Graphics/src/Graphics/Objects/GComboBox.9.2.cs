/*
 * Resets a combo box graphics object to its initial values and attaches it to, or detaches it
 * from, a runtime engine. Items whose text starts with "#" or that are flagged as address tags are
 * handled as tag-backed: their tag is subscribed and registered under the item's position. Any
 * other item is inserted directly as fixed text. SetObjectInitValues rebuilds the items only when
 * a refresh is pending, then restores the initial selection and foreground. Subscribe creates its
 * runtime collections on first use, then either hooks the combo box events and applies a literal
 * selection, or unhooks the events and clears all runtime state.
 */
using Graphics.View;
using Kernel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.AttributeHelper;
using Graphics.Language;
using Graphics.Objects.Properties;
using Graphics.View.GraphicsObjects;
using Graphics.View.GraphicsObjects.Handle;
using Kernel.Action;
using Kernel.Action.Base;
using Kernel.Action.Events;
using Kernel.Action.Logic;
using Kernel.Attributes;
using Kernel.Engine;
using Kernel.Engine.Plugins.Processors;
using Kernel.Logic;
using Kernel.Tag;
using Utility;
using Utility.Arithmetic.Expression;

namespace Graphics.Objects
{
    #region public class GComboBox

    /// <summary>
    /// Classe eSuite usata per definire l'oggetto Combobox.
    /// </summary>
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region public GComboBox

        /// <inheritdoc/>
        public override void SetObjectInitValues()
        {
            // The flag stays true until the last line, so it covers the base reset and the item
            // rebuild below.
            isInitializing = true;

            base.SetObjectInitValues();

            // Items are rebuilt only while a refresh is pending, and the flag is cleared
            // afterwards so the next reset skips this block.
            if (isRefreshing)
            {
                RemoveAllItems();
                pendingObjects.Clear();

                // The counter is each item's position in comboItems and is passed as its index. It
                // advances for fixed-text items too, so a tag item that is third in the list gets
                // index 2.
                var selItemCount = 0;
                foreach (var item in comboItems)
                {
                    // Tag-backed items subscribe with LastValidText rather than Text.
                    if (item.AddressTag || item.Text.Expr.StartsWith("#"))
                    {
                        item.SubscribeQualities(Engine, true);
                        SubscribeTag(Engine, true, item.LastValidText.Expr, selItemCount, this, "");
                        RegisterItemTag(item.LastValidText.Expr, selItemCount, true, "");
                    }
                    else
                    {
                        // Fixed-text items are inserted from Text.Expr here, while Subscribe
                        // inserts them from Text.Expression.
                        InsertItem(null, item.Text.Expr, item, 0);
                    }

                    selItemCount++;
                }

                isRefreshing = false;
            }

            if (selectedIndex != null && selectedTextExpr != null)
            {
                // The initial selection is restored only when neither the index nor the text
                // property is driven by a tag expression.
                if (selectedIndex.LogicalExpr == null || !selectedIndex.LogicalExpr.HasTagExpression)
                {
                    if (selectedTextExpr.LogicalExpr == null || !selectedTextExpr.LogicalExpr.HasTagExpression)
                    {
                        selectedIndex.Expression = selectedIndex.InitialValue;
                        selectedTextExpr.Expression = selectedTextExpr.InitialValue;

                        // A non-numeric initial index falls back to -1, which clears the WPF
                        // selection.
                        if (!int.TryParse(selectedIndex.InitialValue, out var i))
                        {
                            i = -1;
                        }

                        comboBox.SelectedIndex = i;
                    }
                }
            }

            // Every entry is cast to ComboBoxItem, so any other item type here throws.
            foreach (var item in comboBox.Items)
            {
                ((ComboBoxItem)item).Foreground = foregroundBrush.InitialValue;
            }

            foregroundBrush.SelectedBrush = foregroundBrush.InitialValue;

            if (actionsByName != null)
            {
                actionsByName.Clear();
            }

            isInitializing = false;
        }


        #endregion

        #region Runtime

        /// <inheritdoc />
        public override void Subscribe(IEngine eng, bool activate)
        {
            // Each collection is created only when it is null, so a later subscribe reuses the
            // existing instances.
            if (pendingObjects == null)
            {
                pendingObjects = new List<object>();
            }
            if (runtimeItems == null)
            {
                runtimeItems = new List<GComboBoxRuntimeItem>();
            }
            if (ItemSelections == null)
            {
                ItemSelections = new Dictionary<GComboBoxRuntimeItem, bool>();
            }
            if (itemEvents == null)
            {
                itemEvents = new Dictionary<GComboBoxRuntimeItem, IEvent>();
            }
            if (itemTagProperties == null)
            {
                itemTagProperties = new Dictionary<GComboBoxRuntimeItem, ITagProperty>();
            }

            UpdateLanguageChanged();

            var selItemCount = 0;

            base.Subscribe(eng, activate);

            foreach (var item in comboItems)
            {
                if (item.AddressTag || item.Text.Expr.StartsWith("#"))
                {
                    item.SubscribeQualities(eng, activate);
                    SubscribeTag(eng, activate, item.LastValidText.Expr, selItemCount, this, "");
                    RegisterItemTag(item.LastValidText.Expr, selItemCount, activate, "");
                }
                else
                {
                    // On deactivation fixed-text items are not inserted, and all items are removed
                    // further down.
                    if (activate)
                    {
                        InsertItem(null, item.Text.Expression, item, 0);
                    }
                }

                selItemCount++;
            }

            if (activate)
            {
                // The count is taken after the fixed-text items have been inserted.
                ItemCount = comboBox.Items.Count;
                comboBox.SelectionChanged += OnComboSelectionChanged;
                comboBox.PreviewKeyUp += OnComboBoxKeyDown;
                comboBox.PreviewLostKeyboardFocus += OnKeyboardFocusChanged;
                comboBox.Loaded += OnLoaded;

                // A non-empty index takes priority and returns early, so the selected text is
                // never applied. For example, "2" selects the third item. An expression or a
                // non-numeric value selects nothing but still returns.
                if (selectedIndex != null && !string.IsNullOrEmpty(selectedIndex.Expr))
                {
                    if (!selectedIndex.IsExpression(selectedIndex.Expr))
                    {
                        if (int.TryParse(selectedIndex.Expr, out var i))
                        {
                            comboBox.SelectedIndex = i;
                        }
                    }
                    return;
                }

                if (selectedTextExpr != null)
                {
                    // Selection by text is applied only when the text is a literal and not an
                    // expression.
                    if (!selectedTextExpr.IsExpression(selectedTextExpr.Expr))
                    {
                        SetSelectedText();
                    }
                }
            }
            else
            {
                // The counter is not reset after the loop above, so indices passed here continue
                // from the number of configured items.
                if (ItemSelections != null)
                {
                    foreach (var selection in ItemSelections)
                    {
                        if (selection.Value)
                        {
                            // TagName must hold a ';', because its first part is the tag and its
                            // second part is the extra argument. The stored _engine is used here,
                            // not eng.
                            SubscribeTag(_engine, false, selection.Key.TagName.Split(';')[0], selItemCount, this, selection.Key.TagName.Split(';')[1]);
                        }

                        selItemCount++;
                    }
                }

                if (pendingObjects != null)
                {
                    pendingObjects.Clear();
                }
                if (runtimeItems != null)
                {
                    runtimeItems.Clear();
                }
                if (ItemSelections != null)
                {
                    ItemSelections.Clear();
                }

                // DropDownOpened is detached here, although this method does not attach it.
                comboBox.SelectionChanged -= OnComboSelectionChanged;
                comboBox.PreviewKeyUp -= OnComboBoxKeyDown;
                comboBox.PreviewLostKeyboardFocus -= OnKeyboardFocusChanged;
                comboBox.Loaded -= OnLoaded;
                comboBox.DropDownOpened -= OnDropDownOpened;
                comboBox.Items.Clear();
            }
        }

        #endregion
    }

    #endregion
}
