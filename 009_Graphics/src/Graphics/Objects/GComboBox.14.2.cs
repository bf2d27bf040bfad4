/*
 * Restores a combo box's runtime state after deserialization, then pushes selection changes to the
 * control. On load, it re-enables and configures the two selection expressions, fills in defaults
 * for property objects the stream left null, and rebuilds an empty item list from stored text
 * entries. The index handler may first copy a value from a connected tag into the expression
 * before applying it to the combo box. Both handlers raise SetChanged even when parsing throws a
 * FormatException.
 */
#nullable disable
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

#nullable enable
namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        /// <summary>
        /// Runs after the serializer has filled the fields, so each null check below supplies a
        /// default for data the stream did not carry.
        /// </summary>
        [OnDeserialized]
        private void RestoreAfterDeserialization(StreamingContext context)
        {
            InitLogic(selectionChanged);
            if (selectionChanged != null)
            {
                selectionChanged.IsEnabled = true;
            }

            if (selectedTextExpr != null)
            {
                // The text expression takes only string constants and the index expression only
                // numeric ones, so each is limited to values its property can hold.
                selectedTextExpr.IsEnabled = true;
                selectedTextExpr.AcceptStringConstants = true;
                selectedTextExpr.AcceptNumericConstants = false;
                selectedTextExpr.PropertyName = "Selected Text";
            }

            if (selectedIndex != null)
            {
                selectedIndex.IsEnabled = true;
                selectedIndex.AcceptStringConstants = false;
                selectedIndex.AcceptNumericConstants = true;
                selectedIndex.PropertyName = "Selected Index";
            }

            if (cornerRadius == null)
            {
                cornerRadius = new GCornerRadius();
                // The style is refreshed only when the control already exists; otherwise the new
                // radius waits until the control is built.
                if (comboBox != null)
                {
                    UpdateComboBoxStyle();
                }
            }

            if (esignConfig == null)
            {
                esignConfig = new GEsignConfig();
                esignConfig.HasEsign = false;
            }

            if (itemsList != null)
            {
                itemsList.ParentType = "ComboBox";
                // Items are rebuilt only when the list is empty, so loading an object that already
                // has items does not duplicate them.
                if (itemsList.Items.Count == 0)
                {
                    if (string.IsNullOrEmpty(itemsList.Text.Expression))
                    {
                        // Each stored entry is copied with its position as Index; three entries
                        // get indexes 0, 1 and 2.
                        int num = 0;
                        using List<GText>.Enumerator enumerator = CBItems.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            GText current = enumerator.Current;
                            GItem item2 = new GItem();
                            item2.Header.Expression = current.Text.Expression;
                            item2.Index = num;
                            item2.Text = current.Text.Expression;
                            itemsList.Items.Add(item2);
                            num++;
                        }
                    }
                    else
                    {
                        // The text is split on semicolons, so "A;B;C" yields three items with
                        // headers A, B and C; these items get no Index or Text.
                        string[] array2 = itemsList.TextBlock.Text.Split(';');
                        comboItems.Clear();
                        string[] array = array2;
                        for (int i = 0; i < array.Length; i++)
                        {
                            string text = array[i];
                            GItem item = new GItem();
                            item.Header.Expression = text;
                            itemsList.Items.Add(item);
                        }
                    }
                }

                // A font size of zero is replaced with 12.
                if (itemsList.Font.Size == 0.0)
                {
                    itemsList.Font.Size = 12.0;
                }
            }

            using (List<GText>.Enumerator itemEnumerator = comboItems.GetEnumerator())
            {
                while (itemEnumerator.MoveNext())
                {
                    GText current2 = itemEnumerator.Current;
                    current2.Text.AddressesITag = false;
                    current2.setExpressionAddressITag();
                    // Entries that are empty or start with a quote are literals and are not
                    // watched; any other expression registers ProcessPropertyChanged.
                    if (!current2.Text.Expression.StartsWith("\"") && current2.Text.Expression != "")
                    {
                        current2.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    }
                }
            }

            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                foregroundBrush.SelectedBrush = comboBox != null ? comboBox.Foreground : Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush != null && foregroundBrush.SelectedBrush is ImageBrush)
            {
                foregroundBrush.SelectedBrush = Brushes.Black;
            }

            foregroundBrush.ShowImage = Visibility.Hidden;

            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                backgroundBrush.SelectedBrush = comboBox != null ? comboBox.Foreground : Brushes.White;
            }

            if (highlightItem == null)
            {
                highlightItem = new GPropBrush();
                highlightItem.SelectedBrush = Brushes.Blue;
            }

            highlightItem.ShowImage = Visibility.Hidden;

            if (numberOfDecimals == null)
            {
                numberOfDecimals = new GNumberOfDecimals();
                numberOfDecimals.UseDefault = true;
            }
        }

        private void ProcessSelectedIndexChanged()
        {
            try
            {
                // The tag lookup runs only while connected and when the index expression is not
                // empty.
                if (ViewerTagManager.IsConnected && selectedIndex.Expr != "")
                {
                    string propertyFromName = ViewerTagManager.GetPropertyFromName(selectedIndex.Expr);
                    ITagProperty? tagProperty = null;
                    if (!string.IsNullOrEmpty(propertyFromName))
                    {
                        // The property string holds a name and an integer separated by a
                        // semicolon; a non-numeric second field makes int.Parse throw, and the
                        // catch below absorbs it.
                        tagProperty = ViewerTagManager.GetTagProperty(propertyFromName.Split(';')[0],
                            int.Parse(propertyFromName.Split(';')[1]), true);
                    }

                    // The tag value is used only when the expression differs from the control's
                    // index and the value is below the item count; with 4 items, a tag value of 5
                    // is ignored.
                    if (tagProperty != null && selectedIndex.Expression != comboBox.SelectedIndex.ToString() &&
                        comboBox.Items.Count > tagProperty.ValueInt)
                    {
                        selectedIndex.Expression = tagProperty.ValueString;
                    }
                }

                // The flag is false only while the index is assigned, so code that reads it during
                // that assignment sees false.
                esignInProgress = false;
                // Any negative value becomes -1, so "-3" clears the selection.
                comboBox.SelectedIndex = Convert.ToInt32(selectedIndex.Expression) < 0
                    ? -1
                    : Convert.ToInt32(selectedIndex.Expression);
                esignInProgress = true;
            }
            catch (FormatException)
            {
            }

            SetChanged("SelectedIndex");
        }

        private void ProcessSelectedTextChanged()
        {
            try
            {
                // Formatting errors from SetSelectedText are ignored, and the change is still
                // reported.
                SetSelectedText();
            }
            catch (FormatException)
            {
            }

            SetChanged("SelectedText");
        }
    }
}
