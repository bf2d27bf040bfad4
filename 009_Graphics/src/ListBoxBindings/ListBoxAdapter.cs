/*
 * Exposes a GListBox graphic object to scripts as a list box whose items, selection and font color
 * can be read and changed, and whose items can be inserted or removed. Most members run their work
 * synchronously on the control's dispatcher through Invoke, so callers on other threads get
 * results only after the UI thread has finished. They find the WPF ListBox as the first child of
 * the component Grid. The property accessors discard any exception, so a failed read returns the
 * default value. Selection setters write to the ListBox only when the object is subscribed;
 * otherwise they store the value as the GListBox's open value.
 */
namespace ListBoxBindings
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Graphics.Objects.ScriptObjects;
    using Graphics.Objects;

    internal class ListBoxAdapter : ScriptRuntime.RotatableScriptObject, Graphics.Objects.ScriptObjects.IListBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Holds the same GListBox that is passed to the base constructor; members cast it back to
        /// GListBox to reach list-specific operations.
        /// </summary>
        private Graphics.Objects.AbstractGObject gobject;

        public ListBoxAdapter(Graphics.Objects.GListBox gobj)
            : base(gobj)
        {
            this.gobject = gobj;
            ListBox listBox;
            // The component is either a Grid whose first child is the ListBox, or a ContentControl
            // wrapping such a Grid; the members below check only the direct Grid form.
            if (this.gobject.Component is System.Windows.Controls.Grid)
                listBox = (ListBox)((Grid)this.gobject.Component).Children[0];
            else
                listBox = (ListBox)((Grid)((ContentControl)this.gobject.Component).Content).Children[0];

            // disable selection colors (so it doesn't turn blue if not in focus)
            if (!listBox.Resources.Contains(SystemColors.HighlightTextBrushKey))
                listBox.Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
            // ResourceDictionary.Add throws on a duplicate key, so each brush is added only if no
            // entry already exists under that key.
            if (!listBox.Resources.Contains(SystemColors.HighlightBrushKey))
                listBox.Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
        }

        public List<string> Items
        {
            // This reads the control through the dispatcher, so the call may come from any thread.
            get
            {
                // Invoke is synchronous, so this list is filled before it is returned; if the
                // component is not a Grid with children, it comes back empty.
                List<string> list = new List<string>();
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (this.gobject.Component is System.Windows.Controls.Grid && ((Grid)this.gobject.Component).Children.Count > 0)
                        {
                            // An entry that is not a ListBoxItem throws on the foreach cast, and
                            // the empty catch then returns whatever was collected up to that
                            // point.
                            foreach (ListBoxItem item in ((ListBox)((Grid)this.gobject.Component).Children[0]).Items)
                                list.Add((item.Content ?? "").ToString());
                        }
                    }
                    catch
                    {
                    }
                });
                return list;
            }
            set
            {
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // A null or empty list leaves the existing items in place, so assigning an
                        // empty list does not clear the box.
                        if (value == null || value.Count <= 0)
                            return;
                        // The old items and their text dictionary are cleared, then each string is
                        // inserted at its own position; for example, ["a","b"] puts "a" at 0 and
                        // "b" at 1.
                        if (this.gobject.Component is System.Windows.Controls.Grid && ((Grid)this.gobject.Component).Children.Count > 0)
                        {
                            ((Graphics.Objects.GListBox)this.gobject).ClearItemTextDictionary();
                            ((ListBox)((Grid)this.gobject.Component).Children[0]).Items.Clear();
                            for (int index = 0; index < value.Count; ++index)
                                ((Graphics.Objects.GListBox)this.gobject).InsertItem(null, value[index], null, index);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Stays 0 when the component is not a Grid or the read fails, whereas the ListBox
                // itself reports -1 when nothing is selected.
                int index = 0;
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (this.gobject.Component is System.Windows.Controls.Grid && ((Grid)this.gobject.Component).Children.Count > 0)
                            index = ((ListBox)((Grid)this.gobject.Component).Children[0]).SelectedIndex;
                    }
                    catch (Exception ex)
                    {
                    }
                });
                return index;
            }
            set
            {
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (!(this.gobject.Component is System.Windows.Controls.Grid) || ((Grid)this.gobject.Component).Children.Count <= 0)
                            return;
                        // A subscribed object changes the live selection; otherwise the index is
                        // stored as text for later use, so 2 is saved as "2".
                        if (gobject.IsSubscribed)
                            ((ListBox)((Grid)this.gobject.Component).Children[0]).SelectedIndex = value;
                        else
                            ((Graphics.Objects.GListBox)this.gobject).SelectedIndex.OnOpenValue = value.ToString();
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        public string SelectedText
        {
            get
            {
                // Gives "" both when nothing is selected and when the read fails.
                string text = "";
                // Leaves text as "" when the selected item is not a ListBoxItem or has null
                // content.
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (this.gobject.Component is System.Windows.Controls.Grid && ((Grid)this.gobject.Component).Children.Count > 0)
                        {
                            var item = ((ListBox)((Grid)this.gobject.Component).Children[0]).SelectedItem as ListBoxItem;
                            if (item != null && item.Content != null)
                                text = item.Content.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
                return text;
            }
            set
            {
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (!(this.gobject.Component is System.Windows.Controls.Grid) || ((Grid)this.gobject.Component).Children.Count <= 0)
                            return;
                        // When subscribed, the value is matched against the items; otherwise it is
                        // only stored as the open value.
                        if (gobject.IsSubscribed)
                        {
                            ListBox listBox = (ListBox)((Grid)this.gobject.Component).Children[0];
                            bool found = false;
                            // Compares each item's content string with the value, and the first
                            // exact, case-sensitive match becomes the selected index.
                            for (int index = 0; index < listBox.Items.Count; ++index)
                            {
                                ListBoxItem listBoxItem = listBox.Items[index] as ListBoxItem;
                                if (listBoxItem != null && listBoxItem.Content != null && listBoxItem.Content.ToString() == value)
                                {
                                    listBox.SelectedIndex = index;
                                    found = true;
                                    break;
                                }
                                if (!found)
                                    listBox.SelectedValue = value;
                            }
                        }
                        else
                            ((Graphics.Objects.GListBox)this.gobject).SelectedText.OnOpenValue = value;
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        public void InsertItem(string value)
        {
            // Sends the text as a single item with an empty filter, without reading a tag and
            // without clearing the list.
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).InsertRuntimeItems(value, "", false, false));
        }

        public void InsertItemsFromTag(string tagName, bool clearList)
        {
            // The InsertItemsFromTag overloads differ only in filter and clear flag; omitted
            // arguments default to an empty filter and no clearing.
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).InsertRuntimeItems(tagName, "", true, clearList));
        }

        public void InsertItemsFromTag(string tagName)
        {
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).InsertRuntimeItems(tagName, "", true, false));
        }

        public void InsertItemsFromTag(string tagName, string filter)
        {
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).InsertRuntimeItems(tagName, filter, true, false));
        }

        public void InsertItemsFromTag(string tagName, string filter, bool clearList)
        {
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).InsertRuntimeItems(tagName, filter, true, clearList));
        }

        // can use "#FFF6F6F6" or "Color name" (White)

        public string FontColor
        {
            get
            {
                string str = "";
                try
                {
                    // Unlike the other members, this getter reads the brush on the calling thread
                    // without the dispatcher, and a failure returns "".
                    string hex = new System.Windows.Media.BrushConverter().ConvertToString(((GListBox)gobject).Foreground.SelectedBrush);
                    // strip transparency (if exists)
                    if (hex.Length > 3)
                        hex = "#" + hex.Substring(3);
                    str = hex;
                }
                catch (Exception ex)
                {
                }
                return str;
            }
            set
            {
                gobject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Accepts a hex string or a color name; a converted brush that is not a
                        // SolidColorBrush becomes null through the "as" cast.
                        Brush brush = new System.Windows.Media.BrushConverter().ConvertFromString(value) as SolidColorBrush;
                        ((Graphics.Objects.GListBox)this.gobject).Foreground.SelectedBrush = brush;
                        // Stores the brush on the object first, then repaints each existing item,
                        // counting by the object's item list and indexing into the ListBox items.
                        for (int index = 0; index < ((Graphics.Objects.GListBox)this.gobject).LBItems.Count; ++index)
                        {
                            ListBoxItem listBoxItem = null;
                            // Items are repainted only when the component is a Grid whose first
                            // child is a ListBox; otherwise the loop runs without changing
                            // anything.
                            if (!(this.gobject.Component is System.Windows.Controls.Grid) || ((Grid)this.gobject.Component).Children.Count <= 0 || !(((Grid)this.gobject.Component).Children[0] is ListBox))
                                continue;
                            // GetItemAt throws if the ListBox holds fewer items than the object's
                            // list, and the catch then stops repainting the remaining items.
                            listBoxItem = ((ListBox)((Grid)this.gobject.Component).Children[0]).Items.GetItemAt(index) as ListBoxItem;
                            if (listBoxItem != null)
                            {
                                string str = (string)listBoxItem.Content;
                                listBoxItem.Foreground = brush;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
        }

        public void RemoveSelectedItem()
        {
            // Removal is carried out by the GListBox on the dispatcher thread; this adapter adds
            // no checks of its own.
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).RemoveSelectedItem());
        }

        public void RemoveItem(int index)
        {
            // The index is passed through unchanged, so range handling is left to RemoveItemAt.
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).RemoveItemAt(index));
        }

        public void RemoveAllItems()
        {
            gobject.Component.Dispatcher.Invoke(() => ((Graphics.Objects.GListBox)this.gobject).RemoveAllItems());
        }
    }
}
