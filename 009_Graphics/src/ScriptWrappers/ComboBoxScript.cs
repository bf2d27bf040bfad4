/*
 * Wraps a GComboBox so scripts can read and change its items, selection and font colour. Most
 * members do their work inside the component's Dispatcher.Invoke, so the WPF control is touched on
 * its own thread. The real WPF ComboBox is always the first child of a Grid. Most accessors
 * swallow exceptions and return a default, while the insert and remove methods let exceptions
 * reach the script. The selection setters change the live control only when the GComboBox is
 * subscribed; otherwise they store the value in OnOpenValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ScriptWrappers
{
    /// <summary>
    /// Script-side view of one GComboBox, with rotation and general object behaviour inherited from
    /// RotatableScriptObject.
    /// </summary>
    internal class ComboBoxScript : ScriptRuntime.RotatableScriptObject, Graphics.Objects.ScriptObjects.IComboBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Model object that holds the WPF component, the item text dictionary and the deferred
        /// selection values.
        /// </summary>
        private Graphics.Objects.GComboBox comboBox;

        /// <summary>
        /// Runs on the calling thread, not through the dispatcher, and casts without checks. The
        /// component must be a Grid, or a ContentControl whose content is a Grid, with a ComboBox
        /// as child 0, or construction throws.
        /// </summary>
        public ComboBoxScript( Graphics.Objects.GComboBox gComboBox )
            : base( gComboBox )
        {
            this.comboBox = gComboBox;

            if ( this.comboBox.Component is Grid )
            {
                // Grid layout: the ComboBox sits directly in the component.
                ComboBox innerComboBox = ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ];

                // Each key is added only when absent, so a brush that is already set is kept. This
                // fixes the colours of highlighted entries.
                if ( !innerComboBox.Resources.Contains( SystemColors.HighlightBrushKey ) )
                {

                    innerComboBox.Resources.Add( SystemColors.HighlightBrushKey, new SolidColorBrush( Color.FromRgb( 157, 167, 195 ) ) );

                }
                if ( !innerComboBox.Resources.Contains( SystemColors.HighlightTextBrushKey ) )
                {

                    innerComboBox.Resources.Add( SystemColors.HighlightTextBrushKey, Brushes.Black );

                }
            }
            else
            {
                // Wrapped layout: the same Grid sits inside a ContentControl. The rest of the
                // class only looks at the bare-Grid form.
                ComboBox innerComboBox = ( ComboBox )( ( Grid )( ( ContentControl )this.comboBox.Component ).Content ).Children[ 0 ];

                if ( !innerComboBox.Resources.Contains( SystemColors.HighlightBrushKey ) )
                {

                    innerComboBox.Resources.Add( SystemColors.HighlightBrushKey, new SolidColorBrush( Color.FromRgb( 157, 167, 195 ) ) );

                }
                if ( !innerComboBox.Resources.Contains( SystemColors.HighlightTextBrushKey ) )
                {

                    innerComboBox.Resources.Add( SystemColors.HighlightTextBrushKey, Brushes.Black );

                }
            }
        }

        public List<string> Items
        {
            get
            {
                // This getter reads the control through the dispatcher. Any exception is swallowed
                // and returns the entries collected so far, which may be none.
                List<string> list = new List<string>();
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                try
                {

                    if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                    {

                        foreach ( object obj in ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).Items )
                        {
                            // A non-ComboBoxItem entry makes this cast throw; the catch then
                            // returns only the entries before it.
                            ComboBoxItem comboBoxItem = ( ComboBoxItem )obj;
                            // A null Content is returned as an empty string, so the list keeps one
                            // entry per item.
                            list.Add( ( ( comboBoxItem.Content == null ) ? "" : comboBoxItem.Content ).ToString() );
                        }

                    }
                }
                catch
                {
                }
                } ) );
                return list;
            }

            set
            {
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                    try
                    {
                        // A null or empty list changes nothing, so this setter cannot clear the
                        // box; use RemoveAllItems for that.
                        if ( value != null && value.Count > 0 && this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                        {
                            // The text dictionary and the visual items are cleared together so
                            // that InsertItem rebuilds both in step.
                            this.comboBox.ClearItemTextDictionary();
                            ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).Items.Clear();

                            for ( int index = 0; index < value.Count; index++ )
                            {
                                // Each string is inserted at its own index, so item order matches
                                // the list, e.g. ["a","b"] gives "a" at 0 and "b" at 1.
                                this.comboBox.InsertItem( null, value[ index ], null, index );
                            }
                        }
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Stays 0 when the component is not a populated Grid or the read fails, so the
                // caller cannot tell that case from a real first selection. WPF itself reports -1
                // when nothing is selected.
                int selectedIndex = 0;
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                    try
                    {
                        if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                        {

                            selectedIndex = ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).SelectedIndex;

                        }
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
                return selectedIndex;
            }
            set
            {
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                    try
                    {
                        if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                        {
                            // A subscribed box shows the change now. Otherwise the value is saved
                            // as text in OnOpenValue and applied when the component is opened.
                            if ( this.comboBox.IsSubscribed )
                                ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).SelectedIndex = value;
                            else
                                this.comboBox.SelectedIndex.OnOpenValue = value.ToString();
                        }
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
            }
        }

        public string SelectedText
        {
            get
            {
                // This getter reads the control through the dispatcher. It returns "" when nothing
                // is selected, the selected item is not a ComboBoxItem, or the read fails.
                return comboBox.Component.Dispatcher.Invoke( new Func<string>( delegate ()
                {
                try
                {
                    if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                    {
                        ComboBoxItem comboBoxItem = ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).SelectedItem as ComboBoxItem;

                        if ( comboBoxItem != null )
                        {
                            return ( comboBoxItem.Content == null ) ? "" : comboBoxItem.Content.ToString();
                        }
                    }
                }
                catch ( Exception )
                {
                }
                return "";
                } ) );
            }

            set
            {
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                    try
                    {
                        if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 )
                        {
                            if ( this.comboBox.IsSubscribed )
                            {
                                ComboBox innerComboBox = ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ];

                                // Matches on Content.ToString() and selects the first equal item,
                                // then stops.
                                for ( int index = 0; index < innerComboBox.Items.Count; index++ )
                                {
                                    ComboBoxItem comboBoxItem = innerComboBox.Items[ index ] as ComboBoxItem;

                                    if ( comboBoxItem != null && comboBoxItem.Content != null && comboBoxItem.Content.ToString() == value )
                                    {
                                        innerComboBox.SelectedIndex = index;
                                        break;
                                    }

                                    // Runs for each non-matching item before the match. For items
                                    // ["A","B"] and value "B", index 0 sets Text to "B", then
                                    // index 1 selects and breaks. With no match, Text ends as
                                    // value. With no items, nothing changes.
                                    innerComboBox.Text = value;
                                }
                            }
                            else
                            {
                                // Deferred like SelectedIndex: the text is kept until the
                                // component is opened.
                                this.comboBox.SelectedText.OnOpenValue = value;
                            }
                        }
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
            }
        }

        /// <summary>
        /// Adds one item through InsertRuntimeItems with an empty second text and both flags false.
        /// </summary>
        public void InsertItem( string text )
        {

            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.InsertRuntimeItems( text, "", false, false );
            } ) );

        }

        /// <summary>
        /// The tag overloads differ only in passing true as the third flag and in which texts and
        /// replace flag they forward. Like InsertItem, they do not catch, so Dispatcher.Invoke
        /// passes any exception back to the script.
        /// </summary>
        public void InsertItemsFromTag( string text, bool replaceExisting )
        {

            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.InsertRuntimeItems( text, "", true, replaceExisting );
            } ) );

        }

        /// <summary>
        /// Same as the two-argument overload with replaceExisting false.
        /// </summary>
        public void InsertItemsFromTag( string text )
        {

            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.InsertRuntimeItems( text, "", true, false );
            } ) );

        }

        /// <summary>
        /// Forwards both texts without replacing existing items.
        /// </summary>
        public void InsertItemsFromTag( string primaryText, string secondaryText )
        {

            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.InsertRuntimeItems( primaryText, secondaryText, true, false );
            } ) );

        }

        /// <summary>
        /// Full form: both texts plus the caller's replace flag.
        /// </summary>
        public void InsertItemsFromTag( string text, string subText, bool replaceExisting )
        {

            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.InsertRuntimeItems( text, subText, true, replaceExisting );
            } ) );

        }

        /// <summary>
        /// Reads the model's brush directly, without the dispatcher.
        /// </summary>
        public string FontColor
        {
            get
            {
                try
                {
                    // For a solid brush the converter gives "#AARRGGBB". Cutting the first three
                    // characters drops the alpha, so "#FF112233" becomes "#112233".
                    string text = new BrushConverter().ConvertToString( this.comboBox.Foreground.SelectedBrush );

                    // A string of three characters or fewer is returned as it is.
                    if ( text.Length > 3 )
                    {
                        text = "#" + text.Substring( 3 );
                    }

                    return text;
                }
                catch ( Exception )
                {
                }
                // Reached only when conversion throws.
                return "";
            }

            set
            {
                comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
                {
                    try
                    {
                        BrushConverter converter = new BrushConverter();
                        // Any input that is not a solid colour gives a null brush. That null is
                        // still stored and applied below.
                        Brush brush = converter.ConvertFromString( value ) as SolidColorBrush;

                        // The model brush is set first, so the getter reflects the new colour even
                        // if the item loop fails.
                        this.comboBox.Foreground.SelectedBrush = brush;

                        if ( this.comboBox.Component is Grid && ( ( Grid )this.comboBox.Component ).Children.Count > 0 && ( ( Grid )this.comboBox.Component ).Children[ 0 ] is ComboBox )
                        {
                            // The loop count comes from CBItems, not from the visual Items. An
                            // index past the visual list makes GetItemAt throw; the catch ends the
                            // loop, leaving later items unchanged.
                            for ( int i = 0; i < this.comboBox.CBItems.Count; i++ )
                            {
                                ComboBoxItem comboBoxItem = ( ( ComboBox )( ( Grid )this.comboBox.Component ).Children[ 0 ] ).Items.GetItemAt( i ) as ComboBoxItem;

                                if ( comboBoxItem != null )
                                {

                                    string text = ( string )comboBoxItem.Content;

                                    // Each item gets its own Foreground because item settings
                                    // override the ComboBox's inherited colour.
                                    comboBoxItem.Foreground = brush;

                                }
                            }
                        }
                    }
                    catch ( Exception )
                    {
                    }
                } ) );
            }
        }

        /// <summary>
        /// The removal methods all defer to GComboBox on the dispatcher thread and do not catch its
        /// exceptions.
        /// </summary>
        public void RemoveSelectedItem()
        {
            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.RemoveSelectedItem();
            } ) );

        }

        public void RemoveItem( int index )
        {

            // The index goes unchecked to RemoveItemAt, which decides how out-of-range values are
            // handled.
            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.RemoveItemAt( index );
            } ) );

        }

        public void RemoveAllItems()
        {
            // Clears every item through the model, so its own records stay in step with the
            // control.
            comboBox.Component.Dispatcher.Invoke( new Action( delegate ()
            {
                this.comboBox.RemoveAllItems();
            } ) );

        }
    }
}
