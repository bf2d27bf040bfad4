using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl
    {
        private void OnTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not TextBox tb) return;
            // Unhooks itself so that a second Loaded on the same box does not add it to textBoxes
            // twice or attach the focus handler twice.
            tb.Loaded -= OnTextBoxLoaded;

            textBoxes.Add(tb);

            tb.GotKeyboardFocus += OnTextBoxGotKeyboardFocus;
        }

        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var context = new FocusContext();
            context.Editor = (TextBox)sender;

            if (context.Editor == null) return;

            // Selection is queued on the dispatcher so it runs after the current focus change
            // finishes, rather than inside it.
            context.Editor.Dispatcher.BeginInvoke(new Action(context.SelectText));

            e.Handled = true;
        }

#if false // repeat of TrendScottPlotObject.13.2.xaml.cs
        private void OnThicknessBoxLoaded(object sender, RoutedEventArgs e2)
        {
            if (sender is TextBox textblock)
            {
                textblock.Loaded -= OnThicknessBoxLoaded;
                tbThickness = textblock;
            }
        }
#endif

        private void OnMinCheckClicked(object sender, MouseButtonEventArgs e2)
        {
            Pena pen = gridPens.SelectedItem as Pena;
            if (pen == null) return;
            // IsChecked is negated, so the value read is taken as the state before this click. A
            // null (indeterminate) state does nothing.
            if (sender is CheckBox { IsChecked: { } checkBoxIsChecked })
                SetUnsetSpcPen(pen, !checkBoxIsChecked, "Min");
        }

        private void OnMaxCheckClicked(object sender, MouseButtonEventArgs e)
        {
            Pena pen = gridPens.SelectedItem as Pena;
            if (pen == null) return;
            if (sender is CheckBox { IsChecked: { } checkBoxIsChecked })
                SetUnsetSpcPen(pen, !checkBoxIsChecked, "Max");
        }

        private void OnAverageCheckClicked(object sender, MouseButtonEventArgs e)
        {
            var pen = gridPens.SelectedItem as Pena;
            if (pen == null) return;

            if (sender is CheckBox { IsChecked: { } checkBoxIsChecked })
            {
                SetUnsetSpcPen(pen, !checkBoxIsChecked, "Average");
            }
        }

        private void OnStdDevCheckClicked(object sender, MouseButtonEventArgs e)
        {
            var pen = gridPens.SelectedItem as Pena;
            if (pen == null) return;

            if (sender is not CheckBox { IsChecked: { } checkIsChecked }) return;

            // Positive and negative deviation series are always switched together.
            SetUnsetSpcPen(pen, !checkIsChecked, "StandardDeviationPositive");
            SetUnsetSpcPen(pen, !checkIsChecked, "StandardDeviationNegative");
        }

#if false // repeat of TrendScottPlotObject.13.2.xaml.cs
        public void SetUnsetSpcPen(Pena pen, bool isChecked, string type)
        {
            var update = new SpcPenUpdate();
            update.ShouldCreate = isChecked;
            update.Trend2 = this;
            update.Pen = pen;
            update.Suffix = type;

            // Each call gets its own SpcPenUpdate, so two queued calls, as from the
            // standard-deviation box, keep their own suffix and flag.
            Dispatcher.BeginInvoke(new Action(update.ApplySpcPen));
        }
#endif

        /// <summary>
        /// Returns false for a null or empty key and for the listed names, and true for every other
        /// key.
        /// </summary>
        private bool IsPenPropertyName(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;

            // Branches on length, then on one character, before the full string comparison. For
            // example, "Nro" has length 3 and second character 'r'.
            switch (key.Length)
            {
                case 3:
                    var secondChar = key[1];
                    switch (secondChar)
                    {
                        case 'a' when key == "Max":
                        case 'i' when key == "Min":
                        case 'r' when key == "Nro":
                            return false;
                        default:
                            return true;
                    }
                case 8:
                    var firstChar = key[0];

                    if (firstChar == 'P' && key == "PenColor" ||
                        firstChar == 'S' && key == "SpcCount" ||
                        firstChar == 'T' && key == "TagValue")
                        return false;

                    return true;
                case 9:
                    var firstChar9 = key[0];

                    if (firstChar9 == 'G' && key == "GPenColor" ||
                        firstChar9 == 'P' && key == "PenColors")
                        return false;

                    return true;
                case 11:
                    if (key == "CursorValue")
                        return false;

                    return true;
                case 14:
                    if (key == "SpcCountString")
                        return false;

                    return true;
                case 17:
                    // Index 4 is the letter after "Spc" plus one, as in "SpcMaxValueString", where
                    // it is 'a'.
                    var fifthChar = key[4];

                    switch (fifthChar)
                    {
                        case 'a' when key == "SpcMaxValueString":
                        case 'e' when key == "SpcDevValueString":
                        case 'i' when key == "SpcMinValueString":
                        case 'v' when key == "SpcAvgValueString":
                            return false;
                        default:
                            return true;
                    }
                default:
                    return true;
            }
        }
    }
}
