/*
 * Wraps a GComboBox so that scripts can read and change its drop-down list, selection and item
 * text colour. Each property and method casts the stored object back to the type it needs and
 * finds the WPF ComboBox in one of two layouts: as the first child of a Grid component, or as the
 * first child of a Panel held in a ContentControl's Content. Only the constructor handles both
 * layouts; every property works only on the Grid layout and leaves the other untouched. Almost all
 * access runs through the component's Dispatcher.Invoke, so scripts can call from other threads,
 * and exceptions inside those calls are swallowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableObjects;

namespace ComboBoxScripting
{
    /// <summary>
    /// Script-facing combo box object; rotation support comes from the RotatableScriptObject base,
    /// which is given the same GComboBox.
    /// </summary>
    class ComboBoxScriptObject : RotatableScriptObject, Graphics.Objects.ScriptObjects.IComboBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Held as object and cast on every use to AbstractGObject for the component, to GComboBox
        /// for item operations, or to AbstractPropertyContainer for IsSubscribed, so each cast
        /// depends on the constructor argument being all three.
        /// </summary>
        private object gComboBox;

        /// <summary>
        /// Adds highlight and highlight-text brushes to the inner ComboBox's own resources, which
        /// changes how the selected entry is drawn. The Contains check before each Add is needed
        /// because adding a key that already exists throws, for example when the same control is
        /// wrapped a second time.
        /// </summary>
        public ComboBoxScriptObject(Graphics.Objects.GComboBox a) : base(a)
        {
            this.gComboBox = a;
            // The Grid case takes the ComboBox straight from the Grid's children. The else branch
            // assumes a ContentControl whose Content is a Panel, so any other component shape
            // throws here, and nothing catches it.
            if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
            {
                if(!((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                    ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Resources.Add(System.Windows.SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));

                if(!((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Resources.Contains(System.Windows.SystemColors.HighlightTextBrushKey))
                    ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Resources.Add(System.Windows.SystemColors.HighlightTextBrushKey, System.Windows.Media.Brushes.Black);
            }
            else
            {
                if(!((System.Windows.Controls.ComboBox)((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Content).Children[0]).Resources.Contains(System.Windows.SystemColors.HighlightBrushKey))
                    ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Content).Children[0]).Resources.Add(System.Windows.SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));

                if(!((System.Windows.Controls.ComboBox)((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Content).Children[0]).Resources.Contains(System.Windows.SystemColors.HighlightTextBrushKey))
                    ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Content).Children[0]).Resources.Add(System.Windows.SystemColors.HighlightTextBrushKey, System.Windows.Media.Brushes.Black);
            }
        }

        public System.Collections.Generic.List<string> Items
        {
            get
            {
                // The getter is dispatched. It only reads the Grid layout, and the other layout
                // yields an empty list. An entry with null Content becomes "".
                System.Collections.Generic.List<string> a = new System.Collections.Generic.List<string>();
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                // A Grid item that is not a ComboBoxItem makes the foreach cast throw. The empty
                // catch then returns the names gathered before that item, so with items "A", a
                // plain string, then "B", the result is just ["A"].
                try
                {
                    if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                        if(((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count > 0)
                            foreach(System.Windows.Controls.ComboBoxItem c in ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Items)
                                a.Add((((System.Windows.Controls.ComboBoxItem)c).Content ?? "").ToString());
                }
                catch { }
                }));
                // The list is filled inside the synchronous Invoke, so it is complete before it is
                // returned.
                return a;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                    try
                    {
                        // A null or empty list leaves the current items unchanged, so this setter
                        // cannot clear the box; RemoveAllItems does that.
                        if(value != null && value.Count > 0)
                        {
                            // The GComboBox text dictionary is cleared before the control's items
                            // so that the two stay in step. Each string is then inserted at its
                            // own list position, so ["x","y"] ends up at indices 0 and 1.
                            if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                                if(((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count > 0)
                                {
                                    ((Graphics.Objects.GComboBox)this.gComboBox).ClearItemTextDictionary();
                                    ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Items.Clear();

                                    for(int a = 0;a < value.Count;a++)
                                        ((Graphics.Objects.GComboBox)this.gComboBox).InsertItem(null, value[a], null, a);
                                }
                        }
                    }
                    catch(Exception) { }
                }));
            }
        }
        /// <summary>
        /// Reads the control's index on the UI thread.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // A non-Grid layout, an empty Grid or an exception gives 0. A Grid box with
                // nothing selected reports -1, which is WPF's own value.
                int a = 0;
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                    try
                    {
                        if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                            if(((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count > 0)
                                a = ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).SelectedIndex;
                    }
                    catch(Exception) { }
                }));
                return a;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                    try
                    {
                        if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                        {
                            if(((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count <= 0)
                                return;

                            // When IsSubscribed is true, the value goes straight to the live
                            // control. Otherwise it is kept as text in the GComboBox SelectedIndex
                            // OnOpenValue, so 3 becomes "3", and the control is not touched.
                            if(((Editors.AbstractPropertyContainer)this.gComboBox).IsSubscribed)
                                ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).SelectedIndex = value;
                            else
                                ((Graphics.Objects.GComboBox)this.gComboBox).SelectedIndex.OnOpenValue = value.ToString();
                        }
                    }
                    catch(Exception) { }
                }));
            }
        }
        public string SelectedText
        {
            get
            {
                // The getter is dispatched. Every path that does not find a selected ComboBoxItem
                // with content returns "".
                return ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke<string>((() =>
                {
                try
                {
                    // The value comes back through Invoke<string>, so every path inside the lambda
                    // must return a string.
                    if(((System.Windows.UIElement)((Graphics.Objects.AbstractGObject)this.gComboBox).Component) is System.Windows.Controls.Grid)
                    {
                        if(((System.Windows.Controls.Panel)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count <= 0)
                            return "";

                        System.Windows.Controls.ComboBoxItem a = ((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).SelectedItem as System.Windows.Controls.ComboBoxItem;

                        if(a != null && a.Content != null) return ((System.Windows.Controls.ComboBoxItem)a).Content.ToString();
                        else return "";
                    }
                    return "";
                }
                catch(Exception) { }
                return "";
                }));
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                    try
                    {
                        if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                        {
                            if(((System.Windows.Controls.Panel)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count <= 0)
                                return;

                            // The ComboBox is fetched once here and reused by the search below.
                            System.Windows.Controls.ComboBox d = (System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0];
                            // When IsSubscribed is true, the live control's items are searched.
                            // Otherwise the text is kept in SelectedText.OnOpenValue, in the same
                            // way the SelectedIndex setter stores its value.
                            if(((Editors.AbstractPropertyContainer)this.gComboBox).IsSubscribed)
                            {
                                // The items are scanned in order and the first whose Content text
                                // equals value exactly is selected. Every item checked before that
                                // match first sets Text to value. With items "A","B" and value
                                // "B", Text is set once and then SelectedIndex becomes 1. With no
                                // items, nothing changes.
                                for(int a = 0;a < d.Items.Count;a++)
                                {
                                    System.Windows.Controls.ComboBoxItem b = d.Items[a] as System.Windows.Controls.ComboBoxItem;
                                    if(b != null && b.Content != null && b.Content.ToString() == value)
                                    {
                                        d.SelectedIndex = a;
                                        break;
                                    }
                                    d.Text = value;
                                }
                            }
                            else
                                ((Graphics.Objects.GComboBox)this.gComboBox).SelectedText.OnOpenValue = value;
                        }
                    }
                    catch(Exception) { }
                }));
            }
        }

        /// <summary>
        /// Unlike the other members, this getter does not go through the Dispatcher; it reads the
        /// brush that is stored on the GComboBox.
        /// </summary>
        public string FontColor
        {
            get
            {
                try
                {
                    System.Windows.Media.BrushConverter b = new System.Windows.Media.BrushConverter();
                    // For a SolidColorBrush the converter produces "#AARRGGBB", which contains the
                    // alpha channel.
                    string c = b.ConvertToString(((Graphics.Objects.GComboBox)this.gComboBox).Foreground.SelectedBrush);

                    // Replacing the first three characters with '#' drops the alpha pair, so
                    // "#FF336699" becomes "#336699". Strings of three characters or fewer are
                    // returned as they are.
                    if(c.Length > 3) c = '#' + c.Substring(3);

                    return c;
                }
                catch(Exception) { }
                // Any exception during conversion gives an empty string.
                return "";
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
                {
                    try
                    {
                        System.Windows.Media.BrushConverter b = new System.Windows.Media.BrushConverter();
                        // The "as" cast makes any text that does not give a SolidColorBrush
                        // produce null, and that null is then stored and applied below. Text that
                        // cannot be parsed at all throws, and the catch leaves the colour as it
                        // was.
                        System.Windows.Media.Brush a = b.ConvertFromString(value) as SolidColorBrush;

                        ((Graphics.Objects.GComboBox)this.gComboBox).Foreground.SelectedBrush = a;

                        // The loop count comes from the GComboBox CBItems list, not from the
                        // control's item count. If the control has fewer items, GetItemAt throws
                        // and the catch ends the loop with the earlier items already recoloured.
                        // In a non-Grid layout only the stored brush changes.
                        for(int c = 0;c < ((Graphics.Objects.GComboBox)this.gComboBox).CBItems.Count;c++)
                            if(((Graphics.Objects.AbstractGObject)this.gComboBox).Component is System.Windows.Controls.Grid)
                                if(((System.Windows.Controls.Panel)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children.Count > 0)
                                    if(((System.Windows.Controls.Panel)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0] is System.Windows.Controls.ComboBox)
                                    {
                                        // Items are read through the Items collection viewed as a
                                        // CollectionView, and each index lines up with CBItems by
                                        // position.
                                        System.Windows.Controls.ComboBoxItem d = ((System.Windows.Data.CollectionView)((System.Windows.Controls.ComboBox)((System.Windows.Controls.Grid)((Graphics.Objects.AbstractGObject)this.gComboBox).Component).Children[0]).Items).GetItemAt(c) as System.Windows.Controls.ComboBoxItem;
                                        // Entries that are not ComboBoxItem keep their colour and
                                        // are skipped.
                                        if(d == null) continue;
                                        string e = (string)((System.Windows.Controls.ContentControl)d).Content;
                                        d.Foreground = a;
                                    }
                    }
                    catch(Exception) { }
                }));
            }
        }

        /// <summary>
        /// Adds one item at run time, with the third argument false and an empty second string.
        /// None of the insert or remove methods catch exceptions, so a failure in GComboBox reaches
        /// the script.
        /// </summary>
        public void InsertItem(string a)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).InsertRuntimeItems(a, "", false, false);
            }));
        }
        /// <summary>
        /// Tag-based insert: passes true as the third argument and lets the caller set the fourth.
        /// </summary>
        public void InsertItemsFromTag(string a, bool b)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).InsertRuntimeItems(a, "", true, b);
            }));
        }
        /// <summary>
        /// Shortest tag overload: the second argument is "" and the last flag is false.
        /// </summary>
        public void InsertItemsFromTag(string a)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).InsertRuntimeItems(a, "", true, false);
            }));
        }
        /// <summary>
        /// Tag overload that passes the caller's second string on, with the last flag false.
        /// </summary>
        public void InsertItemsFromTag(string a, string b)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).InsertRuntimeItems(a, b, true, false);
            }));
        }
        /// <summary>
        /// Full tag overload: every argument is passed on, with the third fixed to true.
        /// </summary>
        public void InsertItemsFromTag(string a, string b, bool c)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).InsertRuntimeItems(a, b, true, c);
            }));
        }
        /// <summary>
        /// Removal happens in GComboBox, which runs on the UI thread through Invoke.
        /// </summary>
        public void RemoveSelectedItem()
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).RemoveSelectedItem();
            }));
        }
        /// <summary>
        /// Passes the index on to GComboBox.RemoveItemAt without any range check here.
        /// </summary>
        public void RemoveItem(int a)
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).RemoveItemAt(a);
            }));
        }
        /// <summary>
        /// Clears everything through GComboBox. This is the way to empty the list, because the
        /// Items setter ignores an empty list.
        /// </summary>
        public void RemoveAllItems()
        {
            ((Graphics.Objects.AbstractGObject)this.gComboBox).Component.Dispatcher.Invoke((() =>
            {
                ((Graphics.Objects.GComboBox)this.gComboBox).RemoveAllItems();
            }));
        }
    }
}
