/*
 * Event handlers for the property grid's tag-editing controls. Mouse and preview events that come
 * from PhiTextBox instances are marked handled, and a mouse press focuses the box. Pressing Enter
 * in a tag auto-complete ComboBox splices the chosen suggestion into the text around the caret,
 * then pushes the box's value into a GBool property. A TagPicker's screen-tag dictionary is taken
 * from the document that owns the edited object, and every path ends by refreshing the
 * auto-complete tags.
 */
using Editors;
using Editors.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// Lógica de interacción para PropertyGrid.xaml
    /// </summary>
    public partial class PropertyGrid : UserControl, INotifyPropertyChanged
    {
        private void HandleTextBoxPreviewEvent(object sender, RoutedEventArgs e)
        {
            // The check compares exact runtime types, so a subclass of PhiTextBox does not match.
            // The `is` test in the next handler does match subclasses.
            if (e.OriginalSource.GetType() == typeof(PhiTextBox))
                e.Handled = true;
        }

        private void OnTextBoxMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PhiTextBox)
            {
                e.Handled = true;
            }
        }

        private void OnTagAutoCompleteKeyDown(object sender, KeyEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            PhiTextBox phiTextBox;
            AutoCompleteItem item;
            PropertyItem propertyItem;
            GBool gbool;
            string text,posterior;
            char[] toFind;
            string toRemove;
            int last;
            if (cb == null)
                return;

            if (e.Key != System.Windows.Input.Key.Enter)
                return;

            // If focus is not inside a TextBox, there is nothing to complete, so the drop-down is
            // just closed.
            if (!(Keyboard.FocusedElement is TextBox))
            {
                cb.IsDropDownOpen = false;
                return;
            }

            // Walks up the visual tree from the focused inner TextBox to the PhiTextBox that
            // contains it.
            phiTextBox = WPFHelper.GetVisualParent<PhiTextBox>(Keyboard.FocusedElement as Visual);
            if (phiTextBox != null && phiTextBox.ACBox.AdapterSelectedItem != null)
            {
                item = phiTextBox.ACBox.AdapterSelectedItem as AutoCompleteItem;
                if (item != null)
                {
                    text = null;
                    int caretIndex = phiTextBox.ACBox.TextBox.SelectionStart;
                    if (caretIndex >= 0)
                    {
                        // Splits the text at the caret. The token being typed runs from the last
                        // '@' or '#' before the caret up to the first delimiter after it. For
                        // example, with "x+@Mot1*2" and the caret after "x+@Mo", text becomes "x+"
                        // and posterior becomes "*2", so the result is "x+" + Name + "*2".
                        text = phiTextBox.ACBox.TextBox.Text.Substring(0, caretIndex);
                        posterior = phiTextBox.ACBox.TextBox.Text.Substring(caretIndex);
                        int lastAt = text.LastIndexOf('@');
                        int lastNumeral = text.LastIndexOf('#');
                        last = Math.Max(lastAt, lastNumeral);
                        // The '@' or '#' marker itself is dropped. With no marker before the
                        // caret, everything before the caret is discarded.
                        if (last >= 0)
                            text = text.Substring(0, last);
                        else
                            text = "";
                        toFind = new char[] {' ', '\n', '\r', '`', '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')',
                            '-', '+', '=', '{', '}', ';', '\'', '"', ',', '/', '\\', '|'};
                        toRemove = null;
                        for(int i = 0; i < posterior.Length; i++)
                        {
                            if (Array.Exists(toFind, (char c) => { return c == posterior[i]; }))
                            {
                                toRemove = posterior[i].ToString();
                                break;
                            }
                        }
                        // If no delimiter follows the caret, the rest of the text after the caret
                        // is discarded.
                        if (toRemove != null)
                            posterior = posterior.Substring(posterior.IndexOf(toRemove));
                        else
                            posterior = "";
                        text = text + item.Name + posterior;
                    }

                    // Falls back to the bare suggestion name when the caret index was negative.
                    if (text == null)
                        text = item.Name;
                    phiTextBox.ACBox.Text = text;
                    // Moves the caret to the end of the new text.
                    phiTextBox.ACBox.TextBox.SelectionStart = phiTextBox.ACBox.Text.Length;
                }
            }

            // Runs whenever a PhiTextBox was found, even if no suggestion was selected. cb.Tag
            // must hold the PropertyItem whose value is a GBool.
            if (phiTextBox != null)
            {
                propertyItem = cb.Tag as PropertyItem;
                if (propertyItem != null)
                {
                    gbool = (propertyItem.Value as GBool);
                    if (gbool != null)
                        gbool.ForceExpression(phiTextBox.Valor);
                }
            }

            // Every Enter press that reaches this point leaves the drop-down closed.
            cb.IsDropDownOpen = false;
        }

        private void FocusTextBoxOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is PhiTextBox)
            {
                ((PhiTextBox)sender).Focus();
            }
        }

        private void SyncScreenTagsDictionary(object sender, EventArgs e)
        {
            FrameworkElement source;
            PropertyItem prop;
            GPropEditTag editor;
            AbstractGObject o;
            GDocument operationObject;

            // The chain must resolve as DataContext, PropertyItem, GPropEditTag, its
            // AbstractGObject container, the parent GDocument, then ScreenTags.Dic. Any null link
            // skips the assignment, but the refresh still runs.
            source = sender as FrameworkElement;
            if (source == null || source.DataContext == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            prop = source.DataContext as PropertyItem;
            if (prop == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            editor = prop.Value as GPropEditTag;

            if (editor == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            o = editor.Container as AbstractGObject;

            if (o == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            operationObject = o.ParentDocument;
            if (operationObject == null) 
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            if (operationObject.ScreenTags == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            if(operationObject.ScreenTags.Dic == null)
            {
                UpdateAutoCompleteScreenTags();
                return;
            }

            ((TagPicker)sender).ScreenTagsDictionary = operationObject.ScreenTags.Dic;
            // The sender must be a TagPicker, as the direct cast above requires. Its dictionary is
            // set before the refresh so the refresh sees the document's tags.
            UpdateAutoCompleteScreenTags();
        }
    }
}
