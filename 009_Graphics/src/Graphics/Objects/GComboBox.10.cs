/*
 * Part of a combo box graphic object that handles its loading, focus and key events and builds the
 * items of its drop-down. Named actions registered through AddOnOpenActionToExecute run when the
 * control loads, before the language refresh. For an editable combo box, the typed text and
 * selected index are written back into the selectedText and selectedIndex expressions on a focus
 * change or on Enter, and Escape restores the text from selectedText. InsertItem creates each
 * ComboBoxItem, picks its shown text and its tag from the tag, the GText item or the plain text,
 * and records translatable texts in itemTexts.
 */
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Tag;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region [Events]

        /// <summary>
        /// Stores an action under a name and replaces any action already stored under that name.
        /// </summary>
        public void AddOnOpenActionToExecute(string name, Action oAction)
        {
            // Created on first use, so a combo box with no registered actions keeps it null and
            // InvokeOpenActions returns early.
            if (actionsByName == null)
                actionsByName = new Dictionary<string, Action>();

            var dctHandle = actionsByName;

            lock (dctHandle)
            {
                if (actionsByName.ContainsKey(name))
                    actionsByName.Remove(name);

                // Registering an index action replaces any action stored under ProcessSelectedTextChanged.
                if (name != "ProcessSelectedTextChanged")
                {
                    if (name == "ProcessSelectedIndexChanged")
                    {
                        if (actionsByName.ContainsKey("ProcessSelectedTextChanged"))
                            actionsByName.Remove("ProcessSelectedTextChanged");
                    }

                    actionsByName.Add(name, oAction);
                }
                else
                {
                    // An index action already registered takes precedence, so the text action is
                    // dropped without notice.
                    if (actionsByName.ContainsKey("ProcessSelectedIndexChanged"))
                        return;

                    actionsByName.Add("ProcessSelectedTextChanged", oAction);
                }
            }
        }

        private void InvokeOpenActions() {
            if (actionsByName == null)
                return;

            // Runs every registered action in the dictionary's enumeration order.
            foreach (var item in actionsByName)
                item.Value();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            esignInProgress = true;

            InvokeOpenActions();
            UpdateLanguageChanged();
        }

        private void OnKeyboardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A non-editable combo box returns early, because only typed text needs copying back
            // to the model.
            if (!((ComboBox)sender).IsEditable)
                return;
        
            UpdateModelFromComboBox(sender);
        }

        private void OnComboKeyDown(object sender, KeyEventArgs e)
        {
            if (!((ComboBox)sender).IsEditable)
                return;

            if (e.Key == Key.Enter)
            {
                UpdateModelFromComboBox(sender);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape throws away the typed text and shows the last committed expression again.
                comboBox.Text = selectedText.Expression;
            }
        }

        private void UpdateModelFromComboBox(object sender)
        {
            if (sender is ComboBox)
            {
                // Each expression is written only when its Expr is non-empty, so a combo box bound
                // only to an index never gets its text expression overwritten, and the same holds
                // the other way round.
                if (selectedText.Expr != "")
                    selectedText.Expression = ((ComboBox)sender).Text;

                if (selectedIndex.Expr != "")
                    selectedIndex.Expression = ((ComboBox)sender).SelectedIndex.ToString();
            }
        }

        #endregion

        #region [UserControl Specific Methods]

        public void ClearItemTextDictionary()
        {
            if (itemTexts != null)
                itemTexts.Clear();
        }

        public void InsertItem(GComboBoxTagItem tag, string text, GText item, int index = 0)
        {
            var oCbitem = new ComboBoxItem();

            var strText = text;

            if (item != null)
            {
                strText = item.Text.Expression;

                // With no tag, a text that isn't a string constant and differs from LastValidText
                // is shown as a placeholder such as "NewXItem", where X is itemsList.ParentType.
                if (tag == null)
                {
                    // When languages are enabled, the raw Expr is recorded. The shown text becomes
                    // the Header of the first ItemsList entry whose Text equals the expression, or
                    // stays the expression if no entry matches.
                    if (Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(item.Text.Expression))
                    {
                        if (LanguageHelper.IsLanguageEnabled)
                        {
                            itemTexts.Add(oCbitem, item.Text.Expr);

                            foreach (GItem oItem in ItemsList.Items)
                            {
                                if (oItem.Text == item.Text.Expression)
                                {
                                    strText = oItem.Header.Expression;
                                    break;
                                }
                            }
                        }
                    }
                    else if (item.Text.Expression != item.LastValidText.Expression)
                        strText = string.Format(
                            "New{0}Item",
                            itemsList.ParentType);
                }
            }
            else
            {
                // A plain text is always recorded in itemTexts, and it is translated through
                // LanguageHelper only when languages are enabled.
                itemTexts.Add(oCbitem, text);

                if (LanguageHelper.IsLanguageEnabled)
                {
                    strText = LanguageHelper.GetLanguageValue(
                        strText);
                }
            }

            oCbitem.Content = strText;

            if (tag != null)
                oCbitem.Tag = tag;
            else if (item != null)
                oCbitem.Tag = item;
            else
            {
                // An item with neither a tag nor a GText gets a runtime tag. Its TagName is the
                // text followed by ';' and an empty second part, for example "Red;", and it
                // carries the given index.
                GComboBoxRuntimeItem oRItem = new GComboBoxRuntimeItem();
                oRItem.TagName = string.Format(
                    "{0};{1}",
                    text,
                    "");

                oRItem.Index = index;
                oCbitem.Tag = oRItem;
            }

            // An image brush isn't used as the item background, so such items get white instead.
            // Any other brush is applied as it is.
            oCbitem.Background = Background.SelectedBrush is ImageBrush ? System.Windows.Media.Brushes.White : Background.SelectedBrush;

            itemsList.Font.Load(oCbitem);

            if (highlightItem.SelectedBrush != null)
            {
                // The key is removed first because ResourceDictionary.Add throws on a key that
                // already exists. This replaces the brush the combo box resolves for
                // SystemColors.WindowBrushKey.
                if (comboBox.Resources.Contains(SystemColors.WindowBrushKey))
                    comboBox.Resources.Remove(SystemColors.WindowBrushKey);

                comboBox.Resources.Add(SystemColors.WindowBrushKey, highlightItem.SelectedBrush);
            }

            oCbitem.BorderThickness = new Thickness(0);

            comboBox.Items.Add(oCbitem);
        }

        #endregion
    }
}
