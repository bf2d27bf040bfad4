/*
 * Exposes a GListBox to scripts as an IListBox by reading and changing the WPF ListBox that is the
 * first child of the object's Grid component. After construction, each property accessor and
 * method apart from the FontColor getter runs its work through the component's Dispatcher.Invoke.
 * The calling thread therefore blocks until the UI thread finishes that work. Item inserts and
 * removals are handed to GListBox methods, while the getters and setters read and write the
 * ListBox directly. The selection setters store an OnOpenValue on the GListBox instead when it is
 * not subscribed. Most accessors swallow exceptions, so a failure leaves a default or partial
 * result rather than throwing.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ListBoxWrappers
{
    internal class ScriptListBox : ScriptObjectBase, IListBox, IAbstractGObjectRotatable, IAbstractGObject
    {
        /// <summary>
        /// Holds the GListBox given to the constructor, which is also passed to the base class. It
        /// is typed as object, so every member casts it to AbstractGObject or GListBox as needed.
        /// </summary>
        object listBoxObject;

        public ScriptListBox(GListBox listBox) : base(listBox)
        {
            listBoxObject = listBox;
            // The component is either a Grid holding the ListBox as child 0, or a ContentControl
            // whose Content is such a Grid. Both branches apply the same two resources.
            if (((AbstractGObject)listBoxObject).Component is Grid)
            {
                // Selected items then draw black text on a light blue-grey highlight instead of
                // the system colours. Each key is added only when absent, because Add would throw
                // on a duplicate key and existing resources would otherwise be overwritten.
                if (!(((Grid)((AbstractGObject)listBoxObject).Component).Children[0] as ListBox).Resources.Contains(SystemColors.HighlightTextBrushKey))
                    (((Grid)((AbstractGObject)listBoxObject).Component).Children[0] as ListBox).Resources.Add(SystemColors.HighlightTextBrushKey, System.Windows.Media.Brushes.Black);
                if (!(((Grid)((AbstractGObject)listBoxObject).Component).Children[0] as ListBox).Resources.Contains(SystemColors.HighlightBrushKey))
                    (((Grid)((AbstractGObject)listBoxObject).Component).Children[0] as ListBox).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(System.Windows.Media.Color.FromRgb(157, 167, 195)));
            }
            else
            {
                // The property accessors below test only for a bare Grid component. For this
                // ContentControl layout, their getters return their initial defaults and their
                // setters do nothing.
                if (!(((Grid)((ContentControl)((AbstractGObject)listBoxObject).Component).Content).Children[0] as ListBox).Resources.Contains(SystemColors.HighlightTextBrushKey))
                    (((Grid)((ContentControl)((AbstractGObject)listBoxObject).Component).Content).Children[0] as ListBox).Resources.Add(SystemColors.HighlightTextBrushKey, System.Windows.Media.Brushes.Black);
                if (!(((Grid)((ContentControl)((AbstractGObject)listBoxObject).Component).Content).Children[0] as ListBox).Resources.Contains(SystemColors.HighlightBrushKey))
                    (((Grid)((ContentControl)((AbstractGObject)listBoxObject).Component).Content).Children[0] as ListBox).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(System.Windows.Media.Color.FromRgb(157, 167, 195)));
            }
        }
        /// <summary>
        /// Like the other members, this getter goes through the dispatcher, so it reads
        /// the ListBox on the component's thread.
        /// </summary>
        public List<string> Items { get {
                // Filled inside the dispatcher lambda. Because Invoke is synchronous, the list is
                // complete when it is returned.
                List<string> rResult = new List<string>();
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                try
                {
                    if (((AbstractGObject)listBoxObject).Component is Grid)
                    {
                        if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                        {
                            foreach (var item in ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items)
                            {
                                // Each item is cast to ListBoxItem, and concatenating with an
                                // empty string turns a null Content into "". If the cast fails,
                                // the catch below ends the loop and the items collected so far are
                                // returned.
                                rResult.Add(((ListBoxItem)item).Content + "");
                            }
                        }
                    }
                }
                catch
                {
                }
                });
                return rResult;
            } set {
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        if (value != null)
                        {
                            // A null or empty list leaves the current items untouched, so this
                            // setter cannot be used to clear the box. RemoveAllItems does that.
                            if (value.Count > 0 && ((AbstractGObject)listBoxObject).Component is Grid && ((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                            {
                                ((GListBox)listBoxObject).ClearItemTextDictionary();
                                ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items.Clear();
                                // The GListBox text dictionary and the ListBox items are cleared
                                // first, then each string is inserted at its own index in list
                                // order. For example, ["a","b"] ends up as "a" at 0 and "b" at 1.
                                for (int i = 0; i < value.Count; i++)
                                {
                                    ((GListBox)listBoxObject).InsertItem(null, value[i], null, i);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            } }
        public int SelectedIndex { get {
                // Stays 0 when the component is not a Grid, has no children, or throws. With a
                // live ListBox that has no selection, the value read is -1.
                int rResult = 0;
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        if (((AbstractGObject)listBoxObject).Component is Grid)
                        {
                            if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                                rResult = ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).SelectedIndex;
                        }
                    }
                    catch
                    {
                    }
                });
                return rResult;
            } set {
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        if (((AbstractGObject)listBoxObject).Component is Grid)
                        {
                            if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                            {
                                // A subscribed GListBox has its live ListBox selection changed at
                                // once. Otherwise the index is kept as text in OnOpenValue, so 3
                                // is stored as "3".
                                if (((GListBox)listBoxObject).IsSubscribed)
                                    ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).SelectedIndex = value;
                                else
                                    ((GListBox)listBoxObject).SelectedIndex.OnOpenValue = value + "";
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            } }
        public string SelectedText { get {
                // Returned unchanged as "" when there is no selected ListBoxItem, its Content is
                // null, or reading fails.
                string rResult = "";
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        if (((AbstractGObject)listBoxObject).Component is Grid)
                        {
                            if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                            {
                                ListBoxItem rLBI = ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).SelectedItem as ListBoxItem;
                                if (rLBI != null)
                                {
                                    if (rLBI.Content != null)
                                        rResult = rLBI.Content + "";
                                    else
                                        rResult = "";
                                }
                                else
                                    rResult = "";
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                });
                return rResult;
            } set {
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        if (((AbstractGObject)listBoxObject).Component is Grid)
                        {
                            if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                            {
                                // Same split as the SelectedIndex setter: a subscribed object is
                                // changed at once, and an unsubscribed one keeps the text in
                                // SelectedText.OnOpenValue.
                                if (((Editors.AbstractPropertyContainer)listBoxObject).IsSubscribed)
                                {
                                    bool rFound = false;
                                    // Items are compared by their Content as a string, and the
                                    // first match wins. For example, with items "A","B","B" and
                                    // value "B", index 1 is selected and the loop stops.
                                    for (int i = 0; i < ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items.Count; i++)
                                    {
                                        if (((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items[i] is ListBoxItem && ((ListBoxItem)((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items[i]).Content != null)
                                        {
                                            if (((ListBoxItem)((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items[i]).Content + "" == value)
                                            {
                                                ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).SelectedIndex = i;
                                                rFound = true;
                                                break;
                                            }
                                        }
                                        // This check sits inside the loop, so SelectedValue is
                                        // assigned once for each item visited before a match. With
                                        // "A","B" and value "B", it is set after item 0 is
                                        // checked, then index 1 is selected. An empty list never
                                        // reaches it.
                                        if (!rFound)
                                        {
                                            ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).SelectedValue = value;
                                        }
                                    }
                                }
                                else
                                {
                                    ((GListBox)listBoxObject).SelectedText.OnOpenValue = value;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                });
            } }
        /// <summary>
        /// Uses the same GListBox call as the InsertItemsFromTag overloads but passes false as its
        /// third argument. The empty string and the final false match the defaults those overloads
        /// use.
        /// </summary>
        public void InsertItem(string item)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).InsertRuntimeItems(item, "", false, false);
            });
        }

        /// <summary>
        /// The InsertItemsFromTag overloads all pass true as the third argument. Where a caller
        /// omits them, the sort mask defaults to "" and contextual defaults to false.
        /// </summary>
        public void InsertItemsFromTag(string tag, bool contextual)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).InsertRuntimeItems(tag, "", true, contextual);
            });
        }

        public void InsertItemsFromTag(string tag)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).InsertRuntimeItems(tag, "", true, false);
            });
        }

        public void InsertItemsFromTag(string tag, string sortMask)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).InsertRuntimeItems(tag, sortMask, true, false);
            });
        }

        public void InsertItemsFromTag(string tag, string sortMask, bool contextual)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).InsertRuntimeItems(tag, sortMask, true, contextual);
            });
        }

        public string FontColor
        {
            get
            {
                string rResult = "";
                try
                {
                    // Unlike the other members, this getter reads the stored brush on the calling
                    // thread. A SolidColorBrush converts to "#AARRGGBB".
                    string trueFontColor = new BrushConverter().ConvertToString((listBoxObject as GListBox).Foreground.SelectedBrush);
                    // Dropping the first three characters removes "#" and the two alpha digits.
                    // For example, "#FF1E90FF" becomes "#1E90FF". Strings of three characters or
                    // fewer are returned as they are, and any exception yields "".
                    if (trueFontColor.Length > 3)
                        trueFontColor = "#" + trueFontColor.Substring(3);
                    rResult = trueFontColor;
                }
                catch { }
                return rResult;
            }
            set
            {
                ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        // Accepts anything BrushConverter can parse, such as "Red" or "#FF0000".
                        // The result of "as" is null when the parsed brush is not a
                        // SolidColorBrush.
                        Brush rBrushSelectedColor = new System.Windows.Media.BrushConverter().ConvertFromString(value) as SolidColorBrush;
                        (listBoxObject as GListBox).Foreground.SelectedBrush = rBrushSelectedColor;
                        if (((AbstractGObject)listBoxObject).Component is Grid)
                        {
                            if (((Grid)((AbstractGObject)listBoxObject).Component).Children.Count > 0)
                            {
                                if (((Grid)((AbstractGObject)listBoxObject).Component).Children[0] is ListBox)
                                {
                                    // The brush is first stored on the GListBox, then applied to
                                    // each existing ListBoxItem. Indices run to LBItems.Count and
                                    // are used to read the ListBox's own Items collection, so the
                                    // loop relies on both holding the same number of items.
                                    for (int i = 0; i < (listBoxObject as GListBox).LBItems.Count; i++)
                                    {
                                        ListBoxItem rLBI = ((ListBox)((Grid)((AbstractGObject)listBoxObject).Component).Children[0]).Items.GetItemAt(i) as ListBoxItem;
                                        if (rLBI != null)
                                        {
                                            string rItemsContent = (string)rLBI.Content;
                                            rLBI.Foreground = rBrushSelectedColor;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Like the two methods below, this delegates to GListBox on the dispatcher thread, and
        /// none of the three catches exceptions. Unlike the properties, a failure here therefore
        /// reaches the script caller.
        /// </summary>
        public void RemoveSelectedItem()
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).RemoveSelectedItem();
            });
        }
        public void RemoveItem(int itemIndex)
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).RemoveItemAt(itemIndex);
            });
        }
        public void RemoveAllItems()
        {
            ((AbstractGObject)listBoxObject).Component.Dispatcher.Invoke(() => {
                ((GListBox)listBoxObject).RemoveAllItems();
            });
        }
    }
}
