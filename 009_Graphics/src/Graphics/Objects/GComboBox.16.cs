/*
 * Maps a change notification from one of the combo box's property objects to the name of the
 * changing property and forwards it to SetChanging, handing any unmatched object to the base
 * class. It also copies a background brush onto a WPF ComboBox and each of its items.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Controls;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void ApplyItemBackground(System.Windows.Controls.ComboBox component, Brush value)
        {
            if (component != null)
            {
                if (value != null)
                {
                    component.Background = value;

                    // Every entry in Items is expected to be a ComboBoxItem, because the cast
                    // below throws on any other item type.
                    foreach (var child in component.Items)
                    {
                        var childDas = ((ComboBoxItem)child);
                        // An image brush is not repeated on each item. Items get plain white
                        // instead, while the box itself keeps the image.
                        childDas.Background = value is ImageBrush ? Brushes.White : value;
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in order and the first matching source object wins. A null sender is
        /// ignored, and anything unmatched falls through to the base implementation.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == null)
                return;

            if (obj == selectionChanged)
            {
                SetChanging("SelectionChanged");
                return;
            }

            if (obj == inputEnabled)
            {
                SetChanging("InputEnabled");
                return;
            }

            if (obj == selectedIndex)
            {
                SetChanging("SelectedIndex");
                return;
            }

            if (obj == selectedText)
            {
                SetChanging("SelectedText");
                return;
            }

            // A change on itemsList counts only for the property names listed below. Any other
            // name leaves items false, so the later checks run and the change usually reaches the
            // base class.
            bool items = obj == itemsList;

            if (items)
            {
                items = false;
                string name = e.PropertyName;
                if (name != null)
                {
                    int len = name.Length;
                    char nextChar;

                    // The switch first narrows candidates by name length, then by the character
                    // after "Font.", so each branch needs at most one full string comparison. For
                    // example, "Font.Size" has length 9 and name[5] is 'S', so only "Font.Size" is
                    // compared.
                    switch (len)
                    {
                        case 4:
                            items = name == "Font";
                            break;

                        case 5:
                            items = name == "Items";
                            break;

                        case 9:
                            nextChar = name[5];
                            if (nextChar == 'B')
                                items = name == "Font.Bold";
                            else if (nextChar == 'S')
                                items = name == "Font.Size";
                            break;

                        case 11:
                            // For length 11, name[5] is 'F' for "Font.Family" and 'I' for
                            // "Font.Italic".
                            nextChar = name[5];
                            if (nextChar == 'F')
                                items = name == "Font.Family";
                            else if (nextChar == 'I')
                                items = name == "Font.Italic";
                            break;

                        case 21:
                            items = name == "SelectedIndexVertical";
                            break;

                        case 23:
                            items = name == "SelectedIndexHorizontal";
                            break;
                    }
                }
            }

            if (items)
            {
                SetChanging("ItemsList");
                return;
            }

            if (obj == esign)
            {
                SetChanging("ComboEsign");
                return;
            }

            // Background, foreground and highlightItem also count as changed when the notification
            // comes from their Expression object.
            if (obj == background || obj == background.Expression)
            {
                SetChanging("ComboBackground");
                return;
            }

            if (obj == cornerRadius)
            {
                SetChanging("CBCornerRadius");
                return;
            }

            if (obj == foreground || obj == foreground.Expression)
            {
                SetChanging("ComboForeground");
                return;
            }

            if (obj == highlightItem || obj == highlightItem.Expression)
            {
                SetChanging("ComboHighlightItem");
                return;
            }

            if (obj == numberOfDecimals)
            {
                // The reported name is the interface name INumberOfDecimals, not a property name
                // like the other branches.
                SetChanging("INumberOfDecimals");
                return;
            }

            base.ProcessPropertyChanging(obj, e);
        }
    }
}
