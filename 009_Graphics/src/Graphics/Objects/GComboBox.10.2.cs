using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler,
        INumberOfDecimals
    {
        #region Interface IEventHandler
#if false // repeat of GComboBox.10.cs
        /// <summary>
        /// Replaces any earlier action under the same name, so the newest one wins. The index and
        /// text handlers exclude each other: once one is queued, an attempt to add the other is
        /// silently dropped.
        /// </summary>
        public void AddOnOpenActionToExecute(string name, Action oAction)
        {
            // The dictionary is created on first use, because actions may be queued before the
            // element has loaded.
            if (actionsByName == null)
            {
                actionsByName = new Dictionary<string, Action>();
            }
            lock (actionsByName)
            {
                if (actionsByName.ContainsKey(name))
                {
                    actionsByName.Remove(name);
                }
                else if (actionsByName.ContainsKey("ProcessSelectedIndexChanged") && name == "ProcessSelectedTextChanged")
                {
                    return;
                }
                else if (actionsByName.ContainsKey("ProcessSelectedTextChanged") && name == "ProcessSelectedIndexChanged")
                {
                    return;
                }
                actionsByName.Add(name, oAction);
            }
        }
        /// <summary>
        /// Runs every queued action in dictionary order. The actions are kept, so each later load
        /// runs them again.
        /// </summary>
        private void InvokeOpenActions()
        {
            if (actionsByName == null)
            {
                return;
            }
            foreach (KeyValuePair<string, Action> item in actionsByName)
            {
                item.Value.Invoke();
            }
        }
#endif
        #endregion Interface IEventHandler

#if false // repeat of GComboBox.10.cs
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set before the queued actions run, so those actions see the element as loaded.
            esignInProgress = true;
            InvokeOpenActions();
            UpdateLanguageChanged();
        }
        private void OnKeyboardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            if ((sender as ComboBox).IsEditable)
            {
                SyncSelectedValues(sender);
            }
        }
#endif
        private void OnComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            if ((sender as ComboBox).IsEditable)
            {
                if (e.Key == Key.Enter)
                {
                    SyncSelectedValues(sender);
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape puts back the text from the bound expression, dropping whatever was
                    // typed since the last sync.
                    comboBox.Text = selectedTextExpr.Expression;
                }
            }
        }

        private void SyncSelectedValues(object sender)
        {
            if (sender is ComboBox)
            {
                // Only bindings with a non-empty expression are written back, so an unbound
                // property is left untouched.
                if (selectedTextExpr.Expr != "")
                {
                    selectedTextExpr.Expression = ((ComboBox)sender).Text;
                }
                if (selectedIndex.Expr != "")
                {
                    selectedIndex.Expression = ((ComboBox)sender).SelectedIndex.ToString();
                }

            }
        }
#if false // repeat of GComboBox.10.cs
        public void ClearItemTextDictionary()
        {
            itemTextMap?.Clear();
        }
        /// <summary>
        /// Items come from one of three sources. If tag is given, it becomes the item's Tag.
        /// Otherwise a configured item supplies it, or a runtime item is built from the raw text.
        /// </summary>
        public void InsertItem(GComboBoxTagItem tag, string text, GText item, int index = 0)
        {
            ComboBoxItem lObj = new ComboBoxItem();
            string lText = text;
            if (item != null)
            {
                lText = item.Text.Expression;
                if (tag == null)
                {
                    if (Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(item.Text.Expression))
                    {
                        if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                        {
                            // The untranslated expression is kept per item, so the texts can be
                            // translated again when the language changes.
                            itemTextMap.Add(lObj, item.Text.Expr);
                            foreach (var it in ItemsList.Items)
                            {
                                if (it.Text == item.Text.Expression)
                                {
                                    lText = it.Header.Expression;
                                    break;
                                }
                            }
                        }
                    }
                    else if (item.Text.Expression != item.LastValidText.Expression)
                    {
                        // An edited text that is not yet valid shows a placeholder name, for
                        // example "NewListItem" when ParentType is "List".
                        lText = "New" + itemsList.ParentType + "Item";
                    }
                }
            }
            else
            {
                itemTextMap.Add(lObj, text);
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    lText = Kernel.Helpers.LanguageHelper.GetLanguageValue(lText);
                }
            }

            lObj.Content = lText;

            if (tag != null)
            {
                lObj.Tag = tag;
            }
            else if (item != null)
            {
                lObj.Tag = item;
            }
            else
            {
                GComboBoxRuntimeItem sourceInfo = new GComboBoxRuntimeItem();
                // The runtime name is the text plus an empty second field, for example "Pump"
                // becomes "Pump;".
                sourceInfo.TagName = string.Format("{0};{1}", text, "");
                sourceInfo.Index = index;
                lObj.Tag = sourceInfo;
            }

            // Image brushes are not applied to individual items, which fall back to white.
            lObj.Background = ((Background.SelectedBrush is ImageBrush) ? System.Windows.Media.Brushes.White : (Background.SelectedBrush));
            itemsList.Font.Load(lObj);
            if (highlightItem.SelectedBrush != null)
            {
                // The existing entry is removed first, because adding a key that is already
                // present would throw.
                if (comboBox.Resources.Contains(SystemColors.WindowBrushKey))
                {
                    comboBox.Resources.Remove(SystemColors.WindowBrushKey);
                }
                comboBox.Resources.Add(SystemColors.WindowBrushKey, highlightItem.SelectedBrush);
            }
            lObj.BorderThickness = new Thickness(0);
            comboBox.Items.Add(lObj);

            return;
        }
#endif

    }
}
