// Stand-in for the Extended WPF Toolkit's Xceed.Wpf.Toolkit.DateTimePicker: a text box that shows and
// parses the date and time, with a drop-down calendar that picks the day and keeps the time of day.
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
    public class DateTimePicker : UpDownBase<DateTime?>
    {
        private readonly TextBox textBox;
        private readonly ToggleButton dropDownButton;
        private readonly Popup popup;
        private readonly Calendar calendar;
        private bool updating;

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
            panel.Children.Add(textBox);
            panel.Children.Add(popup);
            AddVisualChild(panel);
            Root = panel;
            ShowValue(Value);
        }

        private FrameworkElement Root { get; }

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
            textBox.Text = value.HasValue ? value.Value.ToString("G", CultureInfo.CurrentCulture) : string.Empty;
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
            else if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed))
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
