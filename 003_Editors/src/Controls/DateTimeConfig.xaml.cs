/*
 * Hosts a date/time editor with a tag picker inside a combo box and keeps three dependency
 * properties in two-way sync with plain properties that raise PropertyChanged. When a dependency
 * property changes, its static callback copies the new value into the matching plain property.
 * That setter stores the value and writes it back to the dependency property, where WPF sees no
 * change and calls no callback again. A tag browser opened from the picker locks the control until
 * it closes, then selects the combo box item that holds that picker.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
 
namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for DateTimeConfig.xaml
    /// </summary>
    public partial class DateTimeConfig : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty DTCDateProperty;
        public static readonly DependencyProperty DTCTagNameProperty;
        public static readonly DependencyProperty DTCIndexCBProperty;
        public static readonly DependencyProperty ScreenTagsDictionaryProperty;

        public Dictionary<string, string> ScreenTagsDictionary
        {
            get { return (Dictionary<string, string>)GetValue(ScreenTagsDictionaryProperty); }
            set { SetValue(ScreenTagsDictionaryProperty, value); }
        }

        /// <summary>
        /// Passes a new or cleared dictionary on to the embedded tag picker; a value that is not
        /// this dictionary type becomes null there.
        /// </summary>
        private static void OnTagsDictionaryChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimeConfig d = sender as DateTimeConfig;
            if (d == null)
                return;
            d.oTagPicker.ScreenTagsDictionary = e.NewValue as Dictionary<string, string>;
        }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static DateTimeConfig()
        {
            // Each registration names a change callback, so a binding or style that sets DTCDate,
            // DTCTagName or DTCIndexCB reaches the matching plain property.
            DTCDateProperty = DependencyProperty.Register("DTCDate",
                                                          typeof(DateTime),
                                                          typeof(DateTimeConfig),
                                                          new PropertyMetadata(OnDTCDateChanged));
            DTCTagNameProperty = DependencyProperty.Register("DTCTagName",
                                                             typeof(string),
                                                             typeof(DateTimeConfig),
                                                             new PropertyMetadata(OnDTCTagNameChanged));
            DTCIndexCBProperty = DependencyProperty.Register("DTCIndexCB",
                                                             typeof(int),
                                                             typeof(DateTimeConfig),
                                                             new PropertyMetadata(OnDTCIndexCBChanged));
            ScreenTagsDictionaryProperty = DependencyProperty.Register("ScreenTagsDictionary",
                                                                       typeof(Dictionary<string, string>),
                                                                       typeof(DateTimeConfig),
                                                                       new PropertyMetadata(OnTagsDictionaryChanged));
        }

        /// <summary>
        /// Backing fields for the plain properties; _isNotLocked is false only while a tag browser
        /// opened from the picker is waiting to close.
        /// </summary>
        private DateTime _DateTime;
        private bool _IsRealNow;
        private string _TagName;
        private int _Index;
        private bool _isNotLocked;


        /// <summary>
        /// Local Constructor
        /// </summary>
        public DateTimeConfig()
        {
            _isNotLocked = true;
            // DTCDate keeps its metadata default, default(DateTime), until a value is set, so at
            // first it can differ from this current time.
            _DateTime = DateTime.Now;
            InitializeComponent();
        }

        public DateTime DTCDate 
        { 
            get { return (DateTime)GetValue(DTCDateProperty); } 
            set { SetValue(DTCDateProperty, value); }
        }

        public string DTCTagName
        {
            get { return (string)GetValue(DTCTagNameProperty); }
            set { SetValue(DTCTagNameProperty, value); }
        }

        public int DTCIndexCB
        {
            get { return (int)GetValue(DTCIndexCBProperty); }
            set { SetValue(DTCIndexCBProperty, value); }
        }

        public DateTime DateTime
        {
            get { return _DateTime; }
            set
            {
                // The equality check ends the loop: setting DTCDate below to the same value does
                // not run OnDTCDateChanged again.
                if (_DateTime != value)
                {
                    _DateTime = value;
                    SetChanged("DateTime");
                    DTCDate = value;
                }
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so a binding to NowText does not update when this
        /// value changes.
        /// </summary>
        public bool IsRealNow
        {
            get { return _IsRealNow; }
            set { _IsRealNow = value; }
        }

        public string NowText
        {
            // Picks between two localized strings from StringTable according to IsRealNow.
            get 
            {
                if(IsRealNow)
                    return StringTable.AlamDatesNow;
                else
                    return StringTable.AlarmDateRTNow;
            }
        }

        public string TagName
        {
            get { return _TagName; }
            set
            {
                _TagName = value;
                // Writes the value back to the dependency property so bindings on DTCTagName
                // follow changes made in code.
                DTCTagName = value;
                SetChanged("TagName");
            }
        }

        public int Index
        {
            get { return _Index; }
            set
            {
                _Index = value;
                // Mirrors the selected combo box position into DTCIndexCB for bindings.
                DTCIndexCB = value;
                SetChanged("Index");
            }
        }

        private static void OnDTCDateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimeConfig d = (DateTimeConfig)sender;
            d.DateTime = d.DTCDate;
        }

        private static void OnDTCTagNameChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimeConfig d = (DateTimeConfig)sender;
            d.TagName = d.DTCTagName;
        }

        private static void OnDTCIndexCBChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimeConfig d = (DateTimeConfig)sender;
            d.Index = d.DTCIndexCB;
        }

        /// <summary>
        /// GetType compares exact types, so only a plain ComboBox or ComboBoxItem has the event
        /// marked handled; subclasses and other senders pass through.
        /// </summary>
        private void TagPicker_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (sender.GetType() == typeof(ComboBoxItem))
            {
                e.Handled = true;
                return;
            }
            if (sender.GetType() == typeof(ComboBox))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Locks the control and asks the picker to call TagBrowserButtonClick once its tag browser
        /// closes.
        /// </summary>
        private void TagPicker_TagBrowserButtonClick(TagPicker sender)
        {
            _isNotLocked = false;
            sender.RegisterOnTagBrowserClosed(new TagPicker.TagBrowserClose(TagBrowserButtonClick));
        }

        private void TagBrowserButtonClick(TagPicker picker)
        {
            // A callback that arrives while the control is not locked is ignored.
            if (_isNotLocked)
                return;

            // Finds the item that holds this picker. For example, if the picker is the content of
            // item 1, Index becomes 1. If no item holds it, Index stays as it was.
            for (int i = 0; i < oComboBox.Items.Count; i++)
            {
                ComboBoxItem ci = oComboBox.Items[i] as ComboBoxItem;
                if (ci == null)
                    continue;
                if (ci.Content == picker)
                {
                    Index = i;
                    break;
                }
            }

            _isNotLocked = true;
            // Unlocks, then reopens the drop-down, so the user returns to the list after browsing.
            oComboBox.IsDropDownOpen = true;
        }

        private void ComboBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            int i;
            // The image's Tag holds the item position as text; for example, a Tag of "2" selects
            // Index 2. If the text does not parse, the method returns and the drop-down stays
            // open.
            if(!int.TryParse(((Image)sender).Tag.ToString(), out i))
                return;
            // Index is set only when it differs, which avoids another round of sync and
            // notifications.
            if (Index != i)
            {
                Index = i;
            }
            oComboBox.IsDropDownOpen = false;
        }

        private void ComboBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int id;
            if (!int.TryParse(((FrameworkElement)sender).Tag.ToString(), out id))
                return;
            // Only Enter commits the item's position and closes the drop-down; other keys leave
            // Index and the drop-down as they are.
            if (e.Key == Key.Enter)
            {
                if (Index != id)
                    Index = id;
                oComboBox.IsDropDownOpen = false;
            }
        }

        #region INotify Changes Helpers

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match a
        /// property for bindings to refresh.
        /// </summary>
        protected void SetChanged(String prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion

    }
}
