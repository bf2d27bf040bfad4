/*
 * Lets scripts read and change a WPF combo box that belongs to a GComboBox graphic object. It
 * finds the ComboBox as the first child of the component's Grid. Nearly every member runs its work
 * inside the component's Dispatcher.Invoke. Reads come straight from the control. Item changes go
 * through GComboBox helpers. Selection writes depend on IsSubscribed: an unsubscribed box only
 * records the value in SelectedIndex.OnOpenValue, while a subscribed box also changes the control
 * itself. The constructor installs highlight brushes once, and they apply to every later
 * selection.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComboBoxScripting
{
    /// <summary>
    /// Scripting wrapper over one GComboBox; rotation and the shared graphic-object members come
    /// from the rotatable base.
    /// </summary>
    internal class ComboBoxScriptObject : RotatableScriptBase.RotatableScriptObject, Graphics.Objects.ScriptObjects.IComboBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// The same GComboBox passed to the base; every member goes through it to reach the WPF
        /// component.
        /// </summary>
        private GComboBox gComboBox;
        public ComboBoxScriptObject(Graphics.Objects.GComboBox comboBox)
            : base(comboBox)
        {
            gComboBox = comboBox;

            // The Grid is either the component itself or the content of a ContentControl that
            // wraps it. Any other shape throws an InvalidCastException from the constructor. The
            // later members look only at Component as Grid, so they do not unwrap a
            // ContentControl.
            Grid grid = gComboBox.Component as Grid ?? (Grid)((ContentControl)gComboBox.Component).Content;
            ComboBox control = (ComboBox)grid.Children[0];

            // Each brush is added only when the key is absent, so a brush already on the control
            // wins, and Resources.Add is never called with an existing key, which would throw. The
            // pair gives the selected entry black text on a blue-grey highlight.
            if (!control.Resources.Contains(SystemColors.HighlightTextBrushKey))
                control.Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);

            if (!control.Resources.Contains(SystemColors.HighlightBrushKey))
                control.Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
        }

        /// <summary>
        /// Получает спиок items для ComboBox.
        /// </summary>
        public List<string> Items
        {
            // Reads the WPF collection through the dispatcher; the empty catch turns a missing
            // ComboBox into an empty list.
            get
            {
                List<string> result = new List<string>();

                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                try
                {
                    if ((gComboBox.Component as Grid).Children.Count > 0 && (gComboBox.Component as Grid).Children[0] is ComboBox)
                    {
                        // The foreach casts each entry to ComboBoxItem, so an entry of another
                        // type throws. The catch below then returns the texts gathered up to that
                        // point. Null content becomes "".
                        foreach (ComboBoxItem ci in ((ComboBox)(gComboBox.Component as Grid).Children[0]).Items)
                            result.Add((ci.Content ?? "").ToString());
                    }
                }
                catch { }
                });

                return result;
            }
            set
            {
                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                    // The text dictionary and the control's items are both emptied before
                    // refilling, so they start in step. The entries are then inserted in list
                    // order: ["a","b"] puts "a" at 0 and "b" at 1. A null list leaves the box
                    // empty.
                    gComboBox.ClearItemTextDictionary();

                    if ((gComboBox.Component as Grid).Children.Count > 0 && (gComboBox.Component as Grid).Children[0] is ComboBox)
                        ((ComboBox)(gComboBox.Component as Grid).Children[0]).Items.Clear();

                    if (value != null)
                        for (int i = 0; i < value.Count; i++)
                            gComboBox.InsertItem(null, value[i], null, i);
                });
            }
        }

        /// <summary>
        /// Индекс выбранного элемента ComboBox.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Stays 0 when there is no Grid, no ComboBox or an exception. So "no control"
                // reads as index 0, while a control with nothing selected reports WPF's -1.
                int result = 0;

                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (gComboBox.Component is Grid && (gComboBox.Component as Grid).Children.Count > 0 && ((gComboBox.Component as Grid).Children[0] as ComboBox) is ComboBox)
                            result = ((ComboBox)(gComboBox.Component as Grid).Children[0]).SelectedIndex;
                    }
                    catch (Exception)
                    {
                    }
                });

                return result;
            }
            set
            {
                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (!(gComboBox.Component is Grid) || (gComboBox.Component as Grid).Children.Count <= 0)
                            return;

                        // An unsubscribed box does not touch the control; the index is kept as
                        // text, for example 2 becomes "2", in OnOpenValue. Only a subscribed box
                        // has its selection changed right away.
                        if (!gComboBox.IsSubscribed)
                            gComboBox.SelectedIndex.OnOpenValue = value.ToString();
                        else
                            ((ComboBox)(gComboBox.Component as Grid).Children[0]).SelectedIndex = value;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Выбранный элемент ComboBox.
        /// </summary>
        public string SelectedText
        {
            get
            {
                return gComboBox.Component.Dispatcher.Invoke(() =>
                {
                try
                {
                    // Returns "" when there is no ComboBox or no selection. Like the Items getter,
                    // this read goes through the dispatcher.
                    if (!((gComboBox.Component as Grid) is Grid && (gComboBox.Component as Grid).Children.Count > 0 && (gComboBox.Component as Grid).Children[0] is ComboBox))
                        return "";

                    // SelectedItem is cast with as, so a selection that is not a ComboBoxItem also
                    // gives "".
                    ComboBoxItem item = ((ComboBox)(gComboBox.Component as Grid).Children[0]).SelectedItem as ComboBoxItem;

                    if (item != null && item.Content != null)
                        return item.Content.ToString();
                    else
                        return "";
                }
                catch (Exception)
                {
                }

                // Reached only when the lookup above threw.
                return "";
                });
            }
            set
            {
                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                    // Written first and regardless of subscription: the text itself, not an index,
                    // goes into the same OnOpenValue that the SelectedIndex setter fills with an
                    // index. A null value throws here from ToString.
                    gComboBox.SelectedIndex.OnOpenValue = value.ToString();

                    // On a subscribed box, the entry with the given text is also selected on the
                    // control.
                    if (gComboBox.IsSubscribed && gComboBox.Component is Grid && (gComboBox.Component as Grid).Children.Count > 0 && (gComboBox.Component as Grid).Children[0] is ComboBox)
                    {
                        ComboBox control = (ComboBox)(gComboBox.Component as Grid).Children[0];
                        // Entries are compared by their content text. With duplicate texts, the
                        // first one is chosen. When nothing matches, the current selection stays
                        // as it is.
                        ComboBoxItem match = control.Items.OfType<ComboBoxItem>().FirstOrDefault(ci => (ci.Content ?? "").ToString() == value.ToString());
                        if (match != null)
                            control.SelectedItem = match;
                    }
                });
            }
        }

        /// <summary>
        /// Добавляет элемент с указанным содержимым, в конец списка.
        /// </summary>
        /// <param name="content">Содержимое элемента</param>
        public void InsertItem(string content)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Passes false as the third argument, where every tag overload passes true, and ""
                // as the split characters.
                gComboBox.InsertRuntimeItems(content, "", false, false);
            });
        }

        /// <summary>
        /// Заполняет список из указанного тэга.
        /// </summary>
        /// <param name="tag">Тэг</param>
        /// <param name="setSelectedTag">Записывать ли в тэг выбранный элемент</param>
        public void InsertItemsFromTag(string tag, bool setSelectedTag)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // The flag goes into the fourth argument, the same slot the three-argument
                // overload fills with copyTagToInitElements.
                gComboBox.InsertRuntimeItems(tag, "", true, setSelectedTag);
            });
        }

        /// <summary>
        /// Заполняет список из указанного тэга.
        /// </summary>
        /// <param name="tag">Тэг</param>
        public void InsertItemsFromTag(string tag)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Same call as the two-argument overload with setSelectedTag false.
                gComboBox.InsertRuntimeItems(tag, "", true, false);
            });
        }

        /// <summary>
        /// Заполняет список из указанного тэга, указанными символами разделения.
        /// </summary>
        /// <param name="tag">Тэг</param>
        /// <param name="splitChars">Символы разделения</param>
        public void InsertItemsFromTag(string tag, string splitChars)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Split characters pass through as given; the fourth argument is false.
                gComboBox.InsertRuntimeItems(tag, splitChars, true, false);
            });
        }

        /// <summary>
        /// Заполняет список из указанного тэга, указанными символами разделения.
        /// </summary>
        /// <param name="tag">Тэг</param>
        /// <param name="splitChars">Символы разделения</param>
        /// <param name="copyTagToInitElements">Нужно ли копировать тэг в Value элементов</param>
        public void InsertItemsFromTag(string tag, string splitChars, bool copyTagToInitElements)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Tag mode with caller-given split characters and fourth argument.
                gComboBox.InsertRuntimeItems(tag, splitChars, true, copyTagToInitElements);
            });
        }

        /// <summary>
        /// Цвет текста ComboBox.
        /// </summary>
        public string FontColor
        {
            get
            {
                try
                {
                    // The getter reads the brush without the dispatcher, unlike the other members.
                    var colorConv = new System.Windows.Media.BrushConverter();
                    string color = colorConv.ConvertToString(gComboBox.Foreground.SelectedBrush);
                    if (color.Length <= 3)
                        return color;

                    // ConvertToString gives "#AARRGGBB" for a solid brush. For "#FF102030",
                    // Substring(3) drops "#FF", leaving "102030", and the result is "#102030". The
                    // alpha is discarded, so "#80FF0000" reads back as the opaque "#FF0000". A
                    // string of three characters or fewer is returned unchanged.
                    color = String.Concat("#", color.Substring(3));
                    return color;
                }
                catch (Exception)
                {
                }

                return "";
            }
            set
            {
                gComboBox.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var bc = new BrushConverter();
                        // Accepts any text BrushConverter parses, such as "#FF0000" or "Red". An
                        // unparsable string throws before Foreground is assigned, so nothing
                        // changes. A non-solid brush becomes null through the as cast.
                        SolidColorBrush color = bc.ConvertFromString(value) as SolidColorBrush;

                        gComboBox.Foreground.SelectedBrush = color;

                        // Walks the CBItems indexes and colours the control entry at the same
                        // position, which assumes the two lists line up. If the control holds
                        // fewer entries, GetItemAt throws, and the catch ends the loop with later
                        // entries left uncoloured.
                        for (int i = 0; i < gComboBox.CBItems.Count; ++i)
                        {
                            if (!(gComboBox.Component is Grid))
                                continue;

                            if (!((gComboBox.Component as Grid).Children.Count > 0))
                                continue;

                            if (!((gComboBox.Component as Grid).Children[0] is System.Windows.Controls.ComboBox))
                                continue;

                            ComboBoxItem item = (((ComboBox)(gComboBox.Component as Grid).Children[0])).Items.GetItemAt(i) as ComboBoxItem;
                            if (item == null)
                                continue;

                            var itemText = (string)item.Content;

                            item.Foreground = color;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Удаляет выбранный элемент.
        /// </summary>
        public void RemoveSelectedItem()
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Deletion is left to GComboBox and only marshalled onto the component's thread
                // here.
                gComboBox.RemoveSelectedItem();
            });
        }

        /// <summary>
        /// Удаляет элемент с указанным индексом.
        /// </summary>
        /// <param name="index">Индекс удаляемого элемента</param>
        public void RemoveItem(int index)
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // The index is passed on unchecked; its range handling is up to RemoveItemAt.
                gComboBox.RemoveItemAt(index);
            });
        }

        /// <summary>
        /// Удаляет все элементы.
        /// </summary>
        public void RemoveAllItems()
        {
            gComboBox.Component.Dispatcher.Invoke(() =>
            {
                // Clears the list through GComboBox on the component's thread.
                gComboBox.RemoveAllItems();
            });
        }
    }
}
