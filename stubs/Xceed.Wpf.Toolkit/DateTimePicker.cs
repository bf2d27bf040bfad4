// Stand-in for the Extended WPF Toolkit's Xceed.Wpf.Toolkit.DateTimePicker: a text box that shows and
// parses the date and time (in its CultureInfo and FormatString), with a drop-down calendar that picks the day and keeps the time of day.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Primitives;
using Calendar = System.Windows.Controls.Calendar;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub has no Format property and applies FormatString whenever it is set, falling back
    /// to the general "G" pattern when it is empty. The Extended WPF Toolkit's DateTimePicker uses
    /// FormatString only when its Format is Custom.
    /// </summary>
    public class DateTimePicker : UpDownBase<DateTime?>
    {
        private readonly TextBox textBox;
        private readonly ToggleButton dropDownButton;
        private readonly Popup popup;
        private readonly Calendar calendar;
        private bool updating;

        public static readonly DependencyProperty CultureInfoProperty = DependencyProperty.Register(
            "CultureInfo", typeof(CultureInfo), typeof(DateTimePicker),
            new PropertyMetadata(CultureInfo.CurrentCulture, (d, e) => ((DateTimePicker)d).ShowValue(((DateTimePicker)d).Value)));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            "FormatString", typeof(string), typeof(DateTimePicker),
            new PropertyMetadata(null, (d, e) => ((DateTimePicker)d).ShowValue(((DateTimePicker)d).Value)));

        public DateTimePicker()
        {
            textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, MinWidth = 120 };
            textBox.LostFocus += (s, e) => CommitText();
            textBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) CommitText(); };

            calendar = new Calendar();
            calendar.SelectedDatesChanged += OnCalendarSelectedDatesChanged;

            dropDownButton = new ToggleButton { Content = "\u25BE", Width = 20, Focusable = false };
            popup = new Popup
            {
                Child = calendar,
                PlacementTarget = textBox,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };
            dropDownButton.Checked += (s, e) =>
            {
                calendar.DisplayDate = Value ?? DateTime.Today;
                popup.IsOpen = true;
            };
            dropDownButton.Unchecked += (s, e) => popup.IsOpen = false;
            popup.Closed += (s, e) => dropDownButton.IsChecked = false;

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(dropDownButton, Dock.Right);
            panel.Children.Add(dropDownButton);
            panel.Children.Add(popup);
            // The last child fills the rest of the panel.
            panel.Children.Add(textBox);
            AddVisualChild(panel);
            Root = panel;
            ShowValue(Value);
        }

        private FrameworkElement Root { get; }

        /// <summary>The culture the date is shown and read in.</summary>
        public CultureInfo CultureInfo
        {
            get { return (CultureInfo)GetValue(CultureInfoProperty); }
            set { SetValue(CultureInfoProperty, value); }
        }

        /// <summary>The format the date is shown in (the culture's general format when empty).</summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        /// <summary>The text shown; setting it reads the date from it.</summary>
        public string Text
        {
            get { return textBox.Text; }
            set
            {
                textBox.Text = value ?? string.Empty;
                CommitText();
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => Root;

        protected override Size MeasureOverride(Size constraint)
        {
            Root.Measure(constraint);
            return Root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnValueChanged(DateTime? oldValue, DateTime? newValue)
        {
            ShowValue(newValue);
        }

        private void ShowValue(DateTime? value)
        {
            if (IsDisposed)
                return;
            updating = true;
            string format = string.IsNullOrEmpty(FormatString) ? "G" : FormatString;
            textBox.Text = value.HasValue ? value.Value.ToString(format, CultureInfo ?? CultureInfo.CurrentCulture) : string.Empty;
            calendar.SelectedDate = value?.Date;
            updating = false;
        }

        private void CommitText()
        {
            if (IsDisposed)
                return;
            string text = textBox.Text.Trim();
            if (text.Length == 0)
            {
                Value = null;
            }
            else if ((!string.IsNullOrEmpty(FormatString)
                      && DateTime.TryParseExact(text, FormatString, CultureInfo ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed))
                     || DateTime.TryParse(text, CultureInfo ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed))
            {
                Value = parsed;
            }
            else
            {
                // Text that is no date goes back to the value held.
                ShowValue(Value);
            }
        }

        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (updating || !calendar.SelectedDate.HasValue)
                return;
            TimeSpan timeOfDay = Value.HasValue ? Value.Value.TimeOfDay : TimeSpan.Zero;
            Value = calendar.SelectedDate.Value.Date + timeOfDay;
            popup.IsOpen = false;
        }

        protected override void Dispose(bool disposing)
        {
            popup.IsOpen = false;
            calendar.SelectedDatesChanged -= OnCalendarSelectedDatesChanged;
            BindingOperations.ClearAllBindings(this);
        }
    }
}
