using Newtonsoft.Json;
using ScottPlot;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Trace = System.Diagnostics.Trace;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl
    {
        /// <summary>
        /// Aggiorna l'intervallo del trend
        /// </summary>
        private void ParseDuration()
        {
            var changed = false;

            // updating duration
            TimeSpan tempDuration;

            // Text that does not parse leaves Duration and dateFormat untouched.
            if (TimeSpan.TryParse(txtDuration.Text, out tempDuration))
            {
                // Rebuilding the span keeps days, hours, minutes and seconds and drops fractions;
                // "1.02:30:15.5" becomes 1 day 02:30:15.
                if (tempDuration.Days > 0)
                {
                    // setting days
                    tempDuration = new TimeSpan(tempDuration.Days, tempDuration.Hours, tempDuration.Minutes,
                        tempDuration.Seconds);
                }
                else
                {
                    // setting hours
                    tempDuration = new TimeSpan(tempDuration.Hours, tempDuration.Minutes, tempDuration.Seconds);
                }

                // Compared with the span on screen, so re-entering the shown range changes
                // nothing.
                if (GetVisibleTimeSpan() != tempDuration)
                {
                    // update
                    Duration = tempDuration;
                    changed = true;
                }
            }

            if (changed)
            {
                // Cleared only when the duration changed, so the axis label format is worked out
                // again for the new range.
                dateFormat = null;
            }
        }

#if false // repeat of TrendScottPlotObject.17.xaml.cs, TrendScottPlotObject.xaml.cs
        public bool ShowPenArea
        {
            get { return showPenArea; }
            set
            {
                // Returning on an equal value keeps PropertyChanged from firing when nothing
                // changed.
                if (showPenArea == value)
                {
                    return;
                }

                showPenArea = value;
                RaisePropertyChanged("ShowPenArea");
            }
        }

        public ObservableCollection<Pena> Pens
        {
            get { return pens; }
        }
#endif

        /// <summary>
        /// Resets the limits of the selected pen to its initial ones
        /// </summary>
        private void ResetPenScales(object sender, RoutedEventArgs e)
        {
            // With scaling on, only the selected pen and its statistical lines go back to their
            // initial limits; otherwise every pen's limits are rebuilt.
            if (IsScaleEnabled)
            {
                var btn = gridPens.SelectedItem as Pena;
                // Nothing happens when no pen is selected.
                if (btn is null)
                {
                    return;
                }

                btn.Min = btn.InitialMin;
                btn.Max = btn.InitialMax;

                // Statistical lines share the reset so they stay on the same scale as their pen.
                foreach (var spc in GetSpcsFromPen(btn))
                {
                    spc.Min = spc.InitialMin;
                    spc.Max = spc.InitialMax;
                }

                // Update scales for this Pen
                UpdateScaleAddedPen(btn);
            }
            else
            {
                InitMinMaxPen();
                SetLimitsY();
            }
        }

        /// <summary>
        /// Remove the pen
        /// </summary>
        private void RemoveSelectedPen(object sender, RoutedEventArgs e)
        {
            var btn = gridPens.SelectedItem as Pena;
            if (btn is null)
            {
                return;
            }

            RemovePen(btn);
        }

        private void CollectCheckBoxes(object sa, RoutedEventArgs e)
        {
            if (sa is CheckBox ch)
            {
                // Unsubscribing on first load stops a reloaded box from being added twice.
                ch.Loaded -= CollectCheckBoxes;
                checkBoxes.Add(ch);
            }
        }

        private void CollectTextBoxes(object sb, RoutedEventArgs e)
        {
            if (sb is TextBox txt)
            {
                // Unsubscribing on first load stops a reloaded box from being added twice.
                txt.Loaded -= CollectTextBoxes;
                textBoxes.Add(txt);

                txt.GotKeyboardFocus += OnTextBoxGotFocus;
            }
        }

        private void OnTextBoxGotFocus(object s, KeyboardFocusChangedEventArgs e)
        {
            // The hard cast throws if this is hooked to anything but a TextBox, so the null check
            // only covers a null sender.
            var el = (TextBox) s;
            if (el is not null)
            {
                // Selecting later on the dispatcher lets the click that gave focus finish first,
                // so that click does not clear the selection.
                el.Dispatcher.BeginInvoke(new Action(() =>
                {
                    el.SelectAll();
                }));

                e.Handled = true;
            }
        }

        private void OnThicknessBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox txt)
            {
                // Only the first loaded box is kept as tbThickness.
                txt.Loaded -= OnThicknessBoxLoaded;
                tbThickness = txt;
            }
        }

        // Spc
        private void OnMinCheckClick(object sender, MouseButtonEventArgs e)
        {
            var btn = gridPens.SelectedItem as Pena;
            if (btn is null)
            {
                return;
            }

            if (sender is CheckBox check)
            {
                // The click is handled as a mouse-button event, and the inverse of the state read
                // here is passed on as the state to apply.
                var c = check.IsChecked;
                // A three-state box in its undetermined state is ignored.
                if (!c.HasValue)
                {
                    return;
                }

                var currentPen = btn;
                SetUnsetSpcPen(currentPen, !c.Value, "Min");
            }
        }

        private void OnMaxCheckClick(object sender, MouseButtonEventArgs e)
        {
            var btn = gridPens.SelectedItem as Pena;
            if (btn is null)
            {
                return;
            }

            if (sender is CheckBox check)
            {
                var c = check.IsChecked;
                if (!c.HasValue)
                {
                    return;
                }

                var currentPen = btn;
                SetUnsetSpcPen(currentPen, !c.Value, "Max");
            }
        }

        private void OnAverageCheckClick(object sender, MouseButtonEventArgs e)
        {
            var btn = gridPens.SelectedItem as Pena;
            if (btn is null)
            {
                return;
            }

            if (sender is CheckBox check)
            {
                var c = check.IsChecked;
                if (!c.HasValue)
                {
                    return;
                }

                var currentPen = btn;
                SetUnsetSpcPen(currentPen, !c.Value, "Average");
            }
        }

        private void OnStdDevCheckClick(object sender, MouseButtonEventArgs e)
        {
            var btn = gridPens.SelectedItem as Pena;
            if (btn is null)
            {
                return;
            }

            if (sender is CheckBox check)
            {
                var c = check.IsChecked;
                if (!c.HasValue)
                {
                    return;
                }

                var currentPen = btn;
                // Both standard deviation lines are switched together so they are never shown
                // one-sided.
                SetUnsetSpcPen(currentPen, !c.Value, "StandardDeviationPositive");
                SetUnsetSpcPen(currentPen, !c.Value, "StandardDeviationNegative");
            }
        }

