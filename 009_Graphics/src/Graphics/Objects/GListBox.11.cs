/*
 * Builds and keeps in step a WPF ListBox inside a graphics object. InsertItem wraps plain text or
 * a GText in a ListBoxItem whose Content is the shown text and whose Tag points back to its
 * source, and also applies the background, font and highlight brush. ProcessSelectedIndexChanged
 * copies a connected tag's value into the selected-index expression and pushes that value into the
 * ListBox. The SelectionChanged handler can ask for an electronic signature and roll the selection
 * back when it is refused. The shared checkEsignOnChanged flag keeps selection changes made by
 * code from prompting for a signature.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// The shown text is chosen in this order: the item's expression replaces text; a
        /// string-constant expression with languages enabled shows the header of the matching
        /// ItemsList entry; an edited, not yet valid expression shows a placeholder. With no item,
        /// the raw text is translated. index is used only for the runtime item.
        /// </summary>
        public void InsertItem(GListBoxTagItem tag, string text, GText item, int index = 0)
        {
            ListBoxItem listBoxItem = new ListBoxItem();
            string content = text;

            if (item != null)
            {
                content = item.Text.Expression;
                if (tag == null)
                {
                    if (Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(item.Text.Expression))
                    {
                        if (LanguageHelper.IsLanguageEnabled)
                        {
                            // Keeps the untranslated text for this ListBoxItem, which is always a
                            // new object, so the key is never a duplicate.
                            _itemTextDictionary.Add(listBoxItem, item.Text.Expr);
                            foreach (GItem listItem in ItemsList.Items)
                            {
                                if (listItem.Text == item.Text.Expression)
                                {
                                    // The first matching entry wins.
                                    content = listItem.Header.Expression;
                                    break;
                                }
                            }
                        }
                    }
                    else if (item.Text.Expression != item.LastValidText.Expression)
                    {
                        // The placeholder stays while the current expression differs from the last
                        // valid one.
                        content = StringTable.GListBox_NewItemContent;
                    }
                }
            }
            else
            {
                _itemTextDictionary.Add(listBoxItem, text);
                if (LanguageHelper.IsLanguageEnabled)
                    content = LanguageHelper.GetLanguageValue(content);
            }

            listBoxItem.Content = content;

            if (tag != null)
            {
                listBoxItem.Tag = tag;
            }
            else if (item != null)
            {
                listBoxItem.Tag = item;
            }
            else
            {
                GListBoxRuntimeItem runtimeItem = new GListBoxRuntimeItem();
                // The second field is empty, so text "Item1" gives TagName "Item1;".
                runtimeItem.TagName = string.Format("{0};{1}", text, "");
                runtimeItem.Index = index;
                listBoxItem.Tag = runtimeItem;
            }

            // An image brush is not copied onto each item; the item stays transparent so the
            // list's own image shows through.
            listBoxItem.Background = Background.SelectedBrush is ImageBrush ? Brushes.Transparent : Background.SelectedBrush;
            _gtItems.Font.Load(listBoxItem);

            ListBox listBox = (ListBox)m_oListBox;
            if (_highlightItem.SelectedBrush != null)
            {
                // The old entry is removed first because ResourceDictionary.Add throws on an
                // existing key.
                if (listBox.Resources.Contains(SystemColors.WindowBrushKey))
                    listBox.Resources.Remove(SystemColors.WindowBrushKey);
                listBox.Resources.Add(SystemColors.WindowBrushKey, _highlightItem.SelectedBrush);
            }

            listBoxItem.BorderThickness = new Thickness(0d);
            listBox.Items.Add(listBoxItem);
        }

        private void ProcessSelectedIndexChanged()
        {
            ListBox listBox = (ListBox)m_oListBox;
            try
            {
                if (ViewerTagManager.IsConnected && m_exprSelectedIndex.Expr != "")
                {
                    string propertyName = ViewerTagManager.GetPropertyFromName(m_exprSelectedIndex.Expr);
                    ITagProperty tagProperty = null;
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        // The property name has the form "tag;index"; a non-numeric index throws a
                        // FormatException, which the catch below ignores.
                        string[] parts = propertyName.Split(';');
                        tagProperty = ViewerTagManager.GetTagProperty(parts[0], int.Parse(parts[1]), true);
                    }

                    // The tag value is copied only when it differs from the current selection and
                    // is within range: with 3 items, values up to 2 are accepted.
                    if (tagProperty != null
                        && m_exprSelectedIndex.Expression != listBox.SelectedIndex.ToString()
                        && listBox.Items.Count > tagProperty.ValueInt)
                    {
                        m_exprSelectedIndex.Expression = tagProperty.ValueString;
                    }
                }

                // Clearing the flag stops the SelectionChanged handler from asking for a signature
                // for this change made by code. Negative values become -1, meaning no selection.
                checkEsignOnChanged = false;
                int selectedIndex = Convert.ToInt32(m_exprSelectedIndex.Expression);
                listBox.SelectedIndex = selectedIndex < 0 ? -1 : selectedIndex;
                checkEsignOnChanged = true;
            }
            catch (FormatException)
            {
            }
            finally
            {
                checkEsignOnChanged = true;
            }

            // Raised even when parsing failed.
            SetChanged("SelectedIndex");
        }

        private void ProcessSelectedTextChanged()
        {
            try
            {
                SetSelectedText();
            }
            catch (FormatException)
            {
            }

            SetChanged("SelectedText");
        }

        private void UpdateListBoxBackground(ListBox lb, Brush color)
        {
            if (lb == null || color == null)
                return;

            lb.Background = color;
            foreach (ListBoxItem listBoxItem in lb.Items)
            {
                listBoxItem.Background = color is ImageBrush ? Brushes.Transparent : color;
            }
        }

        private void m_oListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the cache is being reset.
            if (_resetingCache)
                return;

            ListBox listBox = (ListBox)m_oListBox;

            if (checkEsignOnChanged && ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                ListBoxItem selectedItem = listBox.SelectedItem as ListBoxItem;
                if (selectedItem != null)
                    _esign.ValueParam = selectedItem.Content.ToString();

                // A refused signature restores the removed item with the flag cleared. Setting
                // SelectedItem fires this handler again, which then skips the prompt and handles
                // the restored selection.
                if (!EsignHelper.ShowEsignWindow(this, ""))
                {
                    checkEsignOnChanged = false;
                    if (e.RemovedItems.Count > 0)
                        listBox.SelectedItem = e.RemovedItems[0];
                    else
                        listBox.SelectedItem = null;
                    return;
                }
            }

            checkEsignOnChanged = true;

            // Only the first added item updates the selected text, index and style.
            if (e.AddedItems.Count > 0)
            {
                ListBoxItem addedItem = e.AddedItems[0] as ListBoxItem;
                UpdateSelectedText(addedItem);
                UpdateSelectedIndex(addedItem);
                UpdateListStyle(addedItem);
            }

            ExecuteSelecionChanged();
        }
    }
}
