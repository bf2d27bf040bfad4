/*
 * Keeps the combo box's selection and text in step with the selected-text expression. While the
 * viewer runs, that expression is first refreshed from the bound tag's current value. The method
 * then looks for an item whose content equals the expression. It selects the first such item, or
 * clears the selection when there is none. The esignInProgress flag is false only while these
 * control writes happen.
 */
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System;
using System.Drawing.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
    {
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
        {
        public void SetSelectedText()
        {
            if (ViewerTagManager.IsRunning)
            {
                if (selectedText.Expr != "")
                {
                    string str = ViewerTagManager.GetPropertyFromName(selectedText.Expr);
                    ITagProperty ITagPropertyData = null;
                    if (!string.IsNullOrEmpty(str))
                    {
                        // The property string is read as name and index separated by a semicolon,
                        // so "Tank1;3" yields GetTagProperty("Tank1", 3, true).
                        ITagPropertyData = ViewerTagManager.GetTagProperty(str.Split(';')[0], int.Parse(str.Split(';')[1]), true);
                    }

                    if ((ITagPropertyData != null))
                    {
                        // Only a changed value is written, so an unchanged tag value leaves the
                        // expression untouched.
                        if (selectedText.Expression != ITagPropertyData.ValueString)
                        {
                            selectedText.Expression = ITagPropertyData.ValueString;
                        }
                    }
                }
            }

            // With no items there is nothing to match, and the control's text is left as it is.
            if (comboBox.Items.Count <= 0)
            {
                return;
            }

            if ((comboBox.SelectedIndex >= 0))
            {
                // ComboBoxItem derives from ListBoxItem, so combo items pass this cast; if the
                // current item already shows the expression, nothing is changed.
                ListBoxItem currentComboItem = ((comboBox.Items[comboBox.SelectedIndex]) as ListBoxItem);
                if ((currentComboItem != null))
                {
                    if ((currentComboItem.Content).ToString() == selectedText.Expression)
                    {
                        return;
                    }
                }
            }

            ComboBoxItem matchingItem = null;
            // Only ComboBoxItem entries are compared: string content is compared directly and
            // other content through ToString(), and the first match wins.
            foreach (object item in comboBox.Items)
            {
                if (item is ComboBoxItem)
                {
                    if (((ComboBoxItem) item).Content is string)
                    {
                        if ((string) ((ComboBoxItem) item).Content == selectedText.Expression)
                        {
                            matchingItem = (ComboBoxItem) item;
                            break;
                        }
                    }
                    else
                    {
                        if ((((ComboBoxItem) item).Content).ToString() == selectedText.Expression)
                        {
                            matchingItem = (ComboBoxItem) item;
                            break;
                        }
                    }
                }
            }

            esignInProgress = false;
            if (matchingItem != null)
            {
                if (comboBox.SelectedItem == null || !comboBox.SelectedItem.Equals(matchingItem))
                {
                    comboBox.SelectedItem = matchingItem;
                }

                string str = "";
                // The expression is copied to OnOpenValue as well as to the text shown.
                str = SelectedText.OnOpenValue = SelectedText.Expression;
                if (comboBox.Text != str)
                {
                    comboBox.Text = str;
                }
            }
            else if (string.IsNullOrEmpty(selectedText.Expression) || ViewerTagManager.IsRunning)
            {
                comboBox.SelectedIndex = -1;
                // The index expression is set to "-1" only when one is bound.
                if ((selectedIndex.Expr != string.Empty))
                {
                    selectedIndex.Expression = "-1";
                }

                if (selectedText.Expression != comboBox.Text)
                {
                    comboBox.Text = selectedText.Expression;
                }
            }
            esignInProgress = true;
        }
        }
    }