#if false // another version of SetUnsetSpcPen (updateShowingValues, TrendScottPlotObject.18.2): it sets statistic flags Pena does not have (SpcMin ... SpcStandardDeviationPositive) and removes the pen's graph through GetSpcsGraphFromPen and RemovePlot, which no part declares
        public void SetUnsetSpcPen(Pena pen, bool isChecked, string type)
        {
            // Deferred on the dispatcher, so the pen flags change after this call returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (pen != null)
                {
                    if (type == "Min")
                    {
                        pen.SpcMin = isChecked;
                    }
                    else if (type == "Max")
                    {
                        pen.SpcMax = isChecked;
                    }
                    else if (type == "Average")
                    {
                        pen.SpcAverage = isChecked;
                    }
                    else if (type == "StandardDeviationNegative")
                    {
                        pen.SpcStandardDeviationNegative = isChecked;
                    }
                    else
                    {
                        pen.SpcStandardDeviationPositive = isChecked;
                    }

                    // Once all five lines are off, the pen's statistical graph is removed from the
                    // plot.
                    if (pen.SpcMin == false && pen.SpcMax == false && pen.SpcAverage == false &&
                        pen.SpcStandardDeviationNegative == false &&
                        pen.SpcStandardDeviationPositive == false)
                    {
                        // reset
                        var item = GetSpcsGraphFromPen(pen);
                        RemovePlot(item);
                    }
                }
            }));
        }
#endif
    }
}
